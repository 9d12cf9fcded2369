/*
 * Builds the Level1 scene in code through Builder's Make, Child and Set, wiring each object to
 * another by plain field assignment or, with Set, by field name. Build keeps an order: the HUD
 * exists before ResourceHelper takes indicator images from its children, and the platform pool
 * exists before the racer prefab, whose Platformer holds that pool. The private helpers make the
 * racer and platform prefabs, the animator controllers and the skins, which Build hands to
 * GameController, ResourceHelper and the pool. The ground, the islands and the final platform all
 * have their top surface at y = -2, the height of the spawn points.
 */
using Cinemachine;
using Lean.Pool;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Builder;

/// <summary>
/// Builds the Level1 race scene in code, as the scene file would hold it: the camera, the audio, the
/// skins, the HUD, the game controller with its spawn points and racer prefab, the platform pool,
/// the course (ground, water, islands, pickups, the final platform and the finish line), and the
/// Player/ClientInfo asset. The racers run right from x = -6; the course ends at x = 58.
/// </summary>
public static class Level1
{
    /// <summary>
    /// Water surface height, 2.5 below the y = -2 tops of the ground and islands; both the water
    /// sprite and the Fish pickup are placed at it.
    /// </summary>
    public const float WaterHeight = -4.5f;

    public static void Register()
    {
        SceneManager.RegisterBuilder("Level1", Build);
    }

