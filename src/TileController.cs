/*
 * Handles one tile of a matching game: clicking selects a free tile, and clicking a second tile
 * with the same CreateTiles.NumsArray value removes both. Tiles share state only through
 * CreateTiles statics: the selected coordinates, the match flag, ActiveArray cells and the undo
 * counters. The clicked tile hides itself and sets match; in its Update, the previously selected
 * grey-tinted tile sees match and calls Disappear. Both tiles therefore record the same undoMove
 * number, and a later doUndo with that number restores both.
 */
using UnityEngine;
using System.Collections;


[System.Serializable]
public class TileController : MonoBehaviour {
	
	private int myx;
	private int myy;
	private int myz;
	public AudioClip select;
	public AudioClip match;
	public Color gris;
	public Color blanco;
	public Color[] smokeColor;
	public int undoMoveDisappeared = -10;

	// Use this for initialization
	public virtual void Start () {

		// Grid indices come from world position divided by tile spacing, for example x 6.45 / 2.15
		// gives column 3.
		myx = (int)(Mathf.Round (transform.position.x/2.15f));
		myy = (int)(Mathf.Round (transform.position.z/3.08f));
		myz = (int)(Mathf.Round (transform.position.y/1f));

		blanco = GetComponent<Renderer>().material.color;
		
		if (UISettings.selectionSet == 1) {
			// Only selection set 1 gives the selection tint full alpha; every other set gives it
			// zero alpha.
			gris = new Vector4(gris.r, gris.g, gris.b, 1);
		} else {
			gris = new Vector4(gris.r, gris.g, gris.b, 0);
		}
		
	}
	
	public virtual IEnumerator OnMouseDown () {
		
		if (CreateTiles.match == false) {
			// A tile can be selected when a side neighbour cell and the cell above both hold
			// something other than -1, which is the value a restored tile writes back into its
			// cell.
			if( CreateTiles.ActiveArray[myx-1][myy][myz] != -1 || CreateTiles.ActiveArray[myx+1][myy][myz] != -1) {
				if(CreateTiles.ActiveArray[myx][myy][myz+1] != -1) {
					GetComponent<AudioSource>().clip = select;
					GetComponent<AudioSource>().volume = UISettings.volumeFX;
					GetComponent<AudioSource>().Play();
					
						// Clicking the tile that is already selected deselects it; 0,0,0 stands
						// for no selection.
						if(GetComponent<Renderer>().material.color == gris) {
							GetComponent<Renderer>().material.color = blanco;
							CreateTiles.selectedx = 0;
							CreateTiles.selectedy = 0; 
							CreateTiles.selectedz = 0;
							CreateTiles.match = false;
							CreateTiles.checkgame = true;
						} else {
							if(CreateTiles.NumsArray[CreateTiles.selectedx][CreateTiles.selectedy][CreateTiles.selectedz] == CreateTiles.NumsArray[myx][myy][myz]) {
								CreateTiles.match = true;
								
								gameObject.GetComponent<BoxCollider>().enabled = false;
								GetComponent<AudioSource>().clip = match;
								GetComponent<AudioSource>().volume = UISettings.volumeFX;
								GetComponent<AudioSource>().Play();
								CreateTiles.undoMove += 1;
								
								foreach(ParticleSystem fx in gameObject.GetComponentsInChildren<ParticleSystem>()) {									
									ParticleSystem.MainModule main = fx.main;
									main.startColor = new ParticleSystem.MinMaxGradient(smokeColor[UISettings.selectionSet]);
									fx.Play();
								}

								gameObject.GetComponent<Renderer>().enabled = false;
								undoMoveDisappeared = CreateTiles.undoMove;															
								CreateTiles.ActiveArray[myx][myy][myz] = CreateTiles.undoMove;
								CreateTiles.movescounter+=1;
								
								// checkgame is raised only after a 0.3 second delay, once the
								// effects have started.
								yield return new WaitForSeconds(0.3f);

								CreateTiles.checkgame = true;
								
							} else {
								GetComponent<Renderer>().material.color = gris;
								CreateTiles.selectedx = myx;
								CreateTiles.selectedy = myy;
								CreateTiles.selectedz = myz;
								CreateTiles.match = false;
								CreateTiles.checkgame = true;
							}							
						}
				}
			}
				
		}
		
	}
	
	// Update is called once per frame
	public virtual void Update () {
		// Compares x and y only, so a tile in the selected column and row but at another height
		// keeps its tint.
		if ((CreateTiles.selectedx != myx) || (CreateTiles.selectedy != myy)) {
			GetComponent<Renderer>().material.color = blanco;
		}
		
		if (CreateTiles.match == true && GetComponent<Renderer>().material.color == gris) {
			CreateTiles.matchchange = true;
			Disappear();
			CreateTiles.ActiveArray[myx][myy][myz] = CreateTiles.undoMove;
			CreateTiles.selectedx = 0;
			CreateTiles.selectedy = 0;
			CreateTiles.selectedz = 0;		
		}
		
		if (CreateTiles.shuffle == true) {
			Destroy(gameObject);
		}		

		// An undo number equal to this tile's removal number brings the tile back, marks its cell
		// -1 and clears the stored number.
		if (CreateTiles.doUndo > 0 && undoMoveDisappeared == CreateTiles.doUndo) {
			gameObject.GetComponent<Renderer>().enabled = true;
			gameObject.GetComponent<BoxCollider>().enabled = true;
			CreateTiles.ActiveArray[myx][myy][myz] = -1;
			undoMoveDisappeared = 0;
		}		
		
	}
	
	public virtual void Disappear() {

		undoMoveDisappeared = CreateTiles.undoMove;

		gameObject.GetComponent<BoxCollider>().enabled = false;
		GetComponent<AudioSource>().clip = match;		
		GetComponent<AudioSource>().volume = UISettings.volumeFX;
		GetComponent<AudioSource>().Play();
		
		foreach(ParticleSystem fx in gameObject.GetComponentsInChildren<ParticleSystem>()) {
			ParticleSystem.MainModule main = fx.main;
			main.startColor = new ParticleSystem.MinMaxGradient(smokeColor[UISettings.selectionSet]);
			fx.Play();
		}
		
		gameObject.GetComponent<Renderer>().enabled = false;
	}

	
}
