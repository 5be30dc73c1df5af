using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 클라이언트 오브젝트 최상위 클래스
/// abstract 클래스, OnLineBase
/// 공통적으로 쓰이는 부분만 지원
/// 부모는 PuzzleObject를 한다.
/// </summary>
public abstract class ClientObject : PuzzleObject
{
    /// <summary>
    /// 클라이언트 서버 URL
    /// </summary>
    public static string JsonClientURL
    {
        get { string server = Environment.GetEnvironmentVariable("WATCHMENDER_SERVER"); // 서버 대역(stubs/GameServer)을 가리키는 설정
            return string.IsNullOrEmpty(server) ? "http://score-server.example/watchmender/commercial/ScoreServer.php" : server.TrimEnd('/') + "/ScoreServer.php"; }
    }

    /// <summary>
    /// Hash, 암호화 체크, 해쉬로 암호화되면 MD5()로 바뀐다.
    /// </summary>
    public static string MD5_CLIENT_CRYPTO
    {
        get { return "[[#<(#*~CLIENT_HASH_MD5*#)>#]]"; }
    }

    /// <summary>
    /// headerHashTable
    /// </summary>
    public static Hashtable GetWWWHeader()
    {
        Hashtable headerHashtable = new Hashtable();
        headerHashtable.Add("Authorization", "Basic " + "<BASIC_AUTH_CREDENTIALS>");
        return headerHashtable;
    }

    /// <summary>
    /// 생성자
    /// </summary>
    public ClientObject()
    {
        // Clear runs inside the base constructor, before any derived constructor body. Fields that
        // a subclass assigns in its own constructor are still unset here, so Clear must not touch
        // them.
        Clear();
    }

    /// <summary>
    /// Clear 함수, abstract 함수
    /// </summary>
    public abstract void Clear();

    /// <summary>
    /// 서버와 암호화 통신 시도, 한번만 시도한다! / override함수 
    /// jsonHash["Action"]랑 jsonHash["UserNo"]는 자유!
    /// </summary>
    public override IEnumerator QueryToServer(string actionName, string successMessage = null, PostQueryProcess postProcess = null, ErrorProcess errorProcess = null)
    {
        Hashtable htAll = new Hashtable();
        // "Action" and "Hash" are added before EncodeTo. Hashtable.Add throws on a duplicate key,
        // so no EncodeTo override may add either key.
        htAll.Add("Action", actionName);
        htAll.Add("Hash", MD5_CLIENT_CRYPTO);
        this.EncodeTo(htAll);

        string json = MiniJSON.JsonEncode(htAll);
        // The hash is taken over the JSON while the "Hash" field still holds the marker text.
        // Replace then swaps every occurrence of the marker, so no encoded field value may contain
        // it.
        string md5 = Utilities.MD5(json);
        json = json.Replace(MD5_CLIENT_CRYPTO, md5);
        string cipherJson = Crypto3DES.Encrypt3DES(json);

        // Request
        WWW www = null;
        try
        {
            www = new WWW(JsonClientURL, System.Text.Encoding.UTF8.GetBytes(cipherJson), GetWWWHeader());        // post
        }
        catch (Exception e)
        {
            if (errorProcess != null)
                errorProcess(this, "Connection failed. " + e.Message);
            yield break;
        }

        // There is a single attempt with no retry. The timeout is 20 seconds, summed from frame
        // times, so it stops counting while frames stall.
        float elapsedTime = 0;
        while (!www.isDone)
        {
            elapsedTime += Time.deltaTime;
            if (20.0f <= elapsedTime)
                break;
            yield return 0;
        }

        // Response
        if (!www.isDone)
        {
            PuzzleModel.Singleton.Message = "서버와의 연결이 실패되었습니다.";
            www.Dispose();
            if (errorProcess != null)
                errorProcess(this, "Connection timeout.");
            yield break;
        }

        try
        {
            string receive = Crypto3DES.Decrypt3DES(www.text);
            Hashtable ht = (Hashtable)MiniJSON.JsonDecode(receive);
            // Only a Result equal to ReturnCode.SUCCESS counts as success. A null decode or any
            // other Result goes to errorProcess, with the server's Message when one is present.
            if (ht != null && ReturnCode.SUCCESS == System.Convert.ToInt32(ht["Result"]))
            {
                // 결과는 성공 했는데 조회 결과의 수가 0개인 경우
                if (ht.ContainsKey("Count") && 0 == System.Convert.ToUInt32(ht["Count"]))
                    Debug.Log("요청한 결과가 없습니다.");

                DecodeFrom(ht);                // decode
                if (successMessage != null)
                    Debug.Log(successMessage);
                if (postProcess != null)
                    postProcess(this);                       // 성공시 처리
            }
            else if (errorProcess != null)
                errorProcess(this, ht != null && ht.ContainsKey("Message") ? ht["Message"].ToString() : "Wrong result.");
        }
        catch (Exception e)
        {
            // This catch also receives exceptions thrown by DecodeFrom and by postProcess, and
            // reports them as wrong packets.
            Debug.Log("서버로부터 잘못된 패킷이 전달되었습니다." + e.Message);
            if (errorProcess != null)
                errorProcess(this, "Wrong packets. " + e.Message);
        }
    }
}
