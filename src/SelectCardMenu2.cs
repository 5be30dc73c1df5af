/*
 * Shows the pre-stage screen where the player can toggle up to three paid helper cards (two easy
 * cards and one quick card) before starting the stage held in the static SI. Awake clears the
 * score fields and starts two server queries; their callbacks later fill in the player's own best
 * score and ranking and the stage's top score and holder ID, and OnGUI shows "---" until those
 * values arrive. OnGUI toggles the card flags and keeps _requiredGold in step with them. The play
 * button either calls PlayGame or, when the cards cost more gold than the player has, opens a
 * dialog that calls back GotoShop. PlayGame passes the card choices to static PuzzlePlayer fields,
 * charges the gold and loads the puzzle scene, so SI must be set before this menu wakes.
 */
using UnityEngine;
using System.Collections;
using System;

public class SelectCardMenu2 : BaseMenu {
	#region TEXTURE & RECT
	private Texture _texTitleFrame;
	private Rect _rectTitleFrame;
	
	private Texture _texBottomBackground;
	private Rect _rectBottomBackground;
	
	private Texture[] _texPlay = new Texture[2];
	private Rect _rectPlay;
	
	/// <summary>
	/// Each card state is 0 (not chosen) or 1 (chosen) and is used directly as the index of the
	/// texture to draw.
	/// </summary>
	private Texture[] _texEasyCard = new Texture[3];
	private uint _easyCard0 = 0, _easyCard1 = 0;
	private Rect _rectEasyCard0, _rectEasyCard1;
	
	private Texture[] _texQuickCard = new Texture[3];
	private uint _quickCard = 0;
	private Rect _rectQuickCard;
	#endregion
	
	public GUISkin SkinCustom;
	/// <summary>
	/// Read by Awake and PlayGame through SerialNo, so it must hold the target stage before this
	/// component's Awake runs.
	/// </summary>
	public static StageInfo SI;
	
	private bool _isLoading = false;
	
	/// <summary>
	/// Starts at -1, which selects the NO_DESC text; the card buttons set 0, 1 or 2 to pick the
	/// matching description.
	/// </summary>
	private int _selectCard = -1;

	/// <summary>
	/// These are written from the server callbacks in Awake, which reset them to 0 first so values
	/// from an earlier stage are not shown while a query is pending.
	/// </summary>
	private static uint _myHighScore = 0;
	private static uint _myHighRanking = 0;
	private static uint _highScore = 0; 
	private static uint _requiredGold = 0;

	private int _floorNumber = 0;
	/// <summary>
	/// A one-shot request: when set, the next Awake calls ClearMyCTS once and clears the flag.
	/// </summary>
	public static bool ClearMyCTSFlag = false;
	
	private static string _highID = string.Empty;

	private string _strEasyCardDesc, _strQuickCardDesc, _strKeyCardDesc, _strNoDesc;
	
	protected override void Awake() {
		if(ClearMyCTSFlag) {
			ClearMyCTS(); ClearMyCTSFlag = false;
		}
		
		base.Awake();
		_isLoading = false;
		// Line spacing scales with the ratio of GUI to screen height, for example 0.17 * 960 / 480
		// * 20 = 6.8, which rounds to 7.
		_dialogFont.Leading = Mathf.RoundToInt(0.17f * PuzzleModel.GUIResolution.y / Screen.height * _dialogFont.FontSize);
		_floorNumber = PuzzleModel.Singleton.ClientData.CurrentFloorNumber;
		
		_requiredGold = 0;
		_myHighScore = 0;
		_myHighRanking = 0;
		ClientScore scoreQuery = new ClientScore(); 
		scoreQuery.ClientUserNo = PuzzleModel.Singleton.ClientUser.ClientUserNo; 
		scoreQuery.SerialNo = SI.SerialNo;
		scoreQuery.SlotNo = 0;
		// Runs when the query completes, possibly several frames later; OnGUI reads the fields
		// every frame, so the values appear as soon as they are set.
		PuzzleObject.PostQueryProcess scoreLoaded = delegate(PuzzleObject thisObj) {
			ClientScore ret = thisObj as ClientScore;
			_myHighScore = ret.Score;
			_myHighRanking = ret.Ranking;
			Debug.Log("Stage Ranking = " + ret.Ranking + ", Stage Score = " + ret.Score);
			Debug.Log("TotalScore(S) = " + ret.TotalScore + ", TotalScore(C) = " + PuzzleModel.Singleton.ClientData.GetTotalStageScore());
		};
		StartCoroutine(scoreQuery.QueryToServer("LoadClientScore", "SEND TO SERVER.", scoreLoaded, null));
		
		_highScore = 0;
		ClientHighScoreBySerialNo highScoreQuery = new ClientHighScoreBySerialNo(); 
		highScoreQuery.SerialNo = SI.SerialNo;
		PuzzleObject.PostQueryProcess highScoreLoaded = delegate(PuzzleObject thisObj) { 
			ClientHighScoreBySerialNo ret = thisObj as ClientHighScoreBySerialNo; 
			_highID = ret.ID;
			_highScore = ret.Score; 
		};
		StartCoroutine(highScoreQuery.QueryToServer("LoadClientHighScoreBySerialNo", "SEND TO SERVER.", highScoreLoaded, null));
	}
	
