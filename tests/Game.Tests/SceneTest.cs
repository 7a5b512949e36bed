/*
 * Turns off parallel xUnit runs, since Frames keeps the world in shared static state, and wraps
 * the Scenes builders with defaults used across the tests.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Общий помощник тестов: пустой мир перед каждым тестом; объекты строит хост, как в своих сценах
public abstract class SceneTest
{
    /// <summary>
    /// xUnit makes a new instance for each test, so Reset runs before every one.
    /// </summary>
    protected SceneTest()
    {
        Frames.Reset();
    }

    protected static InputAction.CallbackContext Performed(object value = null) => new InputAction().Trigger(InputActionPhase.Performed, value);

    protected static InputAction.CallbackContext Canceled() => new InputAction().Trigger(InputActionPhase.Canceled);

    protected static GameObject Box(string name, float x, float y, float width, float height, int layer = 0, bool trigger = false) => Scenes.Box(name, x, y, width, height, layer, trigger);

    /// <summary>
    /// Ground 200 wide with its top face at y = 0.
    /// </summary>
    protected static GameObject Ground() => Box("Ground", 0f, -0.5f, 200f, 1f, Scenes.GroundLayer);

    protected static PlayerController Player(float x = 0f, float y = 1.5f) => Scenes.Player(x, y);
}
