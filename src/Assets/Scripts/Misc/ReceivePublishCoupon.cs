using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 내가 발급한 쿠폰을 친구들이 등록하여 쌓인 골드 받기
/// 아직 받지 않은 만큼만 돌려준다.
/// </summary>
public class ReceivePublishCoupon : ClientObject
{
    /// <summary>
    /// 필드 모음
    /// </summary>
    private ClientUser _user;
    public uint TotalGold;
    public uint ReceivedCouponCount;

    /// <summary>
    /// 생성자
    /// </summary>
    public ReceivePublishCoupon(ClientUser user)
    {
        _user = user;
    }

    /// <summary>
    /// json결과로부터 초기화 / override함수
    /// </summary>
    public override void DecodeFrom(Hashtable ht)
    {
        // A missing key decodes to 0, because Convert.ToUInt32 maps null to 0.
        TotalGold = System.Convert.ToUInt32(ht["TotalGold"]);
        ReceivedCouponCount = System.Convert.ToUInt32(ht["ReceivedCouponCount"]);
    }

    /// <summary>
    /// json / Hashtable으로 인코드 / override함수
    /// </summary>
    public override void EncodeTo(Hashtable ht)
    {
        // Requires the user given at construction to be non-null.
        ht.Add("UserNo", _user.ClientUserNo);
        ht.Add("TotalGold", TotalGold);
        ht.Add("ReceivedCouponCount", ReceivedCouponCount);
    }

    /// <summary>
    /// Clear 함수
    /// </summary>
    public override void Clear()
    {
        // This runs before _user is set, so it resets only the gold fields.
        TotalGold = 0;
        ReceivedCouponCount = 0;
    }
}
