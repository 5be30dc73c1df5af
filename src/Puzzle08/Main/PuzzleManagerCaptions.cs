using UnityEngine;

public class PuzzleManagerCaptions
{
	public static string[] Materials;
	public static readonly string[][][] Captions;

	public static string ShiftSubfix(string name,int shift) {

	return string.Empty;
	}

	public static string GetCaptionName(string prefabName) {
		string captionName = string.Empty;


		return captionName;
	}

	public static string[] FindSections(string captionName,out int findIndex) {
		string[] sections		= new string[] { string.Empty };
		findIndex = -1;

		return sections;
	}

	public static int  FindTabIndexFromCaption(string captionName) {
		int tabIndex		= -1;


		return tabIndex;
	}
}
