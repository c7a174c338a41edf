/*
 * Declares a MonoBehaviour with no members, so attaching it adds no behaviour of its own.
 */
using UnityEngine;

namespace GameUI
{
	public class DestroyChecker : MonoBehaviour
	{
		
	}
}
