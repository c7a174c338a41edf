/*
 * Plays short interface sounds. Callers pass a UISounds value to PlaySound, which picks the
 * matching clip assigned in the inspector and plays it as a one-shot on the shared AudioSource.
 * The first instance to wake becomes the static instance, and later ones destroy their own
 * GameObject. An on/off flag, kept in PlayerPrefs under a key separate from the music's, gates
 * playback and is passed to SoundController on load and on each change.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class UISoundsController : MonoBehaviour
{
    /// <summary>
    /// Every AudioClip field is optional: an unassigned clip makes its sound silent rather than
    /// raising an error, because PlayClip skips null clips.
    /// </summary>
    [Tooltip("Generic simple click")]
    public AudioClip SimpleClick;
    [Tooltip("Buying units (weapons or robots) sound")]
    public AudioClip BuyInventory;
    [Tooltip("Upgrade 2 click")]
    public AudioClip Upgrade;
    [Tooltip("Switching tabs click")]
    public AudioClip WarehouseStore;
    [Tooltip("Change equipment click")]
    public AudioClip Equip;
    [Tooltip("Change unit selection click")]
    public AudioClip Change;
    [Tooltip("Change equipment click")]
    public AudioClip Unequip;
    [Tooltip("To battle button click")]
    public AudioClip StartBattle;
    [Tooltip("Radar sound")]
    public AudioClip Radar;
    [Tooltip("Generic cancel click")]
    public AudioClip Cancel;
    [Tooltip("Generic menu click")]
    public AudioClip MenuButtons;
    [Tooltip("Generic small click")]
    public AudioClip SettingsAndQuestions;
    [Tooltip("Change robot click")]
    public AudioClip ChangeRobot;
    [Tooltip("Upgrade 1 click")]
    public AudioClip UpgradeMenu;
    [Tooltip("Generic close click")]
    public AudioClip Close;
    [Tooltip("Upgrade skip click")]
    public AudioClip UpgradeSkip;
    [Tooltip("Upgrade skip process sound")]
    public AudioClip UpgradeSkipSound;
    [Tooltip("Upgrade skip result sound")]
    public AudioClip UpgradeSkipResult;
    [Tooltip("Change weapon slot click")]
    public AudioClip WarehouseModules;
    [Tooltip("Change weapon scroll click")]
    public AudioClip WarehouseModulesSwitch;
    [Tooltip("Workshop simple research click")]
    public AudioClip BuyResearchSilver;
    [Tooltip("Money sound")]
    public AudioClip BuyResearchGold;
    [Tooltip("Workshop experience sound")]
    public AudioClip ResearchProgress;
    [Tooltip("Workshop checkpoint sound")]
    public AudioClip ResearchCheckpoint;
    [Tooltip("Workshop level up sound")]
    public AudioClip ResearchLevelUp;
    [Tooltip("Locked element click")]
    public AudioClip InactiveTap;

    /// <summary>
    /// Most clips here are reached through UISounds members that carry a Monopoly prefix the field
    /// lacks; for example, MonopolyDiceRoll plays DiceRoll.
    /// </summary>
    [Header("Monopoly")]
    public AudioClip MonopolyChangeLap;   //Change monopoly Lap
    public AudioClip DiceRoll;            //Roll
    public AudioClip ChipMove;
    public AudioClip NewMonopolyStart;
    public AudioClip LapReward;
    public AudioClip FieldReward;  //run through platform(!ResetField)
    public AudioClip ResetField; 

    [Header("Cards lottery")]
    public AudioClip CardOpened; //Chose card
    public AudioClip CardShuffle; //Two cards shuffle

    /// <summary>
    /// RewardCommon and RewardRare each also serve a second UISounds member, as mapped in
    /// PlaySound.
    /// </summary>
    [Header("Reward (lottery, gacha, etc")]
    public AudioClip RewardCommon; 
    public AudioClip RewardRare; 
    public AudioClip RewardGacha; 
    public AudioClip StartSpinGacha; 
    public AudioClip TickSpinGacha; 

    [Header("Popups")] 
    public AudioClip LevelUp; //Level up popup
    [Tooltip("Promo, lottery, event, etc")]
    public AudioClip Promo; //Promo event popup 
    

    /// <summary>
    /// Because the key is static, all instances share it. It differs from MusicController's key, so
    /// music and interface sounds are muted separately.
    /// </summary>
    private static string _saveKey = "UISoundsController_isSoundEnable";
    /// <summary>
    /// Set by the first Awake and cleared only by that same object's OnDestroy.
    /// </summary>
    private static UISoundsController _instance;
    private AudioSource _playSource;
    /// <summary>
    /// Stays true until LoadSoundOptions runs in Awake.
    /// </summary>
    private bool _isSoundEnable = true;

    public static UISoundsController instance
    {
        get { return _instance; }
    }

    public bool isSoundEnabled
    {
        get { return _isSoundEnable; }
    }

    /// <summary>
    /// Unlike MusicController, the existing instance always wins here, whatever scene the newcomer
    /// belongs to, and the newcomer's whole GameObject is destroyed. Nothing here keeps the object
    /// across scene loads.
    /// </summary>
    void Awake()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        // LoadSoundOptions runs before _instance is assigned, so SoundController already has the
        // saved state by the time other code can reach this controller through instance.
        _playSource = GetComponent<AudioSource>();

        LoadSoundOptions();

        _instance = this;
    }

    /// <summary>
    /// Drops the references to the first block of clips and to the AudioSource; the Monopoly,
    /// lottery, reward and popup clips stay assigned.
    /// </summary>
    void OnDestroy()
    {
        SimpleClick = null;
        BuyInventory = null;
        Upgrade = null;
        WarehouseStore = null;
        Equip = null;
        Change = null;
        Unequip = null;
        StartBattle = null;
        Radar = null;
        Cancel = null;
        MenuButtons = null;
        SettingsAndQuestions = null;
        ChangeRobot = null;
        UpgradeMenu = null;
        Close = null;
        UpgradeSkip = null;
        UpgradeSkipSound = null;
        UpgradeSkipResult = null;
        WarehouseModules = null;
        WarehouseModulesSwitch = null;
        BuyResearchSilver = null;
        BuyResearchGold = null;
        ResearchProgress = null;
        ResearchCheckpoint = null;
        ResearchLevelUp = null;
        InactiveTap = null;
        _playSource = null;

        // A duplicate destroyed in Awake also runs this method, so the check keeps it from
        // clearing the surviving instance.
        if (ReferenceEquals(_instance, this))
        {
            _instance = null;    
        }
    }

    /// <summary>
    /// Each UISounds member needs a case here: values not listed throw ArgumentOutOfRangeException,
    /// while Noop is listed and plays nothing.
    /// </summary>
    public void PlaySound(UISounds sound)
    {
        switch (sound)
        {
            case UISounds.Click:
                PlayClip(SimpleClick);
                break;
            case UISounds.BuyInventory:
                PlayClip(BuyInventory);
                break;
            case UISounds.Upgrade:
                PlayClip(Upgrade);
                break;
            case UISounds.WarehouseStore:
                PlayClip(WarehouseStore);
                break;
            case UISounds.Equip:
                PlayClip(Equip);
                break;
            case UISounds.Change:
                PlayClip(Change);
                break;
            case UISounds.Noop:
                break;
            case UISounds.Unequip:
                PlayClip(Unequip);
                break;
            case UISounds.StartBattle:
                PlayClip(StartBattle);
                break;
            case UISounds.Radar:
                PlayClip(Radar);
                break;
            case UISounds.Cancel:
                PlayClip(Cancel);
                break;
            case UISounds.MenuButtons:
                PlayClip(MenuButtons);
                break;
            case UISounds.SettingsAndQuestions:
                PlayClip(SettingsAndQuestions);
                break;
            case UISounds.ChangeRobot:
                PlayClip(ChangeRobot);
                break;
            case UISounds.UpgradeMenu:
                PlayClip(UpgradeMenu);
                break;
            case UISounds.Close:
                PlayClip(Close);
                break;
            case UISounds.UpgradeSkip:
                PlayClip(UpgradeSkip);
                break;
            case UISounds.UpgradeSkipSound:
                PlayClip(UpgradeSkipSound);
                break;
            case UISounds.UpgradeSkipResult:
                PlayClip(UpgradeSkipResult);
                break;
            case UISounds.WarehouseModules:
                PlayClip(WarehouseModules);
                break;
            case UISounds.WarehouseModulesSwitch:
                PlayClip(WarehouseModulesSwitch);
                break;
            case UISounds.BuyResearchSilver:
                PlayClip(BuyResearchSilver);
                break;
            case UISounds.BuyResearchGold:
                PlayClip(BuyResearchGold);
                break;
            case UISounds.ResearchProgress:
                PlayClip(ResearchProgress);
                break;
            case UISounds.ResearchCheckpoint:
                PlayClip(ResearchCheckpoint);
                break;
            case UISounds.ResearchLevelUp:
                PlayClip(ResearchLevelUp);
                break;
            case UISounds.InactiveTap:
                PlayClip(InactiveTap);
                break;
            case UISounds.MonopolyChangeLap:
                PlayClip(MonopolyChangeLap);
                break;
            case UISounds.MonopolyDiceRoll:
                PlayClip(DiceRoll);
                break;
            case UISounds.MonopolyChipMove:
                PlayClip(ChipMove);
                break;
            case UISounds.MonopolyNewMonopolyStart:
                PlayClip(NewMonopolyStart);
                break;
            case UISounds.MonopolyLapReward:
                PlayClip(LapReward);
                break;
            case UISounds.MonopolyFieldReward:
                PlayClip(FieldReward);
                break;
            case UISounds.MonopolyResetField:
                PlayClip(ResetField);
                break;
            // The banner click reuses the generic click clip.
            case UISounds.LotteryBannerClick:
                PlayClip(SimpleClick);
                break;
            // Each gacha reward variant shares the clip of the matching common or rare reward.
            case UISounds.RewardCommon:
            case UISounds.INT_GACHA_REWARD_NORMAL:
                PlayClip(RewardCommon);
                break;
            case UISounds.RewardRare:
            case UISounds.INT_GACHA_REWARD_SELDOM:
                PlayClip(RewardRare);
                break;
            case UISounds.LevelUp:
                PlayClip(LevelUp);
                break;
            case UISounds.PromoPopupShow:
                PlayClip(Promo);
                break;
            case UISounds.LotteryCardOpened:
                PlayClip(CardOpened);
                break;
            case UISounds.LotteryCardShuffle:
                PlayClip(CardShuffle);
                break;
            case UISounds.RewardGacha:
                PlayClip(RewardGacha);
                break;
            case UISounds.StartSpinGacha:
                PlayClip(StartSpinGacha);
                break;
            case UISounds.TickSpinGacha:
                PlayClip(TickSpinGacha);
                break;
            default:
                throw new ArgumentOutOfRangeException("sound", sound, null);
        }
    }

    /// <summary>
    /// Checks the mute flag first, then a missing source or clip; any of these makes the call do
    /// nothing. PlayOneShot lets overlapping calls mix on the one source without cutting each other
    /// off.
    /// </summary>
    private void PlayClip(AudioClip clip)
    {
        if (!_isSoundEnable)
        {
            return;
        }

        if (_playSource == null || clip == null)
        {
            return;
        }

        _playSource.PlayOneShot(clip);
    }

    /// <summary>
    /// The flag is changed, passed to SoundController and saved at once.
    /// </summary>
    public void MuteSound(bool mute)
    {
        _isSoundEnable = !mute;
        SoundController.SetSoundState(_isSoundEnable);

        SaveSoundOptions();
    }

    /// <summary>
    /// Stores 1 or 0 and writes PlayerPrefs to disk right away, so the choice is kept even if the
    /// app ends without a normal quit.
    /// </summary>
    private void SaveSoundOptions()
    {
        PlayerPrefs.SetInt(_saveKey, _isSoundEnable ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A missing key means sound on; a stored 0 means off, and any positive number means on. The
    /// result is passed to SoundController in every case, including the first run.
    /// </summary>
    private void LoadSoundOptions()
    {
        if (!PlayerPrefs.HasKey(_saveKey))
        {
            _isSoundEnable = true;
        }
        else
        {
            _isSoundEnable = PlayerPrefs.GetInt(_saveKey) > 0;
        }

        SoundController.SetSoundState(_isSoundEnable);
    }
}
