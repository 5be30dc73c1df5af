/*
 * Base for every board piece: it maps board state onto the transform and serializes it to a
 * Hashtable. A 2D position is stored in local x and z. Depth sets local y as DepthGap × Depth +
 * OffsetZ, and Rotation sets the local Y Euler angle. DecodeFrom sets OffsetZ before Depth, so the
 * height is computed from the loaded offset. Subclasses override the virtual setters, DecodeFrom,
 * EncodeTo and GetHighestDepth, and must implement IsIncluded as the hit test for a board point at
 * a given depth.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 시계부품
/// </summary>
public abstract class Part : MonoBehaviour
{
    /// <summary>
    /// These give the range used by CountOfDepths, 0 to 5 for 6 levels. The Depth setter does not
    /// clamp values to this range.
    /// </summary>
    public static readonly int MinDepth = 0;
    public static readonly int MaxDepth = 5;

    /// <summary>
    /// The gap is shared by all parts, and changing it moves only parts whose Depth or OffsetZ is
    /// set afterwards.
    /// </summary>
    private static float _depthGap = 3.0f;
    public static float DepthGap
    {
        get { return _depthGap; }
        set { _depthGap = value; }
    }

    public static int CountOfDepths
    {
        get { return MaxDepth - MinDepth + 1; }
    }

    private float _offsetZ = 0;

    /// <summary>
    /// The board's second coordinate is stored in local z, because local y is reserved for depth.
    /// </summary>
    public virtual Vector2 Position2D
    {
        get { return new Vector2(transform.localPosition.x, transform.localPosition.z); }
        set
        {
            Vector3 v = transform.localPosition;
            v.x = value.x;
            v.z = value.y;
            transform.localPosition = v;
        }
    }
    public float OffsetZ
    {
        get { return _offsetZ; }
        set
        {
            _offsetZ = value;
            // Re-assigning the current depth recomputes local y at once with the new offset.
            Depth = _depth;
        }
    }
    public Vector3 LocalPosition3D
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }
    public Quaternion LocalRotation3D
    {
        get { return transform.localRotation; }
        set { transform.localRotation = value; }
    }
    public Vector3 LocalScale3D
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }
    private int _depth = 0;
    public virtual int Depth
    {
        get { return _depth; }
        set
        {
            _depth = value;
            Vector3 v = transform.localPosition;
            // For example, a DepthGap of 3, a depth of 2 and an OffsetZ of 0.5 give a local y of
            // 6.5.
            v.y = DepthGap * value + OffsetZ;
            transform.localPosition = v;
        }
    }
    protected float _rotation = 0;
    public virtual float Rotation
    {
        get { return _rotation; }
        set
        {
            _rotation = value;
            // Float % keeps the sign: 370 becomes 10, while −30 stays −30. The x and z Euler
            // angles are copied from the current rotation, so only yaw changes.
            _rotation %= 360;
            Vector3 v = transform.localRotation.eulerAngles;
            v.y = _rotation;
            transform.localEulerAngles = v;
        }
    }
    bool _isLocked = false;
    public virtual bool IsLocked
    {
        get { return _isLocked; }
        set { _isLocked = value; }
    }
    bool _isSelected = false;
    public bool IsSelected
    {
        get { return _isSelected; }
        set { _isSelected = value; }
    }
    protected virtual void Awake() { }
    protected virtual void Start() { }
    protected virtual void Update() { }
    public virtual void Initialize() { }
    public virtual void DecodeFrom(Hashtable ht)
    {
        // A missing position key reads as 0. OffsetZ is assigned before Depth, so the final height
        // uses the loaded offset.
        Position2D = new Vector2(System.Convert.ToSingle(ht["Position.x"]), System.Convert.ToSingle(ht["Position.y"]));
        // Absent optional keys default to 0 or false, which matches EncodeTo omitting them at
        // those values.
        OffsetZ = ht.ContainsKey("OffsetZ") ? System.Convert.ToSingle(ht["OffsetZ"]) : 0;
        Depth = System.Convert.ToInt32(ht["Depth"]);
        Rotation = System.Convert.ToSingle(ht["Rotation"]);
        IsSelected = ht.ContainsKey("IsSelected") ? System.Convert.ToBoolean(ht["IsSelected"]) : false;
        IsLocked = ht.ContainsKey("IsLocked") ? System.Convert.ToBoolean(ht["IsLocked"]) : false;
    }

    /// <summary>
    /// 객체정보를 조각을 가진 해쉬테이블로 변환
    /// </summary>
    public virtual void EncodeTo(Hashtable ht)
    {
        ht.Add("Position.x", Position2D.x);
        ht.Add("Position.y", Position2D.y);
        // OffsetZ, IsSelected and IsLocked are written only when they differ from their defaults,
        // which keeps encoded tables short.
        if (OffsetZ != 0)
            ht.Add("OffsetZ", OffsetZ);
        ht.Add("Depth", Depth);
        ht.Add("Rotation", Rotation);
        if (IsSelected == true)
            ht.Add("IsSelected", IsSelected);
        if (IsLocked == true)
            ht.Add("IsLocked", IsLocked);
    }

    /// <summary>
    /// Make this component near by screen
    /// This function can prevent distant this component from screen.
    /// </summary>
    public void PlaceAtDepth()
    {
        // Unlike the Depth setter, this sets world-space y and leaves out OffsetZ. For example, a
        // depth of 2 with a gap of 3 gives a world y of 6 whatever the parent's height.
        Vector3 pos = transform.position;
        pos.y = DepthGap * _depth;
        transform.position = pos;
    }

    /// <summary>
    /// draw box when this part is selected
    /// </summary>
    public virtual void DrawSelectedBox()
    {
        Collider col = null;
        // The part's own collider is used first, then the collider of a child named "collider"; if
        // neither exists, nothing is drawn.
        if (!(col = gameObject.collider))
        {
            Transform colliderChild = transform.FindChild("collider");
            if (!colliderChild)
                return;
            if (!(col = colliderChild.gameObject.collider))
                return;
        }

        var bounds = col.bounds;
        Color c = IsLocked ? Color.gray : Color.magenta;

        // The rectangle covers the collider's footprint in the x–z plane; its width and depth are
        // twice the extents.
        Rect r = new Rect(bounds.min.x, bounds.min.z, bounds.extents.x * 2, bounds.extents.z * 2);
        // The bottom outline sits 0.05 below the collider so it is not hidden inside the mesh.
        float y1 = bounds.min.y - 0.05f;
        // Each corner gets 0.7-long marks along x and z and a 0.35-high upright tick, giving
        // corner brackets instead of a full box.
        Utilities.Draw3DLine(new Vector3(r.xMin, y1, r.yMin), new Vector3(r.xMin + 0.7f, y1, r.yMin), c);
        Utilities.Draw3DLine(new Vector3(r.xMax - 0.7f, y1, r.yMin), new Vector3(r.xMax, y1, r.yMin), c);
        Utilities.Draw3DLine(new Vector3(r.xMin, y1, r.yMin), new Vector3(r.xMin, y1 + 0.35f, r.yMin), c);
        Utilities.Draw3DLine(new Vector3(r.xMin, y1, r.yMax), new Vector3(r.xMin + 0.7f, y1, r.yMax), c);
        Utilities.Draw3DLine(new Vector3(r.xMax - 0.7f, y1, r.yMax), new Vector3(r.xMax, y1, r.yMax), c);
        Utilities.Draw3DLine(new Vector3(r.xMin, y1, r.yMax), new Vector3(r.xMin, y1 + 0.35f, r.yMax), c);

        Utilities.Draw3DLine(new Vector3(r.xMin, y1, r.yMin), new Vector3(r.xMin, y1, r.yMin + 0.7f), c);
        Utilities.Draw3DLine(new Vector3(r.xMin, y1, r.yMax - 0.7f), new Vector3(r.xMin, y1, r.yMax), c);
        Utilities.Draw3DLine(new Vector3(r.xMax, y1, r.yMax), new Vector3(r.xMax, y1 + 0.35f, r.yMax), c);
        Utilities.Draw3DLine(new Vector3(r.xMax, y1, r.yMin), new Vector3(r.xMax, y1, r.yMin + 0.7f), c);
        Utilities.Draw3DLine(new Vector3(r.xMax, y1, r.yMax - 0.7f), new Vector3(r.xMax, y1, r.yMax), c);
        Utilities.Draw3DLine(new Vector3(r.xMax, y1, r.yMin), new Vector3(r.xMax, y1 + 0.35f, r.yMin), c);

        Rect r2 = r;
        // The top layer mirrors the bottom at 0.05 above the collider, with its upright ticks
        // pointing down.
        float y2 = bounds.max.y + 0.05f;
        Utilities.Draw3DLine(new Vector3(r2.xMin, y2, r2.yMin), new Vector3(r2.xMin + 0.7f, y2, r2.yMin), c);
        Utilities.Draw3DLine(new Vector3(r2.xMax - 0.7f, y2, r2.yMin), new Vector3(r2.xMax, y2, r2.yMin), c);
        Utilities.Draw3DLine(new Vector3(r2.xMin, y2, r2.yMin), new Vector3(r2.xMin, y2 - 0.35f, r2.yMin), c);
        Utilities.Draw3DLine(new Vector3(r2.xMin, y2, r2.yMax), new Vector3(r2.xMin + 0.7f, y2, r2.yMax), c);
        Utilities.Draw3DLine(new Vector3(r2.xMax - 0.7f, y2, r2.yMax), new Vector3(r2.xMax, y2, r2.yMax), c);
        Utilities.Draw3DLine(new Vector3(r2.xMin, y2, r2.yMax), new Vector3(r2.xMin, y2 - 0.35f, r2.yMax), c);

        Utilities.Draw3DLine(new Vector3(r2.xMin, y2, r2.yMin), new Vector3(r2.xMin, y2, r2.yMin + 0.7f), c);
        Utilities.Draw3DLine(new Vector3(r2.xMin, y2, r2.yMax - 0.7f), new Vector3(r2.xMin, y2, r2.yMax), c);
        Utilities.Draw3DLine(new Vector3(r2.xMax, y2, r2.yMax), new Vector3(r2.xMax, y2 - 0.35f, r2.yMax), c);
        Utilities.Draw3DLine(new Vector3(r2.xMax, y2, r2.yMin), new Vector3(r2.xMax, y2, r2.yMin + 0.7f), c);
        Utilities.Draw3DLine(new Vector3(r2.xMax, y2, r2.yMax - 0.7f), new Vector3(r2.xMax, y2, r2.yMax), c);
        Utilities.Draw3DLine(new Vector3(r2.xMax, y2, r2.yMin), new Vector3(r2.xMax, y2 - 0.35f, r2.yMin), c);
    }

    /// <summary>
    /// 격자 간격에 맞춰 정렬
    /// </summary>
    public void ApplySnap(float snap)
    {
        Vector2 pos = Position2D;
        // Each axis is rounded to the nearest multiple of snap: with x = 1.3 and snap = 0.5,
        // Round(2.6) = 3, giving 1.5. Snap must be non-zero.
        pos.x = Mathf.Round(pos.x / snap) * snap;
        pos.y = Mathf.Round(pos.y / snap) * snap;
        Position2D = pos;
    }

    /// <summary>
    /// 좌표는 그대로에 각도만 랜덤으로 설정
    /// </summary>
    public virtual void RandomRotate()
    {
        // Range with float bounds can return 360, which the Rotation setter reduces to 0.
        Rotation = Random.Range(0f, 360f);
    }

    /// <summary>
    /// 가장 높은 depth 리턴
    /// </summary>
    public virtual int GetHighestDepth()
    {
        // The base part occupies only its own depth. Parts that span several depths override this;
        // for example, Pivot adds its slot count.
        return Depth;
    }

    /// <summary>
    /// override String
    /// </summary>
    public override string ToString()
    {
        return "Part";
    }


    /// <summary>
    /// 해당 위치에 이 파트가 포함되는지의 여부
    /// </summary>
    public abstract bool IsIncluded(Vector2 v, int depth);
}
