/*
 * Small labels show a key name next to UI elements and are visible only while the device reports a
 * QWERTY keyboard. KeyboardLabelProvider registers itself as the static instance on Awake, so
 * CreateKeyboardLabel needs a provider that is already awake in order to clone its prefab.
 * CreateKeyboardLabel also reuses any label already under the target. The provider listens for
 * device configuration changes and updates the visibility of every loaded label when keyboard
 * availability flips.
 */
using System;
using ZENRIVAN.NativeServices;
using UnityEngine;
using UnityEngine.UI;

internal class KeyboardLabel : MonoBehaviour
{
    [SerializeField]private string inputName;
    private Text _text;

    private void Awake()
    {
        _text = GetComponentInChildren<Text>();
        Set(inputName);
    }

    public void Set(string value)
    {
        inputName = value;
        // A null or empty value shows the placeholder text; anything else is shown in upper case.
        if (!string.IsNullOrEmpty(value))
        {
            _text.text = value.ToUpper();
        }
        else
        {
            _text.text = "<none>";
        }
    }

    public void SetVisible(bool isVisible)
    {
        // The child Text and this object's Image are toggled together, so they always hide or show
        // as one.
        GetComponentInChildren<Text>().enabled = isVisible;
        GetComponent<Image>().enabled = isVisible;
    }
}

internal class KeyboardLabelProvider : MonoBehaviour
{
    [SerializeField]
    private KeyboardLabel labelPrefab;

    public static KeyboardLabelProvider instance { get; private set; }
    private bool _hasQuertyKeyboard;

    private void Awake()
    {
        instance = this;
         _hasQuertyKeyboard = PlatformManagement.CurrentDevice.HasQwertyKeyboard;
        PlatformManagement.OnDeviceConfigurationChanged += OnDeviceConfigurationChanged;
    }

    void OnDeviceConfigurationChanged(PlatformManagement.DeviceInfo deviceInfo)
    {
        // Only an actual change in keyboard availability triggers the scan, and the scan includes
        // inactive labels.
        if (deviceInfo.HasQwertyKeyboard == _hasQuertyKeyboard) return;
        _hasQuertyKeyboard = deviceInfo.HasQwertyKeyboard;
        foreach (KeyboardLabel keyboardLabel in Resources.FindObjectsOfTypeAll<KeyboardLabel>())
        {
            keyboardLabel.SetVisible(_hasQuertyKeyboard);
        }
    }

    void OnDestroy()
    {
        PlatformManagement.OnDeviceConfigurationChanged -= OnDeviceConfigurationChanged;
    }

    public static void CreateKeyboardLabel(string label, Transform at, Vector3 offset)
    {
        var keyboardLabel = at.GetComponentInChildren<KeyboardLabel>(true);
        if ( keyboardLabel == null)
        {
            keyboardLabel = Instantiate(instance.labelPrefab);
            keyboardLabel.transform.SetParent(at);
        }
        keyboardLabel.Set(label);
        keyboardLabel.transform.localPosition = offset;
        // SetParent keeps the world scale, so the local scale is reset to one explicitly.
        keyboardLabel.transform.localScale = new Vector3(1,1,1);
        keyboardLabel.gameObject.SetActive(true);
        keyboardLabel.SetVisible(PlatformManagement.CurrentDevice.HasQwertyKeyboard);

    }

    public static void ClearKeyboardLabels(Transform at)
    {
	    // Inactive labels are included, as is a label on the target itself; Destroy takes effect
	    // at the end of the frame.
	    KeyboardLabel[] componentsInChildren = at.GetComponentsInChildren<KeyboardLabel>(true);
	    int i =0, cnt = componentsInChildren.Length;
	    while(i<cnt)
	    {
		    Destroy(componentsInChildren[i].gameObject);
		    i++;
	    }


    }
}
