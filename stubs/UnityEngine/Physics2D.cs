// Заглушка движка Unity (a stand-in for the Unity engine): 2D-физика, только объявления для сборки.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
        FreezeAll = FreezePositionX | FreezePositionY | FreezeRotation
    }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity { get; set; }

        public float linearVelocityX => linearVelocity.x;

        public float linearVelocityY => linearVelocity.y;

        public float gravityScale { get; set; } = 1f;

        public RigidbodyConstraints2D constraints { get; set; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        public Vector2 offset { get; set; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public struct ContactPoint2D
    {
        public Vector2 normal { get; internal set; }
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }

        public ContactPoint2D[] contacts { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }

        public Vector2 normal { get; internal set; }
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => default;

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask) => null;

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) => new Collider2D[0];
    }
}
