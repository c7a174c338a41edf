/*
 * Shows one of three quest buttons from the badge count and access flag: disabled when not
 * accessible, otherwise the badged variant for counts above zero and the plain one for zero or
 * less.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestListButton : MonoBehaviour {
    [SerializeField]
    private Button _withoutBadge;   

    [SerializeField]
    private Button _withBadge;

    [SerializeField]
    private Button _disabled;

    [SerializeField]
    private Text _badge;

    private int _value = 0;

    private bool _isAccessible = false;

    /// <summary>
    /// Setters redraw only on a change, so repeated equal values do nothing.
    /// </summary>
    public int Badge {
        set {
            if (_value != value) {
                _value = value;
                UpdateView();
            }
        }
        get { return _value; }
    }

    public bool Accessible {
        set {
            if (_isAccessible != value) {
                _isAccessible = value;
                UpdateView();
            }
        }
        get { return _isAccessible; }
    }

	public void Awake() {
        // Draws the initial state, value 0 and not accessible, which shows only the disabled
        // button.
        UpdateView();
	}

	public void OnDestroy() {
        _withoutBadge = null;   
        _withBadge = null;
		_disabled = null;
        _badge = null;
	}

    private void UpdateView() {
        _withBadge.gameObject.SetActive(_value > 0 && Accessible);
        _withoutBadge.gameObject.SetActive(_value <= 0 && Accessible);
        _disabled.gameObject.SetActive(!Accessible);
        _badge.text = UIUtils.GetStringWithUpperLimit(_value, 11);
    }
}
