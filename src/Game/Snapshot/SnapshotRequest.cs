/*
 * Runs one snapshot job. It optionally loads and instantiates a prefab, finds the scene object
 * with the agent tag, asks its ISnapshotAgent for a texture, and reports through the callbacks.
 * The state moves CREATED to LAUNCHED to FINISHED. Cancel only sets a flag that OnLoaded checks,
 * so an abort finishes without invoking either callback.
 */
namespace Game.Snapshot
{
	using Scripts.Utils;
	using UnityEngine;
	using Game.Core;
	using System;

	public class SnapshotRequest
	{
		public const string DEFAULT_SNAPSHOT_AGENT_TAG = "SnapshotAgent";

		private Holder _resourceHolder;

		private GameObject _referrerGameObject;

		private string _prefabPath;

		private string _snapshotAgentTag;

		private OnSuccess _onSuccess;

		private OnFailure _onFailure;

		private SnapshotSettings _settings;

		/// <summary>
		/// Set only on the success path; it stays null after a failure or an abort.
		/// </summary>
		private Texture2D _snapshot;
		
		private State _state;

		public Texture2D Snapshot
		{
			get
			{
				return this._snapshot;
			}
		}

		public State state
		{
			get
			{
				return this._state;
			}
		}

		/// <summary>
		/// Both callbacks get the request itself, so a handler can read Snapshot and state from it.
		/// </summary>
		public delegate void OnSuccess(SnapshotRequest sender);
		public delegate void OnFailure(SnapshotRequest sender);

		public enum State
		{
			CREATED,
			LAUNCHED,
			FINISHED
		}

		private enum FinishStatus
		{
			ABORT,
			SUCCESS,
			FAILURE
		}

		private bool _cancel;

		private GameObject _prefabGO;

		public SnapshotRequest(string prefabPath, OnSuccess onSuccess, OnFailure onFailure, SnapshotSettings settings, GameObject referrer, string snapshotAgentTag = DEFAULT_SNAPSHOT_AGENT_TAG)
		{
			this._prefabPath = prefabPath;
			this._snapshotAgentTag = snapshotAgentTag;
			this._onSuccess = onSuccess;
			this._onFailure = onFailure;
			this._settings = settings;
			this._referrerGameObject = referrer;
		}

		/// <summary>
		/// The state starts at CREATED, the enum's default, so only the first call proceeds. An
		/// empty or null path skips loading and snapshots the current scene at once.
		/// </summary>
		public void Launch()
		{
			if (this._state != State.CREATED)
				return;

			this._state = State.LAUNCHED;

			if (string.IsNullOrEmpty(this._prefabPath))
				this.OnLoaded();
			else
				this.LoadPrefab();
		}

		/// <summary>
		/// Ignored unless the request is LAUNCHED. It releases the pending load, and the flag makes
		/// OnLoaded finish as ABORT instead of snapshotting.
		/// </summary>
		public void Cancel()
		{
			if (this._state != State.LAUNCHED)
				return;

            this._resourceHolder.SafeRelease();

            this._cancel = true;
		}

		/// <summary>
		/// If no object carries the tag, or it has no ISnapshotAgent component, the request fails
		/// without rendering.
		/// </summary>
		private void MakeSnapshot(Action<Texture2D> onSuccess, Action onFailure)
		{
			var snapshotAgent = this.FindSnapshotAgent();
			if (snapshotAgent != null)
				snapshotAgent.MakeSnapshot(this._settings, onSuccess, onFailure);
			else
				onFailure();
		}

		/// <summary>
		/// Any instantiated prefab is destroyed before the callbacks run, so handlers see the scene
		/// without it.
		/// </summary>
		private void Finish(FinishStatus status)
		{
			if (this._prefabGO != null)
			{
				GameObject.Destroy(this._prefabGO);
			}

			this._state = State.FINISHED;

			switch (status)
			{
				case FinishStatus.ABORT:
					this.OnRequestAbort();
					break;
				case FinishStatus.SUCCESS:
					this.OnRequestSuccess();
					break;
				case FinishStatus.FAILURE:
					this.OnRequestFailure();
					break;
			}
		}

		/// <summary>
		/// FindGameObjectWithTag returns one tagged object. The agent may sit inside the freshly
		/// instantiated prefab.
		/// </summary>
		private ISnapshotAgent FindSnapshotAgent()
		{
			var agent = GameObject.FindGameObjectWithTag(this._snapshotAgentTag);

			return agent != null ? agent.GetComponent<ISnapshotAgent>() : null;
		}

		/// <summary>
		/// This runs after the prefab is instantiated, or directly from Launch when there is no
		/// prefab path.
		/// </summary>
		private void OnLoaded()
		{
			if (!this._cancel)
			{
				this.MakeSnapshot(snapshot =>
				{
					this._snapshot = snapshot;
					this.Finish(FinishStatus.SUCCESS);
				},
					() => this.Finish(FinishStatus.FAILURE));
			}
			else
			{
				this.Finish(FinishStatus.ABORT);
			}
		}

		private void OnRequestSuccess()
		{
			if (this._onSuccess != null)
			{
				this._onSuccess(this);
			}
		}

		private void OnRequestFailure()
		{
			if (this._onFailure != null)
			{
				this._onFailure(this);
			}
		}

		private void OnRequestAbort()
		{
			
		}

		private void LoadPrefab()
		{
			var go = new GameObject("SnapshotResourceHolder");
			this._resourceHolder = ApplicationContext.ResourcesService.LoadAsync(
				this._prefabPath, (holder, response) => 
				{
					// A null response marks the request FINISHED and reports failure directly,
					// since no prefab exists to destroy.
					if(holder.SafeCheck())
                    {
						if (response != null)
						{
							this._prefabGO = GameObject.Instantiate(response) as GameObject;
							this.OnLoaded();
						}
						else
						{
							this._state = State.FINISHED;
							this.OnRequestFailure();
						}

						// The holder is released once the response has been handled, whether it
						// succeeded or failed.
						this._resourceHolder.SafeRelease();
					}
				}
				, this._referrerGameObject
			);
		}
	}
}
