/*
 * Text showing the name of the actor assigned through IActorDependent. Awake must run before the
 * first assignment, and a null actor leaves the previous name.
 */
using Game.Actor;
using UnityEngine.UI;
using UnityEngine;

namespace GameUI
{
	[RequireComponent(typeof(Text))]
	public class PlayerNameDependentText : MonoBehaviour, IActorDependent
	{
		private Text _name;

		public IActor actor
		{
			set
			{
				if (value != null)
					_name.text = value.name;
			}
		}

		void Awake()
		{
			_name = GetComponent<Text>();
		}
	}
}
