/*
 * Builds a leaderboard from the local player, Facebook friends, Google Play Games friend and
 * global scores, and NPC rows, and also handles Facebook login, app invites and per-friend reward
 * boxes. Awake takes over cached state from any earlier instance, initializes the Facebook SDK,
 * and then UpdateLoginButton calls UpdateLeaderboardUI. That method redraws from the cached
 * FriendList for 20 minutes and otherwise starts the RunGetScores coroutine. RunGetScores gathers
 * every source into a fresh list, fills Facebook friend scores from DynamoDB, sorts and
 * de-duplicates it, then publishes it as FriendList and raises OnScoresReceived. Friend rewards
 * use a per-friend score recorded at the last collection, which is stored as base64 JSON in a
 * cloud variable.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine.SocialPlatforms;


using Facebook.MiniJSON;
using Facebook.Unity;

// DynamoDB
using Amazon;
using Amazon.Runtime;
using Amazon.CognitoIdentity;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using Amazon.DynamoDBv2.DataModel;
using GooglePlayGames;
using UnityEngine.UI;
using _WildCity.PowerUp;
using _WildCity.Map;
using _WildCity;
using _WildCity.Rewards;
using CloudOnce.Internal.Utils;
using Google2u;

/// <summary>
/// Singleton class to manage facebook SDK calls.
/// </summary>
public class FacebookHandler : THUtils.Singleton<FacebookHandler>
{
	#region Editor fields
	/// <summary>
	/// Picks which cached entries the parameterless UpdateLeaderboardUI draws. Friends shows the
	/// local user, both friend types and NPCs with positional ranks. Global shows the local user
	/// and global entries with the platform's ranks.
	/// </summary>
	public LeaderboardFilter		Filter;

	// Reward box
	private Int32					_friendInviteValue = 250;
	private Int32					_fbContectValue = 500;
	/// <summary>
	/// Points a friend must gain past their last collected score before another reward box becomes
	/// available. It also scales the reward progress bar drawn for each friend row.
	/// </summary>
	public const UInt32				FRIENDREWARD_SCORE_REQUIRED = 2500;

	/// <summary>
	/// Its children are destroyed and rebuilt on every redraw, so it must contain only leaderboard
	/// rows.
	/// </summary>
	[SerializeField]
	GameObject						_leaderboardPanel;
	/// <summary>
	/// Prefab instantiated once per leaderboard row. It must carry an FBUsers component.
	/// </summary>
	[SerializeField]
	GameObject						_user;
	[SerializeField]
	Sprite							_userAvatar;

	// Facebook login
	[SerializeField]
	Button							_facebookBenefitsLoginButton;
	/// <summary>
	/// Hidden while logged in to Facebook and shown again by Logout.
	/// </summary>
	[SerializeField]
	GameObject[]					_facebookLoginButtons;
	[SerializeField]
	GameObject						_facebookBenefitsPanel;
	[SerializeField]
	Graphic							_facebookBenefitsBg;

	// Facebook invite
	[SerializeField]
	GameObject[]					_facebookInviteButtons;
	[SerializeField]
	GameObject						_facebookInvitePanel;
	[SerializeField]
	Graphic							_facebookInviteBg;

	// Npcs
	[SerializeField]
	Sprite[]						_npcSprites;

	// Generic player avatars
	[SerializeField]
	private Sprite[]				_genericPlayerSprites;

	/// <summary>
	/// Played once, on the first successful connect that grants the coin reward.
	/// </summary>
	[SerializeField]
	private GameObject				_facebookParticleEffect;
	#endregion

	#region Private Fields

	/// <summary>
	/// Filled from the /me Graph request in OnGetName. Awake carries it over from a replaced
	/// instance.
	/// </summary>
	private string					_myName;
	/// <summary>
	/// While this is null, the Facebook local user is left out of the list and UpdateLoginButton
	/// requests /me first.
	/// </summary>
	private string					_myFbId;

	/// <summary>
	/// Makes sure the AWS Unity initializer is attached to this object only once.
	/// </summary>
	private Boolean					_isDynamoDBAttached;
	/// <summary>
	/// Highscore last saved to DynamoDB without an exception, used to skip repeat saves. It starts
	/// at 0, so a highscore of 0 is never sent.
	/// </summary>
	private Int32					_lastSubmittedFBHighscore;
	/// <summary>
	/// DateTime.Now ticks when FriendList was last published. It drives the 20 minute cache in
	/// UpdateLeaderboardUI.
	/// </summary>
	private Int64					_lastScoreUpdateTime;

	/// <summary>
	/// Written by the leaderboard load callbacks and copied onto the local user's entry in
	/// ProcessNewFriendList.
	/// </summary>
	private Int32					_localUserGlobalRank;
	private Boolean					_refreshOnEnable;
	/// <summary>
	/// Lets only one RunGetScores pass its guard at a time. The guard is checked after the
	/// readiness wait, so several coroutines can be waiting at once.
	/// </summary>
	private Boolean					_isUpdatingScores;
	#endregion

	#region Properties
	/// <summary>
	/// Sorted by descending score. It is replaced as a whole only at the end of RunGetScores, so
	/// readers never see a list that is still being built.
	/// </summary>
	public List<Friend>				FriendList { get; private set; }
	/// <summary>
	/// Recomputed on every redraw as the number of friends whose reward bar is full.
	/// CollectFriendReward decrements it.
	/// </summary>
	public Int32					FriendRewardsAvailable { get; private set; }
	#endregion

	#region Actions
	/// <summary>
	/// Raised at the end of every redraw, and once more after a full reload, so a completed reload
	/// fires it twice.
	/// </summary>
	public static event Action OnScoresReceived;

	static void OnOnScoresReceived()
	{
		// Copying the delegate first means a handler removed between the null check and the call
		// cannot cause a null invocation.
		Action handler = OnScoresReceived;
		if(handler != null)
		{
			handler();
		}
	}
	#endregion

	#region MonoBehaviour
	protected override void Awake()
	{
		// A newer copy, for example one loaded with a scene, takes over the cached friends,
		// identity and score timestamps and then destroys the old object. This keeps Instance
		// pointing at the latest object.
		if(Instance != null)
		{
			FriendList = Instance.FriendList;
			_myFbId = Instance._myFbId;
			_myName = Instance._myName;
			_lastSubmittedFBHighscore = Instance._lastSubmittedFBHighscore;
			_lastScoreUpdateTime = Instance._lastScoreUpdateTime;

			Destroy(Instance.gameObject);
		}

		DontDestroyOnLoad(gameObject);
		_instance = this;

		_facebookBenefitsLoginButton.onClick.AddListener(LoginInternal);

		// FB.Init runs only when the SDK is not initialized yet. Later instances go straight to
		// Initialize.
		THUtils.MonoBehaviourExtensions.DelayExec(this, 0, () =>
		{
			if(!FB.IsInitialized)
			{
				FB.Init(Initialize);
			}
			else
			{
				Initialize();
			}
		});
		
		// These subscriptions are undone in OnDestroy. Add and remove must stay paired, or
		// destroyed instances would keep receiving events.
		CloudOnce.Cloud.OnSignedInChanged		+= Cloud_OnSignedInChanged;
		MapManager.BackToMenu					+= MapManagerOnBackToMenu;
	}
	

	public void OnDestroy()
	{
		base.OnDestroy();

		CloudOnce.Cloud.OnSignedInChanged		-= Cloud_OnSignedInChanged;
		MapManager.BackToMenu					-= MapManagerOnBackToMenu;
	}
	#endregion

	#region Public Methods

	#region Facebook
	public void ShowInviteDialog()
	{
		_facebookInvitePanel.SetActive(true);
		// Turning the backdrop into a raycast target blocks clicks on the UI underneath while the
		// dialog is open.
		_facebookInviteBg.raycastTarget = true;
		_facebookInvitePanel.GetComponent<Animator>().SetTrigger("show");
	}

	public void HideInviteDialog()
	{
		_facebookInvitePanel.SetActive(false);
		_facebookInviteBg.raycastTarget = false;
	}

	public void Login(Boolean showInfo = false)
	{
		// The benefits panel is shown only before the connect reward has been granted. Its button
		// is wired to LoginInternal in Awake.
		if(showInfo && !CloudOnce.CloudVariables.FacebookConnectDone)
		{
			_facebookBenefitsPanel.SetActive(true);
			_facebookBenefitsBg.raycastTarget = true;
			_facebookBenefitsPanel.GetComponent<Animator>().SetTrigger("show");
		}
		else
		{
			LoginInternal();
		}
	}

	public void UpdateLeaderboardUI()
	{
		// The current highscore is pushed to DynamoDB first, whether or not the scores come from
		// the cache. For example, after an update at 10:00 a call at 10:15 redraws from the cache
		// and a call at 10:21 reloads. An empty list always reloads.
		UpdateFBScoreDatabase();

		// Use cached scores for 20 Minutes
		Boolean scoreUpdate = FriendList != null && FriendList.Count > 0 && (_lastScoreUpdateTime + TimeSpan.FromMinutes(20).Ticks) > DateTime.Now.Ticks;
		if(scoreUpdate)
		{
			switch(Filter)
			{
			case LeaderboardFilter.Friends:
				// Passing false numbers the rows 1..n by position instead of using platform ranks.
				UpdateLeaderboardUI(false, Friend.Type.ME, Friend.Type.FACEBOOK_FRIEND, Friend.Type.SOCIALPLATFORM_FRIEND, Friend.Type.NPC);
				break;
			case LeaderboardFilter.Global:
				// Global rows show the Rank copied from the platform leaderboard.
				UpdateLeaderboardUI(true, Friend.Type.ME, Friend.Type.SOCIALPLATFORM_GLOBAL);
				break;
			}
		}
		else
		{
			UpdateLeaderboardScores();
		}
	}

	/// <summary>
	/// Gets the next friend with a higher score than current score. Null if no such friend exists.
	/// </summary>
	public Friend FindNextFriend()
	{
		// Get the friend with the lowest score but higher than current score
		Friend nextFriend = null;
		// Relies on FriendList being sorted by descending score. The walk stops at the first entry
		// not above ScoreTotal and returns the last one above it. For scores 9000, 5000, 3000 and
		// a total of 4000, it returns the 5000 entry. Entries of every type count, including NPCs.
		if(FriendList != null && ScoreManager.Instance != null)
		{
			foreach(Friend friend in FriendList)
			{
				if(friend.Score > ScoreManager.Instance.ScoreTotal)
				{
					nextFriend = friend;

				}
				else
				{
					return nextFriend;
				}
			}
		}

		return nextFriend;
	}

	public void Logout()
	{
		// The reload that follows builds the list without the Facebook local user or Facebook
		// friends.
		FB.LogOut();
		SetLoginButtonsVisible(true);
		SetInviteButtonsVisible(false);
		UpdateLeaderboardScores();
	}
	
	public void InviteFriend()
	{
		// GetFriendInviteReward handles the dialog result.
		FB.Mobile.AppInvite(new Uri("https://invite.example/app-invite"), null, GetFriendInviteReward);
	}

	#endregion // Facebook

	#endregion // Public Methods

	#region Facebook
	#region Private Methods
	void MapManagerOnBackToMenu()
	{
		UpdateLoginButton();
	}

	void Cloud_OnSignedInChanged(Boolean isLoggedIn)
	{
		Debug.Log("Cloud SignIn changed, updating Leaderboard Scores");
		// The reload is delayed by one second after the sign-in change.
		THUtils.MonoBehaviourExtensions.DelayExec(this, 1.0f, () => { UpdateLeaderboardScores(); });
	}

	void Initialize()
	{
		
		UpdateLoginButton();

		// Logs an app activation with the Facebook SDK on each initialization.
		FB.ActivateApp();

		if(FB.IsLoggedIn)
		{
			SetInviteButtonsVisible(true);
		}
	}

	void SetLoginButtonsVisible(Boolean visible)
	{
		for(Int32 i = 0; i < _facebookLoginButtons.Length; i++)
		{
			GameObject go = _facebookLoginButtons[i];
			go.SetActive(visible);
		}
	}

	void SetInviteButtonsVisible(Boolean visible)
	{
		for(Int32 i = 0; i < _facebookInviteButtons.Length; i++)
		{
			GameObject go = _facebookInviteButtons[i];
			go.SetActive(visible);
		}
	}

	/// <summary>
	/// When logged in with an unknown id, the /me request runs first and its handler forces a full
	/// reload instead of a cache check. The panel is activated on every path.
	/// </summary>
	void UpdateLoginButton()
	{
		if(FB.IsLoggedIn)
		{
			SetLoginButtonsVisible(false);

			if(_myFbId == null)
			{
				THUtils.MonoBehaviourExtensions.DelayExec(this, 0.0f, () => { FB.API("/me?fields=name,id", HttpMethod.GET, OnGetName); });
			}
			else
			{
				UpdateLeaderboardUI();
			}
		}
		else
		{
			UpdateLeaderboardUI();
		}

		_leaderboardPanel.SetActive(true);
	}

	void OnGetName(IResult result)
	{
		// A missing dictionary or missing keys leave the earlier name and id unchanged.
		Dictionary<String, object> resultDictionary = result.ResultDictionary as Dictionary<String, object>;

		if(resultDictionary != null && resultDictionary.ContainsKey("name"))
		{
			_myName = resultDictionary["name"].ToString();
		}

		if(resultDictionary != null && resultDictionary.ContainsKey("id"))
		{
			_myFbId = resultDictionary["id"].ToString();
		}

		UpdateLeaderboardScores();
	}

	/// <summary>
	/// The user_friends permission is what the friends_using_app query in RunGetScores depends on.
	/// </summary>
	void LoginInternal()
	{
		_facebookBenefitsPanel.SetActive(false);
		_facebookBenefitsBg.raycastTarget = false;

		List<String> permissions = new List<String>();
		permissions.Add("public_profile");
		permissions.Add("email");
		permissions.Add("user_friends");

		FB.LogInWithReadPermissions(permissions, OnLogin);
	}

	void OnLogin(IResult result)
	{
		// On error nothing changes: the buttons stay as they were and no reward is given.
		if(result.Error != null)
		{
			Debug.Log("Facebook Login failed: " + result.Error);
		}
		else
		{
			UpdateLoginButton();

			// The 1000 coin reward is guarded by the FacebookConnectDone cloud flag. The flag is
			// saved immediately, so later logins do not grant the coins again.
			if(FB.IsLoggedIn && !CloudOnce.CloudVariables.FacebookConnectDone)
			{
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent("service:facebook:connected", 1f);
				TrackingHandler.TrackEvent("service", "success", "facebook");

				PlayerInventory.MenuCountCoins = 1000;
				PlayerInventory.AddCoins(1000, "FBConnect", String.Empty);
				CloudOnce.CloudVariables.FacebookConnectDone = true;
				THUtils.Singleton<CloudManager>.Instance.Save();

				_facebookParticleEffect.SetActive(true);
				_facebookParticleEffect.GetComponent<ParticleSystem>().Play();
			}

			if(FB.IsLoggedIn)
			{
				SetInviteButtonsVisible(true);
			}
		}
	}
	#endregion // Private Methods

	#region Score Loading
	
	void UpdateLeaderboardScores()
	{
		StartCoroutine(RunGetScores());
	}

	IEnumerator RunGetScores()
	{
		// Polls every 5 real seconds until a level has been reached and app loading is complete.
		// Unscaled time keeps a paused time scale from stalling the wait.
		while(CloudOnce.CloudVariables.LevelReached <= 0 || AppStartManager.LoadingProgress < 1)
		{
			yield return new WaitForSecondsRealtime(5);
		}

		if(_isUpdatingScores)
		{
			yield break;
		}

		Debug.Log("Start updating leaderboard scores...");

		_isUpdatingScores = true;
		List<Friend> NewFriendList = new List<Friend>();

		//// Activate SocialPlatform Service
		yield return StartCoroutine(ActivateSocialPlatform());

		//// Get local user
		Boolean WasLocalUserAdded = false;

		// Try FB
		if(FB.IsLoggedIn && _myFbId != null)
		{
			// Add local user
			Friend LocalUser = new Friend(_myFbId, _myName, CloudOnce.CloudVariables.Highscore, Friend.Type.ME);
			// Uses the Facebook id, so the avatar request and the DynamoDB score key refer to the
			// same user.
			NewFriendList.Add(LocalUser);
			SetGenericPlayerSprite(LocalUser); // Set default avatar

			// Also get facebook avatar and overwrite default
			GetAvatarPictureFromFacebook(LocalUser);

			WasLocalUserAdded = true;
		}
		// Try SocialPlatform
		else if(CloudOnce.Cloud.IsSignedIn && Social.Active.localUser.authenticated)
		{
			try
			{
				// The gc_ prefix keeps this id apart from Facebook and sp_ ids. If this block
				// throws before the Add, the fallback below supplies the local entry.
				Friend LocalUser = new Friend("gc_"+Social.Active.localUser.id, Social.Active.localUser.userName, CloudOnce.CloudVariables.Highscore, Friend.Type.ME);
				SetGenericPlayerSprite(LocalUser); // Set default avatar

				// Also get Image from Social Platform and overwrite
				StartCoroutine(GetAvatarPictureFromSocialPlatfrom(Social.Active.localUser, LocalUser));

				NewFriendList.Add(LocalUser);
				WasLocalUserAdded = true;
			}
			catch(Exception exc)
			{
				Debug.LogException(exc);
			}
		}
		// No Local user
		if(!WasLocalUserAdded)
		{
			// Together with the branches above, this leaves exactly one ME entry in the list. It
			// shows the localized "your score" label and the cloud highscore.
			Friend LocalUser = new Friend("fallback_", SmartLocalization.LanguageManager.Instance.GetTextValue("Menu.Label.YourScore"), CloudOnce.CloudVariables.Highscore, Friend.Type.ME);
			SetGenericPlayerSprite(LocalUser); // Set default avatar
			NewFriendList.Add(LocalUser);
		}


		// Get FB Friends using App
		Boolean IsWaitingForFBFriends = false;
		if(FB.IsLoggedIn)
		{
			IsWaitingForFBFriends = true;
			// The callback clears the wait flag itself. A reply that arrives after the timeout
			// still appends to this same list.
			FB.API("app?fields=context", HttpMethod.GET, result => { OnGetFBFriendsUsingApp(result, NewFriendList); IsWaitingForFBFriends = false; });
		}

		// Wait for FB friends
		Single FbWaitTime = 0;
		// The wait is capped at about 10 seconds of accumulated smoothDeltaTime.
		while(IsWaitingForFBFriends && FbWaitTime < 10)
		{
			FbWaitTime += Time.smoothDeltaTime;
			yield return null;
		}

		// Fills Facebook friend scores before de-duplication, so friends without a stored score
		// stay at 0 and are later removed.
		yield return StartCoroutine(RetrieveFriendScores(NewFriendList, null));

		// Get SocialPlatfrom scores
		if(CloudOnce.Cloud.IsSignedIn && Social.localUser.authenticated)
		{

			//// Social Friends
			yield return StartCoroutine(LoadSocialPlatformLeaderboard(
				Friend.Type.SOCIALPLATFORM_FRIEND, 
				newList => NewFriendList.AddRange(newList), 
				SocialFriendScoreEntries =>
				{
					// Remove friends that are friends on facebook
					List<Int64> FBSCores = new List<Int64>();
					// Social-platform ids differ from Facebook ids, so matching is done by score
					// value alone. A social entry with 3200 is dropped when any Facebook friend
					// also has 3200.
					foreach(Friend FbFriend in NewFriendList)
					{
						if(FbFriend.FriendType == Friend.Type.FACEBOOK_FRIEND)
						{
							FBSCores.Add(FbFriend.Score);
						}
					}
					// Iterating over a copied list allows entries to be removed from the
					// dictionary inside the loop.
					foreach(IScore ScoreEntry in SocialFriendScoreEntries.Values.ToList())
					{
						if(FBSCores.Contains(ScoreEntry.value))
						{
							SocialFriendScoreEntries.Remove(ScoreEntry.userID);
						}
					}
				},
				GetFriendsLeaderboard
				));

			//// Social Global
			yield return StartCoroutine(LoadSocialPlatformLeaderboard(
				Friend.Type.SOCIALPLATFORM_GLOBAL,
				newGlobalList => NewFriendList.AddRange(newGlobalList),
				FilterGlobalScores,
				GetGlobalLeadeboard
				));
		}
		
		// NPCs
		for(Int32 i = GSLeaderboardNPCs.Instance.Rows.Count; i-->0;)
		{
			// Walks the NPC rows from last to first. Each row index must also exist in
			// _npcSprites, and it becomes part of the npc_ id.
			String Name = GSLeaderboardNPCs.Instance.Rows[i]._Name;
			UInt32 Score = System.Convert.ToUInt32(GSLeaderboardNPCs.Instance.Rows[i]._Score);
			Sprite Avatar = _npcSprites[i];

			// Add to list
			Friend npc = new Friend("npc_" +i, Name, Score, Friend.Type.NPC);
			npc.SetAvatar(Avatar);
			NewFriendList.Add(npc);
		}

		//// Sort
		NewFriendList.Sort(new FriendCompare());


		//// Process Newly received scores
		ProcessNewFriendList(NewFriendList);

		//// Update Daily Achievement: Friends Beaten
		UpdateFriendsBeatenAchievement(NewFriendList);


		//// Publish
		FriendList = NewFriendList;
		// The timestamp is taken only after publishing, so the 20 minute cache starts when the
		// data is complete.
		_lastScoreUpdateTime = DateTime.Now.Ticks;
		_isUpdatingScores = false;
		// Redraws using the current Filter, then raises OnScoresReceived again.
		UpdateLeaderboardUI();
		OnOnScoresReceived();
		Debug.Log("--- leaderboard updated!");

		yield return null;
	}

	/// <summary>
	/// Counts the friends and NPCs ranked below the local user and reports them to the achievement
	/// </summary>
	static void UpdateFriendsBeatenAchievement(List<Friend> FriendList)
	{
		// Walks up from the lowest score and counts friend and NPC entries until it reaches the
		// local user, covering indices Count-1 down to 1. For [A 9000, ME 5000, B 3000, NPC 1000]
		// it counts the NPC and B, stops at ME, and reports 2.
		Int32 FriendsBeaten = 0;
		Int32 i = FriendList.Count;
		while(--i > 0)
		{
			Friend friend = FriendList[i];
			if(friend.IsFriend || friend.NPC)
			{
				FriendsBeaten++;
			}
			else if(friend.IsMe)
			{
				break;
			}
		}

		Debug.Log("UpdateFriendsBeatenAchievement: Friends beaten " + FriendsBeaten);
		AchievementsManager.Update(AchievementsManager.FriendsBeaten, FriendsBeaten);
	}

	void SetGenericPlayerSprite(Friend player)
	{
		// Set Generic Avatar from pool Randomly by player id hash
		if(_genericPlayerSprites != null && _genericPlayerSprites.Length > 0)
		{
			// The ID's hash picks a sprite index, so the same ID gets the same generic avatar
			// every time within a run. A null slot leaves the avatar unchanged.
			Int32 HashCode = player.ID.GetHashCode();
			Int32 ChoosenPlayerAvatar = Math.Abs(HashCode) % _genericPlayerSprites.Length;

			if(_genericPlayerSprites[ChoosenPlayerAvatar] != null)
			{
				player.SetAvatar(_genericPlayerSprites[ChoosenPlayerAvatar]);
			}
		}
	}

	ILeaderboard GetGlobalLeadeboard()
	{
		ILeaderboard leaderboard = Social.CreateLeaderboard();
		leaderboard.id = CloudOnce.Leaderboards.Highscore_International.ID;
		// No range is set on this board, so the social platform's default range applies.
		leaderboard.userScope = UserScope.Global;
		leaderboard.timeScope = TimeScope.AllTime;

		return leaderboard;
	}

	#region Global Leaderboard Filter
	ILeaderboard GetGlobalLeaderboardTier1()
	{
		return GetSegmentGlobalLeaderboard((Int32)CloudOnce.CloudVariables.Highscore + 500, 5);
	}

	ILeaderboard GetGlobalLeaderboardTier2()
	{
		return GetSegmentGlobalLeaderboard((Int32)CloudOnce.CloudVariables.Highscore + 1000, 5);
	}

	ILeaderboard GetGlobalLeaderboardTier3()
	{
		return GetSegmentGlobalLeaderboard((Int32)CloudOnce.CloudVariables.Highscore + 2500, 5);
	}

	ILeaderboard GetGlobalLeaderboardTier4()
	{
		return GetSegmentGlobalLeaderboard((Int32)CloudOnce.CloudVariables.Highscore + 10000, 5);
	}

	ILeaderboard GetSegmentGlobalLeaderboard(Int32 minScore, Int32 entryCount)
	{
		ILeaderboard leaderboard = Social.CreateLeaderboard();
		leaderboard.id = CloudOnce.Leaderboards.Highscore_International.ID;
		leaderboard.userScope = UserScope.Global;
		leaderboard.timeScope = TimeScope.AllTime;
		leaderboard.range = new UnityEngine.SocialPlatforms.Range(minScore, entryCount);
		return leaderboard;
	}
	#endregion // Global Leaderboard Filters

	static ILeaderboard GetFriendsLeaderboard()
	{
		ILeaderboard leaderboard = Social.CreateLeaderboard();
		leaderboard.id = CloudOnce.Leaderboards.Highscore_International.ID;
		leaderboard.userScope = UserScope.FriendsOnly;
		leaderboard.timeScope = TimeScope.AllTime;
		// Requests the first 100 friend entries from the same leaderboard id as the global board.
		leaderboard.range = new UnityEngine.SocialPlatforms.Range(1, 100);

		return leaderboard;
	}

	/// <summary>
	/// Remove duplicates, filter NPCs and invalid scores
	/// </summary>
	void ProcessNewFriendList(List<Friend> newFriendList)
	{
		// Walks backward so RemoveAt never shifts unvisited entries. Because the list is sorted
		// descending, the lowest-scoring copy of an ID is the one kept. With B at 5000 and again
		// at 3000, the 3000 copy is kept. Facebook ids and sp_ ids never collide, so duplicates
		// come only from the same source. ME and NPC entries are never removed.
		List<String> FriendIDs = new List<String>();
		for(Int32 i = newFriendList.Count; i-->0;)
		{
			Friend Friend = newFriendList[i];
			if(Friend.FriendType != Friend.Type.ME && Friend.FriendType != Friend.Type.NPC)
			{
				// Remove real duplicates
				if(FriendIDs.Contains(Friend.ID))
				{
					newFriendList.RemoveAt(i);
				}
				// Remove no-scores
				else if(Friend.Score <= 0)
				{
					newFriendList.RemoveAt(i);
				}
				// Add to list of IDs
				else
				{
					FriendIDs.Add(Friend.ID);
				}
			}
			// Sets Local user Rank
			else if(Friend.FriendType == Friend.Type.ME)
			{
				Friend.Rank = _localUserGlobalRank;
			}
		}
	}

	#region SocialPlatform
	IEnumerator ActivateSocialPlatform()
	{
		// Only when cloud sign-in exists but Social is not authenticated: Social.Active is
		// switched to Play Games, and the coroutine waits for the authentication callback whatever
		// its result.
		if(CloudOnce.Cloud.IsSignedIn && !Social.Active.localUser.authenticated)
		{
			Boolean isAuthorizing = true;
			
			Social.Active = GooglePlayGames.PlayGamesPlatform.Instance;
			GooglePlayGames.PlayGamesPlatform.Activate();

			Social.Active.localUser.Authenticate((Boolean result) => { isAuthorizing = false; });
			while(isAuthorizing)
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// Thins out the global scores until at most 50 of them remain
	/// </summary>
	void FilterGlobalScores(Dictionary<String, IScore> GlobalScoreList)
	{
		// Sorts ascending by value, then repeatedly removes any score lying within Filter points
		// of the next one, doubling Filter after each pass. With 60 scores, the first pass removes
		// neighbours closer than 50, the next closer than 100, and so on. Removal stops as soon as
		// 50 remain.
		List<IScore> ScoreList = GlobalScoreList.Values.ToList();
		ScoreList.Sort(new ScoreCompare());

		Int32 Filter = 50;

		while(IsGlobalScoreListTooLong(ScoreList))
		{
			for(Int32 i = 0; (i < ScoreList.Count - 1) && IsGlobalScoreListTooLong(ScoreList); i++)
			{
				// If the previous score is inside our filter, remove it
				if(Mathf.Abs(ScoreList[i+1].value - ScoreList[i].value) < Filter)
				{
					// Of a close pair, the lower score is removed. Stepping i back re-compares the
					// entry that moved into this slot.
					ScoreList.RemoveAt(i);
					i -= 1;
				}
			}

			Filter *= 2;
		}

		// Applies the thinned list back to the dictionary by removing every userID that is no
		// longer kept.
		foreach(IScore ScoreEntry in GlobalScoreList.Values.ToList())
		{
			if(!ScoreList.Contains(ScoreEntry))
			{
				GlobalScoreList.Remove(ScoreEntry.userID);
			}
		}
	}

	static Boolean IsGlobalScoreListTooLong(List<IScore> ScoresList)
	{
		return ScoresList.Count > 50;
	}

	/// <summary>
	/// Loads each board in turn and merges scores by userID, keeping the first entry for an id and
	/// excluding the local user. It then runs the filter, loads profiles to build sp_ Friend
	/// entries, and always calls OnDone, even with an empty list.
	/// </summary>
	IEnumerator LoadSocialPlatformLeaderboard(Friend.Type Type, Action<List<Friend>> OnDone, Action<Dictionary<String, IScore>> OnFilterResults, params Func<ILeaderboard>[] Leaderboards)
	{
		Dictionary<String,IScore> SocialScores = new Dictionary<String, IScore>();
		
		foreach(Func<ILeaderboard> LeaderboardGetter in Leaderboards)
		{
			ILeaderboard Leaderboard = LeaderboardGetter();

			// Get Scores
			Boolean IsLoadingScores = true;
			Leaderboard.LoadScores(LoadScoresResult =>
			{
				if(LoadScoresResult)
				{
					// Determine LocalUserGlobalRank
					if(Type == Friend.Type.SOCIALPLATFORM_GLOBAL && Leaderboard.localUserScore != null)
					{
						// For a global board, the rank comes from localUserScore when the platform
						// supplies one.
						_localUserGlobalRank = Leaderboard.localUserScore.rank;
					}

					foreach(IScore Score in Leaderboard.scores)
					{
						Boolean IsLocalUser = Score.userID.Equals(Social.localUser.id);
						if(!IsLocalUser && !SocialScores.ContainsKey(Score.userID))
						{
							SocialScores.Add(Score.userID, Score);
						}
						else if(IsLocalUser && Score.rank > 0)
						{
							// A local-user entry with a positive rank overwrites the stored rank
							// on any board type. RunGetScores loads the friends board before the
							// global one, so a global rank found later replaces it.
							_localUserGlobalRank = Score.rank;
						}
					}
				}
						
				// Cleared even when loading fails, so the wait loop below always ends.
				IsLoadingScores = false;
				
			});

			// Wait for scores
			while(IsLoadingScores)
			{
				yield return null;
			}
		} // foreach leaderboard

		// Filter
		if(OnFilterResults != null)
		{
			OnFilterResults(SocialScores);			
		}

		// Get Usernames, Images
		List<Friend> NewFriendList = new List<Friend>();
		if(SocialScores.Count > 0)
		{
			Boolean IsWaitingForProfiles = true;
			Social.Active.LoadUsers(SocialScores.Keys.ToArray(), (loadUserResult) =>
			{
				// Build friends and map users to them
				Dictionary<IUserProfile, Friend> FriendMap = new Dictionary<IUserProfile, Friend>();
				foreach(IUserProfile User in loadUserResult)
				{
					IScore Score = SocialScores[User.id];
					// The platform's long score value is cast to UInt32, and the platform rank is
					// kept for Global rows.
					Friend friend = new Friend("sp_" +User.id, User.userName, (UInt32)Score.value, Type);
					SetGenericPlayerSprite(friend); // Set generic avatar

					friend.Rank = Score.rank;

					FriendMap.Add(User, friend);
					NewFriendList.Add(friend);
				}

				// Cleared before the pictures start loading, so the list is handed on without
				// waiting for avatars.
				IsWaitingForProfiles = false;

				// Get Profile Pictures if already present
				StartCoroutine(GetAllAvatarPicturesFromSocialPlatform(loadUserResult, FriendMap));

			});

			while(IsWaitingForProfiles)
			{
				yield return null;
			}
		}

		OnDone(NewFriendList);

		yield return null;
	}

	IEnumerator GetAllAvatarPicturesFromSocialPlatform(IUserProfile[] profiles, Dictionary<IUserProfile, Friend> FriendMap)
	{
		foreach(IUserProfile UserProfile in profiles)
		{
			yield return StartCoroutine(GetAvatarPictureFromSocialPlatfrom(UserProfile, FriendMap[UserProfile]));
			// Pictures are loaded one at a time with a 0.1 second gap between them.
			yield return new WaitForSeconds(0.1f);// Bad Solution by Google Play Games who do not return a callback ...
		}
	}

	IEnumerator GetAvatarPictureFromSocialPlatfrom(IUserProfile user, Friend userObject)
	{
		// Polls for up to about 5 seconds of smoothDeltaTime. On timeout the generic sprite stays.
		Single TimeOut = 5;
		while(user.image == null)
		{
			TimeOut -= Time.smoothDeltaTime;
			if(TimeOut <= 0)
			{
				yield break;
			}
			yield return null;
		}

		userObject.ChangePic(user.image);

		yield return null;
	}
	#endregion SocialPlatform

	/// <summary>
	/// Loads the facebook profile picture of the given user
	/// </summary>
	static void GetAvatarPictureFromFacebook(Friend friend)
	{
		// Requests a 128 by 128 picture through the Graph API. On error the generic avatar set
		// earlier stays.
		FB.API(Util.GetPictureURL(friend.ID, 128, 128, null), HttpMethod.GET, pictureResult =>
		{
			if(pictureResult.Error != null)
			{
				Debug.LogError(pictureResult.Error);
			}
			else
			{
				friend.ChangePic(pictureResult);
			}
		});
	}

	/// <summary>
	/// Get all FB friends using game
	/// </summary>
	void OnGetFBFriendsUsingApp(IResult result, List<Friend> NewFriendList)
	{
		// Reads context.friends_using_app.data from the raw JSON. Any parsing failure is
		// swallowed, keeping whatever friends were added before it. Each friend starts at score 0
		// until RetrieveFriendScores fills it.
		if(FB.IsLoggedIn && !result.Cancelled && string.IsNullOrEmpty(result.Error))
		{
			try
			{
				var responseObject = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
				var context = (Dictionary<string, object>) responseObject["context"];
				var friendsUsingAppPaging = (Dictionary<string, object>) context["friends_using_app"];
				var dataList = (List<object>) friendsUsingAppPaging["data"];
				foreach (object obj in dataList)
				{
					Dictionary<string, object> friend = (Dictionary<string, object>)obj;

					String playerID = Convert.ToString(friend["id"]);
					String name = Convert.ToString(friend["name"]);

					Friend user = new Friend(playerID, name, 0, Friend.Type.FACEBOOK_FRIEND);
					NewFriendList.Add(user);

					GetAvatarPictureFromFacebook(user);
				}
			}
			catch
			{}
		}
	}

	IEnumerator RetrieveFriendScores(List<Friend> NewFriendList, Action<List<Friend>> OnSuccess)
	{
		// Splits list indices into batches of 50 and requests keys only for Facebook friends. The
		// batch count is Count/50+1, so 120 entries give 3 batches (0–49, 50–99, 100–119) and 100
		// entries give 3 batches, the last one with no keys. Each batch finishes before the next
		// starts.
		Int32 BatchSize = 50;

		// Collect scores from DynamoDB
		DynamoDBContext DB = GetDatabaseContext();

		Int32 ScoreBatchCount = (NewFriendList.Count / BatchSize) +1;
		for(Int32 iScoreBatch = 0; iScoreBatch < ScoreBatchCount; iScoreBatch++)
		{
			BatchGet<ScoreEntry> DBGet = DB.CreateBatchGet<ScoreEntry>();
			for(Int32 iFriend = 0; iFriend < BatchSize; iFriend++)
			{
				Int32 Index = (iScoreBatch * BatchSize) + iFriend;
				if(Index < NewFriendList.Count)
				{
					Friend friend = NewFriendList[Index];
					if(friend.FriendType == Friend.Type.FACEBOOK_FRIEND)
					{
						DBGet.AddKey(friend.ID);
					}
				}
				else
				{
					// Setting the counter to BatchSize ends the inner loop once the list runs out.
					iFriend = BatchSize;
				}
			}

			// Get Scores
			Boolean IsDownloadingScores = true;

			if(Application.internetReachability != NetworkReachability.NotReachable)
			{
				DBGet.ExecuteAsync(ScoreResult =>
				{
					// Each result is matched against the whole list by ID, so every entry with
					// that Facebook id receives the score.
					foreach(ScoreEntry score in DBGet.Results)
					{
						foreach(Friend friend in NewFriendList)
						{
							if(friend.ID.Equals(score.PlayerID))
							{
								friend.Score = (UInt32)score.Score;
							}
						}
					}
					
					IsDownloadingScores = false;
				});
			}
			else
			{
				// With no network the batch is skipped and those scores stay 0.
				IsDownloadingScores = false;
			}


			while(IsDownloadingScores)
			{
				yield return null;
			}

		} // foreach DB-Batch

		if(OnSuccess != null)
		{
			OnSuccess(NewFriendList);
		}

		yield return null;
	}
	
	/// <summary>
	/// Destroys the old rows, refreshes the local user's score from the cloud highscore, keeps the
	/// requested types with a positive score, sorts them, and instantiates one row each. The rank
	/// shown is either the platform rank or the 1-based position.
	/// </summary>
	void UpdateLeaderboardUI(Boolean showAbsoluteRank, params Friend.Type[] Types)
	{
		// Clear previous leaderboard
		if(_leaderboardPanel != null)
		{
			foreach (Transform child in _leaderboardPanel.transform) 
			{
				Destroy(child.gameObject);
			}
		}

		// Add all users to our leaderboard
		List<Friend> FriendListFiltered = new List<Friend>();
		if(FriendList != null)
		{
			foreach(Friend friend in FriendList)
			{
				// Update local user with newest score from local device
				if(friend.FriendType == Friend.Type.ME)
				{
					friend.Score = CloudOnce.CloudVariables.Highscore;
				}
					
				// Add to final list
				if(Types.Contains(friend.FriendType) && friend.Score > 0)
				{
					FriendListFiltered.Add(friend);
				}
			}
		}

		// Final sorting
		FriendListFiltered.Sort(new FriendCompare());

		// Update UI
		if(_leaderboardPanel != null)
		{
			Int32 CurrentRank = 1;
			Int32 FriendRewardAmount = 0;
			FriendRewards FriendRewardScores = GetFriendRewardScores();

			foreach(Friend currentUser in FriendListFiltered)
			{
				GameObject user = Instantiate(_user);
				Int32 Rank = (showAbsoluteRank) ? currentUser.Rank : CurrentRank;

				UInt32 NextFriendRewardScore = 0;
				Single RewardPercentage = 0;

				if(currentUser.IsFriend)
				{
					UInt32 CurrentRewardScore;
					// When the friend has no stored entry, TryGetValue leaves 0, so progress is
					// measured from zero.
					FriendRewardScores.TryGetValue(currentUser.ID, out CurrentRewardScore);

					NextFriendRewardScore = CalculateNextFriendRewardScore(currentUser.Score);
					// For a score of 7300 and a last collected score of 4000: 3300/2500 = 1.32,
					// clamped to 1, so this friend counts as an available reward.
					RewardPercentage = Mathf.Clamp( (Single) (currentUser.Score - CurrentRewardScore) / (Single)FRIENDREWARD_SCORE_REQUIRED, 0, 1);
					if(RewardPercentage >= 1)
					{
						FriendRewardAmount++;
					}
				}

				user.GetComponent<FBUsers>().SetUser(currentUser, Rank, _leaderboardPanel.transform, RewardPercentage, NextFriendRewardScore);
				CurrentRank++;

			}

			// Set Reward Count
			FriendRewardsAvailable = FriendRewardAmount; 
		}

		OnOnScoresReceived();
	}
	#endregion


	#region Facebook Rewards
	static UInt32 CalculateNextFriendRewardScore(UInt32 LastFriendRewardScore)
	{
		// Rounds down to a multiple of 2500 and adds 2500. For example 4000 gives 5000, 5000 gives
		// 7500, and 0 gives 2500.
		UInt32 ScoreCutOff = LastFriendRewardScore - (LastFriendRewardScore % FRIENDREWARD_SCORE_REQUIRED);
		return ScoreCutOff + FRIENDREWARD_SCORE_REQUIRED;
	}

	/// <summary>
	/// Maps a friend id to that friend's score at the time of their last collected reward,
	/// serialized with JsonUtility.
	/// </summary>
	[Serializable]
	public class FriendRewards : AdvancedInspector.UDictionary<String, UInt32>
	{ }

	FriendRewards GetFriendRewardScores()
	{
		// Decodes base64, then JSON. An empty variable or a null parse result gives a new empty
		// map.
		if(!String.IsNullOrEmpty(CloudOnce.CloudVariables.FriendRewardScores))
		{
			String FriendRewardsJson = CloudOnceUtils.FromBase64StringToString(CloudOnce.CloudVariables.FriendRewardScores);
			FriendRewards LastCollectedFriendRewards = JsonUtility.FromJson<FriendRewards>(FriendRewardsJson);
			if(LastCollectedFriendRewards != null)
			{
				return LastCollectedFriendRewards;
			}
		}
		return new FriendRewards();
	}

	/// <summary>
	/// The threshold is the next multiple of 2500 above the recorded score. With 4000 recorded the
	/// threshold is 5000: a friend at 4800 gets nothing, while one at 5200 opens a box.
	/// </summary>
	public void CollectFriendReward(Friend friend)
	{
		// Only reward friends
		if(!friend.IsFriend)
		{
			return;
		}

		// Check reward threshold
		FriendRewards FriendRewardScores = GetFriendRewardScores();
		UInt32 LastRewardScore = 0;
		FriendRewardScores.TryGetValue(friend.ID, out LastRewardScore);

		UInt32 NextRewardScore = CalculateNextFriendRewardScore(LastRewardScore);
		if(NextRewardScore > friend.Score)
		{
			return;
		}

		// Save in cloud that reward has been collected for this user
		if(!FriendRewardScores.ContainsKey(friend.ID))
		{
			FriendRewardScores.Add(friend.ID, 0);
		}
		// Records the friend's current score rather than the threshold, so after collecting at
		// 5200 the next threshold is 7500.
		FriendRewardScores[friend.ID] = friend.Score;
		CloudOnce.CloudVariables.FriendRewardScores = CloudOnceUtils.ToBase64String(JsonUtility.ToJson(FriendRewardScores));

		// Open box
		String[] ValidBoxes = new String[]{"FriendReward1", "FriendReward2", "FriendReward3"};
		// The integer Random.Range excludes its upper bound, so indices 0 to 2 are picked.
		String Box = ValidBoxes[UnityEngine.Random.Range(0, ValidBoxes.Length)];

		FriendRewardsAvailable--; // One friend reward less
		RewardBoxesInventory.Instance.OpenBox(RewardBoxFactory.CreateGenericRewardBox(Box), true);
	
	}
	#endregion


	#region FB Scores
	void UpdateFBScoreDatabase()
	{
		// Runs only with a known Facebook id. The unsigned cloud highscore is cast to Int32 for
		// the DynamoDB row.
		if(FB.IsLoggedIn && _myFbId != null)
		{
			Int32 currentHighscore = (Int32)CloudOnce.CloudVariables.Highscore;

			if(_lastSubmittedFBHighscore != currentHighscore)
			{
				DynamoDBContext DB = GetDatabaseContext();
				DB.SaveAsync(new ScoreEntry(_myFbId, currentHighscore), result =>
				{
					Debug.Log("Sent score to dynamo db: " + result.Exception + ", " + result.State);
					if(result.Exception == null)
					{
						// Set only inside the async callback, so a failed save is retried on the
						// next leaderboard update.
						_lastSubmittedFBHighscore = currentHighscore;
					}
				});
			}
		}
	}
	#endregion


	#region AWS Dynamo DB
	
	/// <summary>
	/// PlayerID holds the Facebook user id as the hash key. The parameterless constructor lets
	/// DynamoDBContext create instances from query results.
	/// </summary>
	[DynamoDBTable("WildCityRushHighscore")]
	public class ScoreEntry
	{
		public ScoreEntry(String PlayerID, Int32 Score)
		{
			this.PlayerID = PlayerID;
			this.Score = Score;
		}

		public ScoreEntry() { }

		[DynamoDBHashKey]
		public String PlayerID { get; set; }

		[DynamoDBProperty]
		public Int32 Score { get; set; }
	}
	
	/// <summary>
	/// Attaches the AWS Unity initializer once, then builds new Cognito credentials, a new client
	/// and a new context on every call, all in the US East 1 region.
	/// </summary>
	Amazon.DynamoDBv2.DataModel.DynamoDBContext GetDatabaseContext()
	{
		if(!_isDynamoDBAttached)
		{
			UnityInitializer.AttachToGameObject(gameObject);
			_isDynamoDBAttached = true;
		}

		// Create Client
		CognitoAWSCredentials credentials = new CognitoAWSCredentials("YOUR_COGNITO_IDENTITY_POOL_ID", RegionEndpoint.USEast1);
		AmazonDynamoDBClient client = new AmazonDynamoDBClient(credentials, RegionEndpoint.USEast1);

		// Create Context
		return new DynamoDBContext(client);
	}

	#endregion
	#endregion


	#region Facebook Invite Rewards
	void APICallback(IGraphResult result)
	{
		Debug.Log("Canceled: " + result.Cancelled + "; Error: " + result.Error + "; RawResult: " + result.RawResult);
	}
	
	void GetFriendInviteReward(IAppInviteResult result)
	{
		if(!result.Cancelled && result.Error == null)
		{
			// Determine number of invites
			IDictionary<String, System.Object> Response = result.ResultDictionary; 
			// Counts the entries in the result dictionary, clamped to 0..50, and logs the count
			// before closing the dialog.
			Int32 FriendsInvited = Mathf.Clamp(Response.Count, 0, 50);

			Debug.Log("Friends invited:" +FriendsInvited);

			// Close dialog
			HideInviteDialog();
		}
	}

	#endregion

	#region Comparers
	class FriendCompare : IComparer<Friend>
	{
		/// <summary>
		/// Sorts by descending score, with ties broken by ascending Rank. For x=5000 and y=3000 the
		/// UInt32 difference wraps, and the cast back gives -2000, so x sorts first.
		/// </summary>
		public Int32 Compare(Friend x, Friend y)
		{
			if(x.Score != y.Score)
			{
				return (Int32)(y.Score - x.Score);
			}
			return x.Rank - y.Rank;
		}
	}

	class ScoreCompare : IComparer<IScore>
	{
		public Int32 Compare(IScore x, IScore y)
		{
			// Sorts ascending by score value. The long difference is cast to Int32.
			return (Int32)(x.value - y.value);
		}
	}
	#endregion

	public enum LeaderboardFilter
	{
		Friends = 0,
		Global = 1,
	}
}
