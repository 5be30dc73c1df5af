/*
 * Describes one puzzle stage and maps it to and from a Hashtable, turning the work area, camera
 * position and colours into comma-separated text through the StringOf properties. SaveToFile adds
 * the Contents JSON as a decoded table, converts everything to bytes, encrypts them with 3DES and
 * writes a file. LoadFromFileBySerialNo reverses those steps from a Unity resource and hands the
 * decoded contents to the caller. Clear restores the initializer defaults.
 */
using System;
using System.IO;
using UnityEngine;
using System.Xml.Serialization;
using System.Collections;

public class PuzzleStage : PuzzleObject
{
	public uint PuzzleStageNo = 0;												// : 코드
	public uint PuzzleGroupNo = 0;												// : 그룹 코드
	public uint OrderNo = 0;													// : 순번
	public string SerialNo = string.Empty;										// : 일련번호
	public DateTime CreatedTime = DateTime.Now;									// 생성일시
	public DateTime ModifiedTime = DateTime.Now;								// 수정일시
	public float TimeLimit = 0;													// 제한시간 (초단위) 0 보다 크면 시간 제한이 걸린다.
	public string Title = "Untitled";											// 제목
	public string Contents = string.Empty;										// 내용
	public string Background = "CubicWorld";									// 배경화면
	/// <summary>
	/// Rect takes x, y, width and height, so this spans -19..19 by -20..20, the same area as the
	/// decode default "-19,-20,19,20".
	/// </summary>
	public Rect WorkArea = new Rect(-19f, -20f, 38f, 40f);						// 작업영역
	public Vector3 InitCameraPosition = Vector3.zero;							// 초기 카메라 위치
	public Color AmbientLight = new Color(111/255f, 113/255f, 122/255f, 1f);	// 기본빛
	public Color MainLightColor = new Color(225/255f, 218/255f, 218/255f);		// 주광색
	public float MainLightIntensity = 0.25f;									// 주광색 강도
	public Color ReflectedLightColor = new Color(100/255f, 110/255f, 230/255f);	// 그림자색
	public float ReflectedLightIntensity = 0.25f;								// 그림자색 강도
	public Color BackgroundColor = Color.black;									// 주변 백그라운드 색상
	public float BeatCycle = 0;													// 비트주기, 예제: 72, 0보다 크면 비트 스테이지
	public float CameraAngle = 77;												// 카메라 앵글, 예제: 77
	public float InitZoomRatio = 22;                                            // 초기 카메라 줌, 예제: 22
	public float GridAndSnap = 2;												// 그리드 간격 (Snap단위)	
	public bool Enabled = true;													// 사용여부 : 0(사용안함), 1(사용)
	public float Level = 0;														// 난이도 - 메인메뉴 트레이닝 모드 스테이지의 경우 난이도별로 영역을 다르게 표시한다.
	public string Description = string.Empty;									// 설명


	public PuzzleStage()
	{
	}

	public string StringOfWorkArea
	{
		get {
			// The invariant culture keeps the decimal point a '.', so it cannot clash with the ','
			// separator; for the default area this yields "-19,-20,19,20".
			IFormatProvider f = System.Globalization.CultureInfo.InvariantCulture;
			return WorkArea.xMin.ToString(f) + "," + WorkArea.yMin.ToString(f) + "," + WorkArea.xMax.ToString(f) + "," + WorkArea.yMax.ToString(f); 
		}

		set {

			// Needs exactly four parts, read as xMin, yMin, xMax and yMax. Unity's Rect edge
			// setters keep the opposite edge fixed, so setting xMin and then xMax gives exactly
			// these bounds.
			string[] strings = value.Split(new char[] { ',' } );
			if (strings.Length == 4)
			{
				IFormatProvider f = System.Globalization.CultureInfo.InvariantCulture;
				WorkArea.xMin = Convert.ToSingle(strings[0], f);
				WorkArea.yMin = Convert.ToSingle(strings[1], f);
				WorkArea.xMax = Convert.ToSingle(strings[2], f);
				WorkArea.yMax = Convert.ToSingle(strings[3], f);
			}
			else
			{
				throw new Exception("작업영역형식이 올바르지 않습니다.");
			}
		}
	}


