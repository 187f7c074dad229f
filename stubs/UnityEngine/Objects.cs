// Stand-in for the game engine's object model (UnityEngine): objects that read as null once
// destroyed, game objects in a hierarchy, components, renderers, camera, animator and audio.
// Scenes and prefabs are not here, so lookups by name and GetComponent make blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object o) { Engine.Destroy(o); }
        public static void DontDestroyOnLoad(Object o) { ((GameObject)o).keepOnLoad = true; }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject prefab = original as GameObject;
            if (prefab == null)
            {
                // Anything other than a GameObject comes back as the same instance, whereas Unity
                // returns a copy.
                return original;
            }
            // The clone ignores rotation, keeps a fresh Transform, so localScale is not copied,
            // and gets none of the prefab's children. The other components are shallow copies that
            // share arrays and referenced objects with the prefab, while Unity copies the whole
            // hierarchy.
            GameObject clone = new GameObject(prefab.name + "(Clone)");
            clone.transform.position = position;
            foreach (Component component in prefab.components.Skip(1))
            {
                Component copy = (Component)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(component, null);
                copy.gameObject = clone;
                clone.components.Add(copy);
                Engine.Awake(copy as MonoBehaviour);
            }
            return clone;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true;
        internal bool isPrefab;
        internal bool keepOnLoad;
        public int layer;

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool isPrefab)
        {
            this.name = name;
            this.isPrefab = isPrefab;
            AddComponent(typeof(Transform));
            if (!isPrefab)
            {
                Engine.objects.Add(this);
            }
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only the flag changes. Awake for a newly active object waits for the next Frame, and
        /// OnEnable and OnDisable are never called, whereas Unity runs them during SetActive.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        /// <summary>Finds a component of T or a subclass; adds a blank T when none is here and T can be made.</summary>
        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                {
                    return (T)(object)c;
                }
            }
            // Unity returns null here instead of adding a component.
            if (typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract)
            {
                return (T)(object)AddComponent(typeof(T));
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            Engine.OnComponentAdded(component);
            return component;
        }

        /// <summary>
        /// Only parameterless methods are called. A message that no behaviour handles is silently
        /// dropped, whereas Unity logs an error by default.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                Engine.Call(behaviour, methodName);
            }
        }

        /// <summary>Finds a scene object by name, or makes a blank one of that name.</summary>
        public static GameObject Find(string name)
        {
            GameObject found = Engine.objects.FirstOrDefault(o => !o.destroyed && o.name == name);
            // Unity returns null when nothing matches.
            return found ?? new GameObject(name);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component, IEnumerable
    {
        private Vector3 worldPosition;
        private float angle;
        private Transform parentTransform;
        private int blankChildren;
        private readonly List<Transform> children = new List<Transform>();
        public Vector3 localScale = Vector3.one;

        /// <summary>World position; moving an object moves its children with it.</summary>
        public Vector3 position
        {
            get { return worldPosition; }
            set
            {
                Vector3 delta = value - worldPosition;
                worldPosition = value;
                foreach (Transform child in children)
                {
                    child.position = child.position + delta;
                }
            }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform != null)
                {
                    parentTransform.children.Remove(this);
                }
                parentTransform = value;
                if (value != null)
                {
                    value.children.Add(this);
                }
            }
        }

        public Quaternion rotation { get { return Quaternion.AboutZ(angle); } set { Rotate(Vector3.forward, value.eulerAngles.z - angle); } }
        public Quaternion localRotation { get { return Quaternion.AboutZ(angle - (parent == null ? 0f : parent.angle)); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

        public IEnumerator GetEnumerator() { return children.Where(c => !c.destroyed).ToList().GetEnumerator(); }

        /// <summary>Turns this object and its children about the z axis through point.</summary>
        public void RotateAround(Vector3 point, Vector3 axis, float degrees)
        {
            float radians = degrees * Math.Sign(axis.z) * Mathf.PI / 180f;
            Vector3 offset = worldPosition - point;
            float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
            worldPosition = point + new Vector3(offset.x * cos - offset.y * sin, offset.x * sin + offset.y * cos, offset.z);
            angle += degrees * Math.Sign(axis.z);
            foreach (Transform child in children)
            {
                child.RotateAround(point, axis, degrees);
            }
        }

        public void Rotate(Vector3 axis, float degrees) { RotateAround(worldPosition, axis, degrees); }
        public void Rotate(Vector3 eulerAngles) { RotateAround(worldPosition, Vector3.forward, eulerAngles.z); }

        /// <summary>Finds a child by name (or path), or makes a blank child of that name beside the others.</summary>
        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                Transform found = current.children.FirstOrDefault(c => !c.destroyed && c.name == part);
                // Unity returns null here. The stub adds a blank child 40 units further right for
                // each one made: the third blank under a parent at x 100 sits at x 220.
                if (found == null)
                {
                    GameObject blank = new GameObject(part);
                    current.blankChildren++;
                    blank.transform.position = current.position + new Vector3(40f * current.blankChildren, 0f, 0f);
                    blank.transform.parent = current;
                    found = blank.transform;
                }
                current = found;
            }
            return current;
        }

        public Transform FindChild(string name) { return Find(name); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
    }

    public abstract class Renderer : Component
    {
        private Material rendererMaterial;
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;

        public Material material { get { return rendererMaterial ?? (rendererMaterial = new Material()); } set { rendererMaterial = value; } }
    }

    /// <summary>Starts white and opaque with a blank sprite.</summary>
    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite = Sprite.Create(new Texture2D(0, 0), new Rect(0f, 0f, 0f, 0f), new Vector2(0.5f, 0.5f), 1f);
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];
        public Color startColor = Color.white;
        public Color endColor = Color.white;

        public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>Geometry for a MeshRenderer; nothing is drawn, so the recalculations have nothing to do.</summary>
    public class Mesh : Object
    {
        public Vector3[] vertices;
        public Vector2[] uv;
        public int[] triangles;

        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
        public void Optimize() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear,
    }

    public class Texture2D : Object
    {
        public int width;
        public int height;
        public FilterMode filterMode = FilterMode.Bilinear;

        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Bounds bounds;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            // The pivot is ignored and bounds are always centred on zero, which matches Unity only
            // for the centre pivot (0.5, 0.5).
            sprite.bounds = new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));
            return sprite;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 160f;

        /// <summary>The scene's camera, made at the centre of the 568 x 320 design screen when there is none.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject o in Engine.objects)
                {
                    Camera camera = o.components.OfType<Camera>().FirstOrDefault(c => !c.destroyed);
                    if (!o.destroyed && camera != null)
                    {
                        return camera;
                    }
                }
                // Unity returns null when it finds no camera tagged MainCamera.
                GameObject holder = new GameObject("Main Camera");
                holder.transform.position = new Vector3(284f, -160f, -10f);
                return holder.AddComponent<Camera>();
            }
        }
    }

    /// <summary>Keeps int parameters; the clips that a value plays come from the game's art (Assets).</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        internal string[] clipMessages;
        internal float clipTimeLeft;

        public int GetInteger(string name)
        {
            int value;
            return integers.TryGetValue(name, out value) ? value : 0;
        }

        public void SetInteger(string name, int value)
        {
            if (GetInteger(name) == value && integers.ContainsKey(name))
            {
                return;
            }
            integers[name] = value;
            clipMessages = Assets.ClipMessages(this, name, value);
            clipTimeLeft = Assets.ClipLength;
        }
    }

    /// <summary>Plays nothing: it keeps its volume, clip and whether it is playing.</summary>
    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop, since no clip ever ends here, unlike Unity.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class AudioClip : Object
    {
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Font : Object
    {
    }

    public class GUIText : Behaviour
    {
        public Material material = new Material();
    }

    public static class LayerMask
    {
        private static readonly List<string> layers = new List<string> { "Default" };

        public static int NameToLayer(string layerName)
        {
            // An unknown name is added as a new layer and its index is returned, whereas Unity
            // returns -1 for an undefined layer.
            if (!layers.Contains(layerName))
            {
                layers.Add(layerName);
            }
            return layers.IndexOf(layerName);
        }
    }
}
