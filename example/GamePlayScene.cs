// The GamePlayScene as the host builds it: the objects the scripts look up or are wired to, with
// the components and children they use, and the buttons wired to the handlers a designer would
// wire.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the gameplay scene in code. The camera carries the round's managers, and every object
/// they use is made here and assigned to their fields. It reads the prefabs in Assets, so
/// Assets.Register must have run first.
/// </summary>
public static class GamePlayScene
{
    /// <summary>
    /// The order inside Build matters in one more place: Canvas sets level.gemsText, which
    /// GiftScene then hands to the gift scene.
    /// </summary>
    public static void Build()
    {
        // The camera carries the round's scripts; it is built first, so LevelManager hears the
        // hammer before Character does.
        GameObject cam = Make.Object("Main Camera", null, new Vector3(1.5f, 2, -10));
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        var level = cam.AddComponent<LevelManager>();
        var ui = cam.AddComponent<UIManager>();
        var gifts = cam.AddComponent<GiftManager>();
        cam.AddComponent<SocialManager>();
        var follow = cam.AddComponent<CameraManager>();
        // The follow offsets of 1.5 and 2 equal the camera's own starting x and y.
        follow.lagX = 20;
        follow.lagY = 10;
        follow.offsetX = 1.5f;
        follow.offsetY = 2;
        cam.AddComponent<PostEffect>().intensity = 1;
        // The blur and the echo filter both start disabled.
        cam.AddComponent<SuperBlur.SuperBlur>().enabled = false;
        cam.AddComponent<NativeShare>();
        cam.AddComponent<Animator>();
        cam.AddComponent<AudioSource>().clip = (AudioClip)Resources.Load("music");
        cam.AddComponent<AudioEchoFilter>().enabled = false;

        GameObject sun = Make.Object("Sun", null);
        sun.transform.eulerAngles = new Vector3(50, 330, 0);
        sun.AddComponent<Light>();
        level.sunLight = sun;

        Transform particles = Make.Object("Particles", null).transform;
        // All particle systems share one Particles root and are handed to LevelManager one by one;
        // SparksTrail and IcicleDust are nested under other systems.
        level.particlesSnow = Make.Particles("Snow", particles, 1).GetComponent<ParticleSystem>();
        level.particlesSparks = Make.Particles("Sparks", particles, 1).GetComponent<ParticleSystem>();
        Make.Particles("SparksTrail", level.particlesSparks.transform, 1).SetActive(true);
        level.particlesIcicle = Make.Particles("IcicleShards", particles, 1).GetComponent<ParticleSystem>();
        Make.Particles("IcicleDust", level.particlesIcicle.transform, 1);
        level.particlesEagle = Make.Particles("Feathers", particles, 1).GetComponent<ParticleSystem>();
        level.particlesSpike = Make.Particles("SpikeDust", particles, 1).GetComponent<ParticleSystem>();
        level.particlesCharSmoke = Make.Particles("CharSmoke", particles, 2).GetComponent<ParticleSystem>();
        level.particlesSnowBody = Make.Particles("SnowBody", particles, 1).GetComponent<ParticleSystem>();
        level.particlesGroundBody = Make.Particles("GroundBody", particles, 1).GetComponent<ParticleSystem>();
        level.particlesCave = Make.Particles("CaveDust", particles, 1).GetComponent<ParticleSystem>();

        level.snowEffect = Make.Object("SnowEffect", null);
        level.caveBg = Make.Mesh("CaveBackground", null, Color.white);
        level.caveBg.SetActive(false);
        level.caveEffect = Make.Object("CaveEffect", null);
        level.caveEffect.AddComponent<CaveEffect>();
        // The toCave and fromCave clips each get an event at 0.4 named after one of the two
        // environment switch methods.
        Animator caveAnimator = level.caveEffect.AddComponent<Animator>();
        caveAnimator.AddEvent("toCave", 0.4f, "SwitchToCaveEnvironment");
        caveAnimator.AddEvent("fromCave", 0.4f, "SwitchFromCaveEnvironment");

        level.character = Climber();
        // The camera follows the Body child, not the Character root that also holds the hammer and
        // the trace.
        follow.mainCharacter = level.character.body;
        level.prefabIcicle = Assets.icicle;
        level.terrainContainer = Course();
        // Cave packets are built with inCave set, so each begins with the flat 8 by 0.5 floor
        // piece. They are separate roots, not children of the course.
        level.cavePackets = new List<TerrainManager> { CavePacket("CavePacket0", "N W N Xg"), CavePacket("CavePacket1", "N Ng W N X") };

        Canvas(level, ui, gifts);
        GiftScene(ui, level);
    }

