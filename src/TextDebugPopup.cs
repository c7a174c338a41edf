/*
 * Holds a prefab path, a serialized Text and two action fields, with no behaviour of its own.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TextDebugPopup : MonoBehaviour
{
    private const string _prefabPath = "UI/Popups/TextDebugPopup";
    [SerializeField]
    protected Text _text;
    private Action OnClose;
    private Action OnUpdate;
}
