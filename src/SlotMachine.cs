/*
 * Runs a slot-machine minigame. A spin is paid with coins or unlocked by a timed ad, and
 * StartSlots then picks how many reels will match and which sprite each reel stops on. Update
 * scrolls every reel's tiles and halts the reels one after another on their chosen sprites. When
 * the last reel stops, a reward box keyed by the match count pays coins and plays win effects. The
 * next ad-spin time lives in cloud variables and drives both the ad button and its countdown.
 */
using CloudOnce;
using DG.Tweening;
using GameAnalyticsSDK;
using Google2u;
using ProceduralToolkit;
using SmartLocalization;
using System;
using System.Collections.Generic;
using System.Linq;
using THUtils;
using UnityEngine;
using UnityEngine.UI;
using _WildCity;
using _WildCity.Rewards;

public class SlotMachine : Singleton<SlotMachine>
{
    [SerializeField]
    private int _spinCost = 50;
    [SerializeField]
    private Button _spinButton;
    [SerializeField]
    private Button _spinButtonAd;
    [SerializeField]
    private Text _spinAdCountdown;
    [SerializeField]
    private Button _backButton;
    [SerializeField]
    private Button _getPrizeButton;
    [SerializeField]
    private Text _spinCostText;
    [SerializeField]
    private RectTransform[] _slotParents;
    [SerializeField]
    private Image[] _highlights;
    [SerializeField]
    private Sprite[] _slotSprites;
    [SerializeField]
    private SlotImage _imageHolder;
    [SerializeField]
    private float _spinSpeed = 50;
    [SerializeField]
    private float _slotStopSpeed = 0.5f;

    [SerializeField]
    private GameObject _winGoldParent;
    [SerializeField]
    private Text _winGoldText;
    [SerializeField]
    private ParticleSystem _winParticleSystem;
    [SerializeField]
    private Animator _winAnimation;
    [SerializeField]
    private AudioSource _winAudio;
    [SerializeField]
    private AudioSource _winAudioEnd;
    [SerializeField]
    private float _audioEndOffset = 0.2f;

    /// <summary>
    /// _active is true from StartSlots until every reel has stopped. _curentSlot is the next reel
    /// to stop; only that reel and the reels after it keep moving.
    /// </summary>
    private bool _active = false;
    private int _curentSlot;
    private List<List<SlotImage>> _slotList = new List<List<SlotImage>>();
    /// <summary>
    /// Seconds the current reel has spun. StartSlots sets it to -1 so the first reel waits one
    /// extra second, and it goes back to 0 after each stop.
    /// </summary>
    private float _slotSpinTime;
    private List<Sprite> _selectedSlotSprites = new List<Sprite>();
    /// <summary>
    /// _nextIsSnap and _snap stage a reel's stop. _nextIsSnap becomes 1 once the target sprite
    /// enters, _snap is set on the next tile wrap, and the reel halts on the wrap after that.
    /// </summary>
    private int _nextIsSnap = 0;
    private bool _snap;
    /// <summary>
    /// _same is how many reels show the shared target sprite, and _sameSlotIndices lists those
    /// reels.
    /// </summary>
    private int _same;
    private List<int> _sameSlotIndices;

    protected override void Awake()
    {
        base.Awake();
        _spinCostText.text = _spinCost.ToString();
        _spinButton.onClick.AddListener(Buy);
        _spinButtonAd.onClick.AddListener(ShowAd);
        _getPrizeButton.onClick.AddListener(GetPrize);
        ShowPrizeButton(false);

        // Each reel gets four tiles stacked at positions 0 to 3 with random sprites, so the reels
        // look filled before any spin.
        for (int i = 0; i < _slotParents.Length; i++)
        {
            List<SlotImage> list = new List<SlotImage>();
            for(int n = 0; n < 4; n++)
            {
                SlotImage image = Instantiate(_imageHolder);
                image.Init(_spinSpeed, _slotParents[i], _slotSprites.GetRandom(), n);
                list.Add(image);
            }
            _slotList.Add(list);
        }
    }

