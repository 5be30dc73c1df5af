/*
 * Keeps the list of GameObjects placed on a stage and works on it for both editor and player.
 * Objects are created from Resources prefabs, named after the prefab and serialized to a JSON
 * table; that JSON is both what callers store and the snapshot kept on the undo and redo stacks.
 * Every reload through SetHashtableOfObjects rebuilds all objects and then recomputes gear links
 * with CalcRelationShipOfGears, which also reallocates referees. Editor edits mostly touch
 * selected, unlocked parts, picking helpers find the nearest active part within a radius, and
 * player helpers raycast depth planes, test pivot slots and switch springs, referees, animations
 * and lamps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 게임과 에디터가 함께 쓰는 모델 (싱글톤)
/// 이 파일: 스테이지에 놓인 객체들 - 생성, 선택, Undo/Redo, 기어의 관계, 그리기, 플레이어 보조
/// 객체 JSON: {"Count": n, "OBJ<i>": {"PrefabName": ..., 부품의 EncodeTo 키들}}
/// </summary>
public partial class PuzzleModel
{
    /// <summary>
    /// Order matters: its indexes become the OBJ&lt;i&gt; keys in the JSON, and ReplaceObject swaps
    /// an entry in place to keep that order.
    /// </summary>
    private List<GameObject> _objects = new List<GameObject>();     // 스테이지에 놓인 객체들
    /// <summary>
    /// Each entry is a full GetJsonOfObjects snapshot, the newest at the end.
    /// </summary>
    private List<string> _undos = new List<string>();               // 변경 전의 객체 JSON
    private List<string> _redos = new List<string>();
    /// <summary>
    /// Non-null only between PushUndo and the next cancel, so a cancelled push can bring the redo
    /// history back.
    /// </summary>
    private List<string> _redosBeforePush = null;                   // PushUndo가 비운 Redo (CancelPushUndo에서 되돌림)
    /// <summary>
    /// Once the stack exceeds this, the oldest snapshot is dropped first.
    /// </summary>
    private static readonly int MaxUndo = 100;

    /// <summary>
    /// Every object in the list is expected to carry a Part component; the helpers below call
    /// members on this result without checking it.
    /// </summary>
    private static Part _Part(GameObject obj)
    {
        return obj.GetComponent<Part>();
    }

    #region 생성, 삭제, JSON
    /// <summary> 새 스테이지: 객체, Undo, 스테이지 정보를 모두 비운다 </summary>
    public void New()
    {
        // Objects are cleared before undo, so stale snapshots cannot restore objects into the new
        // stage.
        this.RemoveAllObjects();
        this.InitializeUndo();
        this.CurrentStage = new PuzzleStage();
        this.CurrentGroupTitle = string.Empty;
    }

    /// <summary> Resources/Prefabs/(prefabName) 을 복제하고 부품을 초기화한다. addToObjects이면 스테이지 객체로 등록 </summary>
    public GameObject InstantiateObject(string prefabName, bool addToObjects)
    {
        // On a missing prefab the method sets Message for the UI and returns null instead of
        // throwing; callers check the result.
        GameObject prefab = Resources.Load("Prefabs/" + prefabName, typeof(GameObject)) as GameObject;
        if (!prefab)
        {
            this.Message = "[" + prefabName + "] 프리팹이 없습니다.";
            return null;
        }

        GameObject obj = (GameObject)UnityEngine.Object.Instantiate(prefab);
        // Unity appends "(Clone)" to instantiated names, so the name is reset to the bare prefab
        // name that the JSON and sibling or material lookups depend on.
        obj.name = prefabName;      // 저장할 때 PrefabName, Gear.Initialize는 이름을 해석한다
        _Part(obj).Initialize();
        // The shadow toggle drives both casting and receiving, applied to every child renderer.
        this.ChangeShadow(obj, this.ShowShadow, this.ShowShadow);
        if (addToObjects)
            _objects.Add(obj);
        return obj;
    }

    /// <summary> 에디터: 현재 위치, 깊이에 부품을 놓는다 </summary>
    public GameObject AddObject(string prefabName, Vector2 position, int depth, bool pushUndo)
    {
        // The snapshot is taken before the object exists, so undo returns to the stage without it.
        if (pushUndo)
            this.PushUndo();

        GameObject obj = this.InstantiateObject(prefabName, true);
        if (!obj)
        {
            // When creation fails nothing changed, so the pushed snapshot is withdrawn and the
            // redo history restored.
            if (pushUndo)
                this.CancelPushUndo();
            return null;
        }

        Part part = _Part(obj);
        part.Position2D = position;
        part.Depth = depth;
        return obj;
    }

    public void RemoveAllObjects()
    {
        foreach (GameObject obj in _objects)
        {
            // An entry may already be destroyed, which Unity's overloaded truth test reports as
            // false.
            if (obj)
                UnityEngine.Object.Destroy(obj);
        }
        _objects.Clear();
    }

    public string GetJsonOfObjects()
    {
        Hashtable ht = new Hashtable();
        // The post-increment makes keys OBJ0 to OBJ(n-1), and after the loop i equals the object
        // count stored under "Count".
        int i = 0;
        foreach (GameObject obj in _objects)
        {
            Hashtable htObject = new Hashtable();
            htObject.Add("PrefabName", obj.name);
            _Part(obj).EncodeTo(htObject);
            ht.Add("OBJ" + i++, htObject);
        }
        ht.Add("Count", i);
        return MiniJSON.JsonEncode(ht);
    }

    public void SetJsonOfObjects(string json)
    {
        this.SetHashtableOfObjects(MiniJSON.JsonDecode(json) as Hashtable);
    }

    /// <summary> 객체들을 모두 지우고 해쉬테이블의 객체들로 다시 만든 뒤 기어의 관계를 계산한다 </summary>
    public void SetHashtableOfObjects(Hashtable ht)
    {
        this.RemoveAllObjects();
        // A null table or one without "Count" gives zero, so the call just clears the stage.
        int count = (ht != null && ht.ContainsKey("Count")) ? Convert.ToInt32(ht["Count"]) : 0;
        for (int i = 0; i < count; i++)
        {
            Hashtable htObject = ht["OBJ" + i] as Hashtable;
            // Missing or malformed entries, and prefabs that fail to load, are skipped, so the
            // rebuilt list can be shorter than Count.
            if (htObject == null)
                continue;
            GameObject obj = this.InstantiateObject(Convert.ToString(htObject["PrefabName"]), true);
            if (obj)
                _Part(obj).DecodeFrom(htObject);
        }
        // Links are recomputed only after every object exists, since a gear can link to one that
        // comes later in the list.
        this.CalcRelationShipOfGears();
    }

    /// <summary> 같은 자리에 다른 프리팹으로 바꾼다. allState이면 부품의 모든 값을, 아니면 위치, 깊이, 회전, 선택, 잠김만 옮긴다 </summary>
    private GameObject ReplaceObject(GameObject obj, string prefabName, bool allState)
    {
        int index = _objects.IndexOf(obj);
        // Returns null if the object is not on the stage, already uses this prefab, or the new
        // prefab fails to load.
        GameObject newObj = (index < 0 || prefabName == obj.name) ? null : this.InstantiateObject(prefabName, false);
        if (!newObj)
            return null;

        Part from = _Part(obj), to = _Part(newObj);
        if (allState)
        {
            // With allState the full EncodeTo/DecodeFrom round trip copies everything the old part
            // saves, as a reload would.
            Hashtable ht = new Hashtable();
            from.EncodeTo(ht);
            to.DecodeFrom(ht);
        }
        else
        {
            to.Position2D = from.Position2D;
            to.OffsetZ = from.OffsetZ;
            to.Depth = from.Depth;
            to.Rotation = from.Rotation;
            to.IsSelected = from.IsSelected;
            to.IsLocked = from.IsLocked;
            // EasyLevel is carried over only when both old and new objects are gears.
            if (from is Gear && to is Gear)
                (to as Gear).EasyLevel = (from as Gear).EasyLevel;
        }

        // The new object takes the same index, so list order and JSON keys are kept.
        _objects[index] = newObj;
        UnityEngine.Object.Destroy(obj);
        // The replacement may have different teeth or size, so every link is recomputed.
        this.CalcRelationShipOfGears();
        return newObj;
    }
    #endregion

    #region Undo, Redo
    public void InitializeUndo()
    {
        _undos.Clear();
        _redos.Clear();
        _redosBeforePush = null;
    }

    /// <summary> 변경하기 전에 호출: 지금의 객체들을 Undo에 쌓고 Redo는 비운다 </summary>
    public void PushUndo()
    {
        _undos.Add(this.GetJsonOfObjects());
        // For example the 101st push removes the first snapshot, keeping 100.
        if (MaxUndo < _undos.Count)
            _undos.RemoveAt(0);
        // Any new change makes the old redo history invalid, but it is kept aside so
        // CancelPushUndo can bring it back.
        _redosBeforePush = _redos;
        _redos = new List<string>();
    }

    /// <summary> 변경이 없었을 때: 마지막 PushUndo를 없던 일로 한다 </summary>
    public void CancelPushUndo()
    {
        // Only removes the snapshot; the current objects are left as they are, since nothing
        // changed.
        if (0 < _undos.Count)
            _undos.RemoveAt(_undos.Count - 1);
        if (_redosBeforePush != null)
            _redos = _redosBeforePush;
        _redosBeforePush = null;
    }

    /// <summary> 마지막 PushUndo 때의 객체들로 되돌리되 Redo에는 남기지 않는다 (플레이 후 에디터로 돌아올 때) </summary>
    public void CancelPushUndoNoRedo()
    {
        if (0 == _undos.Count)
            return;
        // Reloads the state saved by the last PushUndo, so the redo list cleared by that push
        // stays empty.
        string json = _undos[_undos.Count - 1];
        _undos.RemoveAt(_undos.Count - 1);
        _redosBeforePush = null;
        this.SetJsonOfObjects(json);
    }

    public bool CanUndo()
    {
        return 0 < _undos.Count;
    }

    public bool CanRedo()
    {
        return 0 < _redos.Count;
    }

    public void Undo()
    {
        if (!this.CanUndo())
            return;
        // The present state goes onto the redo stack before the snapshot is restored, so Redo can
        // return to it.
        _redos.Add(this.GetJsonOfObjects());
        string json = _undos[_undos.Count - 1];
        _undos.RemoveAt(_undos.Count - 1);
        this.SetJsonOfObjects(json);
    }

    public void Redo()
    {
        if (!this.CanRedo())
            return;
        // Mirror of Undo: the present state goes back onto the undo stack before the redo snapshot
        // is loaded.
        _undos.Add(this.GetJsonOfObjects());
        string json = _redos[_redos.Count - 1];
        _redos.RemoveAt(_redos.Count - 1);
        this.SetJsonOfObjects(json);
    }
    #endregion

    #region 선택, 편집 (에디터)
    public GameObject GetSelectedObject()
    {
        // Returns only the first selected object in list order, or null when nothing is selected.
        foreach (GameObject obj in _objects)
        {
            if (_Part(obj).IsSelected)
                return obj;
        }
        return null;
    }

    public GameObject[] GetSelectedAllObjects()
    {
        return _objects.FindAll(o => _Part(o).IsSelected).ToArray();
    }

    public int GetCountOfObjects()
    {
        return _objects.Count;
    }

    public int GetCountOfSelectedObjects()
    {
        return _objects.FindAll(o => _Part(o).IsSelected).Count;
    }

    public bool ContainsToObjects(GameObject obj)
    {
        return _objects.Contains(obj);
    }

    public void SelectAllObjects()
    {
        // Only active objects end up selected, so objects hidden by depth filtering are left
        // unselected.
        foreach (GameObject obj in _objects)
            _Part(obj).IsSelected = obj.active;
    }

    public void UnselectAllObjects()
    {
        foreach (GameObject obj in _objects)
            _Part(obj).IsSelected = false;
    }

    /// <summary> 선택되고 잠기지 않은 부품들 </summary>
    private List<Part> _SelectedUnlockedParts()
    {
        // Locked parts are left out, so moving, rotating, deleting, snapping and depth shifts skip
        // them while they stay selected.
        List<Part> parts = new List<Part>();
        foreach (GameObject obj in _objects)
        {
            Part part = _Part(obj);
            if (part.IsSelected && !part.IsLocked)
                parts.Add(part);
        }
        return parts;
    }

    public void RemoveSelectedObjects()
    {
        foreach (Part part in _SelectedUnlockedParts())
        {
            // Removed from the list before Destroy, and a gear is detached first so neighbouring
            // gears lose their links to it.
            _objects.Remove(part.gameObject);
            if (part is Gear)
                (part as Gear).Detach();
            UnityEngine.Object.Destroy(part.gameObject);
        }
    }

    public void MoveSelectedObjects(Vector2 delta)
    {
        foreach (Part part in _SelectedUnlockedParts())
            part.Position2D += delta;
    }

    public void RotateSelectedObjects(float degree)
    {
        foreach (Part part in _SelectedUnlockedParts())
            part.Rotation += degree;
    }

    /// <summary> 깊이를 옮긴다. 부품의 모든 층이 Part.MinDepth ~ Part.MaxDepth 안에 있을 때만 </summary>
    public void OffsetDepthOfSelectedObjects(int offset)
    {
        foreach (Part part in _SelectedUnlockedParts())
        {
            int depth = part.Depth + offset;
            // The whole stack must stay in range: the new top is depth plus the part's height
            // above its base, so a part with base 1 and top 3 shifted by +2 has base 3 and top 5,
            // and is moved only if 5 is within MaxDepth.
            if (Part.MinDepth <= depth && depth + part.GetHighestDepth() - part.Depth <= Part.MaxDepth)
                part.Depth = depth;
        }
    }

    public void ApplySnapToSelectedObjects()
    {
        foreach (Part part in _SelectedUnlockedParts())
            part.ApplySnap(this.CurrentStage.GridAndSnap);
    }

    public void SetLockOfSelectedGears(bool isLocked)
    {
        // Applies to every selected object, gear or not, and ignores the current lock state.
        foreach (GameObject obj in this.GetSelectedAllObjects())
            _Part(obj).IsLocked = isLocked;
    }

    public void SetEasyLevelOfSelectedGears(int easyLevel)
    {
        foreach (GameObject obj in this.GetSelectedAllObjects())
        {
            Gear gear = obj.GetComponent<Gear>();
            // Non-gear objects in the selection are skipped; the int is cast straight to uint.
            if (gear)
                gear.EasyLevel = (uint)easyLevel;
        }
    }

    /// <summary> 부품을 같은 계열의 이웃 프리팹(PuzzleManagerCaptions.ShiftSubfix)으로 바꾼다 </summary>
    public bool ChangePartToSiblingPart(GameObject obj, int offset)
    {
        string sibling = PuzzleManagerCaptions.ShiftSubfix(obj.name, offset);
        // Returns false when there is no sibling name or the replacement fails; only placement,
        // rotation, selection, lock and easy level carry over.
        return !string.IsNullOrEmpty(sibling) && null != this.ReplaceObject(obj, sibling, false);
    }

    /// <summary> 프리팹 이름의 마지막 "_재질" 을 바꾼다. 재질이 PuzzleManagerCaptions.Materials 에 없으면 그대로 </summary>
    public string ChangeMaterialName(string prefabName, string material)
    {
        int index = prefabName.LastIndexOf('_');
        string[] materials = PuzzleManagerCaptions.Materials;
        // For example, if "Mobile" is listed in Materials, "Foo_Mobile" with "PC" becomes
        // "Foo_PC"; without an underscore or a listed suffix the name is returned unchanged.
        if (index < 0 || materials == null || Array.IndexOf(materials, prefabName.Substring(index + 1)) < 0)
            return prefabName;
        return prefabName.Substring(0, index + 1) + material;
    }

    /// <summary> 같은 부품의 다른 재질 프리팹으로 바꾼다 </summary>
    public void ChangeMaterialOfObject(GameObject obj, string material)
    {
        // When the name does not change, ReplaceObject returns null and nothing happens.
        this.ReplaceObject(obj, this.ChangeMaterialName(obj.name, material), true);
    }

    /// <summary> 피벗은 깊이에 따라 재질이 다르다: Resources/Materials/(Mobile|PC)/Pivot_(깊이) </summary>
    public void ApplyPivotMaterial(GameObject pivotObject)
    {
        // For example MaterialIndex 0 and depth 2 load "Materials/Mobile/Pivot_2"; if that asset
        // is missing the pivot keeps its material.
        string path = "Materials/" + (this.MaterialIndex == 0 ? "Mobile" : "PC") + "/Pivot_" + _Part(pivotObject).Depth;
        Material material = Resources.Load(path, typeof(Material)) as Material;
        if (material)
            _SetMaterial(pivotObject, material);
    }

    private static void _SetMaterial(GameObject obj, Material material)
    {
        Renderer r = obj.GetComponent<Renderer>();
        // The whole material array is replaced with one entry, and children get the same material
        // through recursion.
        if (r)
            r.materials = new Material[] { material };
        for (int i = 0; i < obj.transform.childCount; i++)
            _SetMaterial(obj.transform.GetChild(i).gameObject, material);
    }

    /// <summary> 놓인 객체들을 감싸는 작업영역 (기어는 반지름까지) </summary>
    public Rect CalcWorkArea()
    {
        // With nothing placed, the stage's stored work area is returned unchanged.
        if (_objects.Count == 0)
            return this.CurrentStage.WorkArea;

        float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
        foreach (GameObject obj in _objects)
        {
            Part part = _Part(obj);
            // Gears are widened by their largest radius; other parts count as a point. For example
            // a gear at (2,3) with radius 1 and a pivot at (5,0) give a Rect at (1,0) sized 4 by
            // 4.
            float r = (part is Gear) ? (part as Gear).MaxRadius() : 0f;
            xMin = Mathf.Min(xMin, part.Position2D.x - r);
            yMin = Mathf.Min(yMin, part.Position2D.y - r);
            xMax = Mathf.Max(xMax, part.Position2D.x + r);
            yMax = Mathf.Max(yMax, part.Position2D.y + r);
        }
        return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
    }

    /// <summary> 피벗에 꽂히지 않은 기어를 지운다 </summary>
    public int ClearNonePivotedObjects()
    {
        int count = 0;
        // Iterates over a copy because objects are removed from the list inside the loop.
        foreach (GameObject obj in _objects.ToArray())
        {
            Gear gear = obj.GetComponent<Gear>();
            // A gear counts as pivoted when an active pivot covering its depth lies within 0.5 of
            // its position.
            if (gear && !this.PickupPivotObjectWithRadius(gear.Position2D, gear.Depth, 0.5f))
            {
                _objects.Remove(obj);
                gear.Detach();
                UnityEngine.Object.Destroy(obj);
                count++;
            }
        }
        return count;
    }

    /// <summary> 객체 수: 전체, 기어, 일반(0), 고정, 정적(1), 쉬움(2), 아주 쉬움(3) </summary>
    public void GetKindCountsOfObject(out int allObjCount, out int allGearCount, out int normalGearCount, out int fixedGearCount, out int staticGearCount, out int easyGearCount, out int veryEasyGearCount)
    {
        allObjCount = _objects.Count;
        // Fixed gears are counted on top of their easy level, so the last five counts can add up
        // to more than allGearCount; levels above 3 only count toward allGearCount.
        allGearCount = normalGearCount = fixedGearCount = staticGearCount = easyGearCount = veryEasyGearCount = 0;
        foreach (Gear gear in _Gears(false))
        {
            allGearCount++;
            if (this.IsFixedGear(gear)) fixedGearCount++;
            switch (gear.EasyLevel)
            {
                case 0: normalGearCount++; break;
                case 1: staticGearCount++; break;
                case 2: easyGearCount++; break;
                case 3: veryEasyGearCount++; break;
            }
        }
    }

    /// <summary> 플레이어가 빼고 꽂을 수 없는 기어: 스프링, 피규어, 끼울 수 없는 피벗이나 자물쇠에 물린 기어 </summary>
    private bool IsFixedGear(Gear gear)
    {
        // Springs and figure gears are fixed whatever lies beneath them.
        if (gear is Spring || gear is FigureGear)
            return true;
        GameObject pivot = this.PickupPivotObjectWithRadius(gear.Position2D, gear.Depth, 0.5f);
        // Also fixed when no pivot is within 0.5, the pivot does not accept insertion, or a locker
        // sits within 0.5 at that depth.
        return !pivot || !pivot.GetComponent<Pivot>().IsInsertable || this.PickupLockerObjectWithRadius(gear.Position2D, gear.Depth, 0.5f);
    }

    public void SetActiveOfAllGears(bool active)
    {
        foreach (Gear gear in _Gears(false))
            gear.gameObject.SetActiveRecursively(active);
    }

    public void SetActiveOfFixedGears(bool active)
    {
        foreach (Gear gear in _Gears(false))
        {
            if (this.IsFixedGear(gear))
                gear.gameObject.SetActiveRecursively(active);
        }
    }

    public void SetActiveOfEasyGears(bool active, int easyLevel)
    {
        foreach (Gear gear in _Gears(false))
        {
            if (gear.EasyLevel == easyLevel)
                gear.gameObject.SetActiveRecursively(active);
        }
    }

    /// <summary> 보이는 깊이(ShowDepth0 ~ 5 비트)의 객체만 활성화 </summary>
    public void ApplyShowDepth(uint showDepth)
    {
        // Depth selects the bit, for example depth 2 tests 0x4; with the default 0x3f every depth
        // from 0 to 5 is shown.
        foreach (GameObject obj in _objects)
            obj.SetActiveRecursively(0 != (showDepth & (1u << _Part(obj).Depth)));
    }

    /// <summary> 램프들의 움직임을 켜고 끈다 </summary>
    public void SetLightMovement(bool isMoved)
    {
        foreach (GameObject obj in _objects)
        {
            Lamp lamp = obj.GetComponent<Lamp>();
            // Each lamp is resumed or paused; other objects are left alone.
            if (lamp && isMoved) lamp.ResumeAnimation();
            else if (lamp) lamp.PauseAnimation();
        }
    }
    #endregion

    #region 기어의 관계
    private List<Gear> _Gears(bool onlyActive)
    {
        List<Gear> gears = new List<Gear>();
        foreach (GameObject obj in _objects)
        {
            Gear gear = obj.GetComponent<Gear>();
            // With onlyActive, hidden gears are left out, so relationships and drawing ignore
            // them.
            if (gear && (!onlyActive || obj.active))
                gears.Add(gear);
        }
        return gears;
    }

    public List<IReferee> GetRefereesFromObjects()
    {
        List<IReferee> referees = new List<IReferee>();
        foreach (GameObject obj in _objects)
        {
            // Only parts that implement IReferee are collected, in list order.
            IReferee referee = _Part(obj) as IReferee;
            if (referee != null)
                referees.Add(referee);
        }
        return referees;
    }

    private void AllocateReferees()
    {
        // Each referee gets the current object list, so this runs again whenever objects are
        // rebuilt or removed.
        foreach (IReferee referee in this.GetRefereesFromObjects())
            referee.AllocateGearPart(_objects);
    }

    /// <summary>
    /// 보이는 기어들의 관계를 다시 계산: 같은 깊이에서 톱니가 닿는(바깥 반지름이 겹치는) 같은 계열의 기어 조각끼리 잇는다.
    /// 잇기만 하고 맞물림(IsFittedTeethTo)은 그리기에서 색으로 보인다. 레퍼리도 다시 할당
    /// </summary>
    public void CalcRelationShipOfGears()
    {
        // Every visible gear is detached first, so links are rebuilt from scratch and none survive
        // from a previous layout.
        List<Gear> gears = _Gears(true);
        foreach (Gear gear in gears)
            gear.Detach();

        for (int a = 0; a < gears.Count; a++)
        {
            // Each unordered pair of gears is checked once, and parts of the same gear are never
            // linked with each other.
            for (int b = a + 1; b < gears.Count; b++)
            {
                foreach (GearPart part in gears[a].GearParts)
                {
                    foreach (GearPart next in gears[b].PickupPartByRadiusOuter(part.Position2D, part.Depth, part.RadiusOuter))
                    {
                        // Parts must be of the same family and have distinct centres; parts within
                        // 0.001 of each other are not linked.
                        if (part.IsFamily(next) && 0.001f < Vector2.Distance(part.Position2D, next.Position2D))
                            part.AddNext(next);
                    }
                }
            }
        }
        // Referees are reallocated after linking, once the gear graph is complete.
        this.AllocateReferees();
    }

    /// <summary> 두 기어가 톱니가 맞물리는 거리 (공차의 가운데) </summary>
    private static float _FitDistance(GearPart a, GearPart b)
    {
        // Sum of radii plus a quarter of the summed tolerances; for example radii 2 and 3 with
        // tolerances 0.4 each give 5.2.
        return a.Radius + b.Radius + (a.RadiusTolerance + b.RadiusTolerance) * 0.25f;
    }

    /// <summary> target의 기어를 from 쪽으로 맞물리는 거리에 옮기고 톱니를 맞춘다 </summary>
    public bool FitFromOneGearPart(GearPart target, GearPart from, bool reverse = false)
    {
        Vector2 dir = target.Position2D - from.Position2D;
        // Returns false and moves nothing when the families differ or the centres coincide, since
        // there is no direction to move along.
        if (!target.IsFamily(from) || dir.magnitude < 0.001f)
            return false;

        // The whole parent gear moves, along the line from the source centre through the target's
        // current centre.
        target.ParentGear.Position2D = from.Position2D + dir.normalized * _FitDistance(target, from);
        target.FitTeethFrom(from, reverse);
        return true;
    }

    /// <summary> target의 기어를 두 기어 모두와 맞물리는 자리(두 원의 교점 중 가까운 쪽)에 옮기고 첫 기어에 톱니를 맞춘다 </summary>
    public bool FitFromTwoGearParts(GearPart target, GearPart from0, GearPart from1)
    {
        if (!target.IsFamily(from0) || !target.IsFamily(from1))
            return false;

        // Each radius is the meshing distance to one source, so the answer is where two circles
        // around the sources cross.
        float r0 = _FitDistance(target, from0), r1 = _FitDistance(target, from1);
        Vector2 d = from1.Position2D - from0.Position2D;
        float len = d.magnitude;
        // No solution when the sources coincide, are too far apart (r0 + r1 < len) or one circle
        // lies inside the other.
        if (len < 0.001f || r0 + r1 < len || len < Mathf.Abs(r0 - r1))
            return false;

        // x is the distance from from0 to the chord's foot along the line between the sources and
        // h the half-chord; for example sources 10 apart with r0 = 6 and r1 = 8 give x = 3.6 and h
        // = 4.8, so the points are (3.6, 4.8) and (3.6, -4.8) from from0.
        float x = (r0 * r0 - r1 * r1 + len * len) / (2f * len);
        // The clamp keeps rounding error from producing the square root of a tiny negative number.
        float h = Mathf.Sqrt(Mathf.Max(0f, r0 * r0 - x * x));
        Vector2 u = d / len, n = new Vector2(-u.y, u.x), m = from0.Position2D + u * x;
        Vector2 p0 = m + n * h, p1 = m - n * h, now = target.Position2D;
        // Picks the crossing closer to where the target gear is now, so it jumps as little as
        // possible.
        target.ParentGear.Position2D = (Vector2.Distance(p0, now) <= Vector2.Distance(p1, now)) ? p0 : p1;
        // Teeth are aligned only to the first source.
        target.FitTeethFrom(from0);
        return true;
    }
    #endregion

    #region 찾기
    /// <summary> v에서 radius 안에 있고 조건에 맞는 가장 가까운 활성 객체 </summary>
    private GameObject _PickupNearest(Predicate<Part> match, Vector2 v, float radius)
    {
        GameObject found = null;
        // Starts at the search radius, so nothing farther away can match.
        float min = radius;
        foreach (GameObject obj in _objects)
        {
            Part part = _Part(obj);
            float d = Vector2.Distance(v, part.Position2D);
            // Using <= lets a later object at the same distance replace an earlier one; inactive
            // objects are never picked.
            if (obj.active && d <= min && match(part))
            {
                found = obj;
                min = d;
            }
        }
        return found;
    }

    public GameObject PickupGearObject(Vector2 v, int depth)
    {
        // The radius is unlimited, so among gears covering the point at that depth the one with
        // the nearest centre wins.
        return _PickupNearest(p => p is Gear && p.IsIncluded(v, depth), v, float.MaxValue);
    }

    public GameObject PickupPivotObjectWithRadius(Vector2 v, int depth, float radius)
    {
        // A pivot covers depths from its base up to but not including base plus Size; for example
        // base 1 and Size 3 cover 1, 2 and 3.
        return _PickupNearest(p => p is Pivot && p.Depth <= depth && depth < p.Depth + (p as Pivot).Size, v, radius);
    }

    public GameObject PickupLockerObjectWithRadius(Vector2 v, int depth, float radius)
    {
        return _PickupNearest(p => p is Locker && p.Depth <= depth && depth < p.Depth + (p as Locker).Size, v, radius);
    }
    #endregion

    #region 그리기 (에디터)
    public void DrawSelectedBox()
    {
        foreach (GameObject obj in _objects)
        {
            // Hidden objects are not drawn even when selected.
            if (obj.active && _Part(obj).IsSelected)
                _Part(obj).DrawSelectedBox();
        }
    }

    public void DrawRelationship()
    {
        foreach (Gear gear in _Gears(true))
        {
            foreach (GearPart part in gear.GearParts)
                part.DrawRelationship();
        }
    }

    /// <summary> 정적, 쉬움 기어에 표시 </summary>
    public void DrawInfoMark()
    {
        foreach (Gear gear in _Gears(true))
        {
            // Level 0 gears get no mark.
            if (0 < gear.EasyLevel)
                gear.DrawEasyMark();
        }
    }
    #endregion

    #region 플레이어
    /// <summary>
    /// 사용자가 놓아야 할 기어들: 쉬움 단계 0, 또는 카드가 고정해 주지 않는 쉬움 단계(2: 쉬움 카드, 3: 아주 쉬움 카드)
    /// 고정 기어(IsFixedGear)는 빼지 않는다
    /// </summary>
    public List<GameObject> GetUserGearsOfObjectsByCard(uint card)
    {
        List<GameObject> userGears = new List<GameObject>();
        foreach (Gear gear in _Gears(false))
        {
            uint level = gear.EasyLevel;
            // Levels 2 and 3 are kept only when card < level - 1; for example card 1 keeps level 3
            // but not level 2, card 2 keeps neither, and level 1 is never kept.
            if ((level == 0 || (2 <= level && card < level - 1)) && !this.IsFixedGear(gear))
                userGears.Add(gear.gameObject);
        }
        return userGears;
    }

    public int GetHighestDepthFromAllObjects()
    {
        // Starts at 0, so an empty stage reports 0.
        int highest = 0;
        foreach (GameObject obj in _objects)
            highest = Mathf.Max(highest, _Part(obj).GetHighestDepth());
        return highest;
    }

    public void Player_AddGameObject(GameObject obj)
    {
        // Duplicates are ignored; referees are not reallocated here.
        if (!_objects.Contains(obj))
            _objects.Add(obj);
    }

    public void Player_RemoveGameObject(GameObject obj)
    {
        _objects.Remove(obj);
        // Referees hold gear parts from the object list, so they are reallocated after removal.
        this.AllocateReferees();
    }

    /// <summary> 화면 좌표 아래의 끼울 수 있는 피벗 (위 층부터) </summary>
    public GameObject Player_GetPivotFromScreenPoint(Vector3 screenPoint)
    {
        Ray ray = Camera.main.ScreenPointToRay(screenPoint);
        // Depths are scanned from the top, so a pivot on a higher layer wins over one underneath.
        for (int depth = Part.MaxDepth; Part.MinDepth <= depth; depth--)
        {
            float enter;
            // This plane is horizontal at height DepthGap × depth, the same height used for
            // insertion points below.
            Plane plane = new Plane(new Vector3(0f, 1f, 0f), -Part.DepthGap * depth);
            if (!plane.Raycast(ray, out enter))
                continue;
            Vector3 hit = ray.GetPoint(enter);
            Vector2 v = new Vector2(hit.x, hit.z);
            foreach (GameObject obj in _objects)
            {
                Pivot pivot = obj.GetComponent<Pivot>();
                // The first insertable, active pivot in list order that covers the hit point is
                // returned, not the nearest one.
                if (pivot && obj.active && pivot.IsInsertable && pivot.IsIncluded(v, depth))
                    return obj;
            }
        }
        return null;
    }

    /// <summary> 기어 조각들: v에서 (조각의 바깥 반지름 + radiusOuter) 안에 있는, depth의 조각 </summary>
    public GearPart[] Player_GetGearPartsFromRadius(Vector2 v, int depth, float radiusOuter)
    {
        List<GearPart> parts = new List<GearPart>();
        // Hidden gears are skipped; results are grouped by gear in list order.
        foreach (Gear gear in _Gears(true))
            parts.AddRange(gear.PickupPartByRadiusOuter(v, depth, radiusOuter));
        return parts.ToArray();
    }

    /// <summary> 피벗의 이 깊이에 무엇이 있는가 (피벗, 베이스 제외) </summary>
    private bool _IsOccupied(Vector2 v, int depth)
    {
        foreach (GameObject obj in _objects)
        {
            Part part = _Part(obj);
            // Pivots and bases are the stack itself, so they never count as occupying a depth.
            if (!obj.active || part is Pivot || part is Base)
                continue;
            // Also occupied when a part within 0.5 of the point spans the depth, which catches
            // stacked parts that IsIncluded misses.
            if (part.IsIncluded(v, depth) || (Vector2.Distance(v, part.Position2D) < 0.5f && part.Depth <= depth && depth <= part.GetHighestDepth()))
                return true;
        }
        return false;
    }

    private static uint _AccessOf(GearPartKind kind)
    {
        string k = kind.ToString();
        // The first word found in the kind's name decides, checked from Huge down to Tiny; a name
        // with none of them gives 0, which the caller treats as accepted by any slot.
        return k.Contains("Huge") ? PivotAccessGearPart.Huge : k.Contains("Large") ? PivotAccessGearPart.Large
             : k.Contains("Medium") ? PivotAccessGearPart.Medium : k.Contains("Small") ? PivotAccessGearPart.Small
             : k.Contains("Tiny") ? PivotAccessGearPart.Tiny : 0;
    }

    /// <summary>
    /// 기어를 피벗에 꽂을 수 있는 위치들 (아래 깊이부터). 위에서부터 빈 칸까지만 내려갈 수 있고,
    /// 기어의 모든 조각이 피벗 안의 슬롯에 들어가며 슬롯이 그 크기의 톱니를 받아야 한다
    /// </summary>
    public Vector3[] Player_GetInsertableDepthFrom(GameObject pivotObject, GameObject gripObject)
    {
        List<Vector3> result = new List<Vector3>();
        Pivot pivot = pivotObject.GetComponent<Pivot>();
        Gear gear = gripObject.GetComponent<Gear>();
        if (!pivot || !gear || !pivot.IsInsertable)
            return result.ToArray();

        // top is the pivot's highest depth; for example base 1 and Size 3 give top 3.
        int size = gear.GearParts.Length, top = pivot.Depth + pivot.Size - 1;
        // Walks down from the top and stops at the first occupied depth, because a gear cannot
        // pass through something on the pivot.
        for (int depth = top; pivot.Depth <= depth && !this._IsOccupied(pivot.Position2D, depth); depth--)
        {
            // Skips depths where the gear would stick out above the pivot; for example a 2-part
            // gear on a pivot topping at 3 can start at 2 or 1 but not at 3.
            if (top < depth + size - 1)
                continue;
            bool fits = true;
            for (int j = 0; j < size && fits; j++)
            {
                int slot = depth + j - pivot.Depth;
                uint access = _AccessOf(gear.GearParts[j].Kind);
                // Part j goes into the slot at depth + j above the pivot base; the slot must exist
                // and, when the part has a size class, accept that size in its mask.
                fits = pivot.Slots[slot] && (access == 0 || 0 != (pivot.AccessGearPart[slot] & access));
            }
            if (fits)
                result.Insert(0, new Vector3(pivot.Position2D.x, depth * Part.DepthGap, pivot.Position2D.y));
        }
        return result.ToArray();
    }

    public void Player_SetActivateAllSprings(bool active)
    {
        this.SetAllSpringActivate(active);
    }

    public void SetAllSpringActivate(bool active)
    {
        foreach (GameObject obj in _objects)
        {
            Spring spring = obj.GetComponent<Spring>();
            if (spring)
                spring.IsActivated = active;
        }
    }

    public void Player_SetActivateAllReferees(bool active)
    {
        foreach (IReferee referee in this.GetRefereesFromObjects())
        {
            if (active) referee.ResumeReferee();
            else referee.PauseReferee();
        }
    }

    public void Player_SetActivateAllAnimations(bool active)
    {
        foreach (GameObject obj in _objects)
        {
            IAnimation animation = _Part(obj) as IAnimation;
            if (animation != null && active) animation.ResumeAnimation();
            else if (animation != null) animation.PauseAnimation();
        }
    }

    /// <summary> 이 기어와 이어진 기어들의 스프링을 켜고 끈다 </summary>
    public void Player_SetActivateRootSpring(GameObject gearObject, bool active)
    {
        Gear gear = gearObject.GetComponent<Gear>();
        if (!gear || gear.GearParts.Length == 0)
            return;
        // The shared tick counter is advanced before propagation, which starts at the gear's first
        // part with no previous part.
        Spring.TickCounter++;
        gear.GearParts[0].ActivateSpringRoot(null, active);
    }

    /// <summary> 램프를 플레이 모드로 (에디터 표시용 'noshadow'를 감춘다) </summary>
    public void SetActivateLampOfObjects(bool active)
    {
        foreach (GameObject obj in _objects)
        {
            Lamp lamp = obj.GetComponent<Lamp>();
            // Lamps are switched between play mode (true) and editor display (false).
            if (lamp)
                lamp.IsClient = active;
        }
    }

    /// <summary> 객체와 자식들의 그림자 설정 </summary>
    public void ChangeShadow(GameObject obj, bool castShadows, bool receiveShadows)
    {
        Renderer r = obj.GetComponent<Renderer>();
        if (r)
        {
            // castShadows and receiveShadows are set from separate arguments, although
            // InstantiateObject passes the same value for both.
            r.castShadows = castShadows;
            r.receiveShadows = receiveShadows;
        }
        // Recurses into every child, so the whole hierarchy gets the same settings.
        for (int i = 0; i < obj.transform.childCount; i++)
            this.ChangeShadow(obj.transform.GetChild(i).gameObject, castShadows, receiveShadows);
    }
    #endregion
}
