/*
 * Loads the game's own scenes, registered by Scenes.Register, and plays through cutscenes, level
 * endings and the player's sound sources. The cutscene test steps 1500 frames, recording every
 * text the Dialogue object shows. It then checks that control, HUD, camera and bullet generator
 * were handed back. PlayerAtTheEnd does the shared setup of the ending tests: it runs 30 s of
 * play, moves the player to the exit x and steps once.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Уровни из списка сборки хоста
public class LevelTests : SceneTest
{
    [Theory]
    [InlineData("IntroducingLevel", "Надо пройти мимо охраны.", true)]
    [InlineData("LevelScene", "Пора выбираться отсюда.", true)]
    [InlineData("TownLevel", "Вперёд!", false)]
    [InlineData("LastLevel", "Устройство где-то рядом.", false)]
    public void CutsceneTypesItsLinesThenGivesControlBackAtTheStart(string scene, string lastLine, bool bulletsOn)
    {
        Scenes.Register();
        SceneManager.LoadScene(scene);
        Frames.Step();
        // Passing true also searches inactive objects.
        TextMeshProUGUI dialogue = Object.FindObjectsOfType<TextMeshProUGUI>(true).Single(t => t.name == "Dialogue");
        Assert.Null(GameObject.Find("HUD"));
        // Every distinct text is collected, so both partial and complete lines can be checked; the
        // typing sound needs to play on only one of the frames.
        var typed = new HashSet<string>();
        bool typingSound = false;
        for (int i = 0; i < 1500; i++)
        {
            Frames.Step();
            typed.Add(dialogue.text);
            typingSound |= GameObject.Find("CutsceneManager").GetComponent<AudioSource>().isPlaying;
        }

        PlayerController player = Object.FindObjectOfType<PlayerController>();
        Assert.Contains(lastLine, typed);
        // The first letter alone proves that the line was typed character by character and not set
        // at once.
        Assert.Contains(lastLine.Substring(0, 1), typed);
        Assert.True(typingSound);
        Assert.NotNull(GameObject.Find("HUD"));
        Assert.False(dialogue.gameObject.activeSelf);
        Assert.True(Camera.main.GetComponentInChildren<SpriteRenderer>().enabled);
        Assert.True(player.GetBoolControl());
        // When control returns, the player must stand exactly at the CheckpointController's
        // position.
        Assert.Equal(Object.FindObjectOfType<CheckpointController>().transform.position, player.transform.position);
        Assert.True(Camera.main.GetComponent<CameraController>().enabled);
        // Passing true also finds an inactive generator; in a scene with none, ?? false counts it
        // as off, matching the false rows.
        Assert.Equal(bulletsOn, Object.FindObjectOfType<BulletGenerator>(true)?.enabled ?? false);
    }

    [Theory]
    [InlineData("IntroducingLevel", "LevelScene")]
    [InlineData("LevelScene", "TownLevel")]
    public void TheEndOfALevelFadesToTheNextScene(string scene, string next)
    {
        // Interacting at x = 110 ends the level; 20 s covers the fade and the load.
        PlayerAtTheEnd(scene, 110f).OnInteract(Performed());
        Frames.Run(20f);

        Assert.Equal(next, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheLastEndingShootsPastThePlayerAndFadesToTheMenu()
    {
        PlayerController player = PlayerAtTheEnd("LastLevel", 111f);
        int hits = 0;
        // Counts every health change, so any bullet hitting the player would show.
        player.GetComponent<HealthSystem>().OnHealthChange.AddListener(_ => hits++);

        player.OnInteract(Performed());
        Frames.Run(4f);
        // Within 4 s a bullet facing left must exist; the zero hit count later shows that none
        // struck the player.
        Assert.Contains(Object.FindObjectsOfType<Bullet>(), b => b.transform.right.x < 0f);
        Frames.Run(16f);

        Assert.Equal("SampleScene", SceneManager.GetActiveScene().name);
        Assert.Equal(0, hits);
    }

    private static PlayerController PlayerAtTheEnd(string scene, float x)
    {
        Scenes.Register();
        SceneManager.LoadScene(scene);
        // 30 s of play before the player is placed at the exit and one step lets the triggers
        // there react.
        Frames.Run(30f);
        PlayerController player = Object.FindObjectOfType<PlayerController>();
        player.transform.position = new Vector3(x, 1.5f, 0f);
        Frames.Step();
        return player;
    }

    [Fact]
    public void PlayerAudioPlaysAStepAJumpAndAHitSource()
    {
        Ground();
        PlayerController player = Player();
        // Sources are read by position: the first two for steps, the next three for jumps and the
        // rest for hits.
        AudioSource[] sources = Object.FindObjectsOfType<AudioSource>();
        Frames.Step();

        player.OnMove(Performed(new Vector2(1f, 0f)));
        Frames.Run(0.5f);
        // Half a second of walking must sound a step source and no jump or hit source.
        Assert.Contains(sources.Take(2), s => s.isPlaying);
        Assert.DoesNotContain(sources.Skip(2), s => s.isPlaying);

        player.OnJump(Performed());
        Frames.Step();
        Assert.Contains(sources.Skip(2).Take(3), s => s.isPlaying);

        // Damage is applied with no frame step, so a hit source must start at once.
        player.GetComponent<HealthSystem>().TakeDamage(1f);
        Assert.Contains(sources.Skip(5), s => s.isPlaying);
    }

    [Fact]
    public void JumpAndHitSoundsAreEachPickedAThirdOfTheTime()
    {
        PlayerAudio audio = Player().GetComponent<PlayerAudio>();
        AudioSource[] sources = Object.FindObjectsOfType<AudioSource>();
        int[] played = new int[sources.Length];
        // 300 rounds of one jump and one hit; each of these sources should play about 300 / 3 =
        // 100 times, and 60 to 140 is accepted.
        for (int i = 0; i < 300; i++)
        {
            audio.PlayJumpSound();
            audio.PlayHitSound();
            for (int s = 0; s < sources.Length; s++)
                played[s] += sources[s].isPlaying ? 1 : 0;
            Frames.Run(1.1f);
        }
        Assert.All(played.Skip(2), count => Assert.InRange(count, 60, 140));
    }
}
