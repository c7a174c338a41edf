/*
 * A toggle that shows or hides a check mark to match its State and reports each click through
 * Change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DebugCheckBox : MonoBehaviour
{
	[SerializeField]
	private bool _inverse;
	[SerializeField]
	private RectTransform _checked;
	public Text Caption;
	public event Action<bool> Change;

	/// <summary>
	/// Starts true, but the mark only follows it once State is assigned.
	/// </summary>
	private bool _state = true;

	public void Click()
	{
		State = !State;
		if (Change != null) Change(State);
	}

	public bool State
	{
		get
		{
			return _state;
		}

		set
		{
			_state = value;
			// With _inverse set, the mark is visible when State is false.
			if (_inverse)
			{
				_checked.gameObject.SetActive(!_state);
			}
			else
			{
				_checked.gameObject.SetActive(_state);
			}
		}
	}
}
