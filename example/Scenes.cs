/*
 * Builds each scene from code. Register gives Host a builder per scene name, and Host runs the
 * builder when that scene is loaded. A builder creates GameObjects through the small helpers at
 * the end of the class, assigns the game components' fields, and binds buttons, toggles and
 * sliders to the components' handler methods. The object names chosen here are the names that
 * Commands' click, press, toggle, slider and type commands look up, and that show prints. Store is
 * the only state the builders read from outside; Program.Start sets it before any scene loads.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using NetCheckout;
using NetCheckout.Demo;

// The scenes as Unity would load them: each builder makes the objects, fills the inspector fields
// and wires each UI control to the handler the game names for it. Art is blank.
public static class Scenes
{
    /// <summary>
    /// Written by Program.Start before Register and LoadScene; Splash passes it to PlayIntroSound.
    /// </summary>
    public static AppStore Store;

    /// <summary>
    /// Settings indexes entries 0 to 11 of this array, and Textures creates one texture per entry.
    /// </summary>
    static readonly string[] Languages = LanguageManager.langNames;

    public static void Register()
    {
        // The names registered here are the scene names that Program.Start accepts.
        Host.RegisterScene("Splash", Splash);
        Host.RegisterScene("Game", Game);
        Host.RegisterScene("Settings", Settings);
        Host.RegisterScene("Scores", Scores);
        Host.RegisterScene("About", About);
        Host.RegisterScene("Demo", Demo);
    }

    static void Splash()
    {
        var target = Go("CameraTarget");
        var logo = Go("StudioLogo"); logo.transform.position = new Vector3(0, 1.48f, 0);
        var quabetix = Mesh("StudioName", logo, logo.transform.position);
        var cubes = Go("Cubes", logo);
        var games = Go("Games", logo);
        // Cube1 to Cube4 sit at x = -0.1, 0.1, 0.3 and 0.5, each with a kinematic Rigidbody, so
        // show prints them as "kinematic".
        for (int i = 1; i <= 4; i++) Mesh("Cube" + i, cubes, new Vector3(-0.3f + 0.2f * i, 1.58f, 0)).AddComponent<Rigidbody>().isKinematic = true;
        // The letters of "GAMES" are all different, so IndexOf gives 0 to 4 and the objects GamesG
        // to GamesS sit at x = -0.2 to 0.2.
        foreach (char c in "GAMES") Mesh("Games" + c, games, new Vector3(-0.2f + 0.1f * "GAMES".IndexOf(c), 1.38f, 0)).AddComponent<Rigidbody>().isKinematic = true;
        var gameLogo = Mesh("GameLogo", null, new Vector3(0, 0.48f, 3f));
        gameLogo.AddComponent<BackToOrigin>();

        // RandomCamera's fields are given the logo parts and the target created above; the camera
        // starts 1 unit in front of the studio logo on the z axis.
        var cam = Camera3D("IntroCamera", new Vector3(0, 1.48f, -1f), Quaternion.identity).AddComponent<RandomCamera>();
        cam._target = target.transform; cam.quabetixLogo = logo.transform; cam.gameLogo = gameLogo.transform;
        cam.quabetix = quabetix.transform; cam.cubes = cubes.transform; cam.games = games.transform;
        var fire = Lamp("FireLight", new Vector3(0, 1f, -0.5f));
        // The flicker component is given the Light on its own object.
        fire.gameObject.AddComponent<FlickeringFireLight>().targetLight = fire;
        Lamp("DirectionalLight", new Vector3(0, 3, -3));

        var canvas = Go("SplashCanvas");
        var intro = Go("Intro");
        intro.AddComponent<AudioSource>().clip = Clip("IntroTheme", 6f);
        var play = intro.AddComponent<PlayIntroSound>();
        play.appStore = Store;
        play.textMessage = Txt(canvas, "IntroMessage");
        // The download button's click goes to PlayIntroSound's own handler, and the component
        // keeps the button's GameObject.
        play.buttonDownload = Btn(canvas, "DownloadButton", "Download New Version", play.OnClickButtonDownload).gameObject;
        play.iapCheckout = Go("IAP").AddComponent<IAPCheckout>();
        // The IAPCheckout component is added disabled.
        play.iapCheckout.enabled = false;

        var radio = Go("RadioStation");
        radio.AddComponent<AudioSource>().clip = Clip("Silence", 1f);
        radio.AddComponent<RadioStation>();
        Go("Analytiks").AddComponent<Analytiks>();
        Go("InputManager").AddComponent<InputManager>();
        Go("LanguageManager").AddComponent<LanguageManager>();
    }

    static void Game()
    {
        // The board centre shares x and z with the camera placed above it; a 90° pitch points the
        // camera straight down onto that centre.
        var center = Go("BoardCenter"); center.transform.position = new Vector3(20.425f, 0, 13.86f);
        Camera3D("MainCamera", new Vector3(20.425f, 40, 13.86f), Quaternion.Euler(90, 0, 0))
            .AddComponent<CameraControl>().target = center.transform;
        var mainLight = Lamp("MainLight", new Vector3(20, 30, 0));
        var halo = Lamp("Halo", new Vector3(20, 5, 14));

        // The tile template is created inactive, so show and tiles skip it. CreateTiles receives
        // it as Tile.
        var tile = Go("Tile", null, false);
        tile.AddComponent<MeshRenderer>().sharedMaterial = Mat("White", Color.white);
        tile.AddComponent<BoxCollider>();
        tile.AddComponent<AudioSource>();
        var tc = tile.AddComponent<TileController>();
        tc.select = Clip("Select", 0.3f); tc.match = Clip("Match", 0.6f);
        tc.gris = new Color(0.6f, 0.6f, 0.6f, 1f);
        // Ten greys from 1.0 down in steps of 0.05 to 0.55.
        tc.smokeColor = Enumerable.Range(0, 10).Select(i => new Color(1f - i / 20f, 1f - i / 20f, 1f - i / 20f)).ToArray();
        Go("Smoke", tile).AddComponent<ParticleSystem>();

        // Ten tables, all at the same point just under the board centre.
        var tables = Enumerable.Range(1, 10).Select(i => Mesh("Table" + i, null, new Vector3(20.425f, -0.6f, 13.86f))).ToArray();
        var canvas = Go("GameCanvas");
        // The gong image starts inactive.
        var gong = Go("Gong", canvas, false).AddComponent<RawImage>();

        var board = Go("Board");
        board.AddComponent<ScreenSpaceAmbientOcclusion>();
        board.AddComponent<AudioSource>();
        var ct = board.AddComponent<CreateTiles>();
        ct.Tile = tile; ct.Tables = tables; ct.myhalo = halo; ct.mainLight = mainLight; ct.gongImage = gong;
        ct.ending = Clip("Ending", 3f); ct.koin = Clip("Koin", 1f); ct.intro = Clip("NewBoard", 2f);
        ct.nothingToUndo = Clip("Nothing", 1f); ct.undoClip = Clip("Undo", 0.5f);
        // Each gong set holds one texture per language, named prefix-language.
        ct.gongBlocked = Textures("GongBlocked"); ct.gongCleared = Textures("GongCleared"); ct.gongRestart = Textures("GongRestart");

        var ui = Go("GameUI", canvas).AddComponent<UIGame>();
        ui.textTime = Txt(canvas, "TimeText"); ui.textTimeBlack = Txt(canvas, "TimeTextBlack");
        ui.textTiles = Txt(canvas, "TilesText"); ui.textTilesBlack = Txt(canvas, "TilesTextBlack");
        ui.panelGuiGame = Go("GuidePanel", canvas);
        ui.textGuideTitle = Txt(ui.panelGuiGame, "GuideTitle");
        ui.textInstruction = Txt(ui.panelGuiGame, "GuideText");
        // true puts the New Game toggle first and makes the coloured labels visible.
        Nav(canvas, true);
    }

    static void Settings()
    {
        var mainLight = Lamp("MainLight", new Vector3(0, 5, -5));
        var canvas = Go("SettingsCanvas");
        var s = Go("SettingsUI").AddComponent<UISettings>();
        s.mainLight = mainLight;
        s.textDifficulty = Txt(canvas, "DifficultyTitle");
        // The three difficulty toggles share a ToggleGroup.
        var difficulty = Go("Difficulty", canvas).AddComponent<ToggleGroup>();
        s.buttonBeginner = Tgl(difficulty.gameObject, "Normal", "Normal", s.OnClickButtonBeginner, difficulty).gameObject;
        s.buttonIntermediate = Tgl(difficulty.gameObject, "Hard", "Hard", s.OnClickButtonIntermediate, difficulty).gameObject;
        s.buttonAdvanced = Tgl(difficulty.gameObject, "Insane", "Insane", s.OnClickButtonAdvanced, difficulty).gameObject;

        s.textSoundsVolume = Txt(canvas, "SoundsVolumeText");
        s.slideSoundsVolume = Sld(canvas, "SoundsVolume", s.OnChangeValueSlideSoundsVolume).gameObject;
        s.textMusicVolume = Txt(canvas, "MusicVolumeText");
        s.SlideMusicVolume = Sld(canvas, "MusicVolume", s.OnChangeValueSlideMusicVolume).gameObject;
        s.buttonTiteTable = Btn(canvas, "TilesTableButton", "Tiles & Table", s.OnClickButtonTileTable).gameObject;
        s.buttonDownload = Btn(canvas, "DownloadButton", "Download New Version", s.OnClickButtonDownload).gameObject;

        var options = Go("Options", canvas);
        s.optionFasterRender = Tgl(options, "FasterRender", "Faster Render", s.OnClickOptionFasterRender).gameObject;
        s.optionInitialAnimation = Tgl(options, "InitialAnimation", "Initial Animation", s.OnClickOptionInitialAnimation).gameObject;
        s.optionShowTable = Tgl(options, "ShowTable", "Show Table", s.OnClickOptionShowTable).gameObject;
        s.optionRelaxMode = Tgl(options, "RelaxMode", "Relax Mode", s.OnClickOptionRelaxMode).gameObject;
        s.optionShowInstructions = Tgl(options, "ShowInstructions", "Show Instructions", s.OnClickOptionShowInstructions).gameObject;

        var langs = Go("Languages", canvas).AddComponent<ToggleGroup>();
        // The order of handlers must match the order of Languages: handler i is bound to the
        // toggle named Languages[i].
        UnityAction<bool>[] handlers = { s.OnClickButtonEnglish, s.OnClickButtonFrench, s.OnClickButtonGerman, s.OnClickButtonItalian,
            s.OnClickButtonPortuguese, s.OnClickButtonSpanish, s.OnClickButtonRussian, s.OnClickButtonJapanese,
            s.OnClickButtonChinese, s.OnClickButtonKorean, s.OnClickButtonArabic, s.OnClickButtonHindi };
        // Each toggle is named and labelled after its language; the deconstructions below hand
        // them to UISettings in the same order.
        var b = Enumerable.Range(0, 12).Select(i => Tgl(langs.gameObject, Languages[i], Languages[i], handlers[i], langs).gameObject).ToArray();
        (s.buttonEnglish, s.buttonFrench, s.buttonGerman, s.buttonItalian, s.buttonPortuguese, s.buttonSpanish) = (b[0], b[1], b[2], b[3], b[4], b[5]);
        (s.buttonRussian, s.buttonJapanese, s.buttonChinese, s.buttonKorean, s.buttonArabic, s.buttonHindi) = (b[6], b[7], b[8], b[9], b[10], b[11]);

        var preview = Go("TileSetPreview"); preview.transform.position = new Vector3(0, 0, 5);
        var sel = preview.AddComponent<TileSetSelector>();
        sel.rotSpeed = 30;
        sel.cards = Enumerable.Range(1, 10).Select(i => Mesh("Card" + i, preview, new Vector3(0, 0, 5))).ToArray();
        sel.tables = Enumerable.Range(1, 10).Select(i => Mesh("PreviewTable" + i, preview, new Vector3(0, -0.6f, 5))).ToArray();
        // The preview camera looks down 20° from 2 units up.
        sel.secondCamera = Camera3D("PreviewCamera", new Vector3(0, 2, 0), Quaternion.Euler(20, 0, 0)).GetComponent<Camera>();
        Nav(canvas, false);
    }

    static void Scores()
    {
        var canvas = Go("ScoresCanvas");
        var s = Go("ScoresUI").AddComponent<UIScores>();
        s.textScoreTitle = Txt(canvas, "ScoreTitle");
        var menu = Go("ScoresMenu", canvas); var group = menu.AddComponent<ToggleGroup>();
        s.toggleMenu = menu;
        // The Global and Local toggles share the menu's group; UIScores receives their
        // GameObjects.
        s.buttonGlobal = Tgl(menu, "GlobalToggle", "Global", s.onClickButtonGlobal, group).gameObject;
        s.buttonLocal = Tgl(menu, "LocalToggle", "Local", s.onClickButtonLocal, group).gameObject;

        s.panelListScoreGlobal = Go("GlobalPanel", canvas);
        s.textListOrderGlobal = Txt(s.panelListScoreGlobal, "GlobalRanks");
        s.textListPlayerNameGlobal = Txt(s.panelListScoreGlobal, "GlobalNames");
        s.textListScoreGlobal = Txt(s.panelListScoreGlobal, "GlobalScores");
        s.scrollBarListScoreGlobal = Bar(s.panelListScoreGlobal, "GlobalScrollbar");
        s.textErrorMessageGlobal = Txt(s.panelListScoreGlobal, "GlobalMessage");

        s.panelListScoreLocal = Go("LocalPanel", canvas);
        s.textListOrderLocal = Txt(s.panelListScoreLocal, "LocalRanks");
        s.textListScoreLocal = Txt(s.panelListScoreLocal, "LocalScores");
        s.scrollBarListScoreLocal = Bar(s.panelListScoreLocal, "LocalScrollbar");
        s.textErrorMessageLocal = Txt(s.panelListScoreLocal, "LocalMessage");

        s.panelRegisterScore = Go("RegisterPanel", canvas);
        s.textScoreEnterName = Txt(s.panelRegisterScore, "EnterNameText");
        s.inputRegisterName = Inp(s.panelRegisterScore, "NameInput");
        s.buttonPost = Btn(s.panelRegisterScore, "PostButton", "Post", s.onClickButtonPost).gameObject;
        s.buttonRegister = Btn(s.panelRegisterScore, "RegisterButton", "Register", s.onClickButtonRegister).gameObject;
        Nav(canvas, false);
    }

    static void About()
    {
        var canvas = Go("AboutCanvas");
        var a = Go("AboutUI").AddComponent<UIAbout>();
        a.textTitle = Txt(canvas, "AboutTitle");
        a.textAppVersion = Txt(canvas, "AppVersion");
        a.textKoinsOrExpiration = Txt(canvas, "TokensOrExpiration");
        a.panelLogo = Go("LogoPanel", canvas);
        Go("Logo", a.panelLogo).AddComponent<RawImage>().texture = Tex("Logo");
        a.panelLogoSpace = Go("LogoSpace", canvas);

        a.panelManualUnlock = Go("ManualUnlockPanel", canvas);
        // Label takes the button's first child Text, so UIAbout receives the caption Btn created.
        a.textButtonManualUnlock = Label(Btn(a.panelManualUnlock, "ManualUnlockButton", "Manual Unlock", a.OnClickManualUnlock));
        a.textAboutManualUnlock = Txt(a.panelManualUnlock, "AboutManualUnlock");
        a.textAboutManualUnlockLong = Txt(a.panelManualUnlock, "AboutManualUnlockLong");

        var u = a.panelUnlock = Go("UnlockPanel", canvas);
        a.textEmail = Txt(u, "EmailLabel");
        a.inputEmail = Inp(u, "EmailInput");
        a.buttonVerify = Btn(u, "VerifyButton", "Verify", a.OnClickVerifyPurchase).gameObject;
        a.textKeyCode = Txt(u, "KeyCodeLabel");
        a.inputKeyCode = Inp(u, "KeyCodeInput");
        a.buttonUnlock = Btn(u, "UnlockButton", "Unlock", a.OnClickButtonUnlock).gameObject;

        var p = a.panelPurchase = Go("PurchasePanel", canvas);
        var license = Btn(p, "LicenseButton", "License", a.OnClickButtonLicense);
        var tokens = Btn(p, "TokensButton", "Tokens", a.OnClickButtonTokens);
        var subscription = Btn(p, "SubscriptionButton", "Subscription", a.OnClickButtonSubscription);
        (a.buttonLicense, a.textButtonLicense) = (license.gameObject, Label(license));
        (a.buttonTokens, a.textButtonTokens) = (tokens.gameObject, Label(tokens));
        (a.buttonSubscription, a.textButtonSubscription) = (subscription.gameObject, Label(subscription));
        a.textAboutPurchaseLicense = Txt(p, "AboutPurchaseLicense");
        a.textAboutPurchaseTokens = Txt(p, "AboutPurchaseTokens");
        a.textAboutPurchaseSubscriptions = Txt(p, "AboutPurchaseSubscription");

        var store = a.panelPurchaseUnibill = Go("StorePanel", canvas);
        a.buttonUnibillLicense = Btn(store, "StoreLicenseButton", "License", a.OnClickButtonUnibillLicense).gameObject;
        a.buttonUnibillTokens = Btn(store, "StoreTokensButton", "Tokens", a.OnClickButtonUnibillToken).gameObject;
        a.buttonUnibillSubscription = Btn(store, "StoreSubscriptionButton", "Subscription", a.OnClickButtonUnibillSubscription).gameObject;
        a.buttonUnibillRestore = Btn(store, "StoreRestoreButton", "Restore", a.OnClickButtonUnibillRestore).gameObject;
        a.textAboutPurchaseUnibillLicense = Txt(store, "AboutStoreLicense");
        a.textAboutPurchaseUnibillTokens = Txt(store, "AboutStoreTokens");
        a.textAboutPurchaseUnibillSubscription = Txt(store, "AboutStoreSubscription");
        a.textAboutPurchaseUnibillRestore = Txt(store, "AboutStoreRestore");
        // The store info dialog starts inactive. Its ? button sits on the store panel, and its OK
        // button sits inside the dialog; both call ShowHideMe.
        var info = Go("StoreInfoDialog", canvas, false).AddComponent<DialogsStore>();
        info.infoButton = Btn(store, "StoreInfoButton", "?", info.ShowHideMe).gameObject;
        // The ! button is not stored anywhere; only its listener ties it to the dialog.
        Btn(store, "StoreInternetButton", "!", info.ShowInternetMsg);
        info.infoMsg = Txt(info.gameObject, "StoreInfoText", "Purchases are made through the store.").gameObject;
        info.internetMsg = Go("StoreInternetMsg", info.gameObject, false);
        info.internetText = Txt(info.internetMsg, "StoreInternetText");
        Btn(info.gameObject, "StoreInfoClose", "OK", info.ShowHideMe);

        var sp = a.panelSupport = Go("SupportPanel", canvas);
        a.textAboutThankYou = Txt(sp, "AboutThankYou");
        a.buttonEmail = Btn(sp, "EmailButton", "Email", a.OnClickButtonEmail).gameObject;
        a.buttonWebsite = Btn(sp, "WebsiteButton", "Website", a.OnClickButtonWebsite).gameObject;
        a.buttonSupport = Btn(sp, "SupportButton", "Support", a.OnClickButtonSupport).gameObject;
        a.textAboutSupportEmail = Txt(sp, "AboutSupportEmail");
        a.textAboutSupportWebsite = Txt(sp, "AboutSupportWebsite");
        a.textAboutSupportSupport = Txt(sp, "AboutSupportSupport");

        a.panelMessages = Go("MessagesPanel", canvas);
        a.textMessages = Txt(a.panelMessages, "MessagesText");
        a.buttonMessageOption = Btn(a.panelMessages, "MessageOptionButton", "OK", a.OnClickButtonMessageOption).gameObject;

        // The notification dialog starts inactive, and its OK button calls HideMe.
        var dialog = Go("NotificationDialog", canvas, false).AddComponent<DialogAbout>();
        dialog.title = Txt(dialog.gameObject, "NotificationTitle");
        dialog.message = Txt(dialog.gameObject, "NotificationText");
        Btn(dialog.gameObject, "NotificationOK", "OK", dialog.HideMe);
        a.dialogAbout = dialog;

        // As in Splash, the IAPCheckout component is disabled, and it is linked both ways with
        // UIAbout.
        var iap = Go("IAP").AddComponent<IAPCheckout>();
        iap.enabled = false;
        iap.uiAbout = a;
        iap.iapDialogWindow = Go("StoreBuyDialog", canvas, false);
        iap.iapDialogBody = Txt(iap.iapDialogWindow, "StoreBuyText");
        // The Buy Now button gets no listener here, because Btn skips AddListener when given null.
        iap.iapDialogBuyButton = Btn(iap.iapDialogWindow, "StoreBuyButton", "Buy Now", null);
        iap.iapDialogBuyButtonText = Label(iap.iapDialogBuyButton);
        iap.iapDialogCancelButtonText = Label(Btn(iap.iapDialogWindow, "StoreCancelButton", "Cancel", iap.OnButtonCancel));
        a.iapCheckout = iap;

        a.checkout = Go("Checkout").AddComponent<quabeTixCheckout>();
        // Fills Checkout.windowPrefabs, which Demo needs too.
        OrderWindow();
        Nav(canvas, false);
    }

    static void Demo()
    {
        // Demo builds only a LanguageManager, the order window and the demo component.
        Go("LanguageManager").AddComponent<LanguageManager>();
        OrderWindow();
        Go("Demo").AddComponent<DemoSimple>();
    }

    // The order-window prefab (CONTRACT.md); UIAbout uses index 1, the default is 0.
    static void OrderWindow()
    {
        // The root is inactive, so the window tree stays hidden and is skipped by show.
        var root = Go("OrderWindow", null, false);
        var w = Go("Window", root).AddComponent<Window>();
        var go = w.gameObject;
        w.header = Txt(go, "Header");
        w.body = Txt(go, "Body");
        w.image = Go("Image", go).AddComponent<Image>();
        w.button = Go("Button", go).AddComponent<Button>();
        Txt(w.button.gameObject, "Text");
        w.toggleGroup = Go("Processors", go).AddComponent<ToggleGroup>();
        // Stripe starts on and PayPal off; only the PayPal toggle gets the paypal flag.
        Processor(w.toggleGroup, "Stripe", false, true);
        Processor(w.toggleGroup, "PayPal", true, false);
        var cancel = Go("Cancel", go).AddComponent<Button>();
        // The cancel button's listener is bound to the Window instance in this tree.
        cancel.onClick.AddListener(w.DestroyMe);
        w.cancelText = Txt(cancel.gameObject, "CancelText", "Cancel");
        // Both entries are the same root object, so either index gives the same window.
        Checkout.windowPrefabs = new[] { root, root };
    }

    static void Processor(ToggleGroup group, string name, bool paypal, bool on)
    {
        var t = Go(name, group.gameObject).AddComponent<Toggle>();
        t.isOn = on;
        t.group = group;
        Txt(t.gameObject, "Label", name);
        var tp = t.gameObject.AddComponent<ToggleProcessors>();
        tp.paypalFlag = paypal;
        // Bound to the component itself (not a closure) so the clone's listener is remapped to the clone.
        var call = typeof(Scenes).GetMethod(nameof(ProcessorChanged), BindingFlags.NonPublic | BindingFlags.Static);
        // CreateDelegate binds tp as the first argument of the static method, making a
        // UnityAction<bool> that calls tp.OnUpdate on every change.
        t.onValueChanged.AddListener((UnityAction<bool>)Delegate.CreateDelegate(typeof(UnityAction<bool>), tp, call));
    }

    static void ProcessorChanged(ToggleProcessors tp, bool isOn) => tp.OnUpdate();

    // Navigation toggles: each has two labels (in colour, out colour), both shown only in the Game scene;
    // elsewhere the first is inactive, so the one shown is child 1. Game scene's first toggle is New Game.
    static void Nav(GameObject canvas, bool gameScene)
    {
        // All four navigation toggles share one group on the canvas.
        var go = Go("Navigation", canvas);
        var group = go.AddComponent<ToggleGroup>();
        var nav = go.AddComponent<UINavigation>();
        GameObject T(string name, string label, UnityAction<bool> call)
        {
            // Passing the label again as label2 gives each toggle two children: child 0 "…Label"
            // and child 1 "…LabelOut".
            var t = Tgl(go, name, label, call, group, label).gameObject;
            // Child 0 is active only in the Game scene.
            t.transform.GetChild(0).gameObject.SetActive(gameScene);
            return t;
        }
        // Only the first toggle differs between scenes: New Game in Game, and Game elsewhere.
        nav.buttonGame = gameScene ? T("NavNewGame", "New Game", nav.OnClickButtonNewGame) : T("NavGame", "Game", nav.OnClickButtonGame);
        nav.buttonSetting = T("NavSettings", "Settings", nav.OnClickButtonSettings);
        nav.buttonScores = T("NavScores", "Scores", nav.OnClickButtonScores);
        nav.buttonAbout = T("NavAbout", "About", nav.OnClickButtonAbout);
    }

    // --- small builders ---

    static GameObject Go(string name, GameObject parent = null, bool active = true)
    {
        // Parenting happens before deactivation, so a child made inactive keeps its place under
        // the parent.
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        if (!active) go.SetActive(false);
        return go;
    }

    static Text Txt(GameObject parent, string name, string text = "")
    {
        var t = Go(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// This relies on child 0 being the Text that Btn adds, so it works only for buttons built by
    /// Btn.
    /// </summary>
    static Text Label(Button b) => b.transform.GetChild(0).GetComponent<Text>();

    static Button Btn(GameObject parent, string name, string label, UnityAction onClick)
    {
        var b = Go(name, parent).AddComponent<Button>();
        // The caption object is named after the button plus "Text".
        Txt(b.gameObject, name + "Text", label);
        // A null handler is allowed and leaves the button with no listener.
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    static Toggle Tgl(GameObject parent, string name, string label, UnityAction<bool> onChange, ToggleGroup group = null, string label2 = null)
    {
        var t = Go(name, parent).AddComponent<Toggle>();
        // isOn is set before the listener is attached, so building the toggle never calls its
        // handler.
        t.isOn = false;
        if (group != null) t.group = group;
        Txt(t.gameObject, name + "Label", label);
        if (label2 != null) Txt(t.gameObject, name + "LabelOut", label2);
        t.onValueChanged.AddListener(onChange);
        return t;
    }

    static Slider Sld(GameObject parent, string name, UnityAction<float> onChange)
    {
        var s = Go(name, parent).AddComponent<Slider>();
        s.onValueChanged.AddListener(onChange);
        return s;
    }

    static InputField Inp(GameObject parent, string name) => Go(name, parent).AddComponent<InputField>();

    static GameObject Bar(GameObject parent, string name) => Go(name, parent).AddComponent<Scrollbar>().gameObject;

    static GameObject Mesh(string name, GameObject parent, Vector3 pos)
    {
        var go = Go(name, parent);
        go.transform.position = pos;
        // Every mesh gets its own white material named after the object, and that name is what
        // tiles prints.
        go.AddComponent<MeshRenderer>().sharedMaterial = Mat(name, Color.white);
        return go;
    }

    static GameObject Camera3D(string name, Vector3 pos, Quaternion rot)
    {
        var go = Go(name);
        go.transform.position = pos;
        go.transform.rotation = rot;
        go.AddComponent<Camera>();
        return go;
    }

    static Light Lamp(string name, Vector3 pos)
    {
        var go = Go(name);
        go.transform.position = pos;
        var l = go.AddComponent<Light>();
        // Every lamp gets intensity 1 with soft shadows, so show prints "light 1.00 shadows Soft".
        l.intensity = 1f;
        l.shadows = LightShadows.Soft;
        return l;
    }

    static Material Mat(string name, Color color) => new Material { name = name, color = color };

    /// <summary>
    /// A mono, non-streamed clip at 44100 Hz: 0.3 seconds gives 13230 samples, with the count
    /// truncated by the cast.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    /// <summary>
    /// A 4×4 RGB24 texture without mipmaps; its name is what show prints for a RawImage.
    /// </summary>
    static Texture2D Tex(string name) => new Texture2D(4, 4, TextureFormat.RGB24, false) { name = name };

    /// <summary>
    /// One texture per entry of Languages, named prefix-language, in the same order.
    /// </summary>
    static Texture2D[] Textures(string prefix) => Languages.Select(l => Tex(prefix + "-" + l)).ToArray();
}
