// Заглушка движка Unity (a stand-in for the Unity engine): рендер, камера, звук, анимация и служебные классы.
// Ничего не рисует и не играет, только хранит состояние.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Behaviour
    {
        private Material _material;

        public Material material => _material ??= new Material();
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();

        public Vector2 GetTextureOffset(string name) => _offsets.TryGetValue(name, out var offset) ? offset : Vector2.zero;

        public void SetTextureOffset(string name, Vector2 value) => _offsets[name] = value;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;

        public bool flipX { get; set; }
    }

    public class Texture2D : Object
    {
        /// <summary>
        /// The size is ignored and nothing is allocated, unlike Unity, which creates a texture of
        /// that width and height.
        /// </summary>
        public Texture2D(int width, int height)
        {
        }
    }

    // Пустая картинка-заглушка
    public class Sprite : Object
    {
        /// <summary>
        /// Texture, rect and pivot are ignored here, unlike Unity, whose sprite takes its image and
        /// pivot from them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        public float aspect { get; set; } = 16f / 9f;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, float> _parameters;
        private List<ClipEvent> _events;

        private Dictionary<string, float> Parameters => _parameters ??= new Dictionary<string, float>();

        public float speed { get; set; } = 1f;

        public void SetBool(string name, bool value) => Parameters[name] = value ? 1f : 0f;

        public bool GetBool(string name) => GetFloat(name) != 0f;

        public void SetFloat(string name, float value) => Parameters[name] = value;

        internal float GetFloat(string name) => Parameters.TryGetValue(name, out var value) ? value : 0f;

        // Событие клипа анимации: пока включён параметр, раз в period секунд скриптам объекта приходит function
        public void AddEvent(string whileParameter, float period, string function)
        {
            (_events ??= new List<ClipEvent>()).Add(new ClipEvent { Parameter = whileParameter, Period = period, Function = function });
        }

        internal void Advance(float deltaTime)
        {
            if (_events == null)
                return;

            foreach (var clipEvent in _events)
            {
                clipEvent.Time = GetBool(clipEvent.Parameter) ? clipEvent.Time + deltaTime * speed : 0f;
                if (clipEvent.Time < clipEvent.Period)
                    continue;

                clipEvent.Time -= clipEvent.Period;
                Frames.SendToObject(gameObject, clipEvent.Function, null);
            }
        }

        private class ClipEvent
        {
            public string Parameter;
            public float Period;
            public string Function;
            public float Time;
        }
    }

    // Беззвучный клип нужной длины
    public class AudioClip : Object
    {
        internal float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        private double _end;

        // Без клипа источник молчит; играет, пока не кончится клип
        public bool isPlaying => clip != null && Frames.Now < _end;

        // Снова с начала клипа
        public void Play()
        {
            _end = clip != null ? Frames.Now + clip.length : 0;
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            var gameObject = new GameObject("One shot audio");
            gameObject.transform.position = position;
            var source = gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            source.Play();
            Destroy(gameObject, clip.length);
        }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Play does nothing in this stub, while Unity starts emitting particles.
        /// </summary>
        public void Play()
        {
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// Only raises quitting and leaves the process running, unlike a Unity player, which then
        /// closes.
        /// </summary>
        public static void Quit()
        {
            quitting?.Invoke();
        }
    }
}
