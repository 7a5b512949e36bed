/*
 * Each test sets up a case where an effect must not happen, then checks that the state is
 * unchanged: a crate's HP, a healing item left in place, vertical velocity, position, prompt
 * visibility or a detection count.
 */
using UnityEngine;
using Xunit;

// Правила, на которых стоят работы: кого трогает опасность, когда нельзя прыгнуть или открыть дверь, куда смотрит охранник
public class RuleTests : SceneTest
{
    [Fact]
    public void HazardsSpareOthersAndHealingSparesTheDead()
    {
        GameObject crate = Box("Crate", 20f, 1f, 1f, 1f);
        // No gravity keeps the crate inside the acid; its own 4 HP must not change.
        crate.AddComponent<Rigidbody2D>().gravityScale = 0f;
        crate.AddComponent<HealthSystem>().Set("_maxHP", 4f);
        Box("Acid", 20f, 1f, 2f, 1f, 0, true).AddComponent<DamageSource>().Set("_damage", 1f).Set("_physicalSound", Scenes.Clip("hit"));
        HealthSystem health = Player().GetComponent<HealthSystem>();
        Frames.Step();
        // The player dies first, so the cheese placed on him afterwards must stay and not heal
        // him.
        health.TakeDamage(4f);

        GameObject cheese = Box("Cheese", 0f, 1f, 1f, 1f, 0, true);
        cheese.AddComponent<HealingItem>();
        Frames.Step();

        Assert.Equal(4f, crate.GetComponent<HealthSystem>().GetCurrentHP());
        Assert.False(cheese == null);
        Assert.Equal(0f, health.GetCurrentHP());
    }

    [Fact]
    public void NoJumpWhileCrouchedAndNoDoorWithoutItsTrigger()
    {
        Ground();
        PlayerController player = Player();
        GameObject prompt = new GameObject("Prompt");
        // The door trigger spans x 1 to 2, clear of the player at 0, so interacting must neither
        // show the prompt nor teleport him.
        Box("Door", 1.5f, 1.5f, 1f, 3f, 0, true).AddComponent<Door>().Set("_interactUI", prompt).Set("_tpLocation", new Vector2(20f, 1.5f));
        Frames.Step();

        player.OnCrouch(Performed());
        player.OnJump(Performed());
        player.OnInteract(Performed());
        Frames.Step();

        Assert.Equal(0f, player.GetComponent<Rigidbody2D>().linearVelocity.y, 1);
        Assert.Equal(0f, player.transform.position.x);
        Assert.False(prompt.activeSelf);
    }

    [Fact]
    public void GuardDoesNotSeeBehindItsBack()
    {
        Ground();
        // Player 3 units left of the guard, who must not detect him within 1.5 s.
        Player(-3f);
        NPC guard = Scenes.Guard(0f, null, null, null);
        int seen = 0;
        guard.OnPlayerDetected.AddListener(() => seen++);

        Frames.Run(1.5f);

        Assert.Equal(0, seen);
    }
}
