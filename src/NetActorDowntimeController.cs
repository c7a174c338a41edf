/*
 * When the application resumes after a pause longer than _maxPauseDuration real seconds, this
 * destroys the player's actor at the end of the next frame, but only if the match does not
 * calculate damage on the server.
 */
using System.Collections;
using UnityEngine;

public class NetActorDowntimeController : MonoBehaviour
{
	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			this._pausedTime = Time.realtimeSinceStartup;
		}
		else if (this._maxPauseDuration < Time.realtimeSinceStartup - this._pausedTime && global::Game.Match.Match.instance != null && !global::Game.Match.Match.instance.DamageCalculatedOnServer)
		{
			base.StartCoroutine(this.DestroyNextFrame());
		}
	}

	private IEnumerator DestroyNextFrame()
	{
		yield return new WaitForEndOfFrame();
		global::Game.Match.Match.instance.DestroyPlayerActor();
		yield break;
	}

	private float _pausedTime;

	[SerializeField]
	private float _maxPauseDuration;
}
