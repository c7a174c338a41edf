/*
 * Shows one research tile whose child objects are its visual states, picked by the States enum
 * value. DrawInfo asks AnimateSwitch whether to swap children directly or let an animation do it,
 * then stores the new state. It then fills the ResearchElement on the matching child. CrossFade
 * fades the old child out over frames while fading the new one in.
 */
using UnityEngine;

namespace GameUI
{
	/// <summary>
	/// Скрипт, который определяет пребывание элемента в тех или иных состояниях.
	/// </summary>
	public class CommonResearchElement : MonoBehaviour
	{
		public CommonResearchElement.States state;
		public int researchId= 0;
		public ResearchElement _childElement;
		public int maxStates;

		public GameObject switchEffect;//эффект при переключении двух состояний
		public GameObject openAnimation;//анимация открытия
		public GameObject readyAnimation;

		/// <summary>
		/// Each value except None is also a child index under this transform, so the child order
		/// must match these numbers.
		/// </summary>
		public enum States
		{
			None = 300,
			InProgress=  1,
			Available = 4,
			Locked = 3,
			Ready=0,
			Waiting = 2,
			Open = 5,
			
		}

		public void Activate(int index)
		{
			if(index > maxStates)
				return;
			for(int i = 0; i < maxStates; i++)
			{
				if(i == index)
					transform.GetChild(i).gameObject.SetActive(true);
				else
					transform.GetChild(i).gameObject.SetActive(false);
			}
		}

		public void DrawInfo(States state, BattleMechs.Client.Message.ResearchInfo research, bool isShifted, int levelAvailable = -1)
		{
			// AnimateSwitch compares against the previous state, so it must run before the field
			// is overwritten.
			var switchWasNotAnimated = AnimateSwitch(state, isShifted);
			this.state= state;
			_childElement = transform.GetChild((int)state).GetComponent<ResearchElement>();
			// When the switch is animated (cross-fade or open animation), the children are not
			// toggled here.
			if(switchWasNotAnimated) Activate((int)state);
			_childElement.levelAvailable = levelAvailable;
			_childElement.Fill(research);
		}

		public void ResetReady(bool isPremium = false)
		{
			if(!isPremium)
			{
				// Child 0 is the Ready state and child 4 the Available state, matching the enum
				// values.
				transform.GetChild(0).GetComponent<ResearchReadyElement>().Reset();
				readyAnimation.SetActive(true);
			}
			else
			{
				transform.GetChild(4).GetComponent<ResearchAvailableElement>().Reset();
			}
		}

		public void DisableReadyAnimation()
		{
			readyAnimation.SetActive(false);
		}

		public void CrossFadeEffect(States prev, States next, float speed, float threshold)
		{
			StartCoroutine(CrossFade(prev , next, speed , threshold));
		}

		System.Collections.IEnumerator CrossFade(States prev, States next, float speed, float threshold)//смена одного состояния другим 
		{
			bool isSwitched = false;
			var firstCanvas  = transform.GetChild((int)prev).GetComponent<CanvasGroup>();
			var secondCanvas = transform.GetChild((int)next).GetComponent<CanvasGroup>();
			transform.GetChild((int)prev).gameObject.SetActive(true);
			// With speed 0.02 and threshold 0.5, the new child appears after 26 frames at alpha
			// 0.48. It then gains 0.04 per frame and reaches full opacity about when the old one
			// hits zero at frame 50.
			while(firstCanvas.alpha > 0f)
			{
				firstCanvas.alpha -= speed;
				if(firstCanvas.alpha < threshold && !isSwitched)
				{
					transform.GetChild((int)next).gameObject.SetActive(true);
					secondCanvas.alpha = 0f;
					isSwitched = true;
				}
				if(isSwitched)
				{
					secondCanvas.alpha += speed * 2f;
				}
				yield return null;
			}
			transform.GetChild((int)prev).gameObject.SetActive(false);
			// Alpha is restored so that the hidden child is opaque the next time it is shown.
			firstCanvas.alpha = 1f;
		
			yield break;
		}

		public bool AnimateSwitch(States newState, bool isShifted)
		{
			// With no previous state there is nothing to animate, so the caller activates the
			// child directly.
			if(state == States.None) return true;
			if(state == States.InProgress && (int)newState == (int)States.Ready)
			{
				CrossFadeEffect(state, newState, 0.02f, 0.5f);
				return false;
			}
			else if(state == States.Locked && newState!=States.Locked)
			{
				openAnimation.SetActive(true);
				return false;
			}
			else if(isShifted && state != States.Open && state != States.Locked && switchEffect!= null)
			{
				// The effect plays alongside the switch, so true is still returned and the caller
				// activates the new child immediately.
				switchEffect.SetActive(true);
				return true;
			}

			return true;
		}

	}
}
