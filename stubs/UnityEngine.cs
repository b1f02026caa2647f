// Stand-in for the Unity engine, not Unity itself: the members this game calls, plain and working,
// and the engine's own part (frames, a message to every object, scenes) in Engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion {
        public Vector3 eulerAngles;
        public static Quaternion Euler(Vector3 euler) => new Quaternion { eulerAngles = euler };

        // Turns a point about z only, which is all a 2D game needs.
        public static Vector3 operator *(Quaternion q, Vector3 v) {
            double a = q.eulerAngles.z * Math.PI / 180, cos = Math.Cos(a), sin = Math.Sin(a);
            return new Vector3((float)(v.x * cos - v.y * sin), (float)(v.x * sin + v.y * cos), v.z);
        }
    }

    public struct Color {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public static class ColorUtility {
        // Reads #RRGGBB or #RRGGBBAA.
        public static bool TryParseHtmlString(string html, out Color color) {
            color = new Color();
            // Unity also reads #RGB and #RGBA and colour names such as "red"; this stub returns
            // false for all of these.
            if (html == null || !html.StartsWith("#") || (html.Length != 7 && html.Length != 9)) return false;
            if (!uint.TryParse(html.Substring(1).PadRight(8, 'F'), NumberStyles.HexNumber, null, out uint v)) return false;
            color = new Color((v >> 24) / 255f, (v >> 16 & 255) / 255f, (v >> 8 & 255) / 255f, (v & 255) / 255f);
            return true;
        }
    }

    public class Texture {
        public string name;
    }

    public class TextAsset {
        public string text;
    }

    public static class Resources {
        // Reads the file of that path, with any extension, under Resources/ beside the program.
        public static T Load<T>(string path) where T : class {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*") : new string[0];
            if (files.Length == 0) return null;
            if (typeof(T) == typeof(TextAsset)) return new TextAsset { text = File.ReadAllText(files[0]) } as T;
            return new Texture { name = path } as T;
        }
    }

    public static class JsonUtility {
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    public class MaterialPropertyBlock {
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) => textures.GetValueOrDefault(name);
    }

    public class Transform {
        /// <summary>
        /// There is no parent hierarchy here, so position and localPosition are independent fields;
        /// in Unity each derives from the other.
        /// </summary>
        public Vector3 position, localPosition;
        public Quaternion rotation;
        public Vector3 TransformPoint(Vector3 point) => position + rotation * point;
    }

    public class Component {
        public GameObject gameObject;
        internal bool started;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component { }

    public class GameObject {
        internal static List<GameObject> scene = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        public string name;
        public bool activeSelf = true;
        public Transform transform = new Transform();

        public GameObject(string name) { this.name = name; scene.Add(this); }
        /// <summary>
        /// Unity would also call OnEnable or OnDisable here; this stub only sets the flag.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component, new() {
            T component = new T { gameObject = this };
            components.Add(component);
            // Awake runs at once even on an inactive object; Unity waits until the object is
            // activated.
            Engine.Call(component, "Awake", null);
            return component;
        }

        public T GetComponent<T>() where T : class => components.Find(c => c is T) as T;

        /// <summary>
        /// A method no component has is silently skipped; Unity's default SendMessage logs an error
        /// when there is no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null) {
            foreach (Component c in components.ToArray()) Engine.Call(c, methodName, value);
        }
    }

    public class MeshRenderer : Component {
        public MaterialPropertyBlock propertyBlock;
        public void SetPropertyBlock(MaterialPropertyBlock properties) { propertyBlock = properties; }
    }

    public struct Bounds {
        public Vector3 max;
    }

    public class SpriteRenderer : Component {
        public Color color;
        public Vector3 size;
        public Bounds bounds => new Bounds { max = transform.position + new Vector3(size.x / 2, size.y / 2, 0) };
    }

    public class LineRenderer : Component {
        Vector3[] positions = new Vector3[2];
        public Color startColor, endColor;
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Camera : Component {
        public static Camera main;
        /// <summary>
        /// Unity finds main by the MainCamera tag; here it is the last Camera to wake.
        /// </summary>
        void Awake() { main = this; }
    }

    public static class Time {
        public static float time, deltaTime;
    }

    public static class Input {
        // Set by whoever plays; it holds for the next frame only.
        public static bool mouseButtonDown;
        public static bool GetMouseButtonDown(int button) => mouseButtonDown;
    }

    public static class Random {
        static System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    /// <summary>
    /// The engine's part: frames that call Start once and then Update on active objects, and a
    /// message to every object. An exception in a script is written out and the frame goes on.
    /// </summary>
    public static class Engine {
        public static void Frame(float deltaTime) {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (GameObject go in GameObject.scene.ToArray()) {
                foreach (Component c in go.components.ToArray()) {
                    if (!go.activeSelf || !GameObject.scene.Contains(go)) break;
                    if (!c.started) {
                        c.started = true;
                        Call(c, "Start", null);
                    }
                    Call(c, "Update", null);
                }
            }
            Input.mouseButtonDown = false;
        }

        public static void SendToAll(string methodName, object value = null) {
            foreach (GameObject go in GameObject.scene.ToArray()) {
                if (GameObject.scene.Contains(go)) go.SendMessage(methodName, value);
            }
        }

        internal static void Call(Component target, string methodName, object value) {
            MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null) return;
            try {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
            } catch (TargetInvocationException e) {
                Console.WriteLine(e.InnerException);
            }
        }
    }
}

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        public static int activeSceneIndex;

        // Ends the objects of the scene that ran and keeps the index of the one loaded.
        public static void LoadScene(int sceneBuildIndex) {
            // This clears the scene at once, without OnDestroy calls; Unity finishes loading on
            // the next frame.
            GameObject.scene.Clear();
            activeSceneIndex = sceneBuildIndex;
        }
    }
}
