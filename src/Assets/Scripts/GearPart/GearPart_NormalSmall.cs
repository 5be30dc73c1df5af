/// <summary>
/// 普通の小さいギアのGearPart
/// </summary>
public class GearPart_NormalSmall : GearPart
{
	#region 初期化
	/// <summary>
	/// Copies the static constants into the base fields, so instance and static values always
	/// match.
	/// </summary>
	public GearPart_NormalSmall (Gear parentGear, int depth)
	: base (parentGear, depth)
	{
		//共通パラメータ代入
		_kind = StaticKind; _radiusInner = StaticRadiusInner;
		_radiusOuter = StaticRadiusOuter; _radiusTolerance = StaticRadiusTolerance; _numberOfTeeth = StaticNumberofTeeth;
	}
	#endregion

	#region プロパティ
	public static GearPartKind StaticKind {
		get{ return GearPartKind.NormalSmall; }
	}
	public static float StaticRadiusInner {
		get{ return 3.48298502f / 3.0f; }
	}
	public static float StaticRadiusOuter {
		// With inner ≈ 1.16100 this gives a pitch radius of about 1.36639.
		get{ return 4.715346f / 3.0f; }
	}
	public static float StaticRadiusTolerance {
		get{ return 0.07f; }
	}
	public static int StaticNumberofTeeth {
		// 12 teeth means one tooth is 30 degrees, so a 1-tooth delta turns this part 30 degrees.
		get{ return 12;}
	}
	#endregion

	/// <param name="part">GearPart excuding GearPart_Pin</param>
	public override bool IsFamily (GearPart part)
	{
		// Accepts every Normal kind, half kinds included. Fine kinds and any unlisted kind give
		// false.
		switch (part.Kind) {
		case GearPartKind.NormalSmall:
		case GearPartKind.NormalMedium:
		case GearPartKind.NormalLarge:
		case GearPartKind.NormalHuge:
		case GearPartKind.NormalSmallHalf:
		case GearPartKind.NormalMediumHalf:
			return true;
		case GearPartKind.FineSmall:
		case GearPartKind.FineMedium:
		case GearPartKind.FineLarge:
		case GearPartKind.FineHuge:
		case GearPartKind.FineSmallHalf:
		case GearPartKind.FineMediumHalf:
			return false;
		default:
			return false;
		}
	}
}
