/*
 * Holds the identifiers the client uses to talk to the game server: packet codes, result codes,
 * and values that depend on which market build is running. GAME_TYPE, APP_TYPE, SERVER_PORT and
 * ItemIndex each switch on PuzzleModel.TypeOfMarket on every call, so their values follow that
 * setting at run time rather than being fixed. SERVER_PORT also reads PuzzleModel.IsDebugging to
 * choose between a release port and a debug port. A market that a switch does not handle logs a
 * message and yields 0, so 0 marks a market with no mapping.
 */
using UnityEngine;
using System;

/// <summary>
/// Encapsulates attributes for the entire game.
/// </summary>
internal static class ElvitecNetwork_Constants
{
    public const string GAME_ID = "FLOORS8";
    public const string SERVER_IP = "203.0.113.10";
    /// <summary>
    /// Unlike the const fields, this is a static field, so OS.GetNumericVersion runs once during
    /// type initialization, not on each read.
    /// </summary>
    public static int GAME_VERSION = OS.GetNumericVersion();
    /// <summary>
    /// Adds a platform code to a carrier code. For example, GooglePlay gives 8704 + 327680 =
    /// 336384. AppStore has no case here, so it falls to the default and returns 0.
    /// </summary>
    public static int GAME_TYPE
    {
        get {
            switch (PuzzleModel.TypeOfMarket) {
                case TypeOfMarket.Tstore:
                    return PLATFORM_SMART_ANDROID + CARRIER_TSTORE;
                case TypeOfMarket.OllehMarket:
                    return PLATFORM_SMART_ANDROID + CARRIER_OLLEHMARKET;
                case TypeOfMarket.OZStore:
                    return PLATFORM_SMART_ANDROID + CARRIER_OZMARKET;
                case TypeOfMarket.Nstore:
                    return PLATFORM_SMART_ANDROID + CARRIER_NAVER;
                case TypeOfMarket.GooglePlay:
                    return PLATFORM_SMART_ANDROID + CARRIER_GOOGLE;
                default:
                    Debug.Log("Not yet Unsupported Market.");
                    return 0;
            }          
        }
    }
    /// <summary>
    /// Each client request code (PTC_..._ASK) has the same value as the server response code it
    /// pairs with. The logout request has no response constant.
    /// </summary>
    public const int PTC_SECRET1_ASK = 16777440; // PTS_SECRET1 동일
    public const int PTS_SECRET1 = 16777440; 
    public const int PTC_SERVER_CONNECT_ASK = 16777217; // PTS_SERVER_CONNECT 동일
    public const int PTS_SERVER_CONNECT = 16777217; 
    public const int PTC_SERVER_LOGOUT_ASK = 16777218; // 응답 없음
    private const int CARRIER_APPLE  = 262144;
    private const int CARRIER_GOOGLE  = 327680;
    private const int CARRIER_TSTORE = 393216;
    private const int CARRIER_OLLEHMARKET  = 524288;
    private const int CARRIER_OZMARKET  = 589824;
    private const int CARRIER_NAVER  = 1048576;
    private const int PLATFORM_SMART_IPHONE  = 8960;
    private const int PLATFORM_SMART_ANDROID = 8704;
    private const int APPTYPE_NORMAL = 1;
    private const int APPTYPE_LOCAL_FREE = 19;
    private const int APPTYPE_GLOBAL_FREE = 21;
    /// <summary>
    /// Offsets from APPTYPE_NORMAL. The three carrier markets and AppStore give 1, Nstore gives 32,
    /// and GooglePlay gives 30 when Language() returns exactly "Korean" (an ordinal, case-sensitive
    /// compare) and 31 otherwise.
    /// </summary>
    public static int APP_TYPE {
        get {
            switch (PuzzleModel.TypeOfMarket) {
                case TypeOfMarket.Tstore:
                case TypeOfMarket.OllehMarket:
                case TypeOfMarket.OZStore:
                    return APPTYPE_NORMAL;
                case TypeOfMarket.Nstore:
                    return APPTYPE_NORMAL + 31;
                case TypeOfMarket.GooglePlay:
                    if (PuzzleModel.Language().Equals("Korean"))
                        return APPTYPE_NORMAL + 29;
                    else
                        return APPTYPE_NORMAL + 30;
                case TypeOfMarket.AppStore:
                    return APPTYPE_NORMAL;
                default:
                    Debug.Log("Not yet Unsupported Market.");
                    return 0;
            }
        }
    }

