/*
 * Plays background music tracks chosen at random from a remote list, saves each download to disk,
 * and falls back to those saved files when offline. Start picks a songs folder for each platform,
 * then PlaySongs drives the flow: it fetches the list through GetSongsInfo, decides on offline
 * mode, and repeatedly calls GetNewSong and plays the clip it prepares. The coroutines coordinate
 * through the shared status string ("" while busy, "failed", "loaded", "downloading", "playing")
 * and the song, songs, tduration and offline fields. Saved song files hold every byte bitwise
 * inverted, so each write and each local read passes the bytes through ~.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;


public class RadioStation : MonoBehaviour {
	
	string status = "";
	string song = "";
	string songfilename = "";
	float tduration;
	/// <summary>
	/// Holds whole raw lines, so played compares complete lines, not just track names.
	/// </summary>
	List<string>playedSongs = new List<string>();
	/// <summary>
	/// Full text of the song list, one track per line with comma-separated fields: the first names
	/// the file and the third gives its length in seconds.
	/// </summary>
	string songs = "";
	string songspath;
	string ext = ".mp3";
	string separator;
	bool offline;
		
	string audioURL = "https://www.studio.example/audio/mmacjongurl.txt";
	string songsURL = "https://www.studio.example/audio/macjongsongs.txt";
	string gameName = "MahJong";
	
	string theurl;
	UnityWebRequest www;
	
	void Awake() {
		
		// Keeps this object across scene loads, so playback is not stopped by a scene change.
		DontDestroyOnLoad(transform.gameObject);

	}
	
	void Start() {

		if (Application.platform == RuntimePlatform.OSXEditor) {
			songspath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)+"/Library/Application Support/Northwind Studio/"+gameName+"/Songs";
			if(!Directory.Exists (songspath)) {
				Directory.CreateDirectory(songspath);
			}
		}

		offline = false;
		separator = "/";

		if (Application.platform == RuntimePlatform.OSXPlayer) {
			songspath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)+"/Library/Application Support/Northwind Studio/"+gameName+"/Songs";
			if(!Directory.Exists (songspath)) {
				Directory.CreateDirectory(songspath);
			}
		}

		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			songspath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Library/Caches")+"/"+gameName+"/Songs"; 
			if(!Directory.Exists (songspath)) {
				Directory.CreateDirectory(songspath);
			}
		}
		
		if (Application.platform == RuntimePlatform.Android) {
			songspath = Application.persistentDataPath + "/Songs"; 
			if(!Directory.Exists (songspath)) {
				Directory.CreateDirectory(songspath);
			}
		}
		// On Windows the folder sits beside the game data; CreateDirectory does nothing when it
		// already exists, and the folder is marked hidden.
		if (Application.platform == RuntimePlatform.WindowsPlayer) {
			string gameDataProjectFolder =	Application.dataPath;
			gameDataProjectFolder = gameDataProjectFolder.Replace ("/","\\");
			songspath = gameDataProjectFolder + "\\Songs"; 
			separator = "\\";
			Directory.CreateDirectory (songspath);
			File.SetAttributes(songspath, File.GetAttributes(songspath) | FileAttributes.Hidden);
		}
		
		if (Application.platform == RuntimePlatform.WindowsEditor) {
			string gameDataProjectFolder =	Application.dataPath;
			gameDataProjectFolder = gameDataProjectFolder.Replace ("/","\\");
			songspath = gameDataProjectFolder + "\\Songs"; 
			separator = "\\";
			Directory.CreateDirectory (songspath);
			File.SetAttributes(songspath, File.GetAttributes(songspath) | FileAttributes.Hidden);
		}

		if (Application.platform == RuntimePlatform.LinuxPlayer) {
			songspath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)+"/Library/Application Support/Northwind Studio/"+gameName+"/Songs";
			if(!Directory.Exists (songspath)) {
				Directory.CreateDirectory(songspath);
			}
		}

		StartCoroutine (PlaySongs ());
		
	}
	
	IEnumerator PlaySongs() {
		
		// No music starts during the Splash scene; the scene name is checked again after each
		// wait.
		while (SceneManager.GetActiveScene ().name == "Splash") {
			yield return new WaitForSeconds (1*Time.timeScale);
		}
		
		StartCoroutine(GetSongsInfo());
		
		float starttime = Time.time;
		
		// Waits for GetSongsInfo to set status, giving up after 10 seconds at time scale 1; a
		// timeout is treated like a failure.
		while (status == "" && Time.time - starttime <10*Time.timeScale) {
			yield return null;
		}
		
		if (status == "failed" || Time.time - starttime >= 10*Time.timeScale) {
			offline = true;
		}
		
		// Only a local-area connection counts as online, so mobile data plays from the cache too.
		if (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork) {
			offline = true;
		}
		
		StartCoroutine(GetNewSong());
		
		while (status == "") {
			yield return null;
		}

		if (status == "failed") {
			yield return null;
		}

		while (true)  {
			// A track is ready once GetNewSong has set status to "downloading" and the clip has
			// loaded. After a 3-second pause it plays only if background volume is above zero;
			// otherwise status stays "downloading" and the check repeats after another pause.
			// After playing, it waits the track's listed length, then asks for the next track,
			// which resets status and blocks this branch until the new clip is ready.
			if (song !="" && transform.GetComponent<AudioSource>().clip.loadState == AudioDataLoadState.Loaded && status == "downloading") {
				yield return new WaitForSeconds(3*Time.timeScale);
				if (UISettings.volumeBG > 0) {
					transform.GetComponent<AudioSource>().Play();
					status="playing";
					yield return new WaitForSeconds(tduration*Time.timeScale);
					StartCoroutine(GetNewSong());
				}			
			}
			yield return null;
		}
		
	}
	
	void Update() {
		//music doesn't fade in settings screen. It will be controlled in the FadeIn....
		if (SceneManager.GetActiveScene ().name == "Settings") {
			// Half of volumeBG, matching GetNewSong (0.8 gives 0.4). It is set every frame, so
			// changes apply while this screen is open.
			GetComponent<AudioSource>().volume = UISettings.volumeBG*0.5f;
        }
    }
	
	IEnumerator GetSongsInfo() {
		
		song="";
		songfilename="";
		tduration = 0;
		
		UnityWebRequest urlsongs = UnityWebRequest.Get(audioURL);
		
		yield return urlsongs.SendWebRequest();
		if(urlsongs.result == UnityWebRequest.Result.ConnectionError  || urlsongs.result == UnityWebRequest.Result.ProtocolError ){
			status="failed";
			urlsongs.Dispose();
			yield break;
		}
		else {
			// The first response is the base address that song file names are appended to; http is
			// upgraded to https.
			theurl = urlsongs.downloadHandler.text;
			theurl = theurl.Replace ("http:", "https:");
		}
		
		urlsongs.Dispose();
		
		UnityWebRequest getsongs = UnityWebRequest.Get(songsURL);
		
		yield return getsongs.SendWebRequest();
		
		if(getsongs.result == UnityWebRequest.Result.ConnectionError  || getsongs.result == UnityWebRequest.Result.ProtocolError ){
			status="failed";
			getsongs.Dispose();
			yield return null;
		}
		else {
			songs = getsongs.downloadHandler.text;
			// The list is also saved as songs.txt so GetNewSong can read it when offline.
			File.WriteAllBytes (songspath + separator + "songs.txt", getsongs.downloadHandler.data);
		}
		
		getsongs.Dispose();
		
		if (songs != "") {
			status="loaded";
		} else {
			status="failed";
		}
	}
	
	IEnumerator GetNewSong() {
		
		status="";
		
		// When offline, or when no list was downloaded, the list comes from the saved songs.txt;
		// with no saved list there is nothing to play and status becomes "failed".
		if (offline ||  songs == "") {	
			if (File.Exists (songspath + separator + "songs.txt")) {
				UnityWebRequest geturl = UnityWebRequest.Get("file://"+songspath + separator + "songs.txt");
				yield return geturl.SendWebRequest();
				songs = geturl.downloadHandler.text;
				geturl.Dispose();
				if(Directory.GetFiles(songspath).Length < 3) {//DS_store + songs.txt files that we already have
					status="failed";
					yield break;
				}
			} else {
				status = "failed";
				if (www != null) www.Dispose ();
				yield break;
			}
		}
		
		string[] lines;
		string theline;
		string[] words;
		string thesongurl;
		
		// Random.Range with ints excludes the upper bound, so any index from 0 to Length-1 can be
		// picked. Example: "Blue Moon,a,200" gives songfilename "BlueMoon.mp3", song "Blue Moon"
		// and a length of 200 seconds.
		lines = songs.Split("\n"[0]);
		theline = lines[UnityEngine.Random.Range(0,lines.Length)];
		words = theline.Split(","[0]);	
		thesongurl = words[0].Replace(" ",""); //avoid spaces in mp3 names
		songfilename = thesongurl + ext;
		
		// Retries with a new random line, one frame per attempt, until the line has not been
		// played and can be played.
		while(played(theline) || !playable(theline)) {
			theline = lines[UnityEngine.Random.Range(0,lines.Length)];
			words = theline.Split(","[0]);	
			thesongurl = words[0].Replace(" ",""); //avoid spaces in mp3 names
			songfilename = thesongurl + ext;
			yield return null;
		}
		
		playedSongs.Add(theline);
		// Once every line that can be played has been played, the history is cleared so all tracks
		// become eligible again.
		if(!Array.Exists(lines, line => playable(line) && !played(line))) {
			playedSongs.Clear();
		}
		song = words[0];//keep spaces in the song name to show on screen

		if(words.Length < 2) {//just in case the files do not have the time
			yield return null;
		}
		
		// Parses the third field as whole seconds; a value that is not an integer throws a
		// FormatException.
		tduration = Int32.Parse(words[2]);

		// Not on disk yet: download from the base address, invert the bytes and save them under
		// the song's file name.
		if (!File.Exists (songspath + separator + songfilename)) {
			www = UnityWebRequestMultimedia.GetAudioClip(theurl+songfilename, ext == ".mp3" ? AudioType.MPEG : AudioType.OGGVORBIS);
			yield return www.SendWebRequest();
			
			while (www.isDone == false) {
				yield return new WaitForSeconds(0.5f*Time.timeScale);
			}
			
			byte[] abytes = www.downloadHandler.data;
			for (int i = 0; i < abytes.Length; i++)
			{
				abytes[i] = (byte)~abytes[i];
			}

			if (www.result != UnityWebRequest.Result.ConnectionError &&  www.result != UnityWebRequest.Result.ProtocolError) {
				File.WriteAllBytes (songspath + separator + songfilename, abytes);
			} else {
				// A failed download counts as offline, as a failed list fetch does: the next track
				// comes from the cache.
				www.Dispose();
				offline = true;
				StartCoroutine(GetNewSong());
				yield break;
			}
			
		} else {
			// Already on disk: read the inverted file, restore its bytes into Temp.mp3, load that
			// as the clip, then delete the temporary file.
			www = UnityWebRequestMultimedia.GetAudioClip ("file://" + songspath + separator + songfilename, ext == ".mp3" ? AudioType.MPEG : AudioType.OGGVORBIS);
			yield return www.SendWebRequest ();
			byte[] abyteslocal = www.downloadHandler.data;
			www.Dispose();
			for (int i = 0; i < abyteslocal.Length; i++)
			{
				abyteslocal[i] = (byte)~abyteslocal[i];
			}
			File.WriteAllBytes (songspath+separator+"Temp"+ext, abyteslocal);
			www = UnityWebRequestMultimedia.GetAudioClip ("file://" + songspath + separator + "Temp" + ext, ext == ".mp3" ? AudioType.MPEG : AudioType.OGGVORBIS);
			yield return www.SendWebRequest ();
			File.Delete (songspath+separator+"Temp"+ext);
		}
		// A status of "downloading" is the signal PlaySongs waits for before playing.
		transform.GetComponent<AudioSource>().clip = DownloadHandlerAudioClip.GetContent (www);
		transform.GetComponent<AudioSource>().volume = UISettings.volumeBG*0.5f;		
		status="downloading";		
		
		www.Dispose();
		
	}
	
	/// <summary>
	/// A line can be played when it has its three fields, its file stays inside the songs folder and,
	/// when offline, is already cached.
	/// </summary>
	bool playable(string line) {
		string[] fields = line.Split(","[0]);
		string filename = fields[0].Replace(" ","") + ext;
		return fields.Length > 2 && inSongsFolder(filename) && !(offline && !File.Exists (songspath + separator + filename));
	}
	
	bool inSongsFolder(string name) {
		try {
			// The root gets a trailing separator so a sibling folder such as Songs2 fails the
			// prefix test. A name like "../x.mp3" resolves outside the folder and returns false;
			// invalid path characters make GetFullPath throw, which also returns false.
			string root = Path.GetFullPath(songspath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string full = Path.GetFullPath(Path.Combine(songspath, name));
			return full.StartsWith(root, StringComparison.Ordinal);
		} catch (Exception) {
			return false;
		}
	}
	
	bool played(string line) {
		bool isplayed = false;
		
		if ( playedSongs == null ) {
			return isplayed;
		}
		
		for (int i = 0; i < playedSongs.Count; i++) {
			if(playedSongs[i] == line) {
				isplayed = true;
			}
		}
		
		return isplayed;
	}
	
	void OnApplicationQuit()
	{
		if (www != null){
			www.Dispose();
		}
	}
	
	
}
