/*
 * Refreshes a premium label once a second: with premium time left it shows the title and a
 * countdown on a second line, otherwise the offer text.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PremiumButton : MonoBehaviour 
{
	private const string PremiumButtonWithTag    = "PremiumMainLabel";
	private const string PremiumButtonWithoutTag = "PremiumGetPremium";
	
	[SerializeField] private Text  _label;
	[SerializeField] private Image _asianNYDiscountImage;

	private bool _coroutineStarted = false;
	private IEnumerator _updateLabel;

	void Awake()
	{
		// One enumerator is kept so OnDisable can stop it and OnEnable can resume the same loop;
		// _coroutineStarted is set on its first step.
		_updateLabel = UpdateLabelCoroutine();
	}
	
	void Start()
	{
		StartCoroutine(_updateLabel);
	}

	void OnEnable()
	{
		if(!_coroutineStarted)
		{
			StartCoroutine(_updateLabel);
		}
	}
	
	void OnDisable()
	{
		if(_coroutineStarted)
		{
			StopCoroutine(_updateLabel);
			_coroutineStarted = false;
		}
	}
	
	private IEnumerator UpdateLabelCoroutine()
	{
		_coroutineStarted = true;
		
		while(true)
		{
			if(Player.premiumRestTime > 0.0f)
			{
				_label.text = Game.Localization.Localization.GetText(PremiumButtonWithTag, true) + "\n" + UIUtils.GetStringForSeconds(Player.premiumRestTime);
			}
			else
			{
				_label.text = Game.Localization.Localization.GetText(PremiumButtonWithoutTag, true);
			}

			yield return new WaitForSeconds(1.0f);
		}
	}
}