    /// <summary>
    /// Each debug port is its release port plus 100, for example 20000 and 20100.
    /// </summary>
    private const int SERVER_PORT_TSTORE_R = 20000;
    private const int SERVER_PORT_TSTORE_D = 20100;
    private const int SERVER_PORT_OLLEHMARKET_R = 22000;
    private const int SERVER_PORT_OLLEHMARKET_D = 22100;
    private const int SERVER_PORT_OZSTORE_R = 24100;
    private const int SERVER_PORT_OZSTORE_D = 24200;
    private const int SERVER_PORT_NSTORE_R = 31000;
    private const int SERVER_PORT_NSTORE_D = 31100;
    private const int SERVER_PORT_GOOGLEPLAY_R = 30000;
    private const int SERVER_PORT_GOOGLEPLAY_D = 30100;

    /// <summary>
    /// These helpers read IsDebugging on every access, so changing that flag changes the port
    /// returned by the next read.
    /// </summary>
    private static int SERVER_PORT_TSTORE
    {
        get { return PuzzleModel.IsDebugging? SERVER_PORT_TSTORE_D : SERVER_PORT_TSTORE_R; }
    }
    private static int SERVER_PORT_OLLEHMARKET
    {   
        get { return PuzzleModel.IsDebugging? SERVER_PORT_OLLEHMARKET_D : SERVER_PORT_OLLEHMARKET_R; }
    }
    private static int SERVER_PORT_OZSTORE
    {
        get { return PuzzleModel.IsDebugging? SERVER_PORT_OZSTORE_D : SERVER_PORT_OZSTORE_R; }
    }
    private static int SERVER_PORT_NSTORE
    {
        get { return PuzzleModel.IsDebugging? SERVER_PORT_NSTORE_D : SERVER_PORT_NSTORE_R; }
    }
    private static int SERVER_PORT_GOOGLEPLAY
    {
        get { return PuzzleModel.IsDebugging? SERVER_PORT_GOOGLEPLAY_D : SERVER_PORT_GOOGLEPLAY_R; }
    }
    /// <summary>
    /// Picks the helper for the current market. For example, GooglePlay with IsDebugging true gives
    /// 30100. AppStore is not handled and gives 0.
    /// </summary>
    public static int SERVER_PORT {
        get {
            switch (PuzzleModel.TypeOfMarket) {
                case TypeOfMarket.Tstore:
                    return SERVER_PORT_TSTORE;
                case TypeOfMarket.OllehMarket:
                    return SERVER_PORT_OLLEHMARKET;
                case TypeOfMarket.OZStore:
                    return SERVER_PORT_OZSTORE;
                case TypeOfMarket.Nstore:
                    return SERVER_PORT_NSTORE;
                case TypeOfMarket.GooglePlay:
                    return SERVER_PORT_GOOGLEPLAY;
                default:
                    Debug.Log("Not yet Unsupported Market.");
                    return 0;
            }          
        }
    }

    public const int PTC_PRE_CHARGE_ASK = 16777459; // 요청: 원 스토어 상품 추가
    public const int PTS_PRE_CHARGE = 16777459; // 응답: 원 스토어 상품 추가
    public const int PTC_CHARGE_ASK = 16777458; // 요청: 원 스토어 결제
    public const int PTS_CHARGE = 16777458; // 응답: 원 스토어 결제
    public const int PTC_CHARGE_FAIL_ASK = 16777460; // 요청: 원스토어 결제 실패

    public const int PTC_MESSAGE_ASK = 16777457; // 요청: 블리즈 팝업
    public const int PTS_MESSAGE = 16777457; // 응답: 블리즈 팝업

    public const int PTC_GIFTBOX_LIST_ASK = 34603009; // 요청: 선물상자
    public const int PTS_GIFTBOX_LIST = 34603009; // 응답: 선물상자
    public const int PTC_GIFTBOX_RECEIVE_ASK = 34603010; // 요청: 선물상자 아이템 받기
    public const int PTS_GIFTBOX_RECEIVE = 34603010; // 응답: 선물상자 아이템 받기

    /// <summary>
    /// One value serves both directions, client to server and server to client.
    /// </summary>
    public const int PTC_ECHO_TEST = 33554431;  // 당무판 네트워크 실패시 확인 패킷 량무판  -> 서버
    public const int PTS_ECHO_TEST = 33554431;  // 당무판 네트워크  량무판  -> 클라

