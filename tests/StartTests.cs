/*
 * Seeds language, tile set, effects volume and a saved four-tile board in PlayerPrefs, then starts
 * the game. It checks the splash timing and that the Game scene restores each of those values.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : Session
{
    [Fact]
    public void StartOpensTheGameWithItsLanguage()
    {
        PlayerPrefs.SetInt("Language", 1);
        PlayerPrefs.SetInt("TileSet", 4);
        PlayerPrefs.SetFloat("VolumeFX", 0.4f);
        var nums = new int[2400];
        var active = new int[2400];
        foreach (var (i, face) in new[] { (85, 17), (95, 30), (295, 17), (125, 30) }) { nums[i] = face; active[i] = -1; } // [8,5,0] [9,5,0] [9,5,1] [12,5,0]
        // Both saved strings end with one extra ",0" field after the slots. In active, -1 marks
        // the slots that hold a tile.
        PlayerPrefs.SetString("xGame1", string.Join(",", nums) + ",0");
        PlayerPrefs.SetString("xGame2", string.Join(",", active) + ",0");
        PlayerPrefs.Save();
        Start();
        Do("wait 1");
        Assert.Equal("Splash", Scene);
        Assert.True(Get<AudioSource>("Intro").isPlaying);
        Do("wait 2");
        Assert.Equal("Splash", Scene);
        Assert.False(Shown("DownloadButton"));
        // The splash lasts more than three seconds but is over by nine.
        Do("wait 6");
        Assert.Equal("Game", Scene);
        Assert.True(LanguageManager.allDone);
        Assert.Equal("Nouvelle partie", Text("NavNewGameLabel"));
        Assert.Equal(0.4f, UISettings.volumeFX);
        Assert.True(Shown("Table5"));
        string tiles = Do("tiles");
        // The tile at [9,5,1] lies on [9,5,0] and covers it, leaving three of the four tiles free.
        Assert.Contains("tile[9,5,0] Face30 covered", tiles);
        Assert.Contains("tile[9,5,1] Face17 free", tiles);
        Assert.Contains("[tiles] 4 on the board, 3 free", tiles);
    }
}
