/*
 * Holds font-wide metrics from the common block, such as line height and page count.
 */
using System;

public class BMCommon {
    public UInt16 lineHeight;
    public UInt16 baseLine;
    public UInt16 scaleW;
    public UInt16 scaleH;
    public UInt16 pages;
    public byte bitField;
    public byte alphaChnl;
    public byte redChnl;
    public byte greenChnl;
    public byte blueChnl;
}
