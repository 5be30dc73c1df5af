using System.Collections;
using UnityEngine;

/// <summary>
/// Pivot 기어 딸 수 있는 톱니 형태
/// </summary>
public class PivotAccessGearPart
{
    /// <summary>
    /// One bit per gear size, combined with | in Pivot.AccessGearPart; 1|2|4|8|16 = 31 allows every
    /// size.
    /// </summary>
    public static readonly uint Huge    = 1;
    public static readonly uint Large   = 2;
    public static readonly uint Medium  = 4;
    public static readonly uint Small   = 8;
    public static readonly uint Tiny    = 16;
}
/// <summary>
/// 시계부품 - 축 : Pivot
/// </summary>
public class Pivot : Part
{
    /// <summary>
    /// 피벗의 반경
    /// </summary>
    public float Radius;

    /// <summary>
    /// 프리 배치용. 프리 배치에서는 모두 true로 세팅
    /// </summary>
    public bool[] Slots;

    /// <summary>
    /// 수정가능한 부분인지의 여부
    /// </summary>
    public bool IsInsertable;

    /// <summary>
    /// 피벗별로 끼울 수 있는 기어 바퀴
    /// </summary>
    public uint[] AccessGearPart = new uint[] {
        PivotAccessGearPart.Huge | PivotAccessGearPart.Large | PivotAccessGearPart.Medium | PivotAccessGearPart.Small | PivotAccessGearPart.Tiny,
        PivotAccessGearPart.Huge | PivotAccessGearPart.Large | PivotAccessGearPart.Medium | PivotAccessGearPart.Small | PivotAccessGearPart.Tiny,
        PivotAccessGearPart.Huge | PivotAccessGearPart.Large | PivotAccessGearPart.Medium | PivotAccessGearPart.Small | PivotAccessGearPart.Tiny,
        PivotAccessGearPart.Huge | PivotAccessGearPart.Large | PivotAccessGearPart.Medium | PivotAccessGearPart.Small | PivotAccessGearPart.Tiny,
        PivotAccessGearPart.Huge | PivotAccessGearPart.Large | PivotAccessGearPart.Medium | PivotAccessGearPart.Small | PivotAccessGearPart.Tiny,
        PivotAccessGearPart.Huge | PivotAccessGearPart.Large | PivotAccessGearPart.Medium | PivotAccessGearPart.Small | PivotAccessGearPart.Tiny
    };

    /// <summary>
    /// 총 슬롯의 수
    /// </summary>
    public int Size
    {
        // One slot per layer, counted upward from Depth, as IsIncluded and GetHighestDepth assume.
        get { return Slots.Length; }
    }

    /// <summary>
    /// 깊이를 바꾸면 피벗 재질을 다시 적용한다
    /// </summary>
    public override int Depth
    {
        // The pivot material depends on depth, so it is reapplied on every assignment. That
        // includes the assignments made by DecodeFrom and by the OffsetZ setter.
        get { return base.Depth; }
        set
        {
            base.Depth = value;
            PuzzleModel.Singleton.ApplyPivotMaterial(gameObject);
        }
    }

    /// <summary>
    /// 목적지 피벗 여부
    /// </summary>
    protected bool _isDestination = false;
    /// <summary>
    /// Read-only here; only subclasses can set the protected field.
    /// </summary>
    public bool IsDestination
    {
        get { return _isDestination; }
    }

    /// <summary>
    /// 피벗을 해쉬테이블에서 로딩
    /// </summary>
    public override void DecodeFrom(Hashtable ht)
    {
        // Slots are stored under the keys S0 .. S{Size-1}.
        base.DecodeFrom(ht);
        int size = System.Convert.ToInt32(ht["Size"]);
		Slots = new bool[size];
		for (int i = 0; i < size; ++i)
			Slots[i] = System.Convert.ToBoolean(ht["S" + i]);

        // The array keeps its six entries. Any missing A-key defaults to all sizes, so data
        // without these keys loads with every gear allowed.
        for (int i = 0; i < AccessGearPart.Length; ++i)
        {
            AccessGearPart[i] = ht.ContainsKey("A" + i) ? System.Convert.ToUInt32(ht["A" + i]) : 
                                (PivotAccessGearPart.Huge | PivotAccessGearPart.Large | PivotAccessGearPart.Medium | PivotAccessGearPart.Small | PivotAccessGearPart.Tiny);
        }
        IsInsertable = System.Convert.ToBoolean(ht["IsInsertable"]);
    }

    /// <summary>
    /// 피벗을 해쉬테이블로 인코딩
    /// </summary>
    public override void EncodeTo(Hashtable ht)
    {
        // Keys must not clash with the base keys, because Hashtable.Add throws on duplicates.
        ht.Add("Size", Size);
        for (int i = 0; i < Size; ++i)
            ht.Add("S" + i, Slots[i]);
        for (int i = 0; i < AccessGearPart.Length; ++i)
            ht.Add("A" + i, AccessGearPart[i]);
        ht.Add("IsInsertable", IsInsertable);
        base.EncodeTo(ht);
    }

    /// <summary>
    /// 현재 피벗이 해당 위치(2D좌표)에 포함되는지의 여부 체크
    /// </summary>
    public override bool IsIncluded(Vector2 v, int depth)
    {
        // 깊이 체크(이 피벗이 가지는 슬롯 중 하나라도 포함되면 true
        // 지금까지는 특별하게 정의하지 않았으므로 모든 슬롯을 해당으로 체크한다.
        if (!(Depth <= depth && depth < Depth + Size))
            return false;

        // 접근반경 체크
        return Vector2.Distance(v, Position2D) < 0.65f;
    }

    /// <summary>
    /// 가장 높은 depth 리턴
    /// </summary>
    public override int GetHighestDepth()
    {
        // Top layer = Depth + Size - 1, plus one for a destination; e.g. depth 1 and size 3 give
        // 3, or 4 for a destination.
        return Depth + Size - 1 + (IsDestination ? 1 : 0);
    }

    /// <summary>
    /// override String
    /// </summary>
    public override string ToString()
    {
        return "Pivot";
    }

}
