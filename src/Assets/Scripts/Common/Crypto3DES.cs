using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// TripleDES 암호화 / 복호화
/// 점수 서버와의 통신(ClientObject), 스테이지 파일(PuzzleStage), 기록 파일(ClientScore)에 쓰인다.
/// </summary>
public static class Crypto3DES
{
    /// <summary>
    /// 고정 키 (24 bytes) 와 IV (8 bytes, TripleDES 블록 크기)
    /// </summary>
    private static readonly byte[] _key = Encoding.ASCII.GetBytes("WatchMender#Gear@Puzzle!");
    /// <summary>
    /// The key has 24 bytes and the IV has 8, one TripleDES block. Because the IV never changes,
    /// the same input always encrypts to the same output.
    /// </summary>
    private static readonly byte[] _iv = Encoding.ASCII.GetBytes("Gear8Tik");

    /// <summary>
    /// UTF-8 문자열을 암호화하여 Base64 문자열로 반환
    /// </summary>
    public static string Encrypt3DES(string plainText)
    {
        return Convert.ToBase64String(Encrypt3DES(Encoding.UTF8.GetBytes(plainText)));
    }

    /// <summary>
    /// Base64 문자열을 복호화하여 UTF-8 문자열로 반환
    /// </summary>
    public static string Decrypt3DES(string cipherText)
    {
        // Invalid Base64 throws FormatException. Data that fails to decrypt to valid padding
        // throws CryptographicException.
        return Encoding.UTF8.GetString(Decrypt3DES(Convert.FromBase64String(cipherText)));
    }

    /// <summary>
    /// 바이트 배열 암호화 (CBC, PKCS7)
    /// </summary>
    public static byte[] Encrypt3DES(byte[] plain)
    {
        // PKCS7 always adds 1 to 8 bytes, so the output is the next multiple of 8: 10 bytes become
        // 16, and 16 become 24.
        using (TripleDES des = Create())
            return des.EncryptCbc(plain, _iv, PaddingMode.PKCS7);
    }

    /// <summary>
    /// 바이트 배열 복호화 (CBC, PKCS7)
    /// </summary>
    public static byte[] Decrypt3DES(byte[] cipher)
    {
        using (TripleDES des = Create())
            return des.DecryptCbc(cipher, _iv, PaddingMode.PKCS7);
    }

    private static TripleDES Create()
    {
        TripleDES des = TripleDES.Create();
        // Only the key is set on the instance. The IV is passed to each EncryptCbc/DecryptCbc
        // call.
        des.Key = _key;
        return des;
    }
}
