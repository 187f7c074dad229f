// Stand-in for the game engine's player loop and services (UnityEngine): frames, time, touch
// input, screen, level loading, resources read from the build output, logging, WWW and Social.
// The host program drives it through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>The player loop that a host drives: frames, touches and what is on screen.</summary>
    public static class Engine
    {
        /// <summary>
        /// Every Frame advances time by this fixed step scaled by Time.timeScale, whereas Unity
        /// measures real elapsed time; Application.targetFrameRate is never read.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static string pendingLevel;
        internal static Touch[] nextTouches = new Touch[0];

        /// <summary>Called with the level's name each time a level is loaded.</summary>
        public static event Action<string> LevelLoaded;

        public static IEnumerable<GameObject> SceneObjects { get { return objects.Where(o => !o.destroyed).ToList(); } }

        /// <summary>The live components of type T in the scene (none is added).</summary>
        public static List<T> Components<T>() where T : Component
        {
            return SceneObjects.SelectMany(o => o.components.OfType<T>()).Where(c => !c.destroyed).ToList();
        }

        /// <summary>Active objects whose sprite is shown and not transparent.</summary>
        public static IEnumerable<GameObject> VisibleSprites()
        {
            return SceneObjects.Where(o => o.activeInHierarchy && o.components.OfType<SpriteRenderer>().Any(r => r.enabled && r.color.a > 0f));
        }

        /// <summary>The touches that the next frame reads.</summary>
        public static void SetTouches(params Touch[] touches) { nextTouches = touches; }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            Time.deltaTime = FrameTime * Time.timeScale;
            Input.touches = nextTouches;
            nextTouches = new Touch[0];

            List<MonoBehaviour> behaviours = objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            behaviours.ForEach(Awake);
            foreach (MonoBehaviour b in behaviours.Where(b => Runs(b) && !b.started).ToList())
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.started && Runs(b))
                {
                    Call(b, "Update");
                }
            }
            foreach (Coroutine c in coroutines.ToList())
            {
                WWW waiting = c.routine.Current as WWW;
                // A coroutine that yields anything other than an unfinished WWW resumes on the
                // next frame, so a WaitForSeconds yield does not delay it as it does in Unity.
                // Only destroying the owner stops a coroutine here, whereas Unity also stops it
                // when the object is deactivated.
                if (c.owner.destroyed || (waiting == null || waiting.isDone) && !c.routine.MoveNext())
                {
                    coroutines.Remove(c);
                }
            }
            foreach (Animator animator in objects.SelectMany(o => o.components.OfType<Animator>()).ToList())
            {
                if (animator.clipMessages != null && !animator.destroyed && animator.gameObject.activeInHierarchy)
                {
                    animator.clipTimeLeft -= Time.deltaTime;
                    if (animator.clipTimeLeft <= 0f)
                    {
                        string[] messages = animator.clipMessages;
                        animator.clipMessages = null;
                        foreach (string message in messages)
                        {
                            animator.gameObject.SendMessage(message);
                        }
                    }
                }
            }

            foreach (Object o in pendingDestroys.ToList())
            {
                DestroyNow(o);
            }
            pendingDestroys.Clear();
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                foreach (GameObject o in objects.Where(o => o.transform.parent == null && !o.keepOnLoad).ToList())
                {
                    DestroyNow(o);
                }
                Application.loadedLevelName = level;
                Assets.BuildScene(level);
                if (LevelLoaded != null)
                {
                    LevelLoaded(level);
                }
            }
        }

        private static bool Runs(MonoBehaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        internal static void OnComponentAdded(Component component)
        {
            Assets.OnComponentAdded(component);
            Awake(component as MonoBehaviour);
        }

        /// <summary>Awake runs once, when the behaviour is on an active scene object.</summary>
        internal static void Awake(MonoBehaviour behaviour)
        {
            if (behaviour != null && !behaviour.awoken && !behaviour.gameObject.isPrefab && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
        }

        /// <summary>Calls the behaviour's own method of that name, public or not, as the engine does.</summary>
        internal static void Call(MonoBehaviour behaviour, string methodName)
        {
            string key = behaviour.GetType().FullName + "." + methodName;
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (Type t = behaviour.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[key] = method;
            }
            if (method != null)
            {
                method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
            if (routine.MoveNext())
            {
                coroutines.Add(coroutine);
            }
            return coroutine;
        }

        internal static void Destroy(Object o)
        {
            if (!Object.IsNull(o))
            {
                pendingDestroys.Add(o);
            }
        }

        private static void DestroyNow(Object o)
        {
            GameObject gameObject = o as GameObject;
            if (gameObject != null)
            {
                foreach (Transform child in gameObject.transform)
                {
                    DestroyNow(child.gameObject);
                }
                gameObject.transform.parent = null;
                objects.Remove(gameObject);
                foreach (Component c in gameObject.components)
                {
                    c.destroyed = true;
                }
            }
            else if (o is Component)
            {
                ((Component)o).gameObject.components.Remove((Component)o);
            }
            o.destroyed = true;
        }
    }

    public static class Time
    {
        public static float deltaTime = Engine.FrameTime;
        public static float timeScale = 1f;
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;

        public Touch(Vector2 position, TouchPhase phase) { this.position = position; this.phase = phase; }
    }

    public static class Input
    {
        public static Touch[] touches { get; internal set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index) { return touches[index]; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1136 x 640 until SetResolution is called, not read from the device
        /// as in Unity.
        /// </summary>
        public static int width { get; private set; } = 1136;
        public static int height { get; private set; } = 640;
        public static int sleepTimeout = SleepTimeout.SystemSetting;

        /// <summary>
        /// The fullscreen argument is ignored.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static string loadedLevelName { get; internal set; }

        /// <summary>Loads the level at the end of the frame.</summary>
        public static void LoadLevel(string name) { Engine.pendingLevel = name; }

        /// <summary>The folder named by GAME_SAVE_DIR, or one in the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                // Unity picks a per-platform folder; here GAME_SAVE_DIR, or a folder under the
                // user's home, is used, and it is created on every read.
                string path = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
                if (string.IsNullOrEmpty(path))
                {
                    path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".strategy-game");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>The app package (a zip) named by GAME_PACKAGE, or the build output folder.</summary>
        public static string dataPath
        {
            get
            {
                string package = Environment.GetEnvironmentVariable("GAME_PACKAGE");
                return string.IsNullOrEmpty(package) ? AppContext.BaseDirectory : package;
            }
        }
    }

    /// <summary>Reads Resources/ in the build output: text files, audio files, else blank sprite prefabs.</summary>
    public static class Resources
    {
        private static readonly string[] textExtensions = { ".xml", ".txt" };
        private static readonly string[] audioExtensions = { ".wav", ".ogg", ".mp3" };

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        /// <summary>
        /// A path with no text or audio file gives a new blank prefab with a SpriteRenderer, never
        /// null, unlike Unity, which returns null for a missing resource. Load&lt;T&gt; only casts
        /// afterwards, so Load&lt;Texture2D&gt; of such a path gives null.
        /// </summary>
        public static Object Load(string path)
        {
            string basePath = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string fileName = System.IO.Path.GetFileName(path);
            foreach (string extension in textExtensions)
            {
                if (File.Exists(basePath + extension))
                {
                    return new TextAsset { name = fileName, text = File.ReadAllText(basePath + extension) };
                }
            }
            foreach (string extension in audioExtensions)
            {
                if (File.Exists(basePath + extension))
                {
                    // The clip holds no audio data; only its name is set.
                    return new AudioClip { name = fileName };
                }
            }
            GameObject prefab = new GameObject(fileName, true);
            prefab.AddComponent<SpriteRenderer>();
            return prefab;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    /// <summary>Reads jar:file://zip!/entry from a zip, or file://path from disk, at once.</summary>
    public class WWW
    {
        private readonly byte[] bytes;

        public WWW(string url)
        {
            // The whole file is read in the constructor, so isDone is always true, whereas Unity
            // downloads in the background.
            if (url.StartsWith("jar:file://"))
            {
                string[] parts = url.Substring("jar:file://".Length).Split(new[] { "!/" }, 2, StringSplitOptions.None);
                using (ZipArchive zip = ZipFile.OpenRead(parts[0]))
                using (Stream entry = zip.GetEntry(parts[1]).Open())
                using (MemoryStream memory = new MemoryStream())
                {
                    entry.CopyTo(memory);
                    bytes = memory.ToArray();
                }
            }
            else
            {
                bytes = File.ReadAllBytes(url.Substring("file://".Length));
            }
        }

        public bool isDone { get { return true; } }

        /// <summary>A texture of the PNG's size, read from its header.</summary>
        public Texture2D textureNonReadable
        {
            get { return new Texture2D(ReadBigEndian(16), ReadBigEndian(20)); }
        }

        private int ReadBigEndian(int offset)
        {
            return bytes[offset] << 24 | bytes[offset + 1] << 16 | bytes[offset + 2] << 8 | bytes[offset + 3];
        }
    }

    public static class Social
    {
        /// <summary>Until a platform is activated, the engine's local one, where no user is signed in.</summary>
        public static ISocialPlatform Active { get; set; } = new LocalPlatform();
        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }

        private class LocalPlatform : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser { get { return this; } }
            public void Authenticate(Action<bool> callback) { callback(false); }
            public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback(false); }
            public void ReportScore(long score, string board, Action<bool> callback) { callback(false); }
            public void ShowAchievementsUI() { }
            public void ShowLeaderboardUI() { }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }
}
