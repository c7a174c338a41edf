/*
 * A toggle: Click raises Change with the flipped value and then applies it, while Set only stores
 * the state and switches the icon to "True" or "False".
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;


public class CheckBoxUI : MonoBehaviour
{
    public event Action<bool> Change = null;

    private bool _state = false;

    [SerializeField]
    private ChangeIconById _icon = null;

    public void Set(bool state)
    {
        _state = state;
        ChangeIconById.Change(state.ToString(), _icon.gameObject);
    }

    public void Click()
    {
        if (Change != null)
            Change(!_state);
   
        Set(!_state);        
    }
}
