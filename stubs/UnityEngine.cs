// Stand-in for the Unity engine, not the engine itself: objects, the transform tree, the frame loop
// and coroutines, time, PlayerPrefs and scene loading. Engine is its own: the start runs it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => o != null && !o.destroyed;

        internal Object Clone() => (Object)MemberwiseClone();

        public static void Destroy(Object obj, float seconds = 0) => Engine.doomed.Add((obj, Time.time + seconds));

        // References into the original point at the copies; run-time listeners stay behind.
        public static T Instantiate<T>(T original) where T : Object
        {
            var copies = new Dictionary<object, object>();
            // MemberwiseClone copies every field, private ones included, and the copy keeps the
            // original's name; Unity copies only serialized fields and appends "(Clone)" to the
            // name.
            GameObject root = Engine.Copy(original as GameObject ?? ((Component)(object)original).gameObject, copies);
            foreach (Component copy in copies.Values.OfType<Component>())
                foreach (FieldInfo field in copy.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    object value = field.GetValue(copy);
                    if (value is Events.UnityEvent)
                        field.SetValue(copy, new Events.UnityEvent());
                    else if (value != null && copies.TryGetValue(value, out object mapped))
                        field.SetValue(copy, mapped);
                }
            Engine.Wake(root);
            return (T)copies[original];
        }

        /// <summary>
        /// Results come in creation order here, which Unity does not promise; Program's yes and no
        /// rely on it when they take the last box.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(g => g.live && g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool asset;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            activeSelf = true;
            // Only RectTransform is looked for among the types; any other type listed is ignored,
            // whereas Unity adds a component of each.
            this.components.Add(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
            this.components[0].gameObject = this;
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf { get; private set; }
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool live => !destroyed && (transform.parent == null ? !asset : transform.parent.gameObject.live);

        /// <summary>
        /// Activation here runs only Awake, never OnEnable or OnDisable as Unity would.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Engine.Wake(this);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        /// <summary>
        /// Inactive children are searched too; Unity's parameterless GetComponentInChildren skips
        /// inactive objects.
        /// </summary>
        public T GetComponentInChildren<T>() => GetComponent<T>() ?? transform.children.Select(t => t.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        internal Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent => parentTransform;

        public Vector3 position
        {
            // There is no scale: world positions combine only the parents' positions and
            // rotations.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        // Keeps the world position and rotation, as the engine does by default.
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parent?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public static void print(object message) => Debug.Log(message);

        // Runs the coroutine to its first yield at once.
        public void StartCoroutine(IEnumerator routine)
        {
            var running = new Engine.Routine { owner = this, steps = routine };
            Engine.routines.Add(running);
            Engine.Step(running);
        }

        // Stops that enumerator only.
        public void StopCoroutine(IEnumerator routine) => Engine.routines.RemoveAll(r => r.steps == routine);
    }

    public class Animator : Component
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.GetValueOrDefault(name);
    }

    public class Sprite : Object { }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        /// <summary>
        /// These are plain writable fields that Engine.RunFrame sets; in Unity, time and deltaTime
        /// are read-only.
        /// </summary>
        public static float time, deltaTime, timeScale = 1, fixedDeltaTime = 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class HideInInspector : Attribute { }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> prefs = new Dictionary<string, string>();
        static string file;

        // The stand-in's own: the start names the file; with none the prefs stay in memory.
        public static void Open(string path)
        {
            file = path;
            prefs.Clear();
            if (File.Exists(path))
                foreach (string[] pair in File.ReadAllLines(path).Select(line => line.Split('=', 2)))
                    prefs[pair[0]] = pair[1];
        }

        /// <summary>
        /// Every SetString rewrites the whole file at once; Unity writes PlayerPrefs to disk only
        /// on Save or when the application quits.
        /// </summary>
        public static void SetString(string key, string value)
        {
            prefs[key] = value;
            if (file != null) File.WriteAllLines(file, prefs.Select(pair => pair.Key + "=" + pair.Value));
        }

        public static string GetString(string key) => prefs.GetValueOrDefault(key, "");
        public static bool HasKey(string key) => prefs.ContainsKey(key);
    }

    public static class Application
    {
        public static string identifier;
        public static readonly List<string> openedURLs = new List<string>();

        public static int loadedLevel { get; internal set; }

        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Debug.Log("open URL " + url);
        }

        public static void LoadLevel(int index) => Engine.loading = index;
    }

    public static class Engine
    {
        internal class Routine { internal MonoBehaviour owner; internal IEnumerator steps; internal int frame; internal float until; }

        // The build order and what builds a loaded scene: the start sets both.
        public static string[] scenes;
        public static Action<string> sceneLoaded;

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Routine> routines = new List<Routine>();
        internal static List<(Object target, float at)> doomed = new List<(Object, float)>();
        internal static int loading = -1;
        static int frame;

        public static void Reset()
        {
            Time.time = 0;
            Time.timeScale = 1;
            Application.openedURLs.Clear();
        }

        // Marks a new object as a prefab: it and its children stay out of the running scene.
        public static GameObject Prefab(GameObject root)
        {
            root.asset = true;
            return root;
        }

        public static void RunFrame(float seconds)
        {
            frame++;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            var running = objects.Where(g => g.live && g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour behaviour in running.Where(b => !b.started && b.gameObject.activeInHierarchy))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in running.Where(b => b.gameObject.activeInHierarchy))
                Call(behaviour, "Update");
            foreach (Routine routine in routines.ToList())
            {
                if (!routines.Contains(routine)) continue;
                if (!routine.owner.gameObject.live || !routine.owner.gameObject.activeInHierarchy)
                    routines.Remove(routine);
                else if (routine.frame < frame && Time.time >= routine.until)
                    Step(routine);
            }
            foreach (var doom in doomed.Where(d => d.at <= Time.time).ToList())
            {
                doomed.Remove(doom);
                Kill(doom.target);
            }
            if (loading >= 0) Load(loading);
        }

        // Destroys the current scene's objects and loads the scene with that build index.
        public static void Load(int index)
        {
            objects.ForEach(Kill);
            objects.Clear();
            routines.Clear();
            doomed.Clear();
            loading = -1;
            Application.loadedLevel = index;
            Debug.Log("scene loaded: " + scenes[index]);
            sceneLoaded?.Invoke(scenes[index]);
        }

        internal static void Step(Routine routine)
        {
            routine.frame = frame;
            if (!routine.steps.MoveNext())
                routines.Remove(routine);
            else
                routine.until = Time.time + (routine.steps.Current is WaitForSeconds wait ? wait.seconds : 0);
        }

        internal static void Wake(GameObject target)
        {
            if (!target.live || !target.activeInHierarchy) return;
            foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            foreach (Transform child in target.transform.children.ToList()) Wake(child.gameObject);
        }

        static void Call(MonoBehaviour behaviour, string method) =>
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);

        static void Kill(Object target)
        {
            target.destroyed = true;
            if (target is GameObject dead)
            {
                dead.components.ForEach(c => c.destroyed = true);
                dead.transform.children.ForEach(child => Kill(child.gameObject));
            }
        }

        internal static GameObject Copy(GameObject original, Dictionary<object, object> copies)
        {
            var copy = (GameObject)original.Clone();
            copies[original] = copy;
            copy.asset = false;
            copy.components = original.components.Select(c => (Component)(copies[c] = c.Clone())).ToList();
            copy.components.OfType<MonoBehaviour>().ToList().ForEach(behaviour => behaviour.awoken = behaviour.started = false);
            objects.Add(copy);
            copy.transform.children = original.transform.children.Select(child => Copy(child.gameObject, copies).transform).ToList();
            return copy;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Application.LoadLevel(sceneBuildIndex);
        /// <summary>
        /// A name not in the scene array gives index -1, which RunFrame treats as nothing to load,
        /// so the call does nothing; Unity reports an error instead.
        /// </summary>
        public static void LoadSceneAsync(string sceneName) => Application.LoadLevel(Array.IndexOf(Engine.scenes, sceneName));
    }
}
