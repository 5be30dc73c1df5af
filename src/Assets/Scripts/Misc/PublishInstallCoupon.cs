using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 설치 쿠폰 발급 (카카오링크로 친구에게 보낼 쿠폰 시리얼)
/// 사용자당 하나의 시리얼이 발급된다.
/// </summary>
public class PublishInstallCoupon : ClientObject
{
    /// <summary>
    /// 필드 모음
    /// </summary>
    private ClientUser _user;
    public string Serial;

    /// <summary>
    /// 생성자
    /// </summary>
    public PublishInstallCoupon(ClientUser user)
    {
        _user = user;
    }

    /// <summary>
    /// json결과로부터 초기화 / override함수
    /// </summary>
    public override void DecodeFrom(Hashtable ht)
    {
        Serial = System.Convert.ToString(ht["Serial"]);
    }

    /// <summary>
    /// json / Hashtable으로 인코드 / override함수
    /// </summary>
    public override void EncodeTo(Hashtable ht)
    {
        // The user passed to the constructor must be non-null when the query is built, or EncodeTo
        // throws.
        ht.Add("UserNo", _user.ClientUserNo);
        ht.Add("Serial", Serial);
    }

    /// <summary>
    /// Clear 함수
    /// </summary>
    public override void Clear()
    {
        // This runs from the base constructor before _user is assigned, so it resets only Serial.
        Serial = null;
    }
}
