/// <summary>
/// 機能を無くした小さいギアのGearPart
/// </summary>
public class GearPart_UselessSmall : GearPart
{
	#region 初期化
	/// <summary>
	/// Copies the static constants into the base fields, so instance and static values always
	/// match.
	/// </summary>
	public GearPart_UselessSmall (Gear parentGear, int depth)
	: base (parentGear, depth)
	{
		//共通パラメータ代入
		_kind = StaticKind; _radiusInner = StaticRadiusInner;
		_radiusOuter = StaticRadiusOuter; _radiusTolerance = StaticRadiusTolerance; _numberOfTeeth = StaticNumberofTeeth;
	}
	#endregion

	#region プロパティ
	public static GearPartKind StaticKind {
		get{ return GearPartKind.UselessSmall; }
	}
	public static float StaticRadiusInner {
		get{ return 1.15f; }
	}
	public static float StaticRadiusOuter {
		// Inner and outer radius are equal, so Radius is 1.15 and there is no tooth band.
		get{ return 1.15f; }
	}
	public static float StaticRadiusTolerance {
		// Zero tolerance halves the allowed gap. Example: paired with a 0.07 part, the limit is
		// 0.035.
		get{ return 0.0f; }
	}
	public static int StaticNumberofTeeth {
		// One tooth means one tooth is 360 degrees in TeethToDegree.
		get{ return 1;}
	}
	#endregion

	/// <param name="part">GearPart excuding GearPart_Pin</param>
	public override bool IsFamily (GearPart part)
	{
		// Accepts the Normal kinds only. Its own UselessSmall kind falls to the default, so it
		// returns false.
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
