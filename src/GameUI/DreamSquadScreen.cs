/*
 * A UIScreen with no behaviour beyond what it inherits.
 */
using UnityEngine;
using Game.Core;

namespace GameUI
{
	public class DreamSquadScreen : UIScreen
	{
	}
}
