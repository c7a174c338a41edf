/*
 * One toggle row in the resolution list. It shows a mode as width x height and reports toggle
 * changes, with the mode, through the callback it was created with.
 */
using System;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

public class ResolutionListElement : MonoBehaviour
{
	[SerializeField] private Toggle _toggle;

	[SerializeField] private Text _nameLabel;

	[SerializeField] private ChangeIconById _indicator;

	private Action<Resolution, bool> _onValueChanged;

	Resolution _value;

	public static ResolutionListElement Create(Resolution res, ToggleGroup group, bool selected, Action<Resolution, bool> onValueChanged)
	{
		ResolutionListElement listEl = UIUtils.InstantinateElement("UI/Popups/PCVersion/ScreenResolutionListElement").GetComponent<ResolutionListElement>();
		listEl._toggle.group = group;
		listEl.SetResolutionInfo(res, selected);
		// Assigned after SetResolutionInfo, so the initial state update made there does not reach
		// this callback.
		listEl._onValueChanged = onValueChanged;

		return listEl;
	}

	void OnDestroy()
	{
		_onValueChanged = null;
	}

	public void OnToogleValueChanged(bool state)
	{
		// Reads the toggle itself rather than the argument, then switches the indicator icon to
		// enabled or disabled to match.
		bool isOn = _toggle.isOn;
		ChangeIconById.Change(isOn ? "enabled" : "disabled", _indicator.gameObject);
		_onValueChanged.SafeInvoke(_value, isOn);
	}

	private void SetResolutionInfo(Resolution mode, bool state)
	{
		_value = mode;
		_toggle.isOn = state;
		OnToogleValueChanged(state);

		var name = string.Format("{0} x {1}", _value.width, _value.height);
		_nameLabel.text = name;
	}
}
