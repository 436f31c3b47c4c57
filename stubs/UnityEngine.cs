// Stand-in for Unity's engine (UnityEngine): the types and members that the game's scripts call,
// and the little of the player loop that they rely on. Engine is the stand-in's own: the host
// registers its scenes there and lets time pass. What a player would see or hear is printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

#pragma warning disable 660, 661

namespace UnityEngine
{
    public class SerializeField : Attribute
    {
    }

    public class MultilineAttribute : Attribute
    {
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        //破棄されたオブジェクトはnullと等しい
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull == bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Components on inactive GameObjects are included here, unlike Unity, whose
            // FindObjectsOfType skips them.
            return Engine.objects.SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            AddComponent<Transform>();
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        /// <summary>
        /// Only the flag changes and a line is printed: no OnEnable or OnDisable is sent, and
        /// Engine.Step still runs Update on this object's scripts, which Unity stops for an
        /// inactive object.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active != value)
                Console.WriteLine(name + (value ? " shown" : " hidden"));
            active = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.name = name;
            c.gameObject = this;
            components.Add(c);
            // Awake is sent even when the GameObject is inactive, while Unity waits until the
            // object is first activated.
            Engine.Call(c, "Awake");
            return c;
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToArray())
                Engine.Call(c, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }
    }

    public class Behaviour : Component
    {
        bool on = true;

        public bool enabled
        {
            get { return on; }
            // Setting enabled only prints a line; Engine.Step still calls Start and Update on a
            // disabled behaviour, which Unity does not.
            set
            {
                if (on != value)
                    Console.WriteLine(name + (value ? " on" : " off"));
                on = value;
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(Tuple.Create(Time.time + time, this, methodName));
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion localRotation;

        public Vector3 eulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }
    }

    public class AudioClip : Object
    {
    }

    public class Mesh : Object
    {
    }

    public class Material : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        bool muted;

        public bool isPlaying { get; private set; }

        public bool mute
        {
            get { return muted; }
            set
            {
                if (muted != value)
                    Console.WriteLine(name + (value ? " muted" : " unmuted"));
                muted = value;
            }
        }

        public void Play()
        {
            // isPlaying stays true until Pause, as nothing here ends the clip; in Unity it turns
            // false once the clip finishes.
            isPlaying = true;
            Console.WriteLine(name + " plays " + clip.name);
        }

        public void Pause()
        {
            isPlaying = false;
            Console.WriteLine(name + " paused");
        }

        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine(name + " plays once " + clip.name);
        }
    }

    public class Light : Behaviour
    {
    }

    public class MeshRenderer : Behaviour
    {
        public Material material;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public struct Vector3
    {
        public static readonly Vector3 zero = new Vector3(0, 0, 0);
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    //描画はしないので回転は角度のまま持つ
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(Vector3 euler)
        {
            return new Quaternion { eulerAngles = euler };
        }
    }

    public struct Color
    {
        public static readonly Color white = new Color(1, 1, 1, 1), gray = new Color(0.5f, 0.5f, 0.5f, 1);
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public static int Min(int a, int b)
        {
            return Math.Min(a, b);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogException(Exception e)
        {
            Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime
        {
            // Always the fixed frame length of 0.02 seconds, whereas Unity reports the measured
            // time of the last frame.
            get { return Engine.FrameTime; }
        }
    }

    public static class Application
    {
        //登録されたシーンを作り、作ったものを覚える
        public static void LoadLevelAdditive(int index)
        {
            Console.WriteLine("scene " + index + " loaded");
            int first = Engine.objects.Count;
            Engine.Scenes[index]();
            Engine.loaded[index] = Engine.objects.Skip(first).ToList();
        }

        public static void UnloadLevel(int index)
        {
            if (!Engine.loaded.Remove(index, out List<GameObject> made)) return;
            made.ForEach(Engine.Destroy);
            Console.WriteLine("scene " + index + " unloaded");
        }
    }

    //作業ディレクトリのファイルに保存
    public static class PlayerPrefs
    {
        const string path = "PlayerPrefs.txt";
        internal static Dictionary<string, int> values;

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            File.WriteAllLines(path, Values.Select(p => p.Key + "=" + p.Value));
        }
    }

    //Stand-in only: what Unity's player does around the scripts
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        //ビルド番号ごとのシーン（ホストが登録）
        public static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly Dictionary<int, List<GameObject>> loaded = new Dictionary<int, List<GameObject>>();
        internal static readonly List<Tuple<float, MonoBehaviour, string>> invokes = new List<Tuple<float, MonoBehaviour, string>>();
        static int frames;

        //時間を進める（少なくとも1フレーム）
        public static void Step(float seconds)
        {
            for (int n = Math.Max(1, (int)Math.Round(seconds / FrameTime)); n > 0; n--)
            {
                Time.time = ++frames * FrameTime;
                MonoBehaviour[] live = Object.FindObjectsOfType<MonoBehaviour>();
                foreach (MonoBehaviour b in live.Where(b => !b.started))
                {
                    b.started = true;
                    Call(b, "Start");
                }
                foreach (MonoBehaviour b in live.Where(b => b != null))
                    Call(b, "Update");
                foreach (var i in invokes.Where(i => i.Item1 <= Time.time + 0.0001f).ToArray())
                {
                    invokes.Remove(i);
                    if (i.Item2 != null)
                        Call(i.Item2, i.Item3);
                }
            }
        }

        //新しい世界（テスト用）：すべて破棄、時間0、PlayerPrefsはファイルから読み直す
        public static void Reset()
        {
            objects.ToList().ForEach(Destroy);
            Scenes.Clear();
            loaded.Clear();
            invokes.Clear();
            frames = 0;
            Time.time = 0;
            PlayerPrefs.values = null;
        }

        internal static void Destroy(GameObject g)
        {
            g.destroyed = true;
            g.components.ForEach(c => c.destroyed = true);
            objects.Remove(g);
        }

        //Unityのメッセージ呼び出し：例外はコンソールに出して続ける
        internal static void Call(Object target, string method, params object[] args)
        {
            try
            {
                target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
