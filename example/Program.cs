/*
 * Starts the game and drives it from standard input. Start checks the options, sets the server and
 * reachability on Host, stores the chosen store in Scenes, registers the scene builders and loads
 * the first scene. Main then passes each input line to Commands.Execute until the quit command
 * sets Commands.Quitting or input ends. Bad options print a message plus the option list to
 * stderr, and Main returns 2.
 */
using System;
using System.Linq;
using UnityEngine;

// The start: what Unity does for the game - load the first scene, then feed typed input frame by frame.
public static class Program
{
    /// <summary>
    /// Printed after every refusal so the user sees the accepted values.
    /// </summary>
    const string Options = "options: --store NAME (Website, Steam, MacAppStore, iOSAppStore, Google, Amazon, WindowsStore)\n" +
        "         --platform NAME (a RuntimePlatform, e.g. Android, IPhonePlayer)  --server URL  --scene NAME (Splash, Demo...)";

    public static int Main(string[] args)
    {
        if (!Start(args)) return 2;
        Console.WriteLine("[start] type commands; 'help' lists them");
        string line;
        while (!Commands.Quitting && (line = Console.ReadLine()) != null) Commands.Execute(line);
        // The quit command has already called Host.Quit, so quitting here happens only when input
        // simply ended.
        if (!Commands.Quitting) Host.Quit();
        return 0;
    }

    // Reads the options, registers the scenes and loads the first one; false (with a message) on bad options.
    public static bool Start(string[] args)
    {
        string store = "Website", scene = "Splash";
        // The UNITY_SERVER environment variable gives the default server, and --server overrides
        // it.
        string server = Environment.GetEnvironmentVariable("UNITY_SERVER");
        for (int i = 0; i < args.Length; i++)
        {
            // value is null when an option is the last argument. The i++ at the end of the loop
            // skips the value. A missing value is refused for store, scene and platform, and gives
            // an empty server.
            string value = i + 1 < args.Length ? args[i + 1] : null;
            switch (args[i])
            {
                case "--store": store = value; break;
                case "--server": server = value; break;
                case "--scene": scene = value; break;
                case "--platform":
                    // Checking the name first means Enum.Parse below cannot throw. The check is
                    // case-sensitive.
                    if (!Enum.GetNames(typeof(RuntimePlatform)).Contains(value)) return Refuse("unknown platform " + value);
                    Host.Platform = Enum.Parse<RuntimePlatform>(value);
                    break;
                default: return Refuse("unknown option " + args[i]);
            }
            i++;
        }
        // Stores match case-insensitively, and the canonical enum name is used from here on, so
        // --store steam works.
        var name = Enum.GetNames(typeof(AppStore)).FirstOrDefault(n => string.Equals(n, store, StringComparison.OrdinalIgnoreCase));
        if (name == null) return Refuse("unknown store " + store);
        var appStore = Enum.Parse<AppStore>(name);
        if (appStore == AppStore.Unlocked || appStore == AppStore.Oculus)
            return Refuse("the " + name + " build is not offered: it would pass the licence check");
        // This list must match the names that Scenes.Register gives to Host.
        if (!new[] { "Splash", "Game", "Settings", "Scores", "About", "Demo" }.Contains(scene)) return Refuse("unknown scene " + scene);

        Host.Server = server ?? "";
        // A non-empty server makes the network reachable over the local network; otherwise the
        // network is not reachable.
        Host.Reachability = Host.Server != "" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        // Resetting Quitting lets Start be called again after an earlier quit.
        Commands.Quitting = false;
        // Store must be set before the scene loads, because the Splash builder copies it into
        // PlayIntroSound.
        Scenes.Store = appStore;
        Scenes.Register();
        Host.LoadScene(scene);
        return true;
    }

    static bool Refuse(string message)
    {
        Console.Error.WriteLine("[!] " + message);
        Console.Error.WriteLine(Options);
        return false;
    }
}
