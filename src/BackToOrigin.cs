/*
 * While goback is set, eases this object's z toward zero every frame.
 */
using UnityEngine;

public class BackToOrigin:MonoBehaviour
{
	public static bool goback;
	void Update () {
	    if (goback) transform.position=new Vector3(transform.position.x, transform.position.y, Mathf.Lerp(transform.position.z,0f, Time.deltaTime*2f));
	}
}
