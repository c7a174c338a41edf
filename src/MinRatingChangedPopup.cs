/*
 * Shows the popup that reports the clan's new minimum rating to join, using the given text as is.
 */
using GameUI;

using UnityEngine;
using UnityEngine.UI;

public class MinRatingChangedPopup : Window
{
	[SerializeField]
	private Text _newMinRatingText;

	private const string PrefabPath = "UI/Popups/MinRatingToJoinClanChanged";

	public static void Create(string minRating)
	{
		// The popup is not returned, so the caller keeps no reference to it.
		MinRatingChangedPopup minRatingChangedPopup = UIUtils.InstantinateElement(PrefabPath).GetComponent<MinRatingChangedPopup>();
		minRatingChangedPopup._newMinRatingText.text = minRating;
	}
}
