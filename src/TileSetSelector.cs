/*
 * Spins this object continuously and shows the card for the current UISettings.selectionSet, with
 * its table shown when showTable is set.
 */
using UnityEngine;


[System.Serializable]
public class TileSetSelector : MonoBehaviour {
	
	public int rotSpeed;
	public GameObject[] cards;
	public GameObject[] tables;
	public Camera secondCamera;
	
	int prevSet;
	
	public virtual void Start () {
		prevSet = -1;
	}
	
	public virtual void Update () {
		int i = 0;
		transform.Rotate(0, Time.deltaTime * rotSpeed, 0);
		
		// Hides every card and table only when the set changes, using tables.Length as the count
		// for both arrays.
		if (UISettings.selectionSet != prevSet) {
			i = 0;
			while (i < tables.Length) {
				cards[i].SetActive(false);
				tables[i].SetActive(false);		
				i = i + 1;
			}
			cards[UISettings.selectionSet].SetActive(true);
		}
		
		prevSet = UISettings.selectionSet;
		
		tables[UISettings.selectionSet].SetActive(UISettings.showTable);
	}
	
}
