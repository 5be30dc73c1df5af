///
/// GearPartの種類
///
public enum GearPartKind
{
	/// <summary>
	/// Names join a family and a size; only Small and Medium have Half forms.
	/// </summary>
	NormalSmall,
	NormalMedium,
	NormalLarge,
	NormalHuge,
	NormalSmallHalf,
	NormalMediumHalf,
	FineSmall,
	FineMedium,
	FineLarge,
	FineHuge,
	FineSmallHalf,
	FineMediumHalf,
	UselessTiny,
	UselessSmall,
	UselessMedium,
	UselessLarge,
	UselessHuge,
	Void,
}
