// Stand-in for UnityEngine's immediate-mode GUI (engine not shipped): GUI, GUILayout, GUIContent, GUIUtility; records what each frame draws and answers clicks and typing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FocusType { Passive }

	// One thing the last Repaint pass drew; Rect in screen (GUI) pixels, Texture = the texture's name.
	public class GUIRecord
	{
		public string Kind;
		public Rect Rect;
		public string Text;
		public string Texture;
		public override string ToString() { return Kind + " \"" + Text + "\"" + (Texture != null ? " [" + Texture + "]" : "") + " " + Rect; }
	}

	public class GUIContent
	{
		public string text = string.Empty;
		public Texture image;
		public string tooltip = string.Empty;
		public GUIContent(string text) { this.text = text ?? string.Empty; }
		public GUIContent(Texture image, string tooltip) { this.image = image; this.tooltip = tooltip ?? string.Empty; }
	}

	public static class GUIUtility
	{
		public static int keyboardControl;
		internal static int hotControl; // the control that took the last MouseDown

		/// <summary>
		/// The focus type is ignored; the id is only the pass's next number, where Unity uses the
		/// focus type to decide if the control can hold keyboard focus.
		/// </summary>
		public static int GetControlID(FocusType focus) { return GUI.NextID(); }

		// Rotates what follows by angle degrees around pivot (GUI coordinates).
		public static void RotateAroundPivot(float angle, Vector2 pivot)
		{
			Vector3 p = new Vector3(pivot.x + GUI.s_offset.x, pivot.y + GUI.s_offset.y, 0f);
			GUI.matrix = Matrix4x4.TRS(p, Quaternion.Euler(0f, 0f, angle), Vector3.one) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}

	public static partial class GUI
	{
		public static List<GUIRecord> LastFrame = new List<GUIRecord>();
		public static Color color = Color.white, contentColor = Color.white;
		public static bool changed, enabled = true;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		static GUISkin s_skin, s_defaultSkin;
		public static GUISkin skin
		{
			get { return s_skin ?? (s_skin = DefaultSkin); }
			set { s_skin = value ?? DefaultSkin; }
		}
		static GUISkin DefaultSkin { get { return s_defaultSkin ?? (s_defaultSkin = new GUISkin { name = "Default" }); } }

		// per pass: control ids, names, group offset (pre-matrix pixels) and clip
		static int s_id;
		static string s_nextName, s_pendingFocus;
		static readonly Dictionary<int, string> s_names = new Dictionary<int, string>();
		internal static Vector2 s_offset;
		static Rect s_clip;
		static readonly Stack<KeyValuePair<Vector2, Rect>> s_groups = new Stack<KeyValuePair<Vector2, Rect>>();
		static List<GUIRecord> s_records;
		static readonly Rect NoClip = new Rect(-1e7f, -1e7f, 2e7f, 2e7f);

		// One frame: for each queued input event a Layout pass and the event's pass, then Layout and Repaint (recorded).
		internal static void RunFrame(Action callOnGUI)
		{
			try
			{
				foreach (Event e in Input.TakeEvents())
				{
					EventType type = e.type;
					Pass(callOnGUI, new Event(EventType.Layout, e.mousePosition));
					Pass(callOnGUI, e);
					if (type == EventType.MouseUp) GUIUtility.hotControl = 0;
				}
				Pass(callOnGUI, new Event(EventType.Layout, Input.GUIMousePosition));
				s_records = new List<GUIRecord>();
				Pass(callOnGUI, new Event(EventType.Repaint, Input.GUIMousePosition));
				LastFrame = s_records;
			}
			finally
			{
				s_records = null;
				Event.current = null;
			}
		}

		static void Pass(Action callOnGUI, Event e)
		{
			Event.current = e;
			s_id = 0;
			s_nextName = null;
			s_offset = Vector2.zero;
			s_clip = NoClip;
			s_groups.Clear();
			GUILayout.BeginPass();
			color = contentColor = Color.white;
			changed = false;
			enabled = true;
			matrix = Matrix4x4.identity;
			s_skin = null;
			if (callOnGUI != null) callOnGUI();
		}

		public static void ResetState()
		{
			LastFrame = new List<GUIRecord>();
			GUIUtility.keyboardControl = GUIUtility.hotControl = 0;
			s_names.Clear();
			s_pendingFocus = s_nextName = null;
			s_records = null;
			Event.current = null;
			GUILayout.ResetCache();
			s_offset = Vector2.zero;
			s_clip = NoClip;
			s_groups.Clear();
			color = contentColor = Color.white;
			changed = false;
			enabled = true;
			matrix = Matrix4x4.identity;
			s_skin = null;
		}

		// --- control ids and keyboard focus by name ---
		internal static int NextID()
		{
			int id = ++s_id;
			if (s_nextName == null) s_names.Remove(id);
			else
			{
				s_names[id] = s_nextName;
				if (s_nextName == s_pendingFocus) { GUIUtility.keyboardControl = id; s_pendingFocus = null; }
				s_nextName = null;
			}
			return id;
		}

		public static void SetNextControlName(string name) { s_nextName = name; }

		public static string GetNameOfFocusedControl()
		{
			string name;
			return GUIUtility.keyboardControl != 0 && s_names.TryGetValue(GUIUtility.keyboardControl, out name) ? name : string.Empty;
		}

		// Focus the control of that name; one not drawn yet takes focus when it is.
		public static void FocusControl(string name)
		{
			s_pendingFocus = null;
			GUIUtility.keyboardControl = 0;
			if (string.IsNullOrEmpty(name)) return;
			foreach (KeyValuePair<int, string> p in s_names)
				if (p.Value == name) { GUIUtility.keyboardControl = p.Key; return; }
			s_pendingFocus = name;
		}

		// --- groups: offset and clip ---
		internal static void PushGroup(Rect clip, Vector2 origin)
		{
			s_groups.Push(new KeyValuePair<Vector2, Rect>(s_offset, s_clip));
			s_clip = Intersect(s_clip, new Rect(clip.x + s_offset.x, clip.y + s_offset.y, clip.width, clip.height));
			s_offset += origin;
		}

		internal static void PopGroup()
		{
			if (s_groups.Count == 0) return;
			KeyValuePair<Vector2, Rect> g = s_groups.Pop();
			s_offset = g.Key;
			s_clip = g.Value;
		}

		static Rect Intersect(Rect a, Rect b)
		{
			float x = Math.Max(a.x, b.x), y = Math.Max(a.y, b.y);
			return new Rect(x, y, Math.Max(0f, Math.Min(a.xMax, b.xMax) - x), Math.Max(0f, Math.Min(a.yMax, b.yMax) - y));
		}

		// Does the current event's mouse position land in r (local coordinates), inside the clip?
		static bool Hit(Rect r)
		{
			Vector3 p = matrix.inverse.MultiplyPoint3x4(new Vector3(Event.current.mousePosition.x, Event.current.mousePosition.y, 0f));
			Vector2 q = new Vector2(p.x, p.y);
			return s_clip.Contains(q) && r.Contains(q - s_offset);
		}

		static void Record(string kind, Rect r, string text, Texture texture)
		{
			if (s_records == null || Event.current == null || Event.current.type != EventType.Repaint) return;
			Rect a = new Rect(r.x + s_offset.x, r.y + s_offset.y, r.width, r.height);
			if (a.xMin > s_clip.xMax || a.xMax < s_clip.xMin || a.yMin > s_clip.yMax || a.yMax < s_clip.yMin) return;
			a = Intersect(a, s_clip);
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			for (int i = 0; i < 4; i++)
			{
				Vector3 c = matrix.MultiplyPoint3x4(new Vector3(i % 2 == 0 ? a.xMin : a.xMax, i < 2 ? a.yMin : a.yMax, 0f));
				x0 = Math.Min(x0, c.x); y0 = Math.Min(y0, c.y); x1 = Math.Max(x1, c.x); y1 = Math.Max(y1, c.y);
			}
			s_records.Add(new GUIRecord { Kind = kind, Rect = new Rect(x0, y0, x1 - x0, y1 - y0), Text = text ?? string.Empty, Texture = texture != null ? texture.name : null });
		}

		// A press and release both inside: index of the part hit (see hitIndex), or -1.
		static int Click(int id, Func<int> hitIndex)
		{
			Event e = Event.current;
			if (e == null || !enabled) return -1;
			switch (e.type)
			{
				case EventType.MouseDown:
					if (hitIndex() >= 0) { GUIUtility.hotControl = id; e.Use(); }
					break;
				case EventType.MouseDrag:
					if (GUIUtility.hotControl == id) e.Use();
					break;
				case EventType.MouseUp:
					if (GUIUtility.hotControl != id) break;
					GUIUtility.hotControl = 0;
					e.Use();
					return hitIndex();
			}
			return -1;
		}

		// --- controls ---
		static bool DoButton(string kind, Rect position, string text, Texture image)
		{
			int id = NextID();
			Record(kind, position, text, image);
			if (Click(id, () => Hit(position) ? 0 : -1) < 0) return false;
			changed = true;
			return true;
		}

		public static bool Button(Rect position, string text) { return DoButton("Button", position, text, null); }
		/// <summary>
		/// The style is ignored, here and in the styled Label, Box, TextArea and SelectionGrid;
		/// Unity draws and measures with it.
		/// </summary>
		public static bool Button(Rect position, string text, GUIStyle style) { return DoButton("Button", position, text, null); }
		public static bool Button(Rect position, Texture image) { return DoButton("Button", position, null, image); }
		// an image button records its tooltip as its text when it has none (the editor's part palette)
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return DoButton("Button", position, content.text != "" ? content.text : content.tooltip, content.image); }

		public static bool Toggle(Rect position, bool value, string text) { return DoButton("Toggle", position, text, null) ? !value : value; }

		public static int SelectionGrid(Rect position, int selected, GUIContent[] contents, int xCount, GUIStyle style)
		{
			int id = NextID(), n = contents == null ? 0 : contents.Length;
			if (n == 0) return selected;
			xCount = Math.Max(1, xCount);
			// Cells tile position exactly, with none of the margins Unity takes from the style;
			// e.g. 5 contents with xCount 2 make (5+1)/2 = 3 rows, each a third of the height.
			float w = position.width / xCount, h = position.height / ((n + xCount - 1) / xCount);
			Rect[] cells = new Rect[n];
			for (int i = 0; i < n; i++)
			{
				cells[i] = new Rect(position.x + (i % xCount) * w, position.y + (i / xCount) * h, w, h);
				Record("SelectionGrid", cells[i], contents[i].text, contents[i].image);
			}
			int hit = Click(id, () => Array.FindIndex(cells, Hit));
			if (hit < 0) return selected;
			if (hit != selected) changed = true;
			return hit;
		}

		static string DoText(string kind, Rect position, string text, int maxLength, bool multiline)
		{
			int id = NextID();
			text = text ?? string.Empty;
			Record(kind, position, text, null);
			Event e = Event.current;
			if (e == null || !enabled) return text;
			switch (e.type)
			{
				case EventType.MouseDown:
					if (Hit(position)) { GUIUtility.keyboardControl = GUIUtility.hotControl = id; e.Use(); }
					break;
				case EventType.MouseUp:
					if (GUIUtility.hotControl == id) { GUIUtility.hotControl = 0; e.Use(); }
					break;
				case EventType.KeyDown:
					if (GUIUtility.keyboardControl != id) break;
					string t = text;
					// Typing only appends at the end and Backspace only removes the last
					// character: there is no caret, selection or arrow-key movement as in Unity's
					// text fields.
					if (e.keyCode == KeyCode.Backspace) { if (t.Length > 0) t = t.Substring(0, t.Length - 1); }
					else if (e.character >= ' ' || (multiline && e.character == '\n')) { if (maxLength <= 0 || t.Length < maxLength) t += e.character; }
					else break;
					e.Use();
					if (t != text) { changed = true; text = t; }
					break;
			}
			return text;
		}

		public static string TextField(Rect position, string text, int maxLength) { return DoText("TextField", position, text, maxLength, false); }
		public static string TextArea(Rect position, string text, GUIStyle style) { return DoText("TextArea", position, text, -1, true); }

		public static void Label(Rect position, string text) { Record("Label", position, text, null); }
		public static void Label(Rect position, string text, GUIStyle style) { Record("Label", position, text, null); }
		public static void Box(Rect position, string text) { Record("Box", position, text, null); }
		public static void Box(Rect position, string text, GUIStyle style) { Record("Box", position, text, null); }

		public static void DrawTexture(Rect position, Texture image) { if (image != null) Record("Texture", position, null, image); }
		/// <summary>
		/// Texture coordinates and alpha blending are ignored: the whole texture is recorded at
		/// position, where Unity draws only the texCoords part of it.
		/// </summary>
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend) { DrawTexture(position, image); }

		// The view's content is at viewRect coordinates, shifted by the scroll position and clipped to position (less the scrollbars).
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			NextID();
			Rect clip = position;
			if (viewRect.height > clip.height) clip.width -= 16f;
			if (viewRect.width > clip.width) clip.height -= 16f;
			Event e = Event.current;
			// Only the mouse wheel scrolls, by 20 pixels per unit of delta; no scrollbars are
			// drawn or dragged as in Unity, though their 16 pixels are still kept out of the clip.
			if (e != null && e.type == EventType.ScrollWheel && enabled && Hit(position)) { scrollPosition += e.delta * 20f; e.Use(); }
			scrollPosition.x = Math.Max(0f, Math.Min(scrollPosition.x, viewRect.width - clip.width));
			scrollPosition.y = Math.Max(0f, Math.Min(scrollPosition.y, viewRect.height - clip.height));
			PushGroup(clip, position.position - scrollPosition - viewRect.position);
			return scrollPosition;
		}

		public static void EndScrollView() { PopGroup(); }
	}

	public sealed class GUILayoutOption
	{
		internal readonly bool isWidth;
		internal readonly float value;
		internal GUILayoutOption(bool isWidth, float value) { this.isWidth = isWidth; this.value = value; }
	}

	// Rows and columns placed as they are called: default height 20 px; in a column a control takes the column's width,
	// in a row its content's width. FlexibleSpace shares out what the group's Layout pass left free.
	public static class GUILayout
	{
		const float DefaultHeight = 20f;

		class Group
		{
			public bool horizontal, isArea, fixedW, fixedH;
			public Rect rect;
			public float pos, cross, flexSize;
			public int flex, index;
		}

		static readonly List<Group> s_stack = new List<Group>();
		static readonly Dictionary<int, Vector2> s_cache = new Dictionary<int, Vector2>(); // index -> (content length, flexible spaces)
		static int s_index;

		internal static void BeginPass() { s_stack.Clear(); s_index = 0; }
		internal static void ResetCache() { s_cache.Clear(); BeginPass(); }

		public static GUILayoutOption Width(float width) { return new GUILayoutOption(true, width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(false, height); }

		public static void BeginArea(Rect screenRect)
		{
			GUI.PushGroup(screenRect, screenRect.position);
			Begin(false, new Rect(0f, 0f, screenRect.width, screenRect.height), null).isArea = true;
		}
		public static void EndArea()
		{
			if (s_stack.Count > 0 && s_stack[s_stack.Count - 1].isArea) End();
			GUI.PopGroup();
		}

		public static void BeginHorizontal(params GUILayoutOption[] options) { Begin(true, Avail(Top()), options); }
		public static void BeginVertical(params GUILayoutOption[] options) { Begin(false, Avail(Top()), options); }
		public static void EndHorizontal() { End(); }
		public static void EndVertical() { End(); }

		public static void Space(float pixels) { Top().pos += pixels; }
		public static void FlexibleSpace() { Group g = Top(); g.flex++; g.pos += g.flexSize; }

		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(Next(GUI.skin.button, text, options), text); }
		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.TextField(Next(GUI.skin.textField, text, options), text, -1); }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Label(Next(GUI.skin.label, text, options), text); }

		static Group Top()
		{
			if (s_stack.Count == 0) Begin(false, new Rect(0f, 0f, Screen.width, Screen.height), null);
			return s_stack[s_stack.Count - 1];
		}

		static Rect Avail(Group g)
		{
			return g.horizontal ? new Rect(g.rect.x + g.pos, g.rect.y, Math.Max(0f, g.rect.width - g.pos), g.rect.height)
				: new Rect(g.rect.x, g.rect.y + g.pos, g.rect.width, Math.Max(0f, g.rect.height - g.pos));
		}

		static void Advance(Group g, float w, float h)
		{
			g.pos += g.horizontal ? w : h;
			g.cross = Math.Max(g.cross, g.horizontal ? h : w);
		}

		static void Apply(ref Rect r, GUILayoutOption[] options, ref bool fixedW, ref bool fixedH)
		{
			if (options == null) return;
			foreach (GUILayoutOption o in options)
			{
				if (o == null) continue;
				if (o.isWidth) { r.width = o.value; fixedW = true; }
				else { r.height = o.value; fixedH = true; }
			}
		}

		static Group Begin(bool horizontal, Rect avail, GUILayoutOption[] options)
		{
			Group g = new Group { horizontal = horizontal, index = s_index++ };
			Apply(ref avail, options, ref g.fixedW, ref g.fixedH);
			g.rect = avail;
			Vector2 c;
			if (s_cache.TryGetValue(g.index, out c) && c.y > 0f)
				g.flexSize = Math.Max(0f, ((horizontal ? avail.width : avail.height) - c.x) / c.y);
			s_stack.Add(g);
			return g;
		}

		static void End()
		{
			if (s_stack.Count == 0) return;
			Group g = s_stack[s_stack.Count - 1];
			s_stack.RemoveAt(s_stack.Count - 1);
			if (Event.current != null && Event.current.type == EventType.Layout)
				s_cache[g.index] = new Vector2(g.pos - g.flex * g.flexSize, g.flex);
			if (g.isArea || s_stack.Count == 0) return;
			bool stretch = g.flex > 0 || (g.horizontal ? g.fixedW : g.fixedH);
			float along = stretch ? (g.horizontal ? g.rect.width : g.rect.height) : g.pos;
			float across = (g.horizontal ? g.fixedH : g.fixedW) ? (g.horizontal ? g.rect.height : g.rect.width) : g.cross;
			Advance(s_stack[s_stack.Count - 1], g.horizontal ? along : across, g.horizontal ? across : along);
		}

		static Rect Next(GUIStyle style, string text, GUILayoutOption[] options)
		{
			Group g = Top();
			Rect a = Avail(g);
			// Height is a fixed 20 pixels, not the style's own height and margins as Unity lays
			// them out.
			Rect r = new Rect(a.x, a.y, g.horizontal ? style.CalcSize(new GUIContent(text)).x : a.width, DefaultHeight);
			bool fw = false, fh = false;
			Apply(ref r, options, ref fw, ref fh);
			Advance(g, r.width, r.height);
			return r;
		}
	}
}