	/// <summary> 주변 밝기 (0 ~ 1) </summary>
	public string StringOfAmbientLight
	{
		// Scales each 0..1 channel to 0..255 and rounds it with Convert.ToInt32, and alpha is not
		// written; the default ambient channel 111/255 gives back 111.
		get {
			return 
				Convert.ToInt32(AmbientLight.r * 255) + "," + 
				Convert.ToInt32(AmbientLight.g * 255) + "," + 
				Convert.ToInt32(AmbientLight.b * 255); 
		}

		set {

			string[] strings = value.Split(new char[] { ',' });
			// Three or more parts are accepted, and any beyond the third are ignored. Each part is
			// divided by 255, and alpha is forced to 1.
			if (3 <= strings.Length)
			{
				AmbientLight.r = Convert.ToSingle(strings[0]) / 255;
				AmbientLight.g = Convert.ToSingle(strings[1]) / 255;
				AmbientLight.b = Convert.ToSingle(strings[2]) / 255;
				AmbientLight.a = 1;
			}
			else
			{
				throw new Exception("AmbientLight 영역이 없습니다.");
			}
		}
	}

	/// <summary> 주변 배경색 (0 ~ 1) </summary>
	public string StringOfBackgroundColor
	{
		get {
			return 
				Convert.ToInt32(BackgroundColor.r * 255) + "," + 
				Convert.ToInt32(BackgroundColor.g * 255) + "," + 
				Convert.ToInt32(BackgroundColor.b * 255);
		}

		set {

			string[] strings = value.Split(new char[] { ',' });
			if (3 <= strings.Length)
			{
				BackgroundColor.r = Convert.ToSingle(strings[0]) / 255;
				BackgroundColor.g = Convert.ToSingle(strings[1]) / 255;
				BackgroundColor.b = Convert.ToSingle(strings[2]) / 255;
				BackgroundColor.a = 1;
			}
			else
			{
				throw new Exception("BackgroundColor 영역이 없습니다.");
			}
		}
	}

	/// <summary> 초기 카메라 위치 </summary>
	public string StringOfInitCameraPosition
	{
		get {
			return Utilities.FromVector3(InitCameraPosition);
		}

		set {

			// Any failure, whether a part count other than three or a part that is not a number,
			// lands in the catch. The catch sets the fallback position (0, 40, -4) instead of
			// rethrowing.
			try
			{
				string[] strings = value.Split(new char[] { ',' });
				if (strings.Length == 3)
				{
					IFormatProvider f = System.Globalization.CultureInfo.InvariantCulture;
					InitCameraPosition.x = Convert.ToSingle(strings[0], f);
					InitCameraPosition.y = Convert.ToSingle(strings[1], f);
					InitCameraPosition.z = Convert.ToSingle(strings[2], f);
				}
				else
				{
					throw new Exception("InitCamaraPosition 영역이 없습니다.");
				}
			}
			catch
			{
				InitCameraPosition = new Vector3(0, 40, -4);
			}
		}
	}

	/// <summary> 주광색 (0 ~ 1) </summary>
	public string StringOfMainLightColor
	{
		get {
			return
				Convert.ToInt32(MainLightColor.r * 255) + "," +
				Convert.ToInt32(MainLightColor.g * 255) + "," +
				Convert.ToInt32(MainLightColor.b * 255);
		}

		set {

			// Parsing mirrors the ambient light setter: extra parts are ignored and fewer than
			// three throw.
			string[] strings = value.Split(new char[] { ',' });
			if (3 <= strings.Length)
			{
				MainLightColor.r = Convert.ToSingle(strings[0]) / 255;
				MainLightColor.g = Convert.ToSingle(strings[1]) / 255;
				MainLightColor.b = Convert.ToSingle(strings[2]) / 255;
				MainLightColor.a = 1;
			}
			else
			{
				throw new Exception("MainLightColor 영역이 없습니다.");
			}
		}
	}

	/// <summary> 그림자색 (0 ~ 1) </summary>
	public string StringOfReflectedLightColor
	{
		get {
			return
				Convert.ToInt32(ReflectedLightColor.r * 255) + "," +
				Convert.ToInt32(ReflectedLightColor.g * 255) + "," +
				Convert.ToInt32(ReflectedLightColor.b * 255);
		}

		set {

			string[] strings = value.Split(new char[] { ',' });
			if (3 <= strings.Length)
			{
				ReflectedLightColor.r = Convert.ToSingle(strings[0]) / 255;
				ReflectedLightColor.g = Convert.ToSingle(strings[1]) / 255;
				ReflectedLightColor.b = Convert.ToSingle(strings[2]) / 255;
				ReflectedLightColor.a = 1;
			}
			else
			{
				throw new Exception("ReflectedLightColor 영역이 없습니다.");
			}
		}
	}

