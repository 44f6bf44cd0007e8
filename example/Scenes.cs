// What the editor's asset, prefab and scene files would hold, built in code: the assets once, under an
// inactive root kept across loads, and each scene when SceneManager has loaded its name.
using System;
using System.Collections.Generic;
using PixelPlay.OffScreenIndicator;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.VFX;

public static class Scenes
{
    /// <summary>
    /// Scene names used both for the build list and, in Build, to choose which contents to create.
    /// </summary>
    public const string k_MainMenu = "L_MainMenu";
    public const string k_Outpost = "L_Outpost";
    public const string k_Flagship = "L_Flagship";
    /// <summary>
    /// Layer index given to ship prefabs and to the asteroids.
    /// </summary>
    private const int k_DestructibleLayer = 6;

    /// <summary>
    /// Inactive root that parents every prefab, so the prefabs' components do not run while they
    /// sit here.
    /// </summary>
    private static Transform s_Assets;
    /// <summary>
    /// Prefabs by name. Prefab registers each one here, and a later prefab with the same name
    /// replaces the entry.
    /// </summary>
    private static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
    /// <summary>
    /// Clips by name, filled in BuildAssets and read when wiring prefabs, sessions, music and the
    /// menu.
    /// </summary>
    private static readonly Dictionary<string, AudioClip> s_Clips = new Dictionary<string, AudioClip>();
    /// <summary>
    /// Level and ship definitions handed to the main menu each time it is built, in array order.
    /// </summary>
    private static LevelDefinition[] s_Levels;
    private static ShipDefinition[] s_Ships;

    /// <summary>
    /// Colour set shared by the player's charge bars and by Program.ColorName, which maps colours
    /// back to these names.
    /// </summary>
    public static WeaponChargeConfiguration ChargeConfig { get; private set; }

    /// <summary> Puts the scenes on the build list, builds the assets and loads the main menu. </summary>
    public static void Start()
    {
        // The three scene names are registered before any LoadScene call.
        StandIn.AddBuildScene(k_MainMenu);
        StandIn.AddBuildScene(k_Outpost);
        StandIn.AddBuildScene(k_Flagship);
        // Assets are built before the sceneLoaded handler is added and before the first load,
        // since Build reads s_Prefabs, s_Clips, s_Levels and s_Ships.
        BuildAssets();
        // Every scene load, this first one included, calls Build with the loaded scene's name, so
        // each load creates that scene's objects anew.
        SceneManager.sceneLoaded += (scene, mode) => Build(scene.name);
        SceneManager.LoadScene(k_MainMenu);
        // One frame is run after requesting the menu, so that the load, which Unity completes on a
        // later frame, is done before Main reads the first command.
        StandIn.RunFrame();
    }

