/*
 * A jewelry part fills up while the gears seated on a nearby pivot keep turning, and drains when
 * they stop. AllocateGearPart binds it to the closest covering pivot and caches the gear parts
 * found at that pivot's set slots. Update then walks those slots every frame. It adds the smallest
 * turning angle to a completion angle capped at 180, or subtracts 25 degrees per second when any
 * required slot is empty, inactive, unrooted or still. Initialize must run before IsEnabled,
 * DecodeFrom or Update, since they use the child objects it looks up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Jewelry : Part, IReferee, IAnimation {

  public JewelryKind Kind;

  private GameObject _jewelry;
  private GameObject _light;

  public Jewelry() {
  }

  private Pivot _pivot;
  private GearPart[] _gearParts;

  /// <summary>
  /// For example, 90 of 180 degrees gives 0.5, and Min caps the result at 1.
  /// </summary>
  public float GetCompleteRatio() {
    return Mathf.Min(1, _completedAngle / _completedMaxAngle);
  }

  private float _completedAngle;
  private float _completedMaxAngle = 180f;

  /// <summary>
  /// Exact float equality works because Update clamps with Mathf.Min straight to
  /// _completedMaxAngle.
  /// </summary>
  public bool IsCompleted() {
    return _completedMaxAngle == _completedAngle;
  }

  private static readonly float _lossAngle = 25f;

  /// <summary>
  /// Returns the first object in list order whose Gear includes the point at the given depth, or
  /// null if none does.
  /// </summary>
  public GameObject _PickupGearObject(List<GameObject> objects, Vector2 v, int depth) {
    var found = new List<GameObject>();
    foreach (var o in objects) {
      var g = o.GetComponent<Gear>();
      if (g && g.IsIncluded(v, depth)) {
        found.Add(o);
      }
    }
    return (0 < found.Count) ? found[0] : null;
  }

  /// <summary>
  /// Picks the pivot within 0.5 units whose depth range from Depth up to Depth+Size holds this
  /// part's depth; the nearest wins, and the earlier one in the list wins on equal distance. Then,
  /// for each gear centred within 0.1 of that pivot, it stores at index i the gear part lying i
  /// levels below the pivot's depth, wherever slot i is set.
  /// </summary>
  public void AllocateGearPart(List<GameObject> objects) {
    if (null != _gearParts) {
      for (int i = 0; i < _gearParts.Length; i++) {
        _gearParts[i] = null;
      }
      _gearParts = null;
    }
    _pivot = null;
    GameObject minPivotObject = null;
    float minDistance = 0;
    foreach (var o in objects) {
      var p = o.GetComponent<Pivot>();
      if (!p) continue;
      float d = Vector2.Distance(this.Position2D, p.Position2D);
      if (p && p.Depth <= Depth && Depth < p.Depth + p.Size && d < 0.5f) {
        if (minPivotObject) {
          if (d < minDistance) {
            minPivotObject = o;
            minDistance = d;
          }
        } else {
          minPivotObject = o;
          minDistance = d;
        }
      }
    }
    if (minPivotObject) {
      _pivot = minPivotObject.GetComponent<Pivot>();
      _gearParts = new GearPart[_pivot.Size - 1];
      foreach (var o in objects) {
        var g = o.GetComponent<Gear>();
        if (g && Vector2.Distance(g.Position2D, _pivot.Position2D) < 0.1f) {
          foreach (var p in g.GearParts) {
            for (int i = 0; i < _pivot.Slots.Length - 1; i++) {
              if (_pivot.Slots[i] && p.Depth == _pivot.Depth + i) {
                _gearParts[i] = p;
              }
            }
          }
        }
      }
    }
  }

  public void PauseReferee() {
  }

  public void ResumeReferee() {
  }

  bool _isPausedAnimation = false;

  public void PauseAnimation() {
    _isPausedAnimation = true;
  }

  public void ResumeAnimation() {
    _isPausedAnimation = false;
  }

  public bool IsEnabled {
    get { return _jewelry.active; }
    set {
      if (IsEnabled != value) {
        _jewelry.SetActiveRecursively(value);
        _light.SetActiveRecursively(value);
      }
    }
  }

  public override void Initialize() {
    base.Initialize();
    RandomRotate();
    _jewelry = transform.Find("jewelry").gameObject;
    _light = transform.Find("light").gameObject;
  }

  public override void DecodeFrom(Hashtable ht) {
    base.DecodeFrom(ht);
    this.Kind = (JewelryKind)System.Convert.ToInt32(ht["Kind"]);
    this.IsEnabled = System.Convert.ToBoolean(ht["IsEnabled"]);
  }

  public override void EncodeTo(Hashtable ht) {
    base.EncodeTo(ht);
    ht.Add("Kind", (int)Kind);
    ht.Add("IsEnabled", IsEnabled);
  }

  public override bool IsIncluded(Vector2 v, int depth) {
    return false;
  }

  private void _RotateJewelry(float deltaAngle) {
    var r = _jewelry.transform.localRotation.eulerAngles;
    r.y += deltaAngle;
    _jewelry.transform.localRotation = Quaternion.Euler(r);
  }

  protected override void Update() {
    base.Update();
    if (IsEnabled && !_isPausedAnimation) {
      if (null == _gearParts) {
        return;
      }
      int movingGears = 0;
      float minAngle = 0;
      // Any required slot that is empty, inactive, unrooted or not turning drains completion and
      // ends the frame early, so progress needs every required slot to be moving.
      for (int i = 0; i < _gearParts.Length; i++) {
        var gp = _gearParts[i];
        if (_pivot.Slots[i]) {
          if (null == gp || !gp.ParentGear.gameObject.active) {
            _completedAngle = Mathf.Max(0, _completedAngle - _lossAngle * Time.deltaTime);
            return;
          }
        }
        if (!_pivot.Slots[i]) {
          continue;
        }
        Spring.TickCounter++;
        if (!gp.HasSpringRootConsideringHalfGear(null)) {
          gp.ParentGear.LastDeltaDegreeAngle = 0;
          _completedAngle = Mathf.Max(0, _completedAngle - _lossAngle * Time.deltaTime);
          return;
        }
        if (0 != gp.ParentGear.LastDeltaDegreeAngle) {
          if (0 < movingGears) {
            minAngle = Mathf.Min(minAngle, Mathf.Abs(gp.ParentGear.LastDeltaDegreeAngle));
          } else {
            minAngle = Mathf.Abs(gp.ParentGear.LastDeltaDegreeAngle);
          }
        } else {
          gp.ParentGear.LastDeltaDegreeAngle = 0;
          _completedAngle = Mathf.Max(0, _completedAngle - _lossAngle * Time.deltaTime);
          return;
        }
        movingGears++;
      }
      // The jewel spins at 45 degrees per second whenever the completion angle has changed since
      // the last full pass, or once it is full.
      if (_oldCompletedAngle != _completedAngle || _completedMaxAngle == _completedAngle) {
        _RotateJewelry(45 * Time.deltaTime);
      }
      _oldCompletedAngle = _completedAngle;
      // Example: required gears turning 3 and -2 degrees give a minAngle of 2, so 179 becomes
      // min(180, 181) = 180. With no required slots, minAngle stays 0 and nothing is gained.
      _completedAngle = Mathf.Min(_completedMaxAngle, _completedAngle + minAngle);
    }
  }

  public override string ToString() { return "Jewelry"; }

  private float _oldCompletedAngle = 0;
}
