/*
 * Drives the game through typed commands from a fresh session and checks what it shows, logs and
 * stores. The areas covered are web and in-store purchases, manual unlocking, song caching,
 * analytics, served prices and gamepad mapping. Most tests call Play first, which waits until the
 * Game scene opens. Quit followed by Host.Reset starts a new process on the same home folder, so
 * files and PlayerPrefs carry over. The helpers at the end poll in quarter-second steps and read
 * the last line a pad command prints.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NetCheckout;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServiceTests : Session
{
    /// <summary>
    /// AppVersion shows this text while the game is locked; unlocking drops the leading "Trial "
    /// word.
    /// </summary>
    const string Trial = "Trial Version 7.1.2.0";

    [Fact]
    public void AboutShowsTheTrialAndRefusesBadUnlocks()
    {
        Play();
        // One frame lets the About scene fill its texts before they are read.
        Do("press NavAbout", "frames 1");
        Assert.Equal("About", Scene);
        Assert.Equal(Trial, Text("AppVersion"));
        // These are the prices the game shows when the test writes no prices.txt of its own. The
        // arguments are in license, tokens, subscription order.
        AssertPrices("24.99", "0.99", "4.99");

        // The manual unlock form replaces the purchase panel.
        Do("press ManualUnlockButton");
        Assert.False(Shown("PurchasePanel"));
        // A four-digit key is rejected with the prompt below before the game checks it against the
        // email.
        Do("type EmailInput player@mail.example", "type KeyCodeInput 1234", "press UnlockButton");
        Assert.Equal("Please enter your email address and the key code you received.", Notification());
        Do("press NotificationOK");
        Assert.False(Shown("NotificationDialog"));

        // This key has the full six-group shape, so it gets past the prompt and fails only the
        // email match.
        Do("type KeyCodeInput 123456-234567-345678-456789-567890-1234", "press UnlockButton");
        Assert.Equal("The email address and key code do not match.", Notification());
        // "wait 1" gives the server's verify reply time to arrive.
        Do("press NotificationOK", "press VerifyButton", "wait 1");
        Assert.Equal("No purchase found yet. Payments can take a few minutes, please try again shortly.", Notification());
        Do("press NotificationOK");
        Assert.False(Shown("NotificationDialog"));
        // After every failed path, nothing is unlocked and no key is stored.
        Assert.False(UIAbout.unlocked);
        Assert.Equal(Trial, Text("AppVersion"));
        Assert.Equal("", PlayerPrefs.GetString("KeyCode"));
    }

    [Fact]
    public void WebPurchaseOpensTheOrderWindowAndStaysUnpaid()
    {
        Play();
        Do("press NavAbout", "press LicenseButton");
        Assert.Equal("You are buying License for US $24.99. Choose how to pay.", Text("Header"));
        Assert.Equal("License\n24.99", Text("Body"));
        Assert.Equal("Buy", Text("Text"));
        Assert.True(Get<Toggle>("Stripe").isOn);
        // Opening the order window creates exactly one order at once, for the processor that is
        // selected by default.
        Assert.StartsWith("cs_", Orders.all.Keys.Single());

        // Switching processor creates a second order. The Single with a predicate picks that order
        // out of the two, and the window itself is not duplicated.
        Do("toggle PayPal on");
        Order order = Orders.all.Values.Single(o => o.id.StartsWith("PAY-"));
        Assert.Single(Host.Objects(), o => o != null && o.name == "OrderWindow(Clone)");
        Assert.Equal("You are buying License for US $24.99. Choose how to pay.", Text("Header"));
        Assert.True(Get<Toggle>("PayPal").isOn);

        // Buy opens the processor's page with the order id as token and hides the processor
        // choice.
        Do("press Button");
        Assert.Equal("Waiting for your payment", Text("Header"));
        Assert.Contains("[open-url] https://www.paypal.example/checkoutnow?token=" + order.id, Log);
        Assert.False(Shown("Processors"));
        // The game keeps polling the order, but it stays unpaid because the test never marks it
        // paid.
        Do("wait 5");
        Assert.False(order.paid);
        Assert.Equal("Waiting for your payment", Text("Header"));
        Assert.Equal(Trial, Text("AppVersion"));
        Assert.Equal("", PlayerPrefs.GetString("KeyCode"));

        // Cancel closes the window and marks the order expired.
        Do("press Cancel");
        Assert.False(Shown("OrderWindow(Clone)"));
        Assert.True(order.expired);

        // Each product button reuses the same window with its own name and price.
        Do("press SubscriptionButton");
        Assert.Equal("You are buying Subscription for US $4.99. Choose how to pay.", Text("Header"));
        Do("press Cancel", "press TokensButton");
        Assert.Equal("You are buying Tokens for US $0.99. Choose how to pay.", Text("Header"));
        Assert.Equal("Tokens\n0.99", Text("Body"));
    }

    [Fact]
    public void PaidWebOrderStoresTheKeyAndShowsTheFullVersion()
    {
        Play();
        Do("press NavAbout", "press LicenseButton", "press Button");
        // The test marks the only order as paid with an email address, and the game's next poll,
        // within the two-second wait, completes the purchase.
        Order order = Orders.all.Values.Single();
        order.email = "player@mail.example";
        order.paid = true;
        Do("wait 2");
        Assert.Equal("Purchase Complete", Text("Header"));
        Assert.Equal("player@mail.example", PlayerPrefs.GetString("Email"));
        Assert.True(PlayerPrefs.GetString("KeyCode").Length >= 30);
        // registerItem.php reached: the licence server stand-in answers it with 403
        Assert.Contains("[log] Error:HTTP/1.1 403 Forbidden", Log);
        // With the key stored, the "Trial " prefix is gone.
        Assert.Equal("Version 7.1.2.0", Text("AppVersion"));
        Assert.False(Shown("PurchasePanel"));

        // Each button logs one open-url line, so three presses in one Do leave three entries.
        Do("press SupportButton", "press WebsiteButton", "press EmailButton");
        Assert.Contains("[open-url] https://www.tilegames.example/Support/index.html", Log);
        Assert.Contains("[open-url] https://www.tilegames.example/Games/", Log);
        Assert.Contains("[open-url] mailto:info@tilegames.example?subject=MahJong-LinuxPlayer", Log);
        Do("press Button");
        Assert.False(Shown("OrderWindow(Clone)"));
    }

    [Fact]
    public void StoreBuildBuysAndRestoresThroughTheStore()
    {
        // With a store option, the in-app store is ready as soon as the game starts.
        Play("--store MacAppStore");
        Assert.True(IAPCheckout.iapReady);
        Do("press NavAbout");
        Assert.Equal(Trial, Text("AppVersion"));
        // The store panel replaces both the web purchase and unlock panels, and its prices carry
        // "$" rather than "US $".
        Assert.True(Shown("StorePanel"));
        Assert.False(Shown("PurchasePanel"));
        Assert.False(Shown("UnlockPanel"));
        Assert.Equal("License\n$24.99", Text("StoreLicenseButtonText"));
        Assert.Equal("10 Tokens\n$0.99", Text("StoreTokensButtonText"));
        Assert.Equal("Subscription\n$4.99", Text("StoreSubscriptionButtonText"));

        Do("press StoreLicenseButton");
        Assert.Equal("Buy License for $24.99?", Text("StoreBuyText"));
        // The store has no payment method, so buying closes the dialog with a decline and leaves
        // the game locked.
        Do("press StoreBuyButton");
        Assert.False(Shown("StoreBuyDialog"));
        Assert.Equal("Payment declined: no payment method", Notification());
        Assert.False(UIAbout.unlocked);
        Do("press NotificationOK", "press StoreRestoreButton");
        Assert.Equal("No purchases to restore", Notification());
        Do("press NotificationOK");
        Assert.Equal(Trial, Text("AppVersion"));

        // The info and internet buttons open one dialog with different texts, and StoreInfoClose
        // hides it for both.
        Do("press StoreInfoButton");
        Assert.True(Shown("StoreInfoText"));
        Assert.False(Shown("StoreInfoButton"));
        Do("press StoreInfoClose");
        Assert.False(Shown("StoreInfoDialog"));
        Assert.True(Shown("StoreInfoButton"));
        Do("press StoreInternetButton");
        Assert.Equal("No internet connection. Please connect and try again.", Text("StoreInternetText"));
        Assert.False(Shown("StoreInfoText"));
        Do("press StoreInfoClose");
        Assert.False(Shown("StoreInfoDialog"));
    }

    [Fact]
    public void SteamBuildStaysLocked()
    {
        // Without its API the Steam build logs the failure and falls back to the web purchase
        // panel.
        Play("--store Steam");
        Assert.Contains("[log] Steam API not Initialized", Log);
        Assert.False(UIAbout.unlocked);
        Do("press NavAbout");
        Assert.Equal(Trial, Text("AppVersion"));
        Assert.True(Shown("PurchasePanel"));
        Assert.False(Shown("StorePanel"));
    }

    [Fact]
    public void MusicPlaysNewSongsCachesThemInvertedAndPlaysOffline()
    {
        // A first run offline can download nothing but must still raise no exception.
        Play(offline: true);
        Do("wait 12");
        Assert.DoesNotContain(Log, l => l.StartsWith("[exception]"));
        Do("quit");
        Host.Reset();
        Play();
        // Exactly one Songs folder exists under the new home, inside Documents/Library/Application
        // Support.
        string folder = Directory.GetDirectories(Home, "Songs", SearchOption.AllDirectories).Single();
        Assert.StartsWith(Path.Combine(Home, "Documents", "Library", "Application Support"), folder);
        Assert.Equal(File.ReadAllText(Path.Combine(Server.DataDir, "songs.txt")), File.ReadAllText(Path.Combine(folder, "songs.txt")));
        WaitFor(() => Radio.isPlaying, 10);
        string[] cached = Songs(folder);
        Assert.Single(cached);
        byte[] served = File.ReadAllBytes(Path.Combine(Server.DataDir, "songs", Path.GetFileName(cached[0])));
        // The cached copy is the bytewise complement of the served file: a served 0x0F is stored
        // as 0xF0.
        Assert.Equal(served.Select(b => (byte)~b), File.ReadAllBytes(cached[0]));

        // Allows up to 200 seconds for a second song to be cached.
        WaitFor(() => Songs(folder).Length == 2, 200);
        Do("press NavSettings", "slider MusicVolume 0.2");
        // A slider value of 0.2 gives a volume of 0.1, checked to three decimal places.
        Assert.Equal(0.1f, Radio.volume, 3);

        Do("quit");
        Host.Reset();
        Play(offline: true);
        WaitFor(() => Radio.isPlaying, 15);
        // Three files: songs.txt and the two cached songs.
        Assert.Equal(3, Directory.GetFiles(folder).Length);
        // Two song changes offline show that playback moves on among the cached songs.
        NextSong();
        NextSong();

        // Online, a song the server has lost plays no more: the cached ones go on.
        string[] kept = Songs(folder).Select(Path.GetFileName).ToArray();
        Do("quit");
        Host.Reset();
        // Only the cached songs stay on the server, so the online list names songs the server no
        // longer has.
        foreach (string song in Directory.GetFiles(Path.Combine(Server.DataDir, "songs")))
            if (!kept.Contains(Path.GetFileName(song))) File.Delete(song);
        Play();
        WaitFor(() => Radio.isPlaying, 15);
        NextSong();
        NextSong();

        // The empty line after a trailing newline is never picked.
        Do("quit");
        Host.Reset();
        // A single entry followed by a newline, so splitting the list yields an empty last line.
        File.WriteAllText(Path.Combine(Server.DataDir, "songs.txt"), Path.GetFileNameWithoutExtension(kept[0]) + ",Test,10\n");
        Play();
        WaitFor(() => Radio.isPlaying, 15);
        NextSong();
        Assert.DoesNotContain(Log, l => l.StartsWith("[exception]"));
    }

    /// <summary>
    /// Waits up to 10 seconds for the current song to stop, then up to 160 seconds for the next one
    /// to start.
    /// </summary>
    void NextSong()
    {
        WaitFor(() => !Radio.isPlaying, 10);
        WaitFor(() => Radio.isPlaying, 160);
    }

    [Fact]
    public void AnalyticsReportsTheDeviceOnceAndLogsEvents()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // A Korean culture checks that date and time keep the digit layout matched below. The
        // finally restores the culture even when an assert throws.
        CultureInfo.CurrentCulture = new CultureInfo("ko-KR");
        try
        {
            Play();
            Do("press NavAbout", "press LicenseButton", "press Cancel");
            // The device is reported only once over both processes, and Quit Game from the first
            // one reaches the log.
            Restart();
            Do("wait 9");
        }
        finally { CultureInfo.CurrentCulture = culture; }
        // Requests arrive URL-escaped, so they are unescaped before matching.
        string log = Uri.UnescapeDataString(AnalyticsLog);
        Assert.Matches(@"&date=\d\d/\d\d/\d{4}&time=\d\d:\d\d:\d\d&", log);
        Assert.Single(log.Split('\n'), l => l.StartsWith("/analytics/adddevice.php"));
        Assert.Contains("scene=Splash&event=Start Game", log);
        Assert.Contains("scene=Game&event=Load Scene", log);
        Assert.Contains("scene=About&event=Load Scene", log);
        Assert.Contains("scene=About&event=Purchase License", log);
        Assert.Contains("scene=About&event=Quit Game", log);
        TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
        // The hh format drops the sign, so "-" is added by hand: a five-hour offset west gives
        // "-05:00:00".
        string zone = (offset < TimeSpan.Zero ? "-" : "") + offset.ToString(@"hh\:mm\:ss");
        Assert.Contains("timezone=" + zone + "&", log);
        // Every tinmezone value in the log equals that same zone.
        Assert.Equal(new[] { zone }, Regex.Matches(log, "tinmezone=([^&\n]*)").Select(m => m.Groups[1].Value).Distinct());
    }

    [Fact]
    public void GamepadMapsAPlayStationPad()
    {
        // Start without Play, because pad commands are answered at once in any scene.
        Start();
        // A joystick with no name matches no known pad.
        Assert.Equal("[pad] none", Pad("joystick"));
        Assert.Equal("[pad] PlayStation", Pad("joystick \"Sony PLAYSTATION(R)3 Controller\""));
        Assert.Equal("[pad] A down", Pad("joybutton \"joystick button 14\" down"));
        Assert.Equal("[pad] LX=0.5, A held", Pad("joyaxis \"X axis\" 0.5"));
        // The Y axis is reported inverted: 0.25 in gives LY=-0.25.
        Assert.Equal("[pad] LX=0.5, LY=-0.25, A held", Pad("joyaxis \"Y axis\" 0.25"));
        // Releasing a button leaves the axis values as they were.
        Assert.Equal("[pad] LX=0.5, LY=-0.25, A up", Pad("joybutton \"joystick button 14\" up"));
    }

    [Fact]
    public void CheckoutDemoOpensAnOrderForItsItem()
    {
        // The demo scene opens its order window for its one item within two frames.
        Start("--scene Demo");
        Do("frames 2");
        Assert.Equal("Confirm Purchase", Text("Header"));
        Assert.Equal("My Item\n4.99", Text("Body"));
        Order order = Orders.all.Values.Single();
        Assert.Equal(("My Item", "4.99", 1), (order.name, order.price, order.quantity));
        Do("press Button");
        Assert.Contains("[open-url] https://checkout.stripe.example/pay/" + order.id, Log);
        Assert.Equal("Waiting for your payment", Text("Header"));
        Do("press Cancel");
        Assert.False(Shown("OrderWindow(Clone)"));
        Assert.DoesNotContain(Log, l => l.StartsWith("[exception]"));
    }

    [Fact]
    public void ServedPricesReplaceTheDefaultsAndStayForOffline()
    {
        // Each line reads name|price|price. The test expects the first price to be shown, so
        // License shows 19.99, not 21.99.
        File.WriteAllText(Path.Combine(Server.DataDir, "prices.txt"), "License|19.99|21.99\nSubscription|3.49|3.99\nTokens|1.49|1.99");
        Play();
        Do("press NavAbout", "frames 1");
        AssertPrices("19.99", "1.49", "3.49");
        Do("quit");
        Host.Reset();
        // Offline the served prices remain, so they were kept locally. Buying still needs the
        // network, so a notification appears instead of a window.
        Play(offline: true);
        Do("press NavAbout", "frames 1");
        AssertPrices("19.99", "1.49", "3.49");
        Do("press LicenseButton");
        Assert.Equal("No internet connection. Please connect and try again.", Notification());
        Assert.False(Shown("OrderWindow(Clone)"));
    }

    [Fact]
    public void AnalyticsQueuesOfflineAndSendsTheBatchLater()
    {
        // Offline no request reaches the server, and events are queued in one file under
        // MahJong/Logs as |scene|event| records.
        Play(offline: true);
        Do("press NavAbout");
        Assert.Equal("", AnalyticsLog);
        string queue = Directory.GetFiles(Home, "EventAnalytics.txt", SearchOption.AllDirectories).Single();
        Assert.EndsWith(Path.Combine("MahJong", "Logs", "EventAnalytics.txt"), queue);
        Assert.Contains("|Splash|Start Game|", File.ReadAllText(queue));
        Assert.Contains("|About|Load Scene|", File.ReadAllText(queue));

        // The next online process sends the queue as one addbatch request, which includes the
        // first process's Quit Game, and then deletes the queue file.
        Restart();
        Do("wait 9");
        string log = Uri.UnescapeDataString(AnalyticsLog);
        // Splitting on "/analytics/" separates the logged requests.
        string batch = log.Split("/analytics/").Single(l => l.StartsWith("addbatch.php"));
        Assert.Contains("|About|Load Scene|", batch);
        Assert.Contains("|About|Quit Game|", batch);
        Assert.False(File.Exists(queue));
        Assert.Contains("/analytics/adddevice.php", log);
        Assert.Contains("scene=Game&event=Load Scene", log);
    }

    [Fact]
    public void GamepadMapsDifferByPad()
    {
        Start();
        Pad("joystick \"Sony PLAYSTATION(R)3 Controller\"");
        // On this pad, button 4 is the D-pad up and button 8 is SLB.
        Assert.Equal("[pad] DPU down", Pad("joybutton \"joystick button 4\" down"));
        Assert.Equal("[pad] DPU held, SLB down", Pad("joybutton \"joystick button 8\" down"));
        // With both buttons up, the 7th axis at 1 maps to nothing on this pad, so the last line
        // reads idle.
        Assert.Equal("[pad] idle", Do("joybutton \"joystick button 4\" up", "joybutton \"joystick button 8\" up", "joyaxis \"7th axis\" 1").Trim().Split('\n').Last());

        Do("joyaxis \"7th axis\" 0");
        // On the second pad, button 0 is A and the 7th axis gives the D-pad. A repeated value
        // reports held rather than down.
        Assert.Equal("[pad] XBox", Pad("joystick \"Controller (XBOX 360 For Windows)\""));
        Assert.Equal("[pad] A down", Pad("joybutton \"joystick button 0\" down"));
        Assert.Contains("DPU down", Pad("joyaxis \"7th axis\" 1"));
        Assert.Equal("[pad] A held, DPU held", Pad("joyaxis \"7th axis\" 1"));
        Assert.Contains("DPD down", Pad("joyaxis \"7th axis\" -1"));
        Assert.StartsWith("[pad] RX=0.3, A held", Pad("joyaxis \"4rd axis\" 0.3"));
        // One 3rd axis at 1 reports both LT and RT at 1 plus SLB down; at -1 it reports SRB down.
        string pulled = Pad("joyaxis \"3rd axis\" 1");
        Assert.Contains("RX=0.3, LT=1, RT=1, A held", pulled);
        Assert.Contains("SLB down", pulled);
        Assert.Contains("SRB down", Pad("joyaxis \"3rd axis\" -1"));

        Do("joybutton \"joystick button 0\" up", "joyaxis \"3rd axis\" 0", "joyaxis \"4rd axis\" 0", "joyaxis \"7th axis\" 0");
        // On the third pad, the 6th axis gives the D-pad, and buttons 4 and 6 are SLB and SLT.
        Assert.Equal("[pad] Amazon", Pad("joystick \"Samsung EI-GP20\""));
        Assert.Contains("DPD down", Pad("joyaxis \"6th axis\" 1"));
        Assert.Contains("SLB down", Pad("joybutton \"joystick button 4\" down"));
        Assert.Contains("SLT down", Pad("joybutton \"joystick button 6\" down"));

        Do("joyaxis \"6th axis\" 0", "joybutton \"joystick button 4\" up", "joybutton \"joystick button 6\" up");
        // With the platform set to iPhone, a pad name given without quotes maps button 0 to X1.
        Host.Platform = RuntimePlatform.IPhonePlayer;
        Pad("joystick MOCUTE-050_1BF3_300B");
        Assert.Equal("[pad] X1 down", Pad("joybutton \"joystick button 0\" down"));
    }

    AudioSource Radio => Get<AudioSource>("RadioStation");

    /// <summary>
    /// Null when the dialog is hidden, so an expected message then fails the Assert.Equal.
    /// </summary>
    string Notification() => Shown("NotificationDialog") ? Text("NotificationText") : null;

    /// <summary>
    /// Commands may print several lines; only the pad's last report is kept.
    /// </summary>
    string Pad(string line) => Do(line).Trim().Split('\n').Last();

    static string[] Songs(string folder) => Directory.GetFiles(folder, "*.mp3");

    /// <summary>
    /// Checks done before each quarter-second step and fails once t reaches the limit, so 10
    /// seconds allows at most 40 waits.
    /// </summary>
    void WaitFor(Func<bool> done, float seconds)
    {
        for (float t = 0; !done(); t += 0.25f)
        {
            Assert.True(t < seconds, "timed out");
            Do("wait 0.25");
        }
    }

    /// <summary>
    /// The web panel labels prices "US $", and tokens come as a pack of 10.
    /// </summary>
    void AssertPrices(string license, string tokens, string subscription)
    {
        Assert.Equal("License\nUS $" + license, Text("LicenseButtonText"));
        Assert.Equal("10 Tokens\nUS $" + tokens, Text("TokensButtonText"));
        Assert.Equal("Subscription\nUS $" + subscription, Text("SubscriptionButtonText"));
    }
}
