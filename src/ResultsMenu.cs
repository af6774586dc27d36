/*
 * Runs the end-of-level results screen for both wins and losses. Show does the bookkeeping first:
 * stamina, the dynamic difficulty multiplier, coins, distance, level progress, analytics and a
 * cloud save. It then starts the ShowInternal coroutine, which freezes game time and builds one
 * DOTween sequence on unscaled time to reveal the screen, score bar, coins, reward box and ad
 * button. CheckAnyKey runs alongside it. While the sequence plays, any input skips to its end;
 * once ShowOnComplete has run, the next input clicks the reward box button, which tracks loot and
 * loads the menu level. Coins are doubled either by a watched ad (DoublePoints) or automatically
 * when the starter package is owned.
 */
using System.Collections;
using DG.Tweening;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using _WildCity;
using _WildCity.Map;
using _WildCity.Menu;
using _WildCity.PowerUp;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;
using CloudOnce;
using _WildCity.Rewards;
using System;
using AdvancedInspector;
using THUtils;

public class ResultsMenu : _WildCity.Menu.MenuBase<ResultsMenu>
{
	[SerializeField] Text		_coinsText;
	[SerializeField] GameObject	_coinsParent;
	[SerializeField] GameObject	_wonTextHolder;
	[SerializeField] Text		_wonText;
	[SerializeField] GameObject	_lostTextHolder;
	[SerializeField] GameObject	_rewardBoxParent;
	[SerializeField] Image		_rewardBoxImage;
	[SerializeField] Text		_rewardBoxNameText;
	[SerializeField] GameObject _pauseButton;
	[SerializeField] GameObject _showAdButton;
    [SerializeField] float		_popupDelayWon = 0.3f;
	[SerializeField] float		_popupDelayLost = 1f;
	[SerializeField] Text		_scoreText;
	[SerializeField] Image		_scoreBarSteps;
	[SerializeField] Image		_scoreBarHighscore;
	[SerializeField] GameObject	_stepsText;
	[SerializeField] GameObject	_newHighscoreText;
	[SerializeField] GameObject	_resultsBG;
	[SerializeField] Text		_continueButtonText;
	[SerializeField] float		_stepsHighscorePause = 1.5f;
	[SerializeField] Text		_levelText;
	[SerializeField] AudioClip	_levelWonSound;
	[SerializeField] Button		_doubleCoinsButton;
	[SerializeField] ParticleSystem _doubleCoinsParticles;
	[SerializeField] ParticleSystem _winParticle;
	[SerializeField] ParticleSystem _fireworksParticle;
	[SerializeField] ParticleSystem _boxParticle;
	[SerializeField] AudioClip _openSound;

	/// <summary>
	/// True while the results sequence plays, so that input in CheckAnyKey's first loop completes
	/// the sequence; ShowOnComplete clears it to start the second loop.
	/// </summary>
	bool						_checkAnyKey;
	Sequence					_sequence;
	/// <summary>
	/// Running total of ScoreLevel already counted by earlier Show calls on this instance, so that
	/// only new distance is added each time.
	/// </summary>
	private int distaceLastTime;

	/// <summary>
	/// Coins reported by TrackLevelLoot: set to the collected count in Show and raised by CoinCount
	/// when coins are doubled.
	/// </summary>
	int _coinLoot;

	#region Reward Settings
	Button _rewardBoxButton;
	EventSystem _eventSystem;
	bool _doubleCoinsAnim = false;
	#endregion

	/// <summary>
	/// Set by the double-coins button; while true, CheckAnyKey will not fire the continue click. It
	/// is cleared one second after the ad succeeds or fails.
	/// </summary>
	bool _doubleCoinsActive = false;

