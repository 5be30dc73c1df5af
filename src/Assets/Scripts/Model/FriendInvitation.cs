using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// 카카오 링크를 이용하여 사용자 초대 메시지를 보내는 코드
/// </summary>
public class KakaoLink
{
    private const string _installUrlIOS = "https://itunes.apple.com/app/id542589094";
    private const string _executeUrlAndroid = "watchmender://";
    private const string _executeUrlIOS = "watchmender://";

    private const string _kakaoLinkApiVersion = "2.0";

    private const string _kakaoLinkURLBaseString = "kakaolink://sendurl";

    /// <summary>
    /// 카카오 링크가 참고하는 메타 정보 생성
    /// </summary>
    private static string ChangeMetaInfoArrayToJson(ArrayList metaInfoArray)
    {
        // Convert ArrayList dictionary to JSON. { meta : [os : ..., installurl : ..., executeurl ...], {...}}
        Hashtable convertHashTable = new Hashtable();
        convertHashTable.Add("metainfo", metaInfoArray);
        string convertedJson = MiniJSON.JsonEncode(convertHashTable);
        // The whole JSON is escaped here, so the caller appends it to the query without escaping
        // it again.
        return WWW.EscapeURL(convertedJson);
    }

    /// <summary>
    /// 초대 메시지를 채팅창에 카카오 링크로 보내기(설치 되어있생 하지 않으면 APP Store 로 이동하기)
    /// </summary>
    public static void OpenKakaoLink(string message)
    {
        // 소스 퍼블리싱 할 때 기기에 다른 카카오링크 버전이 설치되서 처리하기 어렵다. 설치메시지까지만 사용하기로 결정
        ArrayList metaInfoArray = new ArrayList();
        {
            // There is one entry per platform, with Android first. Both platforms use the same
            // execute URL.
            Hashtable os = new Hashtable();
            os.Add("os", "android");
            os.Add("installurl", _installUrlAndroid);
            os.Add("executeurl", _executeUrlAndroid);
            Hashtable ios = new Hashtable();
            ios.Add("os", "ios");
            ios.Add("installurl", _installUrlIOS);
            ios.Add("executeurl", _executeUrlIOS);

            metaInfoArray.Add(os);
            metaInfoArray.Add(ios);
        }

        string linkUrl = "http://link.kakao.com/?test-android-app";//Link to go. recommended spec by Kakao 
        string appId = OS.BundleIdentifier;
        string appVer = OS.GetVersion();
        string appName = DialogManager.GetSentence("TITLE");
        string encodingMetaInfo = ChangeMetaInfoArrayToJson(metaInfoArray);
        // Each value is escaped on its own, so an & or = in the message cannot split the query.
        // metainfo is appended as it is because it is already escaped.
        string kakaoLinkParameter = "url=" + WWW.EscapeURL(linkUrl)
            + "&msg=" + WWW.EscapeURL(message)
            + "&apiver=" + WWW.EscapeURL(_kakaoLinkApiVersion)
            + "&appid=" + WWW.EscapeURL(appId)
            + "&appver=" + WWW.EscapeURL(appVer)
            + "&appname=" + WWW.EscapeURL(appName)
            + "&type=app&metainfo=" + encodingMetaInfo;

        string kakaoLinkUrl = _kakaoLinkURLBaseString + "?" + kakaoLinkParameter;
        // This logs the full URL, message included.
        Debug.Log(kakaoLinkUrl);

        OS.SendKakaoLink(kakaoLinkUrl);
    }

    /// <summary>
    /// 안드로이드 스토어에서 설치하는 URL
    /// </summary>
    private static string _installUrlAndroid
    {
        get
        {
            // The Android install URL depends on the language: Korean gets a different store
            // address from the market link.
            if (PuzzleModel.Language() == "Korean")
            {
				return "http://m.tstore.co.kr/userpoc/mp.jsp?pid=0000295266";
            }
            return "market://details?id=kr.talnelin.watchmendergoogleplay";
        }
    }
}
