// Stand-in for UnityEngine's runtime services and built-in components (engine not shipped): application, time, log, screen, camera, lights, audio, animation, colliders, WWW.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Only five members, numbered 0 to 4, unlike Unity's SystemLanguage, which has many more
	/// members with other numbers, so a language stored or cast as an integer does not match
	/// Unity's.
	/// </summary>
	public enum SystemLanguage { Chinese, English, Japanese, Korean, Unknown }

	public static class Application
	{
		static string data, persistent;
		internal static string pendingLevel;
		public static bool isEditor;
		public static int targetFrameRate = -1;
		public static string loadedLevelName = "";
		// the device's language: the machine's UI culture, settable by the host
		public static SystemLanguage systemLanguage = Language(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
		static SystemLanguage Language(string iso)
		{
			switch (iso) { case "ko": return SystemLanguage.Korean; case "ja": return SystemLanguage.Japanese; case "zh": return SystemLanguage.Chinese; case "en": return SystemLanguage.English; }
			return SystemLanguage.Unknown;
		}

		// the nearest src/Assets going up from the working directory or from the program's folder
		public static string dataPath
		{
			get
			{
				foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
					for (DirectoryInfo d = new DirectoryInfo(start); data == null && d != null; d = d.Parent)
						if (Directory.Exists(Path.Combine(d.FullName, "src", "Assets"))) data = Path.Combine(d.FullName, "src", "Assets");
				return data ?? Path.Combine(Directory.GetCurrentDirectory(), "Assets");
			}
			// Settable here, whereas Unity's Application.dataPath is read-only.
			set { data = value; }
		}
		public static string persistentDataPath
		{
			get
			{
				persistent = persistent ?? Path.Combine(Path.GetTempPath(), "watchmender-" + Environment.UserName);
				Directory.CreateDirectory(persistent);
				return persistent;
			}
			set { persistent = value; }
		}
		// the host switches scenes at the end of the frame
		public static void LoadLevel(string name) { pendingLevel = name; }
		public static void Quit()
		{
			foreach (MonoBehaviour mb in MonoBehaviour.live.ToArray()) if (!mb.destroyed) mb.Callback("OnApplicationQuit");
			Host.QuitRequested = true;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
		/// <summary>
		/// Every frame lasts exactly Host.FrameTime here, where Unity measures the real time
		/// between frames.
		/// </summary>
		public static float deltaTime { get { return Host.FrameTime; } }
	}

	public static class Debug
	{
		public static List<KeyValuePair<Vector3, Vector3>> Lines = new List<KeyValuePair<Vector3, Vector3>>();  // this frame's lines
		public static List<Color> LineColors = new List<Color>();                                                // and their colours
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
		public static void LogException(Exception e) { Console.Error.WriteLine(e); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { Lines.Add(new KeyValuePair<Vector3, Vector3>(start, end)); LineColors.Add(color); }
	}

	public static class Screen
	{
		public static int width = 480, height = 800;
		public static float dpi = 160;
		public static bool fullScreen;
		/// <summary>
		/// Takes effect at once here, whereas Unity applies a resolution change when the current
		/// frame ends.
		/// </summary>
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public static class SystemInfo
	{
		// UNITY_DEVICE_ID, or an id kept in a file under persistentDataPath
		public static string deviceUniqueIdentifier
		{
			get
			{
				string id = Environment.GetEnvironmentVariable("UNITY_DEVICE_ID");
				if (!string.IsNullOrEmpty(id)) return id;
				string file = Path.Combine(Application.persistentDataPath, "device_id");
				if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(file).Trim();
			}
		}
	}

	// A perspective camera looking along its transform's forward (+z), over the whole screen.
	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f;
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
		public static Camera main
		{
			get
			{
				// Any active, enabled camera qualifies here, whereas Unity's Camera.main returns
				// only an enabled camera tagged MainCamera.
				foreach (GameObject go in GameObject.scene)
					if (go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
				return null;
			}
		}
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		float TanHalf { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = v.z * TanHalf;
			return new Vector3((v.x / (h * aspect) + 1) * 0.5f * Screen.width, (v.y / h + 1) * 0.5f * Screen.height, v.z);
		}
		// z = distance in front of the camera
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			float h = s.z * TanHalf;
			var v = new Vector3((s.x / Screen.width * 2 - 1) * h * aspect, (s.y / Screen.height * 2 - 1) * h, s.z);
			return transform.position + transform.rotation * v;
		}
		public Ray ScreenPointToRay(Vector3 s)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
			return new Ray(near, near - transform.position);
		}
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1, range = 10;
	}

	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1);
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1;
	}

	// Plays "virtually": isPlaying stays true for the clip's length (until Stop when the length is unknown or it loops).
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1, pitch = 1;
		bool playing, paused;
		float started, pausedAt;
		public void Play()
		{
			if (clip == null) return;
			if (playing && paused) started += Time.time - pausedAt;
			else started = Time.time;
			playing = true; paused = false;
		}
		public void Stop() { playing = paused = false; }
		public void Pause() { if (playing && !paused) { paused = true; pausedAt = Time.time; } }
		/// <summary>
		/// Game seconds since Play here, not wrapped when looping and not scaled by pitch, whereas
		/// Unity's AudioSource.time is the playback position inside the clip.
		/// </summary>
		public float time { get { return playing ? (paused ? pausedAt : Time.time) - started : 0; } }
		public bool isPlaying
		{
			get { return playing && !paused && clip != null && (loop || clip.length <= 0 || time * Math.Abs(pitch) < clip.length); }
		}
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationState : TrackedReference
	{
		public string name;
		public float speed = 1, time, length = 1;
		public bool enabled;
		public WrapMode wrapMode;
	}

	// Named states that run for their length (seconds, default 1) at their speed; a prefab names them:
	// component Animation clips=open,close:2.5
	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> states = new List<AnimationState>();
		List<AnimationState> queued = new List<AnimationState>();
		public WrapMode wrapMode;
		internal string clips
		{
			set
			{
				foreach (string c in value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					string[] p = c.Split(':');
					AddClip(p[0].Trim(), p.Length > 1 ? float.Parse(p[1], CultureInfo.InvariantCulture) : 1);
				}
			}
		}
		public void AddClip(string name, float length)
		{
			states.RemoveAll(s => s.name == name);
			states.Add(new AnimationState { name = name, length = length });
		}
		public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }
		public bool isPlaying { get { return states.Exists(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }
		/// <summary>
		/// Starts the first clip added here, whereas Unity's Play() starts the component's default
		/// clip.
		/// </summary>
		public bool Play() { return states.Count > 0 && Play(states[0].name); }
		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null) return false;
			foreach (AnimationState o in states) o.enabled = false;
			queued.Clear();
			s.enabled = true; s.time = 0;
			return true;
		}
		/// <summary>
		/// fadeLength is ignored and the state switches at once with no blend, whereas Unity fades
		/// over that time.
		/// </summary>
		public void CrossFade(string name, float fadeLength) { Play(name); }
		// plays when the ones playing now have finished
		public AnimationState CrossFadeQueued(string name, float fadeLength)
		{
			AnimationState s = this[name];
			if (s == null) return null;
			if (isPlaying) queued.Add(s); else Play(name);
			return s;
		}
		public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.time = 0; } queued.Clear(); }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0; } }
		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

		internal void Tick(float dt)
		{
			foreach (AnimationState s in states)
			{
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				WrapMode w = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
				if (s.time >= s.length && w != WrapMode.Loop && w != WrapMode.PingPong && w != WrapMode.ClampForever) { s.enabled = false; s.time = 0; }
			}
			if (!isPlaying && queued.Count > 0)
			{
				AnimationState next = queued[0];
				queued.RemoveAt(0);
				next.enabled = true; next.time = 0;
			}
		}
		internal override Component Clone()
		{
			var a = (Animation)base.Clone();
			a.states = states.ConvertAll(s => new AnimationState { name = s.name, length = s.length, speed = s.speed, wrapMode = s.wrapMode });
			a.queued = new List<AnimationState>();
			return a;
		}
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Rect pixelInset;
	}

	public class Renderer : Component
	{
		public bool castShadows = true, receiveShadows = true;
		public Material[] materials = new Material[0];
		public Material material { get { return materials.Length > 0 ? materials[0] : null; } set { materials = new[] { value }; } }
	}
	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public List<Vector3> positions = new List<Vector3>();
		public void SetVertexCount(int count)
		{
			while (positions.Count < count) positions.Add(Vector3.zero);
			if (positions.Count > count) positions.RemoveRange(count, positions.Count - count);
		}
		public void SetPosition(int index, Vector3 position)
		{
			// An index past the end grows the line here, whereas Unity's SetPosition does not add
			// vertices.
			if (index >= positions.Count) SetVertexCount(index + 1);
			positions[index] = position;
		}
		internal override Component Clone()
		{
			var l = (LineRenderer)base.Clone();
			l.positions = new List<Vector3>(positions);
			return l;
		}
	}

	// A box (center, size in local space) under its transform.
	public class Collider : Component
	{
		public bool enabled = true;
		public Vector3 center = Vector3.zero, size = Vector3.one;
		public Bounds bounds
		{
			get
			{
				Matrix4x4 m = transform.localToWorldMatrix;
				var b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(m.MultiplyPoint3x4(center + Vector3.Scale(size * 0.5f, new Vector3(i % 2 * 2 - 1, i / 2 % 2 * 2 - 1, i / 4 * 2 - 1))));
				return b;
			}
		}
	}
	public class BoxCollider : Collider { }

	public static class Physics
	{
		// the nearest active, enabled collider whose world box the ray crosses
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			hit = new RaycastHit();
			float best = distance;
			foreach (GameObject go in GameObject.scene)
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components)
					if (c is Collider col && col.enabled && !col.destroyed && col.bounds.IntersectRay(ray, out float d) && d <= best)
					{
						best = d;
						hit = new RaycastHit { collider = col, distance = d, point = ray.GetPoint(d) };
					}
			}
			return hit.collider != null;
		}
		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.PositiveInfinity); }
	}

	// A real HTTP request: POST when there is post data (headers applied), else GET.
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task task;
		readonly System.Threading.CancellationTokenSource cancel = new System.Threading.CancellationTokenSource();
		public byte[] bytes { get; private set; }

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null)
			{
				req.Content = new ByteArrayContent(postData);
				req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			if (headers != null)
				foreach (DictionaryEntry h in headers)
				{
					string k = h.Key.ToString(), v = Convert.ToString(h.Value, CultureInfo.InvariantCulture);
					if (req.Headers.TryAddWithoutValidation(k, v)) continue;
					if (req.Content == null) continue;
					req.Content.Headers.Remove(k);
					req.Content.Headers.TryAddWithoutValidation(k, v);
				}
			task = Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage res = await client.SendAsync(req, cancel.Token))
					{
						bytes = await res.Content.ReadAsByteArrayAsync(cancel.Token);
					}
				}
				catch (Exception) { bytes = new byte[0]; }
			});
			inFlight.Add(task);
		}
		public bool isDone { get { return task.IsCompleted; } }

		// While a request is in flight a frame lasts at least its real time, as on the device.
		static readonly List<Task> inFlight = new List<Task>();
		internal static void Pace(float seconds)
		{
			inFlight.RemoveAll(t => t.IsCompleted);
			if (inFlight.Count > 0) Task.WaitAny(inFlight.ToArray(), (int)(seconds * 1000));
		}
		public string text { get { return isDone && bytes != null ? Encoding.UTF8.GetString(bytes) : ""; } }
		public void Dispose() { cancel.Cancel(); }
		public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
	}
}
