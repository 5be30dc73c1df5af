using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 클라이언트 정보지만 실제로는 의미가 별로 없다.
/// 클라이언트 번호를 조회하기 위한 용도
/// May.22.2014
/// </summary>
public class ClientUser : ClientObject
{
    /// <summary>
    /// 필드 모음
    /// </summary>
    public uint ClientUserNo;
    public DateTime CreatedTime;
    public string ID;
    public string DeviceID;
    public string Resolution;
    public bool IsFullVersion;
    public bool UsedInstallCoupon;

    /// <summary>
    /// 생성자
    /// </summary>
    public ClientUser()
    {
    }

    /// <summary>
    /// Copies every field by assignment. The source must not be null.
    /// </summary>
    public ClientUser(ClientUser c)
    {
        ClientUserNo = c.ClientUserNo;
        CreatedTime = c.CreatedTime;
        ID = c.ID;
        DeviceID = c.DeviceID;
        Resolution = c.Resolution;
        IsFullVersion = c.IsFullVersion;
        UsedInstallCoupon = c.UsedInstallCoupon;
    }

    /// <summary>
    /// json결과로부터 초기화 / override함수
    /// </summary>
    public override void DecodeFrom(Hashtable ht)
    {
        ClientUserNo = System.Convert.ToUInt32(ht["ClientUserNo"]);
        // This key is required. The time is written without fractions of a second, so a round trip
        // loses sub-second precision.
        CreatedTime = System.DateTime.Parse(ht["CreatedTime"].ToString());
        ID = System.Convert.ToString(ht["ID"]);
        DeviceID = System.Convert.ToString(ht["DeviceID"]);
        // When this key is absent, the previous value is kept rather than reset, for example the
        // value filled in by Clear.
        if (ht.ContainsKey("Resolution")) // 교체시 기존 클라이언트에서는 처리가 필요 없다.
            Resolution = System.Convert.ToString(ht["Resolution"]);

        IsFullVersion = System.Convert.ToBoolean(ht["IsFullVersion"]);
        if (ht.ContainsKey("UsedInstallCoupon")) // 교체시 기존 클라이언트에서는 처리가 필요 없다.
            UsedInstallCoupon = System.Convert.ToBoolean(ht["UsedInstallCoupon"]);
    }

    /// <summary>
    /// json / Hashtable으로 인코드 / override함수
    /// </summary>
    public override void EncodeTo(Hashtable ht)
    {
        ht.Add("ClientUserNo", ClientUserNo);
        ht.Add("CreatedTime", CreatedTime.ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));
        ht.Add("ID", ID);
        ht.Add("DeviceID", DeviceID);
        ht.Add("Resolution", Resolution);
        ht.Add("IsFullVersion", IsFullVersion);
        ht.Add("UsedInstallCoupon", UsedInstallCoupon);
    }

    /// <summary>
    /// Clear 함수
    /// </summary>
    public override void Clear()
    {
        ClientUserNo = 0;
        CreatedTime = DateTime.UtcNow;
        ID = string.Empty;
        // A cleared object describes this device, so DeviceID and Resolution are not left empty.
        DeviceID = SystemInfo.deviceUniqueIdentifier;
        Vector2 res = PuzzleModel.QuantizeResolution();
        // Gives a string like "1280x720" when the quantized resolution is 1280 by 720.
        Resolution = res.x.ToString() + "x" + res.y.ToString();
        IsFullVersion = false;
        UsedInstallCoupon = false;
    }
}