    static Character Climber()
    {
        GameObject rig = Make.Object("Character", null);
        // The Character root holds the body, the hammer, the trace and the cave light as siblings,
        // and only the body and the hammer have colliders.
        var character = rig.AddComponent<Character>();
        var shake = rig.AddComponent<AudioSource>();
        shake.clip = (AudioClip)Resources.Load("breathe");
        character.aShake = shake;

        GameObject body = Make.Object("Body", rig.transform);
        body.layer = LayerMask.NameToLayer("Character");
        body.AddComponent<Rigidbody2D>().isKinematic = true;
        var solid = body.AddComponent<CircleCollider2D>();
        solid.radius = 0.25f;
        // The solid circle's centre is 0.25 up, so with radius 0.25 its bottom is at the body's
        // origin. The trigger around it shares that centre and reaches 0.07 further.
        solid.offset = new Vector2(0, 0.25f);
        var bodyTrigger = body.AddComponent<CircleCollider2D>();
        bodyTrigger.radius = 0.32f;
        bodyTrigger.offset = solid.offset;
        bodyTrigger.isTrigger = true;
        // The body and the hammer each get a Hammer component, each pointing at its own trigger.
        body.AddComponent<Hammer>().trigger = bodyTrigger;
        body.AddComponent<Body>();
        var box = body.AddComponent<BoxCollider2D>();
        box.size = new Vector2(0.4f, 0.6f);
        box.offset = new Vector2(0, 0.3f);
        box.isTrigger = true;
        // The box trigger spans 0 to 0.6 up and 0.2 either side, and starts disabled.
        box.enabled = false;
        GameObject pivot = Make.Object("ModelPivot", body.transform);
        // This CharacterModel gets no arms, handle or axe here.
        character.model = Make.Object("CharacterModel", pivot.transform).AddComponent<CharacterModel>();
        character.body = body;

        GameObject hammer = Make.Object("Hammer", rig.transform, new Vector3(-0.1f, 0.4f, 0));
        hammer.layer = LayerMask.NameToLayer("hammer");
        var rb = hammer.AddComponent<Rigidbody2D>();
        // The hammer body is dynamic with no gravity, so it does not fall.
        rb.gravityScale = 0;
        hammer.AddComponent<CircleCollider2D>().radius = 0.15f;
        var hammerTrigger = hammer.AddComponent<CircleCollider2D>();
        hammerTrigger.radius = 0.22f;
        hammerTrigger.isTrigger = true;
        hammer.AddComponent<Hammer>().trigger = hammerTrigger;
        GameObject head = Make.Object("HammerHead", hammer.transform);
        Make.Mesh("HeadMesh", head.transform, new Color(0.6f, 0.6f, 0.7f));
        character.hammer = hammer;
        // The joint lives on the body and ties it to the hammer's body, holding the two 0.6 apart.
        var joint = body.AddComponent<DistanceJoint2D>();
        joint.connectedBody = rb;
        joint.distance = 0.6f;

        GameObject trace = Make.Object("Trace", rig.transform);
        trace.AddComponent<MeshFilter>();
        trace.AddComponent<MeshRenderer>().material = new Material();
        character.trace = trace.AddComponent<Trace>();
        character.trace.circle = hammer;
        // The trace's circle is the hammer object. The trace, like the cave light below, starts
        // disabled.
        character.trace.enabled = false;

        Make.Object("CaveLight", rig.transform).AddComponent<Light>().enabled = false;
        return character;
    }