	/// <summary>
	/// Keys read with Convert fall back to 0 or empty when missing. CreatedTime and ModifiedTime
	/// are required, because ToString on the null from a missing key throws. The optional keys use
	/// the same defaults as the field initializers.
	/// </summary>
	public override void DecodeFrom(Hashtable ht)
	{
		PuzzleStageNo = Convert.ToUInt32(ht["PuzzleStageNo"]);
		PuzzleGroupNo = Convert.ToUInt32(ht["PuzzleGroupNo"]);
		OrderNo = Convert.ToUInt32(ht["OrderNo"]);
		SerialNo = Convert.ToString(ht["SerialNo"]);
		CreatedTime = DateTime.Parse(ht["CreatedTime"].ToString());
		ModifiedTime = DateTime.Parse(ht["ModifiedTime"].ToString());
		TimeLimit = ht.ContainsKey("TimeLimit") ? Convert.ToSingle(ht["TimeLimit"]) : 0;		// 시간제한
		Title = Convert.ToString(ht["Title"]);
		Contents = ht.ContainsKey("Contents") ? Convert.ToString(ht["Contents"]) : string.Empty;
		Background = ht.ContainsKey("Background") ? Convert.ToString(ht["Background"]) : "CubicWorld";
		// Going through the StringOf setters means malformed work-area or colour text throws out
		// of DecodeFrom, while a malformed camera position quietly takes its fallback.
		StringOfWorkArea = ht.ContainsKey("WorkArea") ? Convert.ToString(ht["WorkArea"]) : "-19,-20,19,20";
		// An absent InitCameraPosition gives (0,0,0), not the (0,40,-4) that the setter uses for
		// malformed text.
		StringOfInitCameraPosition = ht.ContainsKey("InitCameraPosition") ? Convert.ToString(ht["InitCameraPosition"]) : "0,0,0";
		StringOfAmbientLight = ht.ContainsKey("AmbientLight") ? Convert.ToString(ht["AmbientLight"]) : "111,113,122";
		StringOfMainLightColor = ht.ContainsKey("MainLightColor") ? Convert.ToString(ht["MainLightColor"]) : "225,218,218";
		MainLightIntensity = ht.ContainsKey("MainLightIntensity") ? Convert.ToSingle(ht["MainLightIntensity"]) : 0.25f;
		StringOfReflectedLightColor = ht.ContainsKey("ReflectedLightColor") ? Convert.ToString(ht["ReflectedLightColor"]) : "100,110,230";
		ReflectedLightIntensity = ht.ContainsKey("ReflectedLightIntensity") ? Convert.ToSingle(ht["ReflectedLightIntensity"]) : 0.25f;
		StringOfBackgroundColor = ht.ContainsKey("BackgroundColor") ? Convert.ToString(ht["BackgroundColor"]) : "0,0,0";
		BeatCycle = ht.ContainsKey("BeatCycle") ? Convert.ToSingle(ht["BeatCycle"]) : 0;
		CameraAngle = ht.ContainsKey("CameraAngle") ? Convert.ToSingle(ht["CameraAngle"]) : 77;
		InitZoomRatio = ht.ContainsKey("InitZoomRatio") ? Convert.ToSingle(ht["InitZoomRatio"]) : 22;
		GridAndSnap = ht.ContainsKey("GridAndSnap") ? Convert.ToSingle(ht["GridAndSnap"]) : 2;
		// Enabled is written as a bool, which Convert.ToInt32 turns into 1, so it decodes back to
		// true; any value other than 1 reads as false.
		Enabled = Convert.ToInt32(ht["Enabled"]) == 1;
		Level = ht.ContainsKey("Level") ? Convert.ToSingle(ht["Level"]) : 0;
		Description = Convert.ToString(ht["Description"]);
	}

