// A stand-in for the Unity engine, which these machines lack: what drives a frame, and the
// engine's services that the game's scripts call.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The host runs the scene one frame at a time through RunFrame.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        static readonly HashSet<(GameObject, GameObject)> contacts = new HashSet<(GameObject, GameObject)>();
        internal static bool paused;

        /// <summary>
        /// Every object of the scene, in the order it was made.
        /// </summary>
        public static IReadOnlyList<GameObject> sceneObjects => objects;

        /// <summary>
        /// Update on every running script, OnTriggerEnter2D on both objects of each new contact,
        /// then the frame's Destroy calls. Nothing runs once Debug.Break has paused play.
        /// </summary>
        public static void RunFrame(params KeyCode[] pressed)
        {
            if (paused)
            {
                return;
            }
            Input.keys = new HashSet<KeyCode>(pressed);
            foreach (GameObject body in objects.ToArray())
            {
                foreach (MonoBehaviour script in body.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (script.live)
                    {
                        script.Call("Update");
                    }
                }
            }
            GameObject[] bodies = objects.Where(body => body.activeInHierarchy && body.GetComponent<Collider2D>() != null).ToArray();
            for (int i = 0; i < bodies.Length; i++)
            {
                for (int j = i + 1; j < bodies.Length; j++)
                {
                    Vector3 gap = bodies[i].transform.position - bodies[j].transform.position;
                    if (gap.x * gap.x + gap.y * gap.y > 1f)
                    {
                        contacts.Remove((bodies[i], bodies[j]));
                    }
                    else if (contacts.Add((bodies[i], bodies[j])))
                    {
                        Touch(bodies[i], bodies[j]);
                        Touch(bodies[j], bodies[i]);
                    }
                }
            }
            foreach (GameObject body in doomed.ToArray())
            {
                Remove(body);
            }
            doomed.Clear();
            Input.keys.Clear();
        }

        static void Touch(GameObject body, GameObject other)
        {
            foreach (MonoBehaviour script in body.components.OfType<MonoBehaviour>().ToArray())
            {
                script.Call("OnTriggerEnter2D", other.GetComponent<Collider2D>());
            }
        }

        internal static void Remove(GameObject body)
        {
            if (body.destroyed)
            {
                return;
            }
            body.destroyed = true;
            body.Refresh();
            objects.Remove(body);
            foreach (Transform child in body.transform.children.ToArray())
            {
                Remove(child.gameObject);
            }
            body.transform.SetParent(null);
        }

        /// <summary>
        /// Destroys every object at once; the next scene starts unpaused.
        /// </summary>
        internal static void Clear()
        {
            foreach (GameObject body in objects.ToArray())
            {
                Remove(body);
            }
            doomed.Clear();
            contacts.Clear();
            paused = false;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            System.Console.WriteLine(message);
        }

        /// <summary>
        /// Pauses play, as the editor does.
        /// </summary>
        public static void Break()
        {
            System.Console.WriteLine("Paused");
            Engine.paused = true;
        }
    }

    public static class Time
    {
        public static float deltaTime => 1f / 60;
    }

    public static class Input
    {
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
    }

    public static class Random
    {
        static readonly System.Random source = new System.Random();

        /// <summary>
        /// The max is excluded.
        /// </summary>
        public static int Range(int min, int max) => source.Next(min, max);

        public static float Range(float min, float max) => min + (float)source.NextDouble() * (max - min);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, System.Action> scenes = new Dictionary<string, System.Action>();

        /// <summary>
        /// The host's builder for a scene stands in for the scene file.
        /// </summary>
        public static void Register(string name, System.Action build)
        {
            scenes[name] = build;
        }

        public static void LoadScene(string name)
        {
            Engine.Clear();
            scenes[name]();
        }
    }
}
