// Stand-in for the Unity engine (Unity 4's API): the built-in components, ray casts over sphere colliders,
// flat-ground character movement, cameras, layers and the immediate-mode GUI. Nothing is drawn: each label
// and box that OnGUI draws is recorded for the frame, so that the host can print it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public static string[] names = { "Default" };
        public int value;
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public override string ToString() => value.ToString();
    }

    public struct Ray { public Vector3 origin, direction; }
    public struct RaycastHit { public Collider collider; public Vector3 point, normal; }

    public class Collider : Component { }
    public class SphereCollider : Collider { public float radius = 0.5f; }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) =>
            Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);

        // The nearest active sphere collider on a layer of the mask that the ray enters within distance.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            foreach (SphereCollider c in Object.FindObjectsOfType(typeof(SphereCollider)))
            {
                if ((layerMask & 1 << c.gameObject.layer) == 0) continue;
                Vector3 center = c.transform.position, oc = origin - center;
                float b = Vector3.Dot(oc, d), disc = b * b - Vector3.Dot(oc, oc) + c.radius * c.radius;
                float t = -b - MathF.Sqrt(Math.Max(disc, 0));
                if (disc < 0 || t < 0 || t > distance) continue;
                distance = t;
                hitInfo.collider = c;
                hitInfo.point = origin + d * t;
                hitInfo.normal = (hitInfo.point - center).normalized;
            }
            return hitInfo.collider != null;
        }
    }

    // Moves over flat ground at height 0.
    public class CharacterController : Collider
    {
        public bool isGrounded;

        public void Move(Vector3 motion)
        {
            Vector3 p = transform.position + motion;
            isGrounded = p.y <= 0;
            if (isGrounded) p.y = 0;
            transform.position = p;
        }
    }

    public class Camera : Component
    {
        public float fieldOfView = 60, orthographicSize = 5;
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main => (Camera)Object.FindObjectsOfType(typeof(Camera)).FirstOrDefault(c => ((Camera)c).gameObject.tag == "MainCamera");

        float Tan => MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);
        float Aspect => (float)Screen.width / Screen.height;

        public Ray ScreenPointToRay(Vector3 position)
        {
            var d = new Vector3((position.x / Screen.width * 2 - 1) * Tan * Aspect, (position.y / Screen.height * 2 - 1) * Tan, 1);
            return new Ray { origin = transform.position, direction = (transform.rotation * d).normalized };
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((l.x / (l.z * Tan * Aspect) + 1) / 2 * Screen.width, (l.y / (l.z * Tan) + 1) / 2 * Screen.height, l.z);
        }
    }

    public class Material
    {
        public Color color = Color.white;
        public override string ToString() => color.ToString();
    }

    public class Renderer : Component
    {
        public Material material = new Material();
        public bool isVisible = true;
    }

    public class TextMesh : Component { public string text; }
    public class Texture : Object { }
    public class Texture2D : Texture { }

    public class Animator : Component
    {
        Dictionary<string, int> parameters;
        public int GetInteger(string name) => parameters != null && parameters.TryGetValue(name, out int v) ? v : 0;
        public void SetInteger(string name, int value) => (parameters ??= new Dictionary<string, int>())[name] = value;
    }

    // Plays for length seconds from the time its object becomes active.
    public class AudioSource : Component
    {
        public float length = 1;
        float started;
        void OnEnable() => started = Time.time;
        public bool isPlaying => Time.time < started + length;
    }

    // Alive for duration seconds from the time its object becomes active.
    public class ParticleSystem : Component
    {
        public float duration = 1;
        float started;
        void OnEnable() => started = Time.time;
        public bool IsAlive() => Time.time < started + duration;
    }

    public enum TextAnchor { MiddleCenter }
    public class RectOffset { public int left, bottom; }
    public class GUIStyleState { public Color textColor; }
    public class GUILayoutOption { }

    [Serializable]
    public class GUIStyle
    {
        public int fontSize;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
        public RectOffset padding = new RectOffset(), margin = new RectOffset();

        public GUIStyle() { }
        /// <summary>
        /// Only fontSize and alignment are copied here, while Unity's copy constructor copies every
        /// setting, including normal, padding and margin.
        /// </summary>
        public GUIStyle(GUIStyle other) { fontSize = other.fontSize; alignment = other.alignment; }
    }

    public static class GUI
    {
        public static List<string> drawn = new List<string>();
        public static void Label(Rect position, string text) => drawn.Add(text);
        public static void Label(Rect position, string text, GUIStyle style) => drawn.Add(text);
        public static void Box(Rect position, string text, GUIStyle style) => drawn.Add(text);
    }

    public static class GUILayout
    {
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.drawn.Add(text);
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static void BeginVertical() { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
        /// <summary>
        /// This gives null here, unlike Unity, which returns an option carrying the size.
        /// </summary>
        public static GUILayoutOption Width(float width) => null;
        public static GUILayoutOption Height(float height) => null;
    }
}
