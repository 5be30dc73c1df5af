/*
 * Holds one total-score record for a user and slot, exchanged as a Hashtable through
 * ClientObject.QueryToServer, which calls EncodeTo for the request and DecodeFrom on a successful
 * reply. The key set and the time format match ClientScore's.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 클라이언트 -> 클라이언트 정보
/// </summary>
public class ClientTotalScore : ClientObject
{
    /// <summary>
    /// 필드 모음
    /// </summary>
    public uint ClientUserNo;
    public string ID;
    public uint SlotNo;
    public uint Score;
    public DateTime ModifiedTime;
    public uint TotalRanking;

    /// <summary>
    /// 생성자
    /// </summary>
    public ClientTotalScore()
    {
    }

    /// <summary>
    /// json결과로부터 초기화 / override함수
    /// </summary>
    public override void DecodeFrom(Hashtable ht)
    {
        ClientUserNo = System.Convert.ToUInt32(ht["ClientUserNo"]);
        ID = System.Convert.ToString(ht["ID"]);
        SlotNo = System.Convert.ToUInt32(ht["SlotNo"]);
        Score = System.Convert.ToUInt32(ht["Score"]);
        // ModifiedTime is the one required key; if it is missing, ToString throws, while the other
        // fields fall back to 0 or an empty string.
        ModifiedTime = System.DateTime.Parse(ht["ModifiedTime"].ToString());
        TotalRanking = System.Convert.ToUInt32(ht["TotalRanking"]);
    }


    /// <summary>
    /// virtual 함수
    /// json / Hashtable으로 인코드 / override함수
    /// </summary>
    public override void EncodeTo(Hashtable ht)
    {
        ht.Add("ClientUserNo", ClientUserNo);
        ht.Add("ID", ID);
        ht.Add("SlotNo", SlotNo);
        ht.Add("Score", Score);
        // The quoted separators keep the output independent of culture, and the value is written
        // at whole-second precision so DateTime.Parse reads it back.
        ht.Add("ModifiedTime", ModifiedTime.ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));
        ht.Add("TotalRanking", TotalRanking);
    }

    /// <summary>
    /// Clear 함수
    /// </summary>
    public override void Clear()
    {
        ClientUserNo = 0;
        ID = string.Empty;
        SlotNo = 0;
        Score = 0;
        // A cleared record is stamped with the current UTC time.
        ModifiedTime = DateTime.UtcNow;
        TotalRanking = 0;
    }
}
