/*
 * Holds the editor palette of prefab names as tabs of rows, and converts a name between its
 * material variants. _Row appends the default material to every part name in Captions. Lookups
 * therefore first normalize a name through GetCaptionName, then _Find scans each tab and row and
 * skips the description at index 0. ShiftSubfix steps to a neighbouring cell of the same row and
 * restores the starting name's material, while FindSections and FindTabIndexFromCaption return the
 * row or tab that was found.
 */
using UnityEngine;

public class PuzzleManagerCaptions
{
	// 프리팹 이름의 마지막 "_재질". 첫 번째가 기본 재질 (팔레트의 이름과 Captions/ 이미지)
	public static string[] Materials = new string[] { "Brass", "Steel" };

	// Captions[탭][0][0] = 탭 제목, Captions[탭][줄][0] = 줄 설명, Captions[탭][줄][k] = 기본 재질의 프리팹 이름 (string.Empty = 빈 칸)
	// 기어: 종류_조각[+조각]_변형_재질 (Gear.Initialize가 이름을 해석한다), 그 밖의 부품: 종류_변형_재질
	public static readonly string[][][] Captions = new string[][][] {
		new string[][] {
			new string[] { "Gear" },
			_Row("Normal gears", "Gear_NormalSmall_00", "Gear_NormalMedium_00", "Gear_NormalLarge_00", "Gear_NormalHuge_00"),
			_Row("Fine gears", "Gear_FineSmall_00", "Gear_FineMedium_00", "Gear_FineLarge_00", "Gear_FineHuge_00"),
			_Row("Half gears", "Gear_NormalSmallHalf_00", "Gear_NormalMediumHalf_00", "", "Gear_FineSmallHalf_00", "Gear_FineMediumHalf_00"),
			_Row("Useless gears (no teeth) and void", "Gear_UselessTiny_00", "Gear_UselessSmall_00", "Gear_UselessMedium_00", "Gear_UselessLarge_00", "Gear_UselessHuge_00", "", "Gear_Void_00"),
		},
		new string[][] {
			new string[] { "Multi Gear" },
			_Row("Normal + Normal (lower + upper)", "Gear_NormalSmall+NormalMedium_00", "Gear_NormalMedium+NormalSmall_00", "Gear_NormalSmall+NormalLarge_00", "Gear_NormalLarge+NormalSmall_00"),
			_Row("Fine + Fine", "Gear_FineSmall+FineMedium_00", "Gear_FineMedium+FineSmall_00"),
			_Row("Normal + Fine", "Gear_NormalSmall+FineSmall_00", "Gear_FineSmall+NormalSmall_00"),
			_Row("Raised on a void", "Gear_Void+NormalSmall_00", "Gear_Void+NormalMedium_00"),
		},
		new string[][] {
			new string[] { "Special Gear" },
			_Row("Spring", "Spring_NormalSmall_00", "Spring_NormalMedium_00", "Spring_NormalLarge_00", "", "Spring_FineSmall_00", "Spring_FineMedium_00"),
			_Row("Spring bar", "SpringBar_NormalMedium_00", "SpringBar_NormalLarge_00"),
			_Row("Reverse gear (the other depth turns the other way)", "ReverseGear_NormalSmall+NormalSmall_00", "ReverseGear_NormalMedium+NormalMedium_00", "ReverseGear_NormalSmall+NormalMedium_00", "ReverseGear_NormalMedium+NormalSmall_00"),
			_Row("Each gear (each part turns by itself)", "EachGear_NormalSmall+NormalSmall_00", "EachGear_NormalMedium+NormalMedium_00", "EachGear_NormalSmall+NormalMedium_00", "EachGear_NormalMedium+NormalSmall_00"),
			_Row("Beat gear", "BeatGear_NormalSmall_00", "BeatGear_NormalMedium_00", "BeatGear_NormalLarge_00"),
			_Row("Figure gear", "FigureGear_NormalMedium_00", "FigureGear_NormalLarge_00"),
		},
		new string[][] {
			new string[] { "Pivot" },
			_Row("Pivot (the player inserts gears), 1 ~ 6 depths", "Pivot_1", "Pivot_2", "Pivot_3", "Pivot_4", "Pivot_5", "Pivot_6"),
			_Row("Fixed pivot", "FixedPivot_1", "FixedPivot_2", "FixedPivot_3", "FixedPivot_4", "FixedPivot_5", "FixedPivot_6"),
			_Row("Destination pivot", "DestinationPivot_1", "DestinationPivot_2", "DestinationPivot_3"),
			_Row("Locker", "Locker_1", "Locker_2", "Locker_3"),
		},
		new string[][] {
			new string[] { "Referee, Etc" },
			_Row("Arrow (on the top of a pivot)", "Arrow_CW", "Arrow_CCW"),
			_Row("Jewelry (on the top of a pivot)", "Jewelry_Ruby", "Jewelry_Sapphire", "Jewelry_Emerald", "Jewelry_Diamond"),
			_Row("Jumper", "Jumper_00"),
			_Row("Lamp", "Lamp_00"),
		},
		new string[][] {
			new string[] { "Base" },
			_Row("Fence", "Fence_Short", "Fence_Long"),
			_Row("Decoration", "Decoration_Plate", "Decoration_Screw", "Decoration_Bridge"),
			_Row("Rotate base", "RotateBase_CW", "RotateBase_CCW"),
		},
	};

