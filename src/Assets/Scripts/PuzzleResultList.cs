/*
 * Keeps the results of one stage, tagged by PuzzleStageNo, with an optional current position where
 * -1 means none. It encodes them as a Hashtable of PuzzleStageNo, Count and one nested table per
 * result under L0, L1 and so on.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class PuzzleResultList : PuzzleObject
{
	public uint PuzzleStageNo = 0;

	private List<PuzzleResult> _List = new List<PuzzleResult>();
	private int _CurrentIndex = -1;				// 0보다 같거나 크면 Current


	public PuzzleResultList ()
	{
	}

	/// <summary> 퍼즐 결과 이다. </summary>
	public PuzzleResult this[int index]
	{
		get
		{
			return ((0 <= index && index < _List.Count) ? _List[index] : null);
		}
	}

	/// <summary> 현재 퍼즐 결과 이다. </summary>
	public PuzzleResult Current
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
		this.PuzzleStageNo = Convert.ToUInt32(ht["PuzzleStageNo"]);
		int count = Convert.ToInt32(ht["Count"]);
		_List.Capacity = count;
		for (int i=0; i<count; i++)
		{
			PuzzleResult puzzleResult = new PuzzleResult();
			// A table under an L key that is absent or is not a Hashtable arrives here as null,
			// and decoding it then throws.
			puzzleResult.DecodeFrom(ht["L"+i] as Hashtable);
			_List.Add(puzzleResult);
		}
	}

	public override void EncodeTo(Hashtable ht)
	{
		ht.Add("PuzzleStageNo", PuzzleStageNo);
		ht.Add("Count", _List.Count);
		for (int i=0; i<_List.Count; i++)
		{
			Hashtable data = new Hashtable();
			_List[i].EncodeTo(data);
			// Hashtable.Add throws on a duplicate key, so the target table must not already hold
			// any of these keys.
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

	public bool Remove(PuzzleResult result)
	{
		return _List.Remove(result);
	}

	public int Count()
	{
		return _List.Count;
	}
}