    // The start area placed by hand; the packets are added after it.
    static GameObject Course()
    {
        GameObject container = Make.Object("Terrain", null);
        var manager = container.AddComponent<TerrainManager>();
        manager.prefabGem = Assets.gem;
        manager.prefabTree = Assets.tree;
        manager.prefabRock = Assets.rock;
        manager.prefabBones = Assets.bones;
        manager.prefabCave = Assets.cave;
        manager.prefabLetter = Assets.letter;
        manager.prefabScoreMark = Assets.scoreMark;
        manager.treeChance = 0.3f;

        TerrainPiece start = Assets.Piece(container.transform, "StartPiece", TerrainType.Normal, 8, 0.4f, false);
        // The 8 by 0.4 start piece is moved to (-4, -0.2), so its top edge runs from (-4, -0.2) to
        // (4, 0.2) in the container.
        start.transform.localPosition = new Vector3(-4, -0.2f, 0);
        GameObject sign = Make.Mesh("BestSign", start.transform, Color.white);
        // The sign, camp and shine sit 20%, 5% and 80% along the start piece's top. At 0.2,
        // Surface gives s = 0.6 on the first segment, 0.6 of the way to (2.4, 0.08), which is
        // (1.44, 0.048).
        sign.transform.localPosition = Assets.Surface(start, 0.2f);
        sign.AddComponent<BestSign>().scoreText = Make.Object("BestSignScore", sign.transform, Vector3.up).AddComponent<TextMesh>();
        Make.Mesh("Camp", start.transform, Color.white).AddComponent<Camp>().transform.localPosition = Assets.Surface(start, 0.05f);
        GameObject shine = Make.Object("Shine", start.transform, Assets.Surface(start, 0.8f));
        shine.AddComponent<Shine>().shine = Make.Particles("Sparkle", shine.transform, 1).GetComponent<ParticleSystem>();
        // StartSlope is a 4.5 by 3 Snow piece, the size Fill gives every W piece.
        Assets.Piece(container.transform, "StartSlope", TerrainType.Snow, 4.5f, 3, false);
        return container;
    }

    static TerrainManager CavePacket(string name, string spec)
    {
        GameObject packet = Make.Object(name, null);
        var manager = packet.AddComponent<TerrainManager>();
        manager.prefabBones = Assets.bones;
        manager.prefabGem = Assets.gem;
        Assets.Fill(packet.transform, spec, true);
        // Only the first child, the floor piece Fill made first, is moved; the other pieces keep
        // the places Fill gave them.
        packet.transform.GetChild(0).localPosition = new Vector3(-3, -1.5f, 0);
        return manager;
    }

