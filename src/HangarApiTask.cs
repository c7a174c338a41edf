/*
 * Base for hangar API calls that retry after failures: Execute runs the subclass's ExecuteApiCall
 * unless the repeater's count already exceeds GetRetryCount (3 unless overridden), in which case
 * onError runs and null is returned. OnError has an error-callback shape and reschedules Execute
 * after the repeater's next timeout.
 */
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game;
using Game.Core;
using System.Collections;
using UnityEngine;

public class HangarApiTask
{
    protected System.Action onError;

    private const int RetryCount = 3;
    private Repeater repeater;

    public HangarApiTask(System.Action onError)
    {
        this.onError = onError ?? (() => { });
        repeater = new Repeater();
    }

    public Holder Execute()
    {
        if(repeater.RepeatCount() > GetRetryCount())
        {
            onError();
            return null;
        }

        return ExecuteApiCall();
    }
    protected virtual Holder ExecuteApiCall()
    {
        return null;
    }

    protected void OnError(int status, ResponseError code, ErrorMessage message)
    {
        ApplicationContext.CoroutineRunner.Start(ExecuteWithDelay()); 
    }

    private IEnumerator ExecuteWithDelay()
    {
        yield return new WaitForSeconds(repeater.NextTimeout());
        Execute();
    }

    protected virtual int GetRetryCount()
    {
        return RetryCount;
    }
}