	public void Show (bool hasFinishedLevel, int coinCount, int diamondCount, bool doDelay)
	{
		Debug.Log("ResultsMenu Shown");
		// The lazily fetched button doubles as a marker that the listeners are already attached,
		// so repeated Show calls do not stack duplicate handlers.
		if(_rewardBoxButton == null)
		{
			_rewardBoxButton = _rewardBoxImage.GetComponent<Button>();
			_rewardBoxButton.onClick.AddListener(()=>{
				TrackLevelLoot ();
				MapManager.LoadMenuLevel();
			});

			_doubleCoinsButton.onClick.AddListener(()=>{
				_doubleCoinsActive = true;
			});
		}
		// Finishing LevelNumber 1 for the first time (LevelReached still 0) empties stamina.
		// Otherwise the early levels refill it to the first per-level config value. ShowOnComplete
		// starts a cooldown whenever stamina is at or below zero.
		if (THUtils.Singleton<MapManager>.Instance.Parameters.LevelNumber == 1 && CloudVariables.LevelReached == 0 && hasFinishedLevel) {
			Debug.Log ("Stamina set 0, first time level 2");
			PlayerInventory.SelectedAnimalInfo.Stamina = 0;
		} else if (THUtils.Singleton<MapManager>.Instance.Parameters.LevelNumber <= 4 && CloudVariables.LevelReached <= 3) {
			PlayerInventory.SelectedAnimalInfo.Stamina = Google2u.GSPowerupSystemConfig.Instance.GetRow (
				Google2u.GSPowerupSystemConfig.rowIds.Stamina)._PerLevel [0];
		}
		if(hasFinishedLevel)
		{
			// The current multiplier is reported only while LevelReached is below the maximum
			// dynamic difficulty level, and it is reported before this result changes it.
			if (CloudVariables.LevelReached < DifficultyManager.MaxDynamicDifficultyLevel) {
				GameAnalytics.NewDesignEvent ("Difficulty:" + 
				                              CloudVariables.LevelReached, 
				                              CloudVariables.DynamicDifficultyMultiplier);
				TrackingHandler.TrackEvent ("level","level_" + CloudVariables.LevelReached + "_difficulty",
				                            CloudVariables.DynamicDifficultyMultiplier);

			}
			// A win raises the multiplier by 0.075 and a loss lowers it by 0.025, so 1.0 becomes
			// 1.075 or 0.975. The value is then replaced by DifficultyManager's clamped figure.
			CloudVariables.DynamicDifficultyMultiplier += 0.075f;
		}
		else
		{
			CloudVariables.DynamicDifficultyMultiplier -= 0.025f;
		}
		CloudVariables.DynamicDifficultyMultiplier = DifficultyManager.GetClampedDynamicDifficulty ();

		gameObject.SetActive(true);
		_pauseButton.SetActive(false);

		if (PowerupManager.Instance.ActivePowerup != null) {
			PowerupManager.Instance.ActivePowerup.Cancel ();
		}
		if(hasFinishedLevel)
		{
			// Called before ScoreLevel is read below, so the distance used for rewards is taken
			// after the finish has been recorded.
			ScoreManager.Instance.FinishedLevel(DifficultyManager.LevelLength);
		}

		var totalDistance = ScoreManager.Instance.ScoreLevel;
		Debug.Log ("TotalPlayerDistance: " + totalDistance);
		// Example: if ScoreLevel was 500 at the last Show and is now 800, dist is 300 and the
		// field becomes 800. Only that 300 feeds the reward box check and TotalPlayerDistance.
		var dist = totalDistance - distaceLastTime;
		distaceLastTime += dist;
		// A non-null row id means a box was earned; it selects the sprite and switches the button
		// label from Continue to GetReward.
		var rewardBoxRowId = PerDistanceBoxes.CheckRewardBox (MapManager.Instance.Parameters.LevelNumber, dist, hasFinishedLevel);
		Sprite rewardBoxSprite = null;
		if (rewardBoxRowId != null) {
			rewardBoxSprite = RewardBoxSettings.Instance.GetRewardBoxSprite (rewardBoxRowId.Value);
			_continueButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("Menu.Button.GetReward");
		} else {
			_continueButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("Menu.Button.Continue");
		}

		// Collected coins go into the inventory right away; _coinLoot keeps the amount for the
		// tracking done on exit.
		PlayerInventory.MenuCountCoins+=coinCount;
		PlayerInventory.AddCoins(coinCount,"ingame","collected");
		_coinLoot = coinCount;
		CloudVariables.TotalPlayerDistance += dist;


		int stars = 1;
		if(hasFinishedLevel)
		{
			// LevelReached only ever grows, so replaying an older level never lowers progress or
			// sets the won flags.
			if (MapManager.Instance.Parameters.LevelNumber > CloudVariables.LevelReached) {
				CloudVariables.LevelReached = MapManager.Instance.Parameters.LevelNumber;
				LevelSelectionMenu.WonLastLevel = true;
				if (AppRatePopup.Instance != null) {
					AppRatePopup.Instance.WonLastLevel = true;
				}
			}
			MapManager.LastPlayedLevel = MapManager.Instance.Parameters.LevelNumber;

			AudioManager.Instance.PlayEffect (_levelWonSound);
			AchievementsManager.Update (AchievementsManager.LevelBeaten, CloudVariables.LevelReached);

			GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "Level." + MapManager.Instance.Parameters.LevelNumber, 
				"Distance." + ScoreManager.Instance.ScoreLevel,ScoreManager.Instance.ScoreTotal);
			TrackingHandler.TrackEvent ("level","success",MapManager.Instance.Parameters.LevelNumber);
			if (CloudVariables.LevelReached >= 5) {
				SendAdjustEvent ("Finish.Level6");
			}
		}
		else
		{
			TrackingHandler.TrackEvent ("level","fail",MapManager.Instance.Parameters.LevelNumber);
		}


