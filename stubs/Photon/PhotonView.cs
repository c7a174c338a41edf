// Stand-in for Photon PUN's behaviours: Photon.MonoBehaviour (a MonoBehaviour that finds its
// PhotonView) and PhotonView (a networked object's id and owner). In the room the stand-in makes
// in this process, an RPC to all, the master client or the local player runs on this view's
// [RPC] methods; one to others reaches nobody, and outside a room nothing is sent. The game
// server answers the room's "Ping" with "Pong" and a spawn request with its spawn point
// (NetworkingPeer.AnswerRpc).
using System;
using System.Reflection;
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

	/// <summary>Sends an RPC to a group (target is a PhotonTargets value: All, Others, MasterClient, then their variants).</summary>
	public void RPC(string methodName, Enum target, params object[] parameters)
	{
		string group = target.ToString();
		if (!group.StartsWith("Others", StringComparison.Ordinal))
			RPC(methodName, group == "MasterClient" ? PhotonPlayer.Find(NetworkingPeer.LocalActorNr) : PhotonNetwork.player, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (PhotonNetwork.room == null || targetPlayer != PhotonNetwork.player)
			return;
		ExecuteRpc(methodName, parameters ?? new object[0]);
		PhotonNetwork.networkingPeer.AnswerRpc(this, methodName, parameters);
	}

	/// <summary>
	/// Calls the [RPC] method of that name on each behaviour of this view's object, as PUN does
	/// on receiving it; a last PhotonMessageInfo parameter gets the sender.
	/// </summary>
	private void ExecuteRpc(string methodName, object[] parameters)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		foreach (var behaviour in GetComponents<UnityEngine.MonoBehaviour>())
		{
			for (Type type = behaviour.GetType(); type != null && type != typeof(UnityEngine.MonoBehaviour); type = type.BaseType)
			{
				MethodInfo method = FindRpc(type, methodName, parameters, flags | BindingFlags.DeclaredOnly);
				if (method == null)
					continue;
				var args = parameters;
				if (method.GetParameters().Length > parameters.Length)
				{
					args = new object[parameters.Length + 1];
					parameters.CopyTo(args, 0);
					args[parameters.Length] = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.networkingPeer.ServerTimeInMilliSeconds);
				}
				method.Invoke(behaviour, args);
				break;
			}
		}
	}

	/// <summary>The [RPC] method taking the parameters' types (a null fits any), as PUN matches it.</summary>
	private static MethodInfo FindRpc(Type type, string methodName, object[] parameters, BindingFlags flags)
	{
		int count = parameters.Length;
		foreach (var method in type.GetMethods(flags))
		{
			if (method.Name != methodName || !method.IsDefined(typeof(RPC), true))
				continue;
			var declared = method.GetParameters();
			if (declared.Length != count && (declared.Length != count + 1 || declared[count].ParameterType != typeof(PhotonMessageInfo)))
				continue;
			int i = 0;
			while (i < count && (parameters[i] == null || declared[i].ParameterType.IsInstanceOfType(parameters[i])))
				i++;
			if (i == count)
				return method;
		}
		return null;
	}
}
