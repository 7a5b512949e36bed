using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Общий помощник тестов: пустой мир перед каждым тестом и объекты, собранные как в сцене
public abstract class SceneTest
{
    protected const int GroundLayer = 6;
    protected const int WallLayer = 7;

    protected SceneTest()
    {
        Frames.Reset();
    }

    protected static AudioClip Clip() => AudioClip.Create("clip", 44100, 1, 44100, false);

    protected static Sprite Blank() => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);

    protected static InputAction.CallbackContext Performed(object value = null) => new InputAction().Trigger(InputActionPhase.Performed, value);

    protected static InputAction.CallbackContext Canceled() => new InputAction().Trigger(InputActionPhase.Canceled);

    protected static GameObject Box(string name, float x, float y, float width, float height, int layer = 0, bool trigger = false)
    {
        var box = new GameObject(name) { layer = layer };
        box.transform.position = new Vector3(x, y, 0f);
        var collider = box.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(width, height);
        collider.isTrigger = trigger;
        return box;
    }

    protected static GameObject Ground() => Box("Ground", 0f, -0.5f, 200f, 1f, GroundLayer);

    // Игрок, как в сцене: стоит на земле при y = 1.5
    protected static PlayerController Player(float x = 0f, float y = 1.5f)
    {
        GameObject player = Box("Player", x, y, 1f, 2.8f, 8);
        player.tag = "Player";
        player.GetComponent<BoxCollider2D>().offset = new Vector2(0f, -0.1f);
        var body = player.AddComponent<Rigidbody2D>();
        body.gravityScale = 4f;
        var audio = player.AddComponent<PlayerAudio>();
        foreach (var source in new[] { "_stepSource1", "_stepSource2", "_jumpSoundSource1", "_jumpSoundSource2", "_jumpSoundSource3", "_hitSoundSource1", "_hitSoundSource2", "_hitSoundSource3" })
            audio.Set(source, player.AddComponent<AudioSource>());
        player.AddComponent<HealthSystem>().Set("_maxHP", 4f).Set("_secondsOfInvincibility", 1f).Set("_playerAudio", audio);
        player.AddComponent<SpriteRenderer>();
        return player.AddComponent<PlayerController>().Set("_rb", body).Set("_animator", player.AddComponent<Animator>()).Set("_playerAudio", audio)
            .Set("_speed", 5f).Set("_jumpForce", 14f).Set("_wallSlideTime", 1f).Set("_groundLayer", (LayerMask)(1 << GroundLayer)).Set("_wallLayer", (LayerMask)(1 << WallLayer))
            .Set("_standColliderSize", new Vector2(1f, 2.8f)).Set("_standColliderOffset", new Vector2(0f, -0.1f))
            .Set("_crouchColliderSize", new Vector2(1f, 1.4f)).Set("_crouchColliderOffset", new Vector2(0f, -0.8f))
            .Set("_wallCheckLeft", Child(player, -0.6f)).Set("_wallCheckRight", Child(player, 0.6f));
    }

    // Охранник без точек патруля, смотрит вправо
    protected static NPC Guard(float x)
    {
        var guard = new GameObject("Guard");
        guard.transform.position = new Vector3(x, 1.5f, 0f);
        guard.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionY;
        guard.AddComponent<Animator>();
        return guard.AddComponent<NPC>().Set("_eyesPosition", Child(guard, 0f)).Set("_firePoint", Child(guard, 0.5f))
            .Set("_obstacleLayer", (LayerMask)(1 << GroundLayer | 1 << WallLayer | 1 << 8)).Set("_detectionDelay", 0.1f);
    }

    private static Transform Child(GameObject parent, float x)
    {
        var child = new GameObject("Child").transform;
        child.position = parent.transform.position + new Vector3(x, 0f, 0f);
        child.SetParent(parent.transform);
        return child;
    }
}
