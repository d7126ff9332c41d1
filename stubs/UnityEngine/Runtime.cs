// Stand-in for Unity's engine (not Unity): input, time, screen, levels, saved settings, immediate-mode GUI and the log.
// Input is fed by the Host; GUI calls draw nothing and are recorded for the Host to read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Members are numbered from zero in order here, not with Unity's own KeyCode values, so casts
    /// between KeyCode and int differ.
    /// </summary>
    public enum KeyCode
    {
        None, A, B, C, D, E, G, Q, R, S, T, W, Alpha1, Space, Return, Escape, Equals, Minus,
        Keypad0, KeypadEnter, KeypadPlus, KeypadMinus, UpArrow, DownArrow, LeftArrow, RightArrow, RightShift
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
        internal static HashSet<string> buttons = new HashSet<string>(), lastButtons = new HashSet<string>();
        internal static Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static bool mouse, lastMouse;
        internal static Touch[] touchList = new Touch[0];

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && lastKeys.Contains(key); }
        public static bool GetButton(string name) { return buttons.Contains(name); }
        public static bool GetButtonDown(string name) { return buttons.Contains(name) && !lastButtons.Contains(name); }
        public static bool GetButtonUp(string name) { return !buttons.Contains(name) && lastButtons.Contains(name); }
        public static float GetAxis(string name) { float v; axes.TryGetValue(name, out v); return v; }
        /// <summary>
        /// Only the left button (0) is modelled here, whereas Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouse; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouse && !lastMouse; }
        public static bool anyKey { get { return keys.Count > 0 || buttons.Count > 0 || mouse; } }
        public static Vector3 mousePosition { get; internal set; }
        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
        public static int touchCount { get { return touchList.Length; } }
    }

    public static class Time
    {
        public static float timeScale = 1;
        /// <summary>
        /// This is a constant here, whereas Unity's fixedDeltaTime can be set and only defaults to
        /// 0.02.
        /// </summary>
        public const float fixedDeltaTime = 0.02f;
        /// <summary>
        /// Each frame lasts exactly fixedDeltaTime times timeScale here, so 0.02 at scale 1, 0.01
        /// at scale 0.5 and 0 when paused. Unity measures the real frame time.
        /// </summary>
        public static float deltaTime { get { return fixedDeltaTime * timeScale; } }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class Screen
    {
        public static int width = 1280, height = 720;
        public static float dpi;
        public static ScreenOrientation orientation;
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; }
        public static int loadedLevel { get; internal set; }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadLevel(string name) { Host.pendingLevel = Host.LevelIndex(name); }
        public static void LoadLevel(int index) { Host.pendingLevel = index; }
    }

    /// <summary>Kept in memory.</summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { int v; return ints.TryGetValue(key, out v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { ints[key] = value; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        /// <summary>
        /// These do nothing here, whereas Unity draws them as lines in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public class GUIStyleState
    {
        public Color textColor = new Color(0, 0, 0);
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public TextAnchor alignment;
        public int fontSize;
        public Font font;
        public bool wordWrap;
    }

    /// <summary>What one GUI call drew: a label, text area, texture or button, with its rect (and texture coordinates) and the GUI colour then.</summary>
    public class GuiRecord
    {
        public string Kind, Text;
        public Rect Rect, TexCoords;
        public Texture Texture;
        public Color Color;
        public override string ToString() { return Kind + " " + (Text ?? (Texture != null ? Texture.name : "")) + " " + Rect; }
    }

    /// <summary>Draws nothing: each call is recorded; Button and SelectionGrid answer a click or touch that began inside them this frame, in the layout pass only (GUI y runs down from the top).</summary>
    public static class GUI
    {
        public static Color color = Color.white;
        internal static readonly List<GuiRecord> records = new List<GuiRecord>();
        internal static bool repaint;

        static void Record(string kind, Rect rect, string text, Texture texture)
        {
            records.Add(new GuiRecord { Kind = kind, Rect = rect, Text = text, Texture = texture, Color = color });
        }

        public static void Label(Rect position, string text, GUIStyle style) { Record("Label", position, text, null); }
        /// <summary>
        /// The text always comes back unchanged here, whereas Unity returns whatever the user typed
        /// into the area.
        /// </summary>
        public static string TextArea(Rect position, string text, GUIStyle style) { Record("TextArea", position, text, null); return text; }
        public static void DrawTexture(Rect position, Texture image) { Record("Texture", position, null, image); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { Record("Texture", position, null, image); }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { Record("Texture", position, null, image); records[records.Count - 1].TexCoords = texCoords; }

        public static bool Button(Rect position, Texture image, GUIStyle style)
        {
            Record("Button", position, null, image);
            return Pressed(position);
        }

        public static int SelectionGrid(Rect position, int selected, Texture[] images, int xCount, GUIStyle style) { return Grid(position, selected, images.Length, xCount); }
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style)
        {
            foreach (string t in texts) Record("Grid", position, t, null);
            return Grid(position, selected, texts.Length, xCount);
        }

        static int Grid(Rect position, int selected, int count, int xCount)
        {
            int rows = (count + xCount - 1) / xCount;
            float w = position.width / xCount, h = position.height / rows;
            for (int i = 0; i < count; i++)
                if (Pressed(new Rect(position.x + (i % xCount) * w, position.y + (i / xCount) * h, w, h))) return i;
            return selected;
        }

        static bool Pressed(Rect r)
        {
            if (repaint) return false;
            if (Input.GetMouseButtonDown(0) && r.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y))) return true;
            foreach (Touch t in Input.touchList)
                if (t.phase == TouchPhase.Began && r.Contains(new Vector2(t.position.x, Screen.height - t.position.y))) return true;
            return false;
        }
    }
}