    void Update()
    {
        // The ad spin is offered once the stored availability time has passed; until then a
        // countdown is shown and the ad button is disabled.
        if(DateTime.Now > CloudVariables.SlotmachineAdSpinAvailable)
        {
            _spinAdCountdown.gameObject.SetActive(false);
            var ready = FreeLifeButton.IsAdReady();
            // While the reels spin, the ad button is not re-enabled here, so it stays locked until
            // the spin finishes.
            if (!_active)
            {
                _spinButtonAd.interactable = true;
            }
            _spinButtonAd.gameObject.SetActive(ready);
        }
        else
        {
            _spinAdCountdown.text = (CloudVariables.SlotmachineAdSpinAvailable.Subtract(DateTime.Now)).ToReadable(true, true);
            _spinAdCountdown.gameObject.SetActive(true);
            _spinButtonAd.interactable = false;
        }
        if(_active)
        {
            _slotSpinTime += Time.deltaTime;
            // Reels before _curentSlot have stopped and are skipped; the current reel and all
            // later ones keep scrolling.
            for (int i = _curentSlot; i < _slotParents.Length; i++)
            {
                List<SlotImage> list = _slotList[i];
                // Only the current reel can start its stop sequence, and only after spinning for
                // _slotStopSpeed seconds. Later reels read snapNext as 0 and just keep cycling.
                bool time = _slotSpinTime >= _slotStopSpeed && i == _curentSlot;
                bool snap = _snap && i == _curentSlot;
                int snapNext = _curentSlot != i ? 0 : _nextIsSnap;
                bool move = false;
                float overShoot = 0;
                for (int n = 0; n < list.Count; n++)
                {
                    SlotImage image = list[n];
                    float f = image.Move();
                    // A positive value means the tile passed the bottom limit. It is then placed
                    // at the top again, shifted by the overshoot so the spacing between tiles
                    // stays even.
                    if(f > 0)
                    {
                        overShoot = f;
                    }
                    if (f > 0)
                    {
                        // This is the first wrap after the wait, and this tile carries the reel's
                        // chosen sprite.
                        if (time && snapNext == 0 && !snap)
                        {
                            image.Init(_spinSpeed, _slotParents[i], _selectedSlotSprites[i], offset: overShoot);
                            _nextIsSnap = 1;
                        }
                        else if (snapNext > 0)
                        {
                            // This is the second wrap: the tile is a random filler and the reel
                            // enters snap state.
                            if(snapNext == 1)
                            {
                                _nextIsSnap = 0;
                                _snap = true;
                                image.Init(_spinSpeed, _slotParents[i], _slotSprites.GetRandom(), offset: overShoot);
                            }
                        }
                        else if (snap)
                        {
                            // This is the third wrap, by which point the chosen sprite has dropped
                            // two tile heights, so the reel is marked to stop.
                            move = true;
                            image.Init(_spinSpeed, _slotParents[i], _slotSprites.GetRandom(), offset: overShoot);
                        }
                        else
                        {
                            image.Init(_spinSpeed, _slotParents[i], _slotSprites.GetRandom(), offset: overShoot);
                        }
                    }
                }
                // Stopping moves all tiles up by the last overshoot so they land on whole tile
                // positions, leaving the chosen sprite at y 0. Control then passes to the next
                // reel with a fresh timer. With _slotStopSpeed 0.5, the first reel begins stopping
                // after 1.5 s and each later reel 0.5 s after the previous reel stops.
                if(move)
                {
                    for(int n = 0; n < list.Count; n++)
                    {
                        list[n].MoveBack(overShoot);
                    }
                    _curentSlot++;
                    _snap = false;
                    _slotSpinTime = 0;
                }
            }
            // All reels have stopped. The payout box is looked up by match count, for example
            // "Slotmachine_3" for three matching reels, and its coins are added.
            if(_curentSlot == _slotParents.Length)
            {
                _active = false;
                RewardBox box = RewardBoxFactory.CreateGenericRewardBox("Slotmachine_" + _same);
                PlayerInventory.MenuCountCoins += box.Coins;
                PlayerInventory.AddCoins(box.Coins, "Box", "Slotmachine");
                _winGoldText.text = "+" + box.Coins.ToStringWithThousandSeperator();
                _winGoldParent.SetActive(true);
                _winGoldParent.GetComponent<RectTransform>().DOPunchScale(Vector3.one * 2, 1);
                _winParticleSystem.Play();
                _winAudio.Play();
                _winAnimation.SetBool("shake", true);
                // The effects last longer with more matches: _same 3 gives 1 s, and the closing
                // sound starts _audioEndOffset earlier, at 0.8 s with the default 0.2.
                float seconds = 0.25f + (0.25f * _same);
                this.DelayExec(seconds - _audioEndOffset, () =>
            {
                _winAudioEnd.Play();
            });
                this.DelayExec(seconds, () =>
            {
                _winParticleSystem.Stop();
                _winAudio.Stop();
                _winAnimation.SetBool("shake", false);
            });
                ShowPrizeButton(false);
                // Highlights appear only when at least two reels match, since a single reel with
                // the target sprite is not a match.
                Highlight(_sameSlotIndices.Count <= 1 ? null : _sameSlotIndices);
            }
        }
    }

