// Заглушка движка Unity (a stand-in for the Unity engine): объекты, компоненты и иерархия.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        private string _name;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        // Уничтоженный объект равен null, как в Unity
        public static implicit operator bool(Object obj) => !(obj is null) && !obj._destroyed;

        /// <summary>
        /// Two different destroyed objects compare equal here; Unity compares their instance IDs,
        /// so they stay unequal there.
        /// </summary>
        public static bool operator ==(Object a, Object b) => (bool)a || (bool)b ? ReferenceEquals(a, b) : true;

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object obj ? this == obj : base.Equals(other);

        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clones = new Dictionary<Object, Object>();
            GameObject copy = original.CloneInto(clones, null);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;

            // Ссылки внутри копии указывают на копии, как в Unity
            foreach (var component in clones.Values.OfType<MonoBehaviour>())
            {
                foreach (var field in SceneData.Fields(component.GetType()))
                {
                    if (field.GetValue(component) is Object value && clones.TryGetValue(value, out var clone))
                        field.SetValue(component, clone);
                }
            }

            return copy;
        }

        /// <summary>
        /// The object is torn down at once, and anything other than a GameObject, such as a
        /// component, is ignored; Unity defers destruction until after the current Update loop and
        /// also removes components.
        /// </summary>
        public static void Destroy(Object obj)
        {
            (obj as GameObject)?.DestroyNow();
        }

        public static void Destroy(Object obj, float t)
        {
            Frames.DestroyLater(obj, t);
        }

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object
        {
            return FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            return Frames.Objects.Where(o => includeInactive || o.activeInHierarchy)
                .SelectMany(o => o._components.OfType<T>()).ToArray();
        }

        internal Object CloneFields() => (Object)MemberwiseClone();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        private bool _activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Frames.Objects.Add(this);
        }

        public Transform transform { get; }

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes; unlike Unity, no OnEnable or OnDisable messages are sent to the
        /// object's behaviours.
        /// </summary>
        public void SetActive(bool value)
        {
            _activeSelf = value;
        }

        /// <summary>
        /// Unlike Unity, which calls Awake on the new component at once when its object is active,
        /// no message is sent here.
        /// </summary>
        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            component._gameObject = this;
            _components.Add(component);
            SceneData.SetDefaults(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return _components.OfType<T>().FirstOrDefault();
        }

        // Сначала сам объект, затем дети, только активные
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
                return default;

            foreach (var component in _components.OfType<T>())
                return component;

            foreach (var child in transform._children)
            {
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                    return found;
            }

            return default;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>
        /// The whole name must match; Unity's GameObject.Find also treats a name containing a slash
        /// as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Frames.Objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Frames.Objects.FirstOrDefault(o => o.activeInHierarchy && o.tag == tag);
        }

        internal GameObject CloneInto(Dictionary<Object, Object> clones, Transform parent)
        {
            var copy = new GameObject(name) { tag = tag, layer = layer, _activeSelf = _activeSelf };
            clones[this] = copy;
            clones[transform] = copy.transform;
            copy.transform.SetParent(parent);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.rotation = transform.rotation;
            copy.transform.localScale = transform.localScale;

            foreach (var component in _components.Where(c => !(c is Transform)))
            {
                var clone = (Component)component.CloneFields();
                clone._gameObject = copy;
                if (clone is MonoBehaviour behaviour)
                    behaviour._awoken = behaviour._started = false;
                copy._components.Add(clone);
                clones[component] = clone;
            }

            foreach (var child in transform._children.ToList())
                child.gameObject.CloneInto(clones, copy.transform);

            return copy;
        }

        internal void DestroyNow()
        {
            if (_destroyed)
                return;

            foreach (var child in transform._children.ToList())
                child.gameObject.DestroyNow();

            foreach (var behaviour in _components.OfType<MonoBehaviour>().Where(b => b._awoken))
                Frames.Send(behaviour, "OnDestroy");

            _destroyed = true;
            _components.ForEach(c => c._destroyed = true);
            transform.parent?._children.Remove(transform);
            Frames.Objects.Remove(this);
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject.transform;

        public string tag => _gameObject.tag;

        public override string name => _gameObject.name;

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();

        public bool TryGetComponent<T>(out T component) => _gameObject.TryGetComponent(out component);

        public bool CompareTag(string tag) => _gameObject.CompareTag(tag);
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Frames.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.Stop();
        }
    }

    public class Transform : Component
    {
        private Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        // Дочерний объект держит своё место относительно родителя: сдвиг, повёрнутый и масштабированный родителем
        public Vector3 localPosition { get; set; }

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.position + _parent.rotation * Vector3.Scale(localPosition, _parent.localScale);
            set => localPosition = _parent is null ? value : Vector3.Unscale(Quaternion.Inverse(_parent.rotation) * (value - _parent.position), _parent.localScale);
        }

        /// <summary>
        /// Each object stores its world rotation directly, so turning a parent leaves the child's
        /// rotation unchanged; in Unity a child's rotation follows its parent.
        /// </summary>
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 right => rotation * Vector3.right;

        public Transform parent => _parent;

        public void SetParent(Transform parent)
        {
            Vector3 world = position;
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
            position = world;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines)
        {
        }
    }
}
