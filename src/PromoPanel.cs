/*
 * Shows a panel's starter-pack buttons and drone button from the promo and drone state it is
 * given. Setting Promo toggles the one button that matches the proposal type and passes the promo
 * on for its timer, while setting DronMessage toggles the drone button and its reward badge.
 */
using UnityEngine;
using UnityEngine.UI;

public class PromoPanel : MonoBehaviour
{
	[SerializeField]
	private StarterPackButton _spMech;
	[SerializeField]
	private StarterPackButton _spDron;
	[SerializeField]
	private StarterPackButton _spNoContent;	
	[SerializeField]
	private StarterPackButton _promoMech;	
	[SerializeField]
	private Button _dron;
	[SerializeField]
	private Image _dronBage;

	private PromoController.Promo _promo;
	private DronController.Dron _dronMessage;

	public void OnDestroy()
	{
		_spMech = null;
		_spDron = null;
		_spNoContent = null;
		_dron = null;
	}

	public PromoController.Promo Promo
	{
		get { return _promo; }
		// A null promo is only stored and leaves every button as it was, and an unknown type
		// changes nothing; the matching button is visible only while the promo is ACTIVE.
		set
		{
			_promo = value;
			if (_promo == null)
				return;
			
			var isActive = _promo.State == PromoController.PromoState.ACTIVE;
			switch (_promo.Info.type)
			{
				case PromoController.SP_MECH_TYPE:
					_spMech.gameObject.SetActive(isActive);
					_spMech.SetPromo(_promo);
					break;
				case PromoController.SP_DRON_TYPE:
					_spDron.gameObject.SetActive(isActive);
					_spDron.SetPromo(_promo);
					break;
				case PromoController.SP_NO_CONTENT_TYPE:
					_spNoContent.gameObject.SetActive(isActive);
					_spNoContent.SetPromo(_promo);
					break;
				case PromoController.BIRTHDAY_OFFER_2017:
					_promoMech.gameObject.SetActive(isActive);
					_promoMech.SetPromo(_promo);
					break;
				default:
					break;

			}
		}
	}

	public DronController.Dron DronMessage
	{
		get { return _dronMessage; }
		set
		{
			_dronMessage = value;
			// The drone button needs a live state, neither INACTIVE nor EXPIRED, and the gold
			// miner type, while the badge depends only on a pending reward.
			var hasMessage = value != null && value.State != DronController.DronState.INACTIVE && value.State != DronController.DronState.EXPIRED;
			_dron.gameObject.SetActive(hasMessage && value.Info.dronType == DronController.DRON_GOLDMINER_ID);
			
			var isGoldMiner = _dronMessage != null && _dronMessage.HasReward();
			_dronBage.gameObject.SetActive(isGoldMiner);

		}
	}
}
