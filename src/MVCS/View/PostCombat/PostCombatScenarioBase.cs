/*
 * Base for post-combat scenarios, which the mediator drives in order: SetContext, Start, Show and
 * Subscribe when shown, then the load events as results arrive, then Unsubscribe and Hide on
 * removal. Loading-start, loading-error and skip-animation default to doing nothing. The tab hooks
 * switch the result background and header visibility, and the teams and players-list hooks also
 * toggle the share button. These hooks read _context, so they depend on SetContext having run.
 */
namespace MVCS.View.PostCombat
{
	using Game.Logger;
	using UnityEngine;

	public abstract class PostCombatScenarioBase
	{
		protected PostCombatMediator _context;

		public abstract void Start();
		public abstract void Show();
		public abstract void Subscribe();
		public abstract void Unsubscribe();
		public abstract void Hide();

		public abstract void Loading(BattleResultInfo info);
		public abstract void Loaded(BattleResultInfo info);

		public abstract void BackButtonClicked();

		public void SetContext(PostCombatMediator context)
		{
			_context = context;
		}

		public virtual void StartedLoading()
		{
			
		}

		public virtual void LoadingError()
		{
			
		}

		public virtual void OnPlayersTabActivated()
		{
			_context.View.BattleResultBackgroundWidget.SetupDefault();
			_context.View.HeaderWidget.Show();
		}

		public virtual void OnSkipAnimation()
		{

		}

		public virtual void OnTeamsTabActivated()
		{
			_context.View.BattleResultBackgroundWidget.SetupDefault();
			_context.View.HeaderWidget.Show();
			_context.View.ShareButton.gameObject.SetActive(Player.ShareIsEnabled);
		}

		public virtual void OnRewardsTabActivated()
		{
			_context.View.BattleResultBackgroundWidget.SetupChest();
			_context.View.HeaderWidget.Hide();
		}


		public virtual void OnPlayersListTabActivated()
		{
			_context.View.BattleResultBackgroundWidget.SetupDefault();
			_context.View.HeaderWidget.Show();
			_context.View.ShareButton.gameObject.SetActive(Player.ShareIsEnabled);
		}
	}
}
