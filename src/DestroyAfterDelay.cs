/*
 * Destroys its GameObject delayUntilDestroy seconds after Start, or immediately when disabled.
 */
using UnityEngine;

public class DestroyAfterDelay : MonoBehaviour 
{

    public float delayUntilDestroy = 1f;

	void Start () 
    {
	    Destroy(this.gameObject, delayUntilDestroy);
	}

    void OnDisable()
    {
        Destroy(this.gameObject);
    }
}
