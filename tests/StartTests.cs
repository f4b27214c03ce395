using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : Session
{
    [Fact]
    public void StartOpensTheGameWithItsLanguage()
    {
        Start();
        Do("wait 1");
        Assert.Equal("Splash", Scene);
        Assert.False(Shown("DownloadButton"));
        Do("wait 8");
        Assert.Equal("Game", Scene);
        Assert.True(LanguageManager.allDone);
        Assert.Equal("New Game", Text("NavNewGameLabel"));
    }
}
