/*
 * Keeps an ordered list of puzzle groups with an optional current position, where -1 means none.
 * It encodes the list as a Hashtable holding Count plus one nested table per group under the keys
 * L0, L1 and so on.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class PuzzleGroupList : PuzzleObject
{
	private List<PuzzleGroup> _List = new List<PuzzleGroup>();
	private int _CurrentIndex = -1;				// 0보다 같거나 크면 Current


	public PuzzleGroupList ()
	{
	}

	/// <summary> 퍼즐 그룹 이다. </summary>
	public PuzzleGroup this[int index]
	{
		get
		{
			// Out-of-range indexes, including -1, yield null instead of throwing.
			return ((0 <= index && index < _List.Count) ? _List[index] : null);
		}
	}

	/// <summary> 현재 퍼즐 그룹 이다. </summary>
	public PuzzleGroup Current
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

		// A missing Count reads as 0, which gives an empty list.
		int count = Convert.ToInt32(ht["Count"]);
		_List.Capacity = count;
		for (int i=0; i<count; i++)
		{
			PuzzleGroup puzzleGroup = new PuzzleGroup();
			puzzleGroup.DecodeFrom(ht["L"+i] as Hashtable);
			_List.Add(puzzleGroup);
		}
	}

	public override void EncodeTo(Hashtable ht)
	{
		ht.Add("Count", _List.Count);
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
		// Keeps Current on the same group: with current 3, removing 1 moves it to 2, removing 3
		// clears it to -1, and removing 5 leaves it at 3.
		if (index < _CurrentIndex)
			_CurrentIndex--;
		else if (index == _CurrentIndex)
			_CurrentIndex = -1;
	}

	public bool Remove(PuzzleGroup group)
	{
		int index = _List.IndexOf(group);
		if (0 <= index)
			RemoveAt(index);
		return (0 <= index);
	}

	public int Count()
	{
		return _List.Count;
	}
}
