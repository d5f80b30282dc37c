// Stand-in for the Unity engine: input, time, application, logging and layers, read from Host.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        A, D, E, F, Q, R, S, W, Escape,
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) => Host.keys.Contains(key);

        // Down this frame and not the last.
        public static bool GetKeyDown(KeyCode key) => Host.keys.Contains(key) && !Host.lastKeys.Contains(key);

        public static bool GetMouseButton(int button) => Host.mouseButtons.Contains(button);

        // Held last frame and not this one.
        public static bool GetMouseButtonUp(int button) => Host.lastMouseButtons.Contains(button) && !Host.mouseButtons.Contains(button);

        public static Vector3 mousePosition => Host.mousePosition;

        public static int touchCount => Host.touches.Count;

        public static Touch[] touches => Host.touches.ToArray();

        public static Touch GetTouch(int index) => Host.touches[index];

        public static Vector3 acceleration => Host.acceleration;
    }

    public static class Time
    {
        public static float deltaTime => Host.frameTime;
    }

    public static class Application
    {
        public static bool isEditor => Host.isEditor;

        public static void Quit() => Host.quit = true;
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
    }

    public static class LayerMask
    {
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int>();

        // One number per name, the same every time.
        public static int NameToLayer(string layerName)
        {
            // In this stub, a name not seen before gets the next free number counting up from 8,
            // whereas Unity returns -1 for a layer name that is not defined.
            if (!layers.TryGetValue(layerName, out int layer)) layers[layerName] = layer = 8 + layers.Count;
            return layer;
        }
    }
}
