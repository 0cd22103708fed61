// Stand-in for the Unity engine, the host of the game's scripts, which is not rebuilt here: only the members
// that the scripts call, enough for them to run in a console program. Coroutines and Invoke run at once, the
// store, toasts and other calls to the device are written to the console, and PlayerPrefs are kept in a file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null);
        }
    }

    public class GameObject : Object
    {
        public string name;
        readonly List<MonoBehaviour> components = new List<MonoBehaviour>();

        public GameObject(string name)
        {
            this.name = name;
        }

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            Call(component, "Awake", null);
            return component;
        }

        // Calls the method on each component that has it, as the host delivers Start and UnitySendMessage.
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (MonoBehaviour component in components)
                received |= Call(component, methodName, value);
            if (!received)
                Debug.LogWarning("SendMessage " + methodName + " has no receiver!");
        }

        internal static bool Call(MonoBehaviour component, string methodName, object value)
        {
            MethodInfo method = component.GetType().GetMethod(methodName,
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            if (method == null)
                return false;
            method.Invoke(method.IsStatic ? null : component, method.GetParameters().Length == 0 ? null : new[] { value });
            return true;
        }
    }

    public class MonoBehaviour : Object
    {
        public GameObject gameObject;

        public static void print(object message)
        {
            Console.WriteLine(message);
        }

        public static void DontDestroyOnLoad(Object target)
        {
        }

        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
                if (routine.Current is IEnumerator inner)
                    StartCoroutine(inner);
        }

        public void Invoke(string methodName, float time)
        {
            GameObject.Call(this, methodName, null);
        }
    }

    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static readonly Dictionary<string, object> prefs = Load();

        static Dictionary<string, object> Load()
        {
            Dictionary<string, object> loaded = new Dictionary<string, object>();
            if (File.Exists(FileName))
                foreach (string[] line in File.ReadAllLines(FileName).Select(l => l.Split('\t', 3)))
                    loaded[line[1]] = line[0] == "Int32" ? int.Parse(line[2])
                        : line[0] == "Single" ? float.Parse(line[2], CultureInfo.InvariantCulture) : line[2];
            return loaded;
        }

        static void Set(string key, object value)
        {
            prefs[key] = value;
            Save();
        }

        static void Save()
        {
            File.WriteAllLines(FileName, prefs.Select(p =>
                p.Value.GetType().Name + "\t" + p.Key + "\t" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
        }

        public static bool HasKey(string key) { return prefs.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static void DeleteKey(string key)
        {
            prefs.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            prefs.Clear();
            Save();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }
    }

    public static class Application
    {
        // There is no store here: the address is written where the store would open it.
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL " + url);
        }
    }

    // The game's Android plugin on the device: calls are written to the console; the one typed call answers
    // whether a package is installed, from the comma-separated setting INSTALLED_PACKAGES.
    public class AndroidJavaClass : IDisposable
    {
        readonly string className;

        public AndroidJavaClass(string className)
        {
            this.className = className;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Console.WriteLine(className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            CallStatic(methodName, args);
            string installed = Environment.GetEnvironmentVariable("INSTALLED_PACKAGES") ?? "";
            return (T)(object)installed.Split(',').Contains(args[0]);
        }

        public void Dispose()
        {
        }
    }

    // A real GET of its address, done when it is made.
    public class WWW
    {
        public string error;
        public Texture texture;

        public WWW(string url)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                    client.GetAsync(url).GetAwaiter().GetResult().EnsureSuccessStatusCode();
                texture = new Texture();
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }

    public class Texture : Object
    {
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        // Reads the file of that name under Resources/ beside the program.
        public static Object Load(string path)
        {
            string file = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), path + ".*").FirstOrDefault();
            return file == null ? null : new TextAsset { text = File.ReadAllText(file) };
        }
    }
}