	protected override void Start() {
		base.Start();
		InitBottomIcon(true);
		Background.guiTexture.texture = LoadTexture("SelectCardMenu_BackGroundPlate");

		// TEXTURE & RECT
		string[] strTitles = {
			"MenuTitle_FloorB1", "MenuTitle_FloorLobby", "MenuTitle_Floor1st", "MenuTitle_Floor2nd", "MenuTitle_Floor3rd",
			"MenuTitle_Floor4th", "MenuTitle_Floor5th", "MenuTitle_Floor6th", "MenuTitle_Floor7th", "MenuTitle_Floor8th",
		};
		// The array is offset by one so that basement floor -1 maps to index 0 and lobby floor 0
		// maps to index 1; the floor number must lie between -1 and 8.
		_texTitleFrame = LoadTexture(strTitles[_floorNumber + 1]);
		_rectTitleFrame = StratchRect.Center(0.5f, 0.053f, _texTitleFrame);
		
		_texBottomBackground = LoadTexture("Common_BottomGears");
		_rectBottomBackground = StratchRect.BottomByFixedScale(0.5f, 1, _texBottomBackground);

		// Only slots 0 and 1 are loaded, matching the two card states 0 and 1.
		for(int i = 0; i < 2; ++i) {
			_texEasyCard[i] = LoadTexture("SelectCardMenu_EasyCard" + i);
			_texQuickCard[i] = LoadTexture("SelectCardMenu_QuickCard" + i);
		}

		// Clears all three flags so that they agree with _requiredGold, which Awake set to 0.
		CalcCardState();
		// Slot 0 is drawn when the player can afford the chosen cards, and slot 1 when they cannot
		// or while a scene is loading.
		_texPlay[0] = LoadTexture("SelectCardMenu_Go1");
		_texPlay[1] = LoadTexture("SelectCardMenu_Go");
		// GetResolution picks one of three variants depending on the GUI resolution; every card
		// rect is sized from the unselected texture.
		_rectEasyCard0 = GetResolution<Rect>( StratchRect.Center(0.187f, 0.51f, _texEasyCard[0])
				                            , StratchRect.Center(0.22f, 0.51f, _texEasyCard[0])
		                                    , StratchRect.Center(0.172f, 0.51f, _texEasyCard[0]));
		_rectEasyCard1 = GetResolution<Rect>( StratchRect.Center(0.5f, 0.51f, _texEasyCard[0])
				                            , StratchRect.Center(0.5f, 0.51f, _texEasyCard[0])
				                            , StratchRect.Center(0.5f, 0.51f, _texEasyCard[0]));
		_rectQuickCard = GetResolution<Rect>( StratchRect.Center(0.813f, 0.51f, _texQuickCard[0])
				                            , StratchRect.Center(0.78f, 0.51f, _texQuickCard[0])
		                                    , StratchRect.Center(0.825f, 0.51f, _texQuickCard[0]));
		_rectPlay = GetResolution<Rect>( StratchRect.Center(0.5f, 0.845f, _texPlay[0])
		                               , StratchRect.Center(0.5f, 0.835f, _texPlay[0])
		                               , StratchRect.Center(0.5f, 0.85f, _texPlay[0]));
		
		_strEasyCardDesc = DialogManager.GetSentence("EASY_CARD_DESC");
		_strQuickCardDesc = DialogManager.GetSentence("QUICK_CARD_DESC");
		_strKeyCardDesc = DialogManager.GetSentence("KEY_CARD_DESC"); 
		_strNoDesc = DialogManager.GetSentence("NO_DESC");
	}
	
	private void CalcCardState() {
		_easyCard0 = 0;
		_easyCard1 = 0;
		_quickCard = 0;
	}
	
