/*
 * Builds small scenes by hand and checks guard patrol, sight and shooting, the bullet and poison
 * generators, the camera follow with its CameraTweaks measurements, and the scrolling background.
 * Each test starts from the empty world that the SceneTest constructor makes. It sets private
 * serialized fields with Set, then alternates Frames.Run or Frames.Step with assertions on
 * positions, counts of Bullet objects and event counters. The time windows in these assertions
 * bound the delays and rates that the components must keep.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyAndCameraTests : SceneTest
{
    [Fact]
    public void GuardPatrolsToAPointAndWaitsThere()
    {
        // Guard at x = 0 with patrol points at -3 and 3 and no bullet prefab; the first point it
        // reaches must be A, on the left.
        NPC guard = Scenes.Guard(0f, Scenes.Point("A", -3f, 1.5f), Scenes.Point("B", 3f, 1.5f), null);
        int reached = 0;
        guard.OnReachedPoint.AddListener(() => reached++);

        // 1.6 s covers the 3 units to A, and the test expects exactly one arrival, with the guard
        // still standing there.
        Frames.Run(1.6f);
        float waitingAt = guard.transform.position.x;
        Assert.Equal(1, reached);
        Assert.InRange(waitingAt, -3.2f, -2.8f);

        // The x must not change at all for 0.6 s, then within one more second the guard must have
        // moved over one unit toward B.
        Frames.Run(0.6f);
        Assert.Equal(waitingAt, guard.transform.position.x);
        Frames.Run(1f);
        Assert.True(guard.transform.position.x > waitingAt + 1f);
    }

    [Fact]
    public void GuardSeesThePlayerAfterItsDelayAndShootsButNotThroughAWall()
    {
        Ground();
        PlayerController player = Player(4f);
        NPC guard = Scenes.Guard(0f, null, null, Scenes.BulletPrefab());
        // The player stands 4 units right of the guard, and this wall at x = 2 sits between them;
        // it spans x 1.75 to 2.25 and is 4 high, so it blocks the line of sight.
        GameObject wall = Box("Wall", 2f, 2f, 0.5f, 4f, Scenes.WallLayer);
        int seen = 0;
        guard.OnPlayerDetected.AddListener(() => seen++);
        // 1.5 s with the wall standing must bring no detection.
        Frames.Run(1.5f);
        Assert.Equal(0, seen);

        // Turning off only the wall's collider clears the sight line; detection must then come
        // after more than 0.4 s but by 0.6 s.
        wall.GetComponent<BoxCollider2D>().enabled = false;
        Frames.Run(0.4f);
        Assert.Equal(0, seen);
        Frames.Run(0.2f);
        Assert.Equal(1, seen);
        // Exactly one bullet exists at that point.
        Assert.Single(Object.FindObjectsOfType<Bullet>());

        // Half a second later the player, who starts at 4 HP, has lost exactly one point.
        Frames.Run(0.5f);
        Assert.Equal(3f, player.GetComponent<HealthSystem>().GetCurrentHP());
    }

    [Fact]
    public void GuardWaitsOneIntervalOfItsFireRateBeforeTheFirstShot()
    {
        Ground();
        Player(4f);
        // The fire rate is written before any frame runs; at a rate of 4, the 0.6 s run must leave
        // a single bullet.
        Scenes.Guard(0f, null, null, Scenes.BulletPrefab()).Set("_fireRate", 4f);
        Frames.Run(0.6f);
        Assert.Single(Object.FindObjectsOfType<Bullet>());
    }

    [Fact]
    public void GeneratorsFireOnceEnabledAndTheirShotsGoWhenThePlayerDies()
    {
        Ground();
        PlayerController player = Player();
        Transform start = Scenes.Point("BulletGenerator", 30f, 1.5f);
        var generator = start.gameObject.AddComponent<BulletGenerator>().Set("_reloadTime", 2f).Set("_bulletPrefab", Scenes.BulletPrefab())
            .Set("_playerTransform", player.transform).Set("_startTransform", start);
        // The generator at x = 30 is disabled at once, so only poison falls during the first
        // phase.
        generator.enabled = false;
        GameObject poison = Box("Poison", 0f, 0f, 0.3f, 0.6f, 0, true);
        poison.AddComponent<Bullet>();
        // AsPrefab takes the poison object and its children out of the running scene, so
        // FindObjectsOfType counts only spawned copies.
        new GameObject("PoisonGenerator").AddComponent<PoisonGenerator>().Set("_reloadTime", 1f).Set("_poisonPrefab", poison.AsPrefab()).Set("_playerTransform", player.transform)
            .Set("_startTransform", Scenes.Point("PoisonStart", 10f, 12f)).Set("_endTransform", Scenes.Point("PoisonEnd", 14f, 12f));

        // With a reload of 1, two drops exist after 1.5 s, each between the start x 10 and end x
        // 14 and already below the spawn height of 12.
        Frames.Run(1.5f);
        Bullet[] drops = Object.FindObjectsOfType<Bullet>();
        Assert.Equal(2, drops.Length);
        Assert.All(drops, d => Assert.InRange(d.transform.position.x, 10f, 14f));
        Assert.All(drops, d => Assert.InRange(d.transform.position.y, -10f, 11.9f));

        generator.enabled = true;
        Frames.Run(1.1f);
        // A shot facing right (right.x above 0.9) must exist within 1.1 s of enabling; the filter
        // keeps the poison drops out of the count.
        Bullet shot = Object.FindObjectsOfType<Bullet>().Single(b => b.transform.right.x > 0.9f);
        Assert.InRange(shot.transform.position.x, 4f, 6.5f);
        Assert.InRange(shot.transform.position.y, -0.5f, 3.5f);
        // With a reload of 2 there is still one shot 3.1 s after enabling, and a second by 4.2 s.
        Frames.Run(2f);
        Assert.Single(Object.FindObjectsOfType<Bullet>(), b => b.transform.right.x > 0.9f);
        Frames.Run(1.1f);
        Assert.Equal(2, Object.FindObjectsOfType<Bullet>().Count(b => b.transform.right.x > 0.9f));

        // 4 damage empties the 4 HP, and every Bullet, shots and drops alike, must be gone with no
        // frame stepped.
        player.GetComponent<HealthSystem>().TakeDamage(4f);
        Assert.Empty(Object.FindObjectsOfType<Bullet>());
    }

    [Fact]
    public void GeneratorShotsReachTheTopOfTheirSpread()
    {
        Transform start = Scenes.Point("BulletGenerator", 30f, 1.5f);
        // No player and no player transform are set; a 0.02 s reload with no warning fires many
        // shots in 2 s, and at least one must be more than 1 unit above the start height of 1.5.
        start.gameObject.AddComponent<BulletGenerator>().Set("_reloadTime", 0.02f).Set("_warningDuration", 0f).Set("_bulletPrefab", Scenes.BulletPrefab()).Set("_startTransform", start);
        Frames.Run(2f);
        Assert.Contains(Object.FindObjectsOfType<Bullet>(), b => b.transform.position.y > 2.5f);
    }

    [Fact]
    public void CameraKeepsThePlayerAtItsOffsetAndTweaksMeasureTheMainCamera()
    {
        Ground();
        PlayerController player = Player(2f);
        var camera = new GameObject("Camera") { tag = "MainCamera" };
        // Aspect 2 makes the measured view twice as wide as it is high.
        camera.AddComponent<Camera>().aspect = 2f;
        camera.AddComponent<CameraController>().Set("_player", player.transform);
        // One step lets CameraController place the camera before Refresh measures it.
        Frames.Step();
        CameraTweaks.Refresh();

        // Player at x = 2 and camera at 9 give a horizontal offset of 7; y follows the player and
        // z stays at -10.
        Assert.Equal(9f, camera.transform.position.x);
        Assert.Equal(player.transform.position.y, camera.transform.position.y);
        Assert.Equal(-10f, camera.transform.position.z);
        // The view is 20 by 10 and centred at x = 9, so its left edge is 9 - 10 = -1 and its right
        // edge 19. Hence (20, 0) is outside, and clamping x = 30 with a margin of 1 gives 19 - 1 =
        // 18.
        Assert.Equal(-1f, CameraTweaks.Left, 3);
        Assert.Equal(20f, CameraTweaks.Size.x, 3);
        Assert.Equal(10f, CameraTweaks.Size.y, 3);
        Assert.True(CameraTweaks.IsVisible(new Vector2(0f, 0f)));
        Assert.False(CameraTweaks.IsVisible(new Vector2(20f, 0f)));
        Assert.Equal(18f, CameraTweaks.ClampToBounds(new Vector2(30f, 0f), 1f).x, 3);

        // The first camera is disabled and a second MainCamera is placed at x = 100. CameraTweaks
        // keeps its old measurements until Refresh, after which the origin is no longer visible.
        camera.GetComponent<Camera>().enabled = false;
        new GameObject("Other camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(100f, 0f, 0f);
        Assert.True(CameraTweaks.IsVisible(new Vector2(0f, 0f)));
        CameraTweaks.Refresh();
        Assert.False(CameraTweaks.IsVisible(new Vector2(0f, 0f)));
    }

    [Fact]
    public void ParallaxScrollsWhileThePlayerRunsHisWay()
    {
        Ground();
        PlayerController player = Player();
        var background = new GameObject("Background");
        Material material = background.AddComponent<SpriteRenderer>().material;
        background.AddComponent<ParallaxBackground>();
        // One step before reading the background material's _MainTex offset.
        Frames.Step();

        // One second of running right must shift the offset by about 0.5.
        player.OnMove(Performed(new Vector2(1f, 0f)));
        Frames.Run(1f);
        Assert.InRange(material.GetTextureOffset("_MainTex").x, 0.45f, 0.55f);

        // The offset is recorded one step after the stop input and must then hold for 0.5 s.
        player.OnMove(Performed(Vector2.zero));
        Frames.Step();
        float stopped = material.GetTextureOffset("_MainTex").x;
        Frames.Run(0.5f);
        Assert.Equal(stopped, material.GetTextureOffset("_MainTex").x);

        // Running left for one second must shift it back by about the same amount.
        player.OnMove(Performed(new Vector2(-1f, 0f)));
        Frames.Run(1f);
        Assert.InRange(material.GetTextureOffset("_MainTex").x, stopped - 0.55f, stopped - 0.45f);
    }
}
