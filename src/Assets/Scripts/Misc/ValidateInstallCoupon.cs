using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 설치 쿠폰 확인
/// 있는 시리얼이고, 내가 발급한 것이 아니고, 아직 쿠폰을 등록하지 않았으면 IsValidated
/// </summary>
public class ValidateInstallCoupon : ClientObject
{
    /// <summary>
    /// 필드 모음
    /// </summary>
    private ClientUser _user;
    public string Serial;
    public bool IsValidated;

    /// <summary>
    /// 생성자
    /// </summary>
    public ValidateInstallCoupon(ClientUser user)
    {
        _user = user;
    }

    /// <summary>
    /// json결과로부터 초기화 / override함수
    /// </summary>
    public override void DecodeFrom(Hashtable ht)
    {
        Serial = System.Convert.ToString(ht["Serial"]);
        // A missing key reads as false, because Convert.ToBoolean maps null to false.
        IsValidated = System.Convert.ToBoolean(ht["IsValidated"]);
    }

    /// <summary>
    /// json / Hashtable으로 인코드 / override함수
    /// </summary>
    public override void EncodeTo(Hashtable ht)
    {
        // Requires the user given at construction to be non-null.
        ht.Add("UserNo", _user.ClientUserNo);
        ht.Add("Serial", Serial);
        ht.Add("IsValidated", IsValidated);
    }

    /// <summary>
    /// Clear 함수
    /// </summary>
    public override void Clear()
    {
        Serial = null;
        IsValidated = false;
    }
}
