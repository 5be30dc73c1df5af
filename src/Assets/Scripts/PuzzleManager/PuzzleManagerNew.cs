using UnityEngine;

public class _New {
	// ==============================
	// === L0
	// ==============================
	public bool IsShowL0						= false;
	private GUIStyle _style						= new GUIStyle();

	public float Top							= 7f;

	public _New() {
		_style.normal.textColor	= Color.white;

		Texture2D bic				= new Texture2D(2,2);
		Color[] cols				= new Color[4];
		for (int i=0; i<cols.Length; i++) cols[i] = new Color(0.3059f,0.3059f,0.3059f);
		bic.SetPixels(cols);
		bic.Apply();

		_style.onHover.background	=
		_style.onNormal.background	=
		_style.hover.background		= bic;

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
	// ==============================
	}




	public void DrawL0() {
	if (IsShowL0) {
	// =======================
		Rect	okNew			= new Rect(112,Top,50,25);
		Rect	cancelNew		= new Rect(okNew.xMax + 2,Top,50,25);

		if (GUI.Button(okNew,"OK")) {
			PuzzleModel			cm		= PuzzleModel.Singleton;

			cm.New();
			cm.InitializeUndo();

			PuzzleBase.Singleton.InitializeCamera(cm.CurrentStage.CameraAngle);
			cm.Message					= "새로운 스테이지를 열었습니다.";

			PuzzleBase.Singleton.SetAmbientLightOfScene(cm.CurrentStage.AmbientLight);
			PuzzleBase.Singleton.SetBackgroundColorOfScene(cm.CurrentStage.BackgroundColor);
			PuzzleBase.Singleton.SetMainLightOfScene(cm.CurrentStage.MainLightColor,cm.CurrentStage.MainLightIntensity);
			PuzzleBase.Singleton.SetReflectedLightOfScene(cm.CurrentStage.ReflectedLightColor,cm.CurrentStage.ReflectedLightIntensity);
			cm.ShowDepth			= cm.ShowDepth0 | cm.ShowDepth1 | cm.ShowDepth2 | cm.ShowDepth3 | cm.ShowDepth4 | cm.ShowDepth5;

			PuzzleBase.Singleton.SetRefereesFromModelObjects();
			PuzzleBase.Singleton.SetBackground(cm.CurrentStage.Background);
			PuzzleBase.Singleton.PostprocessAfterLoading();

			Inactivate();
		}

		if (GUI.Button(cancelNew,"Cancel")) {
			Inactivate();
		}
	// =======================
	}
	}
}
