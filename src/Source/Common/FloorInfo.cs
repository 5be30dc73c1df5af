using System;

public class FloorInfo
{
    /// <summary>
    /// Both tables hold ten entries read in parallel; a new floor needs an entry in each.
    /// </summary>
    public static readonly UInt32[] PriceOfFloor = new uint[]
    {
        2000, // 버그
        0, //버그
        2000, //오염
        2000, //도박
        3000, //전승
        3000, //훔친
        3000, //Day
        3000, //Hacker
        3000,
        3000,
    };

    public static readonly float[] PercentageOfNextFloor = new float[]
    {
        80, // 버그
        60, //버그
        60, //오염
        80, //도박
        80, //전승
        80, //훔친
        80, //Day
        80, //Hacker
        80,
        80,
    };
}
