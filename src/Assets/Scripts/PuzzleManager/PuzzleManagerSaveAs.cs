/*
 * A three-level save popup. DrawL0 lists the groups; picking one queries its stages and opens
 * DrawL1, which offers a title field for saving the current model as a new stage and lists the
 * group's stages. Picking a stage opens DrawL2, prefilled with that stage's title, to overwrite
 * it. Both saves serialize the model's objects, stamp the time and camera angle onto CurrentStage,
 * start the SavePuzzleStage query and close the popup; only the overwrite also copies to disk in
 * the editor.
 */
using System;
using System.Linq;
using UnityEngine;

public class _SaveAs {
	// ==============================
	// === L0
	// ==============================
	public bool IsShowL0						= false;
	public int SelectedL0						= -1;

	public int Top								= 132;

	public PuzzleGroupList Groups;
	private PuzzleStage _stage;

	private GUIStyle _style						= new GUIStyle();
	private Vector2 _positionL0					= Vector2.zero;

	// ==============================
	// === L1
	// ==============================
	public bool IsShowL1						= false;
	public int SelectedL1						= -1;

	private Vector2 _L1Left						= Vector2.zero;
	private Vector2 _positionL1					= Vector2.zero;
	/// <summary>
	/// Title typed for a new stage; Inactivate empties it, while _title2 is refilled from the
	/// picked stage each time.
	/// </summary>
	private string _title						= string.Empty;

	// ==============================
	// === L2
	// ==============================
	public bool IsShowL2						= false;

	private Vector2 _L2Left						= Vector2.zero;
	private string _title2						= string.Empty;




	public _SaveAs() {
		Groups						= new PuzzleGroupList();
		_stage						= new PuzzleStage();

		_style.normal.textColor	= Color.white;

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
		IsShowL2					= false;

		SelectedL0					= -1;
		SelectedL1					= -1;

		Groups.Clear();
		if (_stage != null) _stage.Clear();

		_title						= string.Empty;
	// ==============================
	}