    public static void Build()
    {
        Resources.Register("Player/ClientInfo", ScriptableObject.CreateInstance<PlayerInfo>());

        Camera camera = Make<Camera>("Main Camera", c => c.tag = "MainCamera");
        // The camera sits 10 units back on z, so everything placed at z = 0 lies in front of it.
        camera.transform.position = new Vector3(0f, 0f, -10f);
        CinemachineVirtualCamera follow = Make<CinemachineVirtualCamera>("CM vcam");

        Make<AudioManager>("AudioManager", a => a.sounds = Sounds(
            "Click", "PowerUpCollected", "PlatformCreate", "PlatformCreateTree", "PlatformDestroyed",
            "PlatformUnspawn", "PenguinHitPlatform", "dodoWin", "mammothWin",
            "dodoStepA", "dodoStepB", "mammothStepA", "mammothStepB"));

        RuntimeAnimatorController dodo = RacerController("Dodo"), mammoth = RacerController("Mammoth");
        HUDController hud = Make<HUDController>("HUD", h =>
        {
            h.enabled = false;
            h.profile = Child(h.gameObject, "Profile").AddComponent<Image>();
            h.countdownText = Child(h.gameObject, "Countdown").AddComponent<TextMeshProUGUI>();
            h.powerUpImage = Child(h.gameObject, "PowerUpImage").AddComponent<Image>();
            h.powerUpImage.enabled = false;
            h.powerUpSlot = Child(h.gameObject, "HUDPowerUpSlot", 1500f, 800f).transform;
            h.powerUpSlot.gameObject.AddComponent<PowerUpSlot>();
        });
        Make<ResourceHelper>("ResourceHelper", r =>
        {
            // Every paired array here lists Dodo first and Mammoth second (profiles, controllers,
            // freeze controllers, player skins), so one index picks the same racer in each.
            r.profileSprites = new[] { new Sprite { name = "DodoProfile" }, new Sprite { name = "MammothProfile" } };
            r.rightIndicatorImages = Indicators(hud, "Right");
            r.leftIndicatorImages = Indicators(hud, "Left");
            r.animatorControllers = new[] { dodo, mammoth };
            r.freezeAnimators = new[] { FreezeController("DodoFreeze"), FreezeController("MammothFreeze") };
            // The two skin lists go in by field name through Set; the player skins reuse the dodo
            // and mammoth controllers made above rather than new ones.
            Set(r, "playerSkinList", new[] { PlayerSkin("dodo", dodo), PlayerSkin("mammoth", mammoth) });
            Set(r, "platformSkinList", new[] { PlatformSkin("green"), PlatformSkin("red") });
        });

        LeanGameObjectPool pool = Make<LeanGameObjectPool>("PlatformPool", p => p.Prefab = PlatformPrefab());
        GameObject racer = RacerPrefab(pool);
        Make<GameController>("GameController", g =>
        {
            g.gameObject.AddComponent<PhotonView>();
            g.playerPrefab = racer;
            // The spawn points stand 2 apart at x = -6 and -4 on y = -2, the ground's top (center
            // -3.5 plus half of its height 3); a racer's origin is at its feet, so one placed
            // there starts on the ground surface.
            g.spawnPoints = new System.Collections.Generic.List<Transform> { Point("Spawn1", -6f, -2f), Point("Spawn2", -4f, -2f) };
            Set(g, "_hud", hud);
            Set(g, "_cinemachine", follow);
        });

        // Ground spans x -12 to 12; the islands, 4 wide at x = 22, 34 and 46, span 20–24, 32–36
        // and 44–48, leaving gaps of 8 from 12 to 20, 24 to 32 and 36 to 44; each island is 6 high
        // around y = -5, so its top is at -2 like the ground's.
        Solid("Ground", 0f, -3.5f, 24f, 3f);
        Make<SpriteRenderer>("Water").transform.position = new Vector3(40f, WaterHeight, 0f);
        Solid("Island1", 22f, -5f, 4f, 6f);
        Solid("Island2", 34f, -5f, 4f, 6f);
        Solid("Island3", 46f, -5f, 4f, 6f);
        // Popsicle, Snowflake and Icicles float 0.5 above the -2 surface over the ground (x = 8),
        // Island2 (34) and Island3 (46); Fish sits at WaterHeight at x = 28, in the gap between
        // Island1 and Island2.
        Pickup("Popsicle", PowerUpTypes.Popsicle, 8f, -1.5f, GameObject.Prefab("PopsicleEffect"));
        Pickup("Fish", PowerUpTypes.Fish, 28f, WaterHeight, Effect<FishEffectBehaviour>("FishEffect"));
        Pickup("Snowflake", PowerUpTypes.Snowflake, 34f, -1.5f, GameObject.Prefab("SnowflakeEffect"));
        GameObject icicles = Effect<DestroyPlatform>("IciclesEffect");
        icicles.GetComponent<DestroyPlatform>().penguinHitSource = icicles.AddComponent<AudioSource>();
        Pickup("Icicles", PowerUpTypes.Icicles, 46f, -1.5f, icicles);

        Make<FinalPlatform>("FinalPlatform", f =>
        {
            // The solid 6 by 6 box spans x 55–61 and y -8 to -2; its left edge is 7 past Island3's
            // end at 48.
            f.transform.position = new Vector3(58f, -5f, 0f);
            f.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(6f, 6f);
            // The trigger is centered 2 above the root, at y = -3, so it covers x 54.5–61.5 and y
            // -8 to 2: half a unit past each side and 4 above the platform's top.
            BoxCollider2D reach = f.gameObject.AddComponent<BoxCollider2D>();
            reach.isTrigger = true;
            reach.size = new Vector2(7f, 10f);
            reach.offset = new Vector2(0f, 2f);
        });
        Make<FinishLine>("FinishLine", f =>
        {
            // A thin trigger covering x 59.75–60.25 and y -7 to 3, standing within the final
            // platform's span, 0.75 short of its right edge at 61.
            f.transform.position = new Vector3(60f, -2f, 0f);
            BoxCollider2D line = f.gameObject.AddComponent<BoxCollider2D>();
            line.isTrigger = true;
            line.size = new Vector2(0.5f, 10f);
        });
    }

    static Sound[] Sounds(params string[] names)
    {
        var sounds = new Sound[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            sounds[i] = new Sound { name = names[i], clips = new[] { new AudioClip { name = names[i] } } };
        }
        return sounds;
    }