    /// <summary>
    /// Parents with worldPositionStays false, so x, y and z are offsets from the parent; a null
    /// parent gives a scene root.
    /// </summary>
    private static GameObject Node(string name, Transform parent, float x = 0f, float y = 0f, float z = 0f)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    private static TMP_Text Text(string name, Transform parent, string text)
    {
        // TextMeshProUGUI is a TMP_Text, the type Program reads for labels and text lines.
        TMP_Text label = Node(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The object takes the label as its name and as its child's text, so click finds it either
    /// way. Its Image is never printed, because Program tests for Button first.
    /// </summary>
    private static GameObject MakeButton(string label, Transform parent, UnityAction onClick)
    {
        GameObject go = Node(label, parent);
        go.AddComponent<Image>();
        go.AddComponent<Button>().onClick.AddListener(onClick);
        Text("Label", go.transform, label);
        return go;
    }

    /// <summary>
    /// Two keys, from at time 0 and to at time 1. For example, Curve(0.6f, 0f) for the health
    /// vignette starts at 0.6 and ends at 0.
    /// </summary>
    private static AnimationCurve Curve(float from, float to) => new AnimationCurve(new Keyframe(0f, from), new Keyframe(1f, to));

    private static GameObject Prefab(string name, params Type[] components)
    {
        GameObject go = Node(name, s_Assets);
        foreach (Type type in components)
        {
            // Calls the generic AddComponent for each type through reflection, in the order given,
            // so ShipPrefab's brain is added before the Ship component.
            typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(go, null);
        }
        // Stores the prefab under its name, replacing an earlier one of that name, and returns the
        // object.
        return s_Prefabs[name] = go;
    }

    /// <summary>
    /// An effect prefab with one component of type T and a DestroyAfter set to lifetime. The T is
    /// returned so the caller can configure it further.
    /// </summary>
    private static T Effect<T>(string name, float lifetime) where T : Component
    {
        GameObject go = Prefab(name, typeof(T));
        go.AddComponent<DestroyAfter>().m_Delay = lifetime;
        return go.GetComponent<T>();
    }

    private static void BuildAssets()
    {
        // The root is made inactive before any prefab goes under it and is kept across scene
        // loads. Prefabs built here survive every LoadScene, and their components stay dormant.
        s_Assets = new GameObject("Assets").transform;
        s_Assets.gameObject.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(s_Assets.gameObject);
        // Only the prefab table is cleared; clips are overwritten by key below, so a second call
        // rebuilds both.
        s_Prefabs.Clear();
        foreach ((string name, float seconds) in new[] { ("click", 0.2f), ("shot", 0.3f), ("explosion", 1.5f), ("critical kill", 2f),
            ("music explore", 90f), ("music combat", 90f), ("engine rumble", 2f), ("engine boost", 2f) })
        {
            // Samples are seconds times 44100, mono, not streamed: the 0.2 s click is 8820 samples
            // and a 90 s song is 3,969,000.
            s_Clips[name] = AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        }

        // The six colours are all distinct, so ColorName gives each charge state its own name.
        ChargeConfig = ScriptableObject.CreateInstance<WeaponChargeConfiguration>();
        ChargeConfig.m_ColorReady = new Color(0.2f, 1f, 0.4f);
        ChargeConfig.m_ColorChargeCold = new Color(0.2f, 0.4f, 1f);
        ChargeConfig.m_ColorChargeHot = new Color(1f, 1f, 1f);
        ChargeConfig.m_ColorFiring = new Color(1f, 0.3f, 0.1f);
        ChargeConfig.m_ColorReloadHot = new Color(1f, 0.6f, 0f);
        ChargeConfig.m_ColorReloadCold = new Color(0.3f, 0.3f, 0.3f);

        // Order matters. Weapon reads Barrel, MuzzleFlash, ChargeGlow, Reloaded, Impact and
        // Projectile, and ShipPrefab reads Explosion and Debris, from s_Prefabs, so these are
        // registered first; a missing key throws KeyNotFoundException.
        Prefab("Projectile");
        Prefab("Barrel", typeof(MeshRenderer));
        // The muzzle flash lives 0.2 s and has the shot clip as its only audio candidate.
        Effect<VisualEffect>("MuzzleFlash", 0.2f).gameObject.AddComponent<AudioSpawner2D>().m_Candidates = new[] { s_Clips["shot"] };
        Effect<VisualEffect>("Impact", 0.5f);
        Prefab("ChargeGlow", typeof(VisualEffect));
        Effect<VisualEffect>("Reloaded", 0.5f);
        Effect<Billboard>("Smoke", 1.5f);
        // Explosion lives 2 s, spawns Smoke after 0.3 s and carries the explosion clip. Smoke is
        // registered just above because it is looked up here.
        SpawnAfter smoke = Effect<SpawnAfter>("Explosion", 2f);
        smoke.m_Delay = 0.3f;
        smoke.m_PrefabToSpawn = s_Prefabs["Smoke"];
        smoke.gameObject.AddComponent<AudioSpawner2D>().m_Candidates = new[] { s_Clips["explosion"] };

        GameObject debris = Prefab("Debris");
        debris.AddComponent<DestroyAfter>().m_Delay = 3f;
        // Three chunks sit at x = -1, 0 and 1 (i - 1) on the debris root. Each has its own
        // gravity-free rigid body, a random start velocity and size, a spin, and a wobbling Shard
        // child.
        for (int i = 0; i < 3; i++)
        {
            GameObject chunk = Node("Chunk", debris.transform, i - 1f);
            chunk.AddComponent<Rigidbody>().useGravity = false;
            chunk.AddComponent<InitialVelocity>().m_LinearVelocityRange = new Vector3(4f, 0f, 4f);
            chunk.GetComponent<InitialVelocity>().m_AngularVelocityRange = 2f;
            chunk.AddComponent<InitialSizeOffset>().m_ScaleRange = new Vector3(0.3f, 0.3f, 0.3f);
            chunk.AddComponent<RotateOverTime>().m_RotateSpeed = new Vector3(0f, 90f, 0f);
            WobbleOverTime wobble = Node("Shard", chunk.transform).AddComponent<WobbleOverTime>();
            wobble.m_MaxTranslation = new Vector3(0.5f, 0.5f, 0f);
            wobble.m_MoveSpeed = 2f;
        }

        // Reticle prefabs for SessionManager and tile prefabs for ParallaxLayerManager, each with
        // a single visual component.
        Prefab("ReticleFriendly", typeof(Billboard));
        Prefab("ReticleHostile", typeof(Billboard));
        Prefab("StarTile", typeof(MeshRenderer));
        Prefab("DustTile", typeof(MeshRenderer));

        // Arguments in order are windup, reload, time per bullet, clip size, spread arc, acquire
        // arc, damage and speed. The blaster's acquire arc is 0 and the turret's is 120.
        WeaponDefinition blaster = Weapon("Blaster", 0.2f, 0.8f, 0.1f, 3, 2f, 0f, 8f, 40f);
        blaster.m_Recoil = 0.5f;
        WeaponDefinition turret = Weapon("Turret", 0.5f, 1.5f, 0.15f, 4, 4f, 120f, 12f, 50f);

        // Interceptor gets only the blaster and Gunship the blaster and a turret; both are player
        // ships. Raider and Flagship are AI ships, and only Flagship gets an Indicator child with
        // IndicatorTarget.
        GameObject interceptor = ShipPrefab("Interceptor", true, blaster, null);
        GameObject gunship = ShipPrefab("Gunship", true, blaster, turret);
        ShipPrefab("Raider", false, blaster, turret);
        Node("Indicator", ShipPrefab("Flagship", false, blaster, turret).transform).AddComponent<IndicatorTarget>();

        // The menu gets the levels in this order, Outpost then Flagship, and each level names the
        // scene it targets.
        s_Levels = new[]
        {
            MakeLevel("Outpost", "Clear the raiders around the mining outpost, then fly out.", k_Outpost),
            MakeLevel("Flagship", "Destroy the raider flagship and its escorts.", k_Flagship),
        };
        s_Ships = new[]
        {
            MakeShip("Interceptor", "Fast and light, with a forward blaster.", interceptor),
            MakeShip("Gunship", "Heavier, with a blaster and a turret that follows the mouse.", gunship),
        };

        // Menu button prefabs: each Button's click is wired to the controller on the same prefab,
        // and each label starts empty.
        GameObject levelButton = Prefab("LevelButton", typeof(Image), typeof(Button), typeof(LevelButtonController));
        levelButton.GetComponent<Button>().onClick.AddListener(levelButton.GetComponent<LevelButtonController>().OnClick);
        Text("Label", levelButton.transform, "");
        GameObject shipButton = Prefab("ShipButton", typeof(Image), typeof(Button), typeof(ShipButtonController));
        shipButton.GetComponent<Button>().onClick.AddListener(shipButton.GetComponent<ShipButtonController>().OnClick);
        Text("Label", shipButton.transform, "");
    }

    /// <summary>
    /// Timing, clip, arcs, damage and speed come from the arguments. Mesh and effect prefabs, a 30
    /// unit acquire range, force factor, collision radius and lifetime settings are the same for
    /// every weapon.
    /// </summary>
    private static WeaponDefinition Weapon(string name, float windup, float reload, float perBullet, int clip, float spread,
        float arc, float damage, float speed)
    {
        WeaponDefinition weapon = ScriptableObject.CreateInstance<WeaponDefinition>();
        weapon.name = name;
        weapon.m_MeshPrefab = s_Prefabs["Barrel"];
        weapon.m_VFXFire = s_Prefabs["MuzzleFlash"];
        weapon.m_VFXCharge = s_Prefabs["ChargeGlow"];
        weapon.m_VFXReloaded = s_Prefabs["Reloaded"];
        weapon.m_VFXImpact = s_Prefabs["Impact"];
        weapon.m_ProjectilePrefab = s_Prefabs["Projectile"];
        weapon.m_TimeWindup = windup;
        weapon.m_TimeReload = reload;
        weapon.m_TimePerBullet = perBullet;
        weapon.m_ClipSize = clip;
        weapon.m_SpreadArc = spread;
        weapon.m_AcquireArc = arc;
        weapon.m_AcquireMaxRange = 30f;
        weapon.m_BaseDamage = damage;
        weapon.m_BaseSpeed = speed;
        weapon.m_ForceImpartFactor = 0.05f;
        weapon.m_CollisionRadius = 0.3f;
        weapon.m_LifetimeSeconds = 2f;
        weapon.m_LifetimeMinSpeed = 0.5f;
        return weapon;
    }

    private static GameObject ShipPrefab(string name, bool player, WeaponDefinition gun, WeaponDefinition turret)
    {
        // Player ships get ShipBrainPlayer and ShipPlayer; others get ShipBrainAI and Ship. Since
        // the is-test below can succeed, ShipPlayer derives from Ship, and GetComponent<Ship>
        // finds it.
        GameObject go = Prefab(name, typeof(Rigidbody), typeof(SphereCollider), player ? typeof(ShipBrainPlayer) : typeof(ShipBrainAI),
            player ? typeof(ShipPlayer) : typeof(Ship));
        go.layer = k_DestructibleLayer;
        go.GetComponent<Rigidbody>().useGravity = false;
        go.GetComponent<Rigidbody>().linearDamping = 0.5f;
        go.GetComponent<SphereCollider>().radius = 1.5f;
        Ship ship = go.GetComponent<Ship>();
        // Health is 300 for players, 80 for the Flagship and 30 for other AI ships. Maximum speed
        // is 14 for players and 10 for the rest.
        ship.m_MaxHealth = player ? 300f : name == "Flagship" ? 80f : 30f;
        ship.m_SpeedThrust = 15f;
        ship.m_SpeedSprint = 20f;
        ship.m_MaxLinearVelocity = player ? 14f : 10f;
        ship.m_VFXDestroy = s_Prefabs["Explosion"];
        ship.m_DebrisPrefab = s_Prefabs["Debris"];
        // Only player ships get health regeneration and engine flares. The Engine node sits 1 unit
        // behind the centre, with two boost flares, four direction flares, sound curves and clips.
        if (ship is ShipPlayer shipPlayer)
        {
            shipPlayer.m_HealthRegenSpeed = 10f;
            shipPlayer.m_HealthRegenCleanTime = 3f;
            EngineFlares flares = Node("Engine", go.transform, 0f, 0f, -1f).AddComponent<EngineFlares>();
            flares.m_BoostFlare = new[] { Node("BoostLeft", flares.transform).AddComponent<VisualEffect>(),
                Node("BoostRight", flares.transform).AddComponent<VisualEffect>() };
            flares.m_DirectionForward = Node("Forward", flares.transform).AddComponent<VisualEffect>();
            flares.m_DirectionReverse = Node("Reverse", flares.transform).AddComponent<VisualEffect>();
            flares.m_DirectionLeft = Node("Left", flares.transform).AddComponent<VisualEffect>();
            flares.m_DirectionRight = Node("Right", flares.transform).AddComponent<VisualEffect>();
            flares.m_BoostPitch = Curve(0.8f, 1.2f);
            flares.m_BoostVolume = Curve(0f, 0.5f);
            flares.m_RumblePitch = Curve(0.8f, 1.1f);
            flares.m_RumbleVolume = Curve(0.1f, 0.4f);
            flares.m_ClipEngineRumble = s_Clips["engine rumble"];
            flares.m_ClipEngineBoost = s_Clips["engine boost"];
        }
        else
        {
            // AI ships get a patrol speed limit of 0.5.
            go.GetComponent<ShipBrainAI>().m_PatrolSpeedLimit = 0.5f;
        }
        // The gun mounts 1.5 units forward; a turret, when given, mounts 0.5 units back and is not
        // a fixed mount.
        AddHardpoint(go, "Gun", 1.5f, gun, player);
        if (turret != null)
        {
            AddHardpoint(go, "Turret", -0.5f, turret, player).m_IsFixedMount = false;
        }
        return go;
    }

    private static Hardpoint AddHardpoint(GameObject ship, string name, float z, WeaponDefinition weapon, bool chargeBar)
    {
        Hardpoint hardpoint = Node(name, ship.transform, 0f, 0f, z).AddComponent<Hardpoint>();
        hardpoint.m_DefaultWeapon = weapon;
        // Only player ships get a charge bar and the charge config, so only they produce Program's
        // charge lines.
        if (chargeBar)
        {
            hardpoint.m_ChargeBar = Node("ChargeBar", hardpoint.transform).AddComponent<MeshRenderer>();
            hardpoint.m_ChargeConfig = ChargeConfig;
        }
        return hardpoint;
    }

    private static LevelDefinition MakeLevel(string title, string description, string scene)
    {
        LevelDefinition level = ScriptableObject.CreateInstance<LevelDefinition>();
        level.m_Title = title;
        level.m_Description = description;
        // The sprite name, such as "Outpost picture", is what Program prints for the level image.
        level.m_PreviewImage = new Sprite { name = title + " picture" };
        level.m_TargetScene = scene;
        return level;
    }

    private static ShipDefinition MakeShip(string title, string description, GameObject prefab)
    {
        ShipDefinition ship = ScriptableObject.CreateInstance<ShipDefinition>();
        ship.m_Title = title;
        ship.m_Description = description;
        // Each ship's preview becomes its own prefab, named like "InterceptorPreview".
        ship.m_PreviewPrefab = Prefab(title + "Preview", typeof(MeshRenderer));
        ship.m_ShipPrefab = prefab;
        return ship;
    }

    private static void Build(string scene)
    {
        // The scene root stays inactive until all objects and references are in place, so
        // components wake with their fields already set. For example, ScreenShaker records its
        // rest position on Awake, after MakeCamera has placed the camera.
        GameObject root = new GameObject(scene);
        root.SetActive(false);
        Transform parent = root.transform;
        // Any scene other than the main menu is built as a level.
        if (scene == k_MainMenu)
        {
            BuildMainMenu(parent);
        }
        else
        {
            BuildLevel(parent, scene);
        }
        root.SetActive(true);
    }

    private static SessionManager MakeSession(Transform parent, bool demo)
    {
        SessionManager session = Node("Session", parent).AddComponent<SessionManager>();
        // Demo mode is on only for the menu's session.
        session.m_DemoMode = demo;
        session.m_DefaultPlayer = s_Prefabs["Interceptor"];
        session.m_TargetReticleFriendly = s_Prefabs["ReticleFriendly"];
        session.m_TargetReticleHostile = s_Prefabs["ReticleHostile"];
        // The critical kill clip goes on the session's cue for killing a mission-critical enemy.
        session.m_CueCriticalEnemyKilled.m_Clip = s_Clips["critical kill"];
        return session;
    }

    private static void Common(Transform parent)
    {
        // Music and an EventSystem go into every scene, menu and levels alike.
        MusicPlayer music = Node("Music", parent).AddComponent<MusicPlayer>();
        music.m_SongExplore = s_Clips["music explore"];
        music.m_SongCombat = s_Clips["music combat"];
        Node("EventSystem", parent).AddComponent<EventSystem>();
    }

    private static GameObject MakeCamera(Transform parent, float height)
    {
        GameObject camera = Node("Main Camera", parent, 0f, height, 0f);
        // The tag lets Camera.main find this camera, and the 90 degree turn about X points it
        // straight down from its height.
        camera.tag = "MainCamera";
        camera.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
        camera.AddComponent<Camera>();
        return camera;
    }

    private static ShipBrainAI AddRaider(Transform parent, string name, float x, float z, PatrolPathNode patrol, string prefab = "Raider")
    {
        // Copies the prefab under the scene root, which is still inactive. The rename replaces the
        // "(Clone)" name, so the ship is printed by this name.
        GameObject raider = UnityEngine.Object.Instantiate(s_Prefabs[prefab], parent);
        raider.name = name;
        raider.transform.localPosition = new Vector3(x, 0f, z);
        ShipBrainAI brain = raider.GetComponent<ShipBrainAI>();
        // A null node leaves the ship with no patrol path.
        brain.m_FirstPatrolNode = patrol;
        // Mission critical only when the Flagship prefab is used.
        brain.m_IsMissionCritical = prefab == "Flagship";
        return brain;
    }

    /// <summary> A loop of four nodes around a centre. </summary>
    private static PatrolPathNode PatrolLoop(Transform parent, float x, float z, float size)
    {
        // Node i's offsets from the centre are (-size, +size) for 0, (+size, +size) for 1, (+size,
        // -size) for 2 and (-size, -size) for 3. With size 15 at the origin, the corners are (-15,
        // 15), (15, 15), (15, -15) and (-15, -15).
        var nodes = new PatrolPathNode[4];
        for (int i = 0; i < 4; i++)
        {
            nodes[i] = Node("Patrol " + i, parent, x + (i == 1 || i == 2 ? size : -size), 0f, z + (i < 2 ? size : -size))
                .AddComponent<PatrolPathNode>();
            nodes[i].m_AcquireRadius = 3f;
        }
        for (int i = 0; i < 4; i++)
        {
            // Links each node to the next and the last back to the first, so the path runs 0, 1,
            // 2, 3, 0.
            nodes[i].m_NextNode = nodes[(i + 1) % 4];
        }
        // Node 0 is returned; callers reach node 2 through two m_NextNode steps.
        return nodes[0];
    }

    private static void BuildMainMenu(Transform parent)
    {
        // Menu background: Raider A starts on node 0 at (-15, 15) and Raider B on node 2 at (15,
        // -15), on opposite corners of the same loop.
        PatrolPathNode patrol = PatrolLoop(parent, 0f, 0f, 15f);
        AddRaider(parent, "Raider A", -15f, 15f, patrol);
        AddRaider(parent, "Raider B", 15f, -15f, patrol.m_NextNode.m_NextNode);
        // The menu's session is in demo mode, and the menu has no player spawn point.
        MakeSession(parent, true);
        Common(parent);
        MakeCamera(parent, 50f);

        Transform canvas = Node("Canvas", parent).transform;
        // The menu controller receives the definitions, button prefabs and click cue before its
        // pages are built.
        MainMenuController menu = canvas.gameObject.AddComponent<MainMenuController>();
        menu.m_Levels.AddRange(s_Levels);
        menu.m_Ships.AddRange(s_Ships);
        menu.m_LevelButtonPrefab = s_Prefabs["LevelButton"];
        menu.m_ShipButtonPrefab = s_Prefabs["ShipButton"];
        menu.m_CueButtonClick.m_Clip = s_Clips["click"];

        // Four pages hang under one canvas. Play leads to ToBossSelect, and Back on the ship page
        // also calls ToBossSelect.
        menu.m_MenuMain = Node("Main", canvas);
        Text("Title", menu.m_MenuMain.transform, "Main Menu");
        MakeButton("Play", menu.m_MenuMain.transform, menu.ToBossSelect);
        MakeButton("How To Play", menu.m_MenuMain.transform, menu.ToHowToPlay);
        MakeButton("Quit", menu.m_MenuMain.transform, menu.QuitGame);

        menu.m_MenuHowToPlay = Node("How To Play", canvas);
        Text("Help", menu.m_MenuHowToPlay.transform,
            "WASD to move, Shift to sprint, aim with the mouse, left button fires the guns, right button the turrets.");
        MakeButton("Back", menu.m_MenuHowToPlay.transform, menu.ToMainMenu);

        // Level select has a root for level buttons and a detail page whose title, description and
        // picture start empty.
        menu.m_MenuLevelSelect = Node("Level Select", canvas);
        menu.m_LevelButtonRoot = Node("Levels", menu.m_MenuLevelSelect.transform).transform;
        MakeButton("Back", menu.m_MenuLevelSelect.transform, menu.ToMainMenu);
        menu.m_LevelDetailPage = Node("Level Details", menu.m_MenuLevelSelect.transform);
        menu.m_LevelTitleText = Text("Title", menu.m_LevelDetailPage.transform, "");
        menu.m_LevelDescText = Text("Description", menu.m_LevelDetailPage.transform, "");
        menu.m_LevelImage = Node("Picture", menu.m_LevelDetailPage.transform).AddComponent<Image>();

        // Ship select mirrors level select, with a Preview root in place of the picture.
        menu.m_MenuShipSelect = Node("Ship Select", canvas);
        menu.m_ShipButtonRoot = Node("Ships", menu.m_MenuShipSelect.transform).transform;
        MakeButton("Back", menu.m_MenuShipSelect.transform, menu.ToBossSelect);
        menu.m_ShipDetailPage = Node("Ship Details", menu.m_MenuShipSelect.transform);
        menu.m_ShipTitleText = Text("Title", menu.m_ShipDetailPage.transform, "");
        menu.m_ShipDescText = Text("Description", menu.m_ShipDetailPage.transform, "");
        menu.m_ShipPreviewRoot = Node("Preview", menu.m_ShipDetailPage.transform).transform;
    }

    private static void BuildLevel(Transform parent, string scene)
    {
        // Each level has a player spawn point at the root's origin.
        Node("PlayerSpawnPoint", parent).AddComponent<PlayerSpawnPoint>();
        if (scene == k_Outpost)
        {
            // The Outpost loop is centred on (0, 40) with size 12, so node 0 is at (-12, 52) and
            // node 2 at (12, 28), where Raiders A and B start. Raider C at (-40, -30) has no
            // patrol.
            PatrolPathNode patrol = PatrolLoop(parent, 0f, 40f, 12f);
            AddRaider(parent, "Raider A", -12f, 52f, patrol);
            AddRaider(parent, "Raider B", 12f, 28f, patrol.m_NextNode.m_NextNode);
            AddRaider(parent, "Raider C", -40f, -30f, null);
            for (int i = 0; i < 3; i++)
            {
                // Asteroids A, B and C sit at x = 25 - 25i and z = 10 + 5i: (25, 10), (0, 15) and
                // (-25, 20).
                GameObject asteroid = Node("Asteroid " + (char)('A' + i), parent, 25f - 25f * i, 0f, 10f + 5f * i);
                asteroid.layer = k_DestructibleLayer;
                asteroid.AddComponent<Rigidbody>().useGravity = false;
                asteroid.AddComponent<SphereCollider>().radius = 2f;
                Destructible rock = asteroid.AddComponent<Destructible>();
                rock.m_MaxHealth = 20f;
                // Only Asteroid C is invulnerable.
                rock.m_IsInvulnerable = i == 2;
                rock.m_VFXDestroy = s_Prefabs["Explosion"];
                rock.m_DebrisPrefab = s_Prefabs["Debris"];
            }
        }
        else
        {
            // Flagship level: the flagship at (0, 60) and two escorts at z 55, none patrolling.
            AddRaider(parent, "Flagship", 0f, 60f, null, "Flagship");
            AddRaider(parent, "Escort A", -10f, 55f, null);
            AddRaider(parent, "Escort B", 10f, 55f, null);
        }
        SessionManager session = MakeSession(parent, false);
        // The session and zone manager sit on one object, and each holds a reference to the other.
        SessionZoneManager zone = session.gameObject.AddComponent<SessionZoneManager>();
        session.m_ZoneManager = zone;
        zone.m_Session = session;
        Common(parent);

        Transform canvas = Node("Canvas", parent).transform;
        // Zone panels: a leave panel with warning and OK texts, an objective panel, and a
        // game-over panel with win and lose texts and a return button.
        zone.m_PanelLeave = Node("Leave Panel", canvas);
        zone.m_PanelLeave.AddComponent<Image>().color = new Color(0.6f, 0f, 0f, 0.7f);
        zone.m_TextLeaveWarning = Text("Warning", zone.m_PanelLeave.transform, "Leaving the combat zone: turn back or be destroyed").gameObject;
        zone.m_TextLeaveOK = Text("OK", zone.m_PanelLeave.transform, "Leaving the combat zone: mission complete").gameObject;
        zone.m_PanelObjectiveComplete = Node("Objective Panel", canvas);
        Text("Objective", zone.m_PanelObjectiveComplete.transform, "Objective complete: leave the area");
        zone.m_PanelGameOver = Node("Game Over Panel", canvas);
        zone.m_TextGameOverWin = Text("Win", zone.m_PanelGameOver.transform, "Victory").gameObject;
        zone.m_TextGameOverLose = Text("Lose", zone.m_PanelGameOver.transform, "Defeat").gameObject;
        GameOverPanelController gameOver = zone.m_PanelGameOver.AddComponent<GameOverPanelController>();
        MakeButton("Return To Menu", zone.m_PanelGameOver.transform, gameOver.OnReturnToMenu);

        // The camera is a child of the follow rig at height 40, so ScreenShaker's rest position is
        // relative to the rig.
        GameObject rig = Node("Camera Rig", parent);
        rig.AddComponent<FollowCamera>();
        MakeCamera(rig.transform, 40f).AddComponent<ScreenShaker>();

        GameObject volume = Node("Volume", parent);
        // The Volume gets its own profile with a Vignette added, which Program prints; the health
        // controller's curve runs from 0.6 to 0.
        volume.AddComponent<Volume>().profile = ScriptableObject.CreateInstance<VolumeProfile>();
        volume.GetComponent<Volume>().profile.Add<Vignette>();
        volume.AddComponent<HealthVignetteController>().m_CurveOverall = Curve(0.6f, 0f);

        MouseReticle reticle = Node("Mouse Reticle", parent).AddComponent<MouseReticle>();
        // Program reports the reticle as hidden when this model root is inactive.
        reticle.m_ModelRoot = Node("Reticle Model", reticle.transform).transform;

        ParallaxLayerManager parallax = Node("Parallax", parent).AddComponent<ParallaxLayerManager>();
        // Tiles are 40 units with a range of 2. Star tiles lie 20 units and dust tiles 10 units
        // below the ships' height of 0.
        parallax.m_TileSize = 40f;
        parallax.m_TileRange = 2;
        parallax.m_Layers = new[]
        {
            new ParallaxLayerManager.Layer { m_Y = -20f, m_Prefab = s_Prefabs["StarTile"] },
            new ParallaxLayerManager.Layer { m_Y = -10f, m_Prefab = s_Prefabs["DustTile"] },
        };
    }
}
