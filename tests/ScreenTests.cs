/*
 * Checks the screens around the board in a running game: the trial limit, token charging, the game
 * screen's texts, camera control, scene navigation, settings, languages, global and local scores,
 * and saving and resuming. SeedBoard writes a saved board into PlayerPrefs as two fixed-size grids
 * plus a move count, so a test can start near the trial limit or with a known last pair. The live
 * board is read as raw lines of the tiles listing. Relaunch plays again on the kept prefs,
 * ClearLastPairLicensed buys a licence and clears a board to reach Scores, and Recorder proxies
 * HTTP calls to note their paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests : Session
{
    /// <summary>
    /// Three pairs on the ground floor at x 5 and 6: faces 1, 2 and 3 in rows 3, 5 and 7.
    /// </summary>
    static readonly (int x, int y, int face)[] ThreePairs = { (5, 3, 1), (6, 3, 1), (5, 5, 2), (6, 5, 2), (5, 7, 3), (6, 7, 3) };

    // A fixed seed keeps the boards repeatable.
    public ScreenTests() => UnityEngine.Random.InitState(7);

    // Without licence or tokens the 20th match ends the trial; the 19th does not.
    [Fact]
    public void TrialEndsAtTheTwentiethMatch()
    {
        // Eighteen saved moves, so two matches reach the limit.
        SeedBoard(18, ThreePairs);
        Play();
        Match("tile[5,3,0]", "tile[6,3,0]");
        Assert.Equal("Game", Scene);
        Assert.DoesNotContain(Board(), l => l.StartsWith("tile[5,3,0]"));
        Match("tile[5,5,0]", "tile[6,5,0]");
        Assert.Equal("About", Scene);
        Assert.StartsWith("Trial Version", Text("AppVersion"));
        // Returning to the game after the limit deals a fresh board with no moves counted.
        Do("press NavGame");
        Assert.Equal(0, CreateTiles.movescounter);
        Assert.True(Board().Count > 6);
    }

    // With store-bought tokens the 20th match asks the token server to charge one; it refuses.
    [Fact]
    public void TokensChargeThroughTheTokenServer()
    {
        SeedBoard(19, ThreePairs);
        Play("--store MacAppStore");
        Do("press NavAbout");
        Gley.EasyIAP.API.paid = true;
        // Buying tokens on the store screen with API.paid set credits 10.
        Do("press StoreTokensButton", "press StoreBuyButton");
        Assert.Equal("10 Tokens", Text("TokensOrExpiration"));
        Do("press NavGame");
        // The recorder forwards to the test server, and pointing the game at it lets the test see
        // which path the charge request used.
        using var recorder = new Recorder(Server.Url);
        Host.Server = recorder.Url;
        Match("tile[5,3,0]", "tile[6,3,0]");
        // The 20th move is counted and the check path was called, yet the game stays on Game with
        // all 10 tokens and no charge marked.
        Assert.Equal(20, CreateTiles.movescounter);
        Assert.Contains("/pppelmfhustyeurmnv/PPPCheck.php", recorder.Paths);
        Assert.Equal("Game", Scene);
        Assert.Equal(10, UIAbout.koins);
        Assert.False(UIAbout.coincharged);
    }

    // Time and tiles left, the instructions until a key; relax mode hides the counters; mobile texts.
    [Fact]
    public void GameScreenShowsTimeTilesAndInstructions()
    {
        Play();
        // The clock shows minutes and seconds and is still under ten seconds right after the
        // start.
        Assert.Matches(@"^Time: 00:0\d$", Text("TimeText"));
        Assert.Equal("Tiles: " + Board().Count, Text("TilesText"));
        Assert.Equal("How to Play", Text("GuideTitle"));
        Assert.Contains("Press H for a hint", Text("GuideText"));
        // A key press, here x, hides the instructions panel.
        Do("key x");
        Assert.False(Shown("GuidePanel"));
        var (a, b) = FreePair();
        Match(a, b);
        Assert.Equal("Tiles: " + Board().Count, Text("TilesText"));

        // Relax mode hides both counters, and they stay hidden after a relaunch on Android with
        // the same prefs.
        Do("press NavSettings", "toggle RelaxMode on", "press NavGame", "wait 0.1");
        Assert.False(Shown("TimeText"));
        Assert.False(Shown("TilesText"));
        Relaunch("--platform Android");
        Assert.False(Shown("TimeText"));
        // The Android guide speaks of double taps instead of the H key.
        Assert.Contains("Double tap for a hint", Text("GuideText"));
        Assert.DoesNotContain("Press H", Text("GuideText"));
    }

    // The camera spins until the player acts, then orbits and zooms by keys and mouse; c resets.
    [Fact]
    public void CameraOrbitsAndZooms()
    {
        Play();
        var cam = Obj("MainCamera").transform;
        var p = cam.position;
        // Left alone, the camera keeps moving. A mouse click stops it, and it then holds still
        // about 30 units from BoardCenter, checked to one decimal place.
        Do("wait 1");
        Assert.NotEqual(p, cam.position);
        Do("mouse 0 down", "mouse 0 up");
        p = cam.position;
        Do("wait 1");
        Assert.Equal(p, cam.position);
        Assert.Equal(30f, Distance(), 1);

        // The left arrow orbits the camera. Holding a for 9 frames zooms out to 40, and holding z
        // for 4 frames brings it back in to 35.
        Do("hold left", "frames 9", "release left");
        Assert.NotEqual(p, cam.position);
        Do("hold a", "frames 9", "release a");
        Assert.Equal(40f, Distance(), 1);
        Do("hold z", "frames 4", "release z");
        Assert.Equal(35f, Distance(), 1);
        // A scroll of 5 for five frames zooms in below 34, and a right-button mouse drag orbits.
        // The c key returns the camera to (20.425, 30, 13.86) within 0.01.
        Do("axis \"Mouse ScrollWheel\" 5", "frames 5", "axis \"Mouse ScrollWheel\" 0");
        Assert.True(Distance() < 34f);
        p = cam.position;
        Do("mouse right down", "axis \"Mouse X\" 3", "frames 3", "axis \"Mouse X\" 0", "mouse right up");
        Assert.NotEqual(p, cam.position);
        Do("key c");
        Assert.Equal(new Vector3(20.425f, 30f, 13.86f), cam.position, new VectorNear());

        Relaunch("--platform Android");
        cam = Obj("MainCamera").transform;
        p = cam.position;
        // On Android a one-finger drag orbits, the camera then stays put, and a pinch brings it
        // more than one unit closer.
        Do("touch drag 400 300 700 300");
        Assert.NotEqual(p, cam.position);
        p = cam.position;
        Do("wait 1");
        Assert.Equal(p, cam.position);
        float d = Distance();
        Do("touch pinch 100 400");
        Assert.True(Distance() < d - 1);
    }

    // The navigation switches scenes with labels in the player's language, logging each load.
    [Fact]
    public void NavigationSwitchesScenes()
    {
        // Language 1 gives the French labels.
        PlayerPrefs.SetInt("Language", 1);
        Play();
        Assert.Equal("Nouvelle partie", Text("NavNewGameLabel"));
        Assert.Equal("Réglages", Text("NavSettingsLabel"));
        var (a, b) = FreePair();
        Match(a, b);
        // The board after one match, kept to confirm that switching scenes leaves it unchanged.
        var board = Board();

        Do("press NavSettings");
        Assert.Equal("Settings", Scene);
        Assert.Equal("Jeu", Text("NavGameLabelOut"));
        Assert.True(Get<Toggle>("NavSettings").isOn);
        Do("press NavScores");
        Assert.Equal("Scores", Scene);
        Do("press NavAbout");
        Assert.Equal("About", Scene);
        Assert.Equal("À propos", Text("NavAboutLabelOut"));
        Do("press NavGame");
        Assert.Equal("Game", Scene);
        Assert.Equal(board, Board());
        // A new game resets the move count and deals a different board.
        Do("press NavNewGame");
        Assert.Equal(0, CreateTiles.movescounter);
        Assert.NotEqual(board, Board());

        // Scene loads are logged to analytics as scene=<name>&event=Load%20Scene. The last two
        // Game entries come from returning to the game and then pressing NavNewGame.
        var loads = Regex.Matches(AnalyticsLog, @"scene=(\w+)&event=Load%20Scene").Select(m => m.Groups[1].Value);
        Assert.Equal(new[] { "Game", "Settings", "Scores", "About", "Game", "Game" }, loads);
    }

    // Quitting saves the settings and the board; the next start rebuilds that board.
    [Fact]
    public void QuitAndResumeKeepsTheBoard()
    {
        Play();
        // Two settings are changed before the match, to show that they survive the restart along
        // with the board.
        Do("press NavSettings", "slider SoundsVolume 0.3", "toggle ShowInstructions off", "press NavGame");
        var (a, b) = FreePair();
        Match(a, b);
        var board = Board();
        Restart();
        // Nine seconds let the restarted game run through its intro back to Game.
        Do("wait 9");
        Assert.Equal("Game", Scene);
        Assert.Equal(board, Board());
        Assert.DoesNotContain(Board(), l => l.StartsWith(a + " ") || l.StartsWith(b + " "));
        Assert.False(Shown("GuidePanel"));
        Do("press NavSettings");
        Assert.Equal(0.3f, Get<Slider>("SoundsVolume").value, 3);
        Assert.False(Get<Toggle>("ShowInstructions").isOn);
    }

    // Difficulty, volumes, options and the tile set; a difficulty or relax change starts a new game.
    [Fact]
    public void SettingsChangeTheGame()
    {
        Play();
        var (a, b) = FreePair();
        Match(a, b);
        Do("press NavSettings");
        // The defaults are Normal difficulty with card and preview table 3, and the tile set
        // preview keeps turning.
        Assert.True(Get<Toggle>("Normal").isOn);
        Assert.Equal("Difficulty", Text("DifficultyTitle"));
        Assert.True(Shown("Card3") && Shown("PreviewTable3") && !Shown("Card4"));
        var turn = Obj("TileSetPreview").transform.rotation;
        Do("wait 0.5");
        Assert.NotEqual(turn, Obj("TileSetPreview").transform.rotation);

        // Hard switches the card and preview to table 4, and ShowTable off then hides the preview.
        Do("press Hard", "slider SoundsVolume 0.2", "slider MusicVolume 0.7", "press TilesTableButton");
        Assert.False(Get<Toggle>("Normal").isOn);
        Assert.True(Shown("Card4") && Shown("PreviewTable4") && !Shown("Card3"));
        Do("toggle ShowTable off");
        Assert.False(Shown("PreviewTable4"));
        // FasterRender takes the main light's shadows off at once, and the two volumes land in
        // UISettings.
        Do("toggle ShowTable on", "toggle FasterRender on", "toggle InitialAnimation off", "toggle ShowInstructions off");
        Assert.Equal(LightShadows.None, Get<Light>("MainLight").shadows);
        Assert.Equal((0.2f, 0.7f), (UISettings.volumeFX, UISettings.volumeBG));

        Do("press NavGame");
        // Back in the game, the difficulty change has started a new game with tile range 4 on
        // table 4. With InitialAnimation off, the camera stays still.
        Assert.Equal((0, 4), (CreateTiles.movescounter, CreateTiles.tilerange));
        Assert.True(Shown("Table4") && !Shown("Table3"));
        Assert.Equal(LightShadows.None, Get<Light>("MainLight").shadows);
        Assert.False(Shown("GuidePanel"));
        var p = Obj("MainCamera").transform.position;
        Do("wait 1");
        Assert.Equal(p, Obj("MainCamera").transform.position);

        (a, b) = FreePair();
        Match(a, b);
        // Turning relax mode on also starts a new game and hides the timer.
        Do("press NavSettings", "toggle RelaxMode on", "press NavGame", "wait 0.1");
        Assert.Equal(0, CreateTiles.movescounter);
        Assert.False(Shown("TimeText"));
    }

    // Each of the 12 languages reloads the texts; Arabic right-aligns.
    [Fact]
    public void LanguagesReloadEveryText()
    {
        // Reads a language file into keys and values. Lines without '=' are skipped, and splitting
        // at the first '=' lets values contain '='. A repeated key makes ToDictionary throw.
        Dictionary<string, string> Texts(string lang) => File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Languages", lang + ".txt"))
            .Where(l => l.Contains('=')).Select(l => l.Split('=', 2)).ToDictionary(w => w[0], w => w[1]);
        // The label texts under Navigation, in hierarchy order.
        IEnumerable<string> NavShown() => Obj("Navigation").GetComponentsInChildren<Text>().Select(t => t.text);
        Play();
        Do("press NavSettings");
        // Each language button is pressed by its name from langNames. After two frames, four
        // labels must match that language's file.
        foreach (string lang in LanguageManager.langNames)
        {
            Do($"press {lang}", "frames 2");
            var texts = Texts(lang);
            Assert.Equal(texts["Difficulty"], Text("DifficultyTitle"));
            Assert.Equal(texts["Hard"], Text("HardLabel"));
            Assert.Equal(texts["Game"], Text("NavGameLabelOut"));
            Assert.Equal(texts["Music Volume"], Text("MusicVolumeText"));
        }
        Do("press Arabic", "frames 2");
        var ar = Texts("Arabic");
        // In Arabic the four navigation labels keep the order Game, Settings, Scores, About in the
        // Settings, Scores and About scenes.
        string[] nav = { ar["Game"], ar["Settings"], ar["Scores"], ar["About"] };
        Assert.Equal(nav, NavShown());
        Do("press NavScores");
        Assert.Equal(nav, NavShown());
        Do("press NavAbout");
        Assert.Equal(nav, NavShown());
        Do("press NavGame");
        Assert.Equal("طريقة اللعب", Text("GuideTitle"));
        // Arabic right-aligns the guide body while the title stays centred.
        Assert.Equal(TextAnchor.MiddleRight, Get<Text>("GuideText").alignment);
        Assert.Equal(TextAnchor.MiddleCenter, Get<Text>("GuideTitle").alignment);
        Assert.Equal("لعبة جديدة", Text("NavNewGameLabel"));
    }

    // The global and local lists; a licensed player's new best is posted under a forum name.
    [Fact]
    public void ScoresPostANewBest()
    {
        ClearLastPairLicensed();
        int score = FinalScore();
        Assert.True(Shown("RegisterPanel"));
        Assert.Equal("Your Score " + score, Text("ScoreTitle"));
        Assert.Equal("Enter your name", Text("EnterNameText"));
        // After JadeDragon is posted, the panel closes and the top 100 shows the name with the
        // score in thousands format. The server's scores.txt gains the line, and the name is saved
        // as Username.
        Do("type NameInput JadeDragon", "press PostButton", "wait 2");
        Assert.False(Shown("RegisterPanel"));
        Assert.Equal("Top 100 Scores", Text("ScoreTitle"));
        Assert.Contains(("JadeDragon", score.ToString("n0")), Names().Zip(Column("GlobalScores")));
        Assert.Contains("JadeDragon " + score, File.ReadAllText(Path.Combine(Server.DataDir, "scores.txt")));
        Assert.Equal("JadeDragon", PlayerPrefs.GetString("Username"));
        Do("press LocalToggle");
        Assert.Equal("Top 10 Scores", Text("ScoreTitle"));
        // The local list shows the new best first.
        Assert.Equal(score.ToString(), Column("LocalScores")[0]);
    }

    // An unregistered name is refused; offline the global list is replaced by a message, the local one stays.
    [Fact]
    public void ScoresRefuseUnregisteredNamesAndOffline()
    {
        ClearLastPairLicensed();
        int score = FinalScore();
        string before = File.ReadAllText(Path.Combine(Server.DataDir, "scores.txt"));
        // The test server refuses Nobody: the message appears and scores.txt stays as it was.
        Do("type NameInput Nobody", "press PostButton", "wait 2");
        Assert.Equal("This name is not registered. Register it on our website to post scores.", Text("GlobalMessage"));
        Assert.Equal(before, File.ReadAllText(Path.Combine(Server.DataDir, "scores.txt")));

        // Offline, a message replaces the global list, while the local list still holds the score.
        Relaunch(offline: true);
        Do("press NavScores", "wait 0.1");
        Assert.Equal("Connect to the internet to see the global scores.", Text("GlobalMessage"));
        Do("press LocalToggle");
        Assert.Equal(score.ToString(), Column("LocalScores")[0]);
    }

    // 19 matches keep playing; a saved board already at 20 opens About at once; a licence plays on.
    [Fact]
    public void TrialLimitHoldsAcrossStartsButNotForALicence()
    {
        // A saved board already at 20 moves goes straight to About once the intro is over.
        SeedBoard(20, ThreePairs);
        Start();
        Do("wait 9");
        Assert.Equal("About", Scene);

        // A store licence lifts the limit: from 19 saved moves, two matches reach 21 while the
        // game keeps running.
        Relaunch("--store MacAppStore", seed: () => SeedBoard(19, ThreePairs));
        Do("press NavAbout");
        Gley.EasyIAP.API.paid = true;
        Do("press StoreLicenseButton", "press StoreBuyButton", "press NavGame");
        Match("tile[5,3,0]", "tile[6,3,0]");
        Match("tile[5,5,0]", "tile[6,5,0]");
        Assert.Equal("Game", Scene);
        Assert.Equal(21, CreateTiles.movescounter);
    }

    // The global list: ranks of one and two digits, names with spaces, scores with thousands separators.
    [Fact]
    public void GlobalListIsParsed()
    {
        // Eleven players score 1000 × (12 - i) + i, from 11001 for Player 1 down to 1011 for
        // Player 11. Tiny (5) and Top Dog Ace (1234567) make thirteen rows, with ranks of two
        // digits and names containing spaces.
        var rows = Enumerable.Range(1, 11).Select(i => ($"Player {i} of Many", 1000 * (12 - i) + i)).Append(("Tiny", 5)).Append(("Top Dog Ace", 1234567)).ToList();
        File.WriteAllLines(Path.Combine(Server.DataDir, "scores.txt"), rows.Select(r => r.Item1 + " " + r.Item2));
        Play();
        Do("press NavScores", "wait 0.1");
        // The screen must list the rows highest score first, with ranks 1 to 13, trimmed names and
        // scores with thousands separators.
        var sorted = rows.OrderByDescending(r => r.Item2).ToList();
        Assert.Equal(Enumerable.Range(1, 13).Select(i => i.ToString()), Column("GlobalRanks"));
        Assert.Equal(sorted.Select(r => r.Item1), Names());
        Assert.Equal(sorted.Select(r => r.Item2.ToString("n0")), Column("GlobalScores"));
        Assert.Equal("1,234,567", Column("GlobalScores")[0]);
        Assert.Equal("Top Dog Ace", Names()[0]);

        // An empty scores file must log no exception and show no message.
        File.WriteAllText(Path.Combine(Server.DataDir, "scores.txt"), "");
        Do("press NavAbout", "press NavScores", "wait 0.1");
        Assert.DoesNotContain(Log, l => l.StartsWith("[exception]"));
        Assert.False(Shown("GlobalMessage"));
    }

    // The local top 10: a new score replaces the lowest and the list stays sorted, in prefs too.
    [Fact]
    public void LocalTopTenKeepsTheBest()
    {
        // Ten saved local scores in no order; 40 is the lowest.
        int[] kept = { 500, 40, 900, 300, 50000, 700, 200, 800, 400, 600 };
        for (int i = 0; i < 10; i++) PlayerPrefs.SetInt("MyScore" + i, kept[i]);
        SeedBoard(0, (5, 5, 4), (6, 5, 4));
        // The one pair cleared at a saved time of 100 s scores about 2 / 100 × 10000 × 1.0025 =
        // 200.5, and a little less as the clock runs on.
        PlayerPrefs.SetFloat("Time", 100);
        Play();
        Match("tile[5,5,0]", "tile[6,5,0]");
        int score = UISettings.score;
        Assert.InRange(score, 150, 200);
        Do("wait 6");
        Assert.Equal("About", Scene);
        Do("press NavScores", "press LocalToggle");
        // The new score pushes 40 out. The screen lists the ten best highest first, while
        // MyScore0..9 hold them lowest first.
        var best = kept.Append(score).OrderByDescending(s => s).Take(10).ToList();
        Assert.Equal(best.Select(s => s.ToString()), Column("LocalScores"));
        Assert.DoesNotContain("40", Column("LocalScores"));
        Assert.Equal(best.OrderBy(s => s), Enumerable.Range(0, 10).Select(i => PlayerPrefs.GetInt("MyScore" + i)));
    }

    // The saved board comes back cell for cell with its undo history; a pending new game saves no board.
    [Fact]
    public void SaveRestoreRoundTrip()
    {
        Play();
        var (a, b) = FreePair();
        Match(a, b);
        // Flattened copies of the face and active grids, taken before the restart.
        var nums = Flat(CreateTiles.NumsArray);
        var active = Flat(CreateTiles.ActiveArray);
        float time = UINavigation.timer;
        Restart();
        Do("wait 9");
        Assert.Equal(nums, Flat(CreateTiles.NumsArray));
        Assert.Equal(active, Flat(CreateTiles.ActiveArray));
        // The timer resumes from the saved value rather than from zero.
        Assert.True(UINavigation.timer >= time);
        // Undo still brings the matched pair back after the restart, so the undo history was saved
        // as well.
        Do("key u", "wait 1");
        Assert.Contains(Board(), l => l.StartsWith(a + " "));
        Assert.Contains(Board(), l => l.StartsWith(b + " "));

        // Choosing Insane leaves a new game pending, so quitting saves no board. xGame1 is empty,
        // and the next start deals an Insane board with tile range 5 and no moves.
        Do("press NavSettings", "press Insane");
        Restart();
        Assert.Equal("", PlayerPrefs.GetString("xGame1"));
        Do("wait 9");
        Assert.Equal((0, 5), (CreateTiles.movescounter, CreateTiles.tilerange));
        Assert.NotEqual(nums, Flat(CreateTiles.NumsArray));
    }

    // GetText falls back to the key; a saved language out of range falls back to English.
    [Fact]
    public void LanguageFallsBack()
    {
        // Language 2 gives the German labels, and GetText returns an unknown key unchanged.
        PlayerPrefs.SetInt("Language", 2);
        Play();
        Assert.Equal("Neues Spiel", Text("NavNewGameLabel"));
        Assert.Equal("NoSuchText", LanguageManager.GetText("NoSuchText"));
        // A saved language of 99 is out of range, so the texts and the selected toggle fall back
        // to English.
        Relaunch(seed: () => PlayerPrefs.SetInt("Language", 99));
        Assert.Equal("New Game", Text("NavNewGameLabel"));
        Do("press NavSettings");
        Assert.Equal("Difficulty", Text("DifficultyTitle"));
        Assert.True(Get<Toggle>("English").isOn);
    }

    // --- helpers ---

    // A saved board as UINavigation.SavePrefs writes it, tiles on the ground floor, with a move count.
    static void SeedBoard(int moves, params (int x, int y, int face)[] tiles)
    {
        // Grids of 12 × 20 × 10 are flattened in row-major order, so the tile at (5, 3) on floor 0
        // lands in cell 53.
        var nums = new int[12, 20, 10];
        var active = new int[12, 20, 10];
        // Every listed tile goes on floor 0 with its face and the active mark -1.
        foreach (var t in tiles) (nums[0, t.x, t.y], active[0, t.x, t.y]) = (t.face, -1);
        PlayerPrefs.SetString("xGame1", string.Join(",", nums.Cast<int>()) + ",0");
        PlayerPrefs.SetString("xGame2", string.Join(",", active.Cast<int>()) + ",0");
        // The move count is stored under BoardHeight.
        PlayerPrefs.SetInt("BoardHeight", moves);
        PlayerPrefs.SetInt("xx", tiles.Length - 1234567890);
    }

    // Quits, seeds what the player's files would hold, and plays again.
    void Relaunch(string options = "", bool offline = false, Action seed = null)
    {
        Do("quit");
        Host.Reset();
        // The seed runs between the reset and the start, so its prefs are the ones the new game
        // reads.
        seed?.Invoke();
        Play(options, offline);
    }

    // A store-licensed player clears the last pair of a saved board at once: a new best, shown on Scores.
    void ClearLastPairLicensed()
    {
        SeedBoard(0, (5, 5, 7), (6, 5, 7));
        Start("--store MacAppStore");
        // Steps one frame at a time until the intro gives way to Game, for at most 900 frames.
        for (int i = 0; i < 900 && Scene != "Game"; i++) Do("frames 1");
        Do("press NavAbout");
        Gley.EasyIAP.API.paid = true;
        Do("press StoreLicenseButton", "press StoreBuyButton", "press NavGame");
        Match("tile[5,5,0]", "tile[6,5,0]");
        // Five and a half seconds after the final match, a licensed player is on Scores.
        Do("wait 5.5");
        Assert.Equal("Scores", Scene);
    }

    /// <summary>
    /// Takes the last word of the title, so "Your Score 5664" gives 5664.
    /// </summary>
    static int FinalScore() => int.Parse(Text("ScoreTitle").Split(' ').Last());

    /// <summary>
    /// One frame passes before the two clicks, then half a second after them for the removal.
    /// </summary>
    void Match(string a, string b) => Do("frames 1", $"click {a}", $"click {b}", "wait 0.5");

    /// <summary>
    /// Raw listing lines, each starting with a tile name followed by its face and whether it is
    /// free.
    /// </summary>
    List<string> Board() => Do("tiles").Split('\n', StringSplitOptions.RemoveEmptyEntries).Where(l => l.StartsWith("tile[")).ToList();

    (string, string) FreePair()
    {
        // Groups the free lines by face (the second word) and takes the first face with two free
        // tiles; First throws when there is none.
        var pair = Board().Select(l => l.Split(' ')).Where(w => w[2] == "free").GroupBy(w => w[1]).First(g => g.Count() > 1).ToArray();
        return (pair[0][0], pair[1][0]);
    }

    /// <summary>
    /// Zoom is measured as the distance from MainCamera to BoardCenter.
    /// </summary>
    float Distance() => Vector3.Distance(Obj("MainCamera").transform.position, Obj("BoardCenter").transform.position);

    static List<string> Column(string name) => Text(name).Split('\n', StringSplitOptions.RemoveEmptyEntries).ToList();

    static List<string> Names() => Column("GlobalNames").Select(n => n.Trim()).ToList();

    /// <summary>
    /// Flattens a jagged grid in x, then y, then z order, so whole grids can be compared.
    /// </summary>
    static int[] Flat(int[][][] a) => a.SelectMany(x => x.SelectMany(y => y)).ToArray();

    /// <summary>
    /// Treats vectors within 0.01 of each other as equal; the constant hash leaves every decision
    /// to Equals.
    /// </summary>
    sealed class VectorNear : IEqualityComparer<Vector3>
    {
        public bool Equals(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 0.01f;
        public int GetHashCode(Vector3 v) => 0;
    }

    // Sits between the game and the server stand-in, passing each request on and noting its path.
    sealed class Recorder : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly List<string> Paths = new List<string>();
        public readonly string Url;

        public Recorder(string target)
        {
            // Binding to port 0 lets the system pick a free port, which is read and then released
            // for the HttpListener to take.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            var client = new HttpClient();
            // The loop handles one request at a time on a pool thread.
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var ctx = await listener.GetContextAsync();
                    // Paths is locked because the loop adds to it from another thread.
                    lock (Paths) Paths.Add(ctx.Request.Url.AbsolutePath);
                    // Forwards the request to the target with the same method, path and query.
                    var req = new HttpRequestMessage(new HttpMethod(ctx.Request.HttpMethod), target + ctx.Request.Url.PathAndQuery);
                    if (ctx.Request.HasEntityBody)
                    {
                        // Any request body and its content type are passed on as they came.
                        req.Content = new StreamContent(ctx.Request.InputStream);
                        req.Content.Headers.TryAddWithoutValidation("Content-Type", ctx.Request.ContentType);
                    }
                    var res = await client.SendAsync(req);
                    byte[] body = await res.Content.ReadAsByteArrayAsync();
                    // The target's status code and body are copied back; its headers are not.
                    ctx.Response.StatusCode = (int)res.StatusCode;
                    ctx.Response.OutputStream.Write(body);
                    ctx.Response.Close();
                }
            });
        }

        /// <summary>
        /// Closing the listener stops it from accepting further requests.
        /// </summary>
        public void Dispose() => listener.Close();
    }
}
