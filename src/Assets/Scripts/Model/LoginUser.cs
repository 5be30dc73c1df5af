using System;
using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// 사용자가 로그인을 수행할 때 사용되는 코드
/// </summary>
public class LoginUser
{
    // 멤버 변수
    private string _message = string.Empty;

    /// <summary>
    /// 웹 서버 로그인 수행
    /// </summary>
    public IEnumerator JsonLogin(string id, string password)
    {
        _message = "Connection is trying...";

        Hashtable htUser = new Hashtable();
        htUser.Add("ID", id);
        htUser.Add("Password", password);

        Hashtable htAll = new Hashtable();
        htAll.Add("Action", "LoginWatchMender");
        // This slot first holds MD5_CRYPTO. The MD5 is taken over JSON that still contains it,
        // then swapped in, so the digest covers the placeholder form.
        htAll.Add("Hash", PuzzleObject.MD5_CRYPTO);
        htAll.Add("User", htUser);

        // Encoding to JSON
        string json = MiniJSON.JsonEncode(htAll);

        // MD5 Encoding to JSON
        string md5 = Utilities.MD5(json);
        json = json.Replace(PuzzleObject.MD5_CRYPTO, md5);

        // Base64 Encoding to JSON
        json = Utilities.Base64Encode(json);

        byte[] post = Encoding.UTF8.GetBytes(json);

        // Connect WWW
        WWW www = new WWW(PuzzleModel.Singleton.JsonURL, post, PuzzleModel.GetWWWHeader());
        // This counts scaled frame time, so the ten-second limit stretches or shrinks with
        // Time.timeScale.
        float elapsedTime = 0.0f;

        // Waiting for receiving...
        while (!www.isDone)
        {
            elapsedTime += Time.deltaTime;

            if (elapsedTime >= 10.0f)
            {
                break;
            }
            // Waits one frame between polls.
            yield return 0;
        }

        // On timeout the request is disposed and IsLogined is left unchanged.
        if (!www.isDone)
        {
            _message = "Connection failed";
            www.Dispose();
            yield break;
        }

        try
        {
            // Decoding to Base64
            string receive = Utilities.Base64Decode(www.text);
            Hashtable ht = (Hashtable)MiniJSON.JsonDecode(receive);

            // A missing Result converts to 0 through Convert.ToInt32.
            if (null != ht && ReturnCode.SUCCESS == Convert.ToInt32(ht["Result"]))
            {
                // 사용자 정보 파싱
                PuzzleModel.Singleton.User.DecodeFrom(ht);

                _message = "Puzzles are loading..";

                // ID and Password sending SUCCESS
                PuzzleModel.Singleton.User.IsLogined = true;
            }
            else
            {
                _message = "Connection denied";

                // ID and Password sending FAIL
                PuzzleModel.Singleton.User.IsLogined = false;
            }
        }
        catch
        {
            // Any exception in decoding, parsing or DecodeFrom lands here and also overwrites the
            // shared model message.
            PuzzleModel.Singleton.Message = "Wrong Packets Received.";
            _message = PuzzleModel.Singleton.Message;
            PuzzleModel.Singleton.User.IsLogined = false;
        }
    }


    /// <summary>
    /// 로그인 메시지 조회
    /// </summary>
    public string Message
    {
        get { return _message; }
    }
}
