/*
 * Shows one squad member as a row with an avatar, a localized mech title and a rendered mech
 * image. SetupUser stores the member and fills all three in turn.
 */
using Game.Localization;
using UnityEngine;
using UnityEngine.UI;

public class DreamSquadSnapshotItem : MonoBehaviour
{
    [SerializeField]
    private EquipmentRenderer _mechImage;
    [SerializeField]
    private RawImage _avatar;
    [SerializeField]
    private Image _emptyAvatar;
    [SerializeField]
    private Text _title;

    private RenderTexture _renderTexture;
    private DreamSquadMember _member;

    protected void OnDestroy()
    {
        if (_renderTexture != null)
        {
            _renderTexture.Release();
            Destroy(_renderTexture);
        }
    }

    public void SetupUser(DreamSquadMember member)
    {
        _member = member;
        // Without an avatar texture, neither image is toggled, so the row keeps whatever avatar
        // state the prefab has.
        if (_member.AvatarTexture != null)
        {
            _emptyAvatar.gameObject.SetActive(false);
            _avatar.gameObject.SetActive(true);
            _avatar.texture = _member.AvatarTexture;
        }

        _title.text = Localization.GetText(_member.MechTitle, false);
        RenderMech();
    }

    private void RenderMech()
    {
        // The mech is rendered from its id alone, with fixed 1 and 1 in the positions that
        // ProfileSnapshotMech fills with level and rank.
        MechFullInfo mechInfo = new MechFullInfo(_member.MechId, 1, 1, string.Empty);
        _mechImage.DeferredRenderMechWithDefaultEquip(mechInfo);
    }
}