    static Image[] Indicators(HUDController hud, string side)
    {
        return new[] { Child(hud.gameObject, side + "Indicator0").AddComponent<Image>(), Child(hud.gameObject, side + "Indicator1").AddComponent<Image>() };
    }

    static Transform Point(string name, float x, float y)
    {
        var point = new GameObject(name);
        point.transform.position = new Vector3(x, y, 0f);
        return point.transform;
    }

    static void Solid(string name, float x, float y, float width, float height)
    {
        // The box keeps a zero offset, so (x, y) is its center and the solid reaches half the
        // width and half the height each way from that point.
        Make<BoxCollider2D>(name, b =>
        {
            b.transform.position = new Vector3(x, y, 0f);
            b.size = new Vector2(width, height);
        });
    }

    static void Pickup(string name, PowerUpTypes type, float x, float y, GameObject effect)
    {
        Make<PickupObject>(name, p =>
        {
            p.transform.position = new Vector3(x, y, 0f);
            p.tag = name;
            // The CircleCollider2D is fetched, not added, so it has to be on the object already
            // when this runs.
            p.GetComponent<CircleCollider2D>().isTrigger = true;
            p.gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite { name = name };
            p.duration = 3f;
            Set(p, "type", type);
            Set(p, "pickupCooldown", 5f);
            Set(p, "powerUpEffect", effect);
            Set(p, "IceCubeSnowEffect", GameObject.Prefab("IceCube"));
        });
    }

    static GameObject Effect<T>(string name) where T : Component
    {
        // Fish and Icicles take their effect from here, a ParticleSystem beside their own
        // component; Popsicle and Snowflake take bare prefabs with neither.
        GameObject effect = GameObject.Prefab(name);
        effect.AddComponent<ParticleSystem>();
        effect.AddComponent<T>();
        return effect;
    }

    static PlayerSkin PlayerSkin(string name, RuntimeAnimatorController controller)
    {
        PlayerSkin skin = ScriptableObject.CreateInstance<PlayerSkin>();
        skin.name = name;
        skin.controller = controller;
        return skin;
    }

    /// <summary>A platform skin with two looks; the one whose name holds a 4 is a tree.</summary>
    static PlatformSkin PlatformSkin(string name)
    {
        PlatformSkin skin = ScriptableObject.CreateInstance<PlatformSkin>();
        skin.name = name;
        skin.platformVariations = new[] { PlatformController(name + "Platform1"), PlatformController(name + "Platform4") };
        return skin;
    }

    public static RuntimeAnimatorController RacerController(string name)
    {
        // Run fires DoStepA at 0.25 and DoStepB at 0.75; JumpWindup names Jumping as the state
        // after it and Jumping names Run, so a jump ends back in Run, with Jumping carrying the
        // JumpWindupSMB.
        return Controller(name,
            Events(State("Run"), (0.25f, "DoStepA"), (0.75f, "DoStepB")),
            State("Idle", "Idle"),
            State("JumpWindup", "Jump", 0.1f, "Jumping"),
            State("Jumping", null, 0.5f, "Run", ScriptableObject.CreateInstance<JumpWindupSMB>()),
            State("Win", "Win"),
            State("Lose", "Lose"));
    }

    public static RuntimeAnimatorController PlatformController(string name)
    {
        // Despawn and Destroyed both lead to Gone and carry a DespawnOnEndSMB; only Despawn fires
        // DoUnSpawnSound, at 0.2, within the 0.3 given to that state.
        return Controller(name,
            State("Spawning"),
            State("Idle", "Spawned"),
            Events(State("Despawn", "Despawned", 0.3f, "Gone", ScriptableObject.CreateInstance<DespawnOnEndSMB>()), (0.2f, "DoUnSpawnSound")),
            State("Destroyed", "Destroyed", 0.3f, "Gone", ScriptableObject.CreateInstance<DespawnOnEndSMB>()),
            State("Gone"));
    }

