/*
 * Drives the bottom bar of the post-combat screen, switching it between hint, back-button and
 * loading modes and showing or hiding the video ad button. Each mode sets the hint panel's
 * visibility and the loading state of both the battle and back buttons on the mediator's view.
 * Init must run before any other method, because every method reads the mediator stored there. The
 * two video ad signal listeners are disposed together with that view.
 */
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using UnityEngine;

namespace MVCS.View.PostCombat
{
	public class PostCombatBottomWidget : MonoBehaviour
	{
		[SerializeField] 
		private VideoAdButton _videoAdButton;

		private PostCombatMediator _context;

		public void Init( PostCombatMediator context )
		{
			_context = context;
			
			_context.VideoAdSubService.OnVideoAdShowed.MapListener( OnVideoAdShowed )
					.DisposeWith( _context.View );
			_context.VideoAdSubService.OnVideoAdStateChanged.MapListener( OnVideoAdStateChanged )
					.DisposeWith( _context.View );
		}

		public void ActivateHintMode( string hintText )
		{
			EnableHintPanel( true );
			EnableLoading( false );

			// Only the hint text is set here, and the back button text keeps whatever it held
			// before.
			_context.View.HintText.text = hintText;
		}

		public void ActivateBackButtonMode( string backButtonText )
		{
			EnableHintPanel( false );
			EnableLoading( false );

			_context.View.BackButtonText.text = backButtonText;
		}

		public void ActivateLoadingMode()
		{
			EnableHintPanel( false );
			EnableLoading( true );
		}

		public void HideVideoButton()
		{
			_videoAdButton.SetActive( false );
		}

		private void EnableHintPanel( bool enable )
		{
			_context.View.HintPanel.gameObject.SetActive( enable );
		}

		private void EnableLoading( bool enable )
		{
			_context.View.GoToBattleButton.ToggleLoading( enable );
			_context.View.BackButton.ToggleLoading( enable );
		}

		private void OnVideoAdShowed()
		{
			HideVideoButton();
		}

		private void OnVideoAdStateChanged( bool state )
		{
			// This can show the button again after OnVideoAdShowed hid it, if the sub-service
			// later dispatches true.
			_videoAdButton.SetActive( state );
		}
	}
}
