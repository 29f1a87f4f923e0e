/*
 * Builds in code the game's scene: a camera rig, the managers in a fixed order, the player with
 * market characters, the ball pools, the glass and exploder objects, and a block controller prefab
 * of rings. ScriptableObject data comes from JSON files in the data folder. Once the explicit
 * wiring is done, Placeholders.Fill gives each remaining empty field of the listed components a
 * blank object. Some of those objects are then reparented or hidden to match the scene's
 * hierarchy. Prefabs are passed through Engine.MakeAsset, and the returned Scene keeps only the
 * DragToStart that Host.Press uses.
 */
using System.Collections.Generic;
using System.IO;
using Exploder;
using Exploder.Utils;
using MoreMountains.NiceVibrations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part of the game's scene: creates in code the objects, components, prefabs and
/// wiring that Unity would load from the scene and its assets, loads the ScriptableObject data
/// from src/Data, and starts the scene. Art is a blank placeholder.
/// </summary>
public class Scene
{
    /// <summary>
    /// Each ring has 36 parts turned in 10° steps, so together they cover the full 360°.
    /// </summary>
    const int PartCount = 36;
    public DragToStart dragToStart;

    /// <summary>
    /// The parent is set with worldPositionStays false, so the new object keeps a zero local
    /// position under its parent.
    /// </summary>
    static T Add<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Creates an empty child object and sets whether it starts active.
    /// </summary>
    static GameObject Child(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// The same two colours are set under both property-name pairs, and the fill amount starts at
    /// 0.
    /// </summary>
    static Material Paint(string name, Color fill, Color rim)
    {
        var m = new Material(Shader.Find(name));
        m.SetColor("_FillColor", fill);
        m.SetColor("_FillRimColor", rim);
        m.SetColor("_Color", fill);
        m.SetColor("_RimColor", rim);
        m.SetFloat("_FillAmount", 0f);
        return m;
    }

    static T Load<T>(string dataFolder, string file)
    {
        // StringEnumConverter lets enum values in the JSON be written as names; a missing file
        // makes File.ReadAllText throw.
        var settings = new JsonSerializerSettings { Converters = { new StringEnumConverter() } };
        return JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(dataFolder, file)), settings);
    }

    public static Scene Build(string dataFolder = null)
    {
        // By default the data is read from a Data folder beside the application's base directory.
        dataFolder = dataFolder ?? Path.Combine(System.AppContext.BaseDirectory, "Data");
        var scene = new Scene();

        // Camera rig: the container the player moves and shakes, with the main camera in it.
        Transform cameraContainer = new GameObject("CameraContainer").transform;
        cameraContainer.position = new Vector3(0, 1.6f, -1.2f);
        // The container sits at (0, 1.6, -1.2), turned 270° about the x axis; the camera under it
        // inherits that pose.
        cameraContainer.localEulerAngles = new Vector3(270, 0, 0);
        Camera camera = Add<Camera>("Main Camera", cameraContainer);
        // The MainCamera tag lets Camera.main find this camera.
        camera.gameObject.tag = "MainCamera";

        // Managers, in an order under which each Awake finds what it reads.
        GameManager gm = Add<GameManager>("GameManager");
        // bonusMultiplier is set by hand here; Placeholders only fills object fields that are
        // still empty.
        gm.bonusMultiplier = 10;
        var levelManager = Add<LevelManager>("LevelManager");
        levelManager.customWholeLevelList = Load<List<CustomLevelSystem>>(dataFolder, "CustomWholeLevelList.json");
        // The level bonus data is loaded right after LevelManager is created and before
        // ColorManager exists.
        gm.levelBonusMode = Load<LevelBonusMode>(dataFolder, "LevelBonusMode.json");

        var colorManager = Add<ColorManager>("ColorManager");
        BuildThemes(colorManager);
        var ui = Add<UiManager>("UiManager");
        var sound = Add<SoundManager>("SoundManager");
        sound.soundClipList = new List<AudioClip>();
        // Five placeholder clips, named hit0 to hit4.
        for (int i = 0; i < 5; i++) sound.soundClipList.Add(new AudioClip { name = "hit" + i });
        var vibration = Add<VibrationManager>("VibrationManager");
        vibration.niceVibrationsDemoManager = vibration.gameObject.AddComponent<NiceVibrationsDemoManager>();
        var settingsPanel = Add<SettingsPanel>("SettingsPanel");
        // The Image component added to each Button's object is what gets stored in the settings
        // field.
        settingsPanel.vibrationButton = Add<Button>("vibrationButton").gameObject.AddComponent<Image>();
        settingsPanel.soundButton = Add<Button>("soundButton").gameObject.AddComponent<Image>();

        var perfect = Add<PerfectManager>("PerfectManager");
        perfect.nearMissTextImageList = new List<Image>();
        for (int i = 0; i < 3; i++) perfect.nearMissTextImageList.Add(Add<Image>("nearMissText" + i));
        // All three near-miss images start hidden.
        foreach (var image in perfect.nearMissTextImageList) image.gameObject.SetActive(false);
        var dropper = Add<PerfectModeGravityDropper>("PerfectModeGravityDropper");
        dropper.gameObject.AddComponent<Rigidbody>().useGravity = false;
        // The prefab reference is the component on the object that MakeAsset returns, not the
        // dropper built just above.
        perfect.perfectModeGravityDropperPrefab = (PerfectModeGravityDropper)Engine.MakeAsset(dropper.gameObject).GetComponent<PerfectModeGravityDropper>();

        var special = Add<SpecialModeManager>("SpecialModeManager");
        special.specialModeLevelSystem = Load<SpecialModeLevelSystem>(dataFolder, "SpecialModeLevelSystem.json");
        special.specialImageSpriteList = new List<Sprite>();
        // Five placeholder sprites, named missionCharacter0 to missionCharacter4.
        for (int i = 0; i < 5; i++) special.specialImageSpriteList.Add(new Sprite { name = "missionCharacter" + i });

        var settings = Add<SettingsManager>("SettingsManager");
        BuildSettingsCanvas(settings);

        Add<AdManager>("AdManager");
        Add<AnalyticsManager>("AnalyticsManager");
        Add<Purchaser>("Purchaser");
        var rateUs = Add<RateUsManager>("RateUsManager");

        // The player, with one model a market character, in id order.
        Player player = Add<Player>("Player");
        player.transform.position = new Vector3(0, 1f, 0);
        // The player gets the camera rig built at the start.
        player.cameraContainer = cameraContainer;
        var market = Add<MarketManager>("MarketManager");
        BuildMarket(market, player);

        var splash = Add<SplashParticleManager>("SplashParticleManager");
        splash.splashParticles = new List<ParticleSystem>();
        for (int i = 0; i < 4; i++)
        {
            ParticleSystem ps = Add<ParticleSystem>("splash" + i, splash.transform);
            // Each splash system carries one child system named splashInner.
            Add<ParticleSystem>("splashInner", ps.transform);
            splash.splashParticles.Add(ps);
        }
        var coins = Add<CoinCollectAnimationController>("CoinCollectAnimationController");
        coins.coins = new List<Transform>();
        for (int i = 0; i < 5; i++)
        {
            var coin = new GameObject("coin" + i);
            coin.AddComponent<RectTransform>();
            // Coin objects have a RectTransform, no parent and start inactive.
            coin.SetActive(false);
            coins.coins.Add(coin.transform);
        }
        var bonusParticles = Add<BonusParticleAnimator>("BonusParticleAnimator");

        var ballPool = Add<BallPool>("BallPool");
        // Ball and PBall pools take a one-prefab list; the paint pool takes one prefab that
        // carries the Ball component.
        ballPool.ballPrefabs = new List<GameObject> { BallPrefab<Ball>("Ball") };
        var pBallPool = Add<PBallPool>("PBallPool");
        pBallPool.ballPrefabs = new List<GameObject> { BallPrefab<PBall>("PBall") };
        var paintBallPool = Add<PaintBallPool>("PaintBallPool");
        paintBallPool.ballPrefab = BallPrefab<Ball>("PaintBall");
        // The pools start with empty active and inactive lists.
        ballPool.inactiveBallList = new List<Ball>(); ballPool.activeBallList = new List<Ball>();
        pBallPool.inactiveBallList = new List<PBall>(); pBallPool.activeBallList = new List<PBall>();
        paintBallPool.inactiveBallList = new List<Ball>(); paintBallPool.activeBallList = new List<Ball>();

        var glass = Add<GlassBreaker>("GlassBreaker");
        foreach (string part in new[] { "part1", "part2" })
        {
            GameObject p = Child(part, glass.transform, false);
            for (int i = 0; i < 3; i++) Child("shard" + i, p.transform).AddComponent<MeshRenderer>();
            // Two inactive parts with three shard renderers each, stored in part1 and part2 by
            // name.
            if (part == "part1") glass.part1 = p; else glass.part2 = p;
        }
        gm.gb = glass;
        var exploder = Add<ExploderObject>("Exploder");
        exploder.gameObject.AddComponent<ExploderSingleton>();

        // The game manager's block controller prefab is built before the player is wired and
        // before ObjectScaler uses it.
        gm.blockControllPrefab_WithObstacles = BuildBlockControllerPrefab();
        gm.player = player;
        var scaler = Add<ObjectScaler>("ObjectScaler");
        // ObjectScaler's cyclinder is the transform of that block controller prefab.
        scaler.cyclinder = gm.blockControllPrefab_WithObstacles.transform;
        var roads = Add<RoadControlForControl>("RoadControlForControl");
        // Kept on the Scene, so the host can send presses to it.
        scene.dragToStart = Add<DragToStart>("DragToStart");
        var nearMiss = Add<NearMissController>("NearMissController");
        var loading = Add<LoadingPanel>("LoadingPanel");
        loading.circleList = CircleList();

        foreach (var component in new Component[] { gm, levelManager, colorManager, ui, sound, settingsPanel, perfect, special, settings, player, market, splash, coins,
            bonusParticles, scaler, roads, nearMiss, loading, rateUs })
        {
            // This runs after every explicit assignment because Placeholders skips fields that
            // already hold a live object; so values set above are kept, and only the gaps get
            // blanks.
            Placeholders.Fill(component);
        }
        // Market items are not in the list above, so their empty fields are filled here.
        foreach (var item in market.marketItemsCharacters) Placeholders.Fill(item);
        foreach (var item in market.marketItemsRoads) Placeholders.Fill(item);
        // These panels exist only because Fill made them, so this reparenting has to come after
        // Fill; it rebuilds the nesting of the market, mission and failure panels.
        ui.charGridPanel.transform.SetParent(ui.marketPanelInner);
        ui.roadGridPanel.transform.SetParent(ui.marketPanelInner);
        special.specialModeWithSecondChancePanel.transform.SetParent(special.specialModeFailedPanel.transform);
        special.specialModeWithoutSecondChancePanel.transform.SetParent(special.specialModeFailedPanel.transform);
        special.specialModeUpperPanel.transform.SetParent(special.specialModeContainerPanel.transform);
        // Each near-miss text object gets a TextMeshProUGUI component.
        foreach (var text in nearMiss.nearTexts) text.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
        // These placeholder objects start hidden.
        perfect.perfectRoad.SetActive(false);
        perfect.v3GameObject.SetActive(false);
        perfect.magicChargeBlueGo.SetActive(false);
        gm.wrongShootParticleSystem.gameObject.SetActive(false);
        market.marketButtonMarker.SetActive(false);
        return scene;
    }

    static List<Image> CircleList()
    {
        var list = new List<Image>();
        // Six images named loadingCircle0 to loadingCircle5.
        for (int i = 0; i < 6; i++) list.Add(Add<Image>("loadingCircle" + i));
        return list;
    }

    static GameObject BallPrefab<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        // The material's shader is looked up by the prefab's name.
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find(name));
        // Gravity is on only for the PBall prefab.
        go.AddComponent<Rigidbody>().useGravity = typeof(T) == typeof(PBall);
        go.AddComponent<T>();
        return Engine.MakeAsset(go);
    }

    /// <summary>The block controller prefab: inner rings (normal and map slice meshes), outer rings
    /// (old, new and the second ring) and the bonus ring, 36 parts each at 10° steps.</summary>
    static GameObject BuildBlockControllerPrefab()
    {
        var root = new GameObject("BlockController");
        var bc = root.AddComponent<BlockController>();
        bc.halka = Child("halka", root.transform);
        // The plain ring object starts active; the two newer ring objects start inactive.
        bc.halkaNewOn = Child("halkaNewOn", root.transform, false);
        bc.halkaNewArka = Child("halkaNewArka", root.transform, false);
        bc.blockSkinsPrefabs = new List<GameObject>();
        bc.bossMaterial = new Material(Shader.Find("boss"));
        bc.mapLevelMaterial = Paint("mapLevel", Color.white, Color.white);
        bc.mapLevelImitatorMaterial = new Material(Shader.Find("mapLevelImitator"));
        bc.p1 = Child("p1", root.transform).AddComponent<MeshRenderer>();
        bc.explosionPosition = Child("explosionPosition", root.transform).transform;
        bc.innerCircle_slice_mesh_normal = Ring("innerCircle_slice_mesh_normal", root.transform, bc, true, false, false);
        bc.innerCircle_slice_mesh_map = Ring("innerCircle_slice_mesh_map", root.transform, bc, true, false, false);
        // The game reads innerCircle, which starts as the normal slice-mesh ring; the map ring is
        // a separate object.
        bc.innerCircle = bc.innerCircle_slice_mesh_normal;
        bc.outerCircleOld = Ring("outerCircleOld", root.transform, bc, false, true, false);
        bc.outerCircleNew = Ring("outerCircleNew", root.transform, bc, false, true, false);
        bc.outerCircleType1 = Ring("outerCircleType1", root.transform, bc, false, true, false);
        // The old outer ring starts as the active outerCircle.
        bc.outerCircle = bc.outerCircleOld;
        // The bonus ring is paintable and has a diamond under each part, but no obstacles.
        bc.bonusCircle = Ring("bonusCircle", root.transform, bc, true, false, true);
        return Engine.MakeAsset(root);
    }

    /// <summary>
    /// paintable adds a TimeFillTrigger to each part, obstacle adds the two obstacle components and
    /// starts parts inactive, and diamonds adds a diamond child to each part.
    /// </summary>
    static Blocks Ring(string name, Transform parent, BlockController bc, bool paintable, bool obstacle, bool diamonds)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        // Each ring is turned -90° about z before its parts are laid out.
        go.transform.localEulerAngles = new Vector3(0, 0, -90);
        var blocks = go.AddComponent<Blocks>();
        blocks.blockController = bc;
        blocks.fillAnimationTextureGrayScale = new Texture2D(1, 1) { name = "fillMap" };
        var info = new BlockStartTransformInfo { startLocalPos = Vector3.zero, startLocalScale = Vector3.one };
        typeof(Blocks).GetField("startTransformInfoForNormalLevel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(blocks, info);
        // Both private start-transform fields get the same info object: zero position and unit
        // scale.
        typeof(Blocks).GetField("startTransformInfoForMapLevel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(blocks, info);
        for (int i = 0; i < PartCount; i++)
        {
            // Parts of obstacle rings start inactive; the other rings' parts start active.
            GameObject part = Child(name + "_part" + i, go.transform, !obstacle);
            // Part i sits at i × 10°, so part 9 is at 90° and part 35 at 350°.
            part.transform.localEulerAngles = new Vector3(0, 0, i * 10);
            part.transform.localScale = new Vector3(2.54f, 2.54f, 1f);
            // Each part gets its own material, so fill values can differ between parts.
            part.AddComponent<MeshRenderer>().sharedMaterial = Paint("part", Color.white, Color.white);
            if (paintable) part.AddComponent<TimeFillTrigger>();
            if (obstacle)
            {
                part.AddComponent<TimeFillForOuterObstacles>();
                part.AddComponent<DroppingObstacleSlice>();
            }
            if (diamonds) Child("diamond", part.transform).AddComponent<MeshRenderer>();
        }
        return blocks;
    }

    static void BuildThemes(ColorManager cm)
    {
        cm.normalLevelThemeMetaList = new List<NormalLevelThemeMeta>();
        Color[] fills = { new Color(0.95f, 0.3f, 0.3f), new Color(0.3f, 0.6f, 0.95f), new Color(0.3f, 0.85f, 0.4f), new Color(0.95f, 0.8f, 0.2f) };
        // Two normal themes: theme i takes fills[2i] and fills[2i+1] for its two ring materials,
        // so theme 0 uses colours 0 and 1, and theme 1 uses colours 2 and 3.
        for (int i = 0; i < 2; i++)
        {
            cm.normalLevelThemeMetaList.Add(new NormalLevelThemeMeta
            {
                ic1Material = Paint("ic1_" + i, fills[2 * i], Color.white),
                ic2Material = Paint("ic2_" + i, fills[2 * i + 1], Color.white),
                paintIc1Material = Paint("paintIc1_" + i, fills[2 * i], Color.white),
                paintIc2Material = Paint("paintIc2_" + i, fills[2 * i + 1], Color.white),
                backgroundMeta = new BackgroundMeta(),
                paintBackgroundMeta = new BackgroundMeta(),
                ballColorList = new List<Color>(fills),
            });
        }
        // A single map theme and a single bonus theme, both with all four ball colours.
        cm.mapLevelThemeMetaList = new List<MapLevelThemeMeta> { new MapLevelThemeMeta { ballColorList = new List<Color>(fills), backgroundMeta = new BackgroundMeta(),
            levelTexture = new Texture2D(1, 1) { name = "mapLevelTexture" }, roadMaterial = new Material(Shader.Find("mapRoad")) } };
        cm.bonusLevelThemeMetaList = new List<BonusLevelThemeMeta> { new BonusLevelThemeMeta { ballColorList = new List<Color>(fills), backgroundMeta = new BackgroundMeta(),
            bonusLevelTexture = new Texture2D(1, 1) { name = "bonusLevelTexture" }, grayScaleTexture = new Texture2D(1, 1) { name = "bonusGrayScaleTexture" },
            roadMaterial = new Material(Shader.Find("bonusRoad")) } };
        cm.normalLevelRainbow = Paint("normalLevelRainbow", Color.white, Color.white);
        cm.mapliLevelRainbow = Paint("mapliLevelRainbow", Color.white, Color.white);
        cm.worldThemeList = new List<WorldTheme>();
        cm.worldParentObjects = new List<GameObject>();
        for (int i = 0; i < 3; i++)
        {
            WorldTheme theme = ScriptableObject.CreateInstance<WorldTheme>();
            theme.name = "WorldTheme" + i;
            theme.worldParentIndex = i;
            theme.propMaterials = new List<Material> { new Material(Shader.Find("prop")) };
            theme.worldLevelThemeList = new List<WorldLevelTheme> { World(), World() };
            theme.worldLevelThemeListForGradient = new List<WorldLevelTheme> { World() };
            theme.worldLevelThemeListForBonus = new List<WorldLevelTheme> { World() };
            // Three world themes are made: the first two go in the list and the third becomes the
            // special theme, while each of the three gets a parent object World0 to World2.
            if (i < 2) cm.worldThemeList.Add(theme); else cm.specialWorldTheme = theme;
            cm.worldParentObjects.Add(new GameObject("World" + i));
        }
        cm.specialWorldGo = new GameObject("SpecialWorld");
        cm.midCyclinder = Add<MeshRenderer>("midCyclinder").transform;
        cm.paintMaterialsForGrayScaleTests = new List<Material> { new Material(Shader.Find("grayA")), new Material(Shader.Find("grayB")) };
    }

    static WorldLevelTheme World()
    {
        // Each world level theme has one prop theme and a background.
        return new WorldLevelTheme { propThemeList = new List<PropTheme> { new PropTheme() }, backgroundMeta = new BackgroundMeta() };
    }

    static void BuildMarket(MarketManager market, Player player)
    {
        market.marketItemsCharacters = new List<MarketItem>();
        market.marketItemsRoads = new List<MarketItem>();
        // Characters: two bought with coins, one unlocked by mission 3.
        int[] costs = { 0, 500, 3 };
        for (int i = 0; i < costs.Length; i++)
        {
            var model = new GameObject("Character" + i);
            // Character models hang under the player and start inactive.
            model.transform.SetParent(player.transform, false);
            var option = model.AddComponent<CharacterOption>();
            option.animator = model.AddComponent<Animator>();
            option.usingIdleAnim = option.usingFireAnim = option.usingFlyAnim = true;
            model.SetActive(false);
            var item = Add<MarketItem>("CharacterItem" + i, market.transform);
            item.id = i;
            item.cost = costs[i];
            // Only the third character, at index 2, unlocks by mission; its cost value is 3.
            item.unlockType = i == 2 ? UnlockType.withMission : UnlockType.withCoin;
            item.charModel = model;
            market.marketItemsCharacters.Add(item);
        }
        for (int i = 0; i < 2; i++)
        {
            var item = Add<MarketItem>("RoadItem" + i, market.transform);
            item.id = i;
            // Road items cost 0 and 300.
            item.cost = 300 * i;
            item.roadMaterial = new Material(Shader.Find("road" + i));
            market.marketItemsRoads.Add(item);
        }
    }

    static void BuildSettingsCanvas(SettingsManager settings)
    {
        // The settings canvas starts inactive.
        settings.settingsCanvas = Child("settingsCanvas", settings.transform, false);
        Transform canvas = settings.settingsCanvas.transform;
        foreach (var field in typeof(SettingsManager).GetFields())
        {
            if (field.FieldType == typeof(Toggle))
            {
                // Every public Toggle field of SettingsManager gets its own new Toggle under the
                // canvas.
                Toggle toggle = Add<Toggle>(field.Name, canvas);
                // Toggles start on only for names beginning with toggleForDisplay and for the two
                // named toggles.
                toggle.isOn = field.Name.StartsWith("toggleForDisplay") || field.Name == "toggleVibrateOnFeverNearMiss" || field.Name == "toggleShootWithCurve";
                field.SetValue(settings, toggle);
            }
        }
        // The paint mode toggle is turned on after the loop, whatever the name rule gave it.
        settings.toggleForPaintMode.isOn = true;
        foreach (var field in typeof(SettingsManager).GetFields())
            if (field.FieldType == typeof(GameObject) && field.Name.EndsWith("Panel")) field.SetValue(settings, Child(field.Name, canvas, false));
        // This relies on cameraPanel and cameraInnerPanel having been made by the loop above.
        settings.cameraInnerPanel.transform.SetParent(settings.cameraPanel.transform);
        settings.colorPicker = Add<ColorPicker>("colorPicker", canvas);
        foreach (string name in new[] { "customIcMaterial", "customIc2Material", "customIcMaterialForPaintMode", "customIc2MaterialForPaintMode", "customOrtaMaterial", "customOrtaMaterialForPaintMode" })
            typeof(SettingsManager).GetField(name).SetValue(settings, Paint(name, Color.white, Color.white));
        settings.customDisMaterial = Paint("customDisMaterial", Color.black, Color.black);
        // The two material fields whose names contain "Dis" are black rather than white.
        settings.customDisMaterialForPaintMode = Paint("customDisMaterialForPaintMode", Color.black, Color.black);
    }
}
