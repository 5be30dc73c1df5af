/// <summary>
/// 게임 진행 기록 (골드, 층 권한, 스테이지별 구매/점수/골드/기어/평가 여부).
/// PuzzleModel 이 EncodeTo/DecodeFrom 으로 슬롯 파일에 저장한다.
/// </summary>
public class ClientData
{
    /// <summary>
    /// Gold is kept only in this field, XORed with the constant. Applying the same XOR in the
    /// getter gives the stored value back, so the field never holds the plain amount.
    /// </summary>
    const uint GoldMask = 0x5A3C96E1; // 메모리 변조를 막기 위해 골드는 감추어 둔다

    uint _maskedGold;
    public int CurrentFloorNumber;
    public bool IsFirst;

    System.Collections.Generic.List<int> _floorPermissions = new System.Collections.Generic.List<int>();
    System.Collections.Generic.List<string> _paidStages = new System.Collections.Generic.List<string>();
    System.Collections.Generic.Dictionary<string, uint> _stageScores = new System.Collections.Generic.Dictionary<string, uint>();
    System.Collections.Generic.Dictionary<string, uint> _stageGolds = new System.Collections.Generic.Dictionary<string, uint>();
    System.Collections.Generic.Dictionary<string, uint> _stageGears = new System.Collections.Generic.Dictionary<string, uint>();
    System.Collections.Generic.Dictionary<string, bool> _usedRateStages = new System.Collections.Generic.Dictionary<string, bool>();

    /// <summary>
    /// A new record starts from the same state as Clear: only floor 0 is open and its first stage
    /// is paid.
    /// </summary>
    public ClientData()
    {
        this.Clear();
    }

    public uint Gold
    {
        get { return this._maskedGold ^ GoldMask; }
        set { this._maskedGold = value ^ GoldMask; }
    }

    /// <summary>
    /// Read-only view of Gold; there is no setter through this name.
    /// </summary>
    public uint ProtectedGold
    {
        get { return this.Gold; }
    }

    /// <summary>
    /// 처음 시작: 로비층(0)과 그 첫 스테이지만 열려 있다.
    /// </summary>
    void Clear()
    {
        // Assigning through the Gold setter masks zero, so the raw field holds the mask itself.
        this.Gold = 0;
        this.CurrentFloorNumber = 0;
        this.IsFirst = true;
        this._floorPermissions.Clear();
        this._paidStages.Clear();
        this._stageScores.Clear();
        this._stageGolds.Clear();
        this._stageGears.Clear();
        this._usedRateStages.Clear();
        this.SetFloorPermission(0, true);
        // StageInfos is indexed by floor + 1 (basement -1 is at index 0), so index 1 is floor 0
        // and this pays for that floor's first stage.
        this.SetPaidStage(StageInfo.StageInfos[0 + 1][0].SerialNo);
    }

    #region Floor
    public bool GetFloorPermission(int floor)
    {
        return this._floorPermissions.Contains(floor);
    }

    public void SetFloorPermission(int floor, bool permission)
    {
        // Removing first and adding only when granting keeps each floor in the list at most once,
        // whatever the earlier state.
        this._floorPermissions.Remove(floor);
        if (permission)
        {
            this._floorPermissions.Add(floor);
        }
    }

    /// <summary>
    /// 층(floor, 지하1층=-1)의 스테이지 중 점수가 있는 스테이지의 백분율
    /// </summary>
    public int GetFloorCompletedPercentage(int floor)
    {
        // Floors outside the stage table report 0 instead of throwing.
        if (floor + 1 < 0 || StageInfo.StageInfos.Length <= floor + 1)
        {
            return 0;
        }

        StageInfo[] stages = StageInfo.StageInfos[floor + 1];
        int completed = 0;
        foreach (StageInfo s in stages)
        {
            if (this.HasStageScore(s.SerialNo))
            {
                ++completed;
            }
        }
        // Integer division rounds down: 3 scored stages out of 8 give 300 / 8 = 37.
        return completed * 100 / stages.Length;
    }

    public bool IsCompletedFloor(int floor)
    {
        // PercentageOfNextFloor is indexed by floor + 1 like StageInfos. A floor counts as
        // completed when its percentage reaches that threshold; floors outside the table never
        // count.
        return 0 <= floor + 1 && floor + 1 < FloorInfo.PercentageOfNextFloor.Length &&
            FloorInfo.PercentageOfNextFloor[floor + 1] <= this.GetFloorCompletedPercentage(floor);
    }
    #endregion

    #region Stage
    public bool IsPaidStage(string serialNo)
    {
        return this._paidStages.Contains(serialNo);
    }

    public void SetPaidStage(string serialNo)
    {
        // Paid stages stay unique, so repeated purchases or decoding the same list twice add
        // nothing.
        if (!this._paidStages.Contains(serialNo))
        {
            this._paidStages.Add(serialNo);
        }
    }

    public bool HasStageScore(string serialNo)
    {
        return this._stageScores.ContainsKey(serialNo);
    }