	/// <summary>
	/// Recomputes the cost from the flags alone; for example, both easy cards plus the quick card
	/// cost 100 + 100 + 50 = 250.
	/// </summary>
	private uint CalcCardPrices() {
		uint result = 0;
		if(_easyCard0 == 1) result += 100;
		if(_easyCard1 == 1) result += 100;
		if(_quickCard == 1) result += 50;
		return result;
	}
	
	/// <summary>
	/// Ranking 0 produces no suffix; for example, 5 gives "(5th)".
	/// </summary>
	private string EnglishRanking(uint rank) {
		switch(rank) {
		case 0: return string.Empty;
		case 1: return "(" + Convert.ToString(rank) + "st)";
		case 2: return "(" + Convert.ToString(rank) + "nd)";
		case 3: return "(" + Convert.ToString(rank) + "rd)";
		default: return "(" + Convert.ToString(rank) + "th)";
		}
	}
	
	protected override void OnGUI() {
		GUI.skin = SkinCustom;
		GUILayout.BeginArea(new Rect(0.0f, 0.0f, Screen.width, Screen.height));

		DrawMyScoreOnGUI();

		GUI.DrawTexture(_rectTitleFrame, _texTitleFrame); // MENU TITLE
		GUI.DrawTexture(_rectBottomBackground, _texBottomBackground); // BOTTOM BACKGROUND
		
		// A ranking of 0 means no ranked score has arrived, so a placeholder is drawn instead.
		if(0 < _myHighRanking) {
			string str = Convert.ToString(_myHighScore) + EnglishRanking(_myHighRanking);
			_dialogFont.DrawLeftStringOnGUI(0.49f, 0.18f, str, 0, true);
		} else {
			_dialogFont.DrawLeftStringOnGUI(0.49f, 0.18f, "---", 0, true);
		}
		if(0 < _highScore) {
			string str = Convert.ToString(_highScore) + "(" + _highID + ")";
			_dialogFont.DrawLeftStringOnGUI(0.49f, 0.23f, str, 0, true);
		} else {
			_dialogFont.DrawLeftStringOnGUI(0.49f, 0.23f, "---", 0, true);
		}
		
		// CARD EASY0
		if(StratchGUI.Button(_rectEasyCard0, _texEasyCard[_easyCard0]) && !_isLoading) {
			// The button is drawn even while loading, but clicks are ignored then; each toggle
			// adds or removes that card's price, so _requiredGold only drops after a matching add.
			if(_easyCard0 == 1) {
				_easyCard0 = 0; _requiredGold -= 100;
			} else {
				_easyCard0 = 1; _requiredGold += 100;
			}
			// Selects the description shown below the cards.
			_selectCard = 0;
			Camera.main.audio.clip = FadeOutClip; Camera.main.audio.Play();

		}
		// CARD EASY1
		if(StratchGUI.Button(_rectEasyCard1, _texEasyCard[_easyCard1]) && !_isLoading) {
			if(_easyCard1 == 1) {
				_easyCard1 = 0; _requiredGold -= 100;
			} else {
				_easyCard1 = 1; _requiredGold += 100;
			}
			_selectCard = 1;
			Camera.main.audio.clip = FadeOutClip; Camera.main.audio.Play();
		}

		// CARD QUICK
		if(StratchGUI.Button(_rectQuickCard, _texQuickCard[_quickCard]) && !_isLoading) {
			if(_quickCard == 1) {
				_quickCard = 0; _requiredGold -= 50;
			} else {
				_quickCard = 1; _requiredGold += 50;
			}
			_selectCard = 2;
			Camera.main.audio.clip = FadeOutClip; Camera.main.audio.Play();
		}

		// CARD DESC
		string strDesc;
		switch(_selectCard) {
		case 0: case 1: strDesc = _strEasyCardDesc; break;
		case 2: strDesc = _strQuickCardDesc; break;
		case 3: strDesc = _strKeyCardDesc; break;
		default: strDesc = _strNoDesc; break;
		}
		// The text layout depends on the GUI width; 320 and 640 share the same positions.
		switch((int)PuzzleModel.GUIResolution.x) {
		case 320:
		case 640:
			_dialogFont.DrawRightStringOnGUI(0.71f, 0.353f, _requiredGold.ToString() + " G", 0, true);
			_dialogFont.DrawStringOnGUIAtRatioPosition(0.075f, 0.64000005f, 0.85f, 0.16f, strDesc, 0, true);
			break;
		case 768:
			_dialogFont.DrawRightStringOnGUI(0.685f, 0.353f, _requiredGold.ToString() + " G", 0, true);
			_dialogFont.DrawStringOnGUIAtRatioPosition(0.125f, 0.64500004f, 0.75f, 0.16f, strDesc, 0, true);
			break;
		default:
			_dialogFont.DrawRightStringOnGUI(0.73f, 0.352f, _requiredGold.ToString() + " G", 0, true);
			_dialogFont.DrawStringOnGUIAtRatioPosition(0.03f, 0.648f, 0.95f, 0.16f, strDesc, 0, true);
			break;
		} 

		// PLAY BUTTON
		uint price = CalcCardPrices();
		// For example, a price of 250 with 200 gold falls to the else branch, which draws the
		// other play texture and offers the shop.
		if(!_isLoading && price <= PuzzleModel.Singleton.ClientData.Gold) {
			if(StratchGUI.Button(_rectPlay, _texPlay[0])) { 
				// Set before PlayGame so that further clicks do nothing; PlayGame clears it again
				// if the stage fails to load.
				_isLoading = true; 
				PlayGame();
			}
		} else {
			if(StratchGUI.Button(_rectPlay, _texPlay[1]) && !_isLoading) {
				// The dialog reports the chosen button label to GotoShop on this gameObject.
				OS.ShowDialog(DialogManager.GetSentence("DIA-NEED-GOLD"), 
				              DialogManager.GetSentence("DIA-NEED-BUY-GOLD"), 
				              DialogManager.GetSentence("DIA-YES"), 
				              DialogManager.GetSentence("DIA-NO"),
				              gameObject, "GotoShop");
			} 
		}
		
		DrawBottomIcon(true);
		
		GUILayout.EndArea();
		base.OnGUI();
	}
	
