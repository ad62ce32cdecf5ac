// Stand-in for Unity's UnityEngine API (immediate-mode GUI): a plain engine stand-in, not Unity.
// Nothing is drawn: the texts of the labels, boxes and buttons drawn during OnGUI are recorded for
// the host, and a button the host clicked returns true in the next OnGUI pass.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public sealed class GUISkin : Object
    {
    }

    /// <summary>What OnGUI drew and what the host clicked (stand-in only, read and fed by EngineHost).</summary>
    internal static class GUIRecord
    {
        /// <summary>Texts of the Label, Box, Button, Toggle and TextField calls of this frame's OnGUI pass, in call order.</summary>
        public static List<string> Drawn = new List<string>();

        /// <summary>Button texts the host clicked; each is consumed by the first GUI.Button with that text in the next OnGUI pass.</summary>
        public static HashSet<string> Clicks = new HashSet<string>();

        internal static HashSet<string> clicksThisPass = new HashSet<string>();

        static GUIRecord()
        {
            World.GuiFrame += () =>
            {
                Drawn.Clear();
                clicksThisPass = new HashSet<string>(Clicks);
                Clicks.Clear();
            };
            World.Reset += () =>
            {
                Drawn.Clear();
                Clicks.Clear();
                clicksThisPass.Clear();
                GUI.ResetState();
            };
        }

        internal static void Add(string text) { Drawn.Add(text ?? ""); }

        internal static bool Clicked(string text) { return clicksThisPass.Remove(text ?? ""); }
    }

    public static class GUI
    {
        internal static void ResetState()
        {
            color = Color.white;
            backgroundColor = Color.white;
            enabled = true;
        }

        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;

        public static void Label(Rect position, string text) { GUIRecord.Add(text); }

        public static void Box(Rect position, string text) { GUIRecord.Add(text); }

        public static bool Button(Rect position, string text)
        {
            GUIRecord.Add(text);
            return enabled && GUIRecord.Clicked(text);
        }

        public static void DrawTexture(Rect position, Texture image) { }
    }
}
