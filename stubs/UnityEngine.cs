// Stands in for Unity (UnityEngine's core): objects, components, messages, frames, coroutines,
// scenes, time, data and the application. A plain host that lets the game's scripts run on .NET,
// not Unity itself: nothing is drawn or played. Host is the part that Unity's player would be.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        internal readonly long order = Host.NextOrder();
        string objectName;

        public virtual string name { get => objectName; set => objectName = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        /// <summary>Clones the object with its children and components; the clone's references to
        /// its own parts point into the clone.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            bool wasLoading = Host.loading;
            Host.loading = true;
            GameObject clone = Host.CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from)
                    Host.CopyFields(from, (Component)pair.Value, map);
            Host.loading = wasLoading;
            // Unity's Instantiate with a parent keeps the original's local position under the new
            // parent. This stub's SetParent keeps the world position instead, so the clone's local
            // position comes out offset by the parent's position.
            if (parent != null)
                clone.transform.SetParent(parent);
            Host.Refresh(clone, true);
            return (T)map[original];
        }

        /// <summary>
        /// Unity delays destruction to the end of the current frame and then calls OnDestroy. This
        /// stub destroys at once and never sends OnDestroy, so the object already compares equal to
        /// null on the caller's next line.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
                Host.DestroyTree(go);
            else if (obj is Component c && !c.destroyed)
            {
                if (c is Behaviour b)
                    Host.Disable(b);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // Unity applies this only to root objects or components on them and warns for a child.
            // This stub marks the target's root instead.
            GameObject go = target is Component c ? c.gameObject : (GameObject)target;
            go.transform.root.gameObject.dontDestroy = true;
        }

        /// <summary>
        /// Only components are searched, so FindObjectsOfType&lt;GameObject&gt; gives an empty
        /// array here, whereas Unity returns the active game objects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Host.Objects<T>().Where(o => !(o is Component c) || c.gameObject.activeInHierarchy).ToArray();

        public override string ToString() => name;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true, dontDestroy, asset;
        /// <summary>
        /// Any string is accepted as a tag here. Unity rejects tags that are not defined in the
        /// project's tag list, and its FindGameObjectWithTag throws for such a tag instead of
        /// giving null.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Host.gameObjects.Add(this);
            foreach (Type type in components.Where(t => t != typeof(RectTransform) && t != typeof(Transform)))
                AddComponent(type);
        }

        public Transform transform { get; private set; }
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal void Attach(Component component)
        {
            component.gameObject = this;
            if (component is Transform t)
                transform = t;
            components.Add(component);
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
                return;
            activeSelfValue = value;
            Host.Refresh(this, true);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            Host.Refresh(this, false);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool CompareTag(string value) => tag == value;

        public static GameObject FindGameObjectWithTag(string tag) =>
            Host.Live().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string value) => gameObject.tag == value;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            // Only positions add up along the parents. Parent rotation and scale, which Unity
            // applies, are ignored, and rotation is a world value of its own.
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value.x, value.y, value.z); }
        public Transform parent { get => parentTransform; set => SetParent(value); }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;

        /// <summary>Keeps the world position, as Unity does by default.</summary>
        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = world;
            Host.Refresh(gameObject, true);
        }

        internal IEnumerable<Transform> Subtree() => new[] { this }.Concat(children.ToList().SelectMany(c => c.Subtree()));
    }

    /// <summary>A UI object's transform: anchoredPosition is its local x and y.</summary>
    public class RectTransform : Transform
    {
        public Rect rect = new Rect(0, 0, 100, 100);
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        /// <summary>
        /// sizeDelta equals the rect's size here whatever the anchors. In Unity the two match only
        /// when the anchors meet at one point.
        /// </summary>
        public Vector2 sizeDelta { get => new Vector2(rect.width, rect.height); set => rect = new Rect(0, 0, value.x, value.y); }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        internal bool awoken, onEnabled, started;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value)
                    return;
                enabledValue = value;
                Host.Refresh(gameObject, false);
            }
        }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal float resumeTime;
        internal int resumeFrame;
        internal bool done;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>Runs to the first yield at once; none starts on an inactive object.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { routine = routine };
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because " + name + " is inactive");
                coroutine.done = true;
                return coroutine;
            }
            coroutines.Add(coroutine);
            Host.Advance(coroutine);
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines)
                c.done = true;
            coroutines.Clear();
        }

        public static void print(object message) => Debug.Log(message);
    }

    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }

    public static class Time
    {
        public static float deltaTime, unscaledDeltaTime, time, unscaledTime;
        public static float fixedDeltaTime = 0.02f, timeScale = 1f;
        public static int frameCount;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed values here. Unity reports the actual screen or window size.
        /// </summary>
        public static int width = 1920, height = 1080;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        /// <summary>
        /// Fixed here, whereas Unity takes both from the player settings.
        /// </summary>
        public static string productName = "Zombie Drive", version = "1.0";

        /// <summary>The machine's UI culture's language, English where no SystemLanguage matches.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                while (!culture.IsNeutralCulture && !Equals(culture.Parent, CultureInfo.InvariantCulture) && !Equals(culture, CultureInfo.InvariantCulture))
                    culture = culture.Parent;
                return Enum.TryParse(culture.EnglishName, out SystemLanguage language) ? language : SystemLanguage.English;
            }
        }

        /// <summary>
        /// OpenURL only prints the link, and Quit only sets a flag that Host.Run checks between
        /// frames. Unity opens the URL and closes the player.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
        public static void Quit() => Host.quitRequested = true;
    }

    /// <summary>Java calls fail, as on a machine with no Java VM.</summary>
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) => throw new InvalidOperationException("No Java VM");
        public T Call<T>(string methodName, params object[] args) => throw new InvalidOperationException("No Java VM");
        public T CallStatic<T>(string methodName, params object[] args) => throw new InvalidOperationException("No Java VM");
        public T GetStatic<T>(string fieldName) => throw new InvalidOperationException("No Java VM");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Preferences live only in memory and Save does nothing. They last across runs only when
        /// the host calls LoadFrom and SaveTo, while Unity writes them to the platform's storage.
        /// </summary>
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) => values.Remove(key);
        public static void DeleteAll() => values.Clear();
        public static void Save() { }

        /// <summary>Host side: one line a key, "type key value" separated by tabs.</summary>
        public static void LoadFrom(string file)
        {
            if (!File.Exists(file))
                return;
            foreach (string[] p in File.ReadAllLines(file).Select(l => l.Split('\t')).Where(p => p.Length == 3))
                values[p[1]] = p[0] == "i" ? int.Parse(p[2], CultureInfo.InvariantCulture)
                    : p[0] == "f" ? float.Parse(p[2], CultureInfo.InvariantCulture) : (object)p[2];
        }

        public static void SaveTo(string file) =>
            File.WriteAllLines(file, values.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + kv.Key + "\t"
                + Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
    }

    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes) { this.bytes = bytes; }
        public byte[] bytes { get; }
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
    }

    public static class Resources
    {
        /// <summary>The file under Resources/ beside the build whose path without extension is path.</summary>
        public static Object Load(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            // Any file with that name is read, and always as a TextAsset, so an image gives its
            // raw bytes. Unity gives the asset of the file's imported type, loaded from the build.
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : new TextAsset(File.ReadAllBytes(file));
        }
    }

    /// <summary>
    /// What Unity's player does around the scripts: registers and loads scenes, runs frames
    /// (messages, coroutines, fixed steps with physics) and hands on focus changes. Called by the
    /// host program and the tests, never by the game.
    /// </summary>
    public static class Host
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly Dictionary<string, (int index, Action build)> scenes = new Dictionary<string, (int, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static long orderCounter;
        internal static bool loading;
        static string pendingScene;
        static float fixedTime;
        public static string activeScene;
        public static int activeSceneIndex;
        public static bool quitRequested;

        internal static long NextOrder() => ++orderCounter;

        public static void RegisterScene(string name, int buildIndex, Action build) => scenes[name] = (buildIndex, build);

        internal static string SceneName(int buildIndex) => scenes.First(s => s.Value.index == buildIndex).Key;

        internal static void RequestLoad(string name)
        {
            if (!scenes.ContainsKey(name))
                throw new ArgumentException("Scene '" + name + "' is not registered");
            pendingScene = name;
        }

        /// <summary>Replaces the scene's objects, all but the kept ones, by the named scene's.</summary>
        public static void LoadScene(string name)
        {
            pendingScene = null;
            foreach (GameObject go in Live().Where(g => g.transform.parent == null && !g.dontDestroy).ToList())
                DestroyTree(go);
            activeScene = name;
            activeSceneIndex = scenes[name].index;
            long first = orderCounter;
            loading = true;
            try
            {
                scenes[name].build();
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject go in Live().Where(g => g.order > first).ToList())
                Refresh(go, false);
        }

        internal static IEnumerable<GameObject> Live() => gameObjects.Where(g => !g.destroyed && !g.asset);

        /// <summary>Live components of type T in the order they were made, inactive ones too.</summary>
        public static List<T> Objects<T>() =>
            Live().SelectMany(g => g.components).OfType<T>().OrderBy(c => ((Object)(object)c).order).ToList();

        public static void MakePrefab(GameObject prefab)
        {
            foreach (Transform t in prefab.transform.Subtree())
                t.gameObject.asset = true;
        }

        public static void Focus(bool focus) => Broadcast("OnApplicationFocus", new object[] { focus }, false);

        public static void Run(float seconds, float dt = 0.02f)
        {
            for (float t = 0; t < seconds - 1e-4f && !quitRequested; t += dt)
                Step(dt);
        }

        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour b in Behaviours())
            {
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            float frameDelta = Time.deltaTime;
            fixedTime += frameDelta;
            while (fixedTime >= Time.fixedDeltaTime - 1e-6f && Time.fixedDeltaTime > 0)
            {
                fixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate", null, true);
                Physics2D.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameDelta;
            Broadcast("Update", null, true);
            foreach (MonoBehaviour b in Behaviours().Where(b => b.gameObject.activeInHierarchy))
                foreach (Coroutine c in b.coroutines.ToList())
                    if (!c.done && Time.frameCount >= c.resumeFrame && Time.time >= c.resumeTime)
                        Advance(c);
            Broadcast("LateUpdate", null, true);
            foreach (MonoBehaviour b in Behaviours())
                b.coroutines.RemoveAll(c => c.done);
            if (pendingScene != null)
                LoadScene(pendingScene);
        }

        internal static void Advance(Coroutine c)
        {
            if (!c.routine.MoveNext())
            {
                c.done = true;
                return;
            }
            c.resumeFrame = Time.frameCount + 1;
            // Only WaitForSeconds delays. Any other yielded value, a nested Coroutine too, resumes
            // on the next frame, while Unity waits for the nested routine to finish.
            c.resumeTime = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
        }

        /// <summary>Clears every object, scene, preference and clock, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in gameObjects)
                foreach (Object o in go.components.Prepend<Object>(go))
                    o.destroyed = true;
            gameObjects.Clear();
            scenes.Clear();
            pendingScene = activeScene = null;
            quitRequested = false;
            PlayerPrefs.DeleteAll();
            Time.timeScale = 1f;
            Time.time = Time.unscaledTime = fixedTime = 0f;
            Physics2D.overlaps.Clear();
            LeanTween.Clear();
            Advertisements.Advertisement.isReady = true;
            Advertisements.Advertisement.result = Advertisements.ShowResult.Finished;
            Assets.SimpleAndroidNotifications.NotificationManager.scheduled.Clear();
        }

        static IEnumerable<MonoBehaviour> Behaviours() => Live().SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();

        static bool Runs(Behaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy && !b.gameObject.asset;

        internal static void Broadcast(string message, object[] args, bool startedOnly)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (Runs(b) && (b.started || !startedOnly))
                    Call(b, message, args);
        }

        internal static void Call(Component target, string message, params object[] args)
        {
            MethodInfo method = Method(target.GetType(), message);
            if (method == null || target.destroyed)
                return;
            try
            {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name);
            return methods[(type, name)] = found;
        }

        /// <summary>Awake and OnEnable for behaviours that went live, OnDisable for those that
        /// stopped; with subtree, for the object's children too.</summary>
        internal static void Refresh(GameObject go, bool subtree)
        {
            if (loading || go.asset || go.destroyed)
                return;
            foreach (Transform t in subtree ? go.transform.Subtree() : new[] { go.transform })
            {
                foreach (Behaviour b in t.gameObject.components.OfType<Behaviour>().ToList())
                {
                    if (t.gameObject.activeInHierarchy)
                    {
                        if (!b.awoken)
                        {
                            b.awoken = true;
                            Call(b, "Awake");
                        }
                        if (b.enabled && !b.onEnabled && t.gameObject.activeInHierarchy)
                        {
                            b.onEnabled = true;
                            Call(b, "OnEnable");
                        }
                    }
                    if (b.onEnabled && !Runs(b))
                        Disable(b);
                }
            }
        }

        internal static void Disable(Behaviour b)
        {
            if (b.onEnabled)
            {
                b.onEnabled = false;
                Call(b, "OnDisable");
            }
            if (!b.gameObject.activeInHierarchy && b is MonoBehaviour m)
                m.StopAllCoroutines();
        }

        internal static void DestroyTree(GameObject go)
        {
            foreach (Transform t in go.transform.Subtree().Reverse())
            {
                foreach (Component c in t.gameObject.components)
                {
                    if (c is Behaviour b)
                        Disable(b);
                    if (c is MonoBehaviour m)
                        m.StopAllCoroutines();
                    c.destroyed = true;
                }
                t.gameObject.destroyed = true;
                gameObjects.Remove(t.gameObject);
            }
            go.transform.parent?.children.Remove(go.transform);
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.activeSelfValue = source.activeSelfValue;
            map[source] = clone;
            foreach (Component c in source.components)
            {
                Component copy = c is Transform ? clone.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform))
                    clone.Attach(copy);
                map[c] = copy;
            }
            clone.transform.localPosition = source.transform.localPosition;
            foreach (Transform child in source.transform.children)
            {
                GameObject childClone = CloneTree(child.gameObject, map);
                childClone.transform.parent = clone.transform;
                childClone.transform.localPosition = child.localPosition;
            }
            return clone;
        }

        /// <summary>Copies the component's own fields, pointing references to the cloned tree's
        /// parts at their clones.</summary>
        internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            object Remap(object value)
            {
                if (value is Object o && map.TryGetValue(o, out Object mapped))
                    return mapped;
                if (value is Array array && !(value is byte[]))
                {
                    var copy = (Array)array.Clone();
                    for (int i = 0; i < copy.Length; i++)
                        copy.SetValue(Remap(copy.GetValue(i)), i);
                    return copy;
                }
                return value;
            }
            if (from is Behaviour fb)
                ((Behaviour)to).enabled = fb.enabled;
            // All instance fields are copied, private ones without SerializeField too, and lists
            // and plain class instances are shared by reference. Unity's Instantiate copies only
            // serialized fields and gives the clone its own copies of serialized lists.
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(to, Remap(f.GetValue(from)));
            if (from is Transform ft)
                ((Transform)to).rotation = ft.rotation;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Host.RequestLoad(sceneName);
        /// <summary>
        /// An unknown index throws from First, and an unregistered name throws ArgumentException.
        /// Unity logs an error and loads nothing.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => Host.RequestLoad(Host.SceneName(sceneBuildIndex));
        public static Scene GetActiveScene() => new Scene { name = Host.activeScene, buildIndex = Host.activeSceneIndex };
    }
}
