/*
 * Fills a player profile snapshot with general stats, clan details, the mechs of one preset and
 * league standing. It subscribes for snapshot mail in Awake and unsubscribes in OnDestroy. Each
 * message, cast to ProfileSnapshotSettings, passes through the fill methods in turn. Missing
 * profile data leaves its texts untouched, and a missing clan hides the clan panel. The league
 * part runs only when the league manager reports leagues available and clan data exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Mail;
using Game.Snapshot;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;
using GameUI;

/// <summary>
/// Структура для отображения профиля игрока в снэпшот
/// </summary>
public class ProfileSnapshot : MonoBehaviour, IMailSubscriber<SnapshotSettingsChanged>
{
	[Header("Player data")]
	[SerializeField]
	private Text _playerLevel;
	[SerializeField]
	private Text _playerName;
	[SerializeField]
	private Text _playerId;
	[SerializeField]
	private Text _totalVictories;

	[SerializeField]
	private Text _recordKills;
	[SerializeField]
	private Text _recordDamage;
	[SerializeField]
	private Text _recordVictories;

	[SerializeField]
	private RectTransform _mechsPanel;

	[Header("Player average stat")]
	[SerializeField]
	private Text _averageKills;
	[SerializeField]
	private Text _averageDamage;
	[SerializeField]
	private Text _winsPercentage;

	[Header("Clan data")]
	[SerializeField]
	private GameObject _clanPanel;
	[SerializeField]
	private Text _clanName;
	[SerializeField]
	private Text _clanId;
	[SerializeField]
	private Text _clanTag;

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

	#region Unity

	private void Awake()
	{
		MailMessenger.Subscribe(this);
	}

	private void OnDestroy()
	{
		MailMessenger.Unsubscribe(this);
	}

	#endregion

	public void MailReceived(SnapshotSettingsChanged message)
	{
		OnApplySnapshotSettings(message.Settings as ProfileSnapshotSettings);
	}

	private void OnApplySnapshotSettings(ProfileSnapshotSettings settings)
	{
		FillProfileData(settings.ProfileData);
		FillClanData(settings.ClanData);
        // Only mechs whose PresetIndex equals the snapshot's PresetNumber are listed.
        if (settings.ProfileData != null)
            FillMechList(settings.ProfileData.mechs.Filter(x=>x.PresetIndex == settings.PresetNumber).ToList());
        // League data comes from the clan profile's Player field, so it is skipped without clan
        // data even when leagues are available.
        if (MenuContext.LeagueManager.IsLeagueAvailable() && settings.ClanData != null)
        {
            FillLeagueData(settings.ClanData.Player.League);
        }
	}

	/// <summary>
	/// Отобразить общие данные профиля
	/// </summary>
	/// <param name="profileData"></param>
	private void FillProfileData(PlayerViewMessage profileData)
	{
		// With no profile data, every text keeps its previous value.
		if (profileData == null)
			return;

		_playerLevel.text = profileData.level.ToString();
		_playerName.text = profileData.name;
		_playerId.text = profileData.tag;
		_totalVictories.text = profileData.winsByYear.ToString();

		// Record
		_recordDamage.text = UIUtils.GetFormattedStringForMoney(profileData.damageRecord);
		_recordKills.text = profileData.destroyedMechRecord.ToString();
		_recordVictories.text = UIUtils.GetFormattedStringForMoney(profileData.winsSeries);

		// Average
		_averageKills.text = string.Format("{0:0.0}", profileData.destroyedMechByBattle);
		_averageDamage.text = UIUtils.GetFormattedStringForMoney(profileData.damageByBattle);
		_winsPercentage.text = profileData.winPercentage + " %";

	}

	/// <summary>
	/// Отобразить данные о клане игрока
	/// </summary>
	/// <param name="clanData"></param>
	private void FillClanData(PlayerProfile clanData)
	{
		// The panel is hidden both when no profile is given and when the player has no clan.
		if (clanData == null || clanData.Clan == null) {
			_clanPanel.SetActive(false);
			return;
		}
			
		// Shows the panel, then writes the tag in brackets, so the abbreviation ABC appears as
		// [ABC].
		_clanPanel.SetActive(true);

		// Clan data
		_clanTag.text = "[" + clanData.Clan.Details.Abbreviation + "]";
		_clanId.text = clanData.Clan.Details.Id.ToString();
		_clanName.text = clanData.Clan.Details.Name;
	}

	private void FillMechList(List<MechViewMessage> mechs)
	{
        // Includes inactive children. Each old item is detached before Destroy because Destroy
        // takes effect only at the end of the frame; detaching keeps it out of the immediate
        // layout rebuild below.
        foreach (ProfileSnapshotMech oldItem in _mechsPanel.GetComponentsInChildren<ProfileSnapshotMech>(true))
        {
            oldItem.transform.SetParent(null, false);
            Destroy(oldItem.gameObject);
        }
        foreach (MechViewMessage snapMech in mechs)
        {
            ProfileSnapshotMech item = UIUtils.InstantinateElement("UI/Snapshot/ProfileSnapshotMech").GetComponent<ProfileSnapshotMech>();
            item.SetupMech(snapMech);
            RectTransform cellTransform = item.GetComponent<RectTransform>();
            cellTransform.SetParent(_mechsPanel, false);
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(_mechsPanel.GetComponent<RectTransform>());
	}

	/// <summary>
	/// Отобразить лиговой ранг игрока
	/// </summary>
	/// <param name="leagueData">Лиговые данные игрока</param>
	private void FillLeagueData(PlayerLeague leagueData)
	{
	    if (leagueData == null)
	        return;

	    // Without a division, only legendary trophies above zero are shown: the panel, the
	    // legendary row and division art number -1, with the points row and divider hidden. With
	    // zero trophies the method returns without touching the panel.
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
		// Both rows and the divider are switched on first. The legendary row and divider are then
		// hidden again when trophies are 0 or less, so 0 trophies leaves the name, art and points
		// visible.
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
}
