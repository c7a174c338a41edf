/*
 * Fills a profile screen for one player and lets the user switch mech presets, scroll the mech
 * list and share a snapshot. SetPayload must run before the screen is shown, because OnShowActions
 * reads the player id and store. OnShowActions starts two loads at once: the profile, and the clan
 * and league data. Each load's success callback fills its own widgets and adds its data to the
 * shared snapshot settings. The profile callback sets up the presets panel and starts a coroutine
 * that builds the mech list for the selected preset; that coroutine hides the loading splash once
 * the list is laid out.
 */
using Game.Core;
using Game.Localization;
using Game.Requests;
using Game.Snapshot;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Message;
using static BattleMechs.Client.RestApiClient;
using UnityEngine;
using UnityEngine.UI;
using Scripts.Utils;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ClanUtils;
using Solvovel.App.Utils.Extensions;

namespace GameUI
{
	public class ProfileScreenPart : BaseUIScreenPart
	{
		[Header("Player data")]
		[SerializeField]
		private Text _level;
		[SerializeField]
		private Text _name;
		[SerializeField]
		private Text _id;
		[SerializeField]
		private Text _activityPoints;
		[SerializeField]
		private Slider _xp;
		[SerializeField]
		private SelectCountryWidget _playerCountry;

		[Header("League data")]
		[SerializeField]
		private GameObject _leaguePanel;
		[SerializeField]
		private Text _leagueName;
		[SerializeField]
		private LeagueIcon _leagueArt;
		[SerializeField]
		private Text _points;
		[SerializeField]
		private Text _legendaryPoints;
		[SerializeField]
		private GameObject _divider;

		[Header("Clan data")]
		[SerializeField]
		private GameObject _clanPanel;
		[SerializeField]
		private GameObject _clanThrobber;
		[SerializeField]
		private Text _clanName;
		[SerializeField]
		private Text _clanTag;
		[SerializeField]
		private Text _clanId;
		[SerializeField]
		private Button _copyClanIDButton;
		[SerializeField]
		private SelectCountryWidget _clanCountry;

		[Header("Top stats")]
		[SerializeField]
		private Text _winCount;
		[SerializeField]
		private Text _maxDestroy;
		[SerializeField]
		private Text _maxDamage;
		[SerializeField]
		private Text _maxWinSeries;

		[Header("Main stats")]
		[SerializeField]
		private Text _destroy;
		[SerializeField]
		private Text _damage;
		[SerializeField]
		private Text _winPercent;

		[Header("Mech list")]
		[SerializeField]
		private RectTransform _mechsPanel;
		[SerializeField]
		private  ScrollRect _scrollRect;
		[SerializeField]
		private GameObject _leftArrow;
		[SerializeField]
		private GameObject _rightArrow;
		[SerializeField]
		private ProfileMechListElement _mechItemPrefab;
		[SerializeField]
		private float _scrollStep;
		[SerializeField]
		private GameUI.Presets.PresetsChoosePanel _presetsPanel;
		[SerializeField]
		private Button _btnShare;

		/// <summary>
		/// Every mech from the loaded profile, across all presets; CacheMechs builds items only for
		/// the selected preset.
		/// </summary>
		private List<MechViewMessage> _cachedMechs;
		private Coroutine _mechsCoroutine;

		/// <summary>
		/// Highest PresetIndex among the loaded profile's mechs, set when the profile arrives.
		/// </summary>
		public int _maxPresetIndex;

		/// <summary>
		/// Sent to the clipboard by CopyPlayerIDToClipboard; stays null until the profile has
		/// loaded.
		/// </summary>
		private string _playerTag;
		private string _clanID;
		private string _playerId;
		private string _playerStore;
		/// <summary>
		/// Set by CacheMechs when the list is wider than its viewport; OnScrollPositionChanged only
		/// touches the arrows while it is true.
		/// </summary>
		private bool _withArrows;
		/// <summary>
		/// Items built for the current preset; ClearMechs destroys and forgets them when the preset
		/// changes.
		/// </summary>
		private readonly List<GameObject> _cachedMechsObjects = new List<GameObject>();
		private PlayerViewInfoRequest _profileLoadRequest;
		private Holder _multistoreProfileLoadRequest;
		private GetPlayersInfoRequest _clanLoadRequest;
		private SnapshotRequest _snapshotRequest;
        private Holder _leagueHolder;
		