    public const int PTC_SMS_RECEIVE_ASK = 16777220; // 요청: SMS 수신 결과
    public const int PTS_SMS_RECEIVE = 16777220; // 응답: SMS 수신 결과

    /// <summary>
    /// RESULT_OK stands apart from the charge outcomes, which all fall in 241–248. A charge reply
    /// can therefore be checked against this range.
    /// </summary>
    public const int RESULT_OK = 1;
    public const int RESULT_CHARGE_OK = 241;
    public const int RESULT_CHARGE_DUPLICATE = 242;
    public const int RESULT_CHARGE_OVER_LIMIT_MONEY_PER_YEAR = 245;
    public const int RESULT_CHARGE_OVER_LIMIT_MONEY_PER_MONTH = 246;
    public const int RESULT_CHARGE_OVER_LIMIT_MONEY_PER_DAY = 247;
    public const int RESULT_CHARGE_OVER_BLOCK = 248;
    public const int RESULT_CHARGE_FAIL = 243;
    public const int RESULT_CHARGE_NOT_FOUND = 244;

    /// <summary>
    /// Only an exact match on "ALLKEYS" gives 3. Every other name, including an unknown one, gives
    /// 2. A null name throws NullReferenceException at the Equals call.
    /// </summary>
    public static int ItemType(string itemName) {
        if (itemName.Equals("ALLKEYS")) {
            return 3;
        } 
        return 2;
    }
    /// <summary>
    /// Maps a gold pack name to a market-specific index. A name that matches no branch, or an
    /// unhandled market, leaves result at 0. For example, "GOLD6000" on OllehMarket gives 12. A
    /// null name throws, as in ItemType.
    /// </summary>
    public static int ItemIndex(string itemName) {
        int result = 0;
        switch (PuzzleModel.TypeOfMarket) {
            case TypeOfMarket.Tstore: {
                    if (itemName.Equals("GOLD1000"))
                        result = 3;
                    else if (itemName.Equals("GOLD3500"))
                        result = 4;
                    else if (itemName.Equals("GOLD6000"))
                        result = 5;
                    else if (itemName.Equals("GOLD13000"))
                        result = 6;
                    else if (itemName.Equals("GOLD40000"))
                        result = 7;
                    break;
                }
            case TypeOfMarket.OllehMarket: {
                    if (itemName.Equals("GOLD1000"))
                        result = 10;
                    else if (itemName.Equals("GOLD3500"))
                        result = 11;
                    else if (itemName.Equals("GOLD6000"))
                        result = 12;
                    else if (itemName.Equals("GOLD13000"))
                        result = 13;
                    else if (itemName.Equals("GOLD40000"))
                        result = 14;
                    break;
                }
            // GOLD40000 maps to 28 here rather than continuing the 17–20 run.
            case TypeOfMarket.OZStore: {
                    if (itemName.Equals("GOLD1000"))
                        result = 17;
                    else if (itemName.Equals("GOLD3500"))
                        result = 18;
                    else if (itemName.Equals("GOLD6000"))
                        result = 19;
                    else if (itemName.Equals("GOLD13000"))
                        result = 20;
                    else if (itemName.Equals("GOLD40000"))
                        result = 28;
                    break;
                }
            case TypeOfMarket.GooglePlay: {
                    if (itemName.Equals("GOLD1000"))
                        result = 31;
                    else if (itemName.Equals("GOLD3500"))
                        result = 32;
                    else if (itemName.Equals("GOLD6000"))
                        result = 33;
                    else if (itemName.Equals("GOLD13000"))
                        result = 34;
                    else if (itemName.Equals("GOLD40000"))
                        result = 35;
                    break;
                }
            // Gives the same indexes, 31–35, as the GooglePlay case.
            case TypeOfMarket.Nstore: {
                if (itemName.Equals("GOLD1000"))
                    result = 31;
                else if (itemName.Equals("GOLD3500"))
                    result = 32;
                else if (itemName.Equals("GOLD6000"))
                    result = 33;
                else if (itemName.Equals("GOLD13000"))
                    result = 34;
                else if (itemName.Equals("GOLD40000"))
                    result = 35;
                break;
            }
            default:
                // AppStore lands here, so ItemIndex returns 0 for it.
                Debug.Log("Not yes Unsupported Market.");
                break;
        }
        
        return result;
    }
}
