// Stand-in for UnityEngine's assets and Resources (engine not shipped): files under <dataPath>/Resources become textures, text, sounds, materials and prefabs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int w, h;
		public virtual int width { get { return w; } }
		public virtual int height { get { return h; } }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { w = width; h = height; pixels = new Color[width * height]; }
		public void SetPixels(Color[] colors)
		{
			if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be width*height");
			colors.CopyTo(pixels, 0);
		}
		public void Apply() { }  // the pixels are kept as set; there is no GPU copy to upload
	}

	public class TextAsset : Object
	{
		byte[] data;
		internal TextAsset(byte[] data) { this.data = data; }
		public byte[] bytes { get { return data; } }
		public string text { get { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); } }
		public override string ToString() { return text; }
	}

	public class AudioClip : Object
	{
		public float length { get; internal set; }  // seconds; 0 when unknown

		// RIFF/WAVE header: the format chunk gives the rate, the data chunk the size
		internal static AudioClip FromFile(string file)
		{
			var clip = new AudioClip();
			byte[] b = File.ReadAllBytes(file);
			// Only RIFF/WAVE files get a length here; an Ogg or MP3 clip reports 0, where Unity
			// reports the decoded clip's duration.
			if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE") return clip;
			int byteRate = 0;
			for (int p = 12; p + 8 <= b.Length; )
			{
				string id = Encoding.ASCII.GetString(b, p, 4);
				int size = BitConverter.ToInt32(b, p + 4);
				if (id == "fmt " && p + 20 <= b.Length)
				{
					byteRate = BitConverter.ToInt32(b, p + 16);
				}
				else if (id == "data" && byteRate > 0) clip.length = (float)Math.Min(size, b.Length - p - 8) / byteRate;
				p += 8 + size + (size & 1);
			}
			return clip;
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		/// <summary>
		/// Unity's Material has no parameterless constructor and needs a shader or another
		/// material; here a material starts white with nothing else set.
		/// </summary>
		public Material() { }
	}

	public static class Resources
	{
		static Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[][] kinds =
		{
			new[] { ".prefab", "GameObject" }, new[] { ".png", "Texture2D" }, new[] { ".bytes", "TextAsset" }, new[] { ".txt", "TextAsset" },
			new[] { ".wav", "AudioClip" }, new[] { ".ogg", "AudioClip" }, new[] { ".mp3", "AudioClip" }, new[] { ".mat", "Material" },
		};

		internal static void Clear() { cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			string root = Path.Combine(Application.dataPath, "Resources");
			if (path.IndexOf('\0') >= 0) path = path.Substring(0, path.IndexOf('\0'));   // a native path ends at NUL
			foreach (string[] k in kinds)
			{
				Type made = typeof(Object).Assembly.GetType("UnityEngine." + k[1]);
				if (!type.IsAssignableFrom(made)) continue;
				string file = Path.Combine(root, path + k[0]);
				if (cache.TryGetValue(file, out Object hit) && hit) return hit;
				if (!File.Exists(file)) continue;
				string name = Path.GetFileNameWithoutExtension(file);
				Object o = k[0] == ".prefab" ? Prefab(name, File.ReadAllLines(file)) : Read(file, k[0]);
				if (!(o is GameObject)) o.name = name;
				// Unity hands back the same asset object on repeated loads; here each TextAsset
				// load is a new object.
				return k[1] == "TextAsset" ? o : cache[file] = o;   // text is read anew: the editor rewrites it
			}
			return null;
		}

		static Object Read(string file, string ext)
		{
			switch (ext)
			{
				case ".png":
					byte[] b = File.ReadAllBytes(file);
					var t = new Texture2D(0, 0);
					// Only the width and height from the PNG header are read; the pixels are never
					// decoded, whereas Unity loads the imported image.
					if (b.Length >= 24) { t.w = BigEndian(b, 16); t.h = BigEndian(b, 20); }
					return t;
				case ".mat":
					var m = new Material();
					foreach (string line in File.ReadAllLines(file))
					{
						string[] p = line.Trim().Split(new[] { ' ' }, 2);
						if (p[0] == "color" && p.Length > 1) m.color = (Color)Parse(typeof(Color), p[1].Trim().Replace(' ', ','));
					}
					return m;
				case ".bytes": case ".txt": return new TextAsset(File.ReadAllBytes(file));
				default: return AudioClip.FromFile(file);
			}
		}
		static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }

		// A prefab file, one line each:  name N | position x,y,z | rotation x,y,z | scale x,y,z
		// | component TypeName field=value ... | child Name (its lines indented two more spaces below it)
		static GameObject Prefab(string name, string[] lines)
		{
			bool outer = GameObject.buildingPrefab;
			GameObject.buildingPrefab = true;
			try
			{
				var stack = new List<GameObject> { new GameObject(name) };
				foreach (string raw in lines)
				{
					string line = raw.TrimEnd();
					if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
					int depth = (line.Length - line.TrimStart().Length) / 2;
					while (stack.Count > depth + 1 && stack.Count > 1) stack.RemoveAt(stack.Count - 1);
					GameObject cur = stack[stack.Count - 1];
					string[] p = line.Trim().Split(new[] { ' ' }, 2);
					string rest = p.Length > 1 ? p[1].Trim() : "";
					switch (p[0])
					{
						case "name": cur.name = rest; break;
						case "position": cur.transform.localPosition = (Vector3)Parse(typeof(Vector3), rest); break;
						case "rotation": cur.transform.localEulerAngles = (Vector3)Parse(typeof(Vector3), rest); break;
						case "scale": cur.transform.localScale = (Vector3)Parse(typeof(Vector3), rest); break;
						case "child":
							var child = new GameObject(rest);
							child.transform.SetParent(cur.transform, false);
							stack.Add(child);
							break;
						case "component":
							string[] q = rest.Split(new[] { ' ' }, 2);
							Type type = FindType(q[0]);
							if (type == null) { Debug.LogError("Prefab: unknown component " + q[0]); break; }
							Component c = cur.AddComponent(type);
							if (q.Length > 1)
								foreach (Match f in Regex.Matches(q[1], "(\\w+)=(\"[^\"]*\"|\\S*)"))
									Set(c, f.Groups[1].Value, f.Groups[2].Value.Trim('"'));
							break;
					}
				}
				return stack[0];
			}
			finally { GameObject.buildingPrefab = outer; }
		}

		static Dictionary<string, Type> types = new Dictionary<string, Type>();
		static Type FindType(string name)
		{
			if (types.TryGetValue(name, out Type t)) return t;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] all;
				try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
				foreach (Type x in all)
					if (x != null && (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x)) t = x;
				if (t != null) break;
			}
			return types[name] = t;
		}

		// a field, or else a settable property, of any visibility, on the type or a base
		static void Set(object target, string member, string value)
		{
			// Unity's serializer fills only serialized fields; this also sets private fields and
			// writable properties, so a prefab line may name members Unity would never set.
			const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo fi = t.GetField(member, f | BindingFlags.DeclaredOnly);
				if (fi != null) { fi.SetValue(target, Parse(fi.FieldType, value)); return; }
				PropertyInfo pi = t.GetProperty(member, f | BindingFlags.DeclaredOnly);
				if (pi != null && pi.CanWrite) { pi.SetValue(target, Parse(pi.PropertyType, value)); return; }
			}
			Debug.LogError("Prefab: " + target.GetType().Name + " has no member " + member);
		}

		static object Parse(Type type, string s)
		{
			var inv = CultureInfo.InvariantCulture;
			if (type == typeof(string)) return s;
			if (type.IsArray)  // items split by commas, e.g. Slots=true,true,false
			{
				string[] items = s.Length == 0 ? new string[0] : s.Split(',');
				Array a = Array.CreateInstance(type.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++) a.SetValue(Parse(type.GetElementType(), items[i].Trim()), i);
				return a;
			}
			if (type == typeof(Vector3) || type == typeof(Vector2) || type == typeof(Color))
			{
				float[] v = Array.ConvertAll(s.Split(','), x => float.Parse(x.Trim(), inv));
				float at(int i, float d) { return i < v.Length ? v[i] : d; }
				if (type == typeof(Color)) return new Color(at(0, 0), at(1, 0), at(2, 0), at(3, 1));
				if (type == typeof(Vector2)) return new Vector2(at(0, 0), at(1, 0));
				return new Vector3(at(0, 0), at(1, 0), at(2, 0));
			}
			if (type.IsEnum) return Enum.Parse(type, s, true);
			if (typeof(Object).IsAssignableFrom(type)) return Load(s, type);
			return Convert.ChangeType(s, type, inv);
		}
	}
}