		/// <summary>
		/// Snapshot output is 1200 by 630; ProfileData, ClanData and PresetNumber are filled in
		/// later by the load callbacks and the share click.
		/// </summary>
		private ProfileSnapshotSettings _snapshotSettings = new ProfileSnapshotSettings { w = 1200, h = 630 };

		private const string PlayerIdTag = "profile/player_id";
		private const string ActivityPointsTag = "profile/activity_points";
		private const string ClanIdTag = "profile/clan_id";
		private const string SnapshotPrefabName = "UI/Snapshot/ProfileSnapshotUI";
		
		public void CopyPlayerIDToClipboard()
		{
			UIUtils.CopyIDToClipboard(_playerTag);
		}

		public void CopyClanIDToClipboard()
		{
			UIUtils.CopyIDToClipboard(_clanID);
		}

		#region Actions
		protected override void OnShowActions()
		{
            base.OnShowActions();
            // The first argument tells whether the profile shown is the local player's own.
            AnalyticsUtils.TrackProfileClick(_playerId.Equals(Player.id), MenuContext.CoreGameUI.UIRoot.ScreensManager.GetPrevScreenName());
			MenuContext.CoreGameUI.ShowLoadingSplash();
            // An empty store goes through the profile service, and any other store uses the
            // multistore REST call; both reach the same callbacks, and the REST failure drops its
            // status, code and message.
            if (string.IsNullOrEmpty(_playerStore))
			{
				_profileLoadRequest = MenuContext.ProfileService.LoadProfileData(_playerId, LoadProfileSuccess, LoadProfileFail);
			}
			else
			{
				_multistoreProfileLoadRequest = RestApiClient.PlayerResource.GetPlayerInfoMutiStore(_playerId, _playerStore, LoadProfileSuccess, (status, code, message) => { LoadProfileFail(); });
			}
			// The clan load runs alongside the profile load; its field stays non-null until its
			// callback runs, and CacheMechs uses that to decide on the throbber.
			_clanLoadRequest = MenuContext.ProfileService.LoadClanAndLeagueData(_playerId, LoadClanSuccess, LoadClanFail);
            _btnShare.gameObject.SetActive(Player.ShareIsEnabled);

            // The handler is removed in OnHideActions, so showing the screen again does not
            // subscribe it twice.
            _presetsPanel.Selected += OnSwitchToPreset;
		}

        protected override void OnHideActions()
        {
			_presetsPanel.Selected -= OnSwitchToPreset;
            Holder.SafeRelease(ref _leagueHolder);
            base.OnHideActions();
        }

		protected override void OnDestroy()
		{
			if (_snapshotRequest != null)
			{
				_snapshotRequest.Cancel();
			}

			// The load callbacks null these fields, so only loads still pending are referenced
			// here.
			Request.Stop(ref _profileLoadRequest);
			Holder.SafeRelease(ref _multistoreProfileLoadRequest);
			Request.Stop(ref _clanLoadRequest);

			base.OnDestroy();
		}

