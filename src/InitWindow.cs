/*
 * Creates a copy of the Window prefab under this object's parent, sets its anchored position to
 * (0.5, 0.5), shows it and hides this object.
 */
using UnityEngine;

public class InitWindow : MonoBehaviour {
	
	public GameObject Window;
	
	private GameObject _newWindow;

    public void InitiateWindow()
    {
        _newWindow = Instantiate(Window);
        _newWindow.transform.SetParent(gameObject.transform.parent.transform);
        _newWindow.GetComponent<RectTransform>().anchoredPosition = new Vector3(0.5f, 0.5f, 0f);
        _newWindow.SetActive(true);
        gameObject.SetActive(false);
    }
}
