/*
 * Keeps the stages of one group, tagged by PuzzleGroupNo, with an optional current position where
 * -1 means none. It encodes them as Count, PuzzleGroupNo and one nested table per stage under L0,
 * L1 and so on.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class PuzzleStageList : PuzzleObject
{
	public uint PuzzleGroupNo = 0;

	private List<PuzzleStage> _List = new List<PuzzleStage>();
	private int _CurrentIndex = -1;				// 0보다 같거나 크면 Current


	public PuzzleStageList ()
	{
	}

	/// <summary> 퍼즐 스테이지 이다. </summary>
	public PuzzleStage this[int index]
	{
		get
		{
			return ((0 <= index && index < _List.Count) ? _List[index] : null);
		}
	}

	/// <summary> 현재 퍼즐 스테이지 이다. </summary>
	public PuzzleStage Current
	{
		get
		{
			return ((0 <= _CurrentIndex && _CurrentIndex < _List.Count) ? _List[_CurrentIndex] : null);
		}
	}

	public int CurrentIndex
	{
		get { return _CurrentIndex; }
		set { _CurrentIndex = value; }
	}

	public override void DecodeFrom(Hashtable ht)
	{
		_List.Clear();

		int count = Convert.ToInt32(ht["Count"]);
		// PuzzleGroupNo is read only when present, so a table without it keeps the value set
		// earlier, such as the one PuzzleGroup.DecodeFrom assigns.
		if (ht.ContainsKey("PuzzleGroupNo"))
        {
			this.PuzzleGroupNo = Convert.ToUInt32(ht["PuzzleGroupNo"]);
        }
		// A negative Count makes setting Capacity throw ArgumentOutOfRangeException; a Count of
		// zero gives an empty list.
		_List.Capacity = count;
		for (int i=0; i<count; i++)
		{
			PuzzleStage puzzleStage = new PuzzleStage();
			puzzleStage.DecodeFrom(ht["L"+i] as Hashtable);
			_List.Add(puzzleStage);
		}
	}

	public override void EncodeTo(Hashtable ht)
	{
		ht.Add("Count", _List.Count);
		ht.Add("PuzzleGroupNo", PuzzleGroupNo);
		for (int i=0; i<_List.Count; i++)
		{
			Hashtable data = new Hashtable();
			_List[i].EncodeTo(data);
			ht.Add("L"+i, data);
		}
	}

	public void Clear()
	{
		_List.Clear();
		_CurrentIndex = -1;
	}

	public void RemoveAt(int index)
	{
		_List.RemoveAt(index);
	}

	public bool Remove(PuzzleStage stage)
	{
		return _List.Remove(stage);
	}

	public int Count()
	{
		return _List.Count;
	}
}
