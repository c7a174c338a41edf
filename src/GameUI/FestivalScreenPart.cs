/*
 * Drives a festival chest (gacha) screen: it shows chest prices, asks the server to open chests,
 * spins a looping roll list onto each reward in turn, then shows the last reward or a sorted
 * summary popup. A click goes through OpenChestByType or OnOpenChestButtonClick, which pick
 * settings from _allSettings, then ShowRoll calls PermanentHappening.OpenContainer.
 * OpenChestSuccess queues the rewards, and Roll and RollFinished loop until the queue is empty.
 * The scroll reads its elements back through the IDataProvider methods from _rollSettings.
 * SetFestival and RefreshSettings must fill PermanentHappening and the BRONZE, SILVER and GOLDEN
 * settings before the screen is shown, because Refresh indexes those keys directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Core;
using Game.Mail;
using MVCS.Services.Happenings.Containers;
using Solvovel.App.Utils.Extensions;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha;
using Game.Localization;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using static Price;

namespace GameUI
{
	public class FestivalScreenPart : BaseUIScreenPart, IDataProvider, IMailSubscriber<FestivalUpdatedMailMessage>, IMailSubscriber<PurchaseRegisterSuccessMailMessage>
	{
		[SerializeField]
		[Range(1, 10)]
		private int _rollOverCountSimple = 1;
		[SerializeField]
		[Range(1, 10)]
		private int _rollOverCountSuper = 1;

		[Header( "Main views" )]
		[SerializeField] private Canvas _rollCanvas;
		[SerializeField] private GameObject _mainContent;
		[SerializeField] private GameObject _rollContent;
		[SerializeField] private GameObject _chestContent;
		[SerializeField] private GameObject _normalChests;
		[SerializeField] private GameObject _superChest;
		[SerializeField] private GameObject _rollStopContent;
		[SerializeField] private GameObject _descriptionLabel;
		[SerializeField] private GameObject _header;
		[SerializeField] private Text _timerLabel;
		[SerializeField] private Slider _superGameProgress;
		[SerializeField] private Button _inventoryButton;

		[Header( "Social buttons" )]
		[SerializeField] private SocialButton _socialButton;

		[Header( "Buy buttons" )]
		[SerializeField] private Button _oneButton;
		[SerializeField] private Button _allInButton;
		[SerializeField] private Button _buyCurrencyButton;
		[SerializeField] private Button _superGameButton;

		[Header( "Prices and counts" )]
		[SerializeField] private Text _onePrice;
		[SerializeField] private Text _allInCount;
		[SerializeField] private Text _allInPrice;
		[SerializeField] private Text _bronzePrice;
		[SerializeField] private Text _silverPrice;
		[SerializeField] private Text _goldenPrice;
		[SerializeField] private Text _openedChestType;
		[SerializeField] private VideoAdButton _videoAdButton;

		/// <summary>
		/// OnShowActions switches each of these icons to the festival currency.
		/// </summary>
		[SerializeField] private ChangeIconById[] _priceViews;

		[Header( "Carousel properties" )]
		[SerializeField] private GameObject _skipRollButton;
		[SerializeField] private CycledRollList _scroll;
		/// <summary>
		/// The normal speed and stop curve are used for a single reward and for the last one. The
		/// infinite pair is used while more than one reward is still queued.
		/// </summary>
		[SerializeField] private float _normalSpeed;
		[SerializeField] private AnimationCurve _stopCurve;
		[SerializeField] private float _infiniteSpeed;
		[SerializeField] private AnimationCurve _infiniteCurve;

		public PermanentHappening PermanentHappening;

		/// <summary>
		/// Copy of the element the final roll landed on. HideLastReward animates it out, and the
		/// callback of its own show animation destroys it and clears this field.
		/// </summary>
		private FestivalRollElement _prize;
		/// <summary>
		/// _actualSettings drives prices and the affordability check, and _rollSettings supplies
		/// the items shown in the carousel. All shown code assigns the two together.
		/// </summary>
		private GachaContainerSettings _actualSettings;
		private GachaContainerSettings _rollSettings;
		/// <summary>
		/// Keyed by container ChestType, including "BONUS"; only RefreshSettings adds entries.
		/// </summary>
		private readonly Dictionary<string, GachaContainerSettings> _allSettings = new Dictionary<string, GachaContainerSettings>();

		/// <summary>
		/// Rewards the carousel still has to land on; RollFinished removes the front entry after
		/// each landing.
		/// </summary>
		private readonly Collection<RewardItemMessage> _leftRewards = new Collection<RewardItemMessage>();
		/// <summary>
		/// Collects every reward of the current opening for the summary popup. ShowLastReward and
		/// ShowAllRewards clear it.
		/// </summary>
		private readonly Collection<RewardItemMessage> _allRewards = new Collection<RewardItemMessage>();

		private CycledRollListData _listData;

		private Coroutine _timerCoroutine;

		/// <summary>
		/// True from ShowRoll until ShowChest. While it is set, the back button returns to the
		/// chests instead of leaving, and the end of the festival does not close the screen.
		/// </summary>
		private bool _rollModeOn;

		private const string BronzeChestTag = "events/gacha/chest_bronze";
		private const string SilverChestTag = "events/gacha/chest_silver";
		private const string GoldenChestTag = "events/gacha/chest_gold";
		private const string OpenAllTag = "events/gacha/open_all";
		private const string VideoAdErrorTag = "videoad/error_popup";

		private const string AnalyticsTag = "chest";
		private string _currentChestType;
		private Holder _showAdHolder;

		private const float ShowPrizeAnimationTime = 1.5f;
		private const float HidePrizeAnimationTime = 1f;

		/// <summary>
		/// Upper bound on how many chests one all-in opening or its label can cover.
		/// </summary>
		private const int ChestOpeningLimit = 50;

		[Header("Audio")]
		[SerializeField]
		private float _defaultTickDelay = 0.05f;

		[SerializeField]
		private float _delayAfterStart = 0.5f;

		private Coroutine _soundCoroutine;
		/// <summary>
		/// Keeps PlaySoundCoroutine ticking; RollFinished clears it after the last landing.
		/// </summary>
		private bool _isRolling;

		protected override void Awake()
		{
			base.Awake();
			// Zero-to-one anchors with a zero sizeDelta make the canvas cover its whole parent
			// rect.
			_rollCanvas.transform.localScale = Vector3.one;
			
			var rectTransform = _rollCanvas.transform as RectTransform;
			if ( rectTransform != null )
			{
				rectTransform.anchorMin = Vector2.zero;
				rectTransform.anchorMax = Vector2.one;
				rectTransform.sizeDelta = Vector2.zero;
			}
			
			// The roll list data sits on the scroll's own GameObject and holds the speed, curve
			// and roll-over settings changed before each roll.
			_listData = _scroll.gameObject.GetComponent<CycledRollListData>();
		}

		private void OnDisable()
		{
			_timerCoroutine.May(StopCoroutine);
			// Clearing the field lets the next OnEnable start a fresh countdown.
			_timerCoroutine = null;
		}

		private void OnEnable()
		{
			// No countdown runs without a festival. Assigning one later through SetFestival starts
			// a timer only on the next enable.
			if ( PermanentHappening == null )
				return;

			_timerCoroutine = StartCoroutine( TimerCoroutine() );
		}
		
		protected override void OnShowActions()
		{
			base.OnShowActions();
			
			SwitchShardsOrSocial();

			// ShowRoll sends UNDEFINED in this message, and the post-roll views send the festival
			// currency again.
			MailMessenger.AddMessageToInbox( new OptionalResourceMailMessage( new[] { PermanentHappening.CurrencyId } ) );
			MailMessenger.Subscribe<FestivalUpdatedMailMessage>( this );
			MailMessenger.Subscribe<PurchaseRegisterSuccessMailMessage>( this );

			_rollContent.SetActive( false );
			_openedChestType.gameObject.SetActive( false );

			// Refresh runs before the scroll is cleared and re-attached, so prices appear even
			// though no roll has happened yet.
			Refresh();

			_scroll.Clear( true );
			// From here on the scroll pulls its element data from GetData.
			_scroll.AttachDataProvider( this );

			foreach ( var changeIconById in _priceViews )
				ChangeIconById.Change( PermanentHappening.CurrencyId.ToString(), changeIconById.gameObject );
		}

		protected override void OnDestroy()
		{
			// These pair with the subscriptions made in OnShowActions.
			MailMessenger.Unsubscribe<FestivalUpdatedMailMessage>( this );
			MailMessenger.Unsubscribe<PurchaseRegisterSuccessMailMessage>( this );

			// Releases the holder of any running ad request.
			Holder.SafeRelease( ref _showAdHolder );
			
			StopSound();
			
			base.OnDestroy();
		}

		#region Buttons actions

		public void OnBackButtonClick()
		{
			if ( _rollModeOn )
			{
				HideLastReward();
				SetButtonsLock( true );
				// Invoke finds ShowChest by its name string, so renaming that method breaks the
				// delay. The 1 s delay matches HidePrizeAnimationTime, and the buttons stay locked
				// until ShowChest unlocks them.
				Invoke( "ShowChest", HidePrizeAnimationTime );
			}
			else
			{
				Exit();
			}
		}
		
		public void OnInfoButtonClick()
		{
			AnalyticsUtils.TrackFestivalSocialClick( AnalyticsTag, PermanentHappening.Settings.LinkSettings.analyticsKey, PermanentHappening.Settings.LinkSettings.styleKey );
			
			var link = PermanentHappening.Settings.LinkSettings.link;
			Application.OpenURL( link );
		}

		public void OnBuyFestivalCurrencyButtonClick()
		{
			MenuContext.BuyCurrencySignal.Dispatch( PermanentHappening.CurrencyId, "chest/buy-button");
		}

		public void OnHistoryButtonClick()
		{
			MenuContext.CoreGameUI.ShowLoadingSplash( true );
			PermanentHappening.GetRewardHistory()
				.Catch( RequestFail )
				.Done( GetRewardHistorySuccess );
		}

		public void OnInventoryButtonClick()
		{
			Show( ScreensManager.Screens.Inventory );
		}

		public void OnSkipRollButtonClick()
		{
			// The roll in progress still finishes. RollFinished then finds the queue empty and
			// takes its final branch, while _allRewards still holds every reward, so several
			// rewards go to the summary popup.
			_leftRewards.Clear();
			_skipRollButton.SetActive( false );
		}
		
		public void OnSuperGameProgressClick()
		{
			FestivalSuperGamePopup.Create();
		}

		public void OnOpenBronzeChestButtonClick()
		{
			OpenChestByType("BRONZE");
		}

		public void OnOpenSilverChestButtonClick()
		{
			OpenChestByType("SILVER");
		}

		public void OnOpenGoldenChestButtonClick()
		{
			OpenChestByType("GOLDEN");
		}

		public void OnOpenBronzeChestByVideoClick()
		{
			// A watched ad opens a bronze chest with a VideoAdWatchedMessage, which lets
			// OnOpenChestButtonClick skip the currency check. A failure shows the error popup and
			// refreshes the ad button.
			_showAdHolder = 
				PlayerContext.AdsService.ShowAd(
					VideoAdInGame.GachaOpenChest, 
					() => 
						{
							var videoAdResult = new VideoAdWatchedMessage { Placement = VideoAdInGame.GachaOpenChest.ToString() };
							OpenChestByType("BRONZE", videoAdResult);
						},
					result =>
						{
							UniversalPopup.CreateSimple(Localization.GetText(VideoAdErrorTag, false), null);
							_videoAdButton.Refresh();
						});
		}

		#endregion

		public void OpenChestByType(string type, VideoAdWatchedMessage videoAd = null)
		{
			_currentChestType = type;
			// The dictionary indexer throws if RefreshSettings has not loaded this type.
			_actualSettings = _allSettings[_currentChestType];
			_rollSettings = _allSettings[_currentChestType];

			OnOpenChestButtonClick(false, videoAd);
		}

		public void OnOpenChestButtonClick( bool allIn )
		{
			OnOpenChestButtonClick( allIn, null );
		}

		public void OnOpenChestButtonClick( bool allIn, VideoAdWatchedMessage videoAd )
		{
			// Pending bonus gold chests take precedence. Whatever chest, allIn flag or ad was
			// asked for, all pending bonus chests open at once as "BONUS".
			if(PermanentHappening.BonusSettings.GoldChests > 0)
			{
				HideLastReward();

				_currentChestType = "BONUS";
				_actualSettings = _allSettings[_currentChestType];
				_rollSettings = _allSettings[_currentChestType];

				ShowRoll( PermanentHappening.BonusSettings.GoldChests );
			}
			else if ( MenuContext.Wallet.GetCurrencyCount( PermanentHappening.CurrencyId ) < _actualSettings.OpenPrice.value && videoAd == null)
			{
				OnBuyFestivalCurrencyButtonClick();
			}
			else
			{
				HideLastReward();
				if ( allIn )
				{
					var totalCurrency = ( CurrencyCount )_actualSettings.OpenPrice;
					var count = MenuContext.Wallet.GetCurrencyCount( totalCurrency.CurrencyType );

					// The wallet is read for the price's own currency type. For example, a price
					// of 100 with 730 in the wallet gives 7 chests. With 12000 in the wallet the
					// count is 120, which the clamp cuts to 50. An empty wallet still opens 1.
					var containerCount = (int)(count / totalCurrency.Count);

					ShowRoll( Mathf.Clamp( containerCount, 1, ChestOpeningLimit ) );
				}
				else
				{
					ShowRoll( 1, videoAd );
				}
			}
		}

		private void SwitchShardsOrSocial()
		{
			// With shards enabled, the inventory button is shown and the social button gets null
			// link settings. Otherwise the inventory button is hidden and the social button gets
			// the festival link.
			var isShards = PlayerContext.ShardsService.ShardsEnabled;
			_inventoryButton.gameObject.SetActive( isShards );
			_socialButton.Setup( isShards ? null : this.PermanentHappening.Settings.LinkSettings);
		}

		private void GetRewardHistorySuccess( BattleMechs.Client.Message.AllRewardMessage history )
		{
			MenuContext.CoreGameUI.HideLoadingSplash();

			if ( history.items.Count > 0 )
				FestivalHistoryPopup.CreateHistory( history.items );
			else
				UniversalPopup.CreateSimple( Localization.GetText( "events/newyear/history_empty", false ) );
		}

		private void RequestFail( Exception exception )
		{
			MenuContext.CoreGameUI.HideLoadingSplash();
			// Closing the popup leaves the screen through Exit.
			UniversalPopup.CreateSimple( Localization.GetText( "Loading error", false ), Exit );
		}

		private void Exit()
		{
			// Reloads the garage and then the equipment before asking happenings to update and
			// going back to the previous screen.
			UpdateEquipment();
			PermanentHappening.RequireUpdateHappenings();
			MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowPrevScreen( true );
		}

		private void UpdateEquipment()
		{
			Player.garage.Load(
				() => Player.equipment.LoadEquipment( null, info => ErrorPopup.CreateNoConnection() ),
				info => ErrorPopup.CreateNoConnection()
			);
		}

		#region Main Actions

		private void SetButtonsLock( bool value )
		{
			_oneButton.interactable = !value;
			_allInButton.interactable = !value;
			_buyCurrencyButton.interactable = !value;
			_superGameButton.interactable = !value;
		}

		private void ShowChest()
		{
			// _mainContent is not turned back on here; ShowLastReward and ShowAllRewards turn it
			// on once the roll ends.
			_rollModeOn = false;

			_rollContent.SetActive( false );
			_chestContent.SetActive( true );
			_descriptionLabel.SetActive( true );
			_rollStopContent.SetActive( false );
			_header.SetActive( true );
			_openedChestType.gameObject.SetActive( false );

			SetButtonsLock( false );

			Refresh();
		}

		private void ShowRoll( int count, VideoAdWatchedMessage videoAd = null)
		{
			_rollModeOn = true;

			_chestContent.SetActive( false );
			_descriptionLabel.SetActive( false );
			_rollStopContent.SetActive( false );
			_mainContent.SetActive( false );
			_rollContent.SetActive( true );
			_header.SetActive( false );
			_openedChestType.gameObject.SetActive( true );
			
			MailMessenger.AddMessageToInbox( new OptionalResourceMailMessage( new[] { CurrencyType.UNDEFINED } ) );
			_openedChestType.text = GetCurrentChestLabel();

			// Roll hides the splash when the first spin starts, and RequestFail hides it on error.
			MenuContext.CoreGameUI.ShowLoadingSplash( true );
			
			// The bonus path skips RefreshSettings. The normal path reloads settings from the
			// happening before OpenChestSuccess, so _rollSettings may change before the spin
			// begins.
			if(PermanentHappening.BonusSettings.GoldChests > 0)
			{
				_listData.RollOverCountMin = _rollOverCountSuper;
				_listData.RollOverCountMax = _rollOverCountSuper;
				PermanentHappening
					.OpenContainer( count, "BONUS" )
					.Catch (RequestFail) 
					.Done( (reward) => OpenChestSuccess(reward) );
			}
			else
			{
				_listData.RollOverCountMin = _rollOverCountSimple;
				_listData.RollOverCountMax = _rollOverCountSimple;
				PermanentHappening
					.OpenContainer( count, _currentChestType, videoAd)
					.Catch (RequestFail) 
					.Then( (reward) => RefreshSettings(PermanentHappening) )
					.Done( (reward) => OpenChestSuccess(reward) );
			}
		}

		/// <summary>
		/// Refreshes the settings. Use it only when update is detected via happenings or when an action is taken, that requires settings refresh(ex.: opened a chest, that sets new settings).
		/// NOTE DONT USE IT AS AN UPDATE METHOD.
		/// </summary>
		/// <param name="happening">Happening.</param>
		public void RefreshSettings(PermanentHappening happening)
		{
			// A duplicate ChestType overwrites the earlier entry. With no current chest type,
			// every container matches, so the last one in the list becomes the active settings.
			foreach( var container in happening.GachaContainers)
			{
				_allSettings[container.ChestType] = container;

				if(string.IsNullOrEmpty(_currentChestType) || string.Equals(container.ChestType, _currentChestType))
				{
					_rollSettings = container;
					_actualSettings = container;
				}
			}
		}

		private void ShowLastReward()
		{
			_skipRollButton.SetActive( false );

			_mainContent.SetActive( true );
			_rollStopContent.SetActive( true );

			MailMessenger.AddMessageToInbox( new OptionalResourceMailMessage( new[] { PermanentHappening.CurrencyId } ) );
			SetStateForSingleButtons();

			Refresh();

			_allRewards.Clear();
		}

		private void ShowAllRewards()
		{
			_skipRollButton.SetActive( false );

			_mainContent.SetActive( true );
			_rollStopContent.SetActive( true );

			SetStateForSingleButtons();

			MailMessenger.AddMessageToInbox( new OptionalResourceMailMessage( new[] { PermanentHappening.CurrencyId } ) );

			// Sorts by value, highest first. The popup calls Refresh when it closes.
			_allRewards.Sort( ( x, y ) => y.value.CompareTo( x.value ) );
			FestivalHistoryPopup.CreateOpenAll( _allRewards, Refresh );

			_allRewards.Clear();
		}

		private void SetStateForSingleButtons()
		{
			// The one and all-in buttons are shown only for a specific ordinary chest, never for
			// "BONUS" or when no chest has been picked yet.
			if ( !string.IsNullOrEmpty( _currentChestType ) && !_currentChestType.Equals("BONUS") )
			{
				_oneButton.gameObject.SetActive( true );
				_allInButton.gameObject.SetActive( true );
			}
			else
			{
				_oneButton.gameObject.SetActive( false );
				_allInButton.gameObject.SetActive( false );
			}
		}

		private void Refresh()
		{
			var currencyCount = MenuContext.Wallet.GetCurrencyCount( PermanentHappening.CurrencyId );
			var itemPrice = _actualSettings.OpenPrice.value;

			_onePrice.text = UIUtils.GetFormattedStringForMoney( itemPrice );
			_bronzePrice.text = UIUtils.GetFormattedStringForMoney( _allSettings["BRONZE"].OpenPrice.value );
			_silverPrice.text = UIUtils.GetFormattedStringForMoney( _allSettings["SILVER"].OpenPrice.value ); 
			_goldenPrice.text = UIUtils.GetFormattedStringForMoney( _allSettings["GOLDEN"].OpenPrice.value );

			// A zero price skips the division and shows an all-in of 0.
			if ( itemPrice != 0 )
			{
				if ( currencyCount / itemPrice > 1 )
				{
					// For example, a price of 100 with 730 in the wallet gives 7 chests for 700;
					// 5000 or more caps at 50 chests.
					var chestsCount = Mathf.Clamp( ( int )(currencyCount / itemPrice), 1, ChestOpeningLimit );
					_allInPrice.text = UIUtils.GetFormattedStringForMoney( chestsCount * itemPrice );
					_allInCount.text = Localization.GetFormattedText( OpenAllTag, true, chestsCount );
					_allInButton.interactable = true;
				}
				else
				{
					// When all-in isn't worth it, the label shows a two-chest placeholder and the
					// button is disabled.
					_allInPrice.text = UIUtils.GetFormattedStringForMoney( itemPrice * 2 );
					_allInCount.text = Localization.GetFormattedText( OpenAllTag, true, 2 );
					_allInButton.interactable = false;
				}
			}
			else
			{
				_allInCount.text = Localization.GetFormattedText( OpenAllTag, true, 0 );
				_allInPrice.text = "0";
				_allInButton.interactable = false;
			}

			// Pending bonus chests replace the normal chest row with the super chest and leave
			// only the super game button.
			if(PermanentHappening.BonusSettings.GoldChests > 0)
			{
				_normalChests.SetActive(false);
				_superChest.SetActive(true);

				_oneButton.gameObject.SetActive(false);
				_allInButton.gameObject.SetActive(false);
				_superGameButton.gameObject.SetActive(true);
			}
			else
			{
				_normalChests.SetActive(true);
				_superChest.SetActive(false);

				SetStateForSingleButtons();
				_superGameButton.gameObject.SetActive(false);
			}

			// Fill ratio of bonus progress toward its limit.
			_superGameProgress.value = (float)PermanentHappening.BonusSettings.ProgressCurrent / (float)PermanentHappening.BonusSettings.ProgressLimit;

			_videoAdButton.SetActive(true);
			_videoAdButton.Refresh();
		}

		#endregion
		
		#region IDataProvider

		public void RegisterDataUpdatedCallback( Action callback )
		{
		}

		public bool TryToLoadMoreData( int sign, int start, Action finished )
		{
			// No paging: the roll list is a fixed cycle of the settings' items.
			return false;
		}

		public BaseListElementData GetData( int pos )
		{
			var elementData = new FestivalRollElementData { index = pos };

			// Maps any position, negative ones included, onto the item list. With 5 items, pos 12
			// gives 2 and pos -7 gives abs(-2) = 2.
			var reward = _rollSettings.Items[ Math.Abs( pos % _rollSettings.Items.Count ) ];
			elementData.Reward = reward;

			return elementData;
		}

		public bool IsDataPresent( int index )
		{
			return true;
		}

		#endregion

		#region Container Logic

		private void OpenChestSuccess( PlayerRewardMessage reward )
		{
			if ( reward != null )
			{
				_leftRewards.AddRange( reward.items );
				_allRewards.AddRange( reward.items );
			}

			// With several rewards queued, the infinite pair keeps the spin going and the skip
			// button appears. RollFinished switches back to the stop curve when one reward is
			// left.
			if ( _leftRewards.Count > 1 )
			{
				_listData.StopCurve = _infiniteCurve;
				_listData.InitialSpeed = _infiniteSpeed;
				_skipRollButton.SetActive( true );
			}
			else
			{
				_listData.StopCurve = _stopCurve;
				_listData.InitialSpeed = _normalSpeed;
			}

			_isRolling = true;
			_soundCoroutine = StartCoroutine(PlaySoundCoroutine());
			Roll( _leftRewards[0] );
		}

		private IEnumerator PlaySoundCoroutine()
		{
			UISoundsController.instance.PlaySound(UISounds.StartSpinGacha);
			yield return new WaitForSeconds(_delayAfterStart);
			while (_isRolling)
			{
				UISoundsController.instance.PlaySound(UISounds.TickSpinGacha);

				// The tick gap shrinks as the scroll speeds up. For example, a 0.05 s delay at
				// speed 2 gives 0.025 s. Near-zero speed falls back to the plain delay.
				var time = _scroll.Speed > float.Epsilon
							   ? _defaultTickDelay / _scroll.Speed
							   : _defaultTickDelay;

				yield return new WaitForSeconds(time);
			}
		}

		private void Roll( RewardItemMessage item )
		{
			MenuContext.CoreGameUI.HideLoadingSplash();

			// A reward missing from the roll items lands on element 0.
			var index = _rollSettings.Items.FindIndex( i => i.chestId == item.chestId );
			_scroll.ScrollToElement( RollFinished, _rollSettings.Items.Count, index < 0 ? 0 : index );
		}

		private void RollFinished( BaseListElement element )
		{
			if ( _leftRewards.Count > 0 )
				_leftRewards.RemoveAt( 0 );

			// The copy is re-parented to this screen at the same position and size, so it can
			// animate while the scroll is reused for the next spin.
			var elementCopy = Instantiate( element );
			if ( elementCopy != null )
			{
				var rObj = elementCopy.GetComponent<RectTransform>();
				rObj.SetParent( transform, false );
				rObj.position = element.GetComponent<RectTransform>().position;
				rObj.sizeDelta = element.GetComponent<RectTransform>().sizeDelta;
			}

			if ( _leftRewards.Count > 0 )
			{
				if ( elementCopy != null )
				{
					var prize = elementCopy.GetComponent<FestivalRollElement>();
					if ( prize != null )
					{
						prize.PlayShowAnimation( true, () => Destroy( prize.gameObject ) );
					}
					else
					{
						Destroy( elementCopy.gameObject );
					}
				}

				// Switching to the stop curve before the last spin makes it slow down and stop
				// instead of spinning on.
				if ( _leftRewards.Count == 1 )
				{
					_listData.StopCurve = _stopCurve;
				}

				// The next spin lands on the new front of the queue.
				Roll( _leftRewards[0] );
			}
			else
			{
				StopSound();

				_isRolling = false;

				if ( elementCopy != null )
				{
					_prize = elementCopy.GetComponent<FestivalRollElement>();
					if ( _prize != null )
					{
						// The copy is kept as _prize so the back button can hide it. Its show
						// callback destroys it and clears the field.
						_prize.PlayShowAnimation( false, () =>
						{
								if(_prize != null)
								{
									Destroy(_prize.gameObject);
									_prize = null;
								}
						});
					}
					else
					{
						Destroy( elementCopy.gameObject );
					}
				}

				if(_allRewards != null && _allRewards.Count > 1)
				{
					// Both calls go through Invoke by method name after 1.5 s. More than one
					// reward in this opening shows the sorted summary popup; otherwise the single
					// reward stays on screen.
					Invoke( "ShowAllRewards", ShowPrizeAnimationTime );
				}
				else
				{
					Invoke( "ShowLastReward", ShowPrizeAnimationTime );
				}
			}
		}

		private void StopSound()
		{
			_soundCoroutine.May(StopCoroutine);
		}

		private void HideLastReward()
		{
			if ( _prize != null )
			{
				_prize.PlayHideAnimation();
			}
		}

		#endregion

		#region Handle new happenings

		public void MailReceived ( PurchaseRegisterSuccessMailMessage message )
		{
			Refresh();
		}

		public void MailReceived( FestivalUpdatedMailMessage mailMessage )
		{
			// Only updates for this festival matter. If the festival has ended mid-roll, clearing
			// roll mode lets the spin finish, and the next back press then exits. Otherwise the
			// screen closes at once.
			if ( mailMessage.HappeningId == PermanentHappening.Settings.Id )
			{
				if ( !PermanentHappening.IsActive() )
				{
					if ( _rollModeOn )
					{
						_rollModeOn = false;
					}
					else
					{
						Exit();
					}
				}
			}
		}

		#endregion

		#region Timer

		private IEnumerator TimerCoroutine()
		{
			// The remaining time is read once and then counted down locally by one per second; the
			// label is emptied at zero.
			var promoCountDown = PermanentHappening.TimeLeftToEnd();
			while ( promoCountDown > 0.0f )
			{
				_timerLabel.text = UIUtils.GetFullStringForSeconds( promoCountDown );

				yield return new WaitForSeconds( 1.0f );
				promoCountDown -= 1;
			}

			_timerLabel.text = string.Empty;
		}

		#endregion

		#region Post-load configurations

		/// <summary>
		/// Must be called before the screen is enabled or shown, since OnEnable and OnShowActions
		/// read PermanentHappening.
		/// </summary>
		public void SetFestival( PermanentHappening festival )
		{
			PermanentHappening = festival;
		}

		private string GetCurrentChestLabel()
		{
			var resultTag = string.Empty;

			// Only the three ordinary chest types have a label. "BONUS" and any other type produce
			// an empty string.
			switch(_currentChestType)
			{
				case "BRONZE":
					resultTag = BronzeChestTag;
					break;
				case "SILVER":
					resultTag = SilverChestTag;
					break;
				case "GOLDEN":
					resultTag = GoldenChestTag;
					break;
				default:
					resultTag = string.Empty;
					break;
			}

			return string.IsNullOrEmpty(resultTag) ? string.Empty : Localization.GetText(resultTag, true);
		}

		#endregion
	}
}
