// Stand-in for UnityEngine's Input (engine not shipped): keys, mouse, axes and touches are state the host sets; changes queue GUI events.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2
	}

	/// <summary>
	/// Carries only a position; Unity's Touch also has fingerId, phase, deltaPosition and other
	/// members, none of which exist in this stub.
	/// </summary>
	public struct Touch
	{
		public Vector2 position; // screen coordinates (origin bottom-left)
	}

	public enum TouchScreenKeyboardType { Default, ASCIICapable }

	// The on-screen keyboard: Input.TypeText types into the open one, Return closes it (done).
	public class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard Visible;
		public string text { get; set; }
		public bool done { get; private set; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
		{
			return Open(text, keyboardType, true, false, false, false);
		}
		/// <summary>
		/// The autocorrection, multiline, secure and alert arguments are ignored here, and no
		/// keyboard is shown. The returned object only collects text fed in through Input.SetKey
		/// and Input.TypeText.
		/// </summary>
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert)
		{
			return Visible = new TouchScreenKeyboard { text = text ?? string.Empty };
		}

		internal static void Key(KeyCode key, char c)
		{
			TouchScreenKeyboard k = Visible;
			if (k == null) return;
			if (key == KeyCode.Return) { k.done = true; Visible = null; }
			else if (key == KeyCode.Backspace) { if (k.text.Length > 0) k.text = k.text.Substring(0, k.text.Length - 1); }
			else if (c >= ' ') k.text += c;
		}
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_nextDown = new HashSet<KeyCode>(), s_nextUp = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		static Vector3 s_mouse;
		static Touch[] s_touches = new Touch[0];
		static List<Event> s_events = new List<Event>();

		public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		/// <summary>
		/// An axis the host never set reads as 0 in this stub. Unity throws an ArgumentException
		/// for an axis that is not set up in its Input Manager.
		/// </summary>
		public static float GetAxis(string axisName) { float v; return s_axes.TryGetValue(axisName, out v) ? v : 0f; }
		public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }
		public static int touchCount { get { return s_touches.Length; } }

		// Screen coordinates, origin bottom-left. A move while a button is held queues a MouseDrag.
		public static Vector3 mousePosition
		{
			get { return s_mouse; }
			set
			{
				Vector3 old = s_mouse;
				s_mouse = value;
				for (int b = 0; b < 3; b++)
					if (GetMouseButton(b) && (old.x != value.x || old.y != value.y))
					{
						Event e = Queue(EventType.MouseDrag);
						e.button = b;
						e.delta = new Vector2(value.x - old.x, old.y - value.y);
						break;
					}
			}
		}

		// --- host side ---
		public static void SetKey(KeyCode key, bool down)
		{
			if (!Set(key, down)) return;
			char c = '\0';
			if (key == KeyCode.Return) c = '\n';
			else if (key >= KeyCode.Space && key < KeyCode.Delete) c = (char)key;
			if (c >= 'a' && c <= 'z' && (GetKey(KeyCode.LeftShift) || GetKey(KeyCode.RightShift))) c = char.ToUpperInvariant(c);
			Event e = Queue(down ? EventType.KeyDown : EventType.KeyUp);
			e.keyCode = key;
			e.character = down ? c : '\0';
			if (down) TouchScreenKeyboard.Key(key, c);
		}

		public static void SetMouseButton(int button, bool down)
		{
			if (!Set(KeyCode.Mouse0 + button, down)) return;
			Queue(down ? EventType.MouseDown : EventType.MouseUp).button = button;
		}

		// Axes whose name starts with "Mouse" are per-frame deltas: they go back to 0 after the frame.
		public static void SetAxis(string name, float value)
		{
			s_axes[name] = value;
			if (name == "Mouse ScrollWheel" && value != 0f) Queue(EventType.ScrollWheel).delta = new Vector2(0f, -value * 30f);
		}

		// Each character becomes a KeyDown with that character ('\b' is Backspace, '\n' is Return).
		public static void TypeText(string text)
		{
			foreach (char c in text ?? string.Empty)
			{
				Event e = Queue(EventType.KeyDown);
				e.keyCode = c == '\b' ? KeyCode.Backspace : c == '\n' ? KeyCode.Return : KeyCode.None;
				e.character = c == '\b' ? '\0' : c;
				TouchScreenKeyboard.Key(e.keyCode, e.character);
			}
		}

		public static void SetTouches(Touch[] touches) { s_touches = touches == null ? new Touch[0] : (Touch[])touches.Clone(); }

		internal static void BeginFrame()
		{
			HashSet<KeyCode> t = s_down; s_down = s_nextDown; s_nextDown = t; s_nextDown.Clear();
			t = s_up; s_up = s_nextUp; s_nextUp = t; s_nextUp.Clear();
		}

		internal static void EndFrame()
		{
			s_down.Clear();
			s_up.Clear();
			foreach (string name in new List<string>(s_axes.Keys))
				if (name.StartsWith("Mouse")) s_axes[name] = 0f;
		}

		public static void ResetState()
		{
			s_held.Clear(); s_down.Clear(); s_up.Clear(); s_nextDown.Clear(); s_nextUp.Clear();
			s_axes.Clear();
			s_mouse = Vector3.zero;
			s_touches = new Touch[0];
			s_events.Clear();
			TouchScreenKeyboard.Visible = null;
		}

		// The GUI events queued since the last frame, handed to GUI.RunFrame.
		internal static List<Event> TakeEvents()
		{
			List<Event> list = s_events;
			s_events = new List<Event>();
			return list;
		}

		internal static Vector2 GUIMousePosition { get { return new Vector2(s_mouse.x, Screen.height - s_mouse.y); } }

		static Event Queue(EventType type)
		{
			Event e = new Event(type, GUIMousePosition);
			s_events.Add(e);
			return e;
		}

		static bool Set(KeyCode key, bool down)
		{
			if (down == s_held.Contains(key)) return false;
			if (down) { s_held.Add(key); s_nextDown.Add(key); }
			else { s_held.Remove(key); s_nextUp.Add(key); }
			return true;
		}
	}
}
