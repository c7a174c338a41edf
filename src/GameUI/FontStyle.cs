/*
 * Applies a shared FontStyleParameters asset to the Text on the same object, in edit mode as well.
 * Awake finds the Text and resolves each property through the asset's final getters, which follow
 * the parent chain. A property is written only when its resolved value has the override flag set.
 * Shadow and outline become Shadow and Outline components, which are found, added or disabled as
 * needed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using Game.Localization;

namespace GameUI
{
	[ExecuteInEditMode]
	public class FontStyle : MonoBehaviour 
	{
		public FontStyleParameters style;

		private Text _text;
		private UnityEngine.UI.Shadow _shadow;
		private Outline _outline;

		private void Awake()
		{
			_text = GetComponent<Text>();
			ApplyStyle();
		}

		/// <summary>
		/// Runs the setter only for values whose override flag is set, so unset properties keep
		/// whatever the Text already has.
		/// </summary>
		private void ApplyParameter<T>(T useParameter, System.Action<T> onUse) where T : FontStyleParameters.Use
		{
			if(useParameter.overrideParam)
			{
				onUse(useParameter);
			}
		}

		/// <summary>
		/// Reuses an existing Shadow, adds one only for a visible color with alpha above zero, and
		/// disables it rather than removing it for a fully transparent color.
		/// </summary>
		private void SetShadow(FontStyleParameters.ColorUse shadowParam)
		{
			if(!shadowParam.overrideParam)
			{
				return;
			}

			if(_shadow == null)
			{
				_shadow = GetComponent<UnityEngine.UI.Shadow>();
			}

			if(shadowParam.color.a > 0)
			{
				if(_shadow == null)
				{
					_shadow = gameObject.AddComponent<UnityEngine.UI.Shadow>();
				}
				_shadow.enabled = true;
				_shadow.effectColor = shadowParam.color;
			}
			else if(_shadow != null)
			{
				_shadow.enabled = false;
			}
		}

		/// <summary>
		/// Follows the same rule as SetShadow, applied to Outline.
		/// </summary>
		private void SetOutline(FontStyleParameters.ColorUse outlineParam)
		{
			if(!outlineParam.overrideParam)
			{
				return;
			}

			if(_outline == null)
			{
				_outline = GetComponent<Outline>();
			}

			if(outlineParam.color.a > 0)
			{
				if(_outline == null)
				{
					_outline = gameObject.AddComponent<Outline>();
				}
				_outline.enabled = true;
				_outline.effectColor = outlineParam.color;
			}
			else if(_outline != null)
			{
				_outline.enabled = false;
			}
		}

		private void ApplyStyle()
		{
			// Nothing is applied without a Text component or an assigned style.
			if(_text == null || style == null)
			{
				return;
			}

            ApplyParameter(style.finalFont, (param) =>
            {
                _text.font = param.font;
            });
			ApplyParameter(style.finalFontSize, (param) =>
            {
                _text.fontSize = param.size;
            });
			ApplyParameter(style.finalLineSpacing, (param) =>
            {
                _text.lineSpacing = param.size;
            });
			ApplyParameter(style.finalAligment, (param) =>
			{
				_text.alignment = param.aligment;
			});
			ApplyParameter(style.finalColor, (param) =>
			{
				_text.color = param.color;
			});
			ApplyParameter(style.finalShadow, SetShadow);
			ApplyParameter(style.finalOutline, SetOutline);
        }
    }
}
