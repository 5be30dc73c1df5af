/*
 * Defines five parts derived directly from GearPart rather than GearPart_Half: four Useless sizes
 * and a Void part. Each constructor copies its static kind, radii, tolerance and tooth count into
 * the base fields after the base constructor runs, and the statics let callers read those values
 * without an instance. Every one of them sets the inner radius equal to the outer radius and uses
 * a single tooth. All five share one IsFamily table: the six Normal kinds return true, while the
 * six Fine kinds and every other kind, including these five, return false.
 */
using UnityEngine;

public class GearPart_UselessTiny : GearPart {

  /// <summary>
  /// The fields are assigned after base(parentGear, depth) returns, so any code inside the base
  /// constructor runs before these values are in place.
  /// </summary>
  public GearPart_UselessTiny(Gear parentGear, int depth) : base(parentGear, depth) {
    _kind = StaticKind;
    _radiusInner = StaticRadiusInner;
    _radiusOuter = StaticRadiusOuter;
    _radiusTolerance = StaticRadiusTolerance;
    _numberOfTeeth = StaticNumberofTeeth;
  }

  public static GearPartKind StaticKind { get { return GearPartKind.UselessTiny; } }
  /// <summary>
  /// Inner and outer radius are both 0.77, so the ring has no width; the tolerance is also 0.77,
  /// unlike the zero tolerance of the three larger Useless sizes.
  /// </summary>
  public static float StaticRadiusInner { get { return 0.77f; } }
  public static float StaticRadiusOuter { get { return 0.77f; } }
  public static float StaticRadiusTolerance { get { return 0.77f; } }
  /// <summary>
  /// One tooth, the same count that every Useless and Void part uses.
  /// </summary>
  public static int StaticNumberofTeeth { get { return 1; } }

  /// <summary>
  /// Treats only the six Normal kinds as family; its own UselessTiny kind falls to the default
  /// branch, so a Useless part is not family with itself.
  /// </summary>
  public override bool IsFamily(GearPart part) {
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
    // Reached by the Useless kinds, the Void kind and any other kind not listed.
    default:
      return false;
    }
  }
}

public class GearPart_UselessMedium : GearPart {

  public GearPart_UselessMedium(Gear parentGear, int depth) : base(parentGear, depth) {
    _kind = StaticKind;
    _radiusInner = StaticRadiusInner;
    _radiusOuter = StaticRadiusOuter;
    _radiusTolerance = StaticRadiusTolerance;
    _numberOfTeeth = StaticNumberofTeeth;
  }

  public static GearPartKind StaticKind { get { return GearPartKind.UselessMedium; } }
  /// <summary>
  /// A radius of 2.5 with zero tolerance: inner and outer coincide and no slack is given.
  /// </summary>
  public static float StaticRadiusInner { get { return 2.5f; } }
  public static float StaticRadiusOuter { get { return 2.5f; } }
  public static float StaticRadiusTolerance { get { return 0.00f; } }
  public static int StaticNumberofTeeth { get { return 1; } }

  /// <summary>
  /// Same table as UselessTiny: Normal kinds give true and everything else gives false.
  /// </summary>
  public override bool IsFamily(GearPart part) {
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

public class GearPart_UselessLarge : GearPart {

  public GearPart_UselessLarge(Gear parentGear, int depth) : base(parentGear, depth) {
    _kind = StaticKind;
    _radiusInner = StaticRadiusInner;
    _radiusOuter = StaticRadiusOuter;
    _radiusTolerance = StaticRadiusTolerance;
    _numberOfTeeth = StaticNumberofTeeth;
  }

  public static GearPartKind StaticKind { get { return GearPartKind.UselessLarge; } }
  /// <summary>
  /// Both radii are 3.80 with zero tolerance; only the radius differs from UselessMedium.
  /// </summary>
  public static float StaticRadiusInner { get { return 3.80f; } }
  public static float StaticRadiusOuter { get { return 3.80f; } }
  public static float StaticRadiusTolerance { get { return 0.00f; } }
  public static int StaticNumberofTeeth { get { return 1; } }

  public override bool IsFamily(GearPart part) {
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

public class GearPart_UselessHuge : GearPart {

  public GearPart_UselessHuge(Gear parentGear, int depth) : base(parentGear, depth) {
    _kind = StaticKind;
    _radiusInner = StaticRadiusInner;
    _radiusOuter = StaticRadiusOuter;
    _radiusTolerance = StaticRadiusTolerance;
    _numberOfTeeth = StaticNumberofTeeth;
  }

  public static GearPartKind StaticKind { get { return GearPartKind.UselessHuge; } }
  /// <summary>
  /// Both radii are 8.0, the largest among these five parts, with zero tolerance.
  /// </summary>
  public static float StaticRadiusInner { get { return 8.0f; } }
  public static float StaticRadiusOuter { get { return 8.0f; } }
  public static float StaticRadiusTolerance { get { return 0.00f; } }
  public static int StaticNumberofTeeth { get { return 1; } }

  public override bool IsFamily(GearPart part) {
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

/// <summary>
/// Same shape as the Useless parts, but with its own Void kind and a radius of 1.07.
/// </summary>
public class GearPart_Void : GearPart {

  public GearPart_Void(Gear parentGear, int depth) : base(parentGear, depth) {
    _kind = StaticKind;
    _radiusInner = StaticRadiusInner;
    _radiusOuter = StaticRadiusOuter;
    _radiusTolerance = StaticRadiusTolerance;
    _numberOfTeeth = StaticNumberofTeeth;
  }

  public static GearPartKind StaticKind { get { return GearPartKind.Void; } }
  public static float StaticRadiusInner { get { return 1.07f; } }
  public static float StaticRadiusOuter { get { return 1.07f; } }
  public static float StaticRadiusTolerance { get { return 0.00f; } }
  public static int StaticNumberofTeeth { get { return 1; } }

  /// <summary>
  /// Void is family with the Normal kinds only, exactly as the Useless parts are; asking about
  /// another Void part returns false through the default branch.
  /// </summary>
  public override bool IsFamily(GearPart part) {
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
