using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Общий помощник тестов: пустой мир перед каждым тестом и объекты, собранные как в сцене
public abstract class SceneTest
{
    protected SceneTest()
    {
        Frames.Reset();
    }

    protected static AudioClip Clip() => AudioClip.Create("clip", 44100, 1, 44100, false);

    protected static Sprite Blank() => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);

    protected static HealthSystem Player()
    {
        var player = new GameObject("Player") { tag = "Player" };
        var audio = player.AddComponent<PlayerAudio>();
        foreach (var source in new[] { "_stepSource1", "_stepSource2", "_jumpSoundSource1", "_jumpSoundSource2", "_jumpSoundSource3", "_hitSoundSource1", "_hitSoundSource2", "_hitSoundSource3" })
            audio.Set(source, player.AddComponent<AudioSource>());
        return player.AddComponent<HealthSystem>().Set("_maxHP", 4f).Set("_secondsOfInvincibility", 1f).Set("_playerAudio", audio);
    }
}
