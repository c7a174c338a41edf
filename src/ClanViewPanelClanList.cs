/*
 * Shows a clan browser with a search field and a country filter, backed by one request for up to
 * 100 clans. DoRefresh works as a small state machine. The Empty state clears everything and sends
 * the request. The reply sets FoundClan, ClanNotFound or Error and calls DoRefresh again, which
 * shows the matching panel and resets the state to Empty, so the next refresh sends a new request.
 * The class is the data provider for both _clanList (unfiltered rating) and _searchResult (name
 * search), and both read the same _clanData list.
 */
using UnityEngine;
using System.Collections.Generic;
using GameUI;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Players;
using Game.Core;
using Game.Common;
using Game.Localization;

using Holder = Game.Core.Holder;

public class ClanViewPanelClanList : ClanViewPanelElementListBase, IDataProvider
{
    private enum ClanListPanelState
    {
        None,
        Empty,
        FoundClan,
        ClanNotFound,
        Error
    }

    private System.Action _onDataUpdated;

    private Holder _holder;

    #region Serialized fields
    [SerializeField] protected UnityEngine.UI.InputField _searchInput;
    [SerializeField] protected UnityEngine.UI.Button _searchButton;
    [SerializeField] protected UnityEngine.UI.Button _clearSearchButton;
    [SerializeField] private GameObject _emptyStatePanel;
    [SerializeField] private GameObject _clanNotFoundStatePanel;
    [SerializeField] private GameObject _clanFoundStatePanel;
    [SerializeField] private GameObject _errorStatePanel;

    [Space]
    [SerializeField] private DynamicScrollableList _searchResult;
    [SerializeField] private UnityEngine.UI.Text _nothingFoundFirstLine;
    [SerializeField] private ClanUtils.SelectCountryWidget _selectCountry;
    #endregion
    private const string _nothingFoundOnYourRequestTag = "clan/search_no_matches_1";
    private List<ClanListElementData> _clanData = new List<ClanListElementData>();
    /// <summary>
    /// Count passed to GetClanList; no rows are loaded beyond this single request, since
    /// TryToLoadMoreData returns false.
    /// </summary>
    private const int MaxAmount = 100;

    private ClanListPanelState _state = ClanListPanelState.Empty;

    private void Awake()
    {
        if (ClanController.ClanSettings != null)
        {
            _searchInput.characterLimit = ClanController.ClanSettings.Validation.Name.MaxLength;
        }
        _selectCountry.SetCountry(Player.ServerPlayerData.CountryFlag);
        _selectCountry.OnCountrySelected += OnCountrySelected;
        _clanList.AttachDataProvider(this);
    }

    private void OnCountrySelected(string country)
    {
        // Changing country resets to Empty, so the refresh sends a new request filtered by the new
        // country.
        _state = ClanListPanelState.Empty;
        DoRefresh();
    }

    private void OnDisable()
    {
        Holder.SafeRelease(ref _holder);
    }

    private void OnDestroy()
    {
        _selectCountry.OnCountrySelected -= OnCountrySelected;
    }

