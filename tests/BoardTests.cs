/*
 * Drives a running game to check the board: the intro, new boards by difficulty and tile set,
 * matching, selection, hints, undo, blocked and cleared boards, scoring and the download button.
 * Most tests first write a saved board into PlayerPrefs with Seed, so the layout is known and
 * tiles such as tile[8,5,0] can be clicked by name. Other tests read the live board from the tiles
 * listing, which Board parses into Tile records. Small helpers read sounds, gong images and tile
 * colours off named scene objects, and Score repeats the scoring formula. Relaunch restarts the
 * game between the phases of one test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BoardTests : Session
{
    /// <summary>
    /// One parsed line of the tiles listing: the name, the face, Free when the third word is
    /// "free", and Selected when the line has a fourth word.
    /// </summary>
    record Tile(string Name, string Face, bool Free, bool Selected);

    // A saved board (x, y, floor, face) as UINavigation.SavePrefs writes it, plus int or float settings ("Level=2", "Time=7.5").
    static void Seed(string prefs, params (int x, int y, int z, int f)[] tiles)
    {
        // Flat arrays of 2400 cells, 12 floors of 200, indexed z*200 + x*10 + y. For example, (8,
        // 5, 0) lands in cell 85 and (13, 5, 1) in cell 335, so x must stay below 20 and y below
        // 10.
        var nums = new int[2400];
        var active = new int[2400];
        // Each seeded cell gets its face number and the active mark -1; every other cell stays 0.
        foreach (var t in tiles) { nums[t.z * 200 + t.x * 10 + t.y] = t.f; active[t.z * 200 + t.x * 10 + t.y] = -1; }
        // Both strings carry an extra ",0" after the 2400 values.
        PlayerPrefs.SetString("xGame1", string.Join(",", nums) + ",0");
        PlayerPrefs.SetString("xGame2", string.Join(",", active) + ",0");
        PlayerPrefs.SetInt("xx", tiles.Length - 1234567890);
        // Settings arrive as space-separated key=value words. A value containing a dot is stored
        // as a float parsed in the invariant culture, and anything else as an int, so "Time=7.5"
        // and "Level=2" become different pref types. An empty string adds nothing.
        foreach (var kv in prefs.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=')))
            if (kv[1].Contains('.')) PlayerPrefs.SetFloat(kv[0], float.Parse(kv[1], System.Globalization.CultureInfo.InvariantCulture));
            else PlayerPrefs.SetInt(kv[0], int.Parse(kv[1]));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Three pairs side by side on the ground floor: faces 1, 2 and 5 in rows 5, 7 and 3, each pair
    /// matchable at once.
    /// </summary>
    static readonly (int, int, int, int)[] Pairs = { (8, 5, 0, 1), (9, 5, 0, 1), (8, 7, 0, 2), (9, 7, 0, 2), (8, 3, 0, 5), (9, 3, 0, 5) };

    /// <summary>
    /// Keeps only the listing lines that start with "tile[", and splits each on spaces.
    /// </summary>
    List<Tile> Board() => Do("tiles").Split('\n').Where(l => l.StartsWith("tile[")).Select(l => l.Trim().Split(' '))
        .Select(p => new Tile(p[0], p[1], p[2] == "free", p.Length > 3)).ToList();

    /// <summary>
    /// Takes the first face shared by two free tiles and returns two of their names; First throws
    /// InvalidOperationException when no such pair exists.
    /// </summary>
    List<string> FreePair() => Board().Where(t => t.Free).GroupBy(t => t.Face).First(g => g.Count() > 1).Take(2).Select(t => t.Name).ToList();

    /// <summary>
    /// Null when nothing is selected; SingleOrDefault throws if two lines are marked.
    /// </summary>
    string Selected() => Board().SingleOrDefault(t => t.Selected)?.Name;

    /// <summary>
    /// Gives the clip name only while the named AudioSource is playing, so a finished sound reads
    /// as null.
    /// </summary>
    static string Playing(string name) { var a = Get<AudioSource>(name); return a.isPlaying ? a.clip.name : null; }

    /// <summary>
    /// The gong image's texture name while it is shown, null while it is hidden.
    /// </summary>
    static string Gong => Shown("Gong") ? Get<RawImage>("Gong").texture.name : null;

    /// <summary>
    /// A tile looks selected when its material colour equals its controller's gris colour.
    /// </summary>
    static bool Grey(string tile) => Get<Renderer>(tile).material.color == Get<TileController>(tile).gris;

    /// <summary>
    /// Tiles per second times 10000, scaled by 1 + tiles/800 and rounded. For 144 tiles in 300 s:
    /// 0.48 × 10000 = 4800, and × 1.18 = 5664.
    /// </summary>
    static int Score(int tiles, float seconds) => (int)Math.Round(tiles / seconds * 10000f * (1 + tiles / 800f));

    // Quits, then starts a new process on the same home, after seed writes what it needs.
    void Relaunch(Action seed = null, bool offline = false)
    {
        Do("quit");
        Host.Reset();
        // The seed runs after the reset and before the start, so what it writes is in place when
        // the new game reads its prefs.
        seed?.Invoke();
        Start("", offline);
    }

    [Fact]
    public void IntroCameraFliesItsPathThenTheLogoBlowsApart()
    {
        Start();
        var cam = Obj("IntroCamera").transform;
        var target = Obj("CameraTarget").transform;
        var fire = Get<Light>("FireLight");
        var bodies = Host.Objects().Select(o => o.GetComponent<Rigidbody>()).Where(b => b != null).ToList();
        var spots = new List<Vector3>();
        var flames = new List<float>();
        // Seven samples, half a second apart, cover the first 3.5 s of the intro while the logo is
        // still whole at z 3.
        for (int i = 0; i < 7; i++)
        {
            Do("wait 0.5");
            spots.Add(cam.position);
            flames.Add(fire.intensity);
            // On every sample the camera's forward vector must be within 0.01 of the unit vector
            // toward CameraTarget.
            Assert.True(Vector3.Distance(cam.rotation * Vector3.forward, (target.position - cam.position).normalized) < 0.01f);
            Assert.Equal(3f, Obj("GameLogo").transform.position.z);
        }
        // The logo is made of nine rigidbodies that stay kinematic until it blows apart.
        Assert.Equal(9, bodies.Count);
        Assert.All(bodies, b => Assert.True(b.isKinematic));
        // Seven distinct positions show the camera moved between every pair of samples.
        Assert.Equal(7, spots.Distinct().Count());
        // At 6.5 s the scene is Splash, the bodies fall freely, the camera rests near (0, 0.48,
        // -1.5) and the logo has come forward to z 0..0.05.
        Do("wait 3");
        Assert.Equal("Splash", Scene);
        Assert.All(bodies, b => Assert.False(b.isKinematic));
        Assert.True(Vector3.Distance(cam.position, new Vector3(0, 0.48f, -1.5f)) < 0.02f);
        Assert.InRange(Obj("GameLogo").transform.position.z, 0f, 0.05f);
        // The fire light flickers: every sample lies in 0.5..1.5, and more than three samples
        // differ.
        Assert.All(flames, f => Assert.InRange(f, 0.5f, 1.5f));
        Assert.True(flames.Distinct().Count() > 3);
    }

    [Fact]
    public void NewBoardFollowsDifficultyAndTileSet()
    {
        PlayerPrefs.SetInt("Level", 2);
        PlayerPrefs.SetInt("TileSet", 6);
        PlayerPrefs.Save();
        // A fixed seed keeps the generated board repeatable.
        UnityEngine.Random.InitState(3);
        Play();
        Assert.Equal("NewBoard", Get<AudioSource>("Board").clip.name);
        var tiles = Host.Objects().Where(o => o.activeInHierarchy && o.GetComponent<TileController>() != null).ToList();
        var xs = new List<int>();
        var faces = new List<int>();
        foreach (var t in tiles)
        {
            var p = t.transform.position;
            // Turns world positions back into grid cells, with columns 2.15 apart, rows 3.08 and
            // floors 1; a tile at x 17.2 is in column 8.
            int x = (int)Mathf.Round(p.x / 2.15f), y = (int)Mathf.Round(p.z / 3.08f), z = (int)Mathf.Round(p.y);
            Assert.Equal($"tile[{x},{y},{z}]", t.name);
            Assert.Equal(-1, CreateTiles.ActiveArray[x][y][z]);
            // The material is named after the cell's face in two digits, so face 7 gives Face07.
            Assert.Equal($"Face{CreateTiles.NumsArray[x][y][z]:00}", t.GetComponent<Renderer>().sharedMaterial.name);
            xs.Add(x);
            faces.Add(CreateTiles.NumsArray[x][y][z]);
        }
        Assert.Equal(CreateTiles.tilecount, tiles.Count);
        Assert.Equal("Tiles: " + tiles.Count, Text("TilesText"));
        // Every face must appear an even number of times, or the board could not be cleared.
        Assert.All(faces.GroupBy(f => f), g => Assert.Equal(0, g.Count() % 2));
        Assert.Contains(xs, x => x < 2 || x > 17); // Insane reaches past Hard's columns 2..17
        Assert.True(Shown("Table7"));
        Assert.False(Shown("Table3"));
    }

    [Fact]
    public void MatchingAFreePairRemovesIt()
    {
        Play();
        var pair = FreePair();
        int count = CreateTiles.tilecount;
        Do("click " + pair[0]);
        // The first click selects the tile and plays Select on it; a second click on the same tile
        // clears the selection.
        Assert.Equal(pair[0], Selected());
        Assert.Equal("Select", Playing(pair[0]));
        Do("click " + pair[0]);
        Assert.Null(Selected());
        // Half a second after the pair's second tile is clicked, both tiles are gone, the counters
        // drop by two and one move is counted.
        Do("click " + pair[0], "click " + pair[1], "wait 0.5");
        Assert.DoesNotContain(Board(), t => pair.Contains(t.Name));
        Assert.Equal(count - 2, CreateTiles.tilecount);
        Assert.Equal("Tiles: " + (count - 2), Text("TilesText"));
        Assert.Equal(1, CreateTiles.movescounter);
    }

    [Fact]
    public void HintShakesTheFreeTwinOrSaysNothing()
    {
        // Row 5 holds faces 1, 2, 3, 1, so only its two ends are free, and both are face 1. Row 7
        // holds faces 2 and 3, both free. The face-2 tile at 9,5 is boxed in.
        Seed("", (8, 5, 0, 1), (9, 5, 0, 2), (10, 5, 0, 3), (11, 5, 0, 1), (8, 7, 0, 2), (9, 7, 0, 3));
        Play();
        // With nothing selected, a hint finds nothing and plays Nothing.
        Do("key h");
        Assert.Equal("Nothing", Playing("Board"));
        Do("wait 1.1", "click tile[8,7,0]", "key h"); // its twin is locked in
        Assert.Equal("Nothing", Playing("Board"));
        // The selection moves to the face-1 tile at 8,5, whose twin at 11,5 is free.
        Do("wait 1.1", "click tile[8,5,0]");
        float before = UINavigation.timer;
        Do("key h");
        // This hint costs 20 s on the timer and plays no sound.
        Assert.InRange(UINavigation.timer - before, 20f, 20.1f);
        Assert.Null(Playing("Board"));
        var twin = Obj("tile[11,5,0]").transform;
        float most = 0;
        // Over 30 frames the twin shakes along x by a peak of 0.05..0.21 from its rest at 11 ×
        // 2.15, while the selected tile stays at 8 × 2.15.
        for (int i = 0; i < 30; i++) { Do("frames 1"); most = Math.Max(most, twin.position.x - 11 * 2.15f); }
        Assert.InRange(most, 0.05f, 0.21f);
        Assert.Equal(8 * 2.15f, Obj("tile[8,5,0]").transform.position.x, 3);
    }

    [Fact]
    public void UndoByKeyCmdZAndThreeFingerSwipe()
    {
        Seed("", Pairs);
        Play("--platform Android");
        Do("key u");
        Assert.Equal("Nothing", Playing("Board"));
        // Three undo forms are tried in turn; the cmd-z entry is split at '|' into hold, key and
        // release. Each round matches the 8,5 and 9,5 pair, leaving 4 tiles, and the undo brings
        // back all 6 with the Undo sound.
        foreach (var undo in new[] { "key u", "hold \"left cmd\"|key z|release \"left cmd\"", "touch swipe3 200 0" })
        {
            Do("wait 1", "click tile[8,5,0]", "click tile[9,5,0]", "wait 0.5");
            Assert.Equal(4, Board().Count);
            Do(undo.Split('|'));
            Do("wait 0.5");
            Assert.Equal(6, Board().Count);
            Assert.Equal(6, CreateTiles.tilecount);
            Assert.Equal("Undo", Playing("Board"));
        }
        // Once every match has been undone, another undo has nothing to restore and plays Nothing.
        Do("wait 1", "key u");
        Assert.Equal("Nothing", Playing("Board"));
    }

    [Fact]
    public void BlockedBoardRestartsOrInRelaxModeReshuffles()
    {
        // Faces 2, 3, 2, 3 in one row leave only the ends free, with faces 2 and 3, so no move
        // exists from the start.
        Seed("", (8, 5, 0, 2), (9, 5, 0, 3), (10, 5, 0, 2), (11, 5, 0, 3));
        Start();
        // After the intro the blocked board shows the restart gong and plays Ending; 2.5 s later a
        // new board of more than 20 tiles has replaced it.
        Do("wait 7.5");
        Assert.Equal("Game", Scene);
        Assert.Equal("GongRestart-English", Gong);
        Assert.Equal("Ending", Playing("Board"));
        Do("wait 2.5");
        Assert.Null(Gong);
        Assert.True(CreateTiles.tilecount > 20);

        // In relax mode a blocked two-tile board is reshuffled instead: the same two cells remain,
        // now with matching faces.
        Relaunch(() => Seed("RelaxMode=1", (8, 5, 0, 2), (9, 5, 0, 3)));
        Do("wait 7.5");
        Assert.Equal("GongBlocked-English", Gong);
        Do("wait 2.5");
        Assert.Null(Gong);
        var left = Board();
        Assert.Equal(new[] { "tile[8,5,0]", "tile[9,5,0]" }, left.Select(t => t.Name));
        Assert.Equal(left[0].Face, left[1].Face);
    }

    [Fact]
    public void ClearedBoardScoresThenOpensAboutInTrial()
    {
        Seed("Time=7.5", Pairs);
        Play();
        // The three pairs are cleared across a trip to Settings and a restart; the seeded Time is
        // 7.5 s.
        Do("click tile[8,5,0]", "click tile[9,5,0]", "wait 0.5", "press NavSettings", "press NavGame", "wait 0.5", "click tile[8,7,0]", "click tile[9,7,0]", "wait 0.5");
        Restart();
        Do("wait 9", "click tile[8,3,0]", "click tile[9,3,0]", "wait 0.5");
        Assert.Equal("GongCleared-English", Gong);
        Assert.Equal("Ending", Playing("Board"));
        // The score counts all six tiles of the board against the final timer.
        Assert.Equal(Score(6, UINavigation.timer), UISettings.score);
        // In the trial the Game scene stays up for 4 s, and About opens within one more second.
        Do("wait 4");
        Assert.Equal("Game", Scene);
        Do("wait 1");
        Assert.Equal("About", Scene);
    }

    [Fact]
    public void ClearedBoardOpensScoresWhenLicensedInTheStore()
    {
        Seed("", (8, 5, 0, 4), (9, 5, 0, 4));
        Play("--store MacAppStore");
        Do("press NavAbout", "press StoreLicenseButton");
        Gley.EasyIAP.API.paid = true;
        // The licence is bought on the store screen with API.paid set. After that, clearing the
        // two-tile board reaches Scores within 5.5 s.
        Do("press StoreBuyButton", "press NavGame", "wait 0.5", "click tile[8,5,0]", "click tile[9,5,0]", "wait 5.5");
        Assert.Equal("Scores", Scene);
    }

    [Fact]
    public void OnlyFreeTilesTakeClicks()
    {
        // Row 5 holds 8, 9 and 10 side by side, a two-floor stack at 13 and a lone tile at 16. The
        // tile at 9,5 is boxed in on both sides, and 13,5,0 lies under 13,5,1.
        Seed("", (8, 5, 0, 1), (9, 5, 0, 2), (10, 5, 0, 3), (13, 5, 0, 2), (13, 5, 1, 1), (16, 5, 0, 3));
        Play();
        foreach (var locked in new[] { "tile[9,5,0]", "tile[13,5,0]" })
        {
            Do("click " + locked);
            Assert.Null(Selected());
        }
        foreach (var free in new[] { "tile[8,5,0]", "tile[10,5,0]", "tile[13,5,1]" })
        {
            Do("click " + free);
            Assert.Equal(free, Selected());
            Do("click " + free);
        }
        // Matching the face-1 tiles 8,5 and 13,5,1 frees 9,5 from the left and uncovers 13,5,0.
        // Both are face 2 and then match, which leaves 10,5 and 16,5.
        Do("click tile[8,5,0]", "click tile[13,5,1]", "wait 0.5", "click tile[9,5,0]", "click tile[13,5,0]", "wait 0.5");
        Assert.Equal(new[] { "tile[10,5,0]", "tile[16,5,0]" }, Board().Select(t => t.Name));
    }

    [Fact]
    public void SelectionMovesAndDeselectingForgetsIt()
    {
        Seed("", (8, 5, 0, 1), (9, 5, 0, 2), (10, 5, 0, 3), (13, 5, 0, 2), (13, 5, 1, 1), (16, 5, 0, 3));
        Play();
        Do("click tile[8,5,0]");
        Assert.True(Grey("tile[8,5,0]"));
        // Clicking a free tile of another face moves the selection there and restores the first
        // tile's colour.
        Do("click tile[10,5,0]");
        Assert.Equal("tile[10,5,0]", Selected());
        Assert.False(Grey("tile[8,5,0]"));
        Assert.True(Grey("tile[10,5,0]"));
        // Because 10,5 was deselected first, the click on 16,5 (the same face) starts a new
        // selection rather than a match, and all six tiles remain.
        Do("click tile[10,5,0]", "click tile[16,5,0]", "wait 0.5");
        Assert.Equal("tile[16,5,0]", Selected());
        Assert.False(Grey("tile[10,5,0]"));
        Assert.Equal(6, Board().Count);
    }

    [Fact]
    public void UndoPutsPairsBackInReverseOrder()
    {
        Seed("", Pairs);
        Play();
        Do("click tile[8,5,0]", "click tile[9,5,0]", "wait 0.5", "click tile[8,7,0]", "click tile[9,7,0]", "wait 0.5");
        Do("key u", "wait 0.5");
        // The first undo brings back only the last match (row 7); row 3 was never matched.
        Assert.Equal(new[] { "tile[8,3,0]", "tile[8,7,0]", "tile[9,3,0]", "tile[9,7,0]" }, Board().Select(t => t.Name));
        Do("key u", "wait 0.5");
        Assert.Equal(6, Board().Count);
        // The second undo marks cell 8,5,0 active again.
        Assert.Equal(-1, CreateTiles.ActiveArray[8][5][0]);
        Do("press NavNewGame", "wait 0.5");
        var pair = FreePair();
        Do("click " + pair[0], "click " + pair[1], "wait 0.5");
        Assert.DoesNotContain(Board(), t => pair.Contains(t.Name)); // the old game's undo leaves the new game's moves alone
    }

    [Fact]
    public void BoardIsBlockedWhenNoTwoFreeTilesMatch()
    {
        // B's twin lies under C, C's twin is free: after the A pair nothing free matches.
        Seed("", (8, 7, 0, 1), (9, 7, 0, 1), (9, 5, 0, 2), (9, 5, 1, 3), (9, 5, 2, 2), (12, 5, 0, 3));
        // The A pair is free at the start, so no gong shows. Once it is taken, the free tiles
        // 9,5,2 and 12,5 differ in face.
        Play();
        Assert.Null(Gong);
        Do("click tile[8,7,0]", "click tile[9,7,0]", "wait 0.5");
        Assert.Equal("GongRestart-English", Gong);
    }

    [Fact]
    public void ScoreIsTilesPerSecondWithABonusForBigBoards()
    {
        Play();
        var board = Get<CreateTiles>("Board");
        // Worked cases: 300 tiles in 150 s give 20000 × 1.375 = 27500, and 2 tiles in 7 s give
        // about 2857.1 × 1.0025, which rounds to 2864.
        foreach (var (tiles, seconds, score) in new[] { (144, 300f, 5664), (300, 150f, 27500), (2, 7f, 2864) })
        {
            UISettings.tilesToScore = tiles;
            UINavigation.timer = seconds;
            // calculateScore reads UISettings.tilesToScore and UINavigation.timer and writes
            // UISettings.score.
            board.calculateScore();
            Assert.Equal(score, UISettings.score);
        }
    }

    [Fact]
    public void DownloadButtonOnlyWhenANewerMajorVersionIsPublished()
    {
        // A published value of 22 shows the button, and pressing it logs an open-url request for
        // the download.
        File.WriteAllText(Path.Combine(Server.DataDir, "mayorversion.txt"), "22");
        Start();
        Do("wait 3");
        Assert.Equal("Download New Version", Text("DownloadButtonText"));
        Assert.Contains("[open-url] https://www.quabetix.com/MacJong/downloads/Linux/MacJong.zip", Do("press DownloadButton"));
        Do("wait 6", "press NavSettings");
        Assert.True(Shown("DownloadButton"));

        // A published 21 shows no button, neither on the first screen nor later in Settings.
        File.WriteAllText(Path.Combine(Server.DataDir, "mayorversion.txt"), "21");
        Relaunch();
        Do("wait 3");
        Assert.False(Shown("DownloadButton"));
        Do("wait 6", "press NavSettings");
        Assert.False(Shown("DownloadButton"));

        File.WriteAllText(Path.Combine(Server.DataDir, "mayorversion.txt"), "22");
        // Offline, even a published 22 shows no button.
        Relaunch(offline: true);
        Do("wait 3");
        Assert.False(Shown("DownloadButton"));
        Do("wait 6", "press NavSettings");
        Assert.False(Shown("DownloadButton"));
    }
}
