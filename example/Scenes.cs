// The scenes that Unity would load, built in code as the editor's scene files would hold them: the
// garage ("menu", build index 0) and a level scene for each stage ("level1-1" to "level4-3",
// build indices 1 to 12). Art is a blank placeholder. Program and the tests build them through here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds every scene's objects in code and holds the table that Commands.Execute checks before a
/// tap. Register hands the host one builder per scene name. Each builder makes objects with Make,
/// Panel and Many, sets some fields by hand, and lets Fill create whatever public reference fields
/// are still unset. The order of these steps matters: some values are read right after the Fill
/// call that creates them.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// One count per upgrade index 0 to 7, used by Upgrade as the number of bar images for that
    /// upgrade. For example, upgrade 3 gets 10 bars. It must have at least eight entries, since
    /// BuildMenu builds eight upgrades.
    /// </summary>
    static readonly int[] topLevels = { 8, 3, 3, 10, 8, 3, 6, 6 };

    /// <summary>The button whose tap runs each handler that the game greys out or hides, as the
    /// scene's onClick entries join them: "Component.Method" to the component's field.</summary>
    public static readonly Dictionary<string, string> buttons = new Dictionary<string, string>
    {
        ["MenuController.BuyUpgrade"] = "upgradeWindowBuyButton",
        ["MenuController.OnAdButtonClick"] = "adButton",
        ["MenuController.MapOut"] = "mapGarageBtn",
        ["ShopController.ClaimBonus"] = "claimButton",
        ["ShopController.BuyCashDoubler"] = "cashDoublerButton",
        ["TypeWriterEffect.SkipWriting"] = "skipButton",
        ["LevelUIController.OnAdsButtonClick"] = "resScrn_adButton",
        ["LevelUIController.BackToGarageFromResultScreen"] = "resScrn_garageButton",
    };

    /// <summary>
    /// Execute looks up "Type.Method" in buttons and reads that public field from the target. It
    /// refuses the tap only when the field holds a Button that is not interactable or not active in
    /// the hierarchy. A handler without an entry is always invoked.
    /// </summary>
    public static void Register()
    {
        // The menu takes build index 0, so the level scenes can take 1 to 12.
        Host.RegisterScene("menu", 0, BuildMenu);
        for (int level = 1; level <= 4; level++)
        {
            for (int section = 1; section <= 3; section++)
            {
                // Copies are needed because a for loop has one variable for all its passes.
                // Without them, every builder would see level 5 and section 4 after the loops end.
                // Build index (l - 1) * 3 + s gives level 2 section 3 the index 6, and level 4
                // section 3 the index 12.
                int l = level, s = section;
                Host.RegisterScene("level" + l + "-" + s, (l - 1) * 3 + s, () => BuildLevel(l, s));
            }
        }
    }

    /// <summary>A UI object under parent at (x, y).</summary>
    static GameObject Make(string name, Transform parent, bool active = true, float x = 0, float y = 0)
    {
        // The RectTransform component makes go.transform a RectTransform, which the cast on the
        // next line relies on.
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent);
        ((RectTransform)go.transform).anchoredPosition = new Vector2(x, y);
        // SetActive is applied after parenting. An object made with active false stays hidden, and
        // so do its children, until something activates it.
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Adds T to the new object and returns that component, not the object.
    /// </summary>
    static T Make<T>(string name, Transform parent, bool active = true, float x = 0, float y = 0) where T : Component =>
        Make(name, parent, active, x, y).AddComponent<T>();

    /// <summary>A panel with an Image, as windows and faders are.</summary>
    static RectTransform Panel(string name, Transform parent, bool active, float y, float alpha = 1f)
    {
        // The colour is black with the given alpha. The faders pass alpha 0 so they start
        // transparent; every other panel is opaque.
        Image image = Make<Image>(name, parent, active, 0, y);
        image.color = new Color(0, 0, 0, alpha);
        return image.rectTransform;
    }

    static TextMeshProUGUI Text(string name, Transform parent) => Make<TextMeshProUGUI>(name, parent);

    /// <summary>
    /// Calls make with 0 to count - 1, so numbered names such as "bar0" start at 0.
    /// </summary>
    static T[] Many<T>(int count, Func<int, T> make) => Enumerable.Range(0, count).Select(make).ToArray();

    static Sprite[] Sprites(string name, int count) => Many(count, i => new Sprite(name + i));

    /// <summary>Fills the component's unset public fields of object types with new objects, under
    /// the parent that parentOf names for each field (the component's own object by default).</summary>
    static T Fill<T>(T component, Func<string, Transform> parentOf = null) where T : Component
    {
        // Only public instance fields are filled. Private or static fields stay as the component
        // leaves them.
        foreach (FieldInfo f in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Fields already set are skipped, so assignments made before Fill win. Value-type
            // fields are never null here, so Fill never touches them.
            if (!(f.GetValue(component) is null))
                continue;
            // With no parentOf, or when it returns null for a field, the new object goes under the
            // component's own object.
            Transform parent = parentOf?.Invoke(f.Name) ?? component.transform;
            Type t = f.FieldType;
            // The RectTransform and Transform cases must come before the general Component case.
            // Both are components the new object already has, so adding them again is avoided. A
            // RectTransform field gets an Image so that it is a visible UI element. Arrays,
            // strings and other types fall through to null and stay unset.
            object value = t == typeof(GameObject) ? Make(f.Name, parent)
                : t == typeof(RectTransform) ? Make<Image>(f.Name, parent).rectTransform
                : t == typeof(Transform) ? Make(f.Name, parent).transform
                : typeof(Component).IsAssignableFrom(t) ? Make(f.Name, parent).AddComponent(t)
                : t == typeof(Sprite) ? new Sprite(f.Name)
                : t == typeof(AnimationCurve) ? new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0))
                : (object)null;
            // A null result means the type is not handled, and the field keeps its null.
            if (value != null)
                f.SetValue(component, value);
        }
        return component;
    }

    /// <summary>
    /// The menu scene: the kept-across-scenes controllers, the canvas with its windows, and the
    /// menu, shop and text controllers wired to one another.
    /// </summary>
    static void BuildMenu()
    {
        // Made as root objects, since DontDestroyOnLoad in their Awake applies to root objects.
        new GameObject("GameController").AddComponent<GameController>();
        // Four car prefabs, indexed by car id 0 to 3.
        new GameObject("CarLoader").AddComponent<CarLoader>().cars = Many(4, Car);

        Transform canvas = Make("Canvas", null).transform;
        MenuMusicController music = Fill(new GameObject("MusicController").AddComponent<MenuMusicController>());
        music.gameObject.tag = "MusicController";
        var menu = Make<MenuController>("MenuController", canvas);
        menu.gameObject.tag = "MenuController";
        var shop = Make<ShopController>("ShopController", canvas);
        shop.gameObject.tag = "ShopController";
        var texts = Make<MenuTextController>("MenuTextController", canvas);

        menu.playButton = Panel("playButton", canvas, true, 117);
        menu.mapButton = Panel("mapButton", canvas, true, 117);
        menu.upgradeInfoWindow = Panel("upgradeInfoWindow", canvas, false, 900);
        menu.settingsWindow = Panel("settingsWindow", canvas, false, 900);
        menu.quitWindow = Panel("quitWindow", canvas, false, 900);
        menu.rateUsWindow = Panel("rateUsWindow", canvas, false, 950);
        menu.gameFinishedWindow = Panel("gameFinishedWindow", canvas, false, 0);
        menu.shopWindow = Panel("shopWindow", canvas, false, 1350);
        menu.windowFader = Panel("windowFader", canvas, false, 0, 0);
        menu.menuFader = Panel("menuFader", canvas, false, 0, 0);
        menu.inverseMask = Panel("inverseMask", canvas, false, 0);
        menu.map = Make("map", canvas, false);
        // mapElements has no parent and starts inactive, so everything Fill routes under it stays
        // hidden until it is activated.
        menu.mapElements = Make("mapElements", null, false);
        menu.intro = Make("intro", canvas, false);
        menu.outro = Make("outro", canvas, false);
        // adButtonGO is set here, so the Fill below skips it but still parents fields named
        // "adButton…" under it.
        menu.adButtonGO = Make("adButton", Make("adPanel", canvas).transform);
        Transform shopButton = Make("shopButton", canvas).transform;

        menu.menuTextController = texts;
        menu.shopController = shop;
        menu.musicController = music;
        menu.unityAds = Make<UnityAds>("UnityAds", canvas);
        menu.unityAds.inMenu = true;
        menu.musicSoundBgSprites = Sprites("musicSoundBg", 2);
        menu.languageSprites = Sprites("language", 6);
        menu.upgradePriceColors = new[] { Color.white, new Color(1, 1, 1, 0.5f) };
        menu.buttonAnimCoinPositions = Many(4, i => Make<Image>("coinPosition" + i, menu.shopWindow, true, 0, 300 - 200 * i).rectTransform);
        // The coin is made a prefab so that copies can be spawned for the coin animation.
        menu.coinForAnimationGO = Make<Image>("coin", null).gameObject;
        Host.MakePrefab(menu.coinForAnimationGO);
        menu.upgradeUIObjects = Many(8, i => Upgrade(i, menu, canvas));
        menu.carUIObjects = Many(4, i => CarUI(i, false, canvas));
        menu.mapCarUIObjects = Many(4, i => CarUI(i, true, menu.map.transform));
        // One checkpoint per level scene, 12 in all, matching Register's numbering.
        menu.checkpointUIObjects = Many(12, i => Checkpoint(i, menu.mapElements.transform));
        menu.finishX = Make("finishX", menu.mapElements.transform, true, 7, 1);
        menu.animatedRoadLR = Make<LineRenderer>("animatedRoad", menu.mapElements.transform, false);
        menu.animatedRoadLR.material.mainTextureScale = new Vector2(4, 1);
        menu.mapActualPositionText = Make<TextMeshPro>("mapActualPositionText", menu.mapElements.transform);
        // The same text object is stored both in the text controller and in the intro writer.
        menu.typeWriterEffectIntro = TypeWriter(menu, menu.intro, texts.introText = Text("introText", menu.intro.transform));
        menu.typeWriterEffectOutro = TypeWriter(menu, menu.outro, texts.outroText = Text("outroText", menu.outro.transform));
        menu.upgradeTutorialArrowsParenth = Arrows("upgradeTutorialArrows", canvas);
        menu.buyButtonTutorialArrowsParenth = Arrows("buyButtonTutorialArrows", menu.upgradeInfoWindow);
        menu.playButtonTutorialArrowsParenth = Arrows("playButtonTutorialArrows", canvas);
        // Field names choose the parent. For example, "mapGarageBtn" starts with "map" and goes
        // under mapElements, so it is active in the hierarchy only while mapElements is.
        // "upgradeWindowBuyButton" goes under upgradeInfoWindow.
        Fill(menu, name =>
            name.StartsWith("upgradeWindow") ? menu.upgradeInfoWindow
            : name.StartsWith("map") || name == "actualCheckpointMarker" ? menu.mapElements.transform
            : name.StartsWith("adButton") || name == "adRewardText" ? menu.adButtonGO.transform
            : new[] { "musicBtnBg", "soundBtnBg", "musicDisGO", "soundDisGO", "gameNameText", "versionText", "languageImg" }.Contains(name) ? menu.settingsWindow
            : canvas);
        // Has to follow Fill, which creates topFader.
        menu.topFader.GetComponent<Image>().color = Color.black;

        shop.menuController = menu;
        shop.unityIAP = Make<UnityIAP>("UnityIAP", canvas);
        shop.dailyBonusCoins = 50;
        shop.smallPackCoins = 1500;
        shop.mediumPackCoins = 10000;
        shop.largePackCoins = 35000;
        shop.purchasedColor = Color.black;
        shop.buttonColor = Color.white;
        shop.menuNotificationIcon = Make("menuNotificationIcon", shopButton, false);
        shop.shopNotificationIcon = Make("shopNotificationIcon", menu.shopWindow, false);
        // Every shop field Fill makes goes under shopWindow, which starts inactive.
        Fill(shop, name => menu.shopWindow);

        texts.shopController = shop;
        // stageText and nextInText are read from objects that the Fill calls on menu and shop just
        // created. Moving these lines above those calls would copy nulls.
        texts.stageText = menu.stageText;
        texts.nextInText = shop.nextInText;
        texts.playText = Text("playText", menu.playButton);
        texts.mapText = Text("mapText", menu.mapButton);
        texts.shopButtonText = Text("shopButtonText", shopButton);
        // mapGarageBtn exists only after Fill(menu).
        texts.mapGarageText = Text("mapGarageText", menu.mapGarageBtn.transform);
        texts.adText = Text("adText", menu.adButtonGO.transform);
        // Text fields are parented by prefix. A name matching no prefix lands in shopWindow.
        Fill(texts, name =>
            name.StartsWith("quit") ? menu.quitWindow
            : name.StartsWith("settings") ? menu.settingsWindow
            : name.StartsWith("rateUs") ? menu.rateUsWindow
            : name.StartsWith("intro") ? menu.intro.transform
            : name.StartsWith("outro") ? menu.outro.transform
            : name.StartsWith("endGame") ? menu.gameFinishedWindow
            : menu.shopWindow);
        // The writers are never passed to Fill, so their skip buttons are set here. These are the
        // fields named in buttons for SkipWriting.
        menu.typeWriterEffectIntro.skipButton = Make<Button>("introSkipButton", menu.intro.transform);
        menu.typeWriterEffectOutro.skipButton = Make<Button>("outroSkipButton", menu.outro.transform);
    }

    /// <summary>
    /// One upgrade row. Its index picks its bar count from topLevels, and Fill makes the rest under
    /// the row's own object.
    /// </summary>
    static UpgradeUIObject Upgrade(int index, MenuController menu, Transform canvas)
    {
        var upgrade = Make<UpgradeUIObject>("upgrade" + index, canvas);
        upgrade.upgradeIndex = index;
        upgrade.menuController = menu;
        upgrade.upgradeBarImgs = Many(topLevels[index], i => Make<Image>("bar" + i, upgrade.transform));
        upgrade.barSprites = Sprites("bar", 2);
        upgrade.backgroundSprites = Sprites("upgradeBackground", 2);
        return Fill(upgrade);
    }

    /// <summary>
    /// Builds both the garage copy ("car0") and the map copy ("mapCar0") of a car.
    /// </summary>
    static CarUIObject CarUI(int carId, bool onMap, Transform parent)
    {
        var car = Make<CarUIObject>((onMap ? "mapCar" : "car") + carId, parent);
        car.carId = carId;
        car.isOnMap = onMap;
        car.moveAnimationDistance = new Vector2(0, -20);
        car.armors = Many(3, i => Make<Image>("armor" + i, car.transform).rectTransform);
        car.wheelImgs = Many(2, i => Make<Image>("wheel" + i, car.transform));
        car.wheelForAnimImgs = Many(2, i => Make<Image>("wheelForAnim" + i, car.transform));
        car.wheelSprites = Sprites("wheel", 3);
        return Fill(car);
    }

    static CheckpointUIObject Checkpoint(int index, Transform parent)
    {
        // x runs from -5.5 to 5.5 and y alternates 0 and 1. For index 7: stage 3, section 2, at
        // (1.5, 1). That is the scene with build index 8 in Register.
        var checkpoint = Make<CheckpointUIObject>("checkpoint" + index, parent, true, index - 5.5f, index % 2);
        checkpoint.stageId = index / 3 + 1;
        checkpoint.sectionId = index % 3 + 1;
        checkpoint.checkpointImage = checkpoint.gameObject.AddComponent<SpriteRenderer>();
        checkpoint.checkpointImage.color = Color.white;
        checkpoint.checkpointColor = new Color(0.2f, 0.8f, 0.2f);
        return checkpoint;
    }

    static TypeWriterEffect TypeWriter(MenuController menu, GameObject parent, TextMeshProUGUI text)
    {
        // The writer is added to the intro or outro object itself, not to a child.
        var writer = parent.AddComponent<TypeWriterEffect>();
        writer.menuController = menu;
        writer.textMeshProText = text;
        return writer;
    }

    static GameObject Arrows(string name, Transform parent)
    {
        // Starts inactive and holds two arrow images that move by distance.
        var arrows = Make<TutorialArrowAnimation>(name, parent, false);
        arrows.distance = new Vector2(0, 20);
        arrows.arrows = Many(2, i => Make<Image>("arrow" + i, arrows.transform).rectTransform);
        return arrows.gameObject;
    }

    /// <summary>A car prefab: on layer 8, with its collider, rigidbody, turbo part and gun.</summary>
    static GameObject Car(int index)
    {
        // The collider, rigidbody and controller all sit on the car's own object.
        var car = new GameObject("car" + index) { layer = 8 };
        car.AddComponent<BoxCollider2D>().size = new Vector2(4, 2);
        var controller = car.AddComponent<CarController>();
        // Set before Fill, because Fill would otherwise make a separate child object with a second
        // Rigidbody2D for this field.
        controller._rigidbody2D = car.AddComponent<Rigidbody2D>();
        // Fill makes turbo, the Gun and the two AudioSources as children named after their fields.
        Fill(controller);
        // The gun's position is relative to the car, since Fill parented it under the car.
        controller.gun.transform.localPosition = new Vector3(1, 1, 0);
        Host.MakePrefab(car);
        return car;
    }

    static void BuildLevel(int level, int section)
    {
        // GameData takes 0-based indices, so level 1 section 1 asks for (0, 0).
        float length = GameData.GetSectionDistance(level - 1, section - 1);
        var levelController = new GameObject("LevelController").AddComponent<LevelController>();
        levelController.startPosition = new GameObject("Start").transform;
        var finish = new GameObject("Finish");
        finish.transform.position = new Vector3(length, 0, 0);
        var finishCollider = finish.AddComponent<BoxCollider2D>();
        // A 2 by 100 trigger at x = length, tall enough that the car crosses it at any height near
        // the road.
        finishCollider.isTrigger = true;
        finishCollider.size = new Vector2(2, 100);
        finish.AddComponent<Finish>();
        levelController.finishPosition = finish.transform;
        for (int i = 1; i <= 4; i++)
        {
            var zombie = new GameObject("zombie" + i);
            // The zombies stand at a fifth, two, three and four fifths of the section. For a
            // length of 500 they are at 100, 200, 300 and 400.
            zombie.transform.position = new Vector3(length * i / 5f, 0, 0);
            var zombieCollider = zombie.AddComponent<BoxCollider2D>();
            zombieCollider.isTrigger = true;
            zombieCollider.size = new Vector2(1, 2);
            zombie.AddComponent<Zombie>();
        }

        var camera = new GameObject("Camera").AddComponent<Camera>();
        // z = -10 keeps the camera in front of the objects at z = 0.
        camera.transform.position = new Vector3(0, 0, -10);
        levelController.camerafollow = new GameObject("CameraFollow").AddComponent<CameraFollow>();
        levelController.camerafollow.enabled = false;
        levelController.camerafollow.gameCamera = camera;
        levelController.camerafollow.smoothSpeed = 0.1f;
        levelController.camerafollow.cameraOffset = new Vector3(8, 2, -10);
        levelController.camerafollow.cameraZoomSpeed = 0.5f;
        levelController.camerafollow.leftWall = new GameObject("LeftWall");
        levelController.camerafollow.leftWallOffset = new Vector3(-18, 0, 10);
        levelController.parallax = new GameObject("Parallax").AddComponent<Parallax>();
        levelController.parallax.enabled = false;
        levelController.parallax.cameraTransform = camera.transform;
        // The two layers pair by index with the factors 0.8 and 0.5.
        levelController.parallax.layers = Many(2, i => new GameObject("background" + i).transform);
        levelController.parallax.factors = new[] { 0.8f, 0.5f };
        levelController.levelMusicController = Fill(new GameObject("LevelMusicController").AddComponent<LevelMusicController>());

        Transform hud = Make("HUD", null).transform;
        var ui = Make<LevelUIController>("LevelUIController", hud);
        ui.enabled = false;
        levelController.levelUIController = ui;
        ui.resultScreenWindow = Panel("resultScreenWindow", hud, false, -1550);
        ui.pauseWindow = Panel("pauseWindow", hud, false, -1550);
        ui.turboTutorialWindow = Panel("turboTutorialWindow", hud, false, -1550);
        // The fader starts active and opaque black, since alpha defaults to 1.
        ui.fader = Panel("fader", hud, true, 0);
        ui.resScrn_adGO = Make("resScrn_adGO", ui.resultScreenWindow);
        ui.distanceBar = Make<Image>("distanceBar", hud);
        ui.distanceBar.rectTransform.sizeDelta = new Vector2(600, 20);
        ui.distanceBarTents = Many(3, i => Make<Image>("tent" + i, ui.distanceBar.transform).rectTransform);
        ui.fuelHandLeftRightAngle = new[] { 120f, -120f };
        ui.speedHandLeftRightAngle = new[] { 120f, -120f };
        ui.turboHandLeftRightAngle = new[] { 90f, -90f };
        ui.btnBgs = Sprites("buttonBackground", 2);
        ui.warningTexts = Many(3, i => Make<TextMeshProUGUI>("warningText" + i, hud, false));
        ui.animationCoinGO = Make<Image>("coin", null, false).gameObject;
        Host.MakePrefab(ui.animationCoinGO);
        ui.unityAds = Make<UnityAds>("UnityAds", hud);
        ui.neutralColor = Color.white;
        ui.negativeColor = new Color(1, 0, 0);
        ui.positiveColor = new Color(0, 1, 0);
        // The CanvasGroup and the Button sit on the result screen's ad object itself, which lies
        // under the inactive resultScreenWindow.
        ui.resScrn_adButtonCG = ui.resScrn_adGO.AddComponent<CanvasGroup>();
        ui.resScrn_adButton = ui.resScrn_adGO.AddComponent<Button>();
        ui.resScrn_adRewardText = Text("resScrn_adRewardText", ui.resScrn_adGO.transform);
        ui.adButtonGlareRT = Make<Image>("adButtonGlare", ui.resScrn_adGO.transform, true, -100, 0).rectTransform;
        ui.resScrn_garageButton = Make<Button>("resScrn_garageButton", ui.resultScreenWindow);
        ui.resScrn_garageButtonText = Text("resScrn_garageButtonText", ui.resScrn_garageButton.transform);
        // Result-screen fields go under resultScreenWindow, pause icons and button backgrounds
        // under pauseWindow, and the rest under the HUD.
        Fill(ui, name =>
            name.StartsWith("resScrn_") || name == "resultScreenSkipGO" ? ui.resultScreenWindow
            : name.EndsWith("OffIcon") || name.EndsWith("ButtonBg") ? ui.pauseWindow
            : hud);
        // resScrn_distanceBar is created by the Fill above, so this must follow it.
        ui.resScrn_distanceBar.rectTransform.sizeDelta = new Vector2(400, 20);

        var texts = Make<LevelTextController>("LevelTextController", hud);
        levelController.levelTextController = texts;
        // Level texts go under the pause, turbo tutorial or result window by name. Anything
        // matching no name goes to the result window.
        Fill(texts, name =>
            name.StartsWith("pause") || name == "restartText" || name == "resumeText" ? ui.pauseWindow
            : name.StartsWith("turbo") ? ui.turboTutorialWindow
            : ui.resultScreenWindow);
    }
}
