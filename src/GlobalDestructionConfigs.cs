/*
 * Registers itself on Awake as the destruction manager's global configs; bakeDelay is in seconds.
 */
using UnityEngine;

public class GlobalDestructionConfigs : MonoBehaviour
{
    public float bakeDelay = 10;

    void Awake()
    {
        DestructionManager.instance.GlobalConfigs = this;
    }
}
