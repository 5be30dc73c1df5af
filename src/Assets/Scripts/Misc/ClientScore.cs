/*
 * Holds one score record and moves it between fields, a Hashtable and an encrypted local file.
 * EncodeTo and DecodeFrom use one fixed set of keys, so the server exchange in
 * ClientObject.QueryToServer and the file methods here share a format. Saving runs EncodeTo, then
 * PuzzleModel.HashtableToBinary, then Crypto3DES encryption, then a write to a file named after
 * serial and slot. Loading runs the same steps in reverse and ends in DecodeFrom. Fields start
 * from Clear's values, because the ClientObject constructor calls Clear.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// 클라이언트 -> 클라이언트 정보
/// </summary>
public class ClientScore : ClientObject
{
    /// <summary>
    /// 필드 모음
    /// </summary>
    public uint ClientUserNo;
    public uint SlotNo;
    public string SerialNo;
    public float PlayTime;
    public uint Score;
    public uint Ranking;
    public DateTime ModifiedTime;
    public uint TotalScore; // Use on lineClear, DevideClear
    public uint TotalRanking; // Use on lineClear, DevideClear
    public bool IsHallOfFame; // Use on lineClear, DevideClear

    /// <summary>
    /// 생성자
    /// </summary>
    public ClientScore()
    {
    }

    /// <summary>
    /// json결과로부터 초기화 / override함수
    /// </summary>
    public override void DecodeFrom(Hashtable ht)
    {
        // A missing key yields 0 or an empty string through the Convert calls. ModifiedTime is the
        // exception: a missing key makes ToString throw, so every table passed in must carry it.
        ClientUserNo = System.Convert.ToUInt32(ht["ClientUserNo"]);
        SlotNo = System.Convert.ToUInt32(ht["SlotNo"]);
        SerialNo = System.Convert.ToString(ht["SerialNo"]);
        PlayTime = System.Convert.ToSingle(ht["PlayTime"]);
        Score = System.Convert.ToUInt32(ht["Score"]);
        Ranking = System.Convert.ToUInt32(ht["Ranking"]);
        // Only whole seconds survive a round trip through EncodeTo's format. The parsed value
        // carries no UTC marker, even though Clear sets it from UtcNow.
        ModifiedTime = System.DateTime.Parse(ht["ModifiedTime"].ToString());
        TotalScore = System.Convert.ToUInt32(ht["TotalScore"]);
        TotalRanking = System.Convert.ToUInt32(ht["TotalRanking"]);
        // A missing key leaves IsHallOfFame at its previous value; it is not reset to false.
        if (ht.ContainsKey("IsHallOfFame")) // 교체시 기존 클라이언트에서는 처리가 필요 없다.
            IsHallOfFame = System.Convert.ToBoolean(ht["IsHallOfFame"]);
    }


    /// <summary>
    /// virtual 함수
    /// json / Hashtable으로 인코드 / override함수
    /// </summary>
    public override void EncodeTo(Hashtable ht)
    {
        // Hashtable.Add throws if a key is already present, so the table passed in must not
        // already hold any of these keys. QueryToServer adds only Action and Hash before calling
        // this.
        ht.Add("ClientUserNo", ClientUserNo);
        ht.Add("SlotNo", SlotNo);
        ht.Add("SerialNo", SerialNo);
        ht.Add("PlayTime", PlayTime);
        ht.Add("Score", Score);
        ht.Add("Ranking", Ranking);
        // The separators are quoted so culture settings cannot replace them. HH gives a 24-hour
        // clock, so the string parses back without an AM/PM marker.
        ht.Add("ModifiedTime", ModifiedTime.ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));
        ht.Add("TotalScore", TotalScore);
        ht.Add("TotalRanking", TotalRanking);
        ht.Add("IsHallOfFame", IsHallOfFame);
    }

    /// <summary>
    /// Clear 함수
    /// </summary>
    public override void Clear()
    {
        ClientUserNo = 0;
        SlotNo = 0;
        SerialNo = string.Empty;
        PlayTime = 0;
        Score = 0;
        Ranking = 0;
        // A cleared record is stamped with the current UTC time, not with DateTime.MinValue.
        ModifiedTime = DateTime.UtcNow;
        TotalScore = 0;
        TotalRanking = 0;
        IsHallOfFame = false;
    }

    /// <summary>
    /// [서버 결과 조회] 스코어 정보를 파일로 쓰고 읽기
    /// 안드로이드 어플리케이션의 불안전성으로 인한 파일 제거에 의해 저장되지 않을 수 있다.
    /// 시리얼 기반으로 저장
    /// </summary>

    private string _FileName(string serialNo, uint slotNo)
    {
        // For example, serial "ABC" and slot 2 give "ABC_2.save" under the app's persistent data
        // folder, so each serial and slot pair has its own file.
        return Path.Combine(Application.persistentDataPath, serialNo + "_" + slotNo + ".save");
    }
    public bool SaveToFileBySerialNo(string serialNo, uint slotNo)
    {
        // Only an empty serial is rejected with false; serialNo must not be null, since Equals is
        // called on it.
        if (serialNo.Equals(string.Empty))
            return false;

        string fileName = this._FileName(serialNo, slotNo);
        Hashtable ht = new Hashtable();
        this.EncodeTo(ht);
        byte[] binary = PuzzleModel.HashtableToBinary(ht);

        // FileMode.Create truncates an existing file, so a save replaces the previous one for the
        // same serial and slot.
        FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write);
        byte[] encBinary = Crypto3DES.Encrypt3DES(binary);
        try
        {
            fs.Write(encBinary, 0, encBinary.Length);
            fs.Flush();
        }
        catch (Exception e)
        {
            Debug.Log("파일을 쓸 수 없습니다. " + e.Message);
            // The error is logged and rethrown, so the caller sees the failure; true is returned
            // only after the write and flush finish.
            throw;
        }
        finally
        {
            fs.Close();
        }

        return true;
    }

    public bool LoadFromFileBySerialNo(string serialNo, uint slotNo)
    {
        if (serialNo.Equals(string.Empty))
            return false;

        string fileName = this._FileName(serialNo, slotNo);
        FileInfo fi = new FileInfo(fileName);
        // An absent file returns false without throwing. A file that exists but cannot be read or
        // decoded throws instead.
        if (fi.Exists == false)
        {
            Debug.Log("파일이 없습니다. " + fileName);
            return false;
        }

        FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
        try
        {
            // The buffer is sized from the file length read before the stream was opened.
            byte[] encBinary = new byte[fi.Length];
            fs.Read(encBinary, 0, encBinary.Length);
            // Decryption must come before BinaryToHashtable, the exact reverse of
            // SaveToFileBySerialNo's order.
            byte[] binary = Crypto3DES.Decrypt3DES(encBinary);
            Hashtable ht = PuzzleModel.BinaryToHashtable(binary);
            this.DecodeFrom(ht);
        }
        catch (Exception e)
        {
            Debug.Log("파일을 읽을 수 없습니다. " + e.Message);
            throw;
        }
        finally
        {
            fs.Close();
        }

        return true;
    }
}
