/*
 * Lists the .bytes files in Assets/Resources/Stages and draws them as a scrollable one-column
 * list. Picking an entry loads that stage into PuzzleModel and pushes its camera, lighting and
 * background settings to PuzzleBase. Any mouse or key release then closes the list, and Inactivate
 * resets its state.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class _LoadFromDisk
{
	public bool IsShowL0 = false;

	GUIStyle _style = new GUIStyle();

	public bool IsQueryContents = false;

	Vector2 _positionL0 = Vector2.zero;
	public int SelectedL0 = -1;

	public float Top = 57f;

	public _LoadFromDisk()
	{
		_style.normal.textColor = Color.white;

		Texture2D txtHover = new Texture2D(2, 2);
		Color[] pixsHover = new Color[4];
		for (int i = 0; i < pixsHover.Length; i++)
			pixsHover[i] = new Color(78f / 255f, 78f / 255f, 78f / 255f);
		txtHover.SetPixels(pixsHover);
		txtHover.Apply();

		_style.onNormal.background = _style.onHover.background = _style.hover.background = txtHover;
		_style.padding.bottom = _style.padding.top = _style.padding.right = _style.padding.left = 4;
	}

	public bool IsActivated()
	{
		return IsShowL0;
	}

	public void Inactivate()
	{
		IsShowL0 = false;
		SelectedL0 = -1;
		IsQueryContents = false;
	}

	/// <summary>
	/// Reads the folder from disk on every call, and DrawL0 calls it on every GUI event.
	/// </summary>
	public string[] GetStageFileListFromDisk()
	{
		string fullPath = Application.dataPath + "/Resources/Stages";

		return Directory.GetFiles(fullPath, "*.bytes");
	}

	public void DrawL0()
	{
		List<string> stageFileList = new List<string>();

		string[] filePaths = GetStageFileListFromDisk();
		if (filePaths.Length > 0)
		{
			foreach (string fullFilePath in filePaths)
			{
				// Splits on both separator kinds and strips ".bytes". For example,
				// ".../Stages\\1024.bytes" becomes "1024".
				string[] splited = fullFilePath.Split(new char[] { '\\', '/' });
				string fileNameOnly = splited[splited.Length - 1].Replace(".bytes", string.Empty);

				stageFileList.Add(fileNameOnly);
			}
		}
		else return;

		int i = 0;
		GUIContent[] fileList = new GUIContent[stageFileList.Count];
		foreach (string fileNameOnly in stageFileList)
			fileList[i++] = new GUIContent(fileNameOnly);

		float maxWidth = 0;
		foreach (GUIContent con in fileList)
		{
			Vector2 size = GUI.skin.GetStyle("Box").CalcSize(con);
			maxWidth = Mathf.Max(maxWidth, size.x);
		}
		// Sizes the list to the widest name in the Box style plus 6 pixels. The scroll area gets
		// 16 more pixels for the scrollbar, and each row is 24 pixels high.
		maxWidth += 6;

		Rect listRect = new Rect(112, Top, maxWidth + 16, Screen.height - Top - 10);
		Rect viewRect = new Rect(0, 0, maxWidth, 24 * fileList.Length);
		// Clamps the backing box to the visible area. With 10 files the view is 240 high, so with
		// a 600-high screen and Top 57 (list height 533) the box is 241.
		Rect boxRect = new Rect(listRect.xMin, listRect.yMin,
				viewRect.width + 1, Mathf.Min(viewRect.height, listRect.height) + 1);

		GUI.Box(boxRect, string.Empty);
		_positionL0 = GUI.BeginScrollView(listRect, _positionL0, viewRect);
		int selected = GUI.SelectionGrid(viewRect, SelectedL0, fileList, 1, _style);
		if (selected != SelectedL0)
		{
			// The file name without its extension is what gets passed on as the serial number.
			_LoadStage(fileList[selected].text);
		}
		GUI.EndScrollView();

		
		// GUILayout을 몇 번 사용한 이후 기존 OnGUI의 Event.current로 Event Handling하면 Used만 출력됨
		// http://answers.unity3d.com/questions/372976/eventcurrenttype-on-layout.html		
		int controlID = GUIUtility.GetControlID(FocusType.Passive);
		switch (Event.current.GetTypeForControl(controlID))
		{
			case EventType.MouseUp:
			case EventType.KeyUp:
				Inactivate();
				break;
		}
	}

	/// <summary>
	/// Clears the model and its undo history before loading, so the stage starts fresh. ShowDepth
	/// is set by OR-ing all six depth flags together. The scene calls then copy the stage's camera,
	/// background and lighting values into PuzzleBase before PostprocessAfterLoading runs.
	/// </summary>
	void _LoadStage(string serialNo)
	{
		PuzzleModel model = PuzzleModel.Singleton;
		model.New();
		model.InitializeUndo();

		model.CurrentGroupTitle = "HARDDISK";
		Hashtable objects = null;
		model.CurrentStage.LoadFromFileBySerialNo(serialNo, out objects);
		if(objects != null)
		{
			model.SetHashtableOfObjects(objects);
		}
		model.ShowDepth = model.ShowDepth0 | model.ShowDepth1 | model.ShowDepth2 | model.ShowDepth3 | model.ShowDepth4 | model.ShowDepth5;

		PuzzleBase.Singleton.InitializeCamera(model.CurrentStage.CameraAngle);
		PuzzleBase.Singleton.SetBackground(model.CurrentStage.Background);
		PuzzleBase.Singleton.SetAmbientLightOfScene(model.CurrentStage.AmbientLight);
		PuzzleBase.Singleton.SetBackgroundColorOfScene(model.CurrentStage.BackgroundColor);
		PuzzleBase.Singleton.SetMainLightOfScene(model.CurrentStage.MainLightColor, model.CurrentStage.MainLightIntensity);
		PuzzleBase.Singleton.SetReflectedLightOfScene(model.CurrentStage.ReflectedLightColor, model.CurrentStage.ReflectedLightIntensity);
		PuzzleBase.Singleton.SetCameraPosition(model.CurrentStage.InitCameraPosition);
		PuzzleBase.Singleton.SetCameraAngle(model.CurrentStage.CameraAngle);
		PuzzleBase.Singleton.SetZoomRatio(model.CurrentStage.InitZoomRatio, true);

		PuzzleBase.Singleton.SetRefereesFromModelObjects();
		PuzzleBase.Singleton.CameraBoxMoveAngle = model.CurrentStage.CameraAngle;
		PuzzleBase.Singleton.PostprocessAfterLoading();

		Inactivate();
	}
}
