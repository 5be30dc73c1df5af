/*
 * Holds the info block of a binary bitmap-font file: size, padding, spacing, outline and font
 * name.
 */
using System;

public class BMInfo {
    public Int16 fontSize;
    public byte bitField;
    public byte charSet;
    public UInt16 stretchH;
    public byte aa;
    public byte paddingUp;
    public byte paddingRight;
    public byte paddingDown;
    public byte paddingLeft;
    public byte spacingHoriz;
    public byte spacingVert;
    public byte outline;
    public string fontName;
}