    public void HideAnimated()
    {
        // The outro trigger plays first, and after 0.6 s the object is deactivated, which runs
        // OnDisable and therefore Reset.
        _winAnimation.SetTrigger("out");
        this.DelayExec(0.6f, () =>
        {
            gameObject.SetActive(false);
        });
    }

    public void OnEnable()
    {
        TutorialManager.Instance.OnOpenSlotmachine();
    }

    public void OnDisable()
    {
        Reset();
    }

    /// <summary>
    /// Locks the buttons and picks the match count and each reel's sprite. It also records
    /// analytics with the source "ad" or "paid", then sets _active so Update starts spinning.
    /// </summary>
    public void StartSlots(bool ad = false)
    {
        Highlight(null);
        _spinButton.interactable = false;
        _spinButtonAd.interactable = false;
        _backButton.interactable = false;
        _winGoldParent.SetActive(false);
        _curentSlot = 0;
        _slotSpinTime = -1;
        _selectedSlotSprites.Clear();
        // This is a cumulative pick on a 0 to 100 scale. With probabilities 50, 30 and 15 and a
        // roll of 70, the running sum first reaches 70 or more at 80, the second entry, so _same
        // is 2. A roll above the total leaves _same at 0.
        float rand = UnityEngine.Random.value * 100;
        _same = 0;
        List<float> probs = GSSlotmachineConfig.Instance.GetRow(GSSlotmachineConfig.rowIds.Setting)._Probabilities;
        float current = 0;
        for(int i = 0; i < probs.Count; i++)
        {
            current += probs[i];
            if(rand <= current)
            {
                _same = i + 1;
                break;
            }
        }

        // "sc" counts spins starting at 1, and "sw" holds a spin number from 2 to 4 drawn once. On
        // that spin the match count is raised to 4. Because "sc" only grows, the forced spin
        // happens once per stored pair.
        int staged = PlayerPrefs.GetInt("sc", 1);
        int staging = PlayerPrefs.GetInt("sw", -1);
        if (staging == -1)
        {
            staging = UnityEngine.Random.Range(2, 5);
            PlayerPrefs.SetInt("sw", staging);
        }
        string source = ad ? "ad" : "paid";
        if (staging == staged && _same < 4)
        {
            _same = 4;
            GameAnalytics.NewDesignEvent("slot:staged4:" + source, 1);
            TrackingHandler.TrackEvent("slotmachine", "staged4", source);
            Debug.Log("<color=red>Analytics</color>slot:staged4:" + source);
        }
        else
        {
            GameAnalytics.NewDesignEvent("slot:" + _same + ":" + source, 1);
            TrackingHandler.TrackEvent("slotmachine", _same.ToString(), source);
        }
        staged++;
        PlayerPrefs.SetInt("sc", staged);


        // randomSprite is the shared target sprite, and GetRandomAmount picks _same reel indices
        // to receive it.
        int randomSprite = UnityEngine.Random.Range(0, _slotSprites.Length);
        _sameSlotIndices = new List<int>();
        for(int i = 0; i < _slotParents.Length; i++)
        {
            _sameSlotIndices.Add(i);
        }
        _sameSlotIndices = _sameSlotIndices.GetRandomAmount(_same);
        List<int> sames = new List<int>();
        for (int i = 0; i < _slotParents.Length; i++)
        {
            if(_sameSlotIndices.Contains(i))
            {
                _selectedSlotSprites.Add(_slotSprites[randomSprite]);
            }
            else
            {
                // Non-matching reels draw a sprite that differs from the target and from every
                // other non-matching reel, so no extra matches appear by chance.
                int slot = randomSprite;
                while (slot == randomSprite || sames.Contains(slot))
                {
                    slot = UnityEngine.Random.Range(0, _slotSprites.Length);
                }
                _selectedSlotSprites.Add(_slotSprites[slot]);
                sames.Add(slot);
            }
        }
        Debug.Log("Target Sprite: " + randomSprite + "; Slots: " + string.Join(", ", _sameSlotIndices.Select(i => i.ToString()).ToArray()));
        _active = true;
    }
    public void OnAdSuccess()
    {
        StartSlots(true);
        GameAnalytics.NewDesignEvent("adwatched:slotmachine:success", 1);
        TrackingHandler.TrackEvent("ads", "success", "slotmachine");
    }
    public void OnAdFailed()
    {
        GameAnalytics.NewDesignEvent("adwatched:slotmachine:failed", 0);
        TrackingHandler.TrackEvent("ads", "fail", "slotmachine");
    }