	/// <summary>
	/// Writes every field, with the compound ones as their StringOf text, so the table can be fed
	/// straight back to DecodeFrom. Hashtable.Add throws if a key is already present, so pass a
	/// table without these keys.
	/// </summary>
	public override void EncodeTo(Hashtable ht)
	{
		ht.Add("PuzzleStageNo", PuzzleStageNo);
		ht.Add("PuzzleGroupNo", PuzzleGroupNo);
		ht.Add("OrderNo", OrderNo);
		ht.Add("SerialNo", SerialNo);
		// The quoted '-' and ':' stay literal under any culture, giving year-month-day
		// hour:minute:second text that DecodeFrom parses.
		ht.Add("CreatedTime", CreatedTime.ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));
		ht.Add("ModifiedTime", ModifiedTime.ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));
		ht.Add("TimeLimit", TimeLimit);
		ht.Add("Title", Title);
		ht.Add("Contents", Contents);
		ht.Add("Background", Background);
		ht.Add("WorkArea", StringOfWorkArea);
		ht.Add("InitCameraPosition", StringOfInitCameraPosition);
		ht.Add("AmbientLight", StringOfAmbientLight);
		ht.Add("MainLightColor", StringOfMainLightColor);
		ht.Add("MainLightIntensity", MainLightIntensity);
		ht.Add("ReflectedLightColor", StringOfReflectedLightColor);
		ht.Add("ReflectedLightIntensity", ReflectedLightIntensity);
		ht.Add("BackgroundColor", StringOfBackgroundColor);
		ht.Add("BeatCycle", BeatCycle);
		ht.Add("CameraAngle", CameraAngle);
		ht.Add("InitZoomRatio", InitZoomRatio);
		ht.Add("GridAndSnap", GridAndSnap);
		ht.Add("Enabled", Enabled);
		ht.Add("Level", Level);
		ht.Add("Description", Description);
	}

	/// <summary>
	/// Sets the same values as the field initializers; both timestamps become the moment of the
	/// call.
	/// </summary>
	public void Clear()
	{
		PuzzleStageNo = 0;
		PuzzleGroupNo = 0;
		OrderNo = 0;
		SerialNo = string.Empty;
		CreatedTime = DateTime.Now;
		ModifiedTime = DateTime.Now;
		TimeLimit = 0;
		Title = "Untitled";
		Contents = string.Empty;
		Background = "CubicWorld";
		WorkArea = new Rect(-19f, -20f, 38f, 40f);
		InitCameraPosition = Vector3.zero;
		AmbientLight = new Color(111 / 255f, 113 / 255f, 122 / 255f, 1f);
		MainLightColor = new Color(225 / 255f, 218 / 255f, 218 / 255f);
		MainLightIntensity = 0.25f;
		ReflectedLightColor = new Color(100 / 255f, 110 / 255f, 230 / 255f);
		ReflectedLightIntensity = 0.25f;
		BackgroundColor = Color.black;
		BeatCycle = 0;
		CameraAngle = 77;
		InitZoomRatio = 22f;
		GridAndSnap = 2;
		Enabled = true;
		Level = 0;
		Description = string.Empty;
	}

	/// <summary> 비트 스테이지이다. </summary>
	public bool IsBeatStage()
	{
		// Any positive BeatCycle, such as 72, marks a beat stage; zero or a negative value does
		// not.
		return 0 < BeatCycle;
	}

	/// <summary> File Name </summary>
	public string GetDiskFileName()
	{
		// Appends ".bytes", an extension Unity imports as a TextAsset, which
		// LoadFromFileBySerialNo loads by serial number without the extension.
		return string.Format("{0:D04}.bytes", SerialNo);
	}

	/// <summary> 바이트 파일로 저장한다. </summary>
	/// <param name="fileName">Full Path</param>
	public void SaveToFile(string fileName)
	{
		Hashtable ht = new Hashtable();
		this.EncodeTo(ht);			// Header
		// The stored table holds Contents twice: as JSON text from EncodeTo and as the already
		// decoded table, so a loader can use the table directly. The explicit cast throws unless
		// the decoded value is a Hashtable or null.
		ht["ContentsHashtable"] = (Hashtable)MiniJSON.JsonDecode(this.Contents);	// Content를 매번 JSON 디코딩, 인코딩 하는 문제점 수정
		// The table is turned into bytes and then encrypted with 3DES; only the encrypted bytes
		// reach the file.
		byte [] buffer = PuzzleModel.HashtableToBinary(ht);

		// FileMode.Create overwrites an existing file of that name.
		FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write);

		byte[] encrypted = Crypto3DES.Encrypt3DES (buffer);
		
        // Write failures are logged and rethrown unchanged, and the finally block closes the
        // stream either way.
        try
        {
            fs.Write(encrypted, 0, encrypted.Length);
            fs.Flush();
		}
        catch (Exception ex)
        {
			Debug.Log("파일을 쓸 수 없습니다. " + ex.Message);
			throw;
		}	

		finally
		{
			fs.Close();
		}
	}

	/// <summary> 바이너리 형식의 배치파일을 읽어들인다. </summary>
	public void LoadFromFileBySerialNo(string serialNo, out Hashtable htContents)
	{
		// Resources.Load takes a path under a Resources folder without its extension, and a .bytes
		// asset there loads as a TextAsset.
		TextAsset textAsset = Resources.Load("Stages/" + serialNo, typeof(TextAsset)) as TextAsset;
		if (null == textAsset)
		{
			Debug.Log("NOT FOUND STAGE = " + serialNo);
			htContents = null;
			return;
		}

		Stream stream = new MemoryStream(textAsset.bytes);
		BinaryReader reader = new BinaryReader(stream);
		// The bytes then go through SaveToFile's steps in reverse order: decrypt, rebuild the
		// Hashtable, decode the header fields.
		Byte[] data = reader.ReadBytes((int)stream.Length);

		Byte[] originalBytes = Crypto3DES.Decrypt3DES (data);
		Hashtable ht = PuzzleModel.BinaryToHashtable(originalBytes);
		this.DecodeFrom(ht);
		// This is the table SaveToFile stored; if it is absent or is not a Hashtable, htContents
		// is null.
		htContents = ht["ContentsHashtable"] as Hashtable;
	}
}
