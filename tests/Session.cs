using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A player's session: a fresh home folder, the server stand-in on loopback with its own copy of the
// data, and the game started through the example (Program.Start) and driven by typed commands.
public abstract class Session : IDisposable
{
    protected readonly GameServer Server;
    protected readonly string Home;
    protected readonly List<string> Log = new List<string>();
    static readonly string UserHome = Environment.GetEnvironmentVariable("HOME");

    protected Session()
    {
        Home = Directory.CreateTempSubdirectory("game-home").FullName;
        Environment.SetEnvironmentVariable("HOME", Home);
        string data = Directory.CreateTempSubdirectory("game-data").FullName;
        foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data"), "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(data, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "data"), file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        Server = new GameServer(0, data);
        Host.Reset();
        Host.Platform = RuntimePlatform.LinuxPlayer;
        Host.Log = Log.Add;
        // The game's static state as a fresh process has it.
        UIAbout.unlocked = false;
        UIAbout.koins = 0;
        UIAbout.expiration = "";
        UIAbout.messageString = "";
        UIScores.posted = false;
        IAPCheckout.iapReady = false;
        ToggleProcessors.paypalProcessor = false;
        UISettings.defaultLanguage = 0;
        PlayIntroSound.mobile = false;
        BackToOrigin.goback = false;
        CreateTiles.doUndo = 0;
        Gley.EasyIAP.API.paid = false;
        NetCheckout.Orders.all.Clear();
        typeof(quabeTixCheckout).GetField("checkout", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }

    // Starts the game as the example does, with the server up unless offline; "--store Steam" etc.
    protected void Start(string options = "", bool offline = false)
    {
        var args = options.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
        args.AddRange(new[] { "--server", offline ? "http://127.0.0.1:9" : Server.Url });
        Assert.True(Program.Start(args.ToArray()));
        if (offline) Host.Reachability = NetworkReachability.NotReachable;
    }

    // Start, then wait in Splash until the Game scene is open.
    protected void Play(string options = "", bool offline = false)
    {
        Start(options, offline);
        Do("wait 9");
        Assert.Equal("Game", Scene);
    }

    // Quits as a player quits and starts a new process on the same home folder.
    protected void Restart(string options = "")
    {
        Do("quit");
        Host.Reset();
        Start(options);
    }

    protected string Do(params string[] lines) => string.Concat(lines.Select(Commands.Execute));

    protected static string Scene => SceneManager.GetActiveScene().name;
    protected static GameObject Obj(string name) => Host.Objects().FirstOrDefault(o => o != null && o.name == name && o.activeInHierarchy);
    protected static T Get<T>(string name) where T : Component => Obj(name)?.GetComponent<T>();
    protected static string Text(string name) => Get<Text>(name)?.text;
    protected static bool Shown(string name) => Obj(name) != null;
    protected string AnalyticsLog => File.Exists(Path.Combine(Server.DataDir, "analytics.log")) ? File.ReadAllText(Path.Combine(Server.DataDir, "analytics.log")) : "";

    public void Dispose()
    {
        Host.Reset();
        Server.Dispose();
        Environment.SetEnvironmentVariable("HOME", UserHome);
    }
}
