/*
 * A round part whose hit test covers Size depth levels from its own Depth, within a radius of
 * 0.735.
 */
using UnityEngine;

public class Locker : Part {

  public static readonly float Radius = 0.735f;

  public int Size;

  public Locker() {
  }

  public override bool IsIncluded(Vector2 v, int depth) {
    return Depth <= depth && depth < Depth + Size && Vector2.Distance(v, this.Position2D) <= Radius;
  }

  public override string ToString() { return "Locker"; }
}
