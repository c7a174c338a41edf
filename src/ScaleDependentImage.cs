/*
 * Picks a sprite variant for this Image once at Start, indexed by the UI root's
 * ChangeScaleFactorByHeight scale index, then removes this component. If the UI root has no scale
 * changer, the method returns early and the component is not destroyed.
 */
using Game.Core;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ScaleDependentImage : MonoBehaviour
{
    [SerializeField]
    public Sprite[] ReplaceSprite;

    void Start()
    {
        Image thisImage = GetComponent<Image>();

        ChangeScaleFactorByHeight scaleChanger
            = MenuContext.CoreGameUI.UIRoot.GetComponent<ChangeScaleFactorByHeight>();
        if (scaleChanger == null)
            return;

        int mode = scaleChanger.GetScaleIndex();
        // An index past the array end or a null entry keeps the current sprite; with three
        // sprites, an index of 3 or more changes nothing.
        if (ReplaceSprite.Length > mode)
        {
            Sprite controlLockSprite = ReplaceSprite[mode];
            if (controlLockSprite != null)
            {
                thisImage.sprite = controlLockSprite;
            }
        }

        Destroy(this);
    }
}
