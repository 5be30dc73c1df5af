/*
 * Holds one kerning record: two character ids and the offset between them.
 */
using System;

public class BMKerningPair {
    public uint first;
    public uint second;
    public Int16 amount;
}
