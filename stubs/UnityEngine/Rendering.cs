// Stand-in for the Unity engine: what would be drawn. Nothing is drawn; the values are kept for the
// scripts (and tests) to read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main => Host.components.OfType<Camera>()
            .FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera");

        // Orthographic: the view is orthographicSize high each way from the camera, as wide as the
        // screen's aspect makes it.
        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float halfHeight = orthographicSize, halfWidth = orthographicSize * Screen.width / Screen.height;
            return new Vector3((local.x / halfWidth + 1) * Screen.width / 2, (local.y / halfHeight + 1) * Screen.height / 2, local.z);
        }
    }

    public enum ScreenOrientation
    {
        LandscapeLeft,
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static ScreenOrientation orientation { get; set; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = new Color(1, 1, 1);
        public Vector2 size = new Vector2(1, 1);
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] points = new Vector3[0];

        public int positionCount
        {
            get => points.Length;
            set => Array.Resize(ref points, value);
        }

        public void SetPositions(Vector3[] positions) =>
            Array.Copy(positions, points, Math.Min(positions.Length, points.Length));
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }

    public class Material : Object { }

    public class MeshRenderer : Renderer
    {
        public Material material;
    }

    public static class Resources
    {
        // The asset Host registered under the path, or null.
        public static Object Load(string path) => Host.assets.TryGetValue(path, out Object asset) ? asset : null;

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }
}
