/*
 * Defines four half gear parts, two in the Normal family and two in the Fine family, each built on
 * GearPart_Half. Every constructor copies its class's static kind, inner and outer radius,
 * tolerance and tooth count into the protected fields the base class declares. Because of this,
 * the static properties can be read before any instance exists and always agree with what an
 * instance holds. IsFamily sorts any other part by its kind: Normal kinds group with the Normal
 * halves and Fine kinds with the Fine halves, and any kind outside those twelve yields false.
 */
using UnityEngine;

public class GearPart_NormalSmallHalf : GearPart_Half {

  /// <summary>
  /// The base constructor runs first with the parent gear and depth, and the assignments below then
  /// overwrite the shared fields with this class's constants.
  /// </summary>
  public GearPart_NormalSmallHalf(Gear parentGear, int depth) : base(parentGear, depth) {
    _kind = StaticKind;
    _radiusInner = StaticRadiusInner;
    _radiusOuter = StaticRadiusOuter;
    _radiusTolerance = StaticRadiusTolerance;
    _numberOfTeeth = StaticNumberofTeeth;
  }

  public static GearPartKind StaticKind { get { return GearPartKind.NormalSmallHalf; } }
  /// <summary>
  /// The outer radius exceeds the inner one by about 0.41 here, while both Fine halves use a band
  /// of only about 0.20.
  /// </summary>
  public static float StaticRadiusInner { get { return 1.160995f; } }
  public static float StaticRadiusOuter { get { return 1.5717821f; } }
  public static float StaticRadiusTolerance { get { return 0.07f; } }
  /// <summary>
  /// Twelve teeth, half the 24 of the Fine small half, which sits at a similar radius.
  /// </summary>
  public static int StaticNumberofTeeth { get { return 12; } }

  /// <summary>
  /// Returns true for all six Normal kinds, including this class's own kind, so a part counts as
  /// family with itself; returns false for the six Fine kinds.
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
    // Kinds not listed above, such as the Useless and Void kinds, land here and are not family.
    default:
      return false;
    }
  }
}

public class GearPart_NormalMediumHalf : GearPart_Half {

  public GearPart_NormalMediumHalf(Gear parentGear, int depth) : base(parentGear, depth) {
    _kind = StaticKind;
    _radiusInner = StaticRadiusInner;
    _radiusOuter = StaticRadiusOuter;
    _radiusTolerance = StaticRadiusTolerance;
    _numberOfTeeth = StaticNumberofTeeth;
  }

  public static GearPartKind StaticKind { get { return GearPartKind.NormalMediumHalf; } }
  public static float StaticRadiusInner { get { return 2.510677f; } }
  public static float StaticRadiusOuter { get { return 2.919681f; } }
  public static float StaticRadiusTolerance { get { return 0.07f; } }
  /// <summary>
  /// Twice the small half's twelve teeth, on a band of nearly the same width.
  /// </summary>
  public static int StaticNumberofTeeth { get { return 24; } }

  /// <summary>
  /// Uses the same grouping as the small Normal half: Normal kinds give true, while Fine and
  /// unlisted kinds give false.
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

public class GearPart_FineSmallHalf : GearPart_Half {

  public GearPart_FineSmallHalf(Gear parentGear, int depth) : base(parentGear, depth) {
    _kind = StaticKind;
    _radiusInner = StaticRadiusInner;
    _radiusOuter = StaticRadiusOuter;
    _radiusTolerance = StaticRadiusTolerance;
    _numberOfTeeth = StaticNumberofTeeth;
  }

  public static GearPartKind StaticKind { get { return GearPartKind.FineSmallHalf; } }
  public static float StaticRadiusInner { get { return 1.259427f; } }
  public static float StaticRadiusOuter { get { return 1.460431f; } }
  /// <summary>
  /// The tolerance is 0.06 here, against 0.07 for the Normal halves.
  /// </summary>
  public static float StaticRadiusTolerance { get { return 0.06f; } }
  public static int StaticNumberofTeeth { get { return 24; } }

  /// <summary>
  /// Mirror of the Normal halves: the six Fine kinds answer true, while the six Normal kinds and
  /// any unlisted kind answer false.
  /// </summary>
  public override bool IsFamily(GearPart part) {
    switch (part.Kind) {
    case GearPartKind.NormalSmall:
    case GearPartKind.NormalMedium:
    case GearPartKind.NormalLarge:
    case GearPartKind.NormalHuge:
    case GearPartKind.NormalSmallHalf:
    case GearPartKind.NormalMediumHalf:
      return false;
    case GearPartKind.FineSmall:
    case GearPartKind.FineMedium:
    case GearPartKind.FineLarge:
    case GearPartKind.FineHuge:
    case GearPartKind.FineSmallHalf:
    case GearPartKind.FineMediumHalf:
      return true;
    default:
      return false;
    }
  }
}

public class GearPart_FineMediumHalf : GearPart_Half {

  public GearPart_FineMediumHalf(Gear parentGear, int depth) : base(parentGear, depth) {
    _kind = StaticKind;
    _radiusInner = StaticRadiusInner;
    _radiusOuter = StaticRadiusOuter;
    _radiusTolerance = StaticRadiusTolerance;
    _numberOfTeeth = StaticNumberofTeeth;
  }

  public static GearPartKind StaticKind { get { return GearPartKind.FineMediumHalf; } }
  public static float StaticRadiusInner { get { return 2.607144f; } }
  public static float StaticRadiusOuter { get { return 2.807894f; } }
  public static float StaticRadiusTolerance { get { return 0.06f; } }
  /// <summary>
  /// 48 teeth, which is twice the Fine small half's 24 and twice the Normal medium half's 24 at a
  /// similar radius.
  /// </summary>
  public static int StaticNumberofTeeth { get { return 48; } }

  /// <summary>
  /// Fine kinds give true, Normal and unlisted kinds give false, as in the Fine small half.
  /// </summary>
  public override bool IsFamily(GearPart part) {
    switch (part.Kind) {
    case GearPartKind.NormalSmall:
    case GearPartKind.NormalMedium:
    case GearPartKind.NormalLarge:
    case GearPartKind.NormalHuge:
    case GearPartKind.NormalSmallHalf:
    case GearPartKind.NormalMediumHalf:
      return false;
    case GearPartKind.FineSmall:
    case GearPartKind.FineMedium:
    case GearPartKind.FineLarge:
    case GearPartKind.FineHuge:
    case GearPartKind.FineSmallHalf:
    case GearPartKind.FineMediumHalf:
      return true;
    default:
      return false;
    }
  }
}
