// Stand-in for TextMeshPro's TextMeshProUGUI (outside package, not rebuilt): keeps its text and
// draws nothing. Measurement is a plain estimate: each character is half the font size wide and a
// line is 1.2 font sizes high; text wraps at the rect's width.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_TextInfo
    {
        public int lineCount;
    }

    public class TextMeshProUGUI : Graphic
    {
        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;

        public float alpha
        {
            get => color.a;
            set => color = new Color(color.r, color.g, color.b, value);
        }
        public TMP_TextInfo textInfo { get; } = new TMP_TextInfo();

        /// <summary>Counts the lines of the text wrapped at the rect's current width.</summary>
        public void ForceMeshUpdate()
        {
            textInfo.lineCount = Lines(text, rectTransform.sizeDelta.x, out _);
        }

        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            int lines = Lines(text, width, out float longest);
            return new Vector2(Math.Min(longest, width), lines * fontSize * 1.2f);
        }

        private int Lines(string value, float width, out float longest)
        {
            float charWidth = fontSize * 0.5f;
            longest = 0f;
            int lines = 0;
            foreach (var line in (value ?? "").Split('\n'))
            {
                float lineWidth = line.Length * charWidth;
                longest = Math.Max(longest, lineWidth);
                lines += width > 0f ? Math.Max(1, (int)Math.Ceiling(lineWidth / width)) : 1;
            }
            return string.IsNullOrEmpty(value) ? 0 : lines;
        }
    }
}
