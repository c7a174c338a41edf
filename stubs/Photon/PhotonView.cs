// Stand-in for Photon PUN's behaviours: Photon.MonoBehaviour (a MonoBehaviour that finds its
// PhotonView) and PhotonView (a networked object's id and owner). PhotonNetwork is offline here,
// so an RPC is not sent anywhere, as PUN does outside a room.
using System;
using UnityEngine;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		private PhotonView _photonView;

		public PhotonView photonView
		{
			get
			{
				if (_photonView == null)
					_photonView = GetComponent<PhotonView>();
				return _photonView;
			}
		}
	}
}

public class PhotonView : Photon.MonoBehaviour
{
	private int _viewId;

	/// <summary>Views without versioning support skip the per-view version check.</summary>
	public static bool VersioningSupported = true;

	public int ownerId;

	public int viewID
	{
		get { return _viewId; }
		set { _viewId = value; ownerId = value / PhotonNetwork.MAX_VIEW_IDS; }
	}

	public int OwnerActorNr
	{
		get { return ownerId; }
	}

	public PhotonPlayer owner
	{
		get { return PhotonPlayer.Find(ownerId); }
	}

	/// <summary>Views of the local player (and scene views while offline) are mine.</summary>
	public bool isMine
	{
		get { return ownerId == PhotonNetwork.player.ID || (ownerId == 0 && !PhotonNetwork.connected); }
	}

	public static PhotonView Find(int viewID)
	{
		foreach (var view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
		{
			if (view.viewID == viewID)
				return view;
		}
		return null;
	}

	/// <summary>Sends an RPC to a group (target is a PhotonTargets value); offline it goes nowhere.</summary>
	public void RPC(string methodName, Enum target, params object[] parameters)
	{
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
	}
}
