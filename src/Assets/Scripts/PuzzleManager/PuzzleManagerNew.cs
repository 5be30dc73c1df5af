/*
 * An OK/Cancel strip for starting a new stage. OK resets the model and its undo history, then
 * applies the fresh stage's camera angle, lights, background colour and background, shows every
 * depth and rebuilds referees before closing; Cancel only closes.
 */
using UnityEngine;

public class _New {
	// ==============================
	// === L0
	// ==============================
	public bool IsShowL0						= false;
	private GUIStyle _style						= new GUIStyle();

	/// <summary>
	/// Y of the buttons; x is fixed at 112, as in the other popups, and Cancel sits 2 pixels right
	/// of OK.
	/// </summary>
	public float Top							= 7f;

	public _New() {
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
	// ==============================
	}




	public void DrawL0() {
	if (IsShowL0) {
	// =======================
		Rect	okNew			= new Rect(112,Top,50,25);
		Rect	cancelNew		= new Rect(okNew.xMax + 2,Top,50,25);

		if (GUI.Button(okNew,"OK")) {
			PuzzleModel			model		= PuzzleModel.Singleton;

			// New must run first, because every scene setting below is read from the fresh
			// CurrentStage.
			model.New();
			model.InitializeUndo();

			PuzzleBase.Singleton.InitializeCamera(model.CurrentStage.CameraAngle);
			model.Message					= "새로운 스테이지를 열었습니다.";

			PuzzleBase.Singleton.SetAmbientLightOfScene(model.CurrentStage.AmbientLight);
			PuzzleBase.Singleton.SetBackgroundColorOfScene(model.CurrentStage.BackgroundColor);
			PuzzleBase.Singleton.SetMainLightOfScene(model.CurrentStage.MainLightColor,model.CurrentStage.MainLightIntensity);
			PuzzleBase.Singleton.SetReflectedLightOfScene(model.CurrentStage.ReflectedLightColor,model.CurrentStage.ReflectedLightIntensity);
			// Turns on all six depth layers.
			model.ShowDepth			= model.ShowDepth0 | model.ShowDepth1 | model.ShowDepth2 | model.ShowDepth3 | model.ShowDepth4 | model.ShowDepth5;

			PuzzleBase.Singleton.SetRefereesFromModelObjects();
			PuzzleBase.Singleton.SetBackground(model.CurrentStage.Background);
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