	// 줄 설명 + 기본 재질을 붙인 부품 이름들
	private static string[] _Row(string note, params string[] parts) {
		// Example: _Row("Fine gears", "Gear_FineSmall_00") gives { "Fine gears",
		// "Gear_FineSmall_00_Brass" }; an empty cell stays empty and gets no material.
		string[] row = new string[parts.Length + 1];
		row[0] = note;
		for (int i = 0; i < parts.Length; i++) {
			row[i + 1] = (parts[i] == string.Empty) ? string.Empty : parts[i] + "_" + Materials[0];
		}
		return row;
	}

	// 이름의 재질, 재질이 붙어있지 않으면 -1
	private static int _MaterialIndex(string name) {
		// Only the text after the last underscore counts: "Gear_FineSmall_00_Steel" gives 1, while
		// "Pivot_1" gives -1 because "1" is no material, as does a name without an underscore.
		int index = name.LastIndexOf('_');
		return (index < 0) ? -1 : System.Array.IndexOf(Materials, name.Substring(index + 1));
	}

	// 팔레트에서 찾기: 탭, 줄, 줄 안의 위치
	private static bool _Find(string captionName, out int tabIndex, out int rowIndex, out int findIndex) {
		// Normalizing lets a name of any material match its palette entry; a null or empty name
		// becomes empty, the loop condition stops at once, and all three outputs end as -1.
		string name = GetCaptionName(captionName);
		for (tabIndex = 0; name != string.Empty && tabIndex < Captions.Length; tabIndex++) {
			for (rowIndex = 1; rowIndex < Captions[tabIndex].Length; rowIndex++) {
				// Searching from index 1 keeps the row description from matching, so a hit is 1 or
				// more; the match is exact, and the first row holding the name wins.
				findIndex = System.Array.IndexOf(Captions[tabIndex][rowIndex], name, 1);
				if (0 < findIndex) {
					return true;
				}
			}
		}
		tabIndex = rowIndex = findIndex = -1;
		return false;
	}

	// 같은 줄에서 shift 칸 옆의 부품 (빈 칸은 건너뛴다), 재질은 그대로. 없으면 string.Empty
	public static string ShiftSubfix(string name,int shift) {
		int tabIndex, rowIndex, index;
		if (!_Find(name, out tabIndex, out rowIndex, out index)) {
			return string.Empty;
		}

		string[] row = Captions[tabIndex][rowIndex];
		// Steps one cell at a time in the direction of shift and counts only non-empty cells, so
		// blanks are skipped; stepping past either end returns empty. Example:
		// "Gear_NormalSmallHalf_00_Steel" with shift 2 goes from index 1 to 2 (count 1), skips
		// blank 3, and stops at 4, "Gear_FineSmallHalf_00_Brass". A shift of 0 keeps the same
		// part.
		for (int count = Mathf.Abs(shift); 0 < count; ) {
			index += (shift < 0) ? -1 : 1;
			if (index < 1 || row.Length <= index) {
				return string.Empty;
			}
			if (row[index] != string.Empty) {
				count--;
			}
		}

		// The found cell's material is cut after its last underscore and replaced by the input's,
		// so the example above ends as "Gear_FineSmallHalf_00_Steel".
		int materialIndex = Mathf.Max(0, _MaterialIndex(name));
		return row[index].Substring(0, row[index].LastIndexOf('_') + 1) + Materials[materialIndex];
	}

	// 어느 재질의 프리팹 이름이든 기본 재질의 이름 (팔레트의 이름)으로
	public static string GetCaptionName(string prefabName) {
		string captionName = string.Empty;

		if (!string.IsNullOrEmpty(prefabName)) {
			// A name whose last segment is no material comes back unchanged, so "Pivot_1" stays as
			// is and matches no palette entry, since every entry carries a material.
			captionName = (0 <= _MaterialIndex(prefabName)) ? prefabName.Substring(0, prefabName.LastIndexOf('_') + 1) + Materials[0] : prefabName;
		}
		return captionName;
	}

	public static string[] FindSections(string captionName,out int findIndex) {
		string[] sections		= new string[] { string.Empty };
		findIndex = -1;

		int tabIndex, rowIndex;
		if (_Find(captionName, out tabIndex, out rowIndex, out findIndex)) {
			// This is the palette's own row array, description at index 0, so writing into it
			// changes the palette; on a miss the caller gets a one-element array of an empty
			// string and findIndex -1.
			sections = Captions[tabIndex][rowIndex];
		}
		return sections;
	}

	public static int  FindTabIndexFromCaption(string captionName) {
		int tabIndex		= -1;

		int rowIndex, findIndex;
		_Find(captionName, out tabIndex, out rowIndex, out findIndex);
		return tabIndex;
	}
}
