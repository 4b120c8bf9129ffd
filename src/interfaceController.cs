/*
 * Runs the menus and in-game UI of a block-stacking game. It switches between the config, game,
 * options, finish and tutorial panels and edits match settings held in Core.Config. Coins,
 * unlocked designs, sound flags and tutorial state are kept in PlayerPrefs. The config setters
 * clamp their values and ask gc to rebuild the starting scene with the current design's materials,
 * but only when a value actually changes. Rewarded ads work through PlayerPrefs: RequestRewarded
 * sets REWARD_STATUS to -1, and CheckRewardedVideo polls until that status leaves -1.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

///  INTERFACE CONTROLLER  ///
public class interfaceController : MonoBehaviour {
	
	// GameController
	public gameController gc;
	
	// UI Control Variables
	public Text              floorsReached;
	public GameObject        panelJuego;
	public GameObject        panelConfig;
	public GameObject        panelFinish;
	public GameObject        panelOptions;
	public GameObject        panelTutorial;
	
	// UI - Config
	public List<Sprite> designs;
	public Image currentDesign;
	
	public Text 			 configPlayers;
	public Text 			 floorsLbl;
	public Text 			 coinsLbl;
	
	public Text              playerLbl;
	public showTextForSeconds         addCoin;
	
	public Text              finishBlocks;
	public Text              finishFloors;
	
	public Button            doubleText;
	public Button            doubleImg;
	public Button            startGameButton;
	public GameObject        locked;
	
	public GameObject        panelBuyDesign;
	public Button            panelRewardCoins;
	public Text              userCoins;
	public Text              userCoins2;
	
	public Image SFXImage;
	public Image MusicImage;
	
	public AudioSource SFX_Source;
	public AudioSource Music_Source;
	
	public Text designIndexLbl;

	public GameObject playAlonePanel;
	public Toggle playAlone;
	public Text info;

	// Design texture
	public List<Material> blocksMatF1 = new List<Material>();
	public List<Material> blocksMatF2 = new List<Material>();
	public List<Material> blocksMatF3 = new List<Material>();

	/**			Private properties		**/
	private int 			 curDesignIndex;
	/// <summary>
	/// Set by ShowFinishPanel. A successful type 0 reward adds it to COINS a second time.
	/// </summary>
	private int				 coinsOnHold;
	/**********************************/
	void Awake () {
		// Runs in Awake so gc is already set when Start reads gc.useAds.
		gc = GameObject.FindGameObjectWithTag("GameController").GetComponent<gameController>();
	}
	
	
	void Start () {
		if(gc.useAds == true){
			Core.PreloadRewardedVideo();
			Core.PreloadInterstitial();
		}

		locked.SetActive(false);
		panelBuyDesign.SetActive(false);
		
		// Load SoundSettings
		SFXImage.color   = new Color(1,1,1, (PlayerPrefs.GetInt("Sound_SFX")   == 0) ? .25f : 1f);
		MusicImage.color = new Color(1,1,1, (PlayerPrefs.GetInt("Sound_Music") == 0) ? .25f : 1f);
	}
	
	
	void LateUpdate () {
		// Reads COINS every frame, so coins added by the coroutines show up at once.
		userCoins.text          = PlayerPrefs.GetInt("COINS").ToString();
		userCoins2.text			= PlayerPrefs.GetInt("COINS").ToString();
		floorsReached.text      = "FLOORS: " + gc.floorsReached;
		playerLbl.text          = "PLAYER: " + gc.player;
		coinsLbl.text			= PlayerPrefs.GetInt("COINS").ToString();
		info.text               = "Estabilidad: " + gc.currentInstability() + "     Estabilidad/bloque: " + gc.currentInstabilityAvg();
	}
	
	/****************************** MODE ******************************/
	public void setMode (int mode) {
		// Keeps the previous mode so the scene is rebuilt only on a real change. ShowConfigPanel
		// passes the current mode, so that call triggers no rebuild.
		gameMode oldMode = Core.Config.mode;
		
		Core.Config.mode = (gameMode) mode;
		
		if(Core.Config.mode != oldMode){
			gc.RefreshInitialScene(blocksMatF1[curDesignIndex], blocksMatF2[curDesignIndex], blocksMatF3[curDesignIndex]);
		}
		
		gc.audioClick();
	}
	/******************************************************************/
	public void setFloors (int incrementer) {
		// Floors run from 10 to 26. Pressing past a bound plays the denied sound, and the clamp
		// then undoes the step. For example, at 26 a +1 gives 27, which clamps back to 26, so
		// nothing is rebuilt.
		if(Core.Config.initFloors == 10 && incrementer == -1
		|| Core.Config.initFloors == 26 && incrementer == 1){
			gc.audioClickDenied();
		}else{
			gc.audioClick();
		}
		
		int   oldFloor = Core.Config.initFloors;
		
		Core.Config.initFloors += incrementer;
		Core.Config.initFloors  = Mathf.Max(10, Mathf.Min(26, Core.Config.initFloors));
			
		floorsLbl.text = Core.Config.initFloors.ToString();
		
		if(Core.Config.initFloors != oldFloor){
			gc.RefreshInitialScene(blocksMatF1[curDesignIndex], blocksMatF2[curDesignIndex], blocksMatF3[curDesignIndex]);
		}
	}
	/******************************************************************/
	public void setPlayer (int incrementer) {
		// Players run from 1 to 6 and are clamped the same way as floors.
		if(Core.Config.players == 1 && incrementer == -1
		|| Core.Config.players == 6 && incrementer == 1){
			gc.audioClickDenied();
		}else{
			gc.audioClick();
		}
		
		Core.Config.players += incrementer;
	
		Core.Config.players  = Mathf.Max(1, Mathf.Min(6, Core.Config.players));
			
		configPlayers.text = Core.Config.players.ToString();

		// The play-alone option appears only for a single player. Any larger count forces
		// playAlone off.
		playAlonePanel.SetActive(Core.Config.players == 1);

		if (Core.Config.players > 1)
			Core.Config.playAlone = false;
	}

	public void ChangePlayAlone ()
	{
		Core.Config.playAlone = playAlone.isOn;
	}
	/******************************************************************/
	public void setDesign (int incrementer) {
		gc.audioClick();
		
		int   oldIndex = curDesignIndex;
		
		curDesignIndex += incrementer;
		// Clamps into the list's range. With 4 designs, index 3 plus 1 stays at 3.
		curDesignIndex  = Mathf.Max(0, Mathf.Min(designs.Count - 1, curDesignIndex));
		
		currentDesign.sprite = designs[curDesignIndex];
		
		if(curDesignIndex != oldIndex){
			gc.RefreshInitialScene(blocksMatF1[curDesignIndex], blocksMatF2[curDesignIndex], blocksMatF3[curDesignIndex]);
		}
		
		// A design counts as owned only when SKIN plus its index is 1. Otherwise Start is disabled
		// and the lock and buy panel are shown.
		startGameButton.interactable 	= (PlayerPrefs.GetInt("SKIN" + curDesignIndex) == 1);
		locked.SetActive              	   (PlayerPrefs.GetInt("SKIN" + curDesignIndex) != 1);
		panelBuyDesign.SetActive              (PlayerPrefs.GetInt("SKIN" + curDesignIndex) != 1);
		
		designIndexLbl.text = (curDesignIndex + 1).ToString();
	}
	/******************************* SHOW PANELS *******************************/
	public void ShowConfigPanel () {
		Time.timeScale     = gc.gameSpeed;
		
		gc.audioClick();
		
		// Resets all settings to a fresh gameConfig. The setters below, called with 0, then sync
		// labels and panels without changing any value.
		Core.Config        = new gameConfig();
	
		panelConfig.SetActive(true);
		panelFinish.SetActive(false);
		panelJuego.SetActive(false);
		panelOptions.SetActive(false);
		
		// Reset before setDesign(0), so that call finds no change and skips the rebuild. The final
		// RefreshInitialScene with nulls does the rebuild instead.
		curDesignIndex = 0;
		
		setMode(          (int) Core.Config.mode);
		setFloors(           0);
		setPlayer(           0);
		setDesign(          0);

		Camera.main.transform.position    = new Vector3(-13,  0, -13);
		Camera.main.transform.eulerAngles = new Vector3( 15, 45,   0);
		
		if(gc.useAds == true){
			Core.HideBanner();
		}
		
		gc.RefreshInitialScene(null, null, null);
	}
	
	
	public void ShowFinishPanel () {
		if(Core.AllowInterstitial(0f) && gc.useAds == true)
			Core.ShowPreloadedInterstitial();
			
		panelConfig.SetActive(false);
		panelFinish.SetActive(true);
		panelJuego.SetActive(false);
		panelOptions.SetActive(false);
		
		// Floors earned are those built above the starting height. Each floor is worth 8 coins and
		// each discarded block 2. For example, 5 blocks and 3 floors give 10 + 24 = 34 for
		// coinsOnHold.
		int   floors = (gc.floorsReached - gc.initFloors());
		
		finishBlocks.text = string.Format("You moved {0} blocks = {1}", gc.blocksDiscard, gc.blocksDiscard * 2);
		finishFloors.text = string.Format("Yoy built {0} floors = {1}", floors,           floors          * 8);  
		
		coinsOnHold = (gc.blocksDiscard * 2) + (floors * 8);
		
		// Credits only the floor coins, one floor at a time.
		StartCoroutine(coinsCount(floors, 8));
		
		doubleText.gameObject.SetActive(true);
		doubleImg.gameObject.SetActive(true);
	}
	
	
	IEnumerator coinsCount (int floors, int floorValue) {
		// WaitForSeconds uses scaled time, so this count slows or stops with Time.timeScale.
		yield return new WaitForSeconds(1.0f);
		
		for(int x = 0; x < floors; x++){
			gc.audioCoinCount();
			PlayerPrefs.SetInt("COINS", PlayerPrefs.GetInt("COINS") + floorValue);
			yield return new WaitForSeconds(0.8f);
		}
	}
	
	
	public void ShowGamePanel () {	
		// Skips the banner when returning from the options panel.
		if(panelOptions.activeSelf == false && gc.useAds == true){
			Core.ShowAdBanner();
		}
	
		Time.timeScale = gc.gameSpeed;
		
		panelConfig.SetActive(false);
		panelFinish.SetActive(false);
		panelOptions.SetActive(false);
		panelJuego.SetActive(true);
	}
	
	
	public void ShowPanelOptions () {
		// Setting timeScale to 0 pauses the game while options are open.
		Time.timeScale = 0.0f;
		
		panelConfig.SetActive(false);
		panelFinish.SetActive(false);
		panelJuego.SetActive(false);
		panelOptions.SetActive(true);
	}
	/***************************************************************************/
	
	
	public void StartGame (bool repeatingLevel = false) {
		gc.audioClick();
		
		// On a replay the scene is rebuilt with the current design before the new game starts.
		if(repeatingLevel == true){
			gc.RefreshInitialScene(blocksMatF1[curDesignIndex], blocksMatF2[curDesignIndex], blocksMatF3[curDesignIndex]);
		}
		
		ShowGamePanel();
		
		gc.InitNewGame();
		// Runs after InitNewGame. On a first play this opens the tutorial and pauses the game.
		ShowPanelTutorial();
	}
	
	
	public void RequestRewarded (int type) {
		// Disables the reward buttons right away. If a request is already pending they stay
		// disabled, and CheckRewardedVideo later turns them back on.
		panelRewardCoins.interactable = false;
		doubleText.interactable       = false;
		doubleImg.interactable        = false;

		if(PlayerPrefs.GetInt("REWARD_STATUS") == -1){
			return;
		}
		
		PlayerPrefs.SetInt("REWARD_TYPE",     type);
		PlayerPrefs.SetInt("REWARD_STATUS",     -1);

		if(gc.useAds == true){
			Core.ShowRewarded();
		}else{
			// Without ads the reward succeeds at once.
			PlayerPrefs.SetInt("REWARD_STATUS", 1);
		}

		StartCoroutine(CheckRewardedVideo());
	}
	
	
	public void VolumeControl (string type) {
		// Flips the flag between 0 and 1. A missing key reads as 0 and becomes 1.
		PlayerPrefs.SetInt(type, (PlayerPrefs.GetInt(type) == 1) ? 0 : 1);

		if(type == "Sound_SFX"){
			SFXImage.color = new Color(1,1,1, (PlayerPrefs.GetInt(type) == 0) ? .25f : 1f);
			SFX_Source.mute = (PlayerPrefs.GetInt(type) == 0);
		}
			
		if(type == "Sound_Music"){
			MusicImage.color = new Color(1,1,1, (PlayerPrefs.GetInt(type) == 0) ? .25f : 1f);
			Music_Source.mute = (PlayerPrefs.GetInt(type) == 0);
		}
	}
	
	
	IEnumerator CheckRewardedVideo () {
		// Uses real time so polling goes on even when timeScale is 0.
		while(PlayerPrefs.GetInt("REWARD_STATUS") == -1)
			yield return new WaitForSecondsRealtime(0.5f);
		
		int   type = PlayerPrefs.GetInt("REWARD_TYPE");
		
		if(PlayerPrefs.GetInt("REWARD_STATUS") == 1){	// Success
		
			// Type 0 pays coinsOnHold again, doubling the finish payout. Type 1 pays a flat 75.
			if(type == 0)
				PlayerPrefs.SetInt("COINS", PlayerPrefs.GetInt("COINS") + coinsOnHold  );
			
			if(type == 1)
				PlayerPrefs.SetInt("COINS", PlayerPrefs.GetInt("COINS") + 75);
			
			
			gc.audioBuy();
			
			panelRewardCoins.interactable = true;
			doubleText.interactable       = true;
			doubleImg.interactable        = true;
			
			// Hides the double buttons so the finish payout can be doubled only once.
			doubleText.gameObject.SetActive(false);
			doubleImg.gameObject.SetActive(false);
		
		}else if(PlayerPrefs.GetInt("REWARD_STATUS") == 0){	// Ad Fail
			
			panelRewardCoins.interactable = true;
			doubleText.interactable       = true;
			doubleImg.interactable        = true;
		}
	}
	
	
	public void BuyDesign () {
		// A design costs 500 coins. With fewer coins the call does nothing.
		if(PlayerPrefs.GetInt("COINS") < 500)
			return;
		
		gc.audioBuy();
		
		PlayerPrefs.SetInt("COINS", PlayerPrefs.GetInt("COINS") - 500);
		PlayerPrefs.SetInt("SKIN" + curDesignIndex, 1);
		
		// A step of 0 only refreshes the lock state and Start button for the design that was just
		// bought.
		setDesign(0);
	}

	public void ShowPanelTutorial () {

		// Once the tutorial is marked done, this call does nothing.
		if(PlayerPrefs.GetInt("TUTORIALDONE") == 1)
			return;
		
		// Toggles the tutorial. Opening it pauses the game; closing it restores gameSpeed and
		// marks the tutorial done.
		Time.timeScale = (panelTutorial.activeSelf == true) ? gc.gameSpeed : 0.0f;

		if(panelTutorial.activeSelf == true) {
			PlayerPrefs.SetInt("TUTORIALDONE", 1);
		}

		panelTutorial.SetActive((panelTutorial.activeSelf == false) ? true : false);
	}
}
