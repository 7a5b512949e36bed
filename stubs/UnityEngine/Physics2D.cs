// Заглушка движка Unity (a stand-in for the Unity engine): 2D-физика, прямоугольник против прямоугольника.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints2D
    {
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

        internal virtual Vector2 Size => Vector2.zero;

        // Прямоугольник: позиция объекта плюс смещение, без масштаба
        internal Rect Box
        {
            get
            {
                Vector2 center = (Vector2)transform.position + offset;
                return new Rect(center.x - Size.x / 2f, center.y - Size.y / 2f, Size.x, Size.y);
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2 Size => size;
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
        private const float ContactDistance = 0.01f;

        private static Dictionary<(Collider2D, Collider2D), bool> _contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        internal static Vector2 gravity { get; } = new Vector2(0f, -9.81f);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = direction.normalized;
            var hit = new RaycastHit2D();
            float nearest = float.MaxValue;

            foreach (var collider in Colliders(layerMask))
            {
                Rect box = collider.Box;
                float enter = 0f;
                float exit = distance;
                Vector2 normal = -d;
                if (Slab(origin.x, d.x, box.xMin, box.xMax, new Vector2(-Mathf.Sign(d.x), 0f), ref enter, ref exit, ref normal)
                    && Slab(origin.y, d.y, box.yMin, box.yMax, new Vector2(0f, -Mathf.Sign(d.y)), ref enter, ref exit, ref normal)
                    && enter < nearest)
                {
                    nearest = enter;
                    hit = new RaycastHit2D { collider = collider, normal = normal };
                }
            }

            return hit;
        }

        /// <summary>
        /// The angle argument is ignored, so the query box is always axis-aligned, while Unity
        /// rotates it by angle degrees.
        /// </summary>
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask)
        {
            var area = new Rect(point.x - size.x / 2f, point.y - size.y / 2f, size.x, size.y);
            return Colliders(layerMask).FirstOrDefault(c => Overlap(c.Box, area) > 0f);
        }

        /// <summary>
        /// Every layer is searched, while Unity's OverlapCircleAll by default skips the Ignore
        /// Raycast layer.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            return Colliders(~0).Where(c =>
            {
                Rect box = c.Box;
                var closest = new Vector2(Mathf.Clamp(point.x, box.xMin, box.xMax), Mathf.Clamp(point.y, box.yMin, box.yMax));
                return Vector2.Distance(point, closest) <= radius;
            }).ToArray();
        }

        // Шаг после FixedUpdate: тяжесть, движение, выталкивание из твёрдых коллайдеров, сообщения о контактах
        internal static void Simulate(float dt)
        {
            List<Collider2D> colliders = Colliders(~0).ToList();

            // Unlike Unity's solver, there is no mass, friction, bounce or rotation. Each body
            // falls, moves by velocity times dt, and is pushed straight out of every other solid
            // collider along the axis of least overlap. It also loses the part of its velocity
            // that points into that surface. For example, a falling body that sinks 0.2 into a
            // wide floor is lifted by 0.2, and its y velocity is set to 0 while x is kept.
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                Vector2 velocity = body.linearVelocity + gravity * body.gravityScale * dt;
                if ((body.constraints & RigidbodyConstraints2D.FreezePositionX) != 0)
                    velocity.x = 0f;
                if ((body.constraints & RigidbodyConstraints2D.FreezePositionY) != 0)
                    velocity.y = 0f;
                body.transform.position += (Vector3)(velocity * dt);

                foreach (var own in colliders.Where(c => c.gameObject == body.gameObject && !c.isTrigger))
                {
                    foreach (var other in colliders.Where(c => c.gameObject != body.gameObject && !c.isTrigger))
                        PushOut(body, own, other, ref velocity);
                }

                body.linearVelocity = velocity;
            }

            var contacts = new Dictionary<(Collider2D, Collider2D), bool>();
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider2D a = colliders[i];
                if (!a.GetComponent<Rigidbody2D>())
                    continue;

                for (int j = 0; j < colliders.Count; j++)
                {
                    Collider2D b = colliders[j];
                    if (a.gameObject == b.gameObject || (j < i && b.GetComponent<Rigidbody2D>()))
                        continue;

                    bool trigger = a.isTrigger || b.isTrigger;
                    if (Overlap(a.Box, b.Box) > (trigger ? 0f : -ContactDistance))
                        contacts[(a, b)] = trigger;
                }
            }

            Dictionary<(Collider2D, Collider2D), bool> previous = _contacts;
            _contacts = contacts;
            foreach (var pair in previous.Where(p => !contacts.ContainsKey(p.Key)))
                Notify(pair.Key.Item1, pair.Key.Item2, pair.Value, "Exit");
            foreach (var pair in contacts.Where(p => !previous.ContainsKey(p.Key)))
                Notify(pair.Key.Item1, pair.Key.Item2, pair.Value, "Enter");
        }

        internal static void Reset()
        {
            _contacts.Clear();
        }

        private static IEnumerable<Collider2D> Colliders(int layerMask)
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        // Перекрытие по каждой оси; меньше нуля, если прямоугольники не касаются
        private static Vector2 Overlaps(Rect a, Rect b)
        {
            return new Vector2(Math.Min(a.xMax, b.xMax) - Math.Max(a.xMin, b.xMin), Math.Min(a.yMax, b.yMax) - Math.Max(a.yMin, b.yMin));
        }

        private static float Overlap(Rect a, Rect b)
        {
            Vector2 overlap = Overlaps(a, b);
            return Math.Min(overlap.x, overlap.y);
        }

        // Нормаль от other к receiver по оси меньшего перекрытия
        private static Vector2 Normal(Rect receiver, Rect other, out float depth)
        {
            Vector2 overlap = Overlaps(receiver, other);
            depth = Math.Min(overlap.x, overlap.y);
            return overlap.x < overlap.y
                ? new Vector2(receiver.center.x < other.center.x ? -1f : 1f, 0f)
                : new Vector2(0f, receiver.center.y < other.center.y ? -1f : 1f);
        }

        private static void PushOut(Rigidbody2D body, Collider2D own, Collider2D other, ref Vector2 velocity)
        {
            if (Overlap(own.Box, other.Box) <= 0f)
                return;

            Vector2 normal = Normal(own.Box, other.Box, out float depth);
            body.transform.position += (Vector3)(normal * depth);
            if (Vector2.Dot(velocity, normal) < 0f)
                velocity = normal.x != 0f ? new Vector2(0f, velocity.y) : new Vector2(velocity.x, 0f);
        }

        private static void Notify(Collider2D a, Collider2D b, bool trigger, string phase)
        {
            if (trigger)
            {
                Frames.SendToObject(a.gameObject, "OnTrigger" + phase + "2D", b);
                Frames.SendToObject(b.gameObject, "OnTrigger" + phase + "2D", a);
                return;
            }

            Vector2 normal = phase == "Enter" ? Normal(a.Box, b.Box, out _) : Vector2.zero;
            Frames.SendToObject(a.gameObject, "OnCollision" + phase + "2D", Collision(b, normal, phase));
            Frames.SendToObject(b.gameObject, "OnCollision" + phase + "2D", Collision(a, -normal, phase));
        }

        private static Collision2D Collision(Collider2D other, Vector2 normal, string phase)
        {
            var contacts = phase == "Enter" ? new[] { new ContactPoint2D { normal = normal } } : new ContactPoint2D[0];
            return new Collision2D { gameObject = other.gameObject, contacts = contacts };
        }

        // Пересечение луча с полосой одной оси
        private static bool Slab(float origin, float direction, float min, float max, Vector2 axisNormal, ref float enter, ref float exit, ref Vector2 normal)
        {
            if (Math.Abs(direction) < 1e-8f)
                return origin >= min && origin <= max;

            float near = (min - origin) / direction;
            float far = (max - origin) / direction;
            if (near > far)
                (near, far) = (far, near);
            if (near > enter)
            {
                enter = near;
                normal = axisNormal;
            }
            exit = Math.Min(exit, far);
            return enter <= exit;
        }
    }
}
