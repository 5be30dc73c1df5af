/*
 * Holds the lazily created model shared by game and editor: static settings derived from the
 * device (language, word wrap, GUI scale, quantized resolution), a tagged binary serializer for
 * nested Hashtables, and save and load of three groups of settings. Editor settings go to a plain
 * JSON file in persistentDataPath. Menu settings, client data and the client user are turned into
 * bytes by HashtableToBinary, passed through Crypto3DES and written to .save files, then read back
 * by the reverse chain. The client data file name includes ClientSlotNo, which LoadFromFileForMenu
 * restores, so the slot should be set before client data is loaded.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// 게임과 에디터가 함께 쓰는 모델 (싱글톤)
/// 이 파일: 정적 설정, 데이터, 파일 저장/읽기. 오브젝트 관련은 PuzzleModelObjects.cs
/// </summary>
public partial class PuzzleModel
{
	#region STATIC
	private static PuzzleModel _singleton = null;
	/// <summary>
	/// Built on first access, and Initialize then fills CurrentStage, ClientData, ClientUser and
	/// User, so none of them is null once this getter returns.
	/// </summary>
	public static PuzzleModel Singleton
	{
		get
		{
			if (_singleton == null)
			{
				_singleton = new PuzzleModel();
				_singleton.Initialize();
			}
			return _singleton;
		}
	}

	public static TypeOfMarket TypeOfMarket = TypeOfMarket.Tstore;		// PublisherLogo에서 지정
	public static Vector2 GUIResolution = new Vector2(480, 800);		// Resources/GUI2/<해상도> 중 선택된 것
	public static bool IsDebugging = false;
	public static bool CheckPMID = false;
	public static bool UseKakaoTalk = true;
	/// <summary>
	/// When true, Language() returns "Korean" whatever the device language is.
	/// </summary>
	public static bool IsOnlyKorean = false;
	public static string AppType = string.Empty;
	public static string Currency = "Won";							// "Won" / "Dollar"
	public static string PhoneNumberNow = string.Empty;				// 지금 기기의 전화번호
	public static string PMIDNow = string.Empty;						// 지금 기기의 PMID
	public static string DefaultLanguage = "English";				// 한국어, 일본어, 중국어가 아닌 기기의 언어

	public static string GUIResolutionString
	{
		// Each component is truncated to int, so the default 480 by 800 gives "480x800".
		get { return (int)GUIResolution.x + "x" + (int)GUIResolution.y; }
	}

	public static float GUIScaleX
	{
		// Ratio of real screen pixels to design pixels, for example a 720-wide screen over the 480
		// design width gives 1.5.
		get { return Screen.width / GUIResolution.x; }
	}

	public static float GUIScaleY
	{
		get { return Screen.height / GUIResolution.y; }
	}

	public static string NameOfMarket
	{
		get { return TypeOfMarket.ToString(); }
	}

	public static string Version
	{
		get { return OS.GetVersion(); }
	}

	/// <summary> 게임에서 쓰는 언어 ("Korean", "English", "Japanese", "Chinese") </summary>
	public static string Language()
	{
		// The Korean-only flag wins over the system language; any language other than the three
		// listed falls back to DefaultLanguage.
		if (IsOnlyKorean)
			return "Korean";
		switch (Application.systemLanguage)
		{
			case SystemLanguage.Korean: return "Korean";
			case SystemLanguage.Japanese: return "Japanese";
			case SystemLanguage.Chinese: return "Chinese";
			default: return DefaultLanguage;
		}
	}

	/// <summary> 단어 단위 줄바꿈: 띄어쓰기가 없는 중국어, 일본어는 글자 단위 </summary>
	public static bool WordWrap()
	{
		string language = Language();
		// Chinese and Japanese have no spaces between words, so wrapping is per character there
		// and per word for every other language.
		return !(language.Equals("Chinese") || language.Equals("Japanese"));
	}

	private static readonly Vector2[] _resolutions = {
		new Vector2(320, 480), new Vector2(480, 800), new Vector2(480, 854), new Vector2(540, 960),
		new Vector2(600, 1024), new Vector2(640, 960), new Vector2(640, 1136), new Vector2(720, 1280),
		new Vector2(768, 1024), new Vector2(768, 1280), new Vector2(800, 1280), new Vector2(1080, 1920),
		new Vector2(1536, 2048)
	};

	/// <summary> 화면 해상도(세로 기준)를 가장 가까운 표준 해상도로 맞춘다 </summary>
	public static Vector2 QuantizeResolution()
	{
		// Width and height are ordered as (short, long), so a landscape 1280x720 screen is
		// compared as 720x1280 like the portrait table entries.
		Vector2 screen = new Vector2(Mathf.Min(Screen.width, Screen.height), Mathf.Max(Screen.width, Screen.height));
		Vector2 result = _resolutions[0];
		foreach (Vector2 r in _resolutions)
		{
			// Strict less-than keeps the earlier entry on ties; for example a 1080x2160 screen is
			// 240 away from 1080x1920 and about 470 from 1536x2048, so 1080x1920 is chosen.
			if (Vector2.Distance(r, screen) < Vector2.Distance(result, screen))
				result = r;
		}
		return result;
	}

	public static Hashtable GetWWWHeader()
	{
		// Every call returns a new table holding a single Basic Authorization header.
		Hashtable headerHashtable = new Hashtable();
		headerHashtable.Add("Authorization", "Basic " + "<BASIC_AUTH_CREDENTIALS>");
		return headerHashtable;
	}
	#endregion

	#region BINARY
	// 태그 + 값 형식의 바이너리 (null, string, bool, int, uint, long, ulong, float, double, DateTime, Hashtable, ArrayList)
	public static byte[] HashtableToBinary(Hashtable ht)
	{
		// WriteValue recurses through nested tables and lists into one stream; Flush pushes the
		// writer's buffer into the MemoryStream before its bytes are copied.
		MemoryStream ms = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(ms);
		WriteValue(writer, ht);
		writer.Flush();
		return ms.ToArray();
	}

	public static Hashtable BinaryToHashtable(byte[] binary)
	{
		BinaryReader reader = new BinaryReader(new MemoryStream(binary));
		// The root must have been written as a dictionary; if it was a list or a scalar the cast
		// yields null.
		return ReadValue(reader) as Hashtable;
	}

	private static void WriteValue(BinaryWriter w, object v)
	{
		// Every value starts with one tag byte (0 for null up to 11 for lists), followed by the
		// payload of that type; a DateTime is stored as its ToBinary long so its Kind survives the
		// round trip.
		if (v == null) { w.Write((byte)0); }
		else if (v is string) { w.Write((byte)1); w.Write((string)v); }
		else if (v is bool) { w.Write((byte)2); w.Write((bool)v); }
		else if (v is int) { w.Write((byte)3); w.Write((int)v); }
		else if (v is uint) { w.Write((byte)4); w.Write((uint)v); }
		else if (v is long) { w.Write((byte)5); w.Write((long)v); }
		else if (v is ulong) { w.Write((byte)6); w.Write((ulong)v); }
		else if (v is float) { w.Write((byte)7); w.Write((float)v); }
		else if (v is double) { w.Write((byte)8); w.Write((double)v); }
		else if (v is DateTime) { w.Write((byte)9); w.Write(((DateTime)v).ToBinary()); }
		else if (v is IDictionary)
		{
			// A dictionary is written as tag 10, an int count, then key and value alternately,
			// each tagged recursively; for example {"A": 1} becomes 10, 1, then 1 plus the string
			// "A", then 3 plus the int 1.
			IDictionary d = (IDictionary)v;
			w.Write((byte)10);
			w.Write(d.Count);
			foreach (DictionaryEntry e in d)
			{
				WriteValue(w, e.Key);
				WriteValue(w, e.Value);
			}
		}
		else if (v is IList)
		{
			// Any IList is written as tag 11, an int count, then each element, so arrays and
			// ArrayLists share one encoding.
			IList l = (IList)v;
			w.Write((byte)11);
			w.Write(l.Count);
			foreach (object o in l)
				WriteValue(w, o);
		}
		else
			throw new NotSupportedException("HashtableToBinary: " + v.GetType());
	}

	private static object ReadValue(BinaryReader r)
	{
		// Tags must match WriteValue exactly; the reader relies on the stream holding values in
		// the same order they were written.
		byte tag = r.ReadByte();
		switch (tag)
		{
		case 0: return null;
		case 1: return r.ReadString();
		case 2: return r.ReadBoolean();
		case 3: return r.ReadInt32();
		case 4: return r.ReadUInt32();
		case 5: return r.ReadInt64();
		case 6: return r.ReadUInt64();
		case 7: return r.ReadSingle();
		case 8: return r.ReadDouble();
		// Restores the DateTime, including its Kind, from the long written by ToBinary.
		case 9: return DateTime.FromBinary(r.ReadInt64());
		case 10:
			{
				// Any dictionary type comes back as a Hashtable and, below, any list as an
				// ArrayList, whatever type was written.
				int count = r.ReadInt32();
				Hashtable ht = new Hashtable();
				for (int i = 0; i < count; i++)
				{
					object key = ReadValue(r);
					// The key is read before its value; a repeated key overwrites the earlier
					// entry instead of throwing, because the indexer is used rather than Add.
					ht[key] = ReadValue(r);
				}
				return ht;
			}
		case 11:
			{
				int count = r.ReadInt32();
				ArrayList list = new ArrayList();
				for (int i = 0; i < count; i++)
					list.Add(ReadValue(r));
				return list;
			}
		default:
			// A byte outside 0 to 11 means the data does not follow this format, so reading stops
			// with an exception rather than misreading the rest.
			throw new InvalidDataException("BinaryToHashtable: unknown tag " + tag);
		}
	}
	#endregion

	#region DATA
	public PuzzleStage CurrentStage;
	public ClientData ClientData;
	public ClientUser ClientUser;
	public User User;
	public string Message = string.Empty;

	// 게임(메뉴) 설정
	public string PhoneNumber = string.Empty;
	public string PMID = "NO PMID";
	/// <summary>
	/// Selects which ClientData_&lt;slot&gt;.save file the client data methods use.
	/// </summary>
	public uint ClientSlotNo = 0;
	public float Volumn = 1f;
	public int UsePushMessage = 1;

	// 에디터 설정
	public string CurrentGroupTitle = string.Empty;
	public string LastUsedPrefabName = string.Empty;
	public int ManagerIndex = 0;			// 0: PuzzleManager, 그 외: SceneManager
	public bool ShowShadow = true;
	public Vector2 PlayResolutionFromManager = Vector2.zero;
	public bool PlayFullScreen = false;
	public int CurrentDepth = 0;
	public int MaterialIndex = 0;			// 0: 모바일용 재질
	/// <summary>
	/// 0x3f sets bits 0 to 5, so all six depths ShowDepth0 to ShowDepth5 start visible.
	/// </summary>
	public uint ShowDepth = 0x3f;
	public readonly uint ShowDepth0 = 1 << 0;
	public readonly uint ShowDepth1 = 1 << 1;
	public readonly uint ShowDepth2 = 1 << 2;
	public readonly uint ShowDepth3 = 1 << 3;
	public readonly uint ShowDepth4 = 1 << 4;
	public readonly uint ShowDepth5 = 1 << 5;
	public bool UseGrid = true;
	public bool InGrid = false;
	public bool UseSnap = true;
	public bool IsShowMessage = true;
	public bool IsShowRelationship = true;
	public bool IsShowInfoMark = true;
	public bool IsAutoSelectPrefab = false;
	public bool IsSyncToHD = false;

	/// <summary>
	/// Gives the data objects fresh instances so the save and load methods can use them without
	/// null checks.
	/// </summary>
	private void Initialize()
	{
		CurrentStage = new PuzzleStage();
		ClientData = new ClientData();
		ClientUser = new ClientUser();
		User = new User();
	}

	/// <summary> 에디터의 스테이지 서버 주소 (WATCHMENDER_SERVER 환경변수가 있으면 그 서버) </summary>
	public string JsonURL
	{
		get
		{
			// A value ending in '/' has the slash trimmed before "/PuzzleServer.php" is added, so
			// no double slash appears.
			string server = Environment.GetEnvironmentVariable("WATCHMENDER_SERVER");
			if (string.IsNullOrEmpty(server))
				return "http://stage-server.example/watchmender/commercial/PuzzleServer.php";
			return server.TrimEnd('/') + "/PuzzleServer.php";
		}
	}

	public void ClearMessage()
	{
		Message = string.Empty;
	}
	#endregion

	#region FILES
	/// <summary> 에디터 설정 파일 </summary>
	public string StoredFileName
	{
		// Unlike the .save files this one is plain JSON text, not encrypted.
		get { return Path.Combine(Application.persistentDataPath, "PuzzleManager.json"); }
	}

	private static string _FileName(string name)
	{
		return Path.Combine(Application.persistentDataPath, name);
	}

	// HashtableToBinary 후 3DES 암호화해서 쓴다 (ClientScore와 같은 방식)
	private static void WriteEncrypted(string fileName, Hashtable ht)
	{
		// Order matters: the encryption input is the tagged binary, so ReadEncrypted must decrypt
		// first and only then parse.
		File.WriteAllBytes(fileName, Crypto3DES.Encrypt3DES(HashtableToBinary(ht)));
	}

	private static Hashtable ReadEncrypted(string fileName)
	{
		// A missing file is logged and reported as null, which each Load method turns into a false
		// return.
		if (!File.Exists(fileName))
		{
			Debug.Log("파일이 없습니다. " + fileName);
			return null;
		}
		return BinaryToHashtable(Crypto3DES.Decrypt3DES(File.ReadAllBytes(fileName)));
	}

	public void SaveToFile()
	{
		// Only editor display settings and User.ID are stored; the stage and placed objects are
		// not part of this file.
		Hashtable ht = new Hashtable();
		ht.Add("ID", User.ID);
		ht.Add("LastUsedPrefabName", LastUsedPrefabName);
		ht.Add("ManagerIndex", ManagerIndex);
		ht.Add("CurrentDepth", CurrentDepth);
		ht.Add("MaterialIndex", MaterialIndex);
		ht.Add("ShowDepth", ShowDepth);
		ht.Add("ShowShadow", ShowShadow);
		ht.Add("UseGrid", UseGrid);
		ht.Add("InGrid", InGrid);
		ht.Add("UseSnap", UseSnap);
		ht.Add("IsShowMessage", IsShowMessage);
		ht.Add("IsShowRelationship", IsShowRelationship);
		ht.Add("IsShowInfoMark", IsShowInfoMark);
		ht.Add("IsAutoSelectPrefab", IsAutoSelectPrefab);
		ht.Add("IsSyncToHD", IsSyncToHD);
		File.WriteAllText(StoredFileName, MiniJSON.JsonEncode(ht));
	}

	public bool LoadFromFile()
	{
		// Returns false without touching any field when the file is missing or its JSON does not
		// decode to a table.
		if (!File.Exists(StoredFileName))
			return false;
		Hashtable ht = MiniJSON.JsonDecode(File.ReadAllText(StoredFileName)) as Hashtable;
		if (ht == null)
			return false;

		// A missing key reads as null, and Convert turns null into "", 0 or false, so absent
		// entries reset fields to those values rather than to their declared defaults.
		User.ID = Convert.ToString(ht["ID"]);
		LastUsedPrefabName = Convert.ToString(ht["LastUsedPrefabName"]);
		ManagerIndex = Convert.ToInt32(ht["ManagerIndex"]);
		CurrentDepth = Convert.ToInt32(ht["CurrentDepth"]);
		MaterialIndex = Convert.ToInt32(ht["MaterialIndex"]);
		ShowDepth = Convert.ToUInt32(ht["ShowDepth"]);
		ShowShadow = Convert.ToBoolean(ht["ShowShadow"]);
		UseGrid = Convert.ToBoolean(ht["UseGrid"]);
		InGrid = Convert.ToBoolean(ht["InGrid"]);
		UseSnap = Convert.ToBoolean(ht["UseSnap"]);
		IsShowMessage = Convert.ToBoolean(ht["IsShowMessage"]);
		IsShowRelationship = Convert.ToBoolean(ht["IsShowRelationship"]);
		IsShowInfoMark = Convert.ToBoolean(ht["IsShowInfoMark"]);
		IsAutoSelectPrefab = Convert.ToBoolean(ht["IsAutoSelectPrefab"]);
		IsSyncToHD = Convert.ToBoolean(ht["IsSyncToHD"]);
		return true;
	}

	/// <summary> 메뉴 설정 (볼륨, 푸시, 슬롯, 전화번호, PMID) </summary>
	public void SaveToFileForMenu()
	{
		Hashtable ht = new Hashtable();
		ht.Add("Volumn", Volumn);
		ht.Add("UsePushMessage", UsePushMessage);
		ht.Add("ClientSlotNo", ClientSlotNo);
		ht.Add("PhoneNumber", PhoneNumber);
		ht.Add("PMID", PMID);
		// Written encrypted, unlike the editor settings.
		WriteEncrypted(_FileName("Menu.save"), ht);
	}

	public bool LoadFromFileForMenu()
	{
		Hashtable ht = ReadEncrypted(_FileName("Menu.save"));
		if (ht == null)
			return false;

		// Each Convert call accepts whatever numeric type was read back, so a float stored here
		// returns as the same value.
		Volumn = Convert.ToSingle(ht["Volumn"]);
		UsePushMessage = Convert.ToInt32(ht["UsePushMessage"]);
		ClientSlotNo = Convert.ToUInt32(ht["ClientSlotNo"]);
		PhoneNumber = Convert.ToString(ht["PhoneNumber"]);
		PMID = Convert.ToString(ht["PMID"]);
		return true;
	}

	/// <summary> 클라이언트 데이터 (슬롯별) </summary>
	public void SaveToFileForClientData()
	{
		Hashtable ht = new Hashtable();
		ClientData.EncodeTo(ht);
		// For example slot 2 writes ClientData_2.save, so each slot keeps its own file.
		WriteEncrypted(_FileName("ClientData_" + ClientSlotNo + ".save"), ht);
	}

	public bool LoadFromFileForClientData()
	{
		Hashtable ht = ReadEncrypted(_FileName("ClientData_" + ClientSlotNo + ".save"));
		// The old ClientData is replaced by an empty one before the null check, so a missing or
		// unreadable slot file leaves empty data rather than the previous slot's data.
		ClientData = new ClientData();
		if (ht == null)
			return false;

		ClientData.DecodeFrom(ht);
		return true;
	}

	/// <summary> 클라이언트 사용자 (서버에서 받은 번호, ID) </summary>
	public void SaveToFileForClientUser()
	{
		Hashtable ht = new Hashtable();
		ClientUser.EncodeTo(ht);
		WriteEncrypted(_FileName("ClientUser.save"), ht);
	}

	public bool LoadFromFileForClientUser()
	{
		// 파일이 없으면 지금 객체를 그대로 둔다 (서버에 등록 중일 수 있다)
		Hashtable ht = ReadEncrypted(_FileName("ClientUser.save"));
		if (ht == null)
			return false;

		ClientUser.DecodeFrom(ht);
		return true;
	}
	#endregion
}