    public bool GetStageScore(string serialNo, out uint score)
    {
        return this._stageScores.TryGetValue(serialNo, out score);
    }

    /// <summary>
    /// Overwrites any earlier score, so each stage keeps only its latest value.
    /// </summary>
    public void SetStageScore(string serialNo, uint score)
    {
        this._stageScores[serialNo] = score;
    }

    public uint GetTotalStageScore()
    {
        uint total = 0;
        foreach (uint score in this._stageScores.Values)
        {
            total += score;
        }
        return total;
    }

    public bool GetStageGolds(string serialNo, out uint golds)
    {
        return this._stageGolds.TryGetValue(serialNo, out golds);
    }

    public void SetStageGolds(string serialNo, uint golds)
    {
        this._stageGolds[serialNo] = golds;
    }

    public bool GetStageGears(string serialNo, out uint gears)
    {
        return this._stageGears.TryGetValue(serialNo, out gears);
    }

    public bool HasUsedRateStage(string serialNo)
    {
        return this._usedRateStages.ContainsKey(serialNo);
    }

    /// <summary>
    /// Unlike HasUsedRateStage, which only checks that an entry exists, this needs the stored flag
    /// to be true. A stage recorded as false reports true there and false here.
    /// </summary>
    public bool GetUsedRateStage(string serialNo)
    {
        bool used;
        return this._usedRateStages.TryGetValue(serialNo, out used) && used;
    }

    public void SetUsedRateStage(string serialNo, bool used)
    {
        this._usedRateStages[serialNo] = used;
    }
    #endregion

    #region Encode & Decode
    /// <summary>
    /// Hashtable.Add throws on a key already present, so the table must not already hold these
    /// keys. Gold is written unmasked, and the lists and maps are copied into new collections so
    /// the table shares none of the live ones.
    /// </summary>
    public void EncodeTo(System.Collections.Hashtable ht)
    {
        ht.Add("Gold", this.Gold);
        ht.Add("CurrentFloorNumber", this.CurrentFloorNumber);
        ht.Add("IsFirst", this.IsFirst);
        ht.Add("FloorPermissions", new System.Collections.ArrayList(this._floorPermissions));
        ht.Add("PaidStages", new System.Collections.ArrayList(this._paidStages));
        ht.Add("StageScores", new System.Collections.Hashtable(this._stageScores));
        ht.Add("StageGolds", new System.Collections.Hashtable(this._stageGolds));
        ht.Add("StageGears", new System.Collections.Hashtable(this._stageGears));
        ht.Add("UsedRateStages", new System.Collections.Hashtable(this._usedRateStages));
    }

    public void DecodeFrom(System.Collections.Hashtable ht)
    {
        // Clear resets the maps and counters. The two lists are emptied again here so the floor 0
        // and first-stage defaults from Clear are dropped and only the saved lists remain.
        this.Clear();
        this._floorPermissions.Clear();
        this._paidStages.Clear(); // 저장된 목록으로 대신한다

        // Convert turns a missing (null) entry into 0 or false, so an absent key decodes to the
        // starting value instead of throwing.
        this.Gold = System.Convert.ToUInt32(ht["Gold"]);
        this.CurrentFloorNumber = System.Convert.ToInt32(ht["CurrentFloorNumber"]);
        this.IsFirst = System.Convert.ToBoolean(ht["IsFirst"]);
        // A missing or non-list entry falls back to an empty list and adds nothing.
        foreach (object floor in (ht["FloorPermissions"] as System.Collections.ArrayList) ?? new System.Collections.ArrayList())
        {
            this.SetFloorPermission(System.Convert.ToInt32(floor), true);
        }
        foreach (object serialNo in (ht["PaidStages"] as System.Collections.ArrayList) ?? new System.Collections.ArrayList())
        {
            this.SetPaidStage(serialNo.ToString());
        }
        DecodeUInts(ht["StageScores"] as System.Collections.Hashtable, this._stageScores);
        DecodeUInts(ht["StageGolds"] as System.Collections.Hashtable, this._stageGolds);
        DecodeUInts(ht["StageGears"] as System.Collections.Hashtable, this._stageGears);
        if (ht["UsedRateStages"] is System.Collections.Hashtable)
        {
            foreach (System.Collections.DictionaryEntry e in (System.Collections.Hashtable)ht["UsedRateStages"])
            {
                // Keys go through ToString, so keys stored under other types still land as the
                // string serial numbers the lookups use.
                this._usedRateStages[e.Key.ToString()] = System.Convert.ToBoolean(e.Value);
            }
        }
    }

    /// <summary>
    /// A null sub-table leaves the target map as Clear left it. Convert.ToUInt32 throws
    /// OverflowException on a negative stored value.
    /// </summary>
    static void DecodeUInts(System.Collections.Hashtable sub, System.Collections.Generic.Dictionary<string, uint> to)
    {
        if (null == sub)
        {
            return;
        }
        foreach (System.Collections.DictionaryEntry e in sub)
        {
            to[e.Key.ToString()] = System.Convert.ToUInt32(e.Value);
        }
    }
    #endregion
}