		var highscore = CloudVariables.Highscore;
		CloudManager.Instance.Save();

        // Exactly one of the death or endgame overlays stays active, matching the outcome.
        DeathMenu.Instance.gameObject.SetActive(!hasFinishedLevel);
		EndgameMenu.Instance.gameObject.SetActive(hasFinishedLevel);

		AchievementsManager.Update (AchievementsManager.PowerupsUsed, CloudVariables.PowerupsUsed - 1);

		UpdateLeaderboard();

		// With no box, the name key passed on is an empty string.
		StartShowInternal(hasFinishedLevel, coinCount, stars, totalDistance, ScoreManager.Instance.DiamondCount,
			rewardBoxSprite,rewardBoxRowId!=null?Google2u.GSBoxConfig.Instance.GetRow(rewardBoxRowId.Value)._NameKey:string.Empty
			, doDelay);

	}

	/// <summary>
	/// A PlayerPrefs key named after the event marks it as sent, so each event is tracked at most
	/// once while that key exists.
	/// </summary>
	public static void SendAdjustEvent(string eventName)
	{
		if (!PlayerPrefs.HasKey (eventName)) {
			Galbezo.Tracking.Adjust.AdjustTracking.Track (Galbezo.Tracking.Adjust.AdjustTracking.NewEvent (eventName));
			PlayerPrefs.SetString (eventName, "yes");
		}
	}

	/// <summary>
	/// Undoes the frozen time set by ShowInternal before the results canvas is hidden.
	/// </summary>
	public void Hide()
	{
		Time.timeScale = 1f;
		_resultsBG.SetActive(false);
		ChangeCanvasState(false);
		_pauseButton.SetActive(true);
	}

	public void OnApplicationPause(bool pause)
	{
		Debug.Log (UnityQuery.Log.WithTimestamp ("XYZ Application Pause: " + pause));
	}

	#region Ad Manager

	/// <summary>
	/// Failure callback registered with AdManager in ShowInternal. It keeps _doubleCoinsActive set
	/// for one more second, so CheckAnyKey does not continue during that time.
	/// </summary>
	public void AdFailed()
	{
		GameAnalytics.NewDesignEvent ("adwatched:doublecoins:failed", 0f);
		TrackingHandler.TrackEvent ("ads","fail","doublecoins");
		this.DelayExec (1f, () => {
			_doubleCoinsActive = false;
		});
	}

	/// <summary>
	/// Runs from the reward box click just before the menu level loads. Coin loot is reported only
	/// when positive. An inactive won-text holder, set in ShowInternal from the outcome, marks a
	/// loss and sends the fail progression event.
	/// </summary>
	public void TrackLevelLoot()
	{
		if(_coinLoot > 0){
			GameAnalytics.NewResourceEvent (GAResourceFlowType.Source, "Coins", 
				_coinLoot, "Level", "Level");

			Dictionary<string,string> trackingData = new Dictionary<string,string> ();
			trackingData.Add ("currency","coins");
			trackingData.Add ("amount",_coinLoot.ToString());
			trackingData.Add ("source","ingame");
			trackingData.Add ("id","loot");
			TrackingHandler.TrackEvent ("currency", trackingData);

		}

		if (!_wonTextHolder.activeSelf) GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, "Level." + MapManager.Instance.Parameters.LevelNumber, 
			"Distance." + ScoreManager.Instance.ScoreLevel,ScoreManager.Instance.ScoreTotal);
	}

	#endregion

	/// <summary>
	/// Submits the highscore only when ScoreManager reports a new one; the result is only logged.
	/// </summary>
	void UpdateLeaderboard()
    {
		if (ScoreManager.Instance.NewHighscore)
		{
			Leaderboards.Highscore_International.SubmitScore(CloudVariables.Highscore, 
				(CloudRequestResult<bool> done) => {
				Debug.Log("ScoreManager: Leaderboard updated: " + done.Error + ", " + done.Result);
			});
		}
    }
	
	/// <summary>
	/// Keeps per-level stars as a comma-separated string, grows the array to fit the level and
	/// saves only on improvement. Example: "1,2" with level 3 and 2 stars resizes to [1,2,0,2] and
	/// stores "1,2,0,2". int.Parse throws on any non-numeric entry.
	/// </summary>
	void SaveStars(int starCount, int levelNumber)
	{
		int[] stars = new int[0];
		if(!string.IsNullOrEmpty(CloudVariables.LevelStars))
			stars = CloudVariables.LevelStars.Split(',').Select(int.Parse).ToArray();
		if(stars.Length<=levelNumber)
		{
			Array.Resize(ref stars,levelNumber+1);
		}
		if(starCount>stars[levelNumber])
		{
			stars[levelNumber] = starCount;
			CloudVariables.LevelStars = string.Join(",", stars.Select(i => i.ToString()).ToArray());
			CloudManager.Instance.Save();
		}
	}

	Coroutine StartShowInternal (bool hasFinishedLevel, int coinCount, int starCount, int playerDistance, int diamondCount, Sprite rewardBoxSprite,string rewardBoxName, bool delay = true)
	{
		return StartCoroutine (ShowInternal (hasFinishedLevel, delay, coinCount, starCount, playerDistance, diamondCount, 
			rewardBoxSprite,rewardBoxName));
	}

	IEnumerator ShowInternal (bool hasFinishedLevel, bool delay, int coinCount, int starCount, int playerDistance, int diamondCount ,Sprite rewardBoxSprite,string rewardBoxName)
	{
		// Input through the EventSystem stays off for the whole animation and is turned back on by
		// ShowOnComplete.
		_eventSystem = EventSystem.current;
		_eventSystem.enabled = false;
		_coinsText.text = "0";
		_scoreText.text = "0/"+DifficultyManager.LevelLength;
		_winParticle.Stop ();
		_winParticle.Clear ();
		_boxParticle.Stop ();
		_boxParticle.Clear ();
		_fireworksParticle.Stop ();
		_fireworksParticle.Clear();
		// The double-coins ad is offered only for at least 10 coins, a ready ad and no owned
		// starter package; owners of that package get doubling for free below.
		bool showDoubleCoinsAd = ScoreManager.Instance.CoinCount >= 10 && FreeLifeButton.IsAdReady () && !ShopPackages.IsPackBoughtCloud (ShopPackages.Packages.starterPackage);
		_showAdButton.SetActive (showDoubleCoinsAd);
		if(MapManager.Instance.Parameters.LevelNumber > 1){
			AdManager.Instance.SetAdData (DoublePoints, AdFailed, SmartLocalization.LanguageManager.Instance.GetTextValue ("Ad.DoubleCoins"), "DoubleCoins");
		}
		// The ad button starts fully transparent and is revealed later by a fade in the sequence.
		_showAdButton.GetComponent<CanvasGroup> ().alpha = 0f;
		_scoreBarSteps.fillAmount = 0;
		_scoreBarHighscore.fillAmount = 0;
		_levelText.text = (MapManager.Instance.Parameters.LevelNumber+1).ToString();

		// Uses realtime waits because game time may be frozen.
		if(delay)
			yield return new WaitForSecondsRealtime(hasFinishedLevel ? _popupDelayWon : _popupDelayLost); 

		// A loss while LevelReached is below zero reloads the game level straight away and skips
		// the results screen.
		if(CloudVariables.LevelReached < 0 && !hasFinishedLevel)
		{
			MapManager.LoadGameLevel(true);
			yield break;
		}

		// Freezing game time is why the sequence uses SetUpdate(true) and every wait here is
		// realtime. Hide restores the time scale.
		Time.timeScale = 0f;
		_wonTextHolder.SetActive(hasFinishedLevel);
        _lostTextHolder.SetActive(false);
		_rewardBoxButton.interactable = false;

		if(!hasFinishedLevel)
			_lostTextHolder.SetActive(true);

		_resultsBG.SetActive(true);
		_checkAnyKey = true;

		_sequence = DOTween.Sequence();
		_sequence.SetUpdate(true);

		float tweenDuration = 0.3f;
		float tweenPause = 0.2f;

		_sequence.Append(GetComponent<CanvasGroup>().DOFade(1f,tweenDuration));
		_sequence.AppendInterval(tweenPause);

		if(hasFinishedLevel){
			AudioManager.Instance.PlayEffect (_openSound);
			_winParticle.Play ();
			_fireworksParticle.Play ();
		}

		int levelScore = 0;
		int maxLevelScore = DifficultyManager.LevelLength;
		bool newHighscore = ScoreManager.Instance.NewHighscore;

		_newHighscoreText.SetActive (false);
		_stepsText.SetActive(false);
		// A new highscore fills the highscore bar up to ScoreTotal. Otherwise the steps bar shows
		// level progress, e.g. a score of 600 with LevelLength 1000 gives the text "600/1000" and
		// a fill of 0.6.
		if(newHighscore) 
        {
			_newHighscoreText.SetActive (true);
			_scoreText.text = "0";
			int highscore = 0;
			_sequence.Append(DOTween.To(()=>highscore, value => {
				highscore = value;
				
				_scoreBarHighscore.fillAmount = highscore/((float)ScoreManager.Instance.ScoreTotal);
				_scoreText.text = THUtils.UnityUtils.ToStringWithThousandSeperator(highscore);
			}, ScoreManager.Instance.ScoreTotal, tweenDuration));
		}
        else 
        {
			_stepsText.SetActive (true);
			int score = ScoreManager.Instance.ScoreLevel;

			_sequence.Append(DOTween.To(()=>levelScore, value => {
				levelScore = value;
				float barAmount = ((float)levelScore)/maxLevelScore;
				_scoreText.text = levelScore + "/" + maxLevelScore;
				_scoreBarSteps.fillAmount = barAmount;
				
			}, score, tweenDuration));
		}

		// LevelNumber 0 hides coins entirely, which also skips the coin-doubling branch below
		// because that branch checks _coinsParent.activeSelf.
		if(MapManager.Instance.Parameters.LevelNumber==0)
		{
			_coinsParent.SetActive(false);

		}else
		{
			_coinsParent.SetActive(true);
			_sequence.Append(_coinsText.DOText(coinCount.ToString(), tweenDuration));
			_sequence.AppendInterval(tweenPause);
		}
		_rewardBoxParent.SetActive(rewardBoxSprite!=null);
		_rewardBoxImage.sprite = rewardBoxSprite;
		_rewardBoxNameText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(rewardBoxName);

		// The box fades in after an extra pause, and its particles start only when the fade ends.
		if(rewardBoxSprite!=null)
		{
			_sequence.AppendInterval(tweenPause);
			CanvasGroup boxCanvasGroup = _rewardBoxParent.GetComponent<CanvasGroup>();
			boxCanvasGroup.alpha = 0f;

			var tweener = boxCanvasGroup.DOFade(1f,tweenDuration);
			tweener.OnComplete (()=>{
				_boxParticle.Play();
			});
			_sequence.Append(tweener);
		}

		if (_coinsParent.activeSelf) {
			_sequence.AppendInterval(tweenPause);
			// Starter package owners get the collected coins added a second time and the count-up
			// animation with no ad; everyone else sees the ad button fade in.
			if (ShopPackages.IsPackBoughtCloud (ShopPackages.Packages.starterPackage)) {
				PlayerInventory.AddCoins (ScoreManager.Instance.CoinCount, "ingame", "double");
				_coinLoot += ScoreManager.Instance.CoinCount;
				_sequence.AppendCallback (DoDoubleCoinsAnim);
			} else {
				_sequence.Append (_showAdButton.GetComponent<CanvasGroup> ().DOFade (1f, tweenDuration));
			}
		}
		
		if(!hasFinishedLevel)
			DeathMenu.Instance.Show();
		else
			EndgameMenu.Instance.Show();

		// ShowOnComplete also runs when CheckAnyKey forces completion, because Complete(true)
		// fires callbacks.
		_sequence.OnComplete(ShowOnComplete);
		StartCoroutine(CheckAnyKey ());
		yield return null;
	}

	/// <summary>
	/// Runs once the sequence ends or is skipped. It starts a stamina cooldown indexed by animal
	/// level (Level 1 reads entry 0), unlocks the reward box and re-enables input through DelayExec
	/// rather than immediately.
	/// </summary>
	void ShowOnComplete () {
		ChangeCanvasState(true);
		_checkAnyKey = false;
		if (PlayerInventory.SelectedAnimalInfo.Stamina <= 0) {
			var maxMinutes = Google2u.GSPowerupSystemConfig.Instance.GetRow (
				Google2u.GSPowerupSystemConfig.rowIds.StaminaCooldown)._PerLevel;
			PlayerInventory.SelectedAnimalInfo.StaminaCooldownFinishTime = DateTime.Now + TimeSpan.FromMinutes (
				maxMinutes [(PlayerInventory.SelectedAnimalInfo.Level - 1)]);
			PlayerInventory.Save ();
		}
		_rewardBoxButton.interactable = true;
		this.DelayExec(0.0f, () => {
			_eventSystem.enabled = true;
		});
	}

	/// <summary>
	/// Two phases: during the sequence, input only fast-forwards it. After it ends, a one-second
	/// wait follows, then the next input clicks the reward box unless a UI object is selected or a
	/// double-coins ad is in progress.
	/// </summary>
	IEnumerator CheckAnyKey () {
		while(_checkAnyKey)
		{
			if(Input.anyKey || Input.touchCount > 0)
			{
				_sequence.Complete(true);
			}
			yield return null;	
		}
		yield return new WaitForSecondsRealtime(1.0f);
		while(true)
		{
			if(Input.anyKey || Input.touchCount > 0)
			{
				// While a UI object is selected, the input is left to the UI and the loop keeps
				// polling instead of continuing.
				if(EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
				{
					yield return null;
					continue;
				}
				yield return new WaitForSecondsRealtime(0.1f);
				// During a double-coins ad the loop keeps polling, so continuing happens only on
				// an input after the flag clears.
				if (_doubleCoinsActive) {
					yield return null;
				} else {
					_rewardBoxButton.onClick.Invoke ();
					yield break;
				}
			}
			yield return null;
		}
	}

	#region Double points

	/// <summary>
	/// Success callback for the double-coins ad. It adds CoinCount again, runs the count-up
	/// animation after 0.1 seconds and clears the ad flag after one second.
	/// </summary>
	void DoublePoints(){
		Debug.Log (UnityQuery.Log.WithTimestamp ("XYZ coin double start"));
		GameAnalytics.NewDesignEvent ("adwatched:doublecoins:success", 1f);
		TrackingHandler.TrackEvent ("ads","success","doublecoins");
		PlayerInventory.AddCoins (ScoreManager.Instance.CoinCount, "ingame", "double");
		_coinLoot += ScoreManager.Instance.CoinCount;
		this.DelayExec (0.1f, DoDoubleCoinsAnim, true);
		this.DelayExec (1f, () => {
			_doubleCoinsActive = false;
		}, true);
	}

	[Inspect]
	void DoDoubleCoinsAnim(){
		_coinsParent.GetComponentInChildren<Animator> ().SetBool ("isActive", true);
		_doubleCoinsParticles.Stop (true);
		_doubleCoinsParticles.Clear (true);
		_doubleCoinsParticles.gameObject.SetActive (true);
		_doubleCoinsParticles.Play (true);
		Sequence seqCoin = DOTween.Sequence ();
		seqCoin.SetUpdate (true);
		float coins = ScoreManager.Instance.CoinCount;
		seqCoin.Append(DOTween.To(()=>coins, x => {
			coins = x;
			_coinsText.text = Mathf.RoundToInt(coins).ToString();
		}, ScoreManager.Instance.CoinCount * 2, 2));

		seqCoin.OnComplete (()=>{
			_doubleCoinsParticles.gameObject.SetActive(false);
			_coinsParent.GetComponentInChildren<Animator>().SetBool("isActive", false);
			Debug.Log (UnityQuery.Log.WithTimestamp ("XYZ coin double end"));
		});
	}

	#endregion
}
