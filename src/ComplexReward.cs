/*
 * Shows one reward: Set finds the first element of the given type, fills it with the amount and
 * description, and activates only that element.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComplexReward : MonoBehaviour {

    
    private bool _state = false;

    [SerializeField]
    public List<RewardElement> Rewards = new List<RewardElement>();

    public void Set(RewardElementType reward, long amount, string desc = "")
    {
        var rew = Rewards.Find(r => r.Type == reward);
        rew.Set(amount, desc);
        Rewards.ForEach(r => r.gameObject.SetActive(r == rew));
    }
}
