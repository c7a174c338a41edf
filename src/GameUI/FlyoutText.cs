/*
 * Provides floating UI effects and a laboratory access check. FlyoutText drifts up and fades a
 * little each frame until it destroys itself. Laboratory derives button visibility and access from
 * server parameters and stores a badge taken from the garage message. MultiEffect sends staggered
 * icon copies flying between two points and turns on rpEarn when the last one lands. It also
 * spawns flyout texts and runs fade or pulse coroutines that report back through callbacks.
 * activeFly records every spawned icon, so OnDisable can destroy any still in flight.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Component = UnityEngine.Component;

public class FlyoutText : MonoBehaviour
{
	public Text text;
	public CanvasGroup canvasGroup;
	
	/// <summary>
	/// These are only initial values; Set replaces them and uses its own default alphaLose of 0.02.
	/// </summary>
	private float speed = 0.08f;
	private float alphaLose = 0.05f;
	
	public void Set(string text, float speed = 0.08f, float alphaLose = 0.02f)
	{
		this.text.text = text;
		this.speed     = speed;
		this.alphaLose = alphaLose;
		this.transform.localScale = new Vector3(1, 1, 1);
	}

	public void Adjust(int fSize, Color fColor)
	{
		this.text.fontSize = fSize;
		text.color = fColor;
	}
	
	/// <summary>
	/// Movement is per frame, not per second: with alphaLose 0.02 the text lives about 50 frames,
	/// rising 0.08 units each.
	/// </summary>
	void Update()
	{
		transform.Translate(0, speed, 0);
		canvasGroup.alpha -= alphaLose;
		
		
		if(canvasGroup.alpha <= 0)
		{
			DestroyObject(gameObject);
		}
	}
}

public static class Laboratory
{
	/// <summary>
	/// Отображаем ли штучки около кнопки лаборатории
	/// </summary>
	public static bool LaboratoryButtonVisible
	{
		// Missing server parameters hide the button rather than show it.
		get { return Player.serverCustomParamsData != null && Player.serverCustomParamsData.notShowLabButton == false; }
	}

	/// <summary>
	/// Можем ли мы вообще залезать в лабораторию
	/// </summary>
	public static bool LaboratoryButtonAccessible
	{
		// Access needs both server parameters and a player level of at least
		// laboratoryAvailableSince.
		get { return Player.serverCustomParamsData != null && Player.level >= Player.serverCustomParamsData.laboratoryAvailableSince; }
	}

	public static int Badge;


	public static void apply(BattleMechs.Client.Message.GarageMessage message)
	{
		Badge = message.labBadge;
	}

}

namespace GameUI
{
	public class MultiEffect : MonoBehaviour
	{
		public GameObject rpEarn;
		public GameObject flyoutText;

		private float speed = 0.1f;
		
		public void SetAndGo(Vector3 from, Vector3 to, GameObject what, int amount, GameObject parent, float speed)
		{
			this.speed = speed;
			// Each Move decrements this counter when its icon arrives. The one that brings it to
			// zero calls EarnRP, so an amount of 0 never triggers it.
			runnedIcons = amount;
			
			for (int i = 0; i < amount; i++)
			{
				// Launches are spaced 0.2 s apart, so three icons start at 0, 0.2 and 0.4 seconds.
				StartCoroutine(Move(from, to, what, i * 0.2f, parent));
			}
		}

		public void CreateFly(Transform parentTransform, Vector3 targetPosition, Vector3 offsetVector, string text, int size = -1)
		{
			var flyText = GameObject.Instantiate(flyoutText);

			// A size of -1 keeps the prefab's font size.
			if(size != -1)
				flyText.GetComponent<FlyoutText>().Adjust(size, Color.white);

			flyText.transform.SetParent(parentTransform);
			flyText.GetComponent<FlyoutText>().Set(text, 0.08f, 0.02f);
			flyText.transform.position = targetPosition;
			// A non-zero offset replaces the world position just set with a local position under
			// the parent.
			if(offsetVector.x != 0f || offsetVector.y != 0f)
				flyText.GetComponent<RectTransform>().localPosition = offsetVector;
		}
		
		public void Fade(RectTransform rect, float fadeSpeed, float maxScale, float minScale, int index, string what, float percNext, System.Action<int> doneFading, System.Action percAction = null)
		{
			// "rect" selects the grow-then-shrink pulse; any other value fades the Image on the
			// same rect.
			if(what == "rect")
			{
				StartCoroutine(FadeAwayRect(rect, fadeSpeed, maxScale, minScale, index, doneFading));
			}
			else
			{
				StartCoroutine(FadeAway(rect.GetComponent<Image>(), fadeSpeed,  percNext, doneFading, percAction));
			}
		}
		
		public GameObject[] switchAnimations;
		private int runnedIcons = 0;

		System.Collections.IEnumerator FadeAway(Image image, float fadeSpeed, float percNext, System.Action<int> doneFading, System.Action percAction)
		{
			var color = image.color;
			float scale = 1f;
			int steps = 0;

			// With alpha 1 and fadeSpeed 0.05, maxSteps is 20. A percNext of 0.5 then fires
			// percAction on the tenth frame. The call after the loop covers fades that end before
			// the countdown does.
			int maxSteps = (int)(color.a / fadeSpeed);

			steps = (int)(percNext  * maxSteps);

			bool isRunned = false;

			while(color.a > 0f)
			{
				steps--;
				color.a -= fadeSpeed;
				// Scale shrinks geometrically alongside the alpha, so the image both fades and
				// contracts.
				scale *= (1f - fadeSpeed);

				image.rectTransform.localScale = new Vector3(scale, scale, 1f);
				image.color = color;
				

				if(isRunned == false && steps <= 0)
				{
					isRunned = true;
					percAction();
				}
				

				yield return null;
			}

			if (!isRunned)
			{
				isRunned = true;
				percAction();
			}
			
			if (doneFading != null)
				doneFading(0);
		}

		/// <summary>
		/// With fadeSpeed 0.01, scale grows by about 1.11 each frame until it reaches maxScale,
		/// then shrinks by 0.9. The loop exits as soon as scale drops below minScale, after that
		/// scale has been applied.
		/// </summary>
		System.Collections.IEnumerator FadeAwayRect(RectTransform rect, float fadeSpeed, float maxScale, float minScale, int index, System.Action<int> doneFading)
		{
			float scale = 1f;
			var direction = 1f;
			while(true)
			{
				if (direction < 0)
				{
					scale *= (1f - fadeSpeed * 10);	
				}
				else if (direction > 0)
				{
					scale *= 1f / (1f - fadeSpeed * 10);
				}
				if (scale >= maxScale)
					direction = -1;
				rect.localScale = new Vector3(scale, scale, 1f);

				if(scale < minScale)
					break;

				yield return null;
			}

			if (doneFading != null)
				doneFading(index);
		}

		System.Collections.IEnumerator Move(Vector3 from, Vector3 to, GameObject what, float treshold, GameObject parent)
		{
			var timer = 0f;
			// The delay is counted in scaled time from Time.deltaTime.
			while(timer < treshold)
			{
				timer += Time.deltaTime;
				yield return null;
			}
				

			var go = GameObject.Instantiate(what);
			activeFly.Add(go);
			var diff = to - from;
			// Each frame moves by a vector of length speed toward the target. Movement stops once
			// the icon is within one step, so 1 unit at speed 0.1 takes about 10 frames.
			var step = diff * (speed / diff.magnitude);
			go.transform.SetParent(parent.transform);
			go.transform.localScale = new Vector3(1, 1, 1);
			go.transform.position = from;
			
			while(true)
			{
				var rest = to - go.transform.position;
				if(rest.magnitude < speed)
					break;
				from += step;
				go.transform.position = from;

				yield return null;
			}
			DestroyObject(go);
			runnedIcons--;
			if(runnedIcons == 0)
			{
				EarnRP();
			}
		}

		private void OnDisable()
		{
			// The list still holds icons that Move already destroyed; Unity's null comparison
			// skips those.
			foreach(var go in activeFly)
			{
				if(go != null)
					DestroyObject(go);
			}
			activeFly = new System.Collections.Generic.List<GameObject>();
		}

		public void EarnRP()
		{
			rpEarn.SetActive(true);
		}

		public void SwitchAnimate(int index)
		{
			switchAnimations[index].SetActive(true);
		}

		private System.Collections.Generic.List<GameObject> activeFly = new System.Collections.Generic.List<GameObject>();
	}
}