		private GameObject AddMech(MechViewMessage mech)
		{
			// Items are created inactive so that CacheMechs can turn them all on together after
			// the whole list is built.
			var instanceObject = Instantiate(_mechItemPrefab).gameObject;
			if (instanceObject != null)
			{
				if (mech.typeId != null)
				{
					var rectTransform = instanceObject.GetComponent<RectTransform>();
					rectTransform.SetParent(_mechsPanel, false);

					var listElem = instanceObject.GetComponent<ProfileMechListElement>();
					if (listElem != null)
					{
						listElem.Setup(mech);
					}
					instanceObject.SetActive(false);
				}
				else
				{
					// Unity's Destroy takes effect at the end of the frame, so the renaming below
					// still runs; after the next yield, CacheMechs sees this entry as null and
					// skips it.
					Destroy(instanceObject);
				}
				// The name becomes the prefab name without its clone suffix, followed by the slot
				// number; slot 3 ends with "3".
				instanceObject.name = instanceObject.name.SafeRemoveCloneSubstring();
				instanceObject.name += mech.slot.ToString();
			}
			return instanceObject;
		}

		private void ClearMechs()
		{
			_cachedMechsObjects.ForEach(Destroy);
			_cachedMechsObjects.Clear();
		}

		/// <summary>
		/// Yields after each added item, so building the list is spread over frames.
		/// </summary>
		private IEnumerator CacheMechs()
		{
			foreach (var mech in _cachedMechs)
			{
				if (mech != null)
				{
					// Mechs from other presets are skipped; only the preset selected in the panel
					// is built.
					if (mech.PresetIndex != _presetsPanel.SelectionIndex)
					{
						continue;
					}
					_cachedMechsObjects.Add(AddMech(mech));
					yield return new WaitForEndOfFrame();
				}
			}

			for (var i = 0; i < _cachedMechsObjects.Count; i++)
			{
				if (_cachedMechsObjects[i] == null)
				{
					continue;
				}
				_cachedMechsObjects[i].SetActive(true);
			}

			// The layout is rebuilt first so that the panel width includes the items just turned
			// on before it is compared.
			LayoutRebuilder.ForceRebuildLayoutImmediate(_mechsPanel.GetComponent<RectTransform>());
			// For example, a 1500-wide panel in a 1000-wide viewport turns on scrolling and both
			// arrows, and the view is reset to the left edge.
			if (_mechsPanel.rect.width > _scrollRect.GetComponent<RectTransform>().rect.width)
			{
				_withArrows = true;
				_scrollRect.enabled = true;
				_leftArrow.SetActive(true);
				_rightArrow.SetActive(true);

				_scrollRect.horizontalNormalizedPosition = 0f;
			}
			else
			{
				// With everything visible, scrolling is switched off and _withArrows is cleared,
				// so OnScrollPositionChanged leaves the arrows hidden.
				_scrollRect.enabled = false;
				_withArrows = false;
				_leftArrow.SetActive(false);
				_rightArrow.SetActive(false);
			}
			// The splash is hidden here rather than on profile load, so it stays up until the list
			// is ready.
			MenuContext.CoreGameUI.HideLoadingSplash();
			// The throbber shows only if the clan data is still loading; LoadClanSuccess turns it
			// off.
			_clanThrobber.SetActive(_clanLoadRequest != null);
		}