    static void Canvas(LevelManager level, UIManager ui, GiftManager gifts)
    {
        Transform canvas = Make.UI("Canvas", null).transform;
        ((RectTransform)canvas).sizeDelta = new Vector2(1080, 1920);
        var panels = Make.UI("Panels", canvas).GetComponent<RectTransform>();
        panels.offsetMax = new Vector2(0, -120);

        ui.logo = Make.Image("Logo", canvas).gameObject;
        Make.Text("Logo", ui.logo.transform, "CLIMB");
        ui.tutorHand = Make.Image("TutorialHand", canvas).gameObject;
        Make.Text("TutorialHand", ui.tutorHand.transform, "Hold to charge, release to strike");
        ui.tutorHand.SetActive(false);
        // One score text serves both managers: LevelManager gets the Text and UIManager gets its
        // object.
        Text score = Make.Text("ScoreText", canvas, "0");
        score.gameObject.AddComponent<Animator>();
        level.scoreText = score;
        ui.scoreText = score.gameObject;
        ui.bestText = Make.Text("BestText", canvas, "").gameObject;
        Image badge = Make.Image("GemsBadge", canvas);
        level.gemsText = Make.Text("GemsText", badge.transform, "0");
        level.gemsText.gameObject.AddComponent<Animator>();
        level.iconThumb = Make.Image("IconThumb", canvas).gameObject;
        level.iconThumb.SetActive(false);
        level.iconWarning = Make.Image("IconWarning", canvas).gameObject;
        level.iconWarning.SetActive(false);

        // The start button and the no-ads banner get no press or release handlers, unlike most
        // buttons here.
        level.startButton = Make.Button("ButtonStart", canvas, null, level.OnStartGame).gameObject;

        ui.buttonSettings = Make.Button("ButtonSettings", canvas, null, ui.OnSettings, ui.OnButtonDown, ui.OnButtonUp).gameObject;
        Make.Switcher(ui.buttonSettings.transform);

        ui.bannerNoAds = Make.Button("BannerNoAds", canvas, "Remove ads", ui.OnBuyNoAdsBanner).gameObject;
        ui.bannerNoAds.SetActive(false);

        // The start panel: its buttons rise into place each time it is shown.
        GameObject start = Make.UI("PanelStart", panels);
        ui.panelStart = start;
        Button mode = Make.Button("ButtonMode", start.transform, "Levels", ui.OnSwitchMode, ui.OnButtonDown, ui.OnButtonUp);
        mode.gameObject.AddComponent<ButtonAvailSwitcher>();
        ui.buttonMode = mode.gameObject;
        // CharsGroup keeps the count text and the Characters button together, and LevelManager is
        // given the button itself.
        GameObject chars = Make.UI("CharsGroup", start.transform);
        Make.Text("CharsCount", chars.transform, "");
        Button chooseChar = Make.Button("ButtonChars", chars.transform, "Characters", ui.GoToSelector, ui.OnButtonDown, ui.OnButtonUp);
        chooseChar.gameObject.AddComponent<ButtonAvailSwitcher>();
        chooseChar.gameObject.AddComponent<Animator>();
        level.buttonChooseChar = chooseChar.gameObject;
        // The gift button is made here but handed to GiftManager, not UIManager.
        Button gift = Make.Button("ButtonGift", start.transform, null, ui.OnGift, ui.OnButtonDown, ui.OnButtonUp);
        Make.Image("GiftIcon", gift.transform);
        Make.Text("GiftTime", gift.transform, "");
        gift.gameObject.AddComponent<ButtonAvailSwitcher>();
        gift.gameObject.AddComponent<Animator>();
        gifts.buttonGift = gift.gameObject;
        Make.Button("ButtonLeaderboard", start.transform, "Leaderboard", ui.OnLeaderboard, ui.OnButtonDown, ui.OnButtonUp);
        Make.Button("ButtonAchievements", start.transform, "Achievements", ui.OnAchievements, ui.OnButtonDown, ui.OnButtonUp);
        ui.buttonInsta = Make.Button("ButtonInstagram", start.transform, "Instagram", ui.OnInstagram, ui.OnButtonDown, ui.OnButtonUp).gameObject;
        ui.buttonFacebook = Make.Button("ButtonFacebook", start.transform, "Facebook", ui.OnFacebook, ui.OnButtonDown, ui.OnButtonUp).gameObject;
        CrossPromo(start.transform, ui);
        start.AddComponent<ButtonsAnimator>();

        GameObject end = Make.UI("PanelEnd", panels);
        ui.panelEnd = end;
        Make.Button("ButtonPlayAgain", end.transform, "Play again", ui.GoToStart, ui.OnButtonDown, ui.OnButtonUp);
        Make.Button("ButtonShare", end.transform, "Share", ui.OnShare, ui.OnButtonDown, ui.OnButtonUp);
        ui.buttonRewardedAd = Make.Button("ButtonRewardedAd", end.transform, "+", ui.OnRewardedAd, ui.OnButtonDown, ui.OnButtonUp).gameObject;
        Make.Button("ButtonCharsEnd", end.transform, "Characters", ui.GoToSelector, ui.OnButtonDown, ui.OnButtonUp);
        // Of the panels, only PanelStart is left active; the end, complete, settings and gift
        // panels start hidden.
        end.SetActive(false);

        GameObject complete = Make.UI("PanelComplete", panels);
        ui.panelComplete = complete;
        Make.Text("LevelCompleteText", complete.transform, "");
        Make.Button("ButtonNextLevel", complete.transform, "Next", ui.GoToStart, ui.OnButtonDown, ui.OnButtonUp);
        ui.buttonRewardedAdLevelMode = Make.Button("ButtonRewardedAdLevel", complete.transform, "+", ui.OnRewardedAd, ui.OnButtonDown, ui.OnButtonUp).gameObject;
        complete.SetActive(false);

        GameObject settings = Make.UI("PanelSettings", panels);
        ui.panelSettings = settings;
        Button mute = Make.Button("ButtonMute", settings.transform, null, ui.OnMute, ui.OnButtonDown, ui.OnButtonUp);
        Make.Switcher(mute.transform);
        ui.buttonMute = mute.gameObject;
        Button vibro = Make.Button("ButtonVibration", settings.transform, null, ui.OnVibro, ui.OnButtonDown, ui.OnButtonUp);
        Make.Switcher(vibro.transform);
        ui.buttonVibro = vibro.gameObject;
        ui.buttonRestore = Make.Button("ButtonRestore", settings.transform, "Restore", ui.OnRestorePurchases, ui.OnButtonDown, ui.OnButtonUp).gameObject;
        ui.buttonHome = Make.Button("ButtonHome", settings.transform, "Home", ui.GoToStart, ui.OnButtonDown, ui.OnButtonUp).gameObject;
        ui.buttonNoAds = Make.Button("ButtonNoAds", settings.transform, "No ads", ui.OnBuyNoAds, ui.OnButtonDown, ui.OnButtonUp).gameObject;
        Make.Button("ButtonRate", settings.transform, "Rate", ui.OnRate, ui.OnButtonDown, ui.OnButtonUp);
        Make.Button("ButtonCloseSettings", settings.transform, "Close", ui.OnCloseSettings, ui.OnButtonDown, ui.OnButtonUp);
        // The button has no click action when built. The listener passes the button itself to
        // SetLevel, and its LevelInput child is the field to type into.
        Button setLevel = Make.Button("ButtonSetLevel", settings.transform, "Set level", null, ui.OnButtonDown, ui.OnButtonUp);
        setLevel.onClick.AddListener(() => ui.SetLevel(setLevel));
        Make.UI("LevelInput", setLevel.transform).AddComponent<InputField>();
        settings.SetActive(false);

        GameObject giftPanel = Make.UI("PanelGift", panels);
        ui.panelGift = giftPanel;
        // The lambda reads GlobalManager.gemsReward on each click rather than once here, so later
        // changes to it are seen.
        Make.Button("ButtonCollectGift", giftPanel.transform, "Collect", () => ui.OnCollectGift(GlobalManager.gemsReward), ui.OnButtonDown, ui.OnButtonUp);
        ui.buttonGift2x = Make.Button("ButtonGift2x", giftPanel.transform, "x2", ui.OnRewardedAdGift, ui.OnButtonDown, ui.OnButtonUp).gameObject;
        // Closing the gift panel uses the same handler as closing settings.
        ui.buttonCloseGift = Make.Button("ButtonCloseGift", giftPanel.transform, null, ui.OnCloseSettings, ui.OnButtonDown, ui.OnButtonUp).gameObject;
        Make.Image("Cross", ui.buttonCloseGift.transform);
        ui.giftRewardText = Make.UI("GiftReward", giftPanel.transform);
        Make.Text("GiftRewardText", ui.giftRewardText.transform, "");
        ui.giftRewardText.SetActive(false);
        giftPanel.SetActive(false);

        // The second-chance button holds its countdown image and the No thanks button as children,
        // so hiding it hides both.
        GameObject second = Make.Button("ButtonSecondChance", canvas, null, level.OnSecondChance, ui.OnButtonDown, ui.OnButtonUp).gameObject;
        Make.Image("Countdown", second.transform);
        Make.Button("ButtonNoThanks", second.transform, "No thanks", level.DeclineSecondChance, ui.OnButtonDown, ui.OnButtonUp);
        level.buttonSecondChance = second;
        second.SetActive(false);

        GameObject progress = Make.UI("ProgressBar", canvas);
        progress.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 40);
        var bar = progress.AddComponent<ProgressBar>();
        bar.levelText = Make.Text("LevelNumber", progress.transform, "");
        bar.fill = Make.Image("Fill", progress.transform);
        // ProgressBar gets the level number text, the fill image and the best mark's
        // RectTransform. LevelManager holds the component and UIManager holds the object.
        bar.bestMark = Make.Image("BestMark", progress.transform).GetComponent<RectTransform>();
        level.progressBar = bar;
        ui.progressBar = progress;
        progress.SetActive(false);

