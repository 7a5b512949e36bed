/*
 * Drives PlayerController through its input callbacks, with contexts built by Performed and
 * Canceled. It checks running, crouching, jumping, wall clinging, doors and hiding through the
 * Rigidbody2D velocity, the BoxCollider2D size, the SpriteRenderer and the position after frames
 * run. Values compared exactly are the player's own: speed 5 running, 2.5 crouched, and a collider
 * 2.8 high that becomes 1.4 when crouched.
 */
using UnityEngine;
using Xunit;

public class PlayerTests : SceneTest
{
    [Fact]
    public void RunsTurnsAndCrouchesUnderACeilingUntilOutOfIt()
    {
        PlayerController player = Player();
        Ground();
        // The ceiling spans x 2 to 4 with its underside at y = 2, and the player must stay
        // crouched beneath it.
        Box("Ceiling", 3f, 2.5f, 2f, 1f, Scenes.GroundLayer);
        var body = player.GetComponent<Rigidbody2D>();
        var collider = player.GetComponent<BoxCollider2D>();
        Frames.Step();

        player.OnCrouch(Performed());
        player.OnMove(Performed(new Vector2(1f, 0f)));
        Frames.Step();
        Assert.Equal(2.5f, body.linearVelocity.x);
        Assert.False(player.GetComponent<SpriteRenderer>().flipX);
        Assert.Equal(1.4f, collider.size.y);

        // About 1.2 s at 2.5 puts the player near x = 3, under the ceiling, where releasing crouch
        // must keep the 1.4 collider.
        Frames.Run(1.2f);
        player.OnCrouch(Canceled());
        Frames.Step();
        Assert.InRange(player.transform.position.x, 2f, 4f);
        Assert.Equal(1.4f, collider.size.y);

        // One more second carries him past x = 4, where he stands up and runs at full speed.
        Frames.Run(1f);
        Assert.Equal(2.8f, collider.size.y);
        Assert.Equal(5f, body.linearVelocity.x);

        // Turning left gives -5 and flips the sprite.
        player.OnMove(Performed(new Vector2(-1f, 0f)));
        Frames.Step();
        Assert.Equal(-5f, body.linearVelocity.x);
        Assert.True(player.GetComponent<SpriteRenderer>().flipX);
    }

    [Fact]
    public void JumpsOnlyFromTheGroundWithASound()
    {
        PlayerController player = Player();
        Ground();
        var body = player.GetComponent<Rigidbody2D>();
        Frames.Step();

        // From the ground a jump gives over 13 upward and plays one sound.
        player.OnJump(Performed());
        Frames.Step();
        Assert.True(body.linearVelocity.y > 13f);
        Assert.Single(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying);

        // 0.1 s later, in the air, a second jump must not add speed, so the velocity keeps
        // falling.
        Frames.Run(0.1f);
        float rising = body.linearVelocity.y;
        player.OnJump(Performed());
        Frames.Step();
        Assert.True(body.linearVelocity.y < rising);
    }

    [Fact]
    public void ClingsToAWallThenSlidesDownAndJumpsAwayFromIt()
    {
        // Player in the air at (2.5, 6) beside a wall whose left face is at x = 3.
        PlayerController player = Player(2.5f, 6f);
        Ground();
        Box("Wall", 3.5f, 5f, 1f, 10f, Scenes.WallLayer);
        var body = player.GetComponent<Rigidbody2D>();
        // After the first 0.1 s the height must hold to one decimal for 0.8 s; within 0.5 s more
        // he must slide over 0.3 down.
        Frames.Run(0.1f);
        float clingHeight = player.transform.position.y;
        Frames.Run(0.8f);
        Assert.Equal(clingHeight, player.transform.position.y, 1);

        Frames.Run(0.5f);
        Assert.True(player.transform.position.y < clingHeight - 0.3f);

        // A wall jump pushes left, away from the wall, at over 10, and upward at over 10.
        player.OnJump(Performed());
        Frames.Step();
        Assert.True(body.linearVelocity.x < -10f);
        Assert.True(body.linearVelocity.y > 10f);
    }

    [Fact]
    public void DoorInRangeShowsItsPromptAndTeleports()
    {
        PlayerController player = Player();
        var prompt = new GameObject("Prompt");
        var sound = Scenes.Source(prompt, "door");
        var opened = new UnityEngine.Events.UnityEvent();
        bool wasOpened = false;
        opened.AddListener(() => wasOpened = true);
        // The door trigger spans x 0.3 to 1.3 and overlaps the player at 0; OnDoorOpen is set by
        // name like the private fields.
        Box("Door", 0.8f, 1.5f, 1f, 3f, 0, true).AddComponent<Door>()
            .Set("_interactUI", prompt).Set("_tpLocation", new Vector2(20f, 1.5f)).Set("_doorOpenSound", sound).Set("OnDoorOpen", opened);
        Frames.Step();
        Assert.True(prompt.activeSelf);

        // The interaction acts at once, with no frame stepped: teleport to x = 20, sound, event,
        // and the prompt hidden.
        player.OnInteract(Performed());

        Assert.Equal(20f, player.transform.position.x);
        Assert.True(sound.isPlaying);
        Assert.True(wasOpened);
        Assert.False(prompt.activeSelf);
    }

    [Fact]
    public void HidingTurnsThePlayerOffAndBlindsTheGuardWhoPatrolsOnUntilHeComesOut()
    {
        PlayerController player = Player();
        Ground();
        HidingSpot spot = Box("Spot", 1f, 1.5f, 1f, 3f, 0, true).AddComponent<HidingSpot>();
        // The spot at x = 1 overlaps the player, and the guard at -4 patrols between -1 and -6;
        // the spot's events are wired to the guard's hide handlers.
        NPC guard = Scenes.Guard(-4f, Scenes.Point("A", -1f, 1.5f), Scenes.Point("B", -6f, 1.5f), null);
        spot.OnPlayerEnter.AddListener(guard.HandleHideIn);
        spot.OnPlayerExit.AddListener(guard.HandleHideExit);
        int seen = 0;
        guard.OnPlayerDetected.AddListener(() => seen++);
        // 0.7 s is enough for the guard to see the player once.
        Frames.Run(0.7f);
        Assert.Equal(1, seen);

        // Hiding for 1 s turns off control, sprite and collider; the detection count stays 1 while
        // the guard patrols on past x = -1.5.
        player.OnInteract(Performed());
        Frames.Run(1f);
        Assert.True(player.GetBoolHiding());
        Assert.False(player.GetBoolControl());
        Assert.False(player.GetComponent<SpriteRenderer>().enabled);
        Assert.False(player.GetComponent<BoxCollider2D>().enabled);
        Assert.Equal(1, seen);
        Assert.True(guard.transform.position.x > -1.5f);

        // Coming out restores the player, and within 0.7 s the guard sees him again.
        player.OnInteract(Performed());
        Frames.Run(0.7f);
        Assert.False(player.GetBoolHiding());
        Assert.True(player.GetBoolControl());
        Assert.True(player.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(2, seen);
    }
}
