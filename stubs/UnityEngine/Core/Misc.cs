// Stand-in for Unity's UnityEngine (engine): Debug, Resources, Application, AnimationCurve/Keyframe (WrapMode is in Modules/Animation.cs),
// and UnityEngine.SceneManagement (Scene, SceneManager).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    /// <summary>Writes to Engine.Logs and the Console.</summary>
    public static class Debug
    {
        private static void Write(LogType type, string message)
        {
            lock (Engine.Logs) Engine.Logs.Add((type, message));
            Console.WriteLine(type == LogType.Log ? message : "[" + type + "] " + message);
        }

        private static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message) => Write(LogType.Log, Text(message));
        /// <summary>
        /// The context object is ignored here; in Unity it lets the Editor console highlight that
        /// object.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, Text(message));
        public static void LogWarning(object message) => Write(LogType.Warning, Text(message));
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, Text(message));
        public static void LogError(object message) => Write(LogType.Error, Text(message));
        public static void LogError(object message, Object context) => Write(LogType.Error, Text(message));

        public static void LogException(Exception exception)
        {
            while (exception is System.Reflection.TargetInvocationException && exception.InnerException != null)
            {
                exception = exception.InnerException;
            }
            Write(LogType.Exception, exception == null ? "Null" : exception.ToString());
        }

        public static void LogException(Exception exception, Object context) => LogException(exception);

        public static void Assert(bool condition)
        {
            if (!condition) Write(LogType.Assert, "Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) Write(LogType.Assert, Text(message));
        }
    }

    /// <summary>Assets the host registered with Engine.RegisterResource, by path.</summary>
    public static class Resources
    {
        public static Object Load(string path) => Engine.LoadResource(path);

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = Engine.LoadResource(path);
            if (asset == null) return null;
            if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            return null;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        WSAPlayerX86 = 18,
        WSAPlayerX64 = 19,
        WSAPlayerARM = 20
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Engine.PersistentDataPath;
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Always true in this stub, while Unity returns false in edit mode.
        /// </summary>
        public static bool isPlaying => true;

        /// <summary>
        /// Only the three desktop player values are ever returned; no Editor or mobile platform is
        /// reported.
        /// </summary>
        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer
            : RuntimePlatform.LinuxPlayer;

        /// <summary>Sets Engine.QuitRequested; the host decides what to do.</summary>
        public static void Quit() => Engine.QuitRequested = true;
    }

    [Serializable]
    public struct Keyframe
    {
        [SerializeField] private float m_Time;
        [SerializeField] private float m_Value;
        [SerializeField] private float m_InTangent;
        [SerializeField] private float m_OutTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
        }

        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    /// <summary>Keys evaluated with Hermite interpolation through their tangents; clamped outside the keys' range.</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            if (keys != null) m_Keys.AddRange(keys);
            m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
        }

        public AnimationCurve() { }

        public Keyframe[] keys
        {
            get => m_Keys.ToArray();
            set
            {
                m_Keys = new List<Keyframe>(value ?? Array.Empty<Keyframe>());
                m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length => m_Keys.Count;

        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index > 0 && index < m_Keys.Count - 1)
            {
                Keyframe prev = m_Keys[index - 1], next = m_Keys[index + 1], k = m_Keys[index];
                float slope = (next.value - prev.value) / (next.time - prev.time);
                k.inTangent = slope;
                k.outTangent = slope;
                m_Keys[index] = k;
            }
            return index;
        }

        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
            if (i < m_Keys.Count && m_Keys[i].time == key.time) return -1;
            m_Keys.Insert(i, key);
            return i;
        }

        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0) return 0f;
            if (n == 1) return m_Keys[0].value;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
            int i = 0;
            while (m_Keys[i + 1].time < time) i++;
            Keyframe k0 = m_Keys[i], k1 = m_Keys[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float s = (time - k0.time) / dt;
            float s2 = s * s, s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly int m_Handle;

        private Scene(int handle) { m_Handle = handle; }

        internal static Scene Active => new Scene(1);
        internal static Scene DontDestroy => new Scene(-1);

        public string name => m_Handle == 1 ? "Main" : m_Handle == -1 ? "DontDestroyOnLoad" : null;

        /// <summary>The scene's root objects in creation order, inactive ones included.</summary>
        public GameObject[] GetRootGameObjects() => m_Handle == 0 ? new GameObject[0] : Engine.SceneRoots(m_Handle == -1).ToArray();
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene> sceneUnloaded;

        public static Scene GetActiveScene() => Scene.Active;

        internal static void RaiseSceneUnloaded(Scene scene)
        {
            UnityAction<Scene> handlers = sceneUnloaded;
            if (handlers == null) return;
            foreach (UnityAction<Scene> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(scene);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
