/*
 * Forwards Unity's Update, LateUpdate and FixedUpdate callbacks to ApplicationContext.UpdateQueue
 * and skips the call while that property is null.
 */
using Game.Core;
using UnityEngine;

public class UpdateQueueMonoBehaviour : MonoBehaviour {

    protected void Update()
    {

        if (ApplicationContext.UpdateQueue != null)
        {
            ApplicationContext.UpdateQueue.Update();
        }

    }

    protected void LateUpdate()
    {

        if (ApplicationContext.UpdateQueue != null)
        {
            ApplicationContext.UpdateQueue.LateUpdate();
        }

    }

    protected void FixedUpdate()
    {

        if (ApplicationContext.UpdateQueue != null)
        {
            ApplicationContext.UpdateQueue.FixedUpdate();
        }

    }

}
