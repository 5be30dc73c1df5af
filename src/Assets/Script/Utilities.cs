using System;
using System.Text;
using UnityEngine;

/// <summary>
/// 공통 유틸리티 함수</summary>
public static class Utilities
{
    /// <summary>
    /// 3D 공간에 선을 그린다 (편집기의 선택 상자, 관계선)</summary>
    public static void Draw3DLine(Vector3 start, Vector3 end, Color color)
    {
        Debug.DrawLine(start, end, color);
    }

    /// <summary>
    /// XZ 평면에서 from에서 to를 향하는 각도 (도 단위, 0 ~ 360)
    /// Y축 회전(Part.Rotation)과 같은 방향으로 잰다: +Z가 0도, +X가 90도</summary>
    public static float GetAngle(Vector2 from, Vector2 to)
    {
        // Atan2 takes (dx, dz), so +Z gives 0 and +X gives 90. From (0,0) to (1,0) is 90, to
        // (0,-1) is 180, and to (-1,0) is -90.
        float angle = Mathf.Atan2(to.x - from.x, to.y - from.y) * Mathf.Rad2Deg;
        // Atan2 returns values from -180 to 180. Negative results are shifted up by 360, so -90
        // becomes 270.
        return angle < 0 ? angle + 360.0f : angle;
    }

    /// <summary>
    /// UTF-8 문자열의 MD5 해쉬 (소문자 16진수)</summary>
    public static string MD5(string text)
    {
        byte[] hash = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text));
        // Each hash byte becomes two hex digits, high nibble first, so the 16-byte MD5 gives 32
        // characters.
        StringBuilder sb = new StringBuilder(hash.Length * 2);
        foreach (byte b in hash)
        {
            sb.Append(Character.forDigit(b >> 4, 16));
            sb.Append(Character.forDigit(b & 0x0f, 16));
        }
        return sb.ToString();
    }

    public static string Base64Encode(string text)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
    }

    public static string Base64Decode(string base64)
    {
        // Convert.FromBase64String throws FormatException on input that is not valid Base64.
        return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
    }

    /// <summary>
    /// "x,y,z" 형식의 문자열을 Vector3로 변환 (FromVector3의 역)</summary>
    public static Vector3 ToVector3(string s)
    {
        string[] parts = s.Split(',');
        IFormatProvider culture = System.Globalization.CultureInfo.InvariantCulture;
        // The invariant culture fixes '.' as the decimal point, so parsing does not depend on the
        // device locale. Fewer than three parts throws, and any parts after the third are ignored.
        return new Vector3(Convert.ToSingle(parts[0].Trim(), culture), Convert.ToSingle(parts[1].Trim(), culture), Convert.ToSingle(parts[2].Trim(), culture));
    }

    /// <summary>
    /// Vector3를 "x,y,z" 형식의 문자열로 변환</summary>
    public static string FromVector3(Vector3 v)
    {
        IFormatProvider culture = System.Globalization.CultureInfo.InvariantCulture;
        // The invariant culture keeps the decimal point as '.', so the commas are only separators
        // and ToVector3 can read the result back.
        return Convert.ToString(v.x, culture) + "," + Convert.ToString(v.y, culture) + "," + Convert.ToString(v.z, culture);
    }
}
