/*
 * A two-level load popup, redrawn with immediate-mode GUI on each pass. DrawL0 lists Groups;
 * picking one clears its stage list, starts a server query for it and opens DrawL1 beside the
 * picked row. Picking a stage queries its contents into _stage and sets IsQueryContents. Later
 * passes then start SetContentsToModel until _stage carries a group number, which loads the stage
 * into the model and scene and closes the popup. A mouse press the lists do not take closes it
 * early.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class _Load {
	// ==============================
	// === L0
	// ==============================
	public bool IsShowL0						= false;
	public int SelectedL0						= -1;

	/// <summary>
	/// Y of the group panel; its x is fixed at 112.
	/// </summary>
	public float Top							= 32f;

	public PuzzleGroupList Groups;
	private PuzzleStage _stage;

	private GUIStyle _style						= new GUIStyle();
	private Vector2 _positionL0					= Vector2.zero;

	// ==============================
	// === L1
	// ==============================
	public bool IsShowL1						= false;
	public int SelectedL1						= -1;
	public bool IsQueryContents					= false;

	private Vector2 _L1Left						= Vector2.zero;
	private Vector2 _positionL1					= Vector2.zero;




	public _Load() {
		Groups						= new PuzzleGroupList();
		_stage						= new PuzzleStage();

		_style.normal.textColor	= Color.white;

		// A flat grey 2x2 texture, used as the background of both hovered and selected rows.
		Texture2D hoverTexture				= new Texture2D(2,2);
		Color[] cols				= new Color[4];
		for (int i=0; i<cols.Length; i++) cols[i] = new Color(0.3059f,0.3059f,0.3059f);
		hoverTexture.SetPixels(cols);
		hoverTexture.Apply();

		_style.onHover.background	=
		_style.onNormal.background	=
		_style.hover.background		= hoverTexture;

		_style.padding.left			=
		_style.padding.right		=
		_style.padding.top			=
		_style.padding.bottom		= 4;
	}




	public bool IsActivated() {
		return IsShowL0;
	// ==============================
	}




	public void Inactivate() {
		IsShowL0					= false;
		IsShowL1					= false;

		SelectedL0					= -1;
		SelectedL1					= -1;

		Groups.Clear();
		if (_stage != null) _stage.Clear();
	// ==============================
	}




	public void DrawL0() {
	if (Groups.Count() == 0)
		return;

	GUIContent[] groupTitles		= new GUIContent[Groups.Count()];
	for (int i=0; i<Groups.Count(); i++) groupTitles[i] = new GUIContent(Groups[i].Title + " - " + Groups[i].CountOfGroupNo);

	float max						= 0f;
	foreach (GUIContent gc in groupTitles) {
		max							= Mathf.Max(max,GUI.skin.GetStyle("Box").CalcSize(gc).x);
	}
	// +6f for Button's style:Padding
	// +16f for ScrollView's scrollbar
	max								+= 6f;

	// The panel runs from Top to 10 pixels above the screen bottom and is 16 wider than the titles
	// to fit the scrollbar. Each row is 24 high, and the grey box is cut to the shorter of list
	// and panel, so 3 groups give a 73-pixel box on a tall enough screen.
	Rect	boundary				= new Rect(112,Top,max + 16,Screen.height - Top - 10);
	Rect	viewRect				= new Rect(0,0,max,24 * groupTitles.Length);
	Rect	boxRect					= new Rect(boundary.xMin,boundary.yMin,viewRect.width + 1,Mathf.Min(viewRect.height,boundary.height) + 1);

	GUI.Box(boxRect,string.Empty);




	_positionL0					= GUI.BeginScrollView(boundary,_positionL0,viewRect);

	// SelectionGrid returns a new index only when a row is clicked, so the query below starts once
	// per choice.
	int	sel							= GUI.SelectionGrid(viewRect,SelectedL0,groupTitles,1,_style);
	if (sel != SelectedL0) {
		PuzzleGroup		group		= Groups[sel];
		if (group != null) {
			SelectedL0				= sel;
			group.Stages.Clear();

			// L1 starts 13 pixels inside the group panel's right edge, at the clicked row's
			// height: row 2 with Top 32 gives y 80.
			_L1Left					= new Vector2(boundary.xMax - 13,boundary.yMin + 24 * sel);

			PuzzleModel.Singleton.Message			= "[" + group.Title + "] 그룹의 스테이지 목록을 요청합니다.";
			// _Load is no MonoBehaviour, so its coroutines run on PuzzleBase.Singleton.
			PuzzleBase.Singleton.StartCoroutine(group.Stages.QueryToServer("LoadPuzzleStageList"));

			SelectedL1				= -1;
			IsShowL1				= true;
		}
	}

	GUI.EndScrollView();
	// ======================
	if (IsShowL1) {
		DrawL1();
	} else {
	// Runs after the lists are drawn, so a MouseDown the lists did not take closes the popup.
	int	id							= GUIUtility.GetControlID(FocusType.Passive);
	switch (Event.current.GetTypeForControl(id)) {
		case EventType.MouseDown:
		Inactivate();
		break;
	}
	}
	}




	private void DrawL1() {
	PuzzleGroup	group				= Groups[SelectedL0];
	if (group == null || group.Stages.Count() == 0)
		return;

	GUIContent[] stageTitles		= new GUIContent[group.Stages.Count()];
	for (int i=0; i<group.Stages.Count(); i++) {
		string	title				= string.Empty;
		if (!group.Stages[i].SerialNo.Trim().Equals(string.Empty)) {
			// Builds "[serial] level title" with the level to one decimal: serial A3, level 2.5
			// and title Gears give "[A3] 2.5 Gears"; with a blank serial, only "2.5 Gears".
			title					= "[" + group.Stages[i].SerialNo + "] " + string.Format("{0:F01}",group.Stages[i].Level) + " " + group.Stages[i].Title;
		} else {
			title					= string.Format("{0:F01}",group.Stages[i].Level) + " " + group.Stages[i].Title;
		}
		stageTitles[i]				= new GUIContent(title);
	}

	float max						= 0f;
	foreach (GUIContent gc in stageTitles) {
		max							= Mathf.Max(max,GUI.skin.GetStyle("Box").CalcSize(gc).x);
	}
	// +6f for Button's style:Padding
	// +16f for ScrollView's scrollbar
	max								+= 6f;

	Rect	boundary				= new Rect(_L1Left.x,_L1Left.y,max + 16,Screen.height - _L1Left.y - 10);
	Rect	viewRect				= new Rect(0,0,max,24 * stageTitles.Length);
	Rect	boxRect					= new Rect(boundary.xMin,boundary.yMin,viewRect.width + 1,Mathf.Min(viewRect.height,boundary.height) + 1);

	GUI.Box(boxRect,string.Empty);

	_positionL1					= GUI.BeginScrollView(boundary,_positionL1,viewRect);

	int	sel							= GUI.SelectionGrid(viewRect,SelectedL1,stageTitles,1,_style);
	if (sel != SelectedL1) {
		SelectedL1				= sel;
		_stage.PuzzleStageNo	= group.Stages[sel].PuzzleStageNo;
		PuzzleModel.Singleton.Message		= "[" + group.Stages[sel].Title + "] 스테이지 내용을 요청합니다.";
		PuzzleBase.Singleton.StartCoroutine(_stage.QueryToServer("LoadPuzzleStage"));
		IsQueryContents			= true;
	}

	GUI.EndScrollView();
	// ======================
	if (IsQueryContents) {
		// While waiting, the close-on-click check is skipped and a new SetContentsToModel starts
		// on each pass.
		PuzzleBase.Singleton.StartCoroutine(SetContentsToModel());
	} else {
	int	id							= GUIUtility.GetControlID(FocusType.Passive);
	switch (Event.current.GetTypeForControl(id)) {
		case EventType.MouseDown:
		Inactivate();
		break;
	}
	}
	}




	private void DecodeGameObjectFrom(Hashtable ht) {
		string name					= Convert.ToString(ht["PrefabName"]);

		// For a few fence and base families that lack a "+" part, appends a material after "+";
		// Base_Fency_ and Base_Steel_ also become Base_Basic_, so "Base_Steel_01" turns into
		// "Base_Basic_01+MetalPlate". Only the first matching family applies, and the hashtable is
		// changed in place.
		if (name.Contains("Fence_Arm_") && !name.Contains("+")) {
			name					+= "+Bronze";
			ht["PrefabName"]		= name;
		} else if (name.Contains("Fence_Block_") && !name.Contains("+")) {
			name					+= "+Aluminium";
			ht["PrefabName"]		= name;
		} else if (name.Contains("Fence_Wrap_") && !name.Contains("+")) {
			name					+= "+Aluminium";
			ht["PrefabName"]		= name;
		} else if (name.Contains("Base_Fency_") && !name.Contains("+")) {
			name					= name.Replace("Base_Fency_","Base_Basic_");
			name					+= "+PlasticYellowPattern";
			ht["PrefabName"]		= name;
		} else if (name.Contains("Base_Steel_") && !name.Contains("+")) {
			name					= name.Replace("Base_Steel_","Base_Basic_");
			name					+= "+MetalPlate";
			ht["PrefabName"]		= name;
		}
	}




	public string NewConvert(string json) {
		Hashtable ht				= MiniJSON.JsonDecode(json) as Hashtable;
		// Objects are read as OBJ0 to OBJ{Count-1}; a missing Count converts to 0, and nothing is
		// rewritten.
		int count					= Convert.ToInt32(ht["Count"]);
		for (int i=0; i<count; i++) {
			Hashtable	subHT		= ht["OBJ" + i] as Hashtable;
			DecodeGameObjectFrom(subHT);
		}
		return MiniJSON.JsonEncode(ht);
	}




	private IEnumerator SetContentsToModel() {
	// Ends at once while _stage has no group number, leaving IsQueryContents set so a later pass
	// tries again.
	if (_stage.PuzzleGroupNo == 0) yield break;

	IsQueryContents				= false;
	PuzzleModel model				= PuzzleModel.Singleton;

	// The model and its undo history are reset before the stage is copied in, so nothing of the
	// previously open stage remains.
	model.New();
	model.InitializeUndo();

	model.CurrentGroupTitle		= Groups[SelectedL0].Title;
	model.CurrentStage.AssignFrom(_stage);
	model.SetJsonOfObjects(_stage.Contents);
	model.ShowDepth				= model.ShowDepth0 | model.ShowDepth1 | model.ShowDepth2 | model.ShowDepth3 | model.ShowDepth4 | model.ShowDepth5;

	PuzzleBase.Singleton.InitializeCamera(_stage.CameraAngle);
	PuzzleBase.Singleton.SetBackground(_stage.Background);
	PuzzleBase.Singleton.SetAmbientLightOfScene(_stage.AmbientLight);
	PuzzleBase.Singleton.SetBackgroundColorOfScene(_stage.BackgroundColor);
	PuzzleBase.Singleton.SetMainLightOfScene(_stage.MainLightColor,_stage.MainLightIntensity);
	PuzzleBase.Singleton.SetReflectedLightOfScene(_stage.ReflectedLightColor,_stage.ReflectedLightIntensity);
	PuzzleBase.Singleton.SetCameraPosition(_stage.InitCameraPosition);
	PuzzleBase.Singleton.SetCameraAngle(_stage.CameraAngle);
	PuzzleBase.Singleton.SetZoomRatio(_stage.InitZoomRatio,true);
	PuzzleBase.Singleton.SetRefereesFromModelObjects();
	// Stored here so that a later save in the save popup writes this angle back into the stage.
	PuzzleBase.Singleton.CameraBoxMoveAngle	= _stage.CameraAngle;
	PuzzleBase.Singleton.PostprocessAfterLoading();

	if (Application.isEditor && model.IsSyncToHD) {
		string				fileName= model.CurrentStage.GetDiskFileName();
		// Editor-only copy under Assets/Resources/Stages when IsSyncToHD is on; skipped when the
		// file name is only the extension.
		if (!fileName.Trim().Equals(".bytes")) {
			model.CurrentStage.SaveToFile(Application.dataPath + "/Resources/Stages/" + fileName);
			model.Message				= "[" + model.CurrentStage.Title + "] 스테이지가 HARDDISK와 싱크되었습니다.";
		}
	}

	Inactivate();
	}
}
