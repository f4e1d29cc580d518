// Stand-in for the game engine's physics, navigation, audio, UI, logging and saved preferences, and
// for its analytics and rewarded-video ad services (none of them is rebuilt): only the members the
// game calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void LogError(object message) { Console.Error.WriteLine(message); }
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
    }

    public class Canvas : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Sound is not rebuilt: the source only counts how often it played.
        /// </summary>
        public int timesPlayed { get; private set; }

        public void Play() { timesPlayed++; }
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    /// <summary>
    /// Navigation is not rebuilt: the ground is walkable everywhere.
    /// </summary>
    public static class NavMesh
    {
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    /// <summary>
    /// Physics is not rebuilt: the host delivers trigger messages itself.
    /// </summary>
    public static class Physics
    {
        public static void IgnoreLayerCollision(int layer1, int layer2) { }
    }

    public static class LayerMask
    {
        static List<string> s_layers = new List<string> { "Default" };

        public static int NameToLayer(string layerName)
        {
            if (!s_layers.Contains(layerName))
                s_layers.Add(layerName);
            return s_layers.IndexOf(layerName);
        }
    }

    /// <summary>
    /// Keeps its values in a file, so a later start of the program reads what Save wrote.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> s_values;
        static string s_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "tankgame", "playerprefs.txt");

        /// <summary>
        /// The host's setting: the file the values live in. Setting it drops the values read so far.
        /// </summary>
        public static string path { get { return s_path; } set { s_path = value; s_values = null; } }

        static Dictionary<string, int> values
        {
            get
            {
                if (s_values == null)
                    s_values = File.Exists(s_path) ? File.ReadAllLines(s_path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
                return s_values;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            int v;
            return values.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value) { values[key] = value; }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(s_path)));
            File.WriteAllLines(s_path, values.Select(p => p.Key + "=" + p.Value));
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Image : MonoBehaviour
    {
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize;
    }
}

namespace UnityEngine.Analytics
{
    /// <summary>
    /// The analytics service is not rebuilt: an event is printed.
    /// </summary>
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Console.WriteLine("analytics: " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
        }
    }
}

namespace UnityEngine.Advertisements
{
    /// <summary>
    /// The ad service is not rebuilt: no video is ready, unless a test's own call says so.
    /// </summary>
    public static class Advertisement
    {
        public static bool testVideoReady { get; set; }

        public static bool IsReady() { return testVideoReady; }
    }
}
