/// <summary>
/// 보석의 종류
/// </summary>
public enum JewelryKind {
  Ruby,
  Sapphire,
  Emerald,
  Diamond,
}
