/*
 * Drives the clan player-search panel. With search text of at least MinSearchStringLength,
 * DoRefresh asks for players by name and fills _searchResult. Otherwise it loads players from
 * recent games and then friends, and fills _clanList with history rows, a title row and friend
 * rows. Both lists read the same _clanData through the IDataProvider methods, and the list
 * attached as provider is the one that receives the rows. Pending requests are tracked in three
 * Holder fields; DoRefresh and OnDisable release them, and each success or error callback that
 * ends a request sets its own field to null. ResetPanels hides all four state panels, so
 * ShowFindResult and ShowError leave exactly one showing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Players;
using BattleMechs.Client.Message;
using Game.Core;
using GameUI;
using UnityEngine;
using UnityEngine.UI;

public class ClanViewPanelPlayerList : ClanViewPanelElementListBase, IDataProvider
{
    [SerializeField] private InputField _searchInput;
    [SerializeField] private Button _searchButton;
    [SerializeField] private Button _clearSearchButton;
    [SerializeField] private GameObject _emptyStatePanel;
    [SerializeField] private GameObject _playerNotFoundStatePanel;
    [SerializeField] private GameObject _playerFoundStatePanel;
    [SerializeField] private GameObject _errorLoadHistoryStatePanel;
    [SerializeField] private DynamicScrollableList _searchResult;
    [SerializeField] private Text _nothingFoundFirstLine;
    [SerializeField] private Text _tooManyResultsText;
    [SerializeField] private GameUI.BaseListElement ClanMemberListElementPrefab;
    [SerializeField] private GameUI.BaseListElement SearchPlayerListElementPrefab;

    private List<ClanListElementData> _clanData = new List<ClanListElementData>();
    private Action _onDataUpdated;
    private const string _friendListLocalizationTag = "clan/default_search_player_friend_list_header";
    private const string _nothingFoundOnYourRequestTag = "clan/search_no_matches_1";
    private const string _tooManyResults = "clan/search_player_too_many_results";
    /// <summary>
    /// White colour tag wrapped around the searched text inside the "nothing found" message.
    /// </summary>
    private const string _coloredNameInResult = "<color=#ffffffff>{0}</color>";
    /// <summary>
    /// Applied to the input field in Start.
    /// </summary>
    private const int MaxSearchNameLength = 30;

    /// <summary>
    /// Each field is non-null while its request may still deliver a callback.
    /// </summary>
    private Holder _findPlayersByNameHolder;
    private Holder _getPlayersFromLastGamesHolder;
    private Holder _getFriendsHolder;

    private List<ClanPlayerProfileWrapper> friendList = new List<ClanPlayerProfileWrapper>();
    private List<ClanPlayerProfileWrapper> historyList = new List<ClanPlayerProfileWrapper>();

    void Start()
    {
        _searchInput.characterLimit = MaxSearchNameLength;
    }

    /// <summary>
    /// Pending requests are released when the panel is disabled.
    /// </summary>
    private void OnDisable()
    {
        Holder.SafeRelease(ref _findPlayersByNameHolder);
        Holder.SafeRelease(ref _getPlayersFromLastGamesHolder);
        Holder.SafeRelease(ref _getFriendsHolder);
    }

    public void OnPanelButtonClick()
    {
        // An empty field focuses the input instead of searching.
        if (string.IsNullOrEmpty(_searchInput.text))
        {
            _searchInput.Select();
            return;
        }

        DoRefresh();
    }

    public void OnInputChange()
    {
        if (_searchInput.text.Length == 0)
        {
            _searchButton.interactable = true;
            _clearSearchButton.gameObject.SetActive(false);
        }
        else
        {
            _clearSearchButton.gameObject.SetActive(true);
            
            // E.g. with a minimum of 3, "ab" disables the button and "abc" enables it; empty text
            // leaves it enabled so OnPanelButtonClick can focus the field.
            if (_searchInput.text.Length >= ClanController.ClanSettings.MinSearchStringLength)
                _searchButton.interactable = true;
            else
                _searchButton.interactable = false;
        }
    }

    /// <summary>
    /// Clears and refocuses without refreshing, so the shown rows stay until the next refresh.
    /// </summary>
    public void OnChangeButtonClick()
    {
        _searchInput.text = string.Empty;
        _searchInput.Select();
    }

    public void OnCancelButtonClick()
    {
        _searchInput.text = string.Empty;
        // With the text now empty, the refresh falls back to history and friends.
        DoRefresh();
    }
    
    private void OnFindPlayersSuccess(List<ClanPlayerProfileWrapper> success)
    {
        // The request has finished, so a later SafeRelease has nothing to release.
        _findPlayersByNameHolder = null;

        if (success.Count > 0)
        {
            // Filled with the result count before the found panel is shown.
            _tooManyResultsText.text = Game.Localization.Localization.GetFormattedText(_tooManyResults, success.Count);
            ShowFindResult(true);
            _searchResult.AttachDataProvider(this);
            for (int i = 0; i < success.Count; i++){
                addRowToList(success[i], ClanListElementType.PlayerList, "FindByName", i);
            }
            _onDataUpdated();
        }
        else
        {
            ShowFindResult(false);
        }
    }

    private void OnFindPlayersError(int code, ResponseError error, ErrorMessage message)
    {
        _findPlayersByNameHolder = null;

        // A missing entity is shown as "not found"; any other error shows the error panel.
        if (error == ResponseError.NoSuchEntity)
        {
            ShowFindResult(false);
        }
        else
        {
            ShowError();
        }
    }

    private void ResetPanels()
    {
        _emptyStatePanel.SetActive(false);
        _playerNotFoundStatePanel.SetActive(false);
        _playerFoundStatePanel.SetActive(false);
        _errorLoadHistoryStatePanel.SetActive(false);
    }

    public override void DoRefresh()
    {
        Holder.SafeRelease(ref _findPlayersByNameHolder);
        Holder.SafeRelease(ref _getPlayersFromLastGamesHolder);
        Holder.SafeRelease(ref _getFriendsHolder);
        ResetPanels();
        _clanData.Clear();
        _searchResult.Clear();
        _clanList.Clear();
        // The empty panel stays up until ShowFindResult or ShowError replaces it; the
        // history-and-friends path does not change panels.
        _emptyStatePanel.SetActive(true);

        if (_searchInput.text != string.Empty && _searchInput.text.Length >= ClanController.ClanSettings.MinSearchStringLength)
        {
            _findPlayersByNameHolder = Game.Core.MenuContext.ClanController.MyClanInstance.
                FindPlayersByName(_searchInput.text, OnFindPlayersSuccess, OnFindPlayersError);
        }
        else
        {
            _clanList.AttachDataProvider(this);
            LoadHistoryAndFriends();
        }
    }

    private void ShowFindResult(bool found)
    {
        ResetPanels();
        if (found)
        {
            _playerFoundStatePanel.SetActive(true);
        }
        else
        {
            // The typed text has rich-text tags escaped before it is coloured, so markup in the
            // input cannot change how the message is formatted.
            _nothingFoundFirstLine.text =
                Game.Localization.Localization.GetFormattedText(_nothingFoundOnYourRequestTag,
                    string.Format(_coloredNameInResult, UIUtils.EscapeRichTextTags(_searchInput.text)));
            _playerNotFoundStatePanel.SetActive(true);
        }
    }

    private void ShowError()
    {
        ResetPanels();
        _errorLoadHistoryStatePanel.SetActive(true);
    }
    
    private void addRowToList(ClanPlayerProfileWrapper playerData, ClanListElementType type, string source, int index)
    {
        _clanData.Add(
            new ClanListElementData()
            {
                ClanPlayerProfileWrapperData = playerData,
                ElementType = type,
                OnRowClick = OnClanMemberClick,
                Source = source,
                index = index
                
            });
    }
    
    private void addRowToList(string titleText, int index)
    {
        _clanData.Add(
            new ClanListElementData()
            {
                Title = titleText,
                ElementType = ClanListElementType.Title,
                OnRowClick = null,
                index = index
            });
    }
    
    private void LoadHistoryAndFriends()
    {
        ErrorCallback error = (status, code, message) =>
        {
            // On failure the friends step never starts, so no rows are built.
            _getPlayersFromLastGamesHolder = null;
            ShowError();
        };

        historyList.Clear();

        _getPlayersFromLastGamesHolder = Game.Core.MenuContext.ClanController.MyClanInstance.
            GetPlayersFromLastGames(delegate(List<PlayerFromLastBattle> success)
            {
                _getPlayersFromLastGamesHolder = null;
                
                for (int firstDelegateIndex = 0; firstDelegateIndex < success.Count; firstDelegateIndex++)
                {
                    // Only players without a clan are kept as candidates.
                    if (success[firstDelegateIndex].Clan == null)
                    {
                        historyList.Add(new ClanPlayerProfileWrapper(success[firstDelegateIndex]));
                    }
                }
                
                // Descending on a bool puts teammates first; LINQ ordering is stable, so the
                // original order holds within each group.
                historyList = historyList.OrderByDescending(x => (x.WasTeamMate)).ToList();
                
                HistoryQuerySucceeded();
            }, error);
    }    
    
    private void HistoryQuerySucceeded()
    {
        // Cached friends are shown at once when there are any; the fresh GetFriends result then
        // rebuilds the rows, so FriendsQuerySucceeded can run twice.
        if (Game.Core.MenuContext.FriendsManager.Friends.Count > 0)
        {
            HandleSuccessOnLoadFriendQuery(Game.Core.MenuContext.FriendsManager.Friends);
        }

        _getFriendsHolder = Game.Core.MenuContext.FriendsManager.GetFriends(HandleSuccessOnLoadFriendQuery);
    }
    
    private void HandleSuccessOnLoadFriendQuery(Dictionary<string, SocialFriendInfo> friends)
    {
        FriendsQuerySucceeded(friends);
    }

    private void FriendsQuerySucceeded(Dictionary<string, SocialFriendInfo> friends)
    {
        // Sorted by descending online-state value, then by name ascending; friends already in a
        // clan are skipped and their IdentityMask is copied onto the wrapper.
        List<SocialFriendInfo> fl = friends.Values.OrderByDescending(x => x.Player.PlayerOnlineState).ThenBy(x => x.Player.Name).ToList();
        friendList.Clear();
        for (int i = 0; i < fl.Count; i++)
        {
            if (fl[i].Clan == null)
            {
                ClanPlayerProfileWrapper playerWrapper = new ClanPlayerProfileWrapper(fl[i]);
                playerWrapper.IdentityMask = fl[i].IdentityMask;
                friendList.Add(playerWrapper);
            }
        }
        FinishHistoryAndFriendsQuery();
    }

    private void FinishHistoryAndFriendsQuery()
    {
        int addedRowsCount = 0;

        // Clearing first keeps the second friends pass from duplicating rows; historyList itself
        // is reused unchanged.
        _clanData.Clear();
        
        foreach (var value in historyList)
        {
            addRowToList(value, ClanListElementType.PlayerList, "LastGamesList", addedRowsCount++);
        }
        // The title row appears only when friends exist; e.g. 2 history and 3 friends give indexes
        // 0 and 1 for history, 2 for the title and 3 to 5 for friends.
        if (friendList.Count > 0)
        {
            addRowToList(Game.Localization.Localization.GetText(_friendListLocalizationTag, false), addedRowsCount++);
            foreach (var value in friendList)
            {
                addRowToList(value, ClanListElementType.FriendList, "FriendList", addedRowsCount++);
            }
        }

        _onDataUpdated();
    }

    public void RegisterDataUpdatedCallback(Action onDataUpdated)
    {
        _onDataUpdated = onDataUpdated;
    }

    /// <summary>
    /// An out-of-range index returns null instead of throwing.
    /// </summary>
    public BaseListElementData GetData(int index)
    {
        if (IsDataPresent(index))
            return _clanData[index];
        else
            return null;
    }

    public bool IsDataPresent(int index)
    {
        return index >= 0 && index < _clanData.Count;
    }

    /// <summary>
    /// Results arrive whole from each request, so there is never more to page in.
    /// </summary>
    public bool TryToLoadMoreData(int sign, int start, Action finished)
    {
        return false;
    }
}
