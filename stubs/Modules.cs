// Stand-in of the Unity engine: maths, time, input, screen, physics with boxes, and sound as printed lines.
// No drawing, no sound device, no forces, gravity or collision response.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Equality here compares the fields exactly, while Unity's Vector3 == counts vectors within
    /// about 1e-5 of each other as equal.
    /// </summary>
    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 left => new Vector3(-1, 0, 0);
        public float this[int axis] => axis == 0 ? x : axis == 1 ? y : z;
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        public static Vector3 operator /(Vector3 a, float f) => new Vector3(a.x / f, a.y / f, a.z / f);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    public record struct Vector2Int(int x, int y)
    {
        public static Vector2Int up => new Vector2Int(0, 1);
        public static Vector2Int down => new Vector2Int(0, -1);
        public static Vector2Int left => new Vector2Int(-1, 0);
        public static Vector2Int right => new Vector2Int(1, 0);
        public static Vector2Int operator +(Vector2Int a, Vector2Int b) => new Vector2Int(a.x + b.x, a.y + b.y);
    }

    public record struct Rect(float x, float y, float width, float height);

    public record struct Bounds(Vector3 size);

    public record struct Color(float r, float g, float b)
    {
        public static Color red => new Color(1, 0, 0);
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
        public static float Log(float f) => MathF.Log(f);
    }

    public static class Random
    {
        private static System.Random random = new System.Random();
        public static void InitState(int seed) => random = new System.Random(seed);

        /// <summary>
        /// Leaves out max.
        /// </summary>
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Time
    {
        /// <summary>
        /// The frame's length times timeScale.
        /// </summary>
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    public enum KeyCode { W, A, S, D, Escape }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.down.Contains(key);
    }

    /// <summary>
    /// The window's size, set by the host.
    /// </summary>
    public static class Screen
    {
        public static int width = 1920, height = 1080;
    }

    public static class Application
    {
        public static event Action quitting;
        /// <summary>
        /// Only raises quitting and leaves the program running; Unity's Quit also ends the player.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("warning: " + message);

        /// <summary>
        /// Draws nothing.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 direction, Color color, float duration) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Camera : Component
    {
        public Rect rect = new Rect(0, 0, 1, 1);
        public static Camera[] allCameras => FindObjectsByType<Camera>();
    }

    /// <summary>
    /// The art is a blank placeholder of the size the scene sets.
    /// </summary>
    public class Renderer : Component
    {
        public Bounds bounds;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    /// <summary>
    /// A box around its object's position plus center.
    /// </summary>
    public class Collider : Component
    {
        private const float Touch = 0.001f;
        /// <summary>
        /// In Unity, size and center belong to BoxCollider; here every Collider is a box.
        /// </summary>
        public Vector3 size, center;
        public bool isTrigger;

        internal Vector3 Centre => transform.position + center;

        internal bool HasBody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (t.GetComponent<Rigidbody>() != null) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Boxes that only touch do not overlap.
        /// </summary>
        internal bool Overlaps(Collider other)
        {
            Vector3 apart = Centre - other.Centre, reach = (size + other.size) / 2;
            return Enumerable.Range(0, 3).All(axis => Math.Abs(apart[axis]) < reach[axis] - Touch);
        }
    }

    public struct RaycastHit
    {
        /// <summary>
        /// Only the collider is filled in, unlike Unity, whose hit also gives the point, normal and
        /// distance.
        /// </summary>
        public Collider collider;
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest box that the ray enters within maxDistance, passing over boxes that hold the origin.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            direction /= direction.magnitude;
            float nearest = maxDistance;
            foreach (var box in Object.FindObjectsByType<Collider>())
            {
                Vector3 low = box.Centre - box.size / 2, high = box.Centre + box.size / 2;
                bool inside = true;
                float enter = 0, leave = nearest;
                for (int axis = 0; axis < 3; axis++)
                {
                    float o = origin[axis], d = direction[axis];
                    inside &= o > low[axis] && o < high[axis];
                    if (d == 0)
                    {
                        if (o <= low[axis] || o >= high[axis]) leave = -1;
                        continue;
                    }
                    float a = (low[axis] - o) / d, b = (high[axis] - o) / d;
                    enter = Math.Max(enter, Math.Min(a, b));
                    leave = Math.Min(leave, Math.Max(a, b));
                }
                if (!inside && enter <= leave)
                {
                    nearest = enter;
                    hit.collider = box;
                }
            }
            return hit.collider != null;
        }
    }

    /// <summary>
    /// A named blank placeholder.
    /// </summary>
    public class AudioClip : Object
    {
        public AudioClip(string name) => this.name = name;
    }

    /// <summary>
    /// With no sound device, each sound prints a line naming its clip.
    /// </summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true from then on, and the line says looping whatever the clip; in
            // Unity, isPlaying turns false when a clip that does not loop ends.
            isPlaying = true;
            Console.WriteLine("sound: " + clip.name + " (looping)");
        }

        public void PlayOneShot(AudioClip sound) => Console.WriteLine("sound: " + sound.name);
    }
}
