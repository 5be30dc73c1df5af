using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 시리얼별 하이스코어 조회
/// </summary>
public class ClientHighScoreBySerialNo : ClientObject
{
    /// <summary>
    /// 필드 모음
    /// </summary>
    public string ID;
    public uint Score;
    public string SerialNo;
    public float PlayTime;

    /// <summary>
    /// 생성자
    /// </summary>
    public ClientHighScoreBySerialNo()
    {
    }

    /// <summary>
    /// json결과로부터 초기화 / override함수
    /// </summary>
    public override void DecodeFrom(Hashtable ht)
    {
        // A missing key reads as null, and Convert turns null into an empty string or zero, so
        // absent fields decode to empty values instead of throwing.
        ID = System.Convert.ToString(ht["ID"]);
        Score = System.Convert.ToUInt32(ht["Score"]);
        SerialNo = System.Convert.ToString(ht["SerialNo"]);
        PlayTime = System.Convert.ToSingle(ht["PlayTime"]);
    }


    /// <summary>
    /// virtual 함수
    /// json / Hashtable으로 인코드 / override함수
    /// </summary>
    public override void EncodeTo(Hashtable ht)
    {
        // Hashtable.Add throws if a key already exists, so the table passed in must not already
        // hold these keys.
        ht.Add("ID", ID);
        ht.Add("Score", Score);
        ht.Add("SerialNo", SerialNo);
        ht.Add("PlayTime", PlayTime);
    }

    /// <summary>
    /// Clear 함수
    /// </summary>
    public override void Clear()
    {
        ID = string.Empty;
        Score = 0;
        SerialNo = string.Empty;
        PlayTime = 0;
    }
}
