/*
 * Marks a UI element by id and shows a tutorial pointer on it while TutorialQuests says that id
 * needs an arrow. SyncState runs on enable, on disable, on tutorial changes and on tab selection
 * changes. It either starts ShowArrow or hides the pointer. ShowArrow waits for a non-zero layout
 * rect before loading the pointer prefab. A selected tab button suppresses the arrow until it is
 * deselected.
 */
using System.Collections;
using Game.Core;
using UnityEngine;
using UnityEngine.EventSystems;

public class TutorialTarget : MonoBehaviour, IPointerUpHandler
{
	[SerializeField]
	private string _id;
	public string Id
	{
		get
		{
			return _id;
		}

		set
		{
			_id = value;
		}
	}

	public bool up = true;
	public bool down = true;
	public bool left = true;
	public bool right = true;

	private bool _allowPointer = true;

	private GameUI.BaseTabButton _tabButton;
	private GameUI.TutorialPointerElement _pointer;

	void Awake()
	{
		MenuContext.TutorialQuests.OnTutorialChanged += SyncState;

		_tabButton = GetComponent<GameUI.BaseTabButton>();
		if (_tabButton != null)
		{
			_tabButton.onSelect += TabButtonSelected;
		}
		
	}

	void OnEnable()
	{
		SyncState();
	}

	void OnDisable()
	{
		SyncState();
	}

	void OnDestroy()
	{
		if (Game.Core.MenuContext.TutorialQuests != null)
		{
			Game.Core.MenuContext.TutorialQuests.OnTutorialChanged -= SyncState;
		}

		if (_tabButton != null)
		{
			_tabButton.onSelect -= TabButtonSelected;
		}
	}

	IEnumerator ShowArrow()
	{
		//wait while ui layout will ready
		while (gameObject.GetComponent<RectTransform>().rect.width <= 0 ||
			gameObject.GetComponent<RectTransform>().rect.height <= 0)
		{
			yield return new WaitForEndOfFrame();
		}
		// A pointer that is already shown is kept, so a repeated SyncState does not load a second
		// one.
		if (_pointer == null)
		{
			// The TO_BATTLE target uses its own pointer prefab, and all other targets share the
			// common one.
			var resPath = _id == "TO_BATTLE" ? "UI/InfoElements/TutorialPointerBattle" : "UI/InfoElements/TutorialPointerElement";
			Game.Core.MenuContext.CoreGameUI.LoadUIPrefab<GameUI.TutorialPointerElement>(ref _pointer,
				resPath, null, gameObject.transform);

			_pointer.Show(this);
		}
	}

	public void OnPointerUp(PointerEventData ped)
	{
		if (_pointer != null)
		{
			Game.Core.MenuContext.TutorialQuests.HighlightedTagrgetClicked(this);
		}
	}

	public void SyncState()
	{
		// Unity's overloaded equality makes this true for a destroyed component whose
		// OnTutorialChanged subscription still fires.
		if (this == null)
		{
			return;
		}

		if (NeedAndAllowShowArrow())
		{
			StartCoroutine(ShowArrow());
		}
		else
		{
			HideArrow();
		}
	}

	public void HideArrow()
	{
		if (_pointer != null)
		{
			_pointer.Hide();
			// Cleared so that the next ShowArrow loads a fresh pointer.
			_pointer = null;
		}
	}

	public bool NeedAndAllowShowArrow()
	{
		// activeInHierarchy is false during OnDisable, so the SyncState call there hides the
		// arrow.
		return
			_allowPointer &&
			gameObject.activeInHierarchy &&
			gameObject.activeSelf &&
			MenuContext.TutorialQuests != null &&
			MenuContext.TutorialQuests.NeedArrowForId(_id);
	}

	void TabButtonSelected(bool selected)
	{
		var allow = !selected;
		// Syncs only on an actual change, so a repeated select or deselect does nothing.
		if( _allowPointer != allow )
		{
			_allowPointer = allow;
			SyncState();
		}
	}
}
