/*
 * Drives the clan browsing panel, which shows recommended clans and clans that friends belong to,
 * or the results of a name search. Every change goes through the _state field and DoRefresh, which
 * hides all status panels, clears the row data and then rebuilds the list or shows a status panel
 * for that state. Loading is asynchronous: the Refresh state asks the friends manager and the clan
 * controller, and each answering callback sets Recommendation and calls DoRefresh again, so the
 * list is rebuilt once per arriving answer. The panel is also the data provider for both scroll
 * lists, serving rows from the shared _clanData list by index.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Api.V1.Clans;
using ClanUtils;
using Game.Core;
using Game.Mail;
using GameUI;
using JetBrains.Annotations;
using Solvovel.App.Utils.Extensions;
using Scripts.Utils;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class ClanViewPanelRecommendedClans : ClanViewPanelElementListBase, IDataProvider, IMailSubscriber<FacebookLinkChangedMailMessage>
{
	[SerializeField]
	private SelectCountryWidget _selectCountry;
	[SerializeField]
	private InputField _searchInput;
	[SerializeField]
	private Button _searchButton;
	[SerializeField]
	private Button _clearSearchButton;
	[SerializeField]
	private GameObject _emptyStatePanel;
	[SerializeField]
	private GameObject _clanNotFoundStatePanel;
	[SerializeField]
	private GameObject _clanFoundStatePanel;
	[SerializeField]
	private GameObject _errorStatePanel;
	[SerializeField]
	private DynamicScrollableList _searchResult;
	[SerializeField]
	private Text _nothingFoundFirstLine;

	/// <summary>
	/// Set by the attached list through RegisterDataUpdatedCallback; DoRefresh invokes it after the
	/// rows are rebuilt so the list redraws.
	/// </summary>
	private Action _onDataUpdated;
	/// <summary>
	/// Current display mode; DoRefresh reads it, and some branches change it and re-enter
	/// DoRefresh.
	/// </summary>
	private ClanListPanelState _state;
	/// <summary>
	/// Clans holding at least one friend, keyed by clan id; the cache persists between refreshes
	/// and is refetched only when empty.
	/// </summary>
	private readonly Dictionary<long, ClanOfFriend> _clansWithFriends = new Dictionary<long, ClanOfFriend>();

	private readonly List<Clan> _clansRecommended = new List<Clan>();
	private readonly List<Clan> _clansFound = new List<Clan>();
	/// <summary>
	/// Pending request handles, each released in OnDestroy; the friends handle is also released as
	/// soon as the friends arrive.
	/// </summary>
	private Holder _searchHolder;
	private Holder _friendsHHolder;
	private Holder _recommendedHolder;

	/// <summary>
	/// Rows handed out by GetData in display order, including section title rows and the trailing
	/// country row.
	/// </summary>
	private readonly List<ClanListElementData> _clanData = new List<ClanListElementData>();

	private const string SearchResultAnalyticsSource = "SearchResult";
	private const string ReommendedClansAnalyticsSource = "ReommendedClans";
	private const string ClansOfFriendsAnalyticsSource = "ClansOfFriends";

	private const string EndClanList = "clan/list_end";
	private const string RecommendedClans = "clan/list_recommended";
	private const string ClansOfFriends = "clan/list_friends";
	private const string NothingFoundOnYourRequestTag = "clan/search_no_matches_1";

	/// <summary>
	/// Upper bound on the number of clans one search asks for.
	/// </summary>
	private const int MaxAmount = 100;

	private void Awake()
	{
		if (ClanController.ClanSettings != null)
		{
			_searchInput.characterLimit = ClanController.ClanSettings.Validation.Name.MaxLength;
		}

		// Registering as provider lets the list pull rows through GetData and IsDataPresent.
		_clanList.AttachDataProvider(this);
		_selectCountry.SetCountry(Player.ServerPlayerData.CountryFlag);
		_selectCountry.OnCountrySelected += OnCountrySelected;
		// Paired with Unsubscribe in OnDestroy so a destroyed panel receives no link messages.
		MailMessenger.Subscribe(this);
	}

	private void OnDestroy()
	{
		_selectCountry.OnCountrySelected -= OnCountrySelected;
		_searchHolder.SafeRelease();
		_friendsHHolder.SafeRelease();
		_recommendedHolder.SafeRelease();
		MailMessenger.Unsubscribe(this);
	}

	private void OnCountrySelected([NotNull] string country)
	{
		// A new country invalidates the recommendations, so both sources are requested again.
		_state = ClanListPanelState.Refresh;
		DoRefresh();
	}

	public override void DoRefresh()
	{
		_emptyStatePanel.SetActive(false);
		_clanNotFoundStatePanel.SetActive(false);
		_clanFoundStatePanel.SetActive(false);
		_errorStatePanel.SetActive(false);
		// Clearing first means every state below builds its rows from an empty list.
		_clanData.Clear();
		_clanList.Clear();
		_searchResult.Clear();

		switch (_state)
		{
			case ClanListPanelState.Refresh:
				_clansRecommended.Clear();
				GetFriendClans();
				GetRecommendedClans();
				break;

			case ClanListPanelState.Recommendation:
				// With both sources empty the method re-enters as NoRecommendations, which adds no
				// clan rows and only the trailing country row.
				if (_clansRecommended.IsNullOrEmpty() && _clansWithFriends.IsNullOrEmpty())
				{
					_state = ClanListPanelState.NoRecommendations;
					DoRefresh();
					break;
				}

				_emptyStatePanel.SetActive(true);
				// Drops recommended clans that already appear under friends, so each clan is
				// listed once.
				RemoveDuplicatedClans();

				// A server parameter of 0 puts the recommended section first; any other value puts
				// the friends section first.
				if (Player.serverCustomParamsData.RecommendedClansPosition == 0)
				{
					AddRecommendedClansToList();
					AddFriendsClansToList();
				}
				else
				{
					AddFriendsClansToList();
					AddRecommendedClansToList();
				}

				// The trailing row takes the current count as its index, so it follows the last
				// clan row.
				AddLastRowToList(_clanData.Count);
				_clanList.AttachDataProvider(this);
				_onDataUpdated.Invoke();
				break;

			case ClanListPanelState.NoRecommendations:
				_emptyStatePanel.SetActive(true);
				AddFriendsClansToList();
				AddLastRowToList(_clanData.Count);
				_clanList.AttachDataProvider(this);
				_onDataUpdated.Invoke();
				break;

			case ClanListPanelState.FoundClan:
				_clanFoundStatePanel.SetActive(true);
				_searchResult.AttachDataProvider(this);
				for (var i = 0; i < _clansFound.Count; i++)
				{
					AddRowToList(_clansFound[i], i, SearchResultAnalyticsSource);
				}
				_onDataUpdated.Invoke();
				break;

			case ClanListPanelState.ClanNotFound:
				_clanNotFoundStatePanel.SetActive(true);
				// Escaping keeps typed text such as a bold tag shown literally instead of styling
				// the message.
				var searchText = UIUtils.EscapeRichTextTags(_searchInput.text);
				_nothingFoundFirstLine.text = string.Format(Game.Localization.Localization.Localize(NothingFoundOnYourRequestTag), FontColor.GetWhite(searchText));
				break;

			case ClanListPanelState.Error:
				_errorStatePanel.SetActive(true);
				// Resetting to Refresh makes the next DoRefresh request both sources again instead
				// of redisplaying the error.
				_state = ClanListPanelState.Refresh;
				break;
			default:
				return;
		}
	}

	private void OnSearchError([UsedImplicitly] int code, [UsedImplicitly] BattleMechs.Client.Message.ResponseError error, [UsedImplicitly] BattleMechs.Client.Message.ErrorMessage errorMessage)
	{
		_state = ClanListPanelState.Error;
		DoRefresh();
	}

	private void GetFriendClans()
	{
		// Friends are requested only when the cache is empty and at least one social provider is
		// active; otherwise the cached clans are reused.
		if (_clansWithFriends.IsNullOrEmpty())
		{
			if (MenuContext.FriendsManager.GetActiveProvidersCount() == 0)
			{
				return;
			}
			_friendsHHolder = MenuContext.FriendsManager.GetFriends(OnFriendsLoaded);
		}
	}

	private void OnFriendsLoaded([NotNull] Dictionary<string, SocialFriendInfo> friends)
	{
		_friendsHHolder.SafeRelease();
		_clansWithFriends.Clear();
		// Groups friends by clan id: three friends with two in clan 7 give an entry for clan 7
		// with FriendCount 2.
		foreach (var friend in friends.Values)
		{
			if (friend.Clan == null)
			{
				continue;
			}
			if (_clansWithFriends.ContainsKey(friend.Clan.Details.Id))
			{
				_clansWithFriends[friend.Clan.Details.Id].FriendCount++;
			}
			else
			{
				_clansWithFriends[friend.Clan.Details.Id] = new ClanOfFriend
				{
					ClanDetails = friend.Clan.Details,
					FriendCount = 1
				};
			}
		}

		_state = ClanListPanelState.Recommendation;
		DoRefresh();
	}

	private void RemoveDuplicatedClans()
	{
		// Walking backwards keeps RemoveAt from shifting entries that have not been checked yet.
		for (int i = _clansRecommended.Count - 1; i >= 0; i--)
		{
			var clan = _clansRecommended[i];
			if (_clansWithFriends.ContainsKey(clan.Id))
			{
				_clansRecommended.RemoveAt(i);
			}
		}
	}

	private void AddFriendsClansToList()
	{
		if (_clansWithFriends.Count == 0)
		{
			return;
		}

		var clansOfFriends = new List<ClanOfFriend>();
		foreach (ClanOfFriend friend in _clansWithFriends.Values)
		{
			// A friend's clan is listed when no country is selected or its flag matches, and only
			// if it has a capacity above its member count; capacity 30 with 30 members is skipped.
			if (_selectCountry.SelectedCountryName.IsNullOrEmpty() || _selectCountry.SelectedCountryName.Equals(friend.ClanDetails.CountryFlag))
			{
				if (friend.ClanDetails.Capacity != null && friend.ClanDetails.Capacity > friend.ClanDetails.ParticipantsCount)
				{
					clansOfFriends.Add(friend);
				}
			}
		}

		if (clansOfFriends.Count > 0)
		{
			// The title row takes the next free index and each clan the following one: with 3 rows
			// already present, the title gets 3 and the first clan 4.
			int index = _clanData.Count;
			AddRowToList(ClansOfFriends, index);
			foreach (var friend in clansOfFriends)
			{
				AddRowToList(friend.ClanDetails, ++index, ClansOfFriendsAnalyticsSource, friend.FriendCount);
			}
		}
	}

	private void GetRecommendedClans()
	{
		// A failed request goes to OnSearchError, which switches the panel to the Error state.
		_recommendedHolder = MenuContext.ClanController.GetRecommendedClans(_selectCountry.SelectedCountryName, OnRecommendedClansLoaded, OnSearchError);
	}

	private void OnRecommendedClansLoaded(List<Clan> recommendedClans)
	{
		_clansRecommended.Clear();

		// A null or empty answer leaves the recommendations empty but still triggers the
		// Recommendation redraw.
		if (!recommendedClans.IsNullOrEmpty())
		{
			_clansRecommended.AddRange(recommendedClans);
		}

		_state = ClanListPanelState.Recommendation;
		DoRefresh();
	}

	private void AddRecommendedClansToList()
	{
		if (_clansRecommended.Count > 0)
		{
			int index = _clanData.Count;
			AddRowToList(RecommendedClans, index);
			foreach (var clan in _clansRecommended)
			{
				AddRowToList(clan, ++index, ReommendedClansAnalyticsSource);
			}
		}
	}

	public void OnPanelButtonClick()
	{
		// Nothing typed: the field is focused and no request is sent.
		if (string.IsNullOrEmpty(_searchInput.text))
		{
			_searchInput.Select();
			return;
		}

		var clanNamePart = string.Empty;
		// Text shorter than the minimum leaves clanNamePart empty; the request is still sent, but
		// the callback below acts only on a non-empty name part.
		if (_searchInput != null && _searchInput.text.Length >= ClanController.ClanSettings.MinSearchStringLength)
		{
			clanNamePart = _searchInput.text;
		}

		_searchHolder = MenuContext.ClanController.GetClanList(
			0,
			MaxAmount, clanNamePart,
			_selectCountry.SelectedCountryName,
			success =>
			{
				if (clanNamePart.Length > 0)
				{
					if (success != null && success.Count > 0)
					{
						_clansFound.Clear();
						_clansFound.AddRange(success);
						_state = ClanListPanelState.FoundClan;
						DoRefresh();
					}
					else
					{
						_state = ClanListPanelState.ClanNotFound;
						DoRefresh();
					}
				}
			}, OnSearchError);
	}

	public void OnInputChange()
	{
		if (_searchInput.text.Length == 0)
		{
			_searchButton.interactable = true;
			_clearSearchButton.gameObject.SetActive(false);
			return;
		}

		_clearSearchButton.gameObject.SetActive(true);
		// The clear button shows for any text, while search stays enabled only at the minimum
		// length: with a minimum of 3, "ab" disables it.
		if (_searchInput.text.Length >= ClanController.ClanSettings.MinSearchStringLength)
		{
			_searchButton.interactable = true;
			return;
		}
		_searchButton.interactable = false;
	}

	public void OnChangeButtonClick()
	{
		_searchInput.text = string.Empty;
		_searchInput.Select();
	}

	public void OnCancelButtonClick()
	{
		// Returns to the cached recommendation lists without requesting them again.
		_state = ClanListPanelState.Recommendation;
		_searchInput.text = string.Empty;
		DoRefresh();
	}

	/// <summary>
	/// Adds a section header row whose text is the localized tag.
	/// </summary>
	private void AddRowToList([NotNull] string title, int index)
	{
		_clanData.Add(new ClanListElementData
		{
			ElementType = ClanListElementType.Title,
			index = index,
			Title = Game.Localization.Localization.Localize(title)
		});
	}

	/// <summary>
	/// Adds a clickable clan row; the source string tells the row which section it came from, and
	/// friendsInClan stays 0 outside the friends section.
	/// </summary>
	private void AddRowToList([NotNull] Clan clan, int index, [NotNull] string source, int friendsInClan = 0)
	{
		_clanData.Add(new ClanListElementData
		{
			ClanData = new ClanProfileWrapper(clan),
			ElementType = ClanListElementType.ClanList,
			OnRowClick = OnClanClick,
			Source = source,
			index = index,
			FriendsInClan = friendsInClan
		});
	}

	/// <summary>
	/// Adds the closing row, which carries the selected country and opens the country picker when
	/// clicked.
	/// </summary>
	private void AddLastRowToList(int index)
	{
		_clanData.Add(new ClanListElementData
		{
			ElementType = ClanListElementType.LastRowTooltip,
			OnRowClick = OnLastRowClick,
			index = index,
			Title = Game.Localization.Localization.Localize(EndClanList),
			Country = _selectCountry.SelectedCountryName
		});
	}

	private void OnLastRowClick([NotNull] ClanListElementBase element)
	{
		_selectCountry.OnClick();
	}

	public void RegisterDataUpdatedCallback(Action onDataUpdated)
	{
		_onDataUpdated = onDataUpdated;
	}

	public BaseListElementData GetData(int index)
	{
		// Indexes outside the rows give null instead of throwing.
		if (index < _clanData.Count && index >= 0)
		{
			return _clanData[index];
		}

		return null;
	}

	public bool IsDataPresent(int index)
	{
		return index < _clanData.Count && index >= 0;
	}

	public bool TryToLoadMoreData([UsedImplicitly] int sign, [UsedImplicitly] int start, [UsedImplicitly] Action finished)
	{
		// All rows are built at once, so the list never pages for more.
		return false;
	}

	public void MailReceived(FacebookLinkChangedMailMessage message)
	{
		// Only a new link triggers a refresh; unlinking leaves the list as it is.
		if (message.IsLinked)
		{
			_state = ClanListPanelState.Refresh;
			DoRefresh();
		}
	}

	/// <summary>
	/// One entry per clan in the friends cache, counting the friends inside it.
	/// </summary>
	private class ClanOfFriend
	{
		public Clan ClanDetails;
		public int FriendCount;
	}

	/// <summary>
	/// Modes selected by DoRefresh; Refresh loads, while the others display data that is already
	/// held.
	/// </summary>
	private enum ClanListPanelState
	{
		Refresh,
		Recommendation,
		FoundClan,
		ClanNotFound,
		NoRecommendations,
		Error
	}
}
