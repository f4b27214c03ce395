/*
 * Builds a layered tile board in static grid arrays, gives every tile a face number so faces come
 * in pairs, and spawns one Tile clone per occupied cell. The board is then checked again whenever
 * another part of the game raises checkgame. Awake loads the material set picked by
 * UISettings.selectionSet. Start then either generates a fresh layout or rebuilds the scene from
 * the static NumsArray and ActiveArray, which outlive a scene reload. In ActiveArray, -1 is a
 * present tile, 0 is no tile, and a positive number marks a removed tile by its move number, which
 * undo uses to bring pairs back. Update handles board checks, hints and undo; LateUpdate shows the
 * end-state gong image; ShuffleTiles deals faces and spawns the objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Holds all board state as statics shared with other game scripts, plus scene references set in
/// the inspector.
/// </summary>
[Serializable]

public class CreateTiles : MonoBehaviour {
	// Associate Materials to MirahJong Tiles
	private Material[] Materials = new Material[48];
	private Material[] Materials2 = new Material[48];
	private Material[] Materials3 = new Material[48];
	private Material[] Materials4 = new Material[48];
	private Material[] Materials5 = new Material[48];
	private Material[] Materials6 = new Material[48];
	private Material[] Materials7 = new Material[48];
	private Material[] Materials8 = new Material[48];
	private Material[] Materials9 = new Material[48];
	private Material[] Materials10 = new Material[48];
	/// <summary>
	/// Three-finger swipe tracking: each finger's start point and its movement since then, used to
	/// detect the undo gesture.
	/// </summary>
	public Vector2 startPos1;
	public Vector2 startPos2;
	public Vector2 startPos3;
	public Vector2 direction1;
	public Vector2 direction2;
	public Vector2 direction3;
	public bool directionChosen;
	/// <summary>
	/// When set, the next Update recounts tiles and tests for a cleared or blocked board, then
	/// clears the flag.
	/// </summary>
	public static bool checkgame;
	public static bool hinted;
	public static bool shuffle;
	/// <summary>
	/// When true, ShuffleTiles skips the cross-floor face swaps, so a relax-mode reshuffle only
	/// redeals faces in place.
	/// </summary>
	public static bool reshuffle;
	public static int movescounter;
	public static int initialx;
	public static int initialz;
	/// <summary>
	/// Grid coordinates of the selected tile; all three at zero means nothing is selected, which
	/// the hint code tests for.
	/// </summary>
	public static int selectedx;
	public static int selectedy;
	public static int selectedz;
	public static int tilerange;
	/// <summary>
	/// Face number for each cell, indexed [column 0..19][row 0..9][floor], where 0 means no face.
	/// </summary>
	public static int[][][] NumsArray;
	/// <summary>
	/// Floor-0 templates of tilerange*2 by tilerange cells (-1 tile, 0 gap), mirrored into the four
	/// quadrants of the board.
	/// </summary>
	public static List<int>[] BoolArray;
	public static List<int>[] BoolArray2;
	public static int[][][] ActiveArray;
	public static int maxfloors;
	public static int tilecount;
	public static bool match;
	public GameObject Tile;
	public GameObject[] Tables;
	public Light myhalo;
	public static bool matchchange;
	public AudioClip ending;
	public AudioClip koin;
	public AudioClip intro;
	public AudioClip nothingToUndo;
	public AudioClip undoClip;
	public Light mainLight;
	public RawImage gongImage;
	public Texture2D[] gongBlocked;
	public Texture2D[] gongCleared;
	public Texture2D[] gongRestart;
	/// <summary>
	/// Set for a new game so the first board check records the starting tile count used by the
	/// score.
	/// </summary>
	private bool firstpass;
	private bool gameCleared;
	private bool gameBlocked;
	private bool gameRestart;

	private int skinTextSize;
	
	private TextAnchor skinTextAlignement;
	
	private Color skinTextColor;
	
	public GUISkin skinrest;
	private bool showInst;

	/// <summary>
	/// Runs before Start, so the material array is filled before any tile is spawned.
	/// </summary>
	public virtual void Awake() {
		Resources.UnloadUnusedAssets ();
		object[] theMaterials=null;
		// Resource folder numbers start at one, so set index 0 loads folder suffix 1.
		int theset=(UISettings.selectionSet+1);
		// A null current pipeline means the built-in renderer; otherwise the URP folder of the
		// same number is loaded.
		if (GraphicsSettings.currentRenderPipeline==null){
			Debug.Log ("Using Built-in Render Pipeline.");
			theMaterials= Resources.LoadAll("Materials"+theset.ToString());
		}else{
			theMaterials= Resources.LoadAll("MaterialsURP"+theset.ToString());
		}
		for(int i=0; i<theMaterials.Length; i++)
		{
			if (UISettings.selectionSet == 0) {
				Materials[i] = theMaterials[i] as Material;
			}
		
			if (UISettings.selectionSet == 1) {
				Materials2[i] = theMaterials[i] as Material;
			}
		
			if (UISettings.selectionSet == 2) {
				Materials3[i] = theMaterials[i] as Material;
			}

			if (UISettings.selectionSet == 3) {
				Materials4[i] = theMaterials[i] as Material;
			}

			if (UISettings.selectionSet == 4) {
				Materials5[i] = theMaterials[i] as Material;
			}

			if (UISettings.selectionSet == 5) {
				Materials6[i] = theMaterials[i] as Material;
			}

			if (UISettings.selectionSet == 6) {
				Materials7[i] = theMaterials[i] as Material;
			}

			if (UISettings.selectionSet == 7) {
				Materials8[i] = theMaterials[i] as Material;
			}


			if (UISettings.selectionSet == 8) {
				Materials9[i] = theMaterials[i] as Material;
			}
		

			if (UISettings.selectionSet == 9) {
				Materials10[i] = theMaterials[i] as Material;
			}
		}
	}

	/// <summary>
	/// Resets per-scene flags, then builds the board for a new game or restores it from the static
	/// arrays after a scene reload.
	/// </summary>
	public virtual void Start () {
		matchchange = false;
		hinted = false;
		myhalo.enabled = false;
		reshuffle = false;
		shuffle = false;
		selectedx = 0;
		selectedy = 0;
		selectedz = 0;
		UISettings.score = 0;
		UIScores.posted = false;
		// Relax mode marks scores as already posted.
		if (UISettings.relaxMode) {
			UIScores.posted = true;
		}

		if (UISettings.startNewGame) {
			UINavigation.timer = 0;
			UIAbout.coincharged = false;
			movescounter = 0;
			undoMove = 0;
			doUndo = 0;
			checkgame = false;
			// Level 0, 1 and 2 map to tilerange 3, 4 and 5, which set the template size and so the
			// board width.
			maxfloors = 12;
			tilerange = 3;
			if (UISettings.selectionLevel== 0) {
				tilerange = 3;
			}
			if (UISettings.selectionLevel== 1) {
				tilerange = 4;
			}
			if (UISettings.selectionLevel == 2) {
				tilerange = 5;
			}
			match = false;
			// Both templates start full (-1) and get gaps cut next; NumsArray and ActiveArray are
			// given their full size further below.
			BoolArray = new List<int>[tilerange * 2];
			BoolArray2 = new List<int>[tilerange * 2];
			NumsArray = new int[20][][];
			ActiveArray = new int[20][][];
			for (int k = 0; k < tilerange * 2; k++) {
				BoolArray[k] = new List<int> ();
				BoolArray2[k] = new List<int> ();
				NumsArray[k] = new int[tilerange][];
				ActiveArray[k] = new int[tilerange][];
				for (int l = 0; l < tilerange; l++) {
					BoolArray [k].Add (-1);
					BoolArray2 [k].Add (-1);
				}			
			}
			// Clears the outer corner cell and its two neighbours. With tilerange 3 these are
			// [5][2], [4][2] and [5][1], which after mirroring become the four corners of the
			// board.
			BoolArray [tilerange * 2 - 1] [tilerange - 1] = 0;
			BoolArray [tilerange * 2 - 2] [tilerange - 1] = 0;
			BoolArray [tilerange * 2 - 1] [tilerange - 2] = 0;

			BoolArray2 [tilerange * 2 - 1] [tilerange - 1] = 0;
			BoolArray2 [tilerange * 2 - 2] [tilerange - 1] = 0;
			BoolArray2 [tilerange * 2 - 1] [tilerange - 2] = 0;
			int randomGaps = 0;
			if (tilerange == 3) {
				randomGaps = 3;
			}
			if (tilerange == 4) {
				randomGaps = 5;
			}
			// The largest layout also clears the whole last template column and a further notch
			// near the corner.
			if (tilerange == 5) {
				randomGaps = 6;
				BoolArray [9] [0] = 0;
				BoolArray [9] [1] = 0;
				BoolArray [9] [2] = 0;
				BoolArray [9] [3] = 0;
				BoolArray [9] [4] = 0;
				BoolArray [8] [4] = 0;
				BoolArray [7] [4] = 0;
				BoolArray [8] [3] = 0;
			
				BoolArray2 [9] [0] = 0;
				BoolArray2 [9] [1] = 0;
				BoolArray2 [9] [2] = 0;
				BoolArray2 [9] [3] = 0;
				BoolArray2 [9] [4] = 0;
				BoolArray2 [8] [4] = 0;
				BoolArray2 [7] [4] = 0;
				BoolArray2 [8] [3] = 0;
			}

			// Starts on the corner cell, which is already 0, so each while loop draws random cells
			// at least once until it lands on a cell that is still a tile.
			int initialx = tilerange * 2 - 1;
			int initialz = tilerange - 1;
			// Cuts randomGaps extra holes (3, 5 or 6) into each template on its own, so the two
			// halves of the board differ.
			for (int u = 0; u < randomGaps; u++) {
				while (BoolArray [initialx] [initialz] == 0) {
					initialx = UnityEngine.Random.Range (0, tilerange * 2);
					initialz = UnityEngine.Random.Range (0, tilerange);
				}
				BoolArray [initialx] [initialz] = 0;
				initialx = tilerange * 2 - 1;
				initialz = tilerange - 1;
				while (BoolArray2 [initialx] [initialz] == 0) {
					initialx = UnityEngine.Random.Range (0, tilerange * 2);
					initialz = UnityEngine.Random.Range (0, tilerange);
				}
				BoolArray2 [initialx] [initialz] = 0;
			}

			// Grid of 20 columns by 10 rows by maxfloors, all zero (empty) before the layout is
			// written in.
			for (int j = 0; j < 20; j++) {
				ActiveArray[j] = new int[10][];
				NumsArray[j] = new int[10][];
				for (int m = 0; m < 10; m++) {
					ActiveArray[j][m] = new int[maxfloors];
					NumsArray[j][m] = new int[maxfloors];
					for (int n = 0; n < maxfloors; n++) {
						ActiveArray[j][m][n] = 0;
						NumsArray[j][m][n] = 0;
					}
				}
			}
			// Mirrors template cell (j,m) around the board centre between columns 9/10 and rows
			// 4/5: BoolArray fills rows 5 and up, BoolArray2 fills rows 4 and down, each at
			// columns j+10 and 9-j. For tilerange 3 this covers columns 4..15 and rows 2..7.
			for (int j = 0; j < tilerange * 2; j++) {
				for (int m = 0; m < tilerange; m++) {
					ActiveArray [j + 10] [m + 5] [0] = BoolArray [j] [m];
					ActiveArray [j + 10] [4 - m] [0] = BoolArray2 [j] [m];
					ActiveArray [9 - j] [m + 5] [0] = BoolArray [j] [m];
					ActiveArray [9 - j] [4 - m] [0] = BoolArray2 [j] [m];
				}
			}

			// For tilerange 5, extra narrows the column scan by one on each side so that j-1 and
			// j+1 stay inside 0..19.
			int extra = 0;
			if (tilerange == 5) {
				extra = 1;
			}
			// Stacks floors: a cell gets a tile when the cell below is a tile and at least three
			// of that cell's four side neighbours are tiles. For tilerange 3 the scan covers
			// columns 5..14 and rows 3..6, so the outer ring of floor 0 is never built on.
			for (int n = 1; n < maxfloors; n++) {
				for (int j = 11 - tilerange * 2 + extra; j < 9 + tilerange * 2 - extra; j++) {
					for (int m = 6 - tilerange; m < 4 + tilerange; m++) {
						int counterneighbor = 0;

						if (ActiveArray [j + 1] [m] [n - 1] == -1) {
							counterneighbor++;
						}
						if (ActiveArray [j - 1] [m] [n - 1] == -1) {
							counterneighbor++;
						}
						if (ActiveArray [j] [m + 1] [n - 1] == -1) {
							counterneighbor++;
						}
						if (ActiveArray [j] [m - 1] [n - 1] == -1) {
							counterneighbor++;
						}

						if (ActiveArray [j] [m] [n - 1] == -1 && counterneighbor > 2) {
							ActiveArray [j] [m] [n] = -1;
						}
					}
				}
			}
			// Deals faces and spawns the objects for the new layout.
			ShuffleTiles ();
			GetComponent<AudioSource>().clip = intro;
			GetComponent<AudioSource>().volume = UISettings.volumeFX;
			GetComponent<AudioSource>().Play();
			// Cleared so that a later reload of this scene takes the restore branch instead of
			// generating a new board.
			UISettings.startNewGame = false;
			firstpass = true;
		}//endif Start

		else {
			// Restore branch: respawns tiles from the static arrays kept from the previous load of
			// this scene.
			for (int n = 0; n < maxfloors; n++) {

				for (int j = 0; j < 20; ++j) {
					for (int m = 0; m < 10; ++m) {
						// Cells without a face are forced empty, so nothing is spawned for them.
						if (NumsArray[j][m][n] == 0) {
							ActiveArray[j][m][n] = 0;
						}
						// Non-zero covers removed tiles as well. They are spawned hidden, with no
						// collider or renderer, and given their move number so that undo can show
						// them again.
						if (ActiveArray [j] [m] [n] != 0) {
							// Column maps to x at 2.15 units, floor to y at 1 unit, and row to z
							// at 3.08 units; the name tile[j,m,n] is what the hint code looks up
							// with GameObject.Find.
							GameObject newTile = Instantiate (Tile, new Vector3 (j * 2.15f, n, m * 3.08f), Tile.transform.rotation);
							newTile.name = "tile[" + j.ToString () + "," + m.ToString () + "," + n.ToString () + "]";

							newTile.SetActive (true);
							if (ActiveArray [j] [m] [n] != -1) {
								newTile.GetComponent<BoxCollider> ().enabled=false;
								newTile.GetComponent<Renderer> ().enabled = false;
								newTile.GetComponent<TileController> ().undoMoveDisappeared = ActiveArray [j] [m] [n];

							}

							// Face numbers run from 1, so the material index is one lower.
							int arrayNum = NumsArray [j] [m] [n];
							if (UISettings.selectionSet == 0) {
								newTile.GetComponent<Renderer> ().material = Materials [arrayNum - 1];
							}

							if (UISettings.selectionSet == 1) {
								newTile.GetComponent<Renderer> ().material = Materials2 [arrayNum - 1];
							}

							if (UISettings.selectionSet == 2) {
								newTile.GetComponent<Renderer> ().material = Materials3 [arrayNum - 1];
							}

							if (UISettings.selectionSet == 3) {
								newTile.GetComponent<Renderer> ().material = Materials4 [arrayNum - 1];
							}

							if (UISettings.selectionSet == 4) {
								newTile.GetComponent<Renderer> ().material = Materials5 [arrayNum - 1];
							}

							if (UISettings.selectionSet == 5) {
								newTile.GetComponent<Renderer> ().material = Materials6 [arrayNum - 1];
							}

							if (UISettings.selectionSet == 6) {
								newTile.GetComponent<Renderer> ().material = Materials7 [arrayNum - 1];
							}

							if (UISettings.selectionSet == 7) {
								newTile.GetComponent<Renderer> ().material = Materials8 [arrayNum - 1];
							}

							if (UISettings.selectionSet == 8) {
								newTile.GetComponent<Renderer> ().material = Materials9 [arrayNum - 1];
							}

							if (UISettings.selectionSet == 9) {
								newTile.GetComponent<Renderer> ().material = Materials10 [arrayNum - 1];
							}
						}
					}

				}
			}
		}

		// Hides every table, then shows only the one whose index equals the material set, if
		// tables are enabled.
		for(int h=0; h < Tables.Length; ++h)
		{
			Tables[h].SetActive(false);
		}
		if (UISettings.showTable) {
			Tables [UISettings.selectionSet].SetActive (true);
		}

		// Ambient occlusion is on unless the faster-render option is set, which also turns off
		// shadows on the main light.
		var ao = GetComponent<ScreenSpaceAmbientOcclusion>();
		ao.enabled = true;

		if (UISettings.fasterRender) {
			ao.enabled = false;
			mainLight.shadows = LightShadows.None;
		}
		// Makes the first Update count the tiles and test whether the board is playable.
		checkgame = true;
	}
	/// <summary>
	/// Scans floors from the top down and returns the highest floor above 0 that holds a present
	/// tile. It returns 0 when only floor 0 has tiles, since floor 0 is never scanned.
	/// </summary>
	public virtual int topfloor(int maxfloors){
		for (int n = (maxfloors - 1); n > 0; n--) {
			for (int j = 0; j < 20; j++) {
				for (int m = 0; m < 10; m++) {
					if (ActiveArray [j] [m] [n] == -1) {
						return n;
					}
				}
			}
		}
		return 0;
	}
	/// <summary>
	/// doUndo receives the move number that undo last restored.
	/// </summary>
	public static int undoMove;
	bool undoRunning;
	public static int doUndo;
	/// <summary>
	/// pair is the tile object that the hint wobbles; freeLeft and freeRight record which of its
	/// sides has no visible tile.
	/// </summary>
	GameObject pair ;
	bool freeLeft;
	bool freeRight;
	//Update is called once per frame
	public virtual void Update () {
		if (showInst) {
			if (Input.anyKeyDown) {
				showInst = false;
			}
		}
		if(checkgame){
			checkgame=false;
			myhalo.enabled=false;
			// Puts the hinted tile back where it started before the hint is cleared, so the wobble
			// offset is not left behind.
			if (pair) {
				pair.transform.position=initialPosition;
			}
			hinted=false;
			tilecount=0;
			List<int> freeFaces=new List<int>();
			// A tile counts as free when at least one of its left and right neighbours is not a
			// present tile and nothing sits on top of it; each free tile adds its face to
			// freeFaces.
			for (int n = 0; n < maxfloors; n++) {		
				for (int j = 0; j < 20; ++j) {
					for (int m = 0; m < 10; ++m) {
						if (ActiveArray[j][m][n] == -1) {
							tilecount++;
							if (ActiveArray[j-1][m][n] != -1 || ActiveArray[j+1][m][n] != -1) {
								if(ActiveArray[j][m][n+1]!=-1) {
									freeFaces.Add(NumsArray[j][m][n]);
								}
							}
						}
					}
				}
			}
			// Only the first check after a new game sets the scoring tile count, so undo and
			// removals later do not change it.
			if (firstpass) {
				UISettings.tilesToScore=tilecount;
				firstpass=false;
			}
			// With no tiles left the board is cleared: the ending sound plays, the score is
			// computed, and the next load of the scene starts a new game.
			if (tilecount==0) {
				GetComponent<AudioSource>().clip = ending;
				GetComponent<AudioSource>().volume = UISettings.volumeFX;
				GetComponent<AudioSource>().Play();				
				gameCleared=true;
				calculateScore();
				UISettings.startNewGame=true;

			} else {
				// Tests every pair of free faces; any two equal faces mean at least one legal move
				// remains.
				bool freePair=false;
				for (int j=0; j<freeFaces.Count-1; j++){
					for (int i=j+1; i<freeFaces.Count; i++){
						if (freeFaces[j]==freeFaces[i]){
							freePair=true;
						}
					}
				}

				// With no matching free pair and an even tile count the board is stuck. Relax mode
				// shows the blocked gong and reshuffles; otherwise the restart gong shows and
				// ReShuffleTiles reloads the game.
				if (!freePair && tilecount%2==0){
					GetComponent<AudioSource>().clip = ending;
					GetComponent<AudioSource>().volume = UISettings.volumeFX;
					GetComponent<AudioSource>().Play();	
					if (UISettings.relaxMode){
						gameBlocked=true;
					}else{
						gameRestart=true;
					}
					StartCoroutine(ReShuffleTiles());
				}
			}
			// After 20 moves, play goes on only when unlocked or holding koins, and at exactly
			// move 20 one koin charge is attempted. Otherwise the About scene loads and a new game
			// is flagged.
			if (movescounter > 19) {
				if (UIAbout.unlocked || UIAbout.koins>0) {								
					if (!UIAbout.coincharged && UIAbout.koins>0 && movescounter==20){
						StartCoroutine (checkPPPRegister ());
					}		
				} else {
					UISettings.startNewGame = true;
					SceneManager.LoadScene("About");
				}
			}
		}

		// Hint by key: looks for a tile with the same face as the selection, not the selection
		// itself, present and free by the board-check rule. Because later matches overwrite
		// earlier ones, the one kept is on the highest floor, then the highest column, then the
		// highest row.
		if (Input.GetKeyDown ("h") && !hinted) {
			if (selectedx != 0 || selectedy != 0 || selectedz != 0) {
				int hintx = 0;
				int hinty = 0;
				int hintz = 0;
				for (int n = 0; n < maxfloors; n++) {
					for (int j = 0; j < 20; ++j) {
						for (int m = 0; m < 10; ++m) {
							if (NumsArray [j] [m] [n] == NumsArray [selectedx] [selectedy] [selectedz]) {
								if (j != selectedx || m != selectedy || n != selectedz) {
									if (ActiveArray [j] [m] [n] == -1) {
										if (ActiveArray [j - 1] [m] [n] != -1 || ActiveArray [j + 1] [m] [n] != -1) {
											if (ActiveArray [j] [m] [n + 1] != -1) {
												hintx = j;
												hinty = m;
												hintz = n;
											}
										}
									}
								}
							}
						}
					}
				}
				// Neighbours are found by their object names. Removed tiles have their renderer
				// disabled, so they do not count as blocking a side.
				if (hintx != 0 || hinty != 0 || hintz != 0) {
					pair = GameObject.Find ("tile[" + hintx.ToString () + "," + hinty.ToString () + "," + hintz.ToString () + "]");
					freeLeft=true;
					freeRight=true;
					GameObject otherRight = GameObject.Find ("tile[" + (hintx+1).ToString () + "," + hinty.ToString () + "," + hintz.ToString () + "]");
					GameObject otherLeft = GameObject.Find ("tile[" + (hintx-1).ToString () + "," + hinty.ToString () + "," + hintz.ToString () + "]");
					if (otherRight) {
						if (otherRight.GetComponent<MeshRenderer>().enabled){
							freeRight=false;
						}
					}
					if (otherLeft) {
						if (otherLeft.GetComponent<MeshRenderer>().enabled){
							freeLeft=false;
						}
					}

					// The start position is the centre of the wobble and where the tile is put
					// back on the next board check.
					initialPosition=pair.transform.position;
					hinted = true;
				} else {
					//ding-dong
					GetComponent<AudioSource>().clip = nothingToUndo;
					GetComponent<AudioSource>().volume = UISettings.volumeFX;
					GetComponent<AudioSource>().Play();
				}
				// Each hint asked for with a selection adds 20 to the timer, which lowers the
				// score because calculateScore divides by the timer.
				UINavigation.timer += 20;
			} else {
				//ding-dong
				GetComponent<AudioSource>().clip = nothingToUndo;
				GetComponent<AudioSource>().volume = UISettings.volumeFX;
				GetComponent<AudioSource>().Play();
			}
		}

		// A single-finger double tap runs the same hint search. When no partner is found it plays
		// no sound but still adds the 20 penalty.
		if (Input.touchCount > 0 && Input.touchCount == 1) {
			if (Input.GetTouch (0).tapCount == 2) {
				if (!hinted) {
					if (selectedx != 0 || selectedy != 0 || selectedz != 0) {
						int hintx = 0;
						int hinty = 0;
						int hintz = 0;
						for (int n = 0; n < maxfloors; n++) {
							for (int j = 0; j < 20; ++j) {
								for (int m = 0; m < 10; ++m) {
									if (NumsArray [j] [m] [n] == NumsArray [selectedx] [selectedy] [selectedz]) {
										if (j != selectedx || m != selectedy || n != selectedz) {
											if (ActiveArray [j] [m] [n] == -1) {
												if (ActiveArray [j - 1] [m] [n] != -1 || ActiveArray [j + 1] [m] [n] != -1) {
													if (ActiveArray [j] [m] [n + 1] != -1) {
														hintx = j;
														hinty = m;
														hintz = n;
													}
												}
											}
										}
									}
								}
							}
						}
						if (hintx != 0 || hinty != 0 || hintz != 0) {
							pair = GameObject.Find ("tile[" + hintx.ToString () + "," + hinty.ToString () + "," + hintz.ToString () + "]");
							freeLeft=true;
							freeRight=true;
							GameObject otherRight = GameObject.Find ("tile[" + (hintx+1).ToString () + "," + hinty.ToString () + "," + hintz.ToString () + "]");
							GameObject otherLeft = GameObject.Find ("tile[" + (hintx-1).ToString () + "," + hinty.ToString () + "," + hintz.ToString () + "]");
							if (otherRight) {
								if (otherRight.GetComponent<MeshRenderer>().enabled){
									freeRight=false;
								}
							}
							if (otherLeft) {
								if (otherLeft.GetComponent<MeshRenderer>().enabled){
									freeLeft=false;
								}
							}

							initialPosition=pair.transform.position;

							hinted = true;
						} 
						UINavigation.timer += 20;

					} else {
						//ding-dong
						GetComponent<AudioSource>().clip = nothingToUndo;
						GetComponent<AudioSource>().volume = UISettings.volumeFX;
						GetComponent<AudioSource>().Play();
					}
				}
			}
		}

		// Wobbles the hinted tile along x. With both sides free it swings ±0.2 around its start.
		// With only the left side free the offset (sin-1)*0.1 stays in -0.2..0, and with only the
		// right side free (sin+1)*0.1 stays in 0..0.2. With neither side free x stays at its
		// start.
		if (hinted) {
			float x = initialPosition.x;
			phase += Time.smoothDeltaTime*5f; 
			float zosci = Mathf.Sin (phase);
			if (freeLeft && freeRight) {
				x =initialPosition.x  + zosci * 0.2f;
			} else {
				if (freeLeft) {
					x = initialPosition.x + (zosci - 1) * 0.1f;
				}
				if (freeRight) {
					x = initialPosition.x + (zosci + 1) * 0.1f;
				}
			}
			
		// Lerping at 10*deltaTime per frame smooths the movement instead of snapping to the sine
		// value.
		pair.transform.position = Vector3.Lerp (pair.transform.position, new Vector3 (x, pair.transform.position.y, pair.transform.position.z), 10.0f * Time.deltaTime);
		}
		// Resets match one frame later through DelayedMatchChange, so code reading match in this
		// frame still sees it set.
		if (matchchange) {
			StartCoroutine(DelayedMatchChange () );
			matchchange = false;
		}

		// By C# precedence this is (z with either cmd key) or u on its own.
		if (Input.GetKeyDown ("z") && (Input.GetKey ("left cmd") || Input.GetKey ("right cmd")) || Input.GetKeyDown ("u")) {
			StartCoroutine(undo());
		}
		// Gesture tracking runs only while exactly three fingers are down; the first finger
		// lifting is what completes the gesture.
		if (Input.touchCount > 0 && !undoRunning) {
			if (Input.touchCount == 3) {
				Touch theTouch = Input.GetTouch (0);
				Touch theTouch2 = Input.GetTouch (1);
				Touch theTouch3 = Input.GetTouch (2);
				switch (theTouch.phase) {
				case TouchPhase.Began:
					startPos1= theTouch.position;
					directionChosen=false;
					break;
				case TouchPhase.Moved:
					direction1 = theTouch.position - startPos1;
					break;
				case TouchPhase.Ended:
					directionChosen = true;
					break;
				}
				switch (theTouch2.phase) {
				case TouchPhase.Began:
					startPos2 = theTouch2.position;
					break;
				case TouchPhase.Moved:
					direction2 = theTouch2.position - startPos2;
					break;
				}
				switch (theTouch3.phase) {
				case TouchPhase.Began:
					startPos3 = theTouch3.position;
					break;
				case TouchPhase.Moved:
					direction3 = theTouch3.position - startPos3;
					break;
				}
			}
		}
		// Undo fires when finger 1's direction has the same dot product with finger 2 as with
		// finger 3, within 0.001. Three parallel swipes, for example, give 1 and 1.
		if (directionChosen) {
			float dotProduct=Vector2.Dot (direction1.normalized, direction2.normalized);
			float dotProduct2=Vector2.Dot (direction1.normalized, direction3.normalized);
			if (Mathf.Abs(dotProduct- dotProduct2)<0.001f) {
				StartCoroutine(undo());
            }
			directionChosen=false;
		}
	}

	/// <summary>
	/// Shows the end-state gong image, checking cleared first, then blocked, then restart; the
	/// texture is picked by the loaded language index.
	/// </summary>
	public virtual void LateUpdate(){
		if (gameCleared) {
			gongImage.gameObject.SetActive(true);
			gongImage.texture=gongCleared[LanguageManager.loadedLang];
			StartCoroutine(invokeScores());
			return;
		}
		if (gameBlocked) {
			gongImage.gameObject.SetActive(true);
			gongImage.texture=gongBlocked[LanguageManager.loadedLang];
			return;
		}
		if (gameRestart) {
			gongImage.gameObject.SetActive(true);
			gongImage.texture=gongRestart[LanguageManager.loadedLang];
			return;
		}
	}

	/// <summary>
	/// Undo does nothing while an end state is showing. It finds the largest positive value in
	/// ActiveArray, which is the latest removal, and sets every cell holding it back to -1. If
	/// tiles were removed at moves 3 and 7, the two tiles marked 7 return and tilecount rises by 2.
	/// A maximum of 0 means there is nothing to undo.
	/// </summary>
	public virtual IEnumerator undo(){
		if (!gameCleared && !gameBlocked && !gameRestart) {
			int maxmove=0;
			int thevalue=0;
			for (int j = 0; j < 20; ++j) {
				for (int m = 0; m < 10; ++m) {
					for (int n = 0; n < maxfloors; ++n) {
						thevalue = ActiveArray [j] [m] [n];
						if (thevalue > maxmove) {
							maxmove = thevalue;
						}
					}
				}
			}
			if (maxmove == 0) {
				GetComponent<AudioSource>().clip = nothingToUndo;
				GetComponent<AudioSource>().volume = UISettings.volumeFX;
				GetComponent<AudioSource>().Play();
			} else {
				for (int j = 0; j < 20; ++j) {
					for (int m = 0; m < 10; ++m) {
						for (int n = 0; n < maxfloors; ++n) {
							thevalue = ActiveArray [j] [m] [n];
							if (thevalue == maxmove) {
								ActiveArray [j] [m] [n] = -1;
							}
						}
					}
				}
				tilecount+=2;
				doUndo=maxmove;
				checkgame=true;
				// The undo sound plays 0.4 seconds after the grid has already been restored and a
				// recheck requested.
				yield return new WaitForSeconds (0.4f);
				GetComponent<AudioSource>().clip = undoClip;
				GetComponent<AudioSource>().volume = UISettings.volumeFX;
				GetComponent<AudioSource>().Play();
			}
			undoRunning = false;		
		}
	}

	/// <summary>
	/// Relax mode raises shuffle for two seconds, then clears the selection and the blocked state
	/// and redeals faces, with reshuffle keeping floors in place. Other modes wait two seconds and
	/// reload the Game scene as a new game.
	/// </summary>
	public virtual IEnumerator ReShuffleTiles(){
		if (UISettings.relaxMode) {
			reshuffle = true;
			shuffle = true;
			yield return new WaitForSeconds(2f);
			shuffle = false;
			gameBlocked = false;
			selectedx = 0;
			selectedy = 0;
			selectedz = 0;

			match = false;
			ShuffleTiles ();
		
			gongImage.gameObject.SetActive(false);
		} else {
			yield return new WaitForSeconds (2f);
			UISettings.startNewGame = true;
			SceneManager.LoadScene ("Game");
		}
	}

	/// <summary>
	/// Deals faces floor by floor into every present cell, two tiles of the same face per pair, and
	/// retries a floor when placement fails. On new games only, it then swaps end tiles between
	/// floors. Finally it empties faceless cells and spawns a textured object for each present
	/// tile. Removed tiles (positive values) keep their faces.
	/// </summary>
	public virtual void ShuffleTiles() {
		int limit=0;
		int[] tiles=new int[maxfloors];
		int j = 0;
		int m = 0;
		for (int n = 0; n < maxfloors; ++n) {
			tiles[n]=0;
		}
		// Counts present tiles in total (limit) and per floor, and clears their faces so they can
		// be dealt again.
		for (int n = 0; n < maxfloors; ++n) {
			for (j = 0; j < 20; ++j) {
				for (m = 0; m < 10; ++m) {
					if (ActiveArray[j][m][n] == -1) {
						limit++;
						tiles[n]=tiles[n]+1;
						NumsArray[j][m][n] = 0;
					}
				}
			}
		}
		int z = 0, zz = 0, zzz = 0;

		// tilesArray counts pairs dealt per face (index 0 unused). tilesArray2 snapshots it when a
		// floor begins, so a failed attempt rolls the counts back before the floor is retried.
		int[] tilesArray = new int[1+48];
		int[] tilesArray2=new int[1+48];
		for (int t=0; t<48+1;t++){
			tilesArray[t]=0;
			tilesArray2[t]=0;
		}

		for (int n = 0; n < maxfloors; ++n) {

			bool overflow=false;
			int overflowcounter = 0;
			for (int t=0; t<48+1;t++){
				tilesArray2[t]=tilesArray[t];

			}
			// Retries one floor up to 99 times; overflow stays true only if every pair on that
			// floor was placed.
			while (overflowcounter < 99 && !overflow) {
				for (int t=0; t<48+1;t++){
					tilesArray[t]=tilesArray2[t];
					
				}
				for (j = 0; j < 20; ++j) {
					for (m = 0; m < 10; ++m) {
						NumsArray[j][m][n] = 0;
					}
				}
				overflow=true;
				overflowcounter++;
				// A floor with an odd count gets one cell too few faces. With 25 tiles, 12 pairs
				// are dealt and the leftover cell is emptied in the final pass.
				int lim= tiles[n]/2;
				for (int i = 0; i < lim; ++i) {
					z = UnityEngine.Random.Range(0, 20);
					zz = UnityEngine.Random.Range(0, 10);
					int tilearray=UnityEngine.Random.Range(1,48+1);
					// A face is drawn again once its pair count passes limit/48+1. With limit 144
					// that bound is 4, so a face can reach at most 5 pairs.
					while (tilesArray [tilearray] > (limit/48+1)){
						tilearray=UnityEngine.Random.Range(1,48+1);
					}
					tilesArray[tilearray]=tilesArray[tilearray]+1;
					zzz = 0;
					// Draws random cells until one is a present tile still without a face, giving
					// up after 1000 draws. If the cell next to a draw is an empty slot, the draw
					// slides to the far end of that run of empty slots when the cell beyond that
					// end already has a face.
					while (zzz < 1000 && (ActiveArray [z] [zz] [n] != -1 || NumsArray [z] [zz] [n] != 0)) {
						z = UnityEngine.Random.Range(0, 20);
						zz = UnityEngine.Random.Range(0, 10);

						if (z>1 && NumsArray [z-1] [zz] [n] == 0 && ActiveArray [z-1] [zz] [n] == -1) {
							//Vasa arriba hasta tope o espacio libre
							int w=z-1;
							while (w>0 && (NumsArray [w-1] [zz] [n] == 0&& ActiveArray [w-1] [zz] [n] == -1)) {
								w--;
							}
							//Si [98][1][2]!=0 dejas [99][1][1]
							if (NumsArray [w-1] [zz] [n] != 0 ) {		
								z=w;
							} 
						}
						if (z<18 && NumsArray [z+1] [zz] [n] == 0 && ActiveArray [z+1] [zz] [n] == -1) {
							//Vasa arriba hasta tope o espacio libre
							int x=z+1;
							while (x<19 && (NumsArray [x+1] [zz] [n] == 0&& ActiveArray [x+1] [zz] [n] == -1)) {
								x++;
							}
							//Si [98][1][2]!=0 dejas [99][1][1]
							if (NumsArray [x+1] [zz] [n] != 0 ) {		
								z=x;
							} 
						}


						zzz++;
					}
					// Running out of draws fails the attempt, so the floor is dealt again.
					if (zzz>999){
						overflow=false;
					}
					NumsArray [z] [zz] [n] = tilearray;
					int currentz = z;
					int currentzz = zz;
					bool tilego = false;
					zzz = 0;
					// Places the second tile of the pair the same way. tilego rejects a cell right
					// beside the first tile in the same row, so the two equal faces are never
					// placed side by side.
					while (zzz < 1000 && (ActiveArray [z] [zz] [n] != -1 || NumsArray [z] [zz] [n] != 0)|| tilego) {
						z = UnityEngine.Random.Range(0, 20);
						zz = UnityEngine.Random.Range(0, 10);
						if (z>1 && NumsArray [z-1] [zz] [n] == 0 && ActiveArray [z-1] [zz] [n] == -1) {
							//Vasa arriba hasta tope o espacio libre
							int w=z-1;
							while (w>0 && (NumsArray [w-1] [zz] [n] == 0&& ActiveArray [w-1] [zz] [n] == -1)) {
								w--;
							}
							if (NumsArray [w-1] [zz] [n] != 0 ) {		
								z=w;
							} 
						}
						if (z<18 && NumsArray [z+1] [zz] [n] == 0 && ActiveArray [z+1] [zz] [n] == -1) {
							//Vasa arriba hasta tope o espacio libre
							int x=z+1;
							while (x<19 && (NumsArray [x+1] [zz] [n] == 0&& ActiveArray [x+1] [zz] [n] == -1)) {
								x++;
							}
							if (NumsArray [x+1] [zz] [n] != 0 ) {		
								z=x;
							} 
						}
						tilego=false;
						if (i<lim-1 && zz==currentzz ){ 
							if (z>0 && z-1==currentz ||z<19 && z+1==currentz ){
								tilego=true;
							}
						}
						zzz++;
					}
					// For the last pair the side-by-side case is not rejected but fails the whole
					// attempt instead.
					if (i==lim-1 && zz==currentzz ){ 
						if (z>0 && z-1==currentz ||z<19 && z+1==currentz ){
							overflow=false;
						}
					}
					if (zzz > 999){
						overflow=false;
					}
					NumsArray [z] [zz] [n] = tilearray;
				}
			}
			if (overflowcounter > 99) {
				print("Overflow4");
			}
		}
		// Cross-floor swaps for new games. For each floor from 1 up, the leftmost tile of a random
		// row swaps faces with the rightmost tile of a random row on the floor below, and then the
		// reverse (the rightmost upper tile with a leftmost lower tile).
		if (!reshuffle) {
			int thetop = topfloor(maxfloors);
			for (int n = 1; n < thetop+1; n++) {//primera fila no se modifica
				zzz = 0;
				while (zzz == 0) {
					zz = UnityEngine.Random.Range(0, 10);
					zzz = 0;
					for (j=0; j<19; j++) {
						if (ActiveArray [j] [zz] [n] == -1) {
							zzz++;
						}
					}		
				}
				j = 0;
				m = zz;
				while (ActiveArray [j] [m] [n] != -1) {
					j++;
				}
				zzz = 0;
				bool repeat = true;
				int tries;
				// Redraws the lower tile when it has a tile on top of it, when its face equals the
				// upper tile's face, or when it equals the face directly under the upper tile. If
				// the 100 tries run out, the Game scene is reloaded and the deal ends.
				for (tries=0; tries<100 & repeat; tries++) {
					repeat = false;
					zzz = 0;
					while (zzz == 0) {
						zz = UnityEngine.Random.Range(0, 10);
						zzz = 0;
						z=19;
						for (z=19; z>0; z--) {
							if (ActiveArray [z] [zz] [n-1] == -1) {
								zzz++;
							}
						}		
					}
					z= 19;
					zzz= zz;
					while (ActiveArray [z] [zzz] [n-1] != -1) {
						z--;
					}
					if (NumsArray[j][m][n-1]==NumsArray[z][zzz][n-1]){						
						repeat = true;
					}
					if (ActiveArray[z][zzz][n] == -1){
						repeat = true;
					}
					if (NumsArray[j][m][n]==NumsArray[z][zzz][n-1]){						
						repeat = true;
					}
				}
				if (tries>99){
					SceneManager.LoadScene("Game");
					return;
				}
				int swap = NumsArray[z][zzz][n - 1];
				NumsArray[z][zzz][n - 1] = NumsArray[j][m][n];
				NumsArray[j][m][n] = swap;
				
				zzz = 0;
				while (zzz == 0) {
					zz = UnityEngine.Random.Range(0, 10);
					zzz = 0;
					for (j=19; j>0; j--) {
						if (ActiveArray [j] [zz] [n] == -1) {
							zzz++;
						}
					}		
				}
				j = 19;
				m = zz;
				while (ActiveArray [j] [m] [n] != -1) {
					j--;
				}
				zzz = 0;

				repeat = true;
				for (tries=0; tries<100 & repeat; tries++) {
					repeat = false;
					zzz = 0;
					while (zzz == 0) {
						zz = UnityEngine.Random.Range(0, 10);
						zzz = 0;
						z=0;
						for (z=0; z<19; z++) {
							if (ActiveArray [z] [zz] [n-1] == -1) {
								zzz++;
							}
						}		
					}
					z= 0;
					zzz= zz;
					while (ActiveArray [z] [zzz] [n-1] != -1) {
						z++;
					}
					if (NumsArray[j][m][n-1]==NumsArray[z][zzz][n-1]){						
						repeat = true;
					}
					if (ActiveArray[z][zzz][n] == -1){
						repeat = true;
					}
					if (NumsArray[j][m][n]==NumsArray[z][zzz][n-1]){						
						repeat = true;
					}
				}
				if (tries>99){
					SceneManager.LoadScene("Game");
					return;
				}

				swap = NumsArray[z][zzz][n - 1];
				NumsArray[z][zzz][n - 1] = NumsArray[j][m][n];
				NumsArray[j][m][n] = swap;
				

			}
			
		}

		// A cell with no face becomes empty, and each present tile is spawned with the same name
		// and position scheme as in Start.
		for (int n = 0; n < maxfloors; ++n) {			
			for (j = 0; j < 20; ++j) {
				for (m = 0; m < 10; ++m) {
					if (NumsArray[j][m][n] == 0) {
						ActiveArray[j][m][n] = 0;
					}
					if (ActiveArray[j][m][n] == -1) {
						GameObject newTile = Instantiate(Tile, new Vector3(j * 2.15f, n, m * 3.08f), Tile.transform.rotation);
						newTile.name = "tile[" + j.ToString() + "," + m.ToString() + "," + n.ToString() + "]";
						newTile.SetActive(true);

						int arrayNum = NumsArray[j][m][n];
						if (UISettings.selectionSet == 0) {
							newTile.GetComponent<Renderer>().material = Materials[arrayNum - 1];
						}
						
						if (UISettings.selectionSet == 1) {
							newTile.GetComponent<Renderer>().material = Materials2[arrayNum - 1];
						}
						
						if (UISettings.selectionSet == 2) {
							newTile.GetComponent<Renderer>().material = Materials3[arrayNum - 1];
						}
						
						if (UISettings.selectionSet == 3) {
							newTile.GetComponent<Renderer>().material = Materials4[arrayNum - 1];
						}
						
						if (UISettings.selectionSet == 4) {
							newTile.GetComponent<Renderer>().material = Materials5[arrayNum - 1];
						}
						
						if (UISettings.selectionSet == 5) {
							newTile.GetComponent<Renderer>().material = Materials6[arrayNum - 1];
						}
						
						if (UISettings.selectionSet == 6) {
							newTile.GetComponent<Renderer>().material = Materials7[arrayNum - 1];
						}
						
						if (UISettings.selectionSet == 7) {
							newTile.GetComponent<Renderer>().material = Materials8[arrayNum - 1];
						}
						
						if (UISettings.selectionSet == 8) {
							newTile.GetComponent<Renderer>().material = Materials9[arrayNum - 1];
						}
						
						if (UISettings.selectionSet == 9) {
							newTile.GetComponent<Renderer>().material = Materials10[arrayNum - 1];
						}
					}
				}

			}
		}
		// Cleared so that later new-game deals run the cross-floor swaps again.
		reshuffle = false;
	}
	/// <summary>
	/// phase builds up across frames and feeds the sine of the hint wobble; it is not reset between
	/// hints.
	/// </summary>
	float phase;
	Vector3 initialPosition;
	/// <summary>
	/// Posts the stored key, then splits the response at '&gt;' after removing "&lt;br". Element 1
	/// is taken as an identifier and element 2 as a count. If the identifier matches a local device
	/// value and the count is at least 1, a second post is sent; when it succeeds koins becomes
	/// count-1 and coincharged is set.
	/// </summary>
	public virtual IEnumerator checkPPPRegister() {
		string getCoins="";
		WWWForm form = new WWWForm();
		form.AddField("id", "null");
		form.AddField("Key", PlayerPrefs.GetString("KeyCode",""));
		WWW www = new WWW(UIAbout.thepaddress, form);
		int isapplecoin = 0;
		yield return www;
		if (!string.IsNullOrEmpty(www.error)) {
			getCoins="Error";
		} else {            
			 getCoins = www.text;
			if ( getCoins  != null && getCoins != ""){
				getCoins = getCoins.Replace("<br","");
				string[] thekoins = getCoins.Split(">"[0]);
				getCoins = thekoins[1];
				isapplecoin = int.Parse(thekoins[2]);
			}
		}
		// Retries once after two seconds when no response text was read.
		if (getCoins == null){// lost connection
			yield return new WaitForSeconds(2.0f);	
			www = new WWW(UIAbout.thepaddress, form);
			yield return www;
			if (!string.IsNullOrEmpty(www.error)) {
				getCoins="Error";
			} else {            
				getCoins = www.text;
				if ( getCoins  != null && getCoins != ""){
					getCoins = getCoins.Replace("<br","");
					string[] thekoins = getCoins.Split(">"[0]);
					getCoins = thekoins[1];
					isapplecoin = int.Parse(thekoins[2]);
				}
			}
		}
		// A failed request leaves no koins, so Update sends the player to About on the next check.
		if (getCoins == "Error") {
			UIAbout.koins = 0;
		}

		string[] thedevices=null;
		// On mobile the list holds one null entry, so in practice only the deviceUniqueIdentifier
		// comparison can match.
		if (PlayIntroSound.mobile) {
			thedevices=new string[1];
		} else {
			thedevices= MacFinder.GetMacAddress();
		}
		if (Containss (thedevices , getCoins.ToUpper ()) || getCoins==SystemInfo.deviceUniqueIdentifier) {
			if (isapplecoin < 1) {
				UIAbout.koins = 0;
			}else {
				form = new WWWForm();
				form.AddField("id", "null");
				form.AddField("Key", PlayIntroSound.thecode);
				www = new WWW(UIAbout.theppaddress, form);
				yield return www;
				if (string.IsNullOrEmpty(www.error)) {
					UIAbout.koins = isapplecoin-1;
					UIAbout.coincharged = true;
					GetComponent<AudioSource>().clip=koin;
					GetComponent<AudioSource>().volume = UISettings.volumeFX;
					GetComponent<AudioSource>().Play();
				}
			}
		}
	}
	/// <summary>
	/// Linear scan that returns true if any element equals the word; an empty array gives false.
	/// </summary>
	public virtual bool Containss(string[] arreglo, string palabra){
		bool Resultado = false;
		for (int i = 0; i < arreglo.Length; i++) {
			if (arreglo[i] == palabra){
				Resultado = true;
			}
		}
		return Resultado;		
	}

	/// <summary>
	/// Waits one frame, then clears match.
	/// </summary>
	public virtual IEnumerator DelayedMatchChange(){
		yield return null;
		match = false;
		
	}
	/// <summary>
	/// Score is tiles per unit of timer times 10000, scaled up by tiles/800. Hint penalties raise
	/// the timer and so lower the score.
	/// </summary>
	public virtual void calculateScore(){
		Debug.Log ("TilesToScore "+UISettings.tilesToScore.ToString());
		//tiles/seg*10000*(1+tiles/800)
		UISettings.score= (int)System.Math.Round(UISettings.tilesToScore / UINavigation.timer * 10000f * (1+UISettings.tilesToScore/800f),0);
		Debug.Log ("UINavigation.timer " +UINavigation.timer.ToString());
		Debug.Log ("UISettings.score " +UISettings.score.ToString());
	}

	/// <summary>
	/// Waits five seconds, then loads Scores when unlocked outside relax mode, or About when not
	/// unlocked; unlocked relax play stays in the scene.
	/// </summary>
	public virtual IEnumerator invokeScores(){
		yield return new WaitForSeconds(5.0f);
		if (UIAbout.unlocked) {
			if (!UISettings.relaxMode) {
				SceneManager.LoadScene ("Scores");
			}
		} else {
			SceneManager.LoadScene("About");
		}
	}
}
