/*
 * Holds the fixed stage table for every floor and answers questions about it: which medal a score
 * earns, which stage comes next, a floor's display label, and whether the player has a score on
 * every stage. StageInfos is a jagged array with one inner array per floor group, ordered from
 * floor -1 up to 8. Each inner array lists its stages in play order, with Number counting from 1.
 * Next and IsHallOfFame walk the whole table and match stages by SerialNo; IsHallOfFame also reads
 * the client data in PuzzleModel.Singleton. The constructor leaves the Rect fields at their
 * default zero rects.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;

public class StageInfo
{
    /// <summary>
    /// Floor group of the stage, from -1 to 8 in the table. FloorName turns it into a label.
    /// </summary>
    public int FloorNumber;
    /// <summary>
    /// Key that Next compares and that IsHallOfFame looks up in the client's stage scores. Serials
    /// need not follow Number: B1-03 is stage 3 and B1-02 is stage 4.
    /// </summary>
    public string SerialNo;
    /// <summary>
    /// Position within the floor group, starting at 1.
    /// </summary>
    public UInt32 Number;
    public bool IsTimeAttack;
    public bool IsBeatBox;
    /// <summary>
    /// True only on the final entry of each floor group in the table. Next returns null for such a
    /// stage.
    /// </summary>
    public bool IsLastStage;
    /// <summary>
    /// 300 for floors -1 and 1 to 3, 0 for the lobby (floor 0), and 400 for floors 4 to 8.
    /// </summary>
    public UInt32 RequiredGold;
    /// <summary>
    /// A score at or above this earns medal kind 3 in KindOfMedal.
    /// </summary>
    public UInt32 GoldMedalScores;
    /// <summary>
    /// A score below GoldMedalScores but at or above this earns medal kind 2.
    /// </summary>
    public UInt32 SilverMedalScores;

    // 스테이지 메뉴를 위한 부가 필드
    public Rect ButtonPosition;
    /// <summary>
    /// Like ButtonPosition, these stay zero rects after construction, because the constructor does
    /// not set them.
    /// </summary>
    public Rect IconGearPosition;
    public Rect IconLockPosition;
    public Rect IconMedalPosition;
    public Rect IconBeatAndTimePosition;

    /// <summary>
    /// Copies every argument into the field of the same name, without any checks.
    /// </summary>
    public StageInfo(int floorNumber, string serialNo, UInt32 number, bool isTimeAttack, bool isBeatBox, bool isLastStage, UInt32 requiredGold,
    UInt32 goldMedalScores, UInt32 silverMedalScores)
    {
        FloorNumber = floorNumber;
        SerialNo = serialNo;
        Number = number;
        IsTimeAttack = isTimeAttack;
        IsBeatBox = isBeatBox;
        IsLastStage = isLastStage;
        RequiredGold = requiredGold;
        GoldMedalScores = goldMedalScores;
        SilverMedalScores = silverMedalScores;
    }    

    /// <summary>
    /// 여러 스테이지의 정보를 배열 형태로 담고 있다.
    /// </summary>
    public static readonly StageInfo[][] StageInfos = new StageInfo[][] 
    {
        /* 지하1층 */
        new StageInfo[]
        {
            new StageInfo(-1, "B1-00", 1, false, false, false, 300, 2600, 2400),
            new StageInfo(-1, "B1-01", 2, false, false, false, 300, 2700, 2500),
            new StageInfo(-1, "B1-03", 3, false, false, false, 300, 3200, 2900),
            new StageInfo(-1, "B1-02", 4, false, false, false, 300, 3100, 2800),
            new StageInfo(-1, "B1-04", 5, false, false, false, 300, 3700, 3400),
            new StageInfo(-1, "B1-06", 6, false, false, false, 300, 4100, 3800),
            new StageInfo(-1, "B1-07", 7, true, false, true, 300, 5000, 4500),
        },

        /* 로비층 */
        new StageInfo[]
        {
			new StageInfo(0, "00-00", 1, false, false, false, 0, 470, 400),
			new StageInfo(0, "00-01", 2, false, false, false, 0, 740, 650),
			new StageInfo(0, "00-02", 3, false, false, false, 0, 850, 800),
			new StageInfo(0, "00-03", 4, false, false, false, 0, 810, 750),
			new StageInfo(0, "00-04", 5, false, false, false, 0, 900, 800),
			new StageInfo(0, "00-05", 6, false, false, false, 0, 900, 850),
			new StageInfo(0, "00-06", 7, false, false, false, 0, 1100, 900),
			new StageInfo(0, "00-07", 8, false, false, false, 0, 1000, 900),
			new StageInfo(0, "00-08", 9, false, false, false, 0, 1400, 1300),
			new StageInfo(0, "00-09", 10, true, false, true, 0, 1700, 1600),
        },

        /* 1층, 오염 */
        new StageInfo[]
        {
			new StageInfo(1, "01-03", 1, false, false, false, 300, 1480, 1400),
			new StageInfo(1, "01-00", 2, false, false, false, 300, 2100, 2000),
			new StageInfo(1, "01-01", 3, false, false, false, 300, 2400, 2300),
			new StageInfo(1, "01-02", 4, false, true, false, 300, 2400, 2300),
			new StageInfo(1, "01-05", 5, false, false, false, 300, 2700, 2500),
			new StageInfo(1, "01-09", 6, false, false, false, 300, 1300, 1200),
			new StageInfo(1, "01-06", 7, false, false, false, 300, 1310, 1200),
			new StageInfo(1, "01-07", 8, false, false, false, 300, 2800, 2600),
			new StageInfo(1, "01-04", 9, false, false, false, 300, 1810, 1700),
			new StageInfo(1, "01-08", 10, false, false, true, 300, 2300, 2000),
        },

        /* 2층, 도박 */
        new StageInfo[]
        {
			new StageInfo(2, "02-00", 1, false, true, false, 300, 480, 450),
			new StageInfo(2, "02-02", 2, false, false, false, 300, 2400, 2300),
			new StageInfo(2, "02-05", 3, false, false, false, 300, 2900, 2700),
			new StageInfo(2, "02-03", 4, false, false, false, 300, 2800, 2700),
			new StageInfo(2, "02-11", 5, false, true, false, 300, 2600, 2500),
			new StageInfo(2, "02-07", 6, false, false, false, 300, 3300, 3100),
			new StageInfo(2, "02-06", 7, false, false, false, 300, 3800, 3600),
			new StageInfo(2, "02-08", 8, true, false, false, 300, 4100, 3900),
			new StageInfo(2, "02-10", 9, false, false, false, 300, 3700, 3500),
			new StageInfo(2, "02-09", 10, false, true, false, 300, 2800, 2600),
			new StageInfo(2, "02-01", 11, false, false, false, 300, 2400, 2300),
			new StageInfo(2, "02-04", 12, false, false, true, 300, 3100, 2900),
        },

        /* 3층 전승 */
        new StageInfo[]
        {
			new StageInfo(3, "03-00", 1, false, false, false, 300, 3100, 2900),
			new StageInfo(3, "03-03", 2, true, false, false, 300, 3200, 3000),
			new StageInfo(3, "03-04", 3, false, false, false, 300, 3300, 3000),
			new StageInfo(3, "03-11", 4, false, false, false, 300, 4000, 3000),
			new StageInfo(3, "03-12", 5, false, false, false, 300, 3300, 2300),
			new StageInfo(3, "03-13", 6, false, false, false, 300, 3100, 2800),
			new StageInfo(3, "03-14", 7, false, false, false, 300, 4200, 3900),
			new StageInfo(3, "03-16", 8, false, false, false, 300, 3500, 3000),
			new StageInfo(3, "03-17", 9, false, false, false, 300, 480, 420),
			new StageInfo(3, "03-15", 10, false, false, false, 300, 3900, 2700),
			new StageInfo(3, "03-01", 11, false, false, false, 300, 4500, 4300),
			new StageInfo(3, "03-06", 12, true, false, false, 300, 3600, 3000),
			new StageInfo(3, "03-05", 13, false, false, false, 300, 3800, 2700),
			new StageInfo(3, "03-07", 14, false, false, false, 300, 3300, 3000),
			new StageInfo(3, "03-08", 15, false, false, false, 300, 4000, 3000),
			new StageInfo(3, "03-02", 16, false, false, false, 300, 4000, 3000),
			new StageInfo(3, "03-09", 17, false, false, false, 300, 4000, 3000),
			new StageInfo(3, "03-10", 18, false, false, true, 300, 4000, 3000),
        },

        /* 4층 훔친 */
        new StageInfo[]
        {
			new StageInfo(4, "04-01", 1, false, true, false, 400, 2800, 2600),
			new StageInfo(4, "04-13", 2, false, true, false, 400, 1950, 1800),
			new StageInfo(4, "04-10", 3, false, true, false, 400, 2300, 2100),
			new StageInfo(4, "04-07", 4, false, false, false, 400, 3200, 2800),
			new StageInfo(4, "04-08", 5, false, true, false, 400, 2530, 2400),
			new StageInfo(4, "04-03", 6, true, false, false, 400, 3900, 3700),
			new StageInfo(4, "04-02", 7, true, false, false, 400, 3600, 3000),
			new StageInfo(4, "04-00", 8, false, false, false, 400, 3000, 2700),
			new StageInfo(4, "04-11", 9, false, false, false, 400, 3900, 3500),
			new StageInfo(4, "04-12", 10, false, false, false, 400, 3900, 3000),
			new StageInfo(4, "04-05", 11, false, false, false, 400, 3900, 3000),
			new StageInfo(4, "04-04", 12, false, false, false, 400, 3900, 3000),
			new StageInfo(4, "04-06", 13, false, false, false, 400, 4500, 4000),
			new StageInfo(4, "04-14", 14, false, false, false, 400, 4100, 3700),
			new StageInfo(4, "04-09", 15, false, false, true, 400, 4000, 3200),
        },

        /* 5층 겹침 */
        new StageInfo[]
        {
			new StageInfo(5, "05-00", 1, false, true, false, 400, 1700, 1600),
			new StageInfo(5, "05-08", 2, false, true, false, 400, 480, 450),
			new StageInfo(5, "05-02", 3, false, false, false, 400, 3100, 2500),
			new StageInfo(5, "05-13", 4, false, false, false, 400, 3900, 3300),
			new StageInfo(5, "05-03", 5, false, false, false, 400, 3100, 2500),
			new StageInfo(5, "05-04", 6, false, false, false, 400, 3100, 2500),
			new StageInfo(5, "05-11", 7, false, false, false, 400, 3200, 2700),
			new StageInfo(5, "05-01", 8, false, false, false, 400, 3400, 2900),
			new StageInfo(5, "05-10", 9, false, false, false, 400, 700, 500),
			new StageInfo(5, "05-06", 10, false, false, false, 400, 3100, 2500),
			new StageInfo(5, "05-09", 11, false, false, false, 400, 3600, 2900),
			new StageInfo(5, "05-05", 12, true, false, false, 400, 3800, 2900),
			new StageInfo(5, "05-12", 13, false, false, false, 400, 3600, 3000),
			new StageInfo(5, "05-07", 14, false, false, true, 400, 3300, 2800),
        },

        /* 6층 일시정지 */
        new StageInfo[]
        {
			new StageInfo(6, "06-08", 1, false, true, false, 400, 3600, 2900),
			new StageInfo(6, "06-00", 2, false, true, false, 400, 2400, 2000),
			new StageInfo(6, "06-02", 3, false, true, false, 400, 3600, 3000),
			new StageInfo(6, "06-01", 4, false, true, false, 400, 3100, 2300),
			new StageInfo(6, "06-04", 5, false, true, false, 400, 3200, 2800),
			new StageInfo(6, "06-03", 6, false, true, false, 400, 3600, 2900),
			new StageInfo(6, "06-07", 7, false, false, false, 400, 3600, 2900),
			new StageInfo(6, "06-06", 8, false, false, false, 400, 3600, 2900),
			new StageInfo(6, "06-05", 9, false, true, true, 400, 4000, 3600),
        },

        /* 7층, 해킹 */
        new StageInfo[]
        {
			new StageInfo(7, "07-00", 1, false, false, false, 400, 1800, 1600),
			new StageInfo(7, "07-02", 2, false, false, false, 400, 2700, 2500),
			new StageInfo(7, "07-04", 3, false, false, false, 400, 3400, 2900),
			new StageInfo(7, "07-01", 4, false, false, false, 400, 3100, 2500),
			new StageInfo(7, "07-05", 5, false, false, false, 400, 3200, 2700),
			new StageInfo(7, "07-06", 6, false, false, false, 400, 3200, 2700),
			new StageInfo(7, "07-07", 7, false, false, false, 400, 3200, 2700),
			new StageInfo(7, "07-08", 8, false, false, false, 400, 3200, 2700),
			new StageInfo(7, "07-03", 9, false, false, false, 400, 3100, 2500),
			new StageInfo(7, "07-09", 10, false, false, true, 400, 3000, 2400),
        },

        /* 히든샵 */
        new StageInfo[]
        {
			new StageInfo(8, "HC-04", 1, false, false, false, 400, 3200, 2600),
			new StageInfo(8, "HC-09", 2, false, false, false, 400, 3000, 2400),
			new StageInfo(8, "HC-12", 3, false, false, true, 400, 2800, 2000),
        },

    };

    /// <summary>
    /// 현재 스테이지 정보에 기탁 해서 획득한 , 금 , 은 , 동메달 종류를 리턴
    /// </summary>
    /// <param name="score">Score</param>
    /// <returns>메달 종류 리턴</returns>
    public int KindOfMedal ( UInt32 score )
    {
        // The gold threshold is tested first, so a score that meets both thresholds returns 3. For
        // B1-00 (2600 and 2400), a score of 2650 gives 3, 2500 gives 2, and 2399 or 0 gives 1; the
        // method never returns 0.
        if ( score >= GoldMedalScores )
        {
            return 3;
        }
        else if ( score >= SilverMedalScores )
        {
            return 2;
        }
        else
        {
            return 1;
        }
    }

    /// <summary>
    /// 다음 스테이지를 리턴해줌.
    /// </summary>
    /// <returns>다음 스테이지</returns>
    public StageInfo Next ( )
    {
        // Scans every floor group until it finds this stage's SerialNo. If a serial appeared
        // twice, the first match would win.
        foreach ( StageInfo[] stageInfos in StageInfos )
        {
            for ( int i = 0 ; i < stageInfos.Length ; i ++ )
            {
                if ( stageInfos [ i ].SerialNo.Equals ( this.SerialNo ) )
                {
                    // Stops at a stage marked last and at the end of its group, so Next never
                    // crosses into another floor. Example: B1-06 at index 5 returns B1-07, and
                    // B1-07 returns null.
                    if ( !stageInfos [ i ].IsLastStage && ( i + 1 < stageInfos.Length ) )
                    {
                        return stageInfos [ i + 1 ];
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }
        // Reached when no entry has this SerialNo, including a null SerialNo, since Equals(null)
        // is false.
        return null;
    }

    /// <summary>
    /// 충 이름을 리턴
    /// </summary>
    /// <returns>층 이름</returns>
    public string FloorName ( )
    {
        // Maps each floor number used in the table to its label; the hidden-shop group, floor 8,
        // gets "8th".
        switch ( FloorNumber )
        {
            case -1:
                return "B1";

            case 0:
                return "Lobby";

            case 1:
                return "1st";

            case 2:
                return "2nd";

            case 3:
                return "3rd";

            case 4:
                return "4th";

            case 5:
                return "5th";

            case 6:
                return "6th";

            case 7:
                return "7th";

            case 8:
                return "8th";

            // Any floor number outside -1 to 8 yields "error" instead of throwing.
            default:
                return "error";
        }
    }

    /// <summary>
    /// 튜노리 명예의전당 달성 여부를 리턴
    /// </summary>
    /// <returns>명예의 전당 달성 여부</returns>
    public static bool IsHallOfFame ( )
    { 
        // Covers all ten groups, 108 stages in total, including B1 and floor 8.
        foreach ( StageInfo[] stageInfos in StageInfos )
        {
            foreach ( StageInfo stageInfo in stageInfos )
            {
                // Returns false at the first stage with no recorded score, without checking the
                // rest.
                if ( !PuzzleModel.Singleton.ClientData.HasStageScore ( stageInfo.SerialNo ) )
                    return false;
            }
        }

        // Reached only when every stage in the table has a recorded score.
        return true;
    }
}
