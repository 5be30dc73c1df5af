/*
 * Holds a puzzle group's header and converts it to and from a Hashtable. DecodeFrom also tags the
 * Stages list with the group number, but neither method reads or writes the stages themselves.
 */
using System;
using System.Collections;

public class PuzzleGroup : PuzzleObject
{
	public uint PuzzleGroupNo = 0;			// : 카테고리 코드
    public uint OrderNo = 0;		        // : 순번

    public uint CountOfGroupNo = 0;

	public DateTime CreatedTime = DateTime.Now;
	public string Title = "Untitled";
	public string Owner = string.Empty;
	public string Description = string.Empty;
	public bool Enabled = true;

	public PuzzleStageList Stages = new PuzzleStageList();

	public PuzzleGroup()
	{
	}

	public override void DecodeFrom(Hashtable ht)
	{
        PuzzleGroupNo = Convert.ToUInt32(ht["PuzzleGroupNo"]);
        OrderNo = Convert.ToUInt32(ht["OrderNo"]);

        // A missing CreatedTime, Title or Description throws, because the indexer yields null and
        // ToString is called on it; only Owner falls back to empty.
        CreatedTime = DateTime.Parse(ht["CreatedTime"].ToString());
		Title = ht["Title"].ToString();
		Owner = ht.ContainsKey("Owner") ? ht["Owner"].ToString() : string.Empty;
		Description = ht["Description"].ToString();
		// The bool true written by EncodeTo converts to 1, so Enabled survives a round trip.
		Enabled = Convert.ToInt32(ht["Enabled"]) == 1;

        CountOfGroupNo = Convert.ToUInt32(ht["CountOfGroupNo"]);

		Stages.PuzzleGroupNo = PuzzleGroupNo;
	}

	public override void EncodeTo(Hashtable ht)
	{
		ht.Add("PuzzleGroupNo", PuzzleGroupNo);
        ht.Add("OrderNo", OrderNo);
        ht.Add("CreatedTime", CreatedTime.ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));
		ht.Add("Title", Title);
		ht.Add("Owner", Owner);
		ht.Add("Description", Description);
		ht.Add("Enabled", Enabled);
	}
}