    public static RuntimeAnimatorController FreezeController(string name)
    {
        return Controller(name,
            State("Idle"),
            State("Frozen", "Freeze"),
            State("Unfreezing", "Unfreeze", 1f, "Idle", ScriptableObject.CreateInstance<UnfreezeAtHalfpointSMB>()));
    }

    /// <summary>
    /// A one-way platform, 2 wide and 0.3 high below its position. The root's layer and effector
    /// mask are set per owner; the child on BuiltPlatform lets creation find platforms nearby.
    /// </summary>
    static GameObject PlatformPrefab()
    {
        GameObject platform = GameObject.Prefab("Platform");
        platform.tag = "Platform";
        platform.layer = LayerMask.NameToLayer("BuiltPlatform");
        platform.AddComponent<SpriteRenderer>();
        platform.AddComponent<Animator>().runtimeAnimatorController = PlatformController("Platform");
        BoxCollider2D solid = platform.AddComponent<BoxCollider2D>();
        // Offset -0.15 is half of the 0.3 height, so the box runs from 0.3 below the root up to
        // the root's own y, which is the platform's top.
        solid.size = new Vector2(2f, 0.3f);
        solid.offset = new Vector2(0f, -0.15f);
        platform.AddComponent<PlatformEffector2D>().colliderMask = LayerMask.GetMask("Player", "Enemy");
        PlatformBehavior behavior = platform.AddComponent<PlatformBehavior>();
        behavior.platformCollider = solid;
        behavior.platformSFXSource = platform.AddComponent<AudioSource>();
        GameObject built = Child(platform, "Built");
        // The Built child copies the root's layer and the solid box's size and offset, so its
        // trigger covers the same 2 by 0.3 area; a later change to the root's layer does not carry
        // over to it.
        built.layer = platform.layer;
        BoxCollider2D area = built.AddComponent<BoxCollider2D>();
        area.isTrigger = true;
        area.size = solid.size;
        area.offset = solid.offset;
        return platform;
    }

    /// <summary>
    /// A racer: 0.8 wide and 1 high above its feet, with Bottom at the feet and Top at the head. The
    /// AI is off until a bot is spawned; its prediction dummy is a child.
    /// </summary>
    static GameObject RacerPrefab(LeanGameObjectPool pool)
    {
        GameObject racer = GameObject.Prefab("Player");
        racer.tag = "Player";
        racer.AddComponent<SpriteRenderer>();
        BoxCollider2D box = racer.AddComponent<BoxCollider2D>();
        // Height 1 with offset 0.5 puts the box from the root's y to 1 above it, so the root is at
        // the feet, where Bottom sits.
        box.size = new Vector2(0.8f, 1f);
        box.offset = new Vector2(0f, 0.5f);
        // The Animator gets no controller here; Build hands the Dodo and Mammoth controllers only
        // to ResourceHelper and the player skins.
        racer.AddComponent<Animator>();
        racer.AddComponent<PhotonView>();
        PlatformerPhysics physics = racer.AddComponent<PlatformerPhysics>();
        physics.Bottom = Child(racer, "Bottom").transform;
        physics.Top = Child(racer, "Top", 0f, 1f).transform;
        physics.PhysicsSFXSource = racer.AddComponent<AudioSource>();
        Set(racer.AddComponent<Platformer>(), "platformPool", pool);
        racer.AddComponent<NetworkPlatformer>();
        racer.AddComponent<MechanicCatchUp>().speedBonus = 0.25f;
        PlatformerAI ai = racer.AddComponent<PlatformerAI>();
        ai.enabled = false;
        GameObject dummy = Child(racer, "PredictionDummy");
        // The dummy starts inactive, and the AI reaches it only through _dummy, set by field name.
        dummy.SetActive(false);
        Set(ai, "_dummy", dummy.AddComponent<PredictionDummy>());
        return racer;
    }
}
