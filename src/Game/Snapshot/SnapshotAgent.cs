/*
 * Renders this agent's cameras into an off-screen texture when given settings of type T.
 * MakeSnapshot checks the settings type, ApplySettings lets a subclass prepare the scene, and
 * Rendering draws, reads back and hands over a new Texture2D. Real-time shadows and their blur are
 * switched off during the capture and restored afterwards.
 */
namespace Game.Snapshot
{
	using System;
	using UnityEngine;
	public abstract class SnapshotAgent<T> : MonoBehaviour, ISnapshotAgent where T : SnapshotSettings
	{
		[SerializeField]
		private System.Collections.Generic.List<Camera> _cameras;

		public void MakeSnapshot(SnapshotSettings settings, Action<Texture2D> onSuccess, Action onFailure)
		{
			// Settings of any other type go straight to onFailure, so an agent only serves its own
			// settings type.
			if (settings is T)
			{
				MakeSnapshot((T) settings, onSuccess);
			}
			else
			{
				onFailure();
			}
		}

		private void MakeSnapshot(T settings, Action<Texture2D> onSuccess)
		{
			ApplySettings(settings);

			Rendering(settings, onSuccess);
		}

		protected abstract void ApplySettings(T settings);

		protected virtual void Rendering(T settings, Action<Texture2D> onSuccess)
		{
			var shadows = GameObject.FindObjectOfType<ShadowsRenderer>();
			var shadowsBlur = GameObject.FindObjectOfType<Game.PostEffects.ShadowsBlur>();

			var shadowsRealtimeLastValue = shadows.GetRealtime();

			shadows.SetRealtime(false);
			shadowsBlur.SetRealtime(false);

			var sizeW = settings.w;
			var sizeH = settings.h;

			var surface = RenderTexture.GetTemporary(sizeW, sizeH, 24);
			var shadowRenderer = GameObject.FindObjectOfType<ShadowsRenderer>();

			this._cameras.ForEach(camera => camera.targetTexture = surface);

			var texture = new Texture2D(sizeW, sizeH, TextureFormat.RGB24, false);

			this._cameras.ForEach(camera => camera.Render());

			// ReadPixels reads from the active render texture, so surface must be active first.
			// Clearing it afterwards leaves later rendering unaffected.
			RenderTexture.active = surface;
			texture.ReadPixels(new Rect(0, 0, sizeW, sizeH), 0, 0);
			texture.Apply();
			RenderTexture.active = null;

			this._cameras.ForEach(camera => camera.targetTexture = null);

			RenderTexture.ReleaseTemporary(surface);

			onSuccess(texture);

			// The restore happens after onSuccess, so the callback still runs with real-time
			// shadows off. The blur is restored to the shadows' earlier value, not to its own.
			shadows.SetRealtime(shadowsRealtimeLastValue);
			shadowsBlur.SetRealtime(shadowsRealtimeLastValue);
		}
	}
}
