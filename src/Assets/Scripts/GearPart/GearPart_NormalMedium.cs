/// <summary>
/// 普通の中くらいのギアのGearPart
/// </summary>
public class GearPart_NormalMedium : GearPart
{
	#region 初期化
	/// <summary>
	/// Copies the static constants into the base fields, so instance and static values always
	/// match.
	/// </summary>
	public GearPart_NormalMedium (Gear parentGear, int depth)
	: base (parentGear, depth)
	{
		//共通パラメータ代入
		_kind = StaticKind; _radiusInner = StaticRadiusInner;
		_radiusOuter = StaticRadiusOuter; _radiusTolerance = StaticRadiusTolerance; _numberOfTeeth = StaticNumberofTeeth;
	}
	#endregion

	#region プロパティ
	public static GearPartKind StaticKind {
		get{ return GearPartKind.NormalMedium; }
	}
	public static float StaticRadiusInner {
		get{ return 2.510677f; }
	}
	public static float StaticRadiusOuter {
		// With inner 2.510677 this gives a pitch radius of about 2.71518.
		get{ return 8.759044f / 3.0f; }
	}
	public static float StaticRadiusTolerance {
		get{ return 0.07f; }
	}
	public static int StaticNumberofTeeth {
		// 24 teeth means one tooth is 15 degrees in TeethToDegree.
		get{ return 24;}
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
