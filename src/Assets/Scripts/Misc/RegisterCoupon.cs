using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 친구가 보낸 설치 쿠폰 등록 (사용자당 한번)
/// State 0: 등록 성공, ReceivedGold 만큼 받는다.
/// State 1: 이미 쿠폰을 등록한 사용자
/// State 2: 잘못된 시리얼 (없는 시리얼이거나 내가 발급한 시리얼)
/// </summary>
public class RegisterCoupon : ClientObject
{
    /// <summary>
    /// 필드 모음
    /// </summary>
    private ClientUser _user;
    public string Serial;
    public uint ReceivedGold;
    public int State;

    /// <summary>
    /// 생성자
    /// </summary>
    public RegisterCoupon(ClientUser user)
    {
        _user = user;
    }

    /// <summary>
    /// json결과로부터 초기화 / override함수
    /// </summary>
    public override void DecodeFrom(Hashtable ht)
    {
        Serial = System.Convert.ToString(ht["Serial"]);
        ReceivedGold = System.Convert.ToUInt32(ht["ReceivedGold"]);
        // A missing key gives "" for Serial and 0 for the numbers. State follows the codes listed
        // on the class.
        State = System.Convert.ToInt32(ht["State"]);
    }

    /// <summary>
    /// json / Hashtable으로 인코드 / override함수
    /// </summary>
    public override void EncodeTo(Hashtable ht)
    {
        // Requires the user given at construction to be non-null.
        ht.Add("UserNo", _user.ClientUserNo);
        ht.Add("Serial", Serial);
        ht.Add("ReceivedGold", ReceivedGold);
        ht.Add("State", State);
    }

    /// <summary>
    /// Clear 함수
    /// </summary>
    public override void Clear()
    {
        // Called from the base constructor, so _user is not yet assigned here.
        Serial = null;
        ReceivedGold = 0;
        State = 0;
    }
}
