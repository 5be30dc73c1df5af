/*
 * A light part that can glide back and forth between two positions. Color, Range and Intensity
 * read and write the Light component directly. DecodeFrom and EncodeTo store those values plus the
 * movement settings, and decoding falls back to defaults when a movement key is absent. Setting
 * StartPosition or EndPosition also caches a world position, which Update eases between each frame
 * while IsMoved is set, Duration is positive and animation is not paused.
 */
using UnityEngine;
using System.Collections;

public class Lamp : Part, IAnimation {

  public Lamp() {
  }

  /// <summary>
  /// The component is looked up on every access rather than cached.
  /// </summary>
  private Light _light {
    get {
      return gameObject.GetComponent<Light>();
    }
  }

  bool _isPausedAnimation = false;

  public void PauseAnimation() {
    _isPausedAnimation = true;
  }

  public void ResumeAnimation() {
    _isPausedAnimation = false;
  }

  private bool _isMoved;
  private Vector3 _startPosition = Vector3.zero;
  private Vector3 _endPosition = Vector3.zero;
  private float _duration = 1.0f;

  public bool IsMoved {
    get {
      return _isMoved;
    }

    set {
      _isMoved = value;
    }
  }

  public Vector3 StartPosition {
    get {
      return _startPosition;
    }

    set {
      _startPosition = value;
      // Maps level coordinates to world space: x stays, z times Part.DepthGap becomes the height,
      // and y becomes world z; for example, (2, 3, 1) becomes (2, DepthGap, 3).
      _startWorldPosition = new Vector3(_startPosition.x, _startPosition.z* Part.DepthGap, _startPosition.y);
    }
  }

  public Vector3 EndPosition {
    get {
      return _endPosition;
    }

    set {
      _endPosition = value;
      _endWorldPosition = new Vector3(_endPosition.x, _endPosition.z * Part.DepthGap, _endPosition.y);
    }
  }

  public float Duration {
    get {
      return _duration;
    }

    set {
      _duration = value;
    }
  }

  private Vector3 _startWorldPosition = Vector3.zero;
  private Vector3 _endWorldPosition = Vector3.zero;

  private float _elapsedTime;
  private int _tick;

  public bool IsClient {
    get {
      GameObject noShadow= transform.Find("noshadow").gameObject;
      // Client mode is the state in which the noshadow child is inactive.
      return !noShadow.active;
    }
    set {
      GameObject noShadow = transform.Find("noshadow").gameObject;
      noShadow.SetActiveRecursively(!value);
    }
  }

  public Color Color {
    get {
      return _light.color;
    }
    set {
      _light.color = value;
    }
  }

  public float Range {
    get {
      return _light.range;
    }
    set {
      _light.range = value;
    }
  }

  public float Intensity {
    get {
      return _light.intensity;
    }
    set {
      _light.intensity = value;
    }
  }

  public override bool IsIncluded(Vector2 v, int depth) {
    return false;
  }

  public override void DecodeFrom(Hashtable ht) {
    base.DecodeFrom(ht);
    string s = System.Convert.ToString(ht["Color"]);
    string[] rgb = s.Split(',');
    System.IFormatProvider f = System.Globalization.CultureInfo.InvariantCulture;
    // Expects "r,g,b" written with the invariant culture, which matches EncodeTo, so a decimal
    // comma from the current culture cannot split the numbers.
    Color = new Color(System.Convert.ToSingle(rgb[0], f), System.Convert.ToSingle(rgb[1], f), System.Convert.ToSingle(rgb[2], f));
    Range = System.Convert.ToSingle(ht["Range"]);
    Intensity = System.Convert.ToSingle(ht["Intensity"]);
    _isMoved = ht.ContainsKey("IsMoved") ? System.Convert.ToBoolean(ht["IsMoved"]) : false;
    // Assigned through the properties so the cached world positions are recomputed; missing keys
    // fall back to zero vectors.
    StartPosition = ht.ContainsKey("StartPosition") ? Utilities.ToVector3(ht["StartPosition"].ToString()) : Vector3.zero;
    EndPosition = ht.ContainsKey("EndPosition") ? Utilities.ToVector3(ht["EndPosition"].ToString()) : Vector3.zero;
    _duration = ht.ContainsKey("Duration") ? System.Convert.ToSingle(ht["Duration"]) : 1.0f;
  }

  public override void EncodeTo(Hashtable ht) {
    base.EncodeTo(ht);
    Color c = Color;
    System.IFormatProvider f = System.Globalization.CultureInfo.InvariantCulture;
    string color = System.Convert.ToString(c.r, f) + "," + System.Convert.ToString(c.g, f) + "," + System.Convert.ToString(c.b, f);
    ht.Add("Color", color);
    ht.Add("Range", Range);
    ht.Add("Intensity", Intensity);
    ht.Add("IsMoved", _isMoved);
    ht.Add("StartPosition", Utilities.FromVector3(StartPosition));
    ht.Add("EndPosition", Utilities.FromVector3(EndPosition));
    ht.Add("Duration", _duration);
  }

  protected override void Update() {
    if (_isMoved && 0 < _duration && !_isPausedAnimation) {
      // Each time the elapsed time reaches Duration, it restarts and the tick flips the direction:
      // even ticks ease from start to end, odd ticks from end to start.
      if (_duration <= _elapsedTime) {
        _elapsedTime = 0;
        _tick++;
      }
      if (_tick % 2 == 0) {
        transform.position = EaseVector3.InOut(_startWorldPosition, _endWorldPosition, _duration, _elapsedTime);
      } else {
        transform.position = EaseVector3.InOut(_endWorldPosition, _startWorldPosition, _duration, _elapsedTime);
      }
      // The time is added after positioning, so each leg begins exactly at its start point.
      _elapsedTime += Time.deltaTime;
    }
  }
}
