// A stand-in for Unity's engine: time, input, saved values, camera, sound, sprites, UI and scenes.
// Its screen and speaker are the console: sounds and scene loads print one line each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class SerializeField : Attribute
    {
    }

    /// <summary>
    /// A fixed step of 0.02 s a frame.
    /// </summary>
    public static class Time
    {
        public static float deltaTime = 0.02f, time, timeSinceLevelLoad;
    }

    public enum KeyCode
    {
        A,
        D,
        E,
        R,
        S,
        Space,
        Escape,
        Mouse0
    }

    /// <summary>
    /// The keys held this frame and the frame before, as the host set them in Engine.
    /// </summary>
    public static class Input
    {
        internal static HashSet<KeyCode> now = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();

        public static Vector3 mousePosition => Engine.mouse;
        public static bool GetKey(KeyCode key) => now.Contains(key);
        public static bool GetKeyDown(KeyCode key) => now.Contains(key) && !before.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !now.Contains(key) && before.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>
    /// Values kept in memory; Save writes them to a file in the working folder that a later run reads.
    /// </summary>
    public static class PlayerPrefs
    {
        const string FileName = "playerprefs.txt";
        static Dictionary<string, string> values = File.Exists(FileName)
            ? File.ReadAllLines(FileName).Select(l => l.Split('=')).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key) => int.Parse(values[key], CultureInfo.InvariantCulture);
        public static float GetFloat(string key) => float.Parse(values[key], CultureInfo.InvariantCulture);

        public static void SetInt(string key, int value)
        {
            values[key] = value.ToString(CultureInfo.InvariantCulture);
        }

        public static void SetFloat(string key, float value)
        {
            values[key] = value.ToString(CultureInfo.InvariantCulture);
        }

        public static void Save()
        {
            File.WriteAllLines(FileName, values.Select(p => p.Key + "=" + p.Value));
        }

        public static void DeleteAll()
        {
            values.Clear();
        }
    }

    /// <summary>
    /// The screen is 800 x 600 pixels at 60 pixels a unit, centred on the camera.
    /// </summary>
    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return transform.position + new Vector3((position.x - 400) / 60, (position.y - 300) / 60, position.z);
        }
    }

    public class Animator : Behaviour
    {
        public void SetBool(string name, bool value)
        {
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("sound " + clip.name);
        }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    /// <summary>
    /// Scenes are the builders the host registers in Engine; a load takes effect at the frame's end.
    /// </summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Console.WriteLine("load " + sceneName);
            Engine.sceneToLoad = sceneName;
        }

        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}
