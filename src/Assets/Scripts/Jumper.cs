/*
 * A three-lamp signal whose Kind is a bit mask over red, yellow and green. Each set bit lights
 * that colour's light child and hides its dark child, and each clear bit does the reverse.
 * Initialize finds the six children and resets Kind to green.
 */
using UnityEngine;
using System.Collections;

public class Jumper : Part {

  private GameObject _lightRed;
  private GameObject _lightYellow;
  private GameObject _lightGreen;
  private GameObject _darkRed;
  private GameObject _darkYellow;
  private GameObject _darkGreen;

  public Jumper() {
  }

  /// <summary>
  /// The bit values are 1, 2 and 4, so a Kind of 5 lights red and green and leaves yellow dark.
  /// </summary>
  public static readonly uint Red = 1 << 0;
  public static readonly uint Yellow = 1 << 1;
  public static readonly uint Green = 1 << 2;

  /// <summary>
  /// This initializer bypasses the setter, so no light changes until Initialize or DecodeFrom
  /// assigns Kind.
  /// </summary>
  private uint _kind = Green;

  public uint Kind {
    get { return _kind; }
    set {
      _kind = value;
      SetSignalLight();
    }
  }

  private void SetSignalLight() {
    _lightRed.SetActiveRecursively(Red == (Kind & Red));
    _darkRed.SetActiveRecursively(!(Red == (Kind & Red)));
    _lightYellow.SetActiveRecursively(Yellow == (Kind & Yellow));
    _darkYellow.SetActiveRecursively(!(Yellow == (Kind & Yellow)));
    _lightGreen.SetActiveRecursively(Green == (Kind & Green));
    _darkGreen.SetActiveRecursively(!(Green == (Kind & Green)));
  }

  public override void Initialize() {
    base.Initialize();
    this.Rotation = 180;
    _lightRed = transform.Find("red").Find("light").gameObject;
    _lightYellow = transform.Find("yellow").Find("light").gameObject;
    _lightGreen = transform.Find("green").Find("light").gameObject;
    _darkRed = transform.Find("red").Find("dark").gameObject;
    _darkYellow = transform.Find("yellow").Find("dark").gameObject;
    _darkGreen = transform.Find("green").Find("dark").gameObject;
    this.Kind = Green;
  }

  public override void DecodeFrom(Hashtable ht) {
    base.DecodeFrom(ht);
    // This assignment goes through the setter, so Initialize must already have found the light
    // children.
    this.Kind = System.Convert.ToUInt32(ht["Kind"]);
  }

  public override void EncodeTo(Hashtable ht) {
    base.EncodeTo(ht);
    ht.Add("Kind", Kind);
  }

  public override bool IsIncluded(Vector2 v, int depth) {
    return false;
  }

  public override string ToString() { return "Jumper"; }
}
