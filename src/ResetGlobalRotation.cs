/*
 * Once at Start, sets the object's world rotation to the targetGlobalRotation Euler angles,
 * replacing any rotation inherited from parents.
 */
using UnityEngine;

public class ResetGlobalRotation : MonoBehaviour
{
    public Vector3 targetGlobalRotation = Vector3.zero;

    void Start ()
    {
        this.gameObject.transform.rotation = Quaternion.Euler(targetGlobalRotation.x, targetGlobalRotation.y, targetGlobalRotation.z);
    }
}
