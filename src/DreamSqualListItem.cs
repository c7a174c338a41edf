/*
 * List row for one dream squad member. When Facebook info is present it shows the member's avatar
 * and name; otherwise it shows an empty avatar and a pilot-selection warning. It also shows the
 * localized mech title and a rendered mech. Create builds the row from a prefab and subscribes
 * Refresh to the member's update event. OnDestroy removes that subscription and stops any avatar
 * download still running on the shared coroutine runner. Clicking the row asks the dream squad
 * service to show the friend popup for the row's slot.
 */
using Game.Core;
using GameUI;
using UnityEngine;
using UnityEngine.UI;
using UILocalization = Game.Localization;

public class DreamSqualListItem : MonoBehaviour
{
    private const string ItemPrefabPath = "UI/ListElements/DreamSquadListElement";

    [SerializeField]
    private EquipmentRenderer _rendered;
    [SerializeField]
    private RawImage _avatar;
    [SerializeField]
    private Image _emptyAvatar;
    [SerializeField]
    private Text _name;
    [SerializeField]
    private Text _description;
    [SerializeField]
    private Text _selectPilotWarning;

    /// <summary>
    /// Stays -1 until Create assigns the slot index it was given.
    /// </summary>
    private int _slot = -1;
    private DreamSquadMember _member;
    private RenderTexture _renderTexture;
    private Coroutine _avatarCoroutine;

    public static DreamSqualListItem Create(DreamSquadMember member, int slotIndex, Transform parent)
    {
        var instance = UIUtils.InstantinateElement(ItemPrefabPath).GetComponent<DreamSqualListItem>();
        // Passing false keeps the prefab's local layout instead of preserving its world position
        // under the new parent.
        instance.gameObject.transform.SetParent(parent, false);

        instance._member = member;
        instance._slot = slotIndex;
        // Because of this subscription, later member updates redraw the avatar and name. The mech
        // title and render are set once below and are not redrawn on updates.
        instance._member.OnUpdatedEvent += instance.Refresh;
        instance.Refresh();
        instance.SetupMechInfo();

        return instance;
    }

    protected void OnDestroy()
    {
        _member.OnUpdatedEvent -= Refresh;

        if (_avatarCoroutine != null)
        {
            ApplicationContext.CoroutineRunner.Stop(_avatarCoroutine);
        }
    }

    public void OnItemClick()
    {
        MenuContext.DreamSquadService.ShowFriendPopup(_slot);
    }

    private void Refresh()
    {
        if (_avatarCoroutine != null)
        {
            ApplicationContext.CoroutineRunner.Stop(_avatarCoroutine);
            _avatarCoroutine = null;
        }

        if (_member.FacebookInfo != null && !string.IsNullOrEmpty(_member.FacebookInfo.AvatarUrl))
        {
            // Each refresh stops the previous download and starts a new one, and the latest
            // coroutine handle is kept and stopped on destroy.
            _avatarCoroutine = ApplicationContext.CoroutineRunner.Start(UIUtils.DownloadImageCoroutine(_member.FacebookInfo.AvatarUrl, UpdateAvatar));
        }
        else
        {
            UpdateAvatar(null);
        }
        UpdateUserName();
    }

    private void UpdateUserName()
    {
        // Exactly one of the name and the pilot warning is active, depending on whether
        // FacebookInfo exists.
        _name.text = _member.FacebookInfo == null ? string.Empty : _member.FacebookInfo.Name;
        _name.gameObject.SetActive(_member.FacebookInfo != null);
        _selectPilotWarning.gameObject.SetActive(_member.FacebookInfo == null);
    }

    private void UpdateAvatar(Texture texture)
    {
        // The result, null included, is also written back to the member, so anything reading its
        // AvatarTexture sees the same image as this row.
        _member.AvatarTexture = texture;
        if (texture != null)
        {
            _avatar.gameObject.SetActive(true);
            _avatar.texture = texture;
            _emptyAvatar.gameObject.SetActive(false);
        }
        else
        {
            _emptyAvatar.gameObject.SetActive(true);
            _avatar.gameObject.SetActive(false);
        }
    }

    private void SetupMechInfo()
    {
        _description.text = UILocalization.Localization.GetText(_member.MechTitle, false);
        MechFullInfo mech = new MechFullInfo(_member.MechId, 1, 1, string.Empty);
        _rendered.DeferredRenderMechWithDefaultEquip(mech);
    }
}
