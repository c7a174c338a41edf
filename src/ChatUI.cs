/*
 * Clan chat panel that also serves its own rows to the scroll list as its data provider. Before
 * opening, it captures the current screen into a quarter-size render texture on the background
 * image. It then hides the live screen and its 3D part, and Close restores them. The show and hide
 * animations play by name, or finish at once when no Animation component is present.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Core;
using GameUI;

public class ChatUI : BaseChatUI, IDataProvider
{
	private RenderTexture _rt;
	private RawImage _backImage;

	private const string ShowAnimationName = "ChatShowAnimation";
	private const string HideAnimationName = "ChatHideAnimation";

	protected void Awake()
	{
		_currentChatType = ChatType.Clan;
	}

	protected override void OnDestroy()
	{
		_backImage = null;
		if (_rt != null)
		{
			Destroy(_rt);
			_rt = null;
		}
		base.OnDestroy();
	}

	public override void Show(RawImage backgroundTexture)
	{
		_backImage = backgroundTexture;
		ShowChat();
	}

	public override void Hide()
	{
		Close();
	}

	protected override void Refresh()
	{
		Clear();
		_messageList.AttachDataProvider(this);
		ReloadMessageList();
	}

	private void ShowChat()
	{
		if (_rt == null)
		{
			// Created once and reused; shifting by 2 divides by four, so 1920x1080 gives 480x270.
			_rt = new RenderTexture(Screen.width >> 2, Screen.height >> 2, 0);
			_backImage.texture = _rt;
		}

		Game.Core.ApplicationContext.CoroutineRunner.Start(MenuContext.CoreGameUI.UIRoot.FadeInOutController.CaptureScreen(
			delegate ()
			{
				_backImage.gameObject.SetActive(true);
				MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.gameObject.SetActive(false);
				I3DScreenContainer container = MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen as I3DScreenContainer;
				if (container != null)
					container.GetUI3DScreenBase().gameObject.SetActive(false);
				// The base Show runs only in the capture callback, after the screenshot is on the
				// background and the live screen is hidden.
				base.Show(null);
			}, _backImage, true));
	}

	private void Close()
	{
		_backImage.gameObject.SetActive(false);

		I3DScreenContainer container = MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen as I3DScreenContainer;
		if (container != null)
			container.GetUI3DScreenBase().gameObject.SetActive(true);

		MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.gameObject.SetActive(true);
		base.Hide();
	}

	protected override void ShowWithAnimation()
	{
		Animation animation = GetComponent<Animation>();
		if (animation != null)
		{
			animation.Play(ShowAnimationName);
		}
		else
		{
			OnShowCompleted();
		}
	}

	protected override void HideWithAnimation()
	{
		Animation animation = GetComponent<Animation>();
		if (animation != null)
		{
			animation.Play(HideAnimationName);
		}
		else
		{
			OnHideCompleted();
		}
	}

	#region IDataProvider

	public void RegisterDataUpdatedCallback(System.Action onDataUpdated)
	{
		_onDataUpdated = onDataUpdated;
	}

	public BaseListElementData GetData(int index)
	{
		// Indexes outside 0..Count-1 give null.
		return IsDataPresent(index) ? _data[index] : null;
	}

	public bool IsDataPresent(int index)
	{
		return index < _data.Count && index >= 0;
	}

	public bool TryToLoadMoreData(int sign, int start, System.Action finished)
	{
		// All rows are already in memory, so no further pages are loaded.
		return false;
	}

	#endregion IDataProvider

}
