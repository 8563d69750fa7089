// Stand-in for the engine's (Unity's) debug drawing and editor-side input: Gizmos keeps the cubes it
// was asked to draw (so a run can read them) and draws nothing; GUI, GUIStyle and Gradient are plain;
// Input reports the keys that a scene or test holds in Input.heldKeys.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Gizmos
    {
        /// <summary>Cubes drawn since the list was last cleared, in world space.</summary>
        public static readonly List<(Vector3 center, Vector3 size, Color color)> Cubes = new List<(Vector3, Vector3, Color)>();
        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawCube(Vector3 center, Vector3 size) => Cubes.Add((matrix.MultiplyPoint(center), size, color));
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public class GUIStyle
    {
        public int fontSize;
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public enum KeyCode
    {
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    public static class Input
    {
        public static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) => heldKeys.Contains(key);
    }

    /// <summary>Colour ramp from a start to an end colour (white to white by default).</summary>
    public class Gradient
    {
        private Color _start = Color.white, _end = Color.white;
        public Color Evaluate(float time) => Color.Lerp(_start, _end, time);
    }
}
