/*
 * Holds one play result of a stage and converts it to and from a Hashtable, writing CreatedTime as
 * text in a fixed layout that DecodeFrom parses back.
 */
using System;
using System.Collections;

public class PuzzleResult : PuzzleObject
{
	public uint PuzzleResultNo = 0;
	public uint PuzzleStageNo = 0;
	public uint PuzzleGroupNo = 0;
	public string UserID = string.Empty;
	public float PlayTime = 0;
	public DateTime CreatedTime = DateTime.Now;
	public string Objects = string.Empty;
	public string Scrolls = string.Empty;
	public string Description = string.Empty;

	public PuzzleResult() { }

	public override void DecodeFrom(Hashtable ht)
	{
		PuzzleResultNo = Convert.ToUInt32(ht["PuzzleResultNo"]);
		PuzzleStageNo = Convert.ToUInt32(ht["PuzzleStageNo"]);
		PuzzleGroupNo = Convert.ToUInt32(ht["PuzzleGroupNo"]);
		// Convert yields 0 or an empty string for a missing key, so only CreatedTime is required;
		// calling ToString on the null from a missing key throws.
		UserID = Convert.ToString(ht["UserID"]);
		PlayTime = Convert.ToSingle(ht["PlayTime"]);
		CreatedTime = DateTime.Parse(ht["CreatedTime"].ToString());
		Objects = Convert.ToString(ht["Objects"]);
		Scrolls = Convert.ToString(ht["Scrolls"]);
		Description = Convert.ToString(ht["Description"]);
	}

	public override void EncodeTo(Hashtable ht)
	{
		ht.Add("PuzzleResultNo", PuzzleResultNo);
		ht.Add("PuzzleStageNo", PuzzleStageNo);
		ht.Add("PuzzleGroupNo", PuzzleGroupNo);
		ht.Add("UserID", UserID);
		ht.Add("PlayTime", PlayTime);
		// The quoted separators keep '-' and ':' literal, whatever separators the current culture
		// uses.
		ht.Add("CreatedTime", CreatedTime.ToString("yyyy'-'MM'-'dd HH':'mm':'ss"));
		ht.Add("Objects", Objects);
		ht.Add("Scrolls", Scrolls);
		ht.Add("Description", Description);
	}
}
