/// <summary>
/// Holds one page of total-score entries and converts it to and from a flat Hashtable. The entry
/// count goes under "Count", each entry goes as a nested Hashtable under "L0", "L1" and so on, and
/// the paging values Offset, PageNum and TotalCount go under their own keys. DecodeFrom replaces
/// the current entries. EncodeTo uses Hashtable.Add, so it needs a table that doesn't yet hold
/// these keys.
/// </summary>
public class ClientTotalScoreList : ClientObject
{
    System.Collections.Generic.List<ClientTotalScore> _List = new System.Collections.Generic.List<ClientTotalScore>();
    public uint Offset;
    public uint PageNum;
    public uint TotalCount;

    public ClientTotalScore this[int index]
    {
        get
        {
            // An index out of range returns null instead of throwing, so callers must check the
            // result.
            if (0 <= index && index < this._List.Count)
            {
                return this._List[index];
            }
            else
            {
                return null;
            }
        }
    }

    public override void DecodeFrom(System.Collections.Hashtable ht)
    {
        this._List.Clear();
        // A missing "Count" key converts to 0 and leaves the list empty. Capacity is preset so the
        // Adds below don't reallocate.
        int count = System.Convert.ToInt32(ht["Count"]);
        this._List.Capacity = count;

        for (int i = 0; i < count; ++i)
        {
            ClientTotalScore score = new ClientTotalScore();
            score.DecodeFrom(ht["L" + i] as System.Collections.Hashtable);
            this._List.Add(score);
        }

        this.Offset = System.Convert.ToUInt32(ht["Offset"]);
        this.PageNum = System.Convert.ToUInt32(ht["PageNum"]);
        this.TotalCount = System.Convert.ToUInt32(ht["TotalCount"]);
    }

    public override void EncodeTo(System.Collections.Hashtable ht)
    {
        ht.Add("Count", this._List.Count);

        for (int i = 0; i < this._List.Count; ++i)
        {
            System.Collections.Hashtable sub = new System.Collections.Hashtable();
            this._List[i].EncodeTo(sub);
            ht.Add("L" + i, sub);
        }

        ht.Add("Offset", this.Offset);
        ht.Add("PageNum", this.PageNum);
        ht.Add("TotalCount", this.TotalCount);
    }

    public override void Clear()
    {
        this._List.Clear();
        this.Offset = 0;
        this.PageNum = 10; // 리스트 한페이지(window당) 공시 인원
        this.TotalCount = 0;
    }

    public void RemoveAt(int index)
    {
        this._List.RemoveAt(index);
    }

    public bool Remove(ClientTotalScore c)
    {
        return this._List.Remove(c);
    }

    public int Count()
    {
        return this._List.Count;
    }
}
