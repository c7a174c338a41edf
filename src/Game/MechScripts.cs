/*
 * On Awake, when enable is set, resolves each entry of scriptsNames to a type with Type.GetType
 * and adds that component to the mech unless one is already present. Names that do not resolve are
 * skipped, and repeated names add nothing more.
 */
using System;
using UnityEngine;

namespace Game
{
		[RequireComponent(typeof(Mech))]
		public class MechScripts : MonoBehaviour
		{
				[SerializeField]
				private bool enable;

				[SerializeField]
				private string[] scriptsNames;

				protected void Awake()
				{
						if (!enable)
						{
								return;
						}

						for (var i = 0; i < scriptsNames.Length; i++)
						{
								var scriptName = scriptsNames[i];
								var type = Type.GetType(scriptName);
								if (type != null)
								{
										var component = gameObject.GetComponent(type);
										if (component == null)
										{
												component = gameObject.AddComponent(type);
										}
								}
						}
				}
		}
}
