// Stand-in for UnityEngine's GUIStyle, GUIStyleState, RectOffset and GUISkin (engine not shipped): plain style data, text measured with a fixed-width font.
using System;

namespace UnityEngine
{
	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}

	public class GUIStyle
	{
		// The stand-in's font: 7 px per character (14 for wide CJK characters), 16 px per line.
		internal const float CharWidth = 7f, LineHeight = 16f;

		public string name = string.Empty;
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), onNormal = new GUIStyleState(), onHover = new GUIStyleState();
		public RectOffset padding = new RectOffset();

		public GUIStyle() { }
		internal GUIStyle(string name, int pad) { this.name = name; padding = new RectOffset(pad, pad, pad, pad); }

		public Vector2 CalcSize(GUIContent content)
		{
			float w = 0f, h = 0f;
			if (content != null && !string.IsNullOrEmpty(content.text))
			{
				foreach (string line in content.text.Split('\n'))
				{
					float lw = 0f;
					foreach (char c in line) lw += c >= '\u2e80' ? CharWidth * 2 : CharWidth;
					w = Math.Max(w, lw);
					h += LineHeight;
				}
			}
			if (content != null && content.image != null)
			{
				w += content.image.width;
				h = Math.Max(h, content.image.height);
			}
			return new Vector2(w + padding.horizontal, h + padding.vertical);
		}

		public override string ToString() { return name; }
	}

	public class GUISkin : Object
	{
		/// <summary>
		/// Only six of Unity's built-in skin styles exist here, so names such as window or
		/// scrollView are found only through customStyles.
		/// </summary>
		public GUIStyle box = new GUIStyle("box", 4), button = new GUIStyle("button", 4), label = new GUIStyle("label", 3);
		public GUIStyle textField = new GUIStyle("textfield", 3), textArea = new GUIStyle("textarea", 3), toggle = new GUIStyle("toggle", 3);
		public GUIStyle[] customStyles = new GUIStyle[0];

		// By name, ignoring case: the built-in styles, then the custom ones.
		public GUIStyle GetStyle(string styleName)
		{
			foreach (GUIStyle s in new[] { box, button, label, textField, textArea, toggle })
				if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			foreach (GUIStyle s in customStyles ?? new GUIStyle[0])
				if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			Debug.Log("Unable to find style '" + styleName + "' in skin '" + name + "'");
			return new GUIStyle();
		}
	}
}
