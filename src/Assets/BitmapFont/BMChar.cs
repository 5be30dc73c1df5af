/*
 * Holds one glyph record from a binary bitmap-font file, plus the name of its page texture.
 */
using System;
using UnityEngine;

public class BMChar {
    public uint id;
    public UInt16 x;
    public UInt16 y;
    public UInt16 width;
    public UInt16 height;
    public Int16 xoffset;
    public Int16 yoffset;
    public Int16 xadvance;
    public byte page;
    public byte chnl;
    
    public string textureName;
}
