/*
 * Flies the camera along a smooth path through four points for the first four seconds, always
 * facing a target. It then pushes the rigid bodies under cubes and games apart with an explosion
 * and eases the camera and target to fixed end poses. The path is a sliding window:
 * iTween.PointOnPath interpolates it by fraction, and when fraction passes two-thirds the oldest
 * point is dropped, the camera position and a new RandomPoint are added, and fraction restarts at
 * one-third. After two seconds RandomPoint returns a fixed point.
 */
using System;
using UnityEngine;


public class RandomCamera : MonoBehaviour
{
    public float speed = 2.0f;
    public Transform _target;
	public Transform quabetixLogo;
	public Transform gameLogo;
	public Transform quabetix;
	public Transform cubes;
	public Transform games;
	
	float time1 = 2.0f;
	float time2 = 4.0f;
	
    private readonly Transform[] markers = new Transform[4];
    private readonly Vector3[] path = new Vector3[4];
    private float boundary = 0.6666667f;

    private float fraction;
    private float _speed;

	bool godown;

    private void Start()
    {
        for (int i = 0; i < path.Length; i++)
        {
			if(i < 10) {
				path[i] = new Vector3(0,1.48f,-1f);
			} else {
				path[i] = RandomPoint();
			}

			GameObject myPoint = new GameObject();
			myPoint.transform.localScale = new Vector3(0.2f,0.2f,0.2f);
			myPoint.transform.position = path[i];
			markers[i] = myPoint.transform;
        }

        // Dividing by the path length makes speed roughly world units per second: with speed 2
        // over a 4-unit path, fraction advances by 0.5 per second.
        _speed = speed / GetPathLength();
		_target.position = quabetixLogo.position;

    }

    private void Update()
    {
		if(Time.time < time2) {
			transform.position = iTween.PointOnPath(path, fraction);
			transform.LookAt(_target);
       
	        fraction += Time.deltaTime * _speed;
	        if (fraction > boundary)
	        {
	            path[0] = path[1];
	            path[1] = transform.position;
				
	           	path[2] = path[3];
				path[3] = RandomPoint();

	            fraction = 1.0f/3.0f;
				_speed = speed / GetPathLength();

	            SetMarkers();
	        }
		} else { 
			// godown makes the explosion fire once; every later frame runs only the easing below.
			if(!godown) {
				Vector3 myexplosion = quabetixLogo.position;
				myexplosion.z -= 0.1f;
					
				foreach(Transform child in cubes) {
					child.GetComponent<Rigidbody>().isKinematic = false;
					child.GetComponent<Rigidbody>().WakeUp();
					child.GetComponent<Rigidbody>().AddExplosionForce(200f, myexplosion, 20f, 0.0f);
				}

				foreach(Transform child in games) {
					child.GetComponent<Rigidbody>().isKinematic = false;
					child.GetComponent<Rigidbody>().WakeUp();
					child.GetComponent<Rigidbody>().AddExplosionForce(200f, myexplosion, 20f, 0.0f);
				}

				godown = true;
			}
		}

		if (godown) {
			// A Lerp factor of deltaTime*2 closes about 3% of the remaining distance per frame at
			// 60 fps, so the motion slows as it nears the goal.
			_target.position = Vector3.Lerp(_target.position, gameLogo.position, Time.deltaTime * 2.0f);
			transform.position = Vector3.Lerp(transform.position, new Vector3(0.0f,0.48f,-1.5f), Time.deltaTime * 2.0f);
			transform.LookAt(_target);
			BackToOrigin.goback = true;
		}
    }

    private void SetMarkers()
    {
        for (int i = 0; i < markers.Length; i++)
        {
            markers[i].position = path[i];
        }
    }

    private float GetPathLength()
    {
        float total = 0f;
        for (int i = 1; i < path.Length; i++)
            total += Vector3.Distance(path[i - 1], path[i]);
        return total;
    }

    private Vector3 RandomPoint()
    {
        Vector3 random;
		if(Time.time < time1) {
        	random = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(1.18f, 1.78f), UnityEngine.Random.Range(-0.3f, -1f));
		} else {
        	random = new Vector3(0, 0, -1);
		}
        return random;
    }
}
