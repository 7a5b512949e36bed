/*
 * Covers the level objects the player meets: damage sources, healing items, checkpoints and falls,
 * moving, bounce and breaking platforms, and ropes. Each test builds the objects with Box and sets
 * their serialized fields with Set. It then places the player, runs frames and checks HP,
 * positions, collider and renderer states or whether objects still exist. Hits are spaced by more
 * than a second so that invincibility does not block them.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class WorldTests : SceneTest
{
    [Fact]
    public void HazardsCostTheirDamageWithTheirSoundAndABulletGoes()
    {
        HealthSystem health = Player().GetComponent<HealthSystem>();
        Ground();
        AudioClip acid = Scenes.Clip("clip");
        // Acid overlapping the player takes 1 of 4 HP on the first step and plays its acid clip on
        // an object named One shot audio.
        Box("Acid", 0f, 1f, 1f, 1f, 0, true).AddComponent<DamageSource>().Set("_damage", 1f).Set("_type", DamageSource.DamageType.Acid).Set("_acidSound", acid);
        Frames.Step();
        Assert.Equal(3f, health.GetCurrentHP());
        Assert.Same(acid, GameObject.Find("One shot audio").GetComponent<AudioSource>().clip);

        // Waits past invincibility before the bullet hit.
        Frames.Run(1.1f);
        GameObject bullet = Box("Bullet", 0f, 1.5f, 0.2f, 0.2f, 0, true);
        bullet.AddComponent<Bullet>();
        bullet.AddComponent<Animator>();
        // A bullet with a DamageSource takes one more HP and sets its Animator's isHit flag.
        bullet.AddComponent<DamageSource>().Set("_damage", 1f).Set("_physicalSound", Scenes.Clip("clip"));
        Frames.Step();
        Assert.Equal(2f, health.GetCurrentHP());
        Assert.True(bullet.GetComponent<Animator>().GetBool("isHit"));
        // Within 0.4 s the bullet object is destroyed.
        Frames.Run(0.4f);
        Assert.True(bullet == null);
    }

    [Fact]
    public void HealingItemStaysAtFullHpAndHealsAndGoesOtherwise()
    {
        HealthSystem health = Player().GetComponent<HealthSystem>();
        GameObject first = Box("Cheese", 0f, 1f, 1f, 1f, 0, true);
        first.AddComponent<HealingItem>();
        // At full HP the cheese is left in place.
        Frames.Step();
        Assert.False(first == null);

        // At 2 HP a new cheese brings the player back to 4 and is destroyed.
        health.TakeDamage(2f);
        GameObject second = Box("Cheese", 0f, 1f, 1f, 1f, 0, true);
        second.AddComponent<HealingItem>();
        Frames.Step();
        Assert.Equal(4f, health.GetCurrentHP());
        Assert.True(second == null);
    }

    [Fact]
    public void CheckpointShowsItsMessageAndAFallRespawnsThereForOneHp()
    {
        PlayerController player = Player();
        Ground();
        new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var ui = new GameObject("CheckpointUI");
        var group = ui.AddComponent<CanvasGroup>();
        var sound = Scenes.Source(ui, "checkpoint");
        GameObject zone = Box("Checkpoints", -5f, 1.5f, 200f, 10f, 0, true);
        // The 200 by 10 trigger is moved 20 down, to a band centred at y = -18.5 that serves as
        // the fall zone below the ground.
        zone.GetComponent<BoxCollider2D>().offset = new Vector2(0f, -20f);
        var controller = zone.AddComponent<CheckpointController>()
            .Set("_checkpointUI", ui.AddComponent<CheckpointUI>().Set("_chekpointSource", sound)).Set("_player", player.transform).Set("_fallSound", Scenes.Clip("clip"));
        // Checkpoint at x = 3, tied to this controller.
        Box("Checkpoint", 3f, 1.5f, 1f, 3f, 0, true).AddComponent<Checkpoint>().Set("_controller", controller);
        Frames.Step();
        // The checkpoint message starts hidden.
        Assert.Equal(0f, group.alpha);

        // Stepping onto the checkpoint shows the message within 0.6 s with its sound; 2.6 s later
        // it has faded back to 0.
        player.transform.position = new Vector3(3f, 1.5f, 0f);
        Frames.Run(0.6f);
        Assert.Equal(1f, group.alpha);
        Assert.True(sound.isPlaying);
        Frames.Run(2.6f);
        Assert.Equal(0f, group.alpha);

        // Falling into the zone at (8, -20) costs one HP, 4 to 3, and respawns the player at the
        // checkpoint's x = 3.
        player.transform.position = new Vector3(8f, -20f, 0f);
        Frames.Step();
        Assert.Equal(3f, player.GetComponent<HealthSystem>().GetCurrentHP());
        Assert.Equal(3f, player.transform.position.x);
    }

    [Fact]
    public void MovingPlatformGoesToBAndBackWaitingAndCarriesThePlayer()
    {
        GameObject platform = Box("Platform", 0f, 0f, 3f, 0.5f, Scenes.GroundLayer);
        var pointB = new GameObject("B").transform;
        pointB.position = new Vector3(4f, 0f, 0f);
        // The platform travels from A at the origin to B at x = 4 and pauses 0.5 s at each end.
        platform.AddComponent<MovingPlatform>().Set("_pointA", new GameObject("A").transform).Set("_pointB", pointB).Set("_waitTimeAtPoints", 0.5f);
        PlayerController player = Player(0f, 1.75f);

        // After 2.3 s both platform and player are at 4, to one decimal; after 2.3 s more both are
        // back at 0, so the player is carried both ways.
        Frames.Run(2.3f);
        Assert.Equal(4f, platform.transform.position.x, 1);
        Assert.Equal(4f, player.transform.position.x, 1);

        Frames.Run(2.3f);
        Assert.Equal(0f, platform.transform.position.x, 1);
        Assert.Equal(0f, player.transform.position.x, 1);
    }

    [Fact]
    public void BouncePlatformThrowsThePlayerUpAtItsForce()
    {
        // Player dropped from y = 3 onto a bounce platform with force 15; one of the first 30
        // steps must read an upward velocity of exactly 15.
        Box("Bounce", 0f, 0f, 3f, 0.5f, Scenes.GroundLayer).AddComponent<BouncePlatform>().Set("_bounceForce", 15f);
        var body = Player(0f, 3f).GetComponent<Rigidbody2D>();
        var velocities = new List<float>();

        for (int i = 0; i < 30; i++)
        {
            Frames.Step();
            velocities.Add(body.linearVelocity.y);
        }

        Assert.Contains(15f, velocities);
    }

    [Fact]
    public void BreakingPlatformBreaksAfterItsTimeAndComesBack()
    {
        GameObject platform = Box("Breaking", 0f, 0f, 3f, 0.5f, Scenes.GroundLayer);
        var sprite = platform.AddComponent<SpriteRenderer>();
        // Break time 0.5 and recovery 1: the collider is still on at 0.4 s and off at 0.6 s with
        // the sprite hidden. Both are back by 1.6 s, and with no ground below, the player has
        // fallen under y = -1.
        platform.AddComponent<BreakingPlatform>().Set("_timeForBreak", 0.5f).Set("_timeForRecovery", 1f);
        PlayerController player = Player(0f, 1.75f);
        var collider = platform.GetComponent<BoxCollider2D>();

        Frames.Run(0.4f);
        Assert.True(collider.enabled);
        Frames.Run(0.2f);
        Assert.False(collider.enabled);
        Assert.False(sprite.enabled);
        Frames.Run(1f);
        Assert.True(collider.enabled);
        Assert.True(sprite.enabled);
        Assert.True(player.transform.position.y < -1f);
    }

    [Fact]
    public void RopeTakesControlClimbsAndGivesItBackOnJump()
    {
        PlayerController player = Player();
        Ground();
        // The rope trigger spans y 0 to 10 around x = 0, so the player is inside it from the
        // start; the climb speed is 3.
        var rope = Box("Rope", 0f, 5f, 1f, 10f, 0, true).AddComponent<RopeController>()
            .Set("_rb", player.GetComponent<Rigidbody2D>()).Set("_climbSpeed", 3f);
        Frames.Step();
        // Being inside the rope takes control from the player.
        Assert.False(player.GetBoolControl());

        // One second up from 1.5 at speed 3 must end between 3.5 and 4.5.
        rope.OnClimbMove(Performed(new Vector2(0f, 1f)));
        Frames.Run(1f);
        Assert.InRange(player.transform.position.y, 3.5f, 4.5f);

        // Half a second down must bring him back between 1.5 and 3.
        rope.OnClimbMove(Performed(new Vector2(0f, -1f)));
        Frames.Run(0.5f);
        Assert.InRange(player.transform.position.y, 1.5f, 3f);

        // Jumping with input (-1, 1) sets the horizontal velocity to -3 at once, and the upward
        // velocity is above 1 after one step.
        rope.OnClimbMove(Performed(new Vector2(-1f, 1f)));
        rope.OnClimbJump(Performed());
        Assert.Equal(-3f, player.GetComponent<Rigidbody2D>().linearVelocity.x);
        Frames.Step();
        Assert.True(player.GetComponent<Rigidbody2D>().linearVelocity.y > 1f);
        // Running right for 0.5 s takes him out of the rope, past x = 1, with control restored.
        player.OnMove(Performed(new Vector2(1f, 0f)));
        Frames.Run(0.5f);
        Assert.True(player.transform.position.x > 1f);
        Assert.True(player.GetBoolControl());

        // Отпустил вверх вне верёвки и вернулся на неё: сам не лезет
        rope.OnClimbMove(Performed(Vector2.zero));
        // Running left for 1 s brings him back into the rope, which takes control again; with zero
        // climb input he stays below y = 2.
        player.OnMove(Performed(new Vector2(-1f, 0f)));
        Frames.Run(1f);
        Assert.False(player.GetBoolControl());
        Assert.True(player.transform.position.y < 2f);
    }
}
