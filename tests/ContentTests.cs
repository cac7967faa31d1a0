/*
 * Instantiates content bundles written in the test engine's prefab text and checks what their
 * scripts do under simulated time, input and button clicks. In that text, == starts a named
 * object, and each line gives a child path and its components with field values; @ points at a
 * child path (or . for the root), and res: points at another object of the same bundle. Most tests
 * go through Download, which serves the bundle, asks the download manager for it and returns the
 * instance. Some tests destroy the instance and check that what it changed outside itself, such as
 * gravity or a canvas UI, is undone.
 */
using System.Linq;
using MelroliaEmnu;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ContentTests
{
    /// <summary>Serves a bundle the way the content server does and has the app download and instantiate it.</summary>
    public static GameObject Download(string asset, string bundle)
    {
        // The list names only this asset, with hash 1, and the bundle gets the header line the
        // server writes before the prefab text.
        App.Serve("res.example/VersionMD5_android.xml", BundleTests.Md5(asset + "=1"));
        App.Serve("res.example/" + asset + "_unity3d_android", "bundle " + asset + "_unity3d_android\n" + bundle);
        DownLoadManager.Instance.DownLoadAssetBundleV2(new BaseDownLoad(asset, AppLoadingBundleType.Common_GO_Bundle, AppRecongnizeType.ReadingQRCode));
        // Waits for the instance, then one more frame so its start-up code has run.
        Assert.True(App.Run(() => GloabalDataManager.instance_Qr_code_GO != null));
        Engine.Frame();
        return GloabalDataManager.instance_Qr_code_GO;
    }
    static void Click(GameObject root, string path) { root.transform.Find(path).GetComponent<Button>().onClick.Invoke(); }

    [Fact]
    public void KeyCShowsTheNextSkyAndBlendsItAsTheGlobalSky()
    {
        App.Start();
        // SkyManager.Get finds the scene's manager, which records the sky last blended in.
        var manager = mset.SkyManager.Get();
        for (int press = 0; press < 8; press++)
        {
            Engine.PressKey(KeyCode.C);
            Engine.Frame();
            // Presses go through Sky0 to Sky6 in order, and the eighth press wraps to Sky0 because
            // 7 % 7 is 0.
            var sky = manager.transform.Find("Sky" + press % 7);
            Assert.True(sky.gameObject.activeSelf);
            Assert.Same(sky.GetComponent<mset.Sky>(), manager.GlobalSky);
            // Exactly one of the seven skies is active after each press.
            Assert.Equal(1, Enumerable.Range(0, 7).Count(i => manager.transform.Find("Sky" + i).gameObject.activeSelf));
        }
    }

    /// <summary>
    /// Cat bundle: Boom, Ingot and Fx are objects that CatEvent clones, bag and cat are animated
    /// children, and cat starts inactive.
    /// </summary>
    const string Cat = "== Boom\n. | Rigidbody\n== Ingot\n. | Rigidbody\n== Fx\n. | ParticleSystem\n" +
        "== cat_t\n. | CatEvent bag=@bag an_bag=@bag cat=@cat an_cat=@cat boom=res:Boom ingot=res:Ingot fx_explosion=res:Fx fx_flash=res:Fx sound_explor=boom:1 sound_gold=gold:1\n" +
        "bag | Animation clips=[idle:1,tu:1] playAutomatically=false\ncat | GameObject active=false | Animation clips=[idle:2] playAutomatically=false\n";

    [Fact]
    public void CatBagThrowsItemsUnderStrongGravityCleansFallenOnesAndRestoresGravity()
    {
        App.Start();
        var game = Download("cat_t", Cat);
        var bag = game.transform.Find("bag").GetComponent<Animation>();
        Assert.True(bag.IsPlaying("idle"));
        // Instantiating the cat content sets gravity to -250 along z.
        Assert.Equal(new Vector3(0, 0, -250), Physics.gravity);
        Engine.RunSeconds(2.1f);
        // By 2.1 seconds the bag has switched to its tu animation and thrown its first item,
        // parented under --father--, with a z speed between 100 and 149.
        Assert.True(bag.IsPlaying("tu"));
        var father = GameObject.Find("--father--").transform;
        Assert.Equal(1, father.childCount);
        Assert.InRange(father.GetChild(0).GetComponent<Rigidbody>().velocity.z, 100f, 149f);
        // After 9.9 seconds in all, 16 items have been thrown; 0.3 seconds later some fallen ones
        // have been removed.
        Engine.RunSeconds(7.8f);
        int thrown = father.childCount;
        Assert.Equal(16, thrown);
        Engine.RunSeconds(0.3f);
        Assert.True(father.childCount < thrown);

        game.GetComponent<CatEvent>().ShowCat();
        Engine.Frame();
        Assert.True(game.transform.Find("cat").GetComponent<Animation>().IsPlaying("idle"));
        // Destroying the instance restores the default gravity and removes the --father-- holder.
        DownLoadManager.Instance.DestoryInstanceGameObject();
        Engine.Frame();
        Assert.Equal(new Vector3(0, -9.8f, 0), Physics.gravity);
        Assert.Null(GameObject.Find("--father--"));
        Assert.Empty(App.Errors);
    }

    /// <summary>
    /// Drum bundle: the Drum child starts inactive, Play calls DrumEvent.Transfer, and MouseHit
    /// holds three effects.
    /// </summary>
    const string Drum = "== Hit\n. | ParticleSystem\n" +
        "== drum\n. | AudioSource clip=music:6 playOnAwake=false | DrumEvent Drum=@Drum button=@Button an=@Drum sound=@. fx_MouseHit=@MouseHit fx_nomalHit=res:Hit lefhand=@Drum/lhand righand=@Drum/rhand clips=[d1:1,d2:1,d3:1] | DrumStart e=@.\n" +
        "Drum | GameObject active=false | Animation clips=[start:3] playAutomatically=false\nDrum/lhand\nDrum/rhand\nButton\nPlay | Button onClick=DrumEvent.Transfer\n" +
        "MouseHit/digu\nMouseHit/jungu\nMouseHit/banzou\n";

    [Fact]
    public void DrumShowsAfterFourAndAHalfSecondsAndItsPerformanceAddsTimedEffects()
    {
        App.Start();
        var drum = Download("drum", Drum);
        // Drum appears between 4.4 and 4.6 seconds after instantiation, while Button stays hidden.
        Engine.RunSeconds(4.4f);
        Assert.False(drum.transform.Find("Drum").gameObject.activeSelf);
        Engine.RunSeconds(0.2f);
        Assert.True(drum.transform.Find("Drum").gameObject.activeSelf);
        Assert.False(drum.transform.Find("Button").gameObject.activeSelf);

        // Play starts the start animation and the music clip.
        Click(drum, "Play");
        Assert.True(drum.transform.Find("Drum").GetComponent<Animation>().IsPlaying("start"));
        Assert.True(drum.GetComponent<AudioSource>().isPlaying);
        var father = GameObject.Find("--father--").transform;
        Engine.RunSeconds(0.5f);
        // Half a second in, at least four Hit clones are under --father--, but none of the
        // MouseHit effects yet; one of those appears within another second.
        Assert.True(father.Cast<Transform>().Count(t => t.name == "Hit(Clone)") >= 4);
        Assert.DoesNotContain(father.Cast<Transform>(), t => t.name.StartsWith("digu"));
        Engine.RunSeconds(1f);
        Assert.Contains(father.Cast<Transform>(), t => t.name == "digu(Clone)" || t.name == "jungu(Clone)" || t.name == "banzou(Clone)");
        // After 3 more seconds every effect has been removed.
        Engine.RunSeconds(3f);
        Assert.Equal(0, father.childCount);
        Assert.Empty(App.Errors);
    }

    /// <summary>
    /// Hat bundle: three faces that start inactive, three head buttons, a menu and a root button;
    /// it is public so ContentRuleTests can reuse it.
    /// </summary>
    public const string Hat = "== hat\n. | hat face=[@faces/f0,@faces/f1,@faces/f2]\nfaces/f0 | GameObject active=false\nfaces/f1 | GameObject active=false\nfaces/f2 | GameObject active=false\n" +
        "head0 | Button\nhead1 | Button\nhead2 | Button\nmenu\nroot | Button\n";

    [Fact]
    public void HatButtonsShowOneFaceAtATimeAndRootScalesTheMenu()
    {
        App.Start();
        var hat = Download("hat", Hat);
        // Clicking head1 and then head2 leaves only f2 shown.
        Click(hat, "head1");
        Click(hat, "head2");
        Assert.Equal(new[] { false, false, true }, new[] { "f0", "f1", "f2" }.Select(f => hat.transform.Find("faces/" + f).gameObject.activeSelf));
        var menu = hat.transform.Find("menu");
        Assert.Equal(Vector3.zero, menu.localScale);
        // Root animates the menu scale from zero to one over about 0.2 seconds (partway at 0.1,
        // full at 0.2); a second click shrinks it back to zero within 0.2 seconds.
        Click(hat, "root");
        Engine.RunSeconds(0.1f);
        Assert.InRange(menu.localScale.x, 0.5f, 0.99f);
        Engine.RunSeconds(0.1f);
        Assert.Equal(Vector3.one, menu.localScale);
        Click(hat, "root");
        Engine.RunSeconds(0.2f);
        Assert.Equal(Vector3.zero, menu.localScale);
    }

    /// <summary>
    /// WuKong bundle: wukong_ui is the UI object that WuKongController instantiates, with a looping
    /// 60-second music clip on its root and a 30-second voice clip.
    /// </summary>
    public const string WuKong = "== wukong_ui\n. | AudioSource clip=bgm:60 loop=true | WuKongView _stopMusic=stopM _startMusic=startM _pauseVoice=pauseV _startVoice=startV _audio=@. _voice=@voice music_btn=@music voice_btn=@voiceBtn wukongPanel=@panel\n" +
        "voice | AudioSource clip=voice:30 playOnAwake=false\nmusic | Image | Button onClick=WuKongView.OnClickMusic\nvoiceBtn | Image | Button onClick=WuKongView.OnClickVoice\n" +
        "info | Button onClick=WuKongView.OnClickInfo\nshop | Button onClick=WuKongView.OnClickNet\npanel | GameObject active=false | Animator | WuKongImager controller=@. _animator=@panel\n" +
        "== wukong\n. | WuKongController _uiObject=res:wukong_ui\nbody | MeshRenderer size=(1,2,1)\n";

    [Fact]
    public void WuKongPutsItsUiUnderTheCanvasPlaysTheVoiceAfterStartAndHidesThePanelAfterBack()
    {
        App.Start();
        var model = Download("wukong", WuKong);
        var ui = GameObject.Find("UIRoot/Canvas/wukong_ui(Clone)");
        // The UI is placed under UIRoot/Canvas with scale (1.8, 1.8, 2), and the model is set to
        // rotate about z.
        Assert.Equal(new Vector3(1.8f, 1.8f, 2f), ui.transform.localScale);
        Assert.Equal(ModleRotationAxis.AxisZ, model.GetComponent<ShowModleController>()._rotationAxis);
        var music = ui.GetComponent<AudioSource>();
        var voice = ui.transform.Find("voice").GetComponent<AudioSource>();
        Assert.True(music.isPlaying);

        // Info opens the panel; the voice starts between 0.7 and 0.9 seconds later, and the music
        // stops with the stopM sprite shown.
        Click(ui, "info");
        Assert.True(ui.transform.Find("panel").gameObject.activeSelf);
        Engine.RunSeconds(0.7f);
        Assert.False(voice.isPlaying);
        Engine.RunSeconds(0.2f);
        Assert.True(voice.isPlaying);
        Assert.False(music.isPlaying);
        Assert.Equal("stopM", ui.transform.Find("music").GetComponent<Image>().sprite.name);

        // A second click stops the voice at once; the panel closes between 0.5 and 1.2 seconds
        // later.
        Click(ui, "info");
        Assert.False(voice.isPlaying);
        Engine.RunSeconds(0.5f);
        Assert.True(ui.transform.Find("panel").gameObject.activeSelf);
        Engine.RunSeconds(0.7f);
        Assert.False(ui.transform.Find("panel").gameObject.activeSelf);

        // Shop opens a fixed shop URL, which shows up in the log.
        Click(ui, "shop");
        Assert.True(Engine.Logged("[Application] OpenURL https://shop.example/item.htm?id=100001"));
        // Destroying the instance also removes the UI it put under the canvas.
        DownLoadManager.Instance.DestoryInstanceGameObject();
        Assert.Null(GameObject.Find("UIRoot/Canvas/wukong_ui(Clone)"));
        Assert.Empty(App.Errors);
    }

    /// <summary>
    /// Sport layout shared by sport and sport_monkey: the script name becomes both the root
    /// component and the start button's target, so one layout serves both games.
    /// </summary>
    public static string Sport(string script) { return "== " + script + "\n. | AudioSource clip=broke:1 playOnAwake=false | AudioSource clip=go:1 playOnAwake=false | AudioSource clip=throw:1 playOnAwake=false | " + script + " animation=@man\n" +
        "man | Transform localPosition=(0,0,300) | Animation clips=[idle:1,scream:1,start:1,attack:1,left:1,right:1,jump:1] playAutomatically=false\nball1 | MeshRenderer size=(1,1,1)\n" +
        "weponPoint | Transform localPosition=(0,0,300)\nfristWeponPoint | Transform localPosition=(0,-20,200)\nballhand | Transform localPosition=(0,10,300)\nlhand | Transform localPosition=(5,10,300)\n" +
        "Canvas | RectTransform sizeDelta=(1080,1920)\nCanvas/point | RectTransform\nCanvas/point/p1 | RectTransform\nCanvas/point/p2 | RectTransform | Image\nCanvas/p3 | Image\n" +
        "Canvas/p3_main | RectTransform sizeDelta=(100,100)\nCanvas/glass | RectTransform\nCanvas/score | RectTransform sizeDelta=(60,60)\nCanvas/startButton | Button onClick=" + script + ".restart\nCanvas/tips\n"; }

    /// <summary>
    /// Reads the score shown on the canvas: the digit images named ting, in child order, each add
    /// their sprite name past its first six characters.
    /// </summary>
    static string Digits() { return string.Concat(GameObject.Find("Canvas").transform.Cast<Transform>().Where(t => t.name == "ting").Select(t => t.GetComponent<Image>().sprite.name.Substring(6))); }

    [Fact]
    public void SportScoresATapNearTheBallAlternatesThrowsAndEndsTheRoundOnALandedThrow()
    {
        App.Start();
        var game = Download("sport", Sport("sport"));
        Assert.Equal("0", Digits());
        var point = GameObject.Find("Canvas").transform.Find("point").gameObject;
        Assert.False(point.activeSelf);
        // Two calls to howToPlay show the point hint, which hides itself within 4.1 seconds.
        game.GetComponent<sport>().howToPlay();
        game.GetComponent<sport>().howToPlay();
        Assert.True(point.activeSelf);
        Engine.RunSeconds(4.1f);
        Assert.False(point.activeSelf);

        var sport = game.GetComponent<sport>();
        // Start removes startButton, and the game starts within the frame limit.
        Click(GameObject.Find("Canvas"), "startButton");
        Assert.Null(GameObject.Find("startButton"));
        Assert.True(App.Run(() => sport.starGame));
        var ball = GameObject.Find("ball1").transform;
        var hit = GameObject.Find("hitPosition").transform;
        // The camera used for the tap is the first child of the object tagged MainCamera.
        var cam = GameObject.FindGameObjectWithTag("MainCamera").transform.GetChild(0).GetComponent<Camera>();
        Engine.Frame();
        // Holding the mouse at the screen point of hitPosition scores each throw.
        Engine.SetMousePosition(cam.WorldToScreenPoint(hit.position));
        Engine.SetMouse(0, true);
        Assert.True(App.Run(() => Digits() == "1", 500));
        // frames[n] counts the frames spent reaching score n, and the mouse is re-aimed every
        // frame to follow hitPosition.
        var frames = new int[36];
        for (int n = 2; n <= 35; n++)
            Assert.True(App.Run(() => { Engine.SetMousePosition(cam.WorldToScreenPoint(hit.position)); frames[n]++; return Digits() == n.ToString(); }, 1000));
        // Throws speed up: reaching 35 takes fewer than half the frames that reaching 2 did.
        Assert.True(frames[35] < frames[2] / 2);
        // Releasing the mouse lets the next throw land, and the ball is first returned under the
        // game root.
        Engine.SetMouse(0, false);
        Assert.False(sport.runToScreen);
        Engine.Frame();
        Assert.Same(game.transform, ball.parent);

        // A landed throw sends the man toward the screen and ends the round: the start button
        // returns, the score resets to 0, and the glass image shows.
        Assert.True(App.Run(() => sport.runToScreen, 1000));
        Assert.True(App.Run(() => GameObject.Find("startButton") != null, 1000));
        Assert.False(sport.starGame);
        Assert.Equal("0", Digits());
        Assert.True(GameObject.Find("Canvas").transform.Find("glass").gameObject.activeSelf);

        DownLoadManager.Instance.DestoryInstanceGameObject();
        Engine.Frame();
        // sport_monkey uses the same layout; its start button is disabled during the round instead
        // of removed, and becomes usable again when the round ends.
        var monkey = Download("sport_monkey", Sport("sport_monkey")).GetComponent<sport_monkey>();
        var start = GameObject.Find("startButton").GetComponent<Button>();
        start.onClick.Invoke();
        Assert.False(start.interactable);
        Assert.True(App.Run(() => monkey.starGame));
        Assert.True(App.Run(() => start.interactable, 1000));
        Assert.False(monkey.starGame);
        Assert.Equal("0", Digits());
        Assert.Empty(App.Errors);
    }

    /// <summary>
    /// Misc bundle: one object per small script, with the children and fields each script needs.
    /// </summary>
    public const string Misc = @"== Wolf
. | MeshRenderer size=(1,1,1)
== misc
. | LoadWebItemListView
wolves | Transform localPosition=(5,0,0) | tempCode newWolf=res:Wolf
wolves/old_wolf
iron | IRpose mIron=@iron/model
iron/sound/src | AudioSource clip=pose:1 playOnAwake=false
iron/model | Animator
iron/ui | Button onClick=IRpose.IRtrans
crow | CrowTshitScript mUI=@crowUI mAll=@all
crow/part0
crow/part1
crowUI | Animator
crowUI/panel | CanvasScaler
crowUI/panel/inner
crowUI/panel/t1 | Toggle
crowUI/panel/t2 | Toggle isOn=true
all/c0
all/c1
all/c2/c20 | GameObject active=false
all/c3 | GameObject active=false
drag | DragCtr
slider/ui | Animator
slider/ui/panel | SliderControl mBodys=[@bodies/b0,@bodies/b1,@bodies/b2,@bodies/b3,@bodies/b4,@bodies/b5,@bodies/b6,@bodies/b7,@bodies/b8,@bodies/b9] mToggles=[@""slider/ui/panel/menu/CT-huxi"",@""slider/ui/panel/menu/CT-linba"",@""slider/ui/panel/menu/CT-miniao"",@""slider/ui/panel/menu/CT-shenjin"",@""slider/ui/panel/menu/CT-guge"",@""slider/ui/panel/menu/CT-xiaohua"",@""slider/ui/panel/menu/CT-xunhuan"",@""slider/ui/panel/menu/CT-muscular""]
slider/ui/panel/slider | Slider value=1
slider/ui/panel/menu
slider/ui/panel/menu/CT-huxi | Toggle isOn=true
slider/ui/panel/menu/CT-linba | Toggle isOn=true
slider/ui/panel/menu/CT-miniao | Toggle isOn=true
slider/ui/panel/menu/CT-shenjin | Toggle isOn=true
slider/ui/panel/menu/CT-guge | Toggle isOn=true
slider/ui/panel/menu/CT-xiaohua | Toggle isOn=true
slider/ui/panel/menu/CT-xunhuan | Toggle isOn=true
slider/ui/panel/menu/CT-muscular | Toggle isOn=true
slider/x
slider/model
bodies/b0
bodies/b1
bodies/b2
bodies/b3
bodies/b4
bodies/b5
bodies/b6
bodies/b7
bodies/b8
bodies/b9
fairy | FairyDestory fx=@fairy/fx mask=@fairy/mask
fairy/fx
fairy/mask
fx | ParticleSystem m_Duration=1 | CFX_AutoDestructShuriken
light | Light | LightController
timer | CalculateTimer
timer/Text | Text
device | DeviceInfor
device/SigNet_Img
device/SigWifi_Img
device/SigErr_Img
device/TimeText | Text
device/Electric_Img/ElectricText | Text
device/Electric_Img/ElectricBar | Image
level | text
";

    [Fact]
    public void SmallerContentScriptsRunAsWrittenWhenTheirBundleIsInstantiated()
    {
        App.Start();
        var misc = Download("misc", Misc).transform;
        System.Func<string, GameObject> at = p => misc.Find(p).gameObject;

        // restart replaces old_wolf with a new all_wolf at the wolves position (5, 0, 0).
        misc.Find("wolves").GetComponent<tempCode>().restart();
        Engine.Frame();
        Assert.Null(misc.Find("wolves/old_wolf"));
        Assert.Equal(new Vector3(5, 0, 0), misc.Find("wolves/all_wolf").position);

        var iron = misc.Find("iron/model").GetComponent<Animator>();
        Assert.False(at("iron/ui").activeSelf);
        Assert.Equal(new Vector3(14, 14, 14), misc.Find("iron/model").localScale);
        // Each IRtrans call steps the Pose parameter through 1, 2, 3 and 4, wraps the fifth call
        // back to 1, and plays the pose sound every time.
        for (int i = 1; i <= 5; i++)
        {
            misc.GetComponentInChildren<IRpose>().IRtrans();
            Assert.Equal(i == 5 ? 1 : i, iron.GetInteger("Pose"));
        }
        Assert.Equal(5, misc.Find("iron/sound/src").GetComponent<AudioSource>().playCount);

        // The crow UI is set to match 0.9, and its inner panel is scaled to 1.4.
        Assert.Equal(0.9f, misc.Find("crowUI/panel").GetComponent<CanvasScaler>().matchWidthOrHeight);
        Assert.Equal(1.4f, misc.Find("crowUI/panel/inner").localScale.x);
        // A pinch from 100 to 300 pixels apart triples the scale of both crow and drag; a
        // one-finger drag of 30 pixels then turns crow to 330 degrees about y.
        Engine.SetTouches(new Touch { phase = TouchPhase.Stationary, position = new Vector2(300, 800) }, new Touch { phase = TouchPhase.Began, position = new Vector2(400, 800) });
        Engine.Frame();
        Engine.SetTouches(new Touch { phase = TouchPhase.Moved, position = new Vector2(300, 800) }, new Touch { phase = TouchPhase.Moved, position = new Vector2(600, 800) });
        Engine.Frame();
        Engine.SetTouches(new Touch { phase = TouchPhase.Moved, position = new Vector2(300, 800), deltaPosition = new Vector2(30, 0) });
        Engine.Frame();
        Engine.SetTouches();
        Assert.Equal(3f, misc.Find("crow").localScale.x, 3);
        Assert.Equal(3f, misc.Find("drag").localScale.x, 3);
        Assert.Equal(330f, misc.Find("crow").localEulerAngles.y, 1);
        var crow = misc.GetComponentInChildren<CrowTshitScript>();
        // Back plays the CTUIclose state, and Reset restores the toggles, scale, rotation and
        // which parts are shown.
        crow.Back();
        Assert.True(misc.Find("crowUI").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("CTUIclose"));
        crow.Reset();
        Assert.Equal(new[] { false, true }, new[] { "t1", "t2" }.Select(t => misc.Find("crowUI/panel/" + t).GetComponent<Toggle>().isOn));
        Assert.Equal(Vector3.one, misc.Find("crow").localScale);
        Assert.Equal(Quaternion.identity, misc.Find("crow").localRotation);
        Assert.False(at("crow/part1").activeSelf);
        Assert.True(at("all/c2/c20").activeSelf && at("all/c3").activeSelf);

        Engine.RunSeconds(0.3f);
        // A value of 0.3 turns on bodies 0 to 2 (0, 0.125 and 0.25 are below it) and leaves 3 to 8
        // off; ResetAll turns on every body, including b8 and b9.
        misc.Find("slider/ui/panel/slider").GetComponent<Slider>().value = 0.3f;
        Assert.Equal(new[] { true, true, true, false, false, false, false, false }, Enumerable.Range(0, 8).Select(i => at("bodies/b" + i).activeSelf));
        Assert.False(at("bodies/b8").activeSelf);
        var control = misc.GetComponentInChildren<SliderControl>();
        control.ResetAll();
        Assert.True(at("bodies/b8").activeSelf && at("bodies/b9").activeSelf);
        // UIanimation hides the menu and plays newCTUIclose.
        control.UIanimation();
        Assert.False(at("slider/ui/panel/menu").activeSelf);
        Assert.True(misc.Find("slider/ui").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("newCTUIclose"));

        misc.GetComponentInChildren<FairyDestory>().DestoryMask();
        Assert.False(at("fairy/fx").activeSelf || at("fairy/mask").activeSelf);
        Assert.False(misc.Find("light").GetComponent<Light>().enabled);
        // TurnOnLight is static and enables the light, which starts off.
        LightController.TurnOnLight();
        Assert.True(misc.Find("light").GetComponent<Light>().enabled);
        var timer = misc.GetComponentInChildren<CalculateTimer>();
        // After 2.05 seconds the timer text reads 00.03, and stopping resets it to 00.00.
        timer.StartRecording();
        Engine.RunSeconds(2.05f);
        Assert.Equal("00.03", misc.Find("timer/Text").GetComponent<Text>().text);
        timer.StopRecording();
        Assert.Equal("00.00", misc.Find("timer/Text").GetComponent<Text>().text);
        // The battery setting of 0.5 from App.Fresh shows as 50%, with the wifi image active.
        misc.GetComponentInChildren<DeviceInfor>().StartMonitorDev();
        Engine.Frame();
        Assert.Equal("50%", misc.Find("device/Electric_Img/ElectricText").GetComponent<Text>().text);
        Assert.True(at("device/SigWifi_Img").activeSelf);
        // The fx object, with its one-second duration, has destroyed itself by now.
        Assert.Null(misc.Find("fx"));

        // changeLevel loads the scene with build index 1.
        misc.GetComponentInChildren<text>().changeLevel();
        Engine.Frame();
        Assert.Equal(1, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.Empty(App.Errors);
    }
}