        GameObject busy = Make.UI("ProgressPanel", canvas);
        var spinner = Make.UI("Spinner", busy.transform).AddComponent<SpinnerRing>();
        spinner.roundDuration = 1.2f;
        spinner.radius = 50;
        spinner.elementsInRing = 12;
        Make.Image("Dot", spinner.transform);
        ui.progressPanel = busy;
        busy.SetActive(false);

        GameObject popup = Make.UI("Popup", canvas);
        var p = popup.AddComponent<Popup>();
        p.text = Make.Text("Question", popup.transform, "");
        // Yes and No get no click action here; only their press and release handlers are wired.
        p.buttonYes = Make.Button("ButtonYes", popup.transform, "Yes", null, ui.OnButtonDown, ui.OnButtonUp);
        p.buttonNo = Make.Button("ButtonNo", popup.transform, "No", null, ui.OnButtonDown, ui.OnButtonUp);
        ui.popup = p;
        popup.SetActive(false);

        GameObject word = Make.UI("LetterChallenge", canvas);
        word.GetComponent<RectTransform>().sizeDelta = new Vector2(500, 100);
        var challenge = word.AddComponent<LetterChallenge>();
        challenge.transparentText = Make.Text("WordShadow", word.transform, "");
        challenge.yellowText = Make.Text("Word", word.transform, "");
        challenge.rewardText = Make.Text("WordReward", word.transform, "");
        ui.letterChallenge = word;
        word.SetActive(false);

