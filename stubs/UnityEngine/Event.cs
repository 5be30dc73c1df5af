// Stand-in for UnityEngine's GUI Event (engine not shipped): the event of the current OnGUI pass, as queued by Input.
namespace UnityEngine
{
	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Ignore = 11, Used = 12 }

	public class Event
	{
		public EventType type;
		public Vector2 mousePosition; // GUI coordinates (origin top-left)
		public Vector2 delta;
		public int button;
		public KeyCode keyCode;
		public char character;

		public static Event current;

		internal Event(EventType type, Vector2 mousePosition) { this.type = type; this.mousePosition = mousePosition; }

		/// <summary>
		/// Always marks the event Used; Unity instead logs an error for Repaint and Layout.
		/// </summary>
		public void Use() { type = EventType.Used; }

		// While a control holds the mouse (GUIUtility.hotControl), mouse events are for that control only.
		public EventType GetTypeForControl(int controlID)
		{
			int hot = GUIUtility.hotControl;
			if (hot == 0 || hot == controlID) return type;
			switch (type)
			{
				case EventType.MouseDown: case EventType.MouseUp: case EventType.MouseMove: case EventType.MouseDrag: case EventType.ScrollWheel:
					return EventType.Ignore;
			}
			return type;
		}

		public override string ToString() { return type + " " + keyCode + " " + mousePosition; }
	}
}