		private void LoadProfileSuccess(PlayerViewMessage profile)
		{
			_profileLoadRequest = null;
			Holder.SafeRelease(ref _multistoreProfileLoadRequest);
			_playerTag = profile.tag;
			_level.text = profile.level.ToString();
			_name.text = profile.name;
			_id.text = Localization.GetText(PlayerIdTag, true) + profile.tag;

			_winCount.text = profile.winsByYear.ToString();
			_maxDestroy.text = profile.destroyedMechRecord.ToString();
			_maxDamage.text = UIUtils.GetFormattedStringForMoney(profile.damageRecord);
			_maxWinSeries.text = UIUtils.GetFormattedStringForMoney(profile.winsSeries);

			// One decimal place, so 2.36 shows as "2.4".
			_destroy.text = string.Format("{0:0.0}", profile.destroyedMechByBattle);
			_damage.text = UIUtils.GetFormattedStringForMoney(profile.damageByBattle);
			_winPercent.text = profile.winPercentage + " %";

			if (_playerId.Equals(Player.id))
			{
				_xp.gameObject.SetActive(true);
				// Progress through the current level comes from the local Player, not from the
				// loaded profile: with 1000 for the previous level, 2000 for the next and 1500
				// earned, the slider is 0.5.
				_xp.value = (float)(Player.experience - Player.experienceForPrevLevel) / (Player.experienceForNextLevel - Player.experienceForPrevLevel);
			}

			_playerCountry.gameObject.SetActive(true);
			_playerCountry.SetCountry(profile.CountryFlag);

			_maxPresetIndex = profile.mechs.Max(x => x.PresetIndex);
			_cachedMechs = profile.mechs;

			bool isOwner = _playerId.Equals(Player.id);
			// The owner's presets come from the player's own data; another player's presets come
			// from the mechs in their profile.
			GameUI.Presets.IPresetsPanelSource presetsSource = isOwner
				? (GameUI.Presets.IPresetsPanelSource)new GameUI.Presets.PresetsPlayerSource()
				: (GameUI.Presets.IPresetsPanelSource)new GameUI.Presets.PresetsOtherPlayerSource(_cachedMechs);

			// The owner opens on the active garage preset; anyone else opens on the last hangar
			// preset stored in their profile.
			int presetIndex = isOwner ? MenuContext.GaragePresetsService.ActivePreset : profile.LastHangarPreset;
			_presetsPanel.Init(GameUI.Presets.PresetsChoosePanel.Type.ShowUsable, presetIndex, presetsSource, GameUI.Presets.PresetsChoosePanel.SinglePresetBehaviour.HideSingle);

			// Started after the panel is set up, because CacheMechs reads the panel's
			// SelectionIndex.
			_mechsCoroutine = StartCoroutine(CacheMechs());

			_snapshotSettings.ProfileData = profile;
		}

		private void LoadProfileFail()
		{
			_profileLoadRequest = null;
			Holder.SafeRelease(ref _multistoreProfileLoadRequest);
			// Closing the popup hides the splash and goes back to the previous screen.
			ErrorPopup.Create(Localization.GetText("profile/error_loading"), () =>
			{
				MenuContext.CoreGameUI.HideLoadingSplash();
				OnBackButtonClick();
			});
		}

		private void LoadClanSuccess(PlayerProfile profile)
		{
			_clanLoadRequest = null;
			_clanThrobber.SetActive(false);
			// The activity points come with the player's clan data; the profile view holds none.
			_activityPoints.text = Localization.GetText(ActivityPointsTag) + UIUtils.GetFormattedStringForMoney(profile.Player.ActivityScores.PreviousWeekScores);

			// With no clan, the whole clan panel is hidden.
			if (profile.Clan != null)
			{
				_clanID = profile.Clan.Details.Id.ToString();
				_clanId.text = Localization.GetText(ClanIdTag) + profile.Clan.Details.Id;
				_clanName.text = profile.Clan.Details.Name;
				_clanTag.text = "[" + profile.Clan.Details.Abbreviation + "]";
				_clanCountry.gameObject.SetActive(true);
				_clanCountry.SetCountry(profile.Clan.Details.CountryFlag);
				_copyClanIDButton.gameObject.SetActive(true);
			}
			else
			{
				_clanPanel.SetActive(false);
			}

			// League data is shown only while leagues are available, even if the response contains
			// some.
			if (MenuContext.LeagueManager.IsLeagueAvailable())
			{
				ShowLeagueData(profile.Player.League);
			}

			_snapshotSettings.ClanData = profile;
		}

		private void LoadClanFail()
		{
			_clanLoadRequest = null;
			_clanPanel.SetActive(false);
		}
        
