/*
 * Routes animation events and input locks for UI screens. AnimationHandler passes an animation's
 * end event to the laboratory screen part when it is marked important. It can also restart or hide
 * its animator and change its speed. BaseAnimationHandler forwards event names along a chain of
 * handlers. ClickDisabler keeps its latest instance in a static field and gates taps: after each
 * accepted click, an overlay image blocks input for a delay.
 */
using GameUI;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class AnimationHandler : MonoBehaviour
	{
		public bool important = false;
		public int slotNumber;

		private void Reassign()
		{
			_laboratory = FindObjectOfType<LaboratoryResearchUIScreenPart>();
			_animator = GetComponent<Animator>();
		}

		private LaboratoryResearchUIScreenPart _laboratory;
		private Animator _animator;

		public void AnimationEnd(string name)
		{
			if(important == false) return;
			// The laboratory is looked up lazily on the first event, because the field starts
			// null.
			if(_laboratory == null)Reassign();
			// Any event name other than "unlock" resets the level.
			if(name == "unlock")
				_laboratory.UnlockSlot(slotNumber);
			else
			{
				_laboratory.LevelReset();
			}
		}

		public void ResetToDefault(string state)
		{
			if(_animator == null) Reassign();
			_animator.Play(0);
			gameObject.SetActive(false);
		}

		public void SpeedUp(float f)
		{
			if(_animator == null) Reassign();
			_animator.speed = f;
		}

		public void DestroySelf()
		{
			DestroyObject(gameObject);
		}
	}
}

public class BaseAnimationHandler : MonoBehaviour
{
	public BaseAnimationHandler _handler;
	public Animator _animator;

	public void Reassign()
	{
		_animator = GetComponent<Animator>();
	}
	
	public void AnimationEvent(string name)
	{
		if(_handler != null)
			_handler.AnimationEvent(name);
	}
	
	public void ResetToDefault()
	{
		if(_animator == null) Reassign();
		_animator.Play(0);
		gameObject.SetActive(false);
	}
}

public class ClickDisabler : MonoBehaviour
{
	public static ClickDisabler instance;

	public Image interactable;
	public int taps = 0;

	public float defaultAmount = 2f;
	public bool dataReceived = true;

	private bool canClick = true;
	private bool priorityLock = false;
	
	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// Lock(true) shows the blocking overlay and refuses clicks; Lock(false) does the reverse.
	/// </summary>
	public void Lock(bool value)
	{
		interactable.enabled = value;
		canClick = !value;
	}
	
	/// <summary>
	/// Each re-enable clears taps and the priority flag and unblocks, so no lock survives a hide
	/// and show.
	/// </summary>
	private void OnEnable()
	{
		dataReceived = true;
		taps = 0;
		priorityLock = false;
		
		Lock(false);
	}

	public void PriorityLock(float delta = -1f)
	{
		if(delta<0) delta = defaultAmount;
		canClick = false;
		interactable.enabled = true;
		priorityLock = true;
		StartCoroutine(Disable(delta, true));
	}
	

	/// <summary>
	/// Returns true only when a click is accepted. A negative delta means defaultAmount, so by
	/// default input is blocked for 2 seconds.
	/// </summary>
	public bool Clicked(float delta = -1f)
	{
		if(delta<0) delta = defaultAmount;
		if(!canClick || !dataReceived || taps>=1)
			return false;

		canClick = false;
		interactable.enabled = true;
		StartCoroutine(Disable(delta, false));
		return true;
	}

	System.Collections.IEnumerator Disable(float amount, bool priority)
	{
		
		yield return new WaitForSeconds(amount);
		
		// A normal timer leaves the lock alone while a priority lock is active. For example: a
		// click at 0s (2s) and a priority lock at 1s (2s) keep input blocked until 3s, not 2s.
		if(!priority)
		{
			if(!priorityLock)
			{
				canClick = true;
				interactable.enabled = false;
			}
		}
		else
		{
			canClick = true;
			interactable.enabled = false;
			priorityLock = false;
		}
	}
}