    public void ShowAd()
    {
        // The cooldown is written before the ad is shown, so it runs whether the ad succeeds or
        // fails; only OnAdSuccess starts a spin.
        CloudVariables.SlotmachineAdSpinAvailable = DateTime.Now.AddMinutes(GSTimingConfig.Instance.GetRow(GSTimingConfig.rowIds.SlotmachineAdTime)._TimeInMinutes);
        AdManager.Instance.SetAdData(OnAdSuccess, OnAdFailed, LanguageManager.Instance.GetTextValue("Ad.Slotmachine"), "Slotmachine");
        AdManager.Instance.ShowAd();
    }

    private void Reset()
    {
        Highlight(null);
        _winGoldParent.SetActive(false);
        _selectedSlotSprites.Clear();
    }

    /// <summary>
    /// Opens the box stored in AutoOpenRewardBoxInMenu, clears that slot and saves, then re-enables
    /// the spin and back buttons.
    /// </summary>
    private void GetPrize()
    {
        RewardBoxesInventory.Instance.OpenBox(RewardBoxesInventory.Instance.AutoOpenRewardBoxInMenu);
        RewardBoxesInventory.Instance.AutoOpenRewardBoxInMenu = null;
        RewardBoxesInventory.Instance.Save();
        ShowPrizeButton(false);
    }

    /// <summary>
    /// Showing the prize button disables the spin, ad-spin and back buttons, and hiding it enables
    /// them again.
    /// </summary>
    private void ShowPrizeButton(bool show)
    {
        _getPrizeButton.gameObject.SetActive(show);
        _spinButton.interactable = !show;
        _spinButtonAd.interactable = !show;
        _backButton.interactable = !show;
    }

    /// <summary>
    /// Nothing happens when UseCoins returns false; Buy itself is passed to UseCoins as its second
    /// argument. On success, the coin sink is logged and a paid spin starts.
    /// </summary>
    private void Buy()
    {
        if(!PlayerInventory.UseCoins(_spinCost, Buy))
        {
            return;
        }
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "Coins", _spinCost, "Slotmachine", "Spin");
        TrackingHandler.TrackEvent("currency", new Dictionary<string, string>
        {
            { "currency", "coins" },
            { "amount", (-_spinCost).ToString() },
            { "source", "slotmachine" },
            { "id", "spin" },
        });
        StartSlots();
    }

    /// <summary>
    /// A null list turns every highlight off; otherwise highlight i is on only when i is in the
    /// list.
    /// </summary>
    private void Highlight(List<int> highlightIndices)
    {
        for (int i = 0; i < _highlights.Length; i++)
        {
            _highlights[i].enabled = highlightIndices != null ? highlightIndices.Contains(i) : false;
        }
    }
}