        GameObject gdpr = Make.UI("GDPRPopup", canvas);
        Make.Text("ConsentText", gdpr.transform, "We use your data to show ads.");
        Make.Button("ButtonConsent", gdpr.transform, "I agree", ui.OnGDPRConsent, ui.OnButtonDown, ui.OnButtonUp);
        Make.Button("ButtonPolicy", gdpr.transform, "Privacy policy", ui.OnPolicy, ui.OnButtonDown, ui.OnButtonUp);
        ui.GDPRPopup = gdpr;
        // The consent popup, like every overlay from the second-chance button down, starts hidden.
        gdpr.SetActive(false);
    }

    static void CrossPromo(Transform parent, UIManager ui)
    {
        // One level below the panel, so ButtonsAnimator leaves the group's shown state to CrossPromoPanel.
        GameObject group = Make.UI("CrossPromo", Make.UI("CrossPromoHolder", parent).transform);
        var promo = group.AddComponent<CrossPromoPanel>();
        // The square button gets a click handler but no press or release handlers.
        promo.squareGroup = Make.Button("ButtonSquare", group.transform, null, ui.OnCrossPromoTapped);
        promo.squareTitle = Make.Text("SquareTitle", group.transform, "");
        promo.squareAppName = Make.Text("SquareAppName", group.transform, "");
        promo.squareButton = Make.Text("SquareButton", group.transform, "");
        promo.squareExclamation = Make.Image("SquareExclamation", group.transform).gameObject;
        // The video object carries the image, the audio source and the VideoPlayer that is handed
        // to the panel.
        GameObject video = Make.UI("SquareVideo", group.transform);
        video.AddComponent<RawImage>();
        video.AddComponent<AudioSource>();
        promo.squareVideo = video.AddComponent<UnityEngine.Video.VideoPlayer>();
    }

    // The gift: a small scene of its own, far from the course, with its own camera.
    static void GiftScene(UIManager ui, LevelManager level)
    {
        // The gift scene is placed 1000 below the origin, with its camera 10 back, looking along z
        // toward it.
        GameObject root = Make.Object("GiftScene", null, new Vector3(0, -1000, 0));
        var scene = root.AddComponent<GiftScene>();
        GameObject cam = Make.Object("GiftCamera", root.transform, new Vector3(0, 0, -10));
        scene.cam = cam.AddComponent<Camera>();
        cam.AddComponent<PostEffect>();
        scene.gift = Make.Mesh("Gift", root.transform, Color.white);
        scene.gift.AddComponent<Animator>();
        // The gift scene shares the canvas's gems counter, which Canvas must have made first.
        scene.gemsText = level.gemsText.gameObject;
        scene.uimanager = ui;
        ui.giftScene = root;
        // The whole gift scene, camera included, starts inactive.
        root.SetActive(false);
    }
}
