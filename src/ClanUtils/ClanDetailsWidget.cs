/*
 * Displays a clan's name, tag, id and place, and copies the id to the clipboard when the copy
 * button is pressed.
 */
using Game.Utils;
using MVCS.View;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace ClanUtils
{
	public class ClanDetailsWidget : Widget
	{
		[SerializeField] private Text _clanName;
		[SerializeField] private Text _clanTag;
		[SerializeField] private Text _clanId;
		[SerializeField] private Text _clanPlace;
		[SerializeField] private Button _copyIdButton;
		private ClanProfileWrapper _clanData;
		
		private void Start()
		{
			// The click subscription is tied to this widget's lifetime through DisposeWith.
			_copyIdButton.onClick.MapListener(CopyClanIdToClipboard).DisposeWith(this);
		}
		
		/// <summary>
		/// Stores the clan and refreshes the texts at once; copying later uses whichever clan was
		/// passed last.
		/// </summary>
		public void SetClanData(ClanProfileWrapper clanData)
		{
			_clanData = clanData;
			SetDetails();
		}

		private void CopyClanIdToClipboard()
		{
			UIUtils.CopyIDToClipboard(_clanData.Id.ToString());
		}

		private void SetDetails()
		{
			_clanName.text = _clanData.Name;
			_clanTag.text = $"[{_clanData.Abbreviation}]";
			_clanId.text = _clanData.Id.ToString();

			// Re-enables the place's parent object, so the place row shows whenever details are
			// set.
			_clanPlace.transform.parent.gameObject.SetActive(true);
			
			// Place goes through UIUtils with an upper limit of 1000.
			_clanPlace.text = UIUtils.GetStringWithUpperLimit(_clanData.Place, 1000L);
		}
	}
}