	public void DrawL0() {
	if (Groups.Count() == 0)
		return;

	GUIContent[] groupTitles		= new GUIContent[Groups.Count()];
	// Group titles only, without the count the load popup adds.
	for (int i=0; i<Groups.Count(); i++) groupTitles[i] = new GUIContent(Groups[i].Title);

	float max						= 0f;
	foreach (GUIContent gc in groupTitles) {
		max							= Mathf.Max(max,GUI.skin.GetStyle("Box").CalcSize(gc).x);
	}
	// +6f for Button's style:Padding
	// +16f for ScrollView's scrollbar
	max								+= 6f;

	Rect	boundary				= new Rect(112,Top,max + 16,Screen.height - Top - 10);
	Rect	viewRect				= new Rect(0,0,max,24 * groupTitles.Length);
	Rect	boxRect					= new Rect(boundary.xMin,boundary.yMin,viewRect.width + 1,Mathf.Min(viewRect.height,boundary.height) + 1);

	GUI.Box(boxRect,string.Empty);




	_positionL0					= GUI.BeginScrollView(boundary,_positionL0,viewRect);

	int	sel							= GUI.SelectionGrid(viewRect,SelectedL0,groupTitles,1,_style);
	if (sel != SelectedL0) {
		PuzzleGroup		group		= Groups[sel];
		if (group != null) {
			SelectedL0				= sel;
			group.Stages.Clear();

			// L1 starts 13 pixels inside the group panel at the clicked row; its title field is
			// drawn 20 pixels above that point.
			_L1Left					= new Vector2(boundary.xMax - 13,boundary.yMin + 24 * sel);

			PuzzleModel.Singleton.Message			= "[" + group.Title + "] 그룹의 스테이지 목록을 요청합니다.";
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
	if (group == null)
		return;

	Rect	labelNew					= new Rect(_L1Left.x,_L1Left.y - 20,200,18);
	Rect	textNew					= new Rect(_L1Left.x,labelNew.yMax + 2,200,25);
	Rect	okNew				= new Rect(textNew.xMax + 2,labelNew.yMax + 2,50,25);
	Rect	cancelNew			= new Rect(okNew.xMax + 2,labelNew.yMax + 2,50,25);

	// The new-stage field is hidden while the overwrite field is open.
	if (!IsShowL2) {
		GUI.Label(labelNew,"Input this stage title.");
		_title					= GUI.TextField(textNew,_title,100);
		if (GUI.Button(okNew,"OK")) {
			PuzzleModel			model		= PuzzleModel.Singleton;

			model.CurrentGroupTitle= group.Title;
			model.CurrentStage.Contents		= model.GetJsonOfObjects();
			model.CurrentStage.ModifiedTime	= DateTime.Now;
			model.CurrentStage.Title			= _title;
			// Unlike the overwrite in DrawL2, which keeps the picked stage's numbers, this save
			// clears the stage number and takes the group's number.
			model.CurrentStage.PuzzleStageNo	= 0;
			model.CurrentStage.PuzzleGroupNo	= group.PuzzleGroupNo;

			// Saves the angle PuzzleBase holds, which the load popup sets from each loaded stage.
			model.CurrentStage.CameraAngle		= PuzzleBase.Singleton.CameraBoxMoveAngle;

			PuzzleBase.Singleton.StartCoroutine(model.CurrentStage.QueryToServer("SavePuzzleStage","[" + model.CurrentStage.Title + "] 스테이지를 서버에 저장하였습니다."));
			// Inactivate clears Groups and _stage but leaves the model alone, so the save keeps
			// its data.
			Inactivate();
		}
		if (GUI.Button(cancelNew,"Cancel")) {
			Inactivate();
		}
	}

	if (group.Stages.Count() == 0)
		return;

	GUIContent[] stageTitles = new GUIContent[group.Stages.Count()];
	for (int i=0; i<group.Stages.Count(); i++) stageTitles[i] = new GUIContent(group.Stages[i].Title);

	float max						= 0f;
	foreach (GUIContent gc in stageTitles) {
		max							= Mathf.Max(max,GUI.skin.GetStyle("Box").CalcSize(gc).x);
	}
	// +6f for Button's style:Padding
	// +16f for ScrollView's scrollbar
	max								+= 6f;

	// The list sits 27 pixels below L1's anchor, leaving room for the 25-pixel title field and a
	// 2-pixel gap.
	Rect	boundary				= new Rect(_L1Left.x,_L1Left.y + 27,max + 16,Screen.height - _L1Left.y - 10 - 27);
	Rect	viewRect				= new Rect(0,0,max,24 * stageTitles.Length);
	Rect	boxRect					= new Rect(boundary.xMin,boundary.yMin,viewRect.width + 1,Mathf.Min(viewRect.height,boundary.height) + 1);

	GUI.Box(boxRect,string.Empty);




	_positionL1					= GUI.BeginScrollView(boundary,_positionL1,viewRect);

	int	sel							= GUI.SelectionGrid(viewRect,SelectedL1,stageTitles,1,_style);
	if (sel != SelectedL1) {
		SelectedL1				= sel;
		// Opens L2 at the clicked row, 13 pixels inside the stage list, and prefills the overwrite
		// title with the stage's current one.
		_L2Left					= new Vector2(boundary.xMax - 13,boundary.yMin + 24 * sel);
		PuzzleStage	subStage	= group.Stages[SelectedL1];
		_title2					= subStage.Title;
		IsShowL2				= true;
	}

	GUI.EndScrollView();
	// ======================
	if (IsShowL2) {
		DrawL2();
	} else {
		// Escape also closes the popup, but only while no overwrite field is open.
		if (Event.current.keyCode == KeyCode.Escape) {
			Inactivate();
		}
	int	id							= GUIUtility.GetControlID(FocusType.Passive);
	switch (Event.current.GetTypeForControl(id)) {
		case EventType.MouseDown:
			Inactivate();
		break;
	}
	}
	}




	private void DrawL2() {
	PuzzleGroup	group				= Groups[SelectedL0];
	if (group == null)
		return;

	PuzzleStage	subStage			= group.Stages[SelectedL1];
	if (subStage == null)
		return;

	Rect	labelOverwrite				= new Rect(_L2Left.x,_L2Left.y - 20,300,18);
	Rect	textOverwrite			= new Rect(_L2Left.x,labelOverwrite.yMax + 2,200,25);
	Rect	okOverwrite				= new Rect(textOverwrite.xMax + 2,labelOverwrite.yMax + 2,50,25);
	Rect	cancelOverwrite			= new Rect(okOverwrite.xMax + 2,labelOverwrite.yMax + 2,50,25);

	GUI.Label(labelOverwrite,"Input this stage title for overwrite.");
	_title2						= GUI.TextField(textOverwrite,_title2,100);
	if (GUI.Button(okOverwrite,"OK")) {
		PuzzleModel			model		= PuzzleModel.Singleton;

		model.CurrentGroupTitle= group.Title;
		model.CurrentStage.Contents		= model.GetJsonOfObjects();
		model.CurrentStage.ModifiedTime	= DateTime.Now;
		model.CurrentStage.Title			= _title2;
		// Copies the picked stage's own numbers instead of the group's, so the saved data carries
		// that stage's identity.
		model.CurrentStage.PuzzleStageNo	= subStage.PuzzleStageNo;
		model.CurrentStage.PuzzleGroupNo	= subStage.PuzzleGroupNo;

		model.CurrentStage.CameraAngle		= PuzzleBase.Singleton.CameraBoxMoveAngle;

		PuzzleBase.Singleton.StartCoroutine(model.CurrentStage.QueryToServer("SavePuzzleStage","[" + model.CurrentStage.Title + "] 스테이지를 서버에 저장하였습니다."));
		Inactivate();

		// Runs after Inactivate, which leaves the model alone, so CurrentStage still holds what
		// was just saved; the editor-only copy under Assets/Resources/Stages is skipped when the
		// file name is only the extension.
		if (Application.isEditor && model.IsSyncToHD) {
			string				fileName= model.CurrentStage.GetDiskFileName();
			if (!fileName.Trim().Equals(".bytes")) {
				model.CurrentStage.SaveToFile(Application.dataPath + "/Resources/Stages/" + fileName);
				model.Message				= "[" + model.CurrentStage.Title + "] 스테이지가 HARDDISK와 싱크되었습니다.";
			}
		}
	}
	if (GUI.Button(cancelOverwrite,"Cancel")) {
		Inactivate();
	}
	}
}
