/*
 * ScriptableObject asset that maps BattleSoundType values to AudioClips through a list edited in
 * the inspector.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class BattleUISoundProvider : ScriptableObject
{
    [SerializeField]
    private List<SoundConfig> _battleSounds;

    public AudioClip AudioByType(BattleSoundType id)
    {
        // On duplicate types the first matching entry wins, and a type that isn't listed returns
        // null.
        var item = _battleSounds.Find(c => c.SoundType == id);
        return item != null ? item.Clip : null;
    }

    [Serializable]
    private class SoundConfig
    {
        public BattleSoundType SoundType;
        public AudioClip Clip;
    }
}