	/// <summary>
	/// Prepares the static PuzzlePlayer state; a null hashtable from the stage file counts as a
	/// failed load and re-enables the menu.
	/// </summary>
	private void PlayGame() {
		PuzzlePlayer.SI = SI;
		PuzzlePlayer.Stage = new PuzzleStage();
		PuzzlePlayer.JsonOfScrolls = string.Empty;
		PuzzlePlayer.DoSendDebugRecord = false;
		Hashtable ht = null;
		PuzzlePlayer.Stage.LoadFromFileBySerialNo(SI.SerialNo, out ht);
		if(ht != null) {
			PuzzlePlayer.HashtableOfObjects = ht;
			
			// The easy card level is the number of easy cards chosen, from 0 to 2.
			PuzzlePlayer.EasyCardLevel = 0;
			if(_easyCard0 == 1) PuzzlePlayer.EasyCardLevel++;
			if(_easyCard1 == 1) PuzzlePlayer.EasyCardLevel++;
			PuzzlePlayer.QuickCard = 1 == _quickCard;
			Debug.Log("Easy Level = " + PuzzlePlayer.EasyCardLevel);
			
			// Charges _requiredGold, marks the stage as paid if it was not already, and saves the
			// client data only when something was spent.
			if(0 < _requiredGold) {
				PuzzleModel.Singleton.ClientData.Gold -= _requiredGold;
				if(PuzzleModel.Singleton.ClientData.IsPaidStage(SI.SerialNo) == false) {
					PuzzleModel.Singleton.ClientData.SetPaidStage(SI.SerialNo);
				}
				PuzzleModel.Singleton.SaveToFileForClientData();
			}
			
			// Stage HC-12 returns to the credits instead of the stage list.
			if(!SI.SerialNo.Equals("HC-12")) {
				PuzzlePlayer.ReturnLevel = "SelectStageMenu";
			} else {
				PuzzlePlayer.ReturnLevel = "CreditsMenu";
			}
			LoadScene("PuzzlePlayer", 0.7f);
		   
			// Analytics events are sent after the scene load is requested, once per card type
			// used.
			if(0 < PuzzlePlayer.EasyCardLevel) OS.LogEvent("UseEasyCard", "StageNo", SI.FloorName() + "-" + SI.Number.ToString());
			if(PuzzlePlayer.QuickCard) OS.LogEvent("UseQuickCard", "StageNo", SI.FloorName() + "-" + SI.Number.ToString());
		} else {
			_isLoading = false;
		}
	}
	
	/// <summary>
	/// Only the "Yes" label leads anywhere; the current scene is pushed first so the shop can
	/// return to it.
	/// </summary>
	public void GotoShop(string selectedButton) {
		if(selectedButton == "Yes") {
			_isLoading = true;
			PushSceneHistory(Application.loadedLevelName);
			LoadScene("ShopMenu", 0.7f);
		}
	}
}
