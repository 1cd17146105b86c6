// Stand-in for the Unity player: the frame loop that calls the scripts (Awake, OnEnable, Start,
// FixedUpdate with the physics step, Update, coroutines, tweens, LateUpdate, end of frame,
// destroys, scene loads) at 60 simulated frames a second, and the host's side of it: scene
// builders, registered assets and prefabs, and a reset for tests. Also Time, Input, Screen,
// Application, Debug, PlayerPrefs, Resources and LayerMask.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static int building;
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<Object> toDestroy = new List<Object>();
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static List<KeyValuePair<float, Action>> timers = new List<KeyValuePair<float, Action>>();
        static string sceneToLoad;
        static float fixedTime;

        public static string activeScene { get; private set; }
        internal static int frameCount { get; private set; }
        // Exceptions thrown by the scripts' callbacks: the engine logs them and goes on.
        public static int exceptionCount { get; private set; }
        public static bool quitRequested { get; internal set; }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        public static void RegisterAsset(string name, Object asset) { Resources.assets[name] = asset; }

        // A GameObject that is an asset: never awake, only copied by Instantiate.
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            go.isAsset = true;
            return go;
        }

        // Runs the host's building code with Awake and OnEnable held back until it is done.
        public static void Build(Action build)
        {
            building++;
            try
            {
                build();
            }
            finally
            {
                building--;
            }
            foreach (GameObject go in roots.ToArray()) Refresh(go);
        }

        public static void LoadScene(string name)
        {
            foreach (GameObject go in roots.ToArray())
                if (!go.keepOnLoad && !go.isAsset) DestroyNow(go);
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            activeScene = name;
            Build(build);
        }

        internal static void RequestScene(string name) { sceneToLoad = name; }

        // For the stand-ins of outside services: answers that come a moment later, in real time.
        internal static void After(float seconds, Action action)
        {
            timers.Add(new KeyValuePair<float, Action>(Time.realtimeSinceStartup + seconds, action));
        }

        internal static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds * 60));
            for (int i = 0; i < frames && !quitRequested; i++) Frame();
        }

        internal static void Frame()
        {
            frameCount++;
            Time.Advance(1f / 60);
            Input.BeginFrame();
            RunStarts();
            fixedTime += Time.deltaTime;
            while (fixedTime >= Time.fixedDeltaTime && Time.timeScale > 0)
            {
                fixedTime -= Time.fixedDeltaTime;
                foreach (MonoBehaviour b in behaviours.ToArray())
                    if (b.fixedUpdate != null && b.started && b.enabledState) Safely(b.fixedUpdate);
                Physics2D.Step(Time.fixedDeltaTime);
                RunStarts();
            }
            RunStarts();
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.update != null && b.started && b.enabledState) Safely(b.update);
            ResumeCoroutines(false);
            LeanTween.Tick();
            Animator.Tick();
            ParticleSystem.Tick();
            AudioSource.Tick();
            foreach (var timer in timers.ToArray())
                if (Time.realtimeSinceStartup >= timer.Key)
                {
                    timers.Remove(timer);
                    Safely(timer.Value);
                }
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.lateUpdate != null && b.started && b.enabledState) Safely(b.lateUpdate);
            Renderer.CheckVisibility();
            ResumeCoroutines(true);
            ProcessDestroys();
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                LoadScene(name);
            }
            PlayerPrefs.Flush();
            Input.EndFrame();
        }

        // Ends everything, as a new start of the program would: objects (with their OnDestroy),
        // tweens, time, input, the prefs in memory and the random generator.
        public static void Reset()
        {
            foreach (GameObject go in roots.ToArray())
                if (!go.isAsset) DestroyNow(go);
            ProcessDestroys();
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            scenes.Clear();
            Resources.assets.Clear();
            Physics2D.Clear();
            Renderer.renderers.Clear();
            Camera.cameras.Clear();
            LeanTween.Clear();
            Animator.Clear();
            ParticleSystem.Clear();
            AudioSource.Clear();
            AudioListener.volume = 1;
            timers.Clear();
            MoPubAndroid.Clear();
            GPCManager.Clear();
            Purchasing.UnityPurchasing.Clear();
            sceneToLoad = null;
            activeScene = null;
            frameCount = 0;
            fixedTime = 0;
            exceptionCount = 0;
            quitRequested = false;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Load();
            Random.InitState(Environment.TickCount);
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.started || !b.enabledState || b.destroyed) continue;
                b.started = true;
                object result = Call(b, "Start");
                if (result is IEnumerator) b.StartCoroutine((IEnumerator)result);
            }
        }

        internal static void Refresh(GameObject go, Component only = null)
        {
            if (building > 0 || go.destroyed) return;
            bool active = go.IsLive && go.activeInHierarchy;
            foreach (Component c in only != null ? new[] { only } : go.components.ToArray())
            {
                if (c.destroyed) continue;
                c.Refresh(active);
                if (!active && c is MonoBehaviour) ((MonoBehaviour)c).StopAllCoroutines();
            }
            if (only != null) return;
            foreach (Transform child in go.transform.children.ToArray())
                Refresh(child.gameObject);
        }

        internal static void Destroy(Object obj)
        {
            if (!toDestroy.Contains(obj)) toDestroy.Add(obj);
        }

        static void ProcessDestroys()
        {
            while (toDestroy.Count > 0)
            {
                Object obj = toDestroy[0];
                toDestroy.RemoveAt(0);
                if (!obj.destroyed) DestroyNow(obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray())
                    DestroyComponent(c);
                go.transform.Detach();
                go.destroyed = true;
                return;
            }
            var component = (Component)obj;
            // Destroying a Transform is silently ignored here, whereas Unity logs an error saying
            // the Transform can't be destroyed and you should destroy the GameObject instead.
            if (component is Transform) return;
            DestroyComponent(component);
            component.gameObject.components.Remove(component);
        }

        static void DestroyComponent(Component c)
        {
            var b = c as MonoBehaviour;
            if (b != null)
            {
                b.StopAllCoroutines();
                if (b.enabledState)
                {
                    b.enabledState = false;
                    Call(b, "OnDisable");
                }
                if (b.awoken) Call(b, "OnDestroy");
            }
            c.Removed();
            c.destroyed = true;
        }

        // Finds a method by name on the type or its base types, public or not, with the given
        // number of parameters.
        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            string key = type.FullName + "." + name + "/" + parameters;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == parameters)
                    {
                        found = m;
                        break;
                    }
            methods[key] = found;
            return found;
        }

        internal static Action Callback(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name, 0);
            return m == null ? null : () => Invoke(b, m, null);
        }

        internal static object Call(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name, 0);
            return m == null ? null : Invoke(b, m, null);
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
                return null;
            }
        }

        internal static void Safely(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        internal static void LogException(Exception e)
        {
            exceptionCount++;
            Console.Error.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return c;
            }
            owner.coroutines.Add(c);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void Finish(Coroutine c)
        {
            c.finished = true;
            c.owner.coroutines.Remove(c);
            coroutines.Remove(c);
        }

        static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
                more = false;
            }
            if (!more || c.finished)
            {
                Finish(c);
                return;
            }
            // Only WaitForSeconds, WaitForSecondsRealtime and WaitForEndOfFrame get special
            // handling here. Any other yielded value, including a Coroutine from a nested
            // StartCoroutine, just waits one frame, unlike Unity, which waits for a yielded
            // Coroutine to finish.
            object current = c.routine.Current;
            c.resumeFrame = frameCount + 1;
            c.resumeTime = c.resumeRealtime = -1;
            c.endOfFrame = current is WaitForEndOfFrame;
            if (current is WaitForSeconds) c.resumeTime = Time.time + ((WaitForSeconds)current).seconds;
            if (current is WaitForSecondsRealtime) c.resumeRealtime = Time.realtimeSinceStartup + ((WaitForSecondsRealtime)current).seconds;
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.finished || c.endOfFrame != endOfFrame) continue;
                if (!endOfFrame && frameCount < c.resumeFrame) continue;
                if (c.resumeTime >= 0 && Time.time < c.resumeTime) continue;
                if (c.resumeRealtime >= 0 && Time.realtimeSinceStartup < c.resumeRealtime) continue;
                Step(c);
            }
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        /// <summary>
        /// This is fixed at 0.02 and read-only here, unlike Unity, where fixedDeltaTime defaults to
        /// 0.02 but can be set.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }

        /// <summary>
        /// realtimeSinceStartup advances by simulated frames of 1/60 s rather than wall-clock time
        /// as in Unity, so WaitForSecondsRealtime and Player.After follow the frame count.
        /// </summary>
        internal static void Advance(float frame)
        {
            deltaTime = frame * timeScale;
            time += deltaTime;
            realtimeSinceStartup += frame;
        }

        internal static void Reset()
        {
            timeScale = 1;
            time = deltaTime = realtimeSinceStartup = 0;
        }
    }

    /// <summary>
    /// Only three keys exist here; Unity's KeyCode has many more.
    /// </summary>
    public enum KeyCode { None, Space, Escape }

    /// <summary>
    /// Unity also has a Canceled phase, which this stub never reports.
    /// </summary>
    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 deltaPosition;
        public Vector2 position;
    }

    // The state of the touch screen and keys for the current frame, set by the touch-screen
    // stand-in.
    public static class Input
    {
        static bool pressed, wasPressed, down, up;
        static Vector3 position, previousPosition;
        static HashSet<KeyCode> keys = new HashSet<KeyCode>(), previousKeys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return position; } }
        /// <summary>
        /// Only button 0 is tracked, so any other button gives false here, while Unity also reports
        /// the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && pressed; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !previousKeys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && previousKeys.Contains(key); }

        /// <summary>
        /// There is at most one touch here, the pointer set by SetTouch, unlike Unity's
        /// multi-touch.
        /// </summary>
        public static int touchCount { get { return pressed || up ? 1 : 0; } }

        public static Touch GetTouch(int index)
        {
            if (index >= touchCount) throw new ArgumentException("Index out of bounds.");
            var t = new Touch { position = position, deltaPosition = position - previousPosition };
            t.phase = down ? TouchPhase.Began : up ? TouchPhase.Ended : t.deltaPosition != Vector2.zero ? TouchPhase.Moved : TouchPhase.Stationary;
            return t;
        }

        internal static void SetTouch(bool isPressed, Vector3 at)
        {
            pressed = isPressed;
            position = at;
        }

        internal static void SetKey(KeyCode key, bool held)
        {
            if (held) keys.Add(key);
            else keys.Remove(key);
        }

        internal static void BeginFrame()
        {
            down = pressed && !wasPressed;
            up = !pressed && wasPressed;
        }

        internal static void EndFrame()
        {
            wasPressed = pressed;
            previousPosition = position;
            previousKeys = new HashSet<KeyCode>(keys);
        }

        internal static void Reset()
        {
            pressed = wasPressed = down = up = false;
            position = previousPosition = Vector3.zero;
            keys.Clear();
            previousKeys.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed here, unlike Unity, which reports the actual screen or window.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public static class Application
    {
        /// <summary>
        /// Always true here; in Unity it is false in edit mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }

        // The folder named by GAME_DATA_PATH, else one under the user's home.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".climber-game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// The URL is only printed here; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[open url] " + url); }

        public static void Quit()
        {
            Console.WriteLine("[quit]");
            // Unity ends the application, but here only quitRequested is set, which stops
            // Player.Run after the current frame finishes.
            Player.quitRequested = true;
        }
    }

    public static class Debug
    {
        public static bool quiet;

        public static void Log(object message)
        {
            if (!quiet) Console.WriteLine(message);
        }

        public static void LogError(object message) { Console.Error.WriteLine("[error] " + message); }
    }

    // Kept in a file under Application.persistentDataPath, written at the end of a frame that
    // changed it.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static bool dirty;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null) Load();
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            string v;
            // All values share one string table, so GetInt or GetFloat on a key stored as
            // non-numeric text throws a FormatException, whereas Unity keeps the types apart and
            // returns the default.
            return Values.TryGetValue(key, out v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetInt(string key, int value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }

        public static float GetFloat(string key, float defaultValue)
        {
            string v;
            return Values.TryGetValue(key, out v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetFloat(string key, float value) { SetString(key, value.ToString("R", CultureInfo.InvariantCulture)); }

        public static string GetString(string key, string defaultValue)
        {
            string v;
            return Values.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            dirty = true;
        }

        public static void DeleteAll()
        {
            Values.Clear();
            dirty = true;
        }

        static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in Values)
                lines.Add(Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value));
            File.WriteAllLines(FilePath, lines);
            dirty = false;
        }

        /// <summary>
        /// There is no public Save here; changes reach the file only through this call at the end
        /// of each Player frame, whereas Unity writes on PlayerPrefs.Save or on quitting.
        /// </summary>
        internal static void Flush()
        {
            if (dirty) Save();
        }

        internal static void Load()
        {
            values = new Dictionary<string, string>();
            dirty = false;
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                int i = line.IndexOf('=');
                if (i > 0) values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
            }
        }
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object asset;
            // Only assets added through Player.RegisterAsset are found, by exact key; nothing is
            // read from Resources folders as in Unity.
            return assets.TryGetValue(path, out asset) ? asset : null;
        }
    }

    public static class LayerMask
    {
        /// <summary>
        /// Built-in layer names such as Default are not in this table, so they give -1 here, unlike
        /// Unity, where Default gives 0.
        /// </summary>
        static readonly string[] layers = { "", "", "", "", "", "", "", "", "Character", "hammer", "Terrain", "eagle", "caveEntrance", "volcano", "avalanche", "gift" };

        public static int NameToLayer(string layerName) { return Array.IndexOf(layers, layerName); }
    }
}
