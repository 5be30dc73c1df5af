///
/// 半ギア（歯が半分だけのGearPart）
/// 噛み合い判定はGearPart側で半ギアかどうかを見て行う
///
public abstract class GearPart_Half : GearPart
{
	/// <param name='parentGear'>親のギア</param>
	/// <param name='depth'>深度</param>
	public GearPart_Half (Gear parentGear, int depth) : base (parentGear, depth)
	{
	}
}
