/*
 * A component that holds only a serialized content transform and has no behaviour.
 */
using UnityEngine;

namespace UI.Popups
{
	public class QuestFinishPopup : MonoBehaviour
	{
		[SerializeField] private Transform _content;
	}
}
