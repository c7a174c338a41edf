/*
 * Displays one info row with optional text and an optional icon. Each setter does nothing when its
 * target component is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Scripts.Utils;


namespace GameUI
{
    public class BaseInfoPanelElement : MonoBehaviour
    {
        public Text infoText;
        public Image infoIcon;

        public virtual void SetText(string text)
        {
            if (infoText != null)
                infoText.text = text;
        }

        public virtual void SetImage(Sprite iconSprite)
        {
            if (infoIcon != null)
                infoIcon.sprite = iconSprite;
        }

        public virtual void SetImage(string resourcePath)
        {
            if (infoIcon == null)
                return;

            // Skips the Resources load when the current sprite's name already equals the given
            // path string.
            if (infoIcon.sprite != null && infoIcon.sprite.name == resourcePath)
                return;
            

            var img = Resources.Load<Sprite>(resourcePath);
            // When nothing loads at the path, the current sprite is kept.
            if(img != null)
            {
                infoIcon.sprite = img;
            }
            else
            {
                
            }

        }


    }

}
