// Stand-in for the Unity engine, which does not run here and is not rebuilt: only the members that
// src/ and the example call, with Unity's rules for messages, coroutines and the frame's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public struct Vector3 {
        public float x, y, z;

        public Vector3 (float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator + (Vector3 a, Vector3 b) {
            return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator - (Vector3 a, Vector3 b) {
            return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 Lerp (Vector3 a, Vector3 b, float t) {
            t = Math.Clamp (t, 0f, 1f);
            return new Vector3 (a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public override string ToString () {
            return string.Format (CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }

    public struct Quaternion {
        public float x, y, z, w;
    }

    public class GameObject {
        internal static List<GameObject> scene = new List<GameObject> ();
        internal List<Component> components = new List<Component> ();
        public string name;
        public string tag = "Untagged";
        public Transform transform;
        public bool activeSelf { get; private set; } = true;

        public GameObject (string name) {
            this.name = name;
            transform = AddComponent<Transform> ();
            scene.Add (this);
        }

        /// <summary>
        /// Deactivating sends no message here, whereas Unity sends OnDisable to the object's
        /// enabled scripts.
        /// </summary>
        public void SetActive (bool value) {
            bool wasActive = activeSelf;
            activeSelf = value;
            if (value && !wasActive) {
                foreach (MonoBehaviour script in components.OfType<MonoBehaviour> ().ToArray ()) {
                    Host.Send (script, "OnEnable");
                }
            }
        }

        /// <summary>
        /// Only OnEnable is sent here on an active object; Unity also sends Awake before it.
        /// </summary>
        public T AddComponent<T> () where T : Component, new () {
            T component = new T { gameObject = this };
            components.Add (component);
            if (component is MonoBehaviour script && activeSelf) {
                Host.Send (script, "OnEnable");
            }
            return component;
        }

        public T GetComponent<T> () where T : Component {
            return components.OfType<T> ().FirstOrDefault ();
        }

        /// <summary>
        /// A tag with no active object gives null, as in Unity; an undefined tag also gives null
        /// here, whereas Unity throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag (string tag) {
            return scene.FirstOrDefault (o => o.activeSelf && o.tag == tag);
        }
    }

    public class Component {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T> () where T : Component {
            return gameObject.GetComponent<T> ();
        }
    }

    public class Transform : Component {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform> ();
        public Vector3 localPosition;
        public Quaternion localRotation;

        // Rotation and scale are left out: no caller needs them in world space.
        public Vector3 position {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        // As in Unity, the world position stays and the transform becomes the last child.
        public Transform parent {
            get { return parentTransform; }
            set {
                Vector3 world = position;
                parentTransform?.children.Remove (this);
                parentTransform = value;
                value?.children.Add (this);
                position = world;
            }
        }

        public Transform GetChild (int index) {
            return children[index];
        }

        public void SetAsLastSibling () {
            parentTransform.children.Remove (this);
            parentTransform.children.Add (this);
        }
    }

    public class MonoBehaviour : Component {
        /// <summary>
        /// A plain field here, so setting it to true sends nothing, whereas Unity sends OnEnable
        /// when a script on an active object is enabled.
        /// </summary>
        public bool enabled = true;
        internal bool started;

        public void StartCoroutine (IEnumerator routine) {
            Host.Resume (routine);
        }

        public static void print (object message) {
            Console.WriteLine (message);
        }
    }

    public class Rigidbody : Component {
        public bool isKinematic;
        public float mass = 1;
    }

    public class Camera : Component {
        public static Camera main => GameObject.FindGameObjectWithTag ("MainCamera")?.GetComponent<Camera> ();
    }

    public static class Time {
        public static float time;
        /// <summary>
        /// Fixed in this stub, so every frame adds exactly 0.02 to Time.time; Unity measures
        /// deltaTime frame by frame.
        /// </summary>
        public static float deltaTime = 0.02f;
    }

    public static class Random {
        static readonly System.Random random = new System.Random ();

        public static int Range (int min, int max) {
            return random.Next (min, max);
        }

        public static float Range (float min, float max) {
            return min + (float)random.NextDouble () * (max - min);
        }
    }

    // Kept in memory only.
    public static class PlayerPrefs {
        static readonly Dictionary<string, int> values = new Dictionary<string, int> ();

        public static bool HasKey (string key) {
            return values.ContainsKey (key);
        }

        public static int GetInt (string key) {
            return values.GetValueOrDefault (key);
        }

        public static void SetInt (string key, int value) {
            values[key] = value;
        }

        public static void DeleteAll () {
            values.Clear ();
        }
    }

    public static class Application {
        public static int loadedLevel = -1;

        // Unity unloads the open scene.
        public static void LoadLevel (int index) {
            // Objects and coroutines are dropped here with no message, whereas Unity sends
            // OnDisable and OnDestroy to the scripts it unloads.
            loadedLevel = index;
            GameObject.scene.Clear ();
            Host.routines.Clear ();
        }
    }

    public class WaitForSeconds {
        internal float seconds;

        public WaitForSeconds (float seconds) {
            this.seconds = seconds;
        }
    }

    public class AnimationClip {
        public float length;
    }

    public class Animation : Component {
        readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip> ();
        internal float startTime;
        public AnimationClip clip;
        public bool isPlaying { get; internal set; }

        public void AddClip (AnimationClip clip, string newName) {
            clips[newName] = clip;
        }

        public AnimationClip GetClip (string name) {
            return clips.GetValueOrDefault (name);
        }

        public void Play () {
            startTime = Time.time;
            isPlaying = true;
        }
    }

    // Not Unity API: the host's part, frames and messages, that Unity's player plays.
    public static class Host {
        internal static List<(IEnumerator body, int frame, float until)> routines = new List<(IEnumerator, int, float)> ();
        static int frame;

        // Calls a script's message method by name, private or public, as Unity does.
        internal static void Send (MonoBehaviour script, string message) {
            if (script.enabled) {
                script.GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (script, null);
            }
        }

        // Runs a routine up to its next yield; null waits for the next frame, WaitForSeconds for
        // that much of Time.time.
        internal static void Resume (IEnumerator body) {
            if (body.MoveNext ()) {
                WaitForSeconds wait = body.Current as WaitForSeconds;
                routines.Add ((body, frame, wait == null ? 0 : Time.time + wait.seconds));
            }
        }

        static IEnumerable<MonoBehaviour> Scripts () {
            return GameObject.scene.ToArray ().SelectMany (o => o.components.OfType<MonoBehaviour> ());
        }

        // One frame of Time.deltaTime, in Unity's order: Start and Update, then coroutines,
        // then the animation step.
        public static void Frame () {
            frame++;
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour script in Scripts ()) {
                if (script.gameObject.activeSelf && script.enabled) {
                    if (!script.started) {
                        script.started = true;
                        Send (script, "Start");
                    }
                    Send (script, "Update");
                }
            }
            foreach (var routine in routines.ToArray ()) {
                if (routine.frame < frame && Time.time >= routine.until && routines.Remove (routine)) {
                    Resume (routine.body);
                }
            }
            foreach (Animation animation in GameObject.scene.Select (o => o.GetComponent<Animation> ())) {
                if (animation != null && animation.isPlaying && Time.time >= animation.startTime + animation.clip.length) {
                    animation.isPlaying = false;
                }
            }
        }

        public static void Quit () {
            foreach (MonoBehaviour script in Scripts ()) {
                if (script.gameObject.activeSelf) {
                    Send (script, "OnApplicationQuit");
                }
            }
        }
    }
}

namespace UnityEngine.UI {
    public class Text : Component {
        public string text;
    }

    public class Button : Component {
    }
}

namespace UnityEngine.SceneManagement {
}
