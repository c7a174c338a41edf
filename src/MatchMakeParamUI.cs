/*
 * Destroys its own GameObject in Awake; the public layout fields remain editable in the Inspector.
 */
using UnityEngine;

public class MatchMakeParamUI : MonoBehaviour
{
    public bool dragable;
    public float windowVOffset = 200;
    public float windowHOffset = 20;
    public float windowHeight = 200;
    public float windowWidth = 200;

    void Awake()
    {
        Destroy(this.gameObject);
    }
}
