/*
 * Checks the main menu, the health system with its HUD, and the scene fader. The menu and fader
 * tests register empty scenes in BuildSettings, so loads resolve by name and index. The health
 * tests start from a player at 4 HP and drive TakeDamage, Heal and SetCurrentHP directly. Frames
 * runs between calls let invincibility and blink timers run out. Respawns are checked through a
 * CheckpointController wired to the player's transform.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuAndHealthTests : SceneTest
{
    [Fact]
    public void MenuSwapsPanelsShowsVolumeStartsGameAndQuits()
    {
        // Registration order gives SampleScene index 0 and IntroducingLevel index 1, which
        // StartGame must load.
        BuildSettings.Add("SampleScene", () => { });
        BuildSettings.Add("IntroducingLevel", () => { });
        var front = new GameObject("Front");
        var settings = new GameObject("Settings");
        settings.SetActive(false);
        var volume = new GameObject("Volume").AddComponent<TextMeshProUGUI>();
        var menu = new GameObject("Menu").AddComponent<MenuScriptUI>()
            .Set("_frontMenu", front).Set("_settingsMenu", settings).Set("_tmpOverall", volume);
        bool quit = false;
        System.Action onQuit = () => quit = true;
        // Application.quitting is static, so the handler is removed again to keep it out of later
        // tests.
        Application.quitting += onQuit;

        menu.ChangeSettingsMenu();
        // 0.5 must be shown as the whole percentage 50.
        menu.UpdateValueUI(0.5f);
        menu.StartGame();
        Frames.Step();
        menu.Exit();
        Application.quitting -= onQuit;

        Assert.True(settings.activeSelf);
        Assert.False(front.activeSelf);
        Assert.Equal("50", volume.text);
        Assert.Equal("IntroducingLevel", SceneManager.GetActiveScene().name);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.True(quit);
    }

    [Fact]
    public void DamageWaitsOutInvincibilityAndKillsOnce()
    {
        HealthSystem health = Player().GetComponent<HealthSystem>();
        int deaths = 0;
        float reported = 0f;
        health.OnDead.AddListener(() => deaths++);
        health.OnHealthChange.AddListener(hp => reported = hp);
        Frames.Step();

        // From 4 HP one hit reports 3 through OnHealthChange and plays exactly one sound, while a
        // second hit in the same instant is ignored.
        health.TakeDamage(1f);
        Assert.Equal(3f, reported);
        Assert.Single(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying);
        health.TakeDamage(1f);
        Assert.Equal(3f, health.GetCurrentHP());

        // Each 1 s wait outlasts the invincibility, so the three looped hits take HP 3 to 2 to 1
        // to 0. The extra hit after death must not raise OnDead again.
        for (int i = 0; i < 3; i++)
        {
            Frames.Run(1f);
            health.TakeDamage(1f);
        }
        Frames.Run(1f);
        health.TakeDamage(1f);

        Assert.Equal(0f, health.GetCurrentHP());
        Assert.True(health.IsDead);
        Assert.Equal(1, deaths);
    }

    [Fact]
    public void HealStopsAtMax()
    {
        HealthSystem health = Player().GetComponent<HealthSystem>();
        Frames.Step();
        // 4 - 2 = 2, healing 1 gives 3, and healing 5 stops at the maximum of 4.
        health.TakeDamage(2f);

        health.Heal(1f);
        Assert.Equal(3f, health.GetCurrentHP());
        health.Heal(5f);
        Assert.Equal(4f, health.GetCurrentHP());
    }

    [Fact]
    public void DeathRestoresFourHpAtTheStartThenAtTheLastCheckpoint()
    {
        HealthSystem health = Player(3f).GetComponent<HealthSystem>();
        new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var controller = new GameObject("Checkpoints").AddComponent<CheckpointController>().Set("_player", health.transform);
        var checkpoint = new GameObject("Checkpoint").AddComponent<Checkpoint>();
        checkpoint.transform.position = new Vector3(10f, 2f, 0f);
        Frames.Step();
        // The player started at x = 3, but with no checkpoint reached the respawn after 4 damage
        // puts him at x = 0.
        health.TakeDamage(4f);
        Assert.Equal(0f, health.transform.position.x);

        // 1.1 s passes the invincibility that would otherwise swallow the next hit.
        Frames.Run(1.1f);
        controller.OnCheckpointReached(checkpoint);

        // After the checkpoint at (10, 2) is reached, a killing hit restores 4 HP, clears IsDead
        // and moves the player to x = 10.
        health.TakeDamage(4f);

        Assert.Equal(4f, health.GetCurrentHP());
        Assert.False(health.IsDead);
        Assert.Equal(10f, health.transform.position.x);
    }

    [Fact]
    public void HudShowsSpriteAndTextPerHpAndBlinksRedAtOne()
    {
        HealthSystem health = Player().GetComponent<HealthSystem>();
        // Index n of the array is the sprite for n HP, so sprites[hp] is checked for each value.
        var sprites = new[] { Scenes.Blank(), Scenes.Blank(), Scenes.Blank(), Scenes.Blank(), Scenes.Blank() };
        var hud = new GameObject("HUD");
        var image = hud.AddComponent<Image>();
        var bar = new GameObject("Bar").AddComponent<Image>();
        var text = hud.AddComponent<TextMeshProUGUI>();
        hud.AddComponent<HealthSprite>().Set("_healthSystem", health).Set("_spriteRenderer", image).Set("_hpBarImage", bar).Set("_text", text)
            .Set("_hp0Sprite", sprites[0]).Set("_hp1Sprite", sprites[1]).Set("_hp2Sprite", sprites[2]).Set("_hp3Sprite", sprites[3]).Set("_hp4Sprite", sprites[4]);
        Frames.Step();

        health.TakeDamage(1f);
        Assert.Same(sprites[3], image.sprite);
        Assert.Equal("3", text.text);
        foreach (int hp in new[] { 4, 2, 0 })
        {
            // SetCurrentHP must update both sprite and number at once, with no frame stepped.
            health.SetCurrentHP(hp);
            Assert.Same(sprites[hp], image.sprite);
            Assert.Equal(hp.ToString(), text.text);
        }

        // At 1 HP the bar blinks red: after 0.5 s its green channel is near zero.
        health.SetCurrentHP(1f);
        Frames.Run(0.5f);
        Assert.Same(sprites[1], image.sprite);
        Assert.True(bar.color.g < 0.1f);

        // Back at 2 HP the blink stops and within 0.3 s the bar is plain white.
        health.SetCurrentHP(2f);
        Frames.Run(0.3f);
        Assert.Equal(Color.white, bar.color);
    }

    [Fact]
    public void FaderKeepsOneInstanceAndLoadsTheSceneAfterTheFade()
    {
        BuildSettings.Add("SampleScene", () => { });
        BuildSettings.Add("LevelScene", () => { });
        var panel = new GameObject("Panel").AddComponent<CanvasGroup>();
        var fader = new GameObject("Fader").AddComponent<SceneFader>().Set("_fadePanel", panel).Set("_fadeDuration", 1f);
        var second = new GameObject("Fader 2");
        // The second fader is created after the first, so it is the one that must be removed.
        second.AddComponent<SceneFader>();
        Frames.Step();
        Assert.Same(fader, SceneFader.Instance);
        // == null is how Unity reports a destroyed object.
        Assert.True(second == null);

        // With a 1 s fade, alpha is near 0.5 halfway and nothing is loaded yet, so the active
        // scene name is still empty.
        fader.FadeToScene("LevelScene");
        Frames.Run(0.5f);
        Assert.InRange(panel.alpha, 0.45f, 0.55f);
        Assert.Equal("", SceneManager.GetActiveScene().name);

        // After 1.1 s the panel is opaque, LevelScene is active and Instance reads as null.
        Frames.Run(0.6f);
        Assert.Equal(1f, panel.alpha);
        Assert.Equal("LevelScene", SceneManager.GetActiveScene().name);
        Assert.True(SceneFader.Instance == null);
    }
}
