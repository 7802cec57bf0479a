// Stand-in for the Unity engine (Unity 4's API): the frame loop, scenes, resources, input, screen, time
// and console. Engine is the stand-in's own runner: the host registers its scenes there and steps frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Engine
    {
        public static List<GameObject> roots = new List<GameObject>();
        public static List<Action> scenes = new List<Action>();
        internal static HashSet<GameObject> kept = new HashSet<GameObject>();

        // The active components of the scene, roots in order, each object's components before its children.
        internal static IEnumerable<Component> Live() => roots.ToArray().SelectMany(Live);

        static IEnumerable<Component> Live(GameObject go) =>
            go.activeSelf ? go.components.Concat(go.transform.children.SelectMany(t => Live(t.gameObject))) : Enumerable.Empty<Component>();

        // One frame with a fixed step: Start for what became active, then FixedUpdate, Update,
        // coroutines, LateUpdate and OnGUI, each for what was active at the frame's top and still is.
        public static void Step()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            var live = Live().ToList();
            Func<Component, bool> alive = c => !c.destroyed && c.gameObject.activeInHierarchy;
            foreach (var m in live.OfType<MonoBehaviour>().Where(m => !m.started && alive(m)))
            {
                m.started = true;
                m.Send("Start");
            }
            foreach (string phase in new[] { "FixedUpdate", "Update", null, "LateUpdate", "OnGUI" })
            {
                if (phase == "OnGUI") GUI.drawn.Clear();
                foreach (var c in live.Where(alive))
                    if (phase != null) c.Send(phase);
                    else if (c is MonoBehaviour m) m.RunRoutines();
            }
            Input.EndFrame();
        }
    }

    public static class Time
    {
        public static float time, deltaTime = 0.02f, fixedDeltaTime = 0.02f;
        public static int frameCount;
    }

    public enum KeyCode { R, Escape, F11, LeftControl }

    public static class Input
    {
        public static Dictionary<string, float> axes = new Dictionary<string, float>();
        // held, pressed in this frame, released in this frame, and tapped: released at the frame's end.
        public static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), taps = new HashSet<KeyCode>();
        public static string inputString = "";

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            up.UnionWith(taps);
            held.ExceptWith(taps);
            taps.Clear();
            inputString = "";
        }
    }

    public struct Resolution { public int width, height; }

    public static class Screen
    {
        public static int width = 800, height = 600;
        public static bool lockCursor, fullScreen;
        public static Resolution currentResolution => new Resolution { width = 1280, height = 720 };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogException(Exception exception) => Log(exception.GetType().Name + ": " + exception.Message + " " + exception.StackTrace?.Split('\n')[0].Trim());
    }

    public static class Application
    {
        public static bool runInBackground, isLoadingLevel;

        // Clears the scene but what is kept, builds the scene of that index, then enables what it made.
        public static void LoadLevel(int index)
        {
            foreach (var go in Engine.roots.Except(Engine.kept).ToArray()) Object.Destroy(go);
            int first = Engine.roots.Count;
            isLoadingLevel = true;
            Engine.scenes[index]();
            isLoadingLevel = false;
            foreach (var go in Engine.roots.Skip(first).Where(go => go.activeSelf).ToArray())
            {
                Debug.Log("active: " + go.name);
                go.Activate(true);
            }
        }

        // There is no browser: the URL and the script are printed.
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        public static void ExternalEval(string script) => Debug.Log("ExternalEval: " + script);
    }

    public static class Resources
    {
        public static Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        public static Object Load(string path) => prefabs.TryGetValue(path, out var o) ? o : null;
    }

    public class WWW
    {
        readonly Task<string> load;

        public WWW(string url)
        {
            var uri = new Uri(url);
            load = Task.Run(() => uri.IsFile ? File.ReadAllText(uri.LocalPath) : new HttpClient().GetStringAsync(uri).Result);
        }

        public bool isDone => load.IsCompleted;
        public string text => load.IsCompletedSuccessfully ? load.Result : "";
    }
}
