// Сцены игры, собранные в коде: то, что в Unity лежит в файлах сцен. Ни картинок, ни звуков: пустые заглушки и беззвучные клипы.
//
// Раскладка уровней: земля на y = 0, игрок стоит на y = 1.5; x слева направо:
//   -8       стена для прыжков от стены
//    0       старт: игрок, CheckpointController (его зона падения под землёй)
//    5       сыр (HealingItem)
//   10       чекпоинт
//   15       кислота (DamageSource)
//   20       дверь, ведёт на x = 25
//   30       укрытие (HidingSpot); охранник ходит между 34 и 40
//   45..48   низкий потолок: пройти можно только пригнувшись
//   50..60   яма, над ней движущаяся платформа (52.5 <-> 57.5)
//   66       платформа-батут
//   72..78   яма, над ней ломающаяся платформа (75)
//   84       верёвка
//   88..100  падает яд (PoisonGenerator)
//  110       конец уровня: устройство (SpecialInteract, сцены 1 и 4) или выход (SpecialTrigger, сцены 2 и 3)
//  113       в сценах 1 и 4 охранник концовки на y = 5; его выстрелы мимо летят к (100, 5) и (104, 8), над игроком
//  115       стена
// В сценах 1 и 2 после кат-сцены пули летят слева направо через экран (BulletGenerator при камере).
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Layer numbers for the colliders below; masks are built as bit shifts, e.g. ground 1 &lt;&lt;
    /// 6 = 64, wall 1 &lt;&lt; 7 = 128, player 1 &lt;&lt; 8 = 256.
    /// </summary>
    public const int GroundLayer = 6;
    public const int WallLayer = 7;
    public const int PlayerLayer = 8;

    /// <summary>
    /// Opening dialogue per level, read at index - 1: Level(3) gets the four town lines.
    /// </summary>
    private static readonly string[][] _lines =
    {
        new[] { "Где-то здесь спрятано устройство.", "Надо пройти мимо охраны." },
        new[] { "Опять эти мыши на моей свалке...", "Пора выбираться отсюда." },
        new[] { "Город.", "Тут полно охраны.", "Надо держаться в тени.", "Вперёд!" },
        new[] { "Последний рывок.", "Устройство где-то рядом." }
    };

    public static void Register()
    {
        // Each scene name is paired with the method that builds its objects; the four levels share
        // Level and differ only by the number passed.
        BuildSettings.Add("SampleScene", Menu);
        BuildSettings.Add("IntroducingLevel", () => Level(1));
        BuildSettings.Add("LevelScene", () => Level(2));
        BuildSettings.Add("TownLevel", () => Level(3));
        BuildSettings.Add("LastLevel", () => Level(4));
    }

    private static void Menu()
    {
        // The label text lists the method names the host's click command can call on the menu
        // script.
        GameObject front = Text("Front", "Мышь: StartGame, ChangeSettingsMenu, Exit").gameObject;
        GameObject settings = Text("Settings", "Громкость: UpdateValueUI, ChangeSettingsMenu").gameObject;
        TMP_Text volume = Text("Volume", "100");
        volume.transform.SetParent(settings.transform);
        // The settings panel, with the Volume label parented under it, starts inactive so only the
        // front menu is up.
        settings.SetActive(false);
        new GameObject("Menu").AddComponent<MenuScriptUI>().Set("_frontMenu", front).Set("_settingsMenu", settings).Set("_tmpOverall", volume);
    }

    private static void Level(int index)
    {
        // Grounds span x -10..50, 60..72 and 78..120 with their top at y = 0 (center -0.5, height
        // 1); the gaps 50..60 and 72..78 are the pits.
        Box("Ground", 20f, -0.5f, 60f, 1f, GroundLayer);
        Box("Ground", 66f, -0.5f, 12f, 1f, GroundLayer);
        Box("Ground", 99f, -0.5f, 42f, 1f, GroundLayer);
        // Walls span x -9..-8 and 115..116, from y 0 to 12.
        Box("Wall", -8.5f, 6f, 1f, 12f, WallLayer);
        Box("Wall", 115.5f, 6f, 1f, 12f, WallLayer);
        // Ceiling spans x 45..48, y 2..3. The standing collider (height 2.8, offset -0.1 at y 1.5)
        // reaches y 2.8 and hits it; the crouching one (height 1.4, offset -0.8) tops out at 1.4,
        // below 2.
        Box("Ceiling", 46.5f, 2.5f, 3f, 1f, GroundLayer);

        // At y 1.5 the player's collider bottom, 1.5 - 0.1 - 1.4 = 0, rests on the ground top.
        PlayerController player = Player(0f, 1.5f);
        var health = player.GetComponent<HealthSystem>();

        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraController>().Set("_player", player.transform);
        Child(camera, "Overlay", 0f, 0f).gameObject.AddComponent<SpriteRenderer>();

        var hud = new GameObject("HUD");
        // Starts at "4", matching the player's _maxHP of 4.
        TMP_Text hp = Text("HP", "4");
        hp.transform.SetParent(hud.transform);
        hud.AddComponent<HealthSprite>().Set("_healthSystem", health).Set("_spriteRenderer", hud.AddComponent<Image>())
            .Set("_hpBarImage", Child(hud, "Bar", 0f, 0f).gameObject.AddComponent<Image>()).Set("_text", hp)
            .Set("_hp4Sprite", Blank()).Set("_hp3Sprite", Blank()).Set("_hp2Sprite", Blank()).Set("_hp1Sprite", Blank()).Set("_hp0Sprite", Blank());

        var background = new GameObject("Background");
        background.AddComponent<SpriteRenderer>();
        background.AddComponent<ParallaxBackground>();

        var fader = new GameObject("SceneFader");
        fader.AddComponent<SceneFader>().Set("_fadePanel", fader.AddComponent<CanvasGroup>());

        // Trigger 400 wide and 10 high; with offset -21.5 its center is at y -20, so it covers x
        // -200..200, y -25..-15, below every pit.
        GameObject zone = Box("CheckpointController", 0f, 1.5f, 400f, 10f, 0, true);
        zone.GetComponent<BoxCollider2D>().offset = new Vector2(0f, -21.5f);
        var checkpointUI = new GameObject("CheckpointUI");
        checkpointUI.AddComponent<CanvasGroup>();
        var controller = zone.AddComponent<CheckpointController>().Set("_player", player.transform).Set("_fallSound", Clip("fall"))
            .Set("_checkpointUI", checkpointUI.AddComponent<CheckpointUI>().Set("_chekpointSource", Source(checkpointUI, "checkpoint")));
        Box("Checkpoint", 10f, 1.5f, 1f, 3f, 0, true).AddComponent<Checkpoint>().Set("_controller", controller);

        Box("Cheese", 5f, 0.5f, 1f, 1f, 0, true).AddComponent<HealingItem>();
        Box("Acid", 15f, 0.25f, 2f, 0.5f, 0, true).AddComponent<DamageSource>()
            .Set("_damage", 1f).Set("_type", DamageSource.DamageType.Acid).Set("_acidSound", Clip("acid"));

        GameObject door = Box("Door", 20f, 1.5f, 1f, 3f, 0, true);
        // _tpLocation is set to (25, 1.5), five units past the door at x 20.
        door.AddComponent<Door>().Set("_interactUI", Text("DoorPrompt", "E: открыть дверь").gameObject)
            .Set("_tpLocation", new Vector2(25f, 1.5f)).Set("_doorOpenSound", Source(door, "door"));

        // One bullet prefab is shared by the guard, the camera's BulletGenerator and the end
        // cutscene.
        GameObject bullet = BulletPrefab();
        var spot = Box("HidingSpot", 30f, 1.5f, 1f, 3f, 0, true).AddComponent<HidingSpot>()
            .Set("_hidePromptUI", Text("HidePrompt", "E: спрятаться").gameObject);
        NPC guard = Guard(37f, Point("GuardA", 34f, 1.5f), Point("GuardB", 40f, 1.5f), bullet);
        // The hiding spot's enter and exit events are wired to this guard's handlers, the link
        // that a scene file would hold.
        spot.OnPlayerEnter.AddListener(guard.HandleHideIn);
        spot.OnPlayerExit.AddListener(guard.HandleHideExit);

        // Platform top sits at y 0, level with the ground, and its points 52.5 and 57.5 lie inside
        // the 50..60 pit, with 1 s set as the wait at each point.
        Box("MovingPlatform", 52.5f, -0.25f, 3f, 0.5f, GroundLayer).AddComponent<MovingPlatform>()
            .Set("_pointA", Point("PlatformA", 52.5f, -0.25f)).Set("_pointB", Point("PlatformB", 57.5f, -0.25f)).Set("_waitTimeAtPoints", 1f);
        Box("BouncePlatform", 66f, 0.25f, 3f, 0.5f, GroundLayer).AddComponent<BouncePlatform>();
        // Sits in the 72..78 pit with its top at y 0.
        GameObject breaking = Box("BreakingPlatform", 75f, -0.25f, 3f, 0.5f, GroundLayer);
        breaking.AddComponent<SpriteRenderer>();
        breaking.AddComponent<BreakingPlatform>().Set("_timeForBreak", 1f).Set("_timeForRecovery", 3f);
        // Rope trigger spans y 0..12 and is given the player's body, not its own.
        Box("Rope", 84f, 6f, 1f, 12f, 0, true).AddComponent<RopeController>()
            .Set("_rb", player.GetComponent<Rigidbody2D>()).Set("_climbSpeed", 3f);

        // Poison template at the origin: a Bullet with an acid DamageSource, handed as prefab to
        // the generator whose start and end points are (88, 12) and (100, 12).
        GameObject poison = Box("Poison", 0f, 0f, 0.3f, 0.6f, 0, true);
        poison.AddComponent<Bullet>();
        poison.AddComponent<DamageSource>().Set("_damage", 1f).Set("_type", DamageSource.DamageType.Acid).Set("_acidSound", Clip("acid"));
        new GameObject("PoisonGenerator").AddComponent<PoisonGenerator>().Set("_reloadTime", 1.5f).Set("_poisonPrefab", poison.AsPrefab())
            .Set("_playerTransform", player.transform).Set("_startTransform", Point("PoisonStart", 88f, 12f)).Set("_endTransform", Point("PoisonEnd", 100f, 12f));

        // Only scenes 1 and 2 get a BulletGenerator, on a camera child at the camera's own
        // position.
        if (index <= 2)
        {
            Transform start = Child(camera, "BulletGenerator", 0f, 0f);
            // The last Set returns the component, so enabled = false switches the generator off;
            // Frames.Step does not call Start on a disabled script.
            start.gameObject.AddComponent<BulletGenerator>().Set("_reloadTime", 5f).Set("_bulletPrefab", bullet).Set("_playerTransform", player.transform)
                .Set("_startTransform", start).Set("_warningSound", Clip("warning")).Set("_shootSound", Clip("shot")).enabled = false;
        }

        GameObject end = Box("LevelEnd", 110f, 1.5f, 2f, 3f, 0, true);
        // Scenes 1 and 4 end at an interactable device; 2 and 3 end at a trigger whose next scene
        // is TownLevel from 2 and LastLevel from 3.
        if (index == 1 || index == 4)
            end.AddComponent<SpecialInteract>().Set("_interactUI", Text("EndPrompt", "E: взять устройство").gameObject).Set("_specialSound", Source(end, "special"));
        else
            end.AddComponent<SpecialTrigger>().Set("_specialSound", Source(end, "special")).Set("_nextSceneName", index == 2 ? "TownLevel" : "LastLevel");

        Cutscene(index, hud, bullet);
    }

    // Кат-сцена уровня: то, что читает её case для этого индекса
    private static void Cutscene(int index, GameObject hud, GameObject bullet)
    {
        TextMeshProUGUI dialogue = Text("Dialogue", "");
        dialogue.gameObject.SetActive(false);
        var cutscene = new GameObject("CutsceneManager");
        cutscene.transform.position = new Vector3(5f, 0f, 0f);
        // index must be 1..4, or _lines[index - 1] throws; test points sit at x 3, 6, 8 and 10 at
        // the player's height.
        var manager = cutscene.AddComponent<CutsceneManager>().Set("_dialoguePanel", dialogue.gameObject).Set("_dialogueText", dialogue)
            .Set("_UIelems", new[] { hud }).Set("_typingSound", Source(cutscene, "typing"))
            .Set("_otherSounds", new[] { Clip("device"), Clip("alarm") }).Set("_dialogueLines", Lines(_lines[index - 1]))
            .Set("_testPoint", Point("TestPoint", 3f, 1.5f).gameObject)
            .Set("_testPoints", new[] { Point("Point0", 3f, 1.5f).gameObject, Point("Point1", 6f, 1.5f).gameObject, Point("Point2", 8f, 1.5f).gameObject, Point("Point3", 10f, 1.5f).gameObject });

        if (index == 2)
        {
            // Only scene 2 has this child; local (2, 1.5) under the manager at x 5 puts it at
            // world (7, 1.5).
            GameObject ded = Child(cutscene, "Ded", 2f, 1.5f).gameObject;
            ded.AddComponent<Animator>();
            Source(ded, "ded");
        }

        if (index == 1 || index == 4)
        {
            // Охранник концовки выше устройства, его выстрелы мимо идут над игроком; в сцене 4 его никто не показывает, он там с начала
            GameObject npc = Point("EndNPC", 113f, 5f).gameObject;
            Source(npc, "hey");
            // Active only in scene 4; in scene 1 it starts hidden.
            npc.SetActive(index == 4);
            manager.Set("_secondaryDialogueLines", Lines(new[] { "Эй! Кто здесь?", "Держи вора!" })).Set("_endSimpleCutsceneNPC", npc)
                .Set("_particleSystem", new GameObject("Particles").AddComponent<ParticleSystem>()).Set("_bulletPrefab", bullet).Set("_endSource", Clip("shot"))
                .Set("_missPoints", new[] { Point("Miss0", 100f, 5f).gameObject, Point("Miss1", 104f, 8f).gameObject });
        }
    }

    public static PlayerController Player(float x, float y)
    {
        GameObject player = Box("Player", x, y, 1f, 2.8f, PlayerLayer);
        player.tag = "Player";
        player.GetComponent<BoxCollider2D>().offset = new Vector2(0f, -0.1f);
        var body = player.AddComponent<Rigidbody2D>();
        body.gravityScale = 4f;
        body.constraints = RigidbodyConstraints2D.FreezeRotation;
        var audio = player.AddComponent<PlayerAudio>();
        // Each named audio field gets its own source with a silent clip named after the field.
        foreach (var source in new[] { "_stepSource1", "_stepSource2", "_jumpSoundSource1", "_jumpSoundSource2", "_jumpSoundSource3", "_hitSoundSource1", "_hitSoundSource2", "_hitSoundSource3" })
            audio.Set(source, Source(player, source));
        player.AddComponent<HealthSystem>().Set("_maxHP", 4f).Set("_secondsOfInvincibility", 1f).Set("_playerAudio", audio);
        player.AddComponent<SpriteRenderer>();
        var animator = player.AddComponent<Animator>();
        // While isMoving is on, PlayStepSound is sent about every 0.3 s: one second of walking
        // gives 3 calls.
        animator.AddEvent("isMoving", 0.3f, "PlayStepSound");
        // Stand and crouch collider values agree with the box above (size 1 by 2.8, offset -0.1);
        // wall checks sit 0.6 to either side, just past the half-width 0.5.
        return player.AddComponent<PlayerController>().Set("_rb", body).Set("_animator", animator).Set("_playerAudio", audio)
            .Set("_speed", 5f).Set("_jumpForce", 14f).Set("_wallSlideTime", 1f)
            .Set("_groundLayer", (LayerMask)(1 << GroundLayer)).Set("_wallLayer", (LayerMask)(1 << WallLayer))
            .Set("_standColliderSize", new Vector2(1f, 2.8f)).Set("_standColliderOffset", new Vector2(0f, -0.1f))
            .Set("_crouchColliderSize", new Vector2(1f, 1.4f)).Set("_crouchColliderOffset", new Vector2(0f, -0.8f))
            .Set("_wallCheckLeft", Child(player, "WallCheckLeft", -0.6f, 0f)).Set("_wallCheckRight", Child(player, "WallCheckRight", 0.6f, 0f));
    }

    public static NPC Guard(float x, Transform pointA, Transform pointB, GameObject bullet)
    {
        GameObject guard = Point("Guard", x, 1.5f).gameObject;
        // The guard is built from Point, so it has no collider; freezing Y keeps gravity from
        // pulling it below y 1.5.
        guard.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionY;
        guard.AddComponent<Animator>();
        guard.AddComponent<SpriteRenderer>();
        // Sight is blocked by ground, wall and player layers: 64 | 128 | 256 = 448.
        return guard.AddComponent<NPC>().Set("_pointA", pointA).Set("_pointB", pointB).Set("_bulletPrefab", bullet).Set("audioShoot", Clip("shot"))
            .Set("_eyesPosition", Child(guard, "Eyes", 0.3f, 0.8f)).Set("_firePoint", Child(guard, "FirePoint", 0.6f, 0.5f))
            .Set("_obstacleLayer", (LayerMask)(1 << GroundLayer | 1 << WallLayer | 1 << PlayerLayer));
    }

    public static GameObject BulletPrefab()
    {
        GameObject bullet = Box("Bullet", 0f, 0f, 0.4f, 0.2f, 0, true);
        bullet.AddComponent<Bullet>();
        bullet.AddComponent<Animator>();
        bullet.AddComponent<DamageSource>().Set("_damage", 1f).Set("_physicalSound", Clip("hit"));
        return bullet.AsPrefab();
    }

    /// <summary>
    /// Builds a GameObject whose collider is centered on (x, y) with the given size; layer 0 and a
    /// solid collider unless told otherwise.
    /// </summary>
    public static GameObject Box(string name, float x, float y, float width, float height, int layer = 0, bool trigger = false)
    {
        GameObject box = Point(name, x, y).gameObject;
        box.layer = layer;
        var collider = box.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(width, height);
        collider.isTrigger = trigger;
        return box;
    }

    public static Transform Point(string name, float x, float y)
    {
        var point = new GameObject(name).transform;
        point.position = new Vector3(x, y, 0f);
        return point;
    }

    /// <summary>
    /// 44100 samples at 44100 Hz make a one-second clip.
    /// </summary>
    public static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

    // Источник звука с беззвучным клипом, как в файле сцены
    public static AudioSource Source(GameObject owner, string clip)
    {
        var source = owner.AddComponent<AudioSource>();
        source.clip = Clip(clip);
        return source;
    }

    public static Sprite Blank() => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);

    private static Transform Child(GameObject parent, string name, float x, float y)
    {
        Transform child = Point(name, 0f, 0f);
        child.SetParent(parent.transform);
        // The child is parented before localPosition is set, so (x, y) is relative to the parent:
        // WallCheckLeft on the player at (0, 1.5) lands at (-0.6, 1.5).
        child.localPosition = new Vector3(x, y, 0f);
        return child;
    }

    private static TextMeshProUGUI Text(string name, string text)
    {
        // Labels are standalone objects, not under any canvas.
        var label = new GameObject(name).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    private static DialogueLine[] Lines(string[] texts)
    {
        // Each text becomes a DialogueLine with only text set.
        var lines = new DialogueLine[texts.Length];
        for (int i = 0; i < texts.Length; i++)
            lines[i] = new DialogueLine { text = texts[i] };
        return lines;
    }
}
