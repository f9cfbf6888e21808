// Stand-in for the Unity engine (physics, input, screen, files) and its ad service, which can't
// run here: only the members that the game's scripts call, written from those calls. The host
// (example/) sets the time step, the screen and the mouse, and builds the scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    /// <summary>Keeps the Euler angles it was made from, so a tilt can be read back.</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Atan(float f) => (float)Math.Atan(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
    }

    public static class Time
    {
        /// <summary>Seconds of the current frame; the host sets it each frame.</summary>
        public static float deltaTime;
    }

    public static class Screen
    {
        public static int width, height;
    }

    public static class Input
    {
        /// <summary>Set by the host: whether the left button (the first touch) is held, and where.</summary>
        public static bool mouseButtonHeld;
        public static Vector2 mousePosition;
        public static bool GetMouseButton(int button) => button == 0 && mouseButtonHeld;
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        /// <summary>An int from min to max, max excluded.</summary>
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Application
    {
        public static string persistentDataPath = Directory.CreateDirectory(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SpinningBomb")).FullName;
        /// <summary>The last URL opened; there is no browser here.</summary>
        public static string openedURL;

        public static void OpenURL(string url)
        {
            openedURL = url;
            Console.WriteLine("opened " + url);
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

        public static T FromJson<T>(string json)
        {
            try
            {
                return JsonSerializer.Deserialize<T>(json, options);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }
    }

    public class GameObject
    {
        private readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject() { transform = AddComponent<Transform>(); }

        public void SetActive(bool value) { activeSelf = value; }

        public T GetComponent<T>() where T : Component => (T)components.Find(c => c is T);

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation;
    }

    public class Rigidbody : Component
    {
        public Vector3 angularVelocity;

        /// <summary>One plain physics step with unit inertia: torque times the frame's time.</summary>
        public void AddTorque(Vector3 torque)
        {
            angularVelocity.x += torque.x * Time.deltaTime;
            angularVelocity.y += torque.y * Time.deltaTime;
            angularVelocity.z += torque.z * Time.deltaTime;
        }
    }

    /// <summary>Counts the particles emitted; nothing is drawn.</summary>
    public class ParticleSystem : Component
    {
        public int emitted;
        public void Emit(int count) { emitted += count; }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }
}

namespace UnityEngine.Advertisements
{
    /// <summary>The ad service is not rebuilt: a show is written to the console and counted.</summary>
    public static class Advertisement
    {
        public static int shown;

        public static void Show(string placementId)
        {
            shown++;
            Console.WriteLine("ad shown: " + placementId);
        }
    }
}