    public override void DoRefresh()
    {
        _emptyStatePanel.SetActive(false);
        _clanNotFoundStatePanel.SetActive(false);
        _clanFoundStatePanel.SetActive(false);
        _errorStatePanel.SetActive(false);

        // Both lists are cleared on every call, including the recursive calls made from the
        // request callbacks, before any state is shown.
        _clanData.Clear();
        _clanList.Clear(true);
        _searchResult.Clear(true);

        switch (_state)
        {
            case ClanListPanelState.Empty:
                _clanList.AttachDataProvider(this);
                _emptyStatePanel.SetActive(true);

                var clanNamePart = string.Empty;
                // Text shorter than MinSearchStringLength is not used: with a minimum of 3, "ab"
                // gives an empty clanNamePart, so the request is not filtered by name and the
                // reply fills the rating list.
                if (_searchInput != null && _searchInput.text.Length >= ClanController.ClanSettings.MinSearchStringLength)
                {
                    clanNamePart = _searchInput.text;
                }

                // On failure the state becomes Error and the recursive DoRefresh shows the error
                // panel.
                ErrorCallback onError = (s, c, m) =>
                {
                    _state = ClanListPanelState.Error;
                    DoRefresh();
                };

                Holder.SafeRelease(ref _holder);
                _holder = MenuContext.ClanController.GetClanList(0, MaxAmount, clanNamePart, _selectCountry.SelectedCountryName, success =>
                {
                    // clanNamePart is captured, so the reply is judged by the text that was
                    // searched, not by the current input.
                    if (clanNamePart.Length > 0)
                    {
                        if (success != null && success.Count > 0)
                        {
                            _state = ClanListPanelState.FoundClan;
                            // This recursive call clears _clanData and shows the found panel
                            // before the rows are added, so the new rows are not wiped.
                            DoRefresh();
                            _searchResult.AttachDataProvider(this);
                            for (int i = 0; i < success.Count; i++)
                            {
                                addRowToList(success[i], i, "SearchResult");
                            }

                            _onDataUpdated();
                        }
                        else
                        {
                            _state = ClanListPanelState.ClanNotFound;
                            DoRefresh();
                        }
                    }
                    else
                    {
                        // With no search text, the results go to the rating list with source
                        // ClanRating, indexed from 0 in reply order.
                        if (success != null && _clanList != null)
                        {
                            for (int i = 0; i < success.Count; i++)
                            {
                                addRowToList(success[i], i, "ClanRating");
                            }

                            _onDataUpdated();
                        }
                    }
                }, onError);
                break;
            case ClanListPanelState.FoundClan:
                _clanFoundStatePanel.SetActive(true);
                // Resetting to Empty right after showing a result panel makes the next DoRefresh
                // send a fresh request.
                _state = ClanListPanelState.Empty;
                break;
            case ClanListPanelState.ClanNotFound:
                _clanNotFoundStatePanel.SetActive(true);
                // The searched text is escaped for rich text and wrapped in a white color tag
                // before it goes into the localized no-matches line.
                _nothingFoundFirstLine.text = string.Format(Game.Localization.Localization.GetText(_nothingFoundOnYourRequestTag, false), 
                    string.Format("<color=#ffffffff>{0}</color>", UIUtils.EscapeRichTextTags(_searchInput.text)));
                _state = ClanListPanelState.Empty;
                break;
            case ClanListPanelState.Error:
                _errorStatePanel.SetActive(true);
                _state = ClanListPanelState.Empty;
                break;
        }
    }

    public void OnPanelButtonClick()
    {
        // An empty field only gets focus; otherwise DoRefresh runs, normally in the Empty state,
        // and sends the search.
        if (string.IsNullOrEmpty(_searchInput.text))
        {
            _searchInput.Select();
        }
        else
        {
            DoRefresh();
        }
    }

    public void OnInputChange()
    {
        // The search button stays usable on empty text so a click focuses the field. It is
        // disabled for 1 up to MinSearchStringLength-1 characters. The clear button shows for any
        // text.
        if (_searchInput.text.Length == 0)
        {
            _searchButton.interactable = true;
            _clearSearchButton.gameObject.SetActive(false);        
        }
        else
        {
            _clearSearchButton.gameObject.SetActive(true);
            if (_searchInput.text.Length >= ClanController.ClanSettings.MinSearchStringLength)
            {
                _searchButton.interactable = true;
            }
            else
            {
                _searchButton.interactable = false;
            }
        } 
    }

    public void OnChangeButtonClick()
    {
        _searchInput.text = string.Empty;
        _searchInput.Select();
    }

    public void OnCancelButtonClick()
    {
        // Unlike OnChangeButtonClick, this also resets to Empty and refreshes, so the unfiltered
        // rating list is requested again.
        _state = ClanListPanelState.Empty;
        _searchInput.text = string.Empty;
        DoRefresh();
    }

    /// <summary>
    /// Each row opens its clan through OnClanClick; source records which list the row came from.
    /// </summary>
    private void addRowToList(Clan clan, int index, string source)
    {
        _clanData.Add(new ClanListElementData()
        {
            ClanData = new ClanProfileWrapper(clan),
            ElementType = ClanListElementType.ClanList,
            OnRowClick = OnClanClick,
            Source = source,
            index = index
        });
    }

    public void RegisterDataUpdatedCallback(System.Action onDataUpdated)
    {
        _onDataUpdated = onDataUpdated;
    }

    public BaseListElementData GetData(int index)
    {
        if (index < _clanData.Count && index >= 0)
        {
            return _clanData[index];
        }
        return null;
    }

    public bool IsDataPresent(int index)
    {
        if (index >= _clanData.Count || index < 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Always false: all rows come from the single request in DoRefresh.
    /// </summary>
    public bool TryToLoadMoreData(int sign, int start, System.Action finished)
    {
        return false;
    }
}
