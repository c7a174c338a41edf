/*
 * An asset holding named color sets for shield bars. SchemeById returns the first scheme whose Id
 * matches exactly, or null.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EnergyShieldColorsProvider : ScriptableObject
{
    [System.Serializable]
    public class UiColorScheme
    {
        public string Id;
        public Color Active;
        public Color Delay;
        public Color Glow;
    }

    [SerializeField]
    private List<UiColorScheme> _schemes;

    public UiColorScheme SchemeById(string schemeid)
    {        
        return _schemes.Find(s => string.Equals(s.Id, schemeid));
    }
}