		/// <summary>
		/// Null data shows nothing. Without a division, only legendary trophies above zero open the
		/// panel, with art division -1 and the points row hidden. With a division, the name, art
		/// and points are shown, and the legendary row and divider appear only when trophies are
		/// above zero.
		/// </summary>
		private void ShowLeagueData(PlayerLeague leagueData)
        {
            if (leagueData == null)
            {
                return;
            }
            if (leagueData.Division == null)
            {
                if (leagueData.LegendaryTrophies > 0)
                {
                    _leaguePanel.SetActive(true);
                    _legendaryPoints.text = leagueData.LegendaryTrophies.ToString();
                    _legendaryPoints.gameObject.transform.parent.gameObject.SetActive(true);
                    _leagueArt.SetDivisionNumber(-1);
                    _points.gameObject.transform.parent.gameObject.SetActive(false);
                    _divider.SetActive(false);
                }
                return;
            }

            _leaguePanel.SetActive(true);
            _leagueName.text = LeagueLocUtils.GetDivisionLocalizationStringForProfile(leagueData.Division);
            _leagueArt.SetDivision(leagueData.Division);
            _legendaryPoints.text = leagueData.LegendaryTrophies.ToString();

            _points.gameObject.transform.parent.gameObject.SetActive(true);
            _legendaryPoints.gameObject.transform.parent.gameObject.SetActive(true);
            _divider.SetActive(true);
            if (leagueData.LegendaryTrophies <= 0)
            {
                _legendaryPoints.gameObject.transform.parent.gameObject.SetActive(false);
                _divider.SetActive(false);
            }

            _points.text = leagueData.Scores.ToString();
        }

		#endregion

		#region Public API
		/// <summary>
		/// Must be called before the screen is shown, because OnShowActions reads both values.
		/// </summary>
		public void SetPayload(string playerId, string playerStore)
		{
			_playerId = playerId;
			_playerStore = playerStore;
		}

        public void OnBackButtonClick()
        {
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowPrevScreen(true);
        }

        #endregion
		
		/// <summary>
		/// The content moves by _scrollStep; moving forward shifts it left, so with a step of 200
		/// the x position goes from 0 to -200.
		/// </summary>
		public void Move(bool forward)
		{
			var pos = new Vector2(_scrollStep, 0);

			if (!forward)
				pos.x = -_scrollStep;

			_mechsPanel.anchoredPosition = _mechsPanel.anchoredPosition - pos;
		}

		/// <summary>
		/// pos.x is the normalized horizontal position from 0 to 1: at 0 only the right arrow
		/// shows, and at 1 only the left one.
		/// </summary>
		public void OnScrollPositionChanged(Vector2 pos)
		{
			if (_withArrows)
			{
				_rightArrow.SetActive(pos.x < 1);
				_leftArrow.SetActive(pos.x > 0);
			}
		}

		public void OnShareButtonClick()
		{
			// The button stays disabled until OnSnapshotFinished, so a second share cannot start
			// while one is running.
			_btnShare.enabled = false;
			// The snapshot records the preset that is selected at the moment of sharing.
			_snapshotSettings.PresetNumber = _presetsPanel.SelectionIndex;
			_snapshotRequest = new SnapshotRequest(SnapshotPrefabName, OnSnapshotSuccess, OnSnapshotFailure, _snapshotSettings, gameObject, "SnapshotAgent");
			_snapshotRequest.Launch();
		}

		public void OnSwitchToPreset(int presetIndex)
		{
			_presetsPanel.MarkSelected(presetIndex);
			// The old items are destroyed, and the previous coroutine is passed to StopCoroutine
			// before a new one starts, so two runs never add to the list together.
			ClearMechs();
			_mechsCoroutine.May(StopCoroutine);
			_mechsCoroutine = StartCoroutine(CacheMechs());
		}

		private void OnSnapshotSuccess(SnapshotRequest sender)
		{
			MenuContext.ShareService.ShareScreenshot(PostInfo.PostType.Profile, sender.Snapshot);
			OnSnapshotFinished();
		}

		private void OnSnapshotFailure(SnapshotRequest sender)
		{
			OnSnapshotFinished();
		}

		private void OnSnapshotFinished()
		{
			// Success and failure both end here, which clears the request and turns the share
			// button back on.
			_snapshotRequest = null;
			_btnShare.enabled = true;
		}

	}
}
