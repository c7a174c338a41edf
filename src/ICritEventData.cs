/*
 * A data source for UI lists that serves elements by index and loads more on request, plus a
 * friends source that loads identities for one identity type.
 */
using System;
using System.Collections.Generic;

public interface IDataProvider
{
	void RegisterDataUpdatedCallback (Action onDataUpdated);
	GameUI.BaseListElementData GetData (int index);
	bool IsDataPresent (int index);
	/// <summary>
	/// Takes a sign, a start index and a completion action; the bool result tells whether a load
	/// was started.
	/// </summary>
	bool TryToLoadMoreData (int sign, int start, Action finished);
}

public interface IFriendsProvider
{
	string IdentityType { get; }
	FriendType FriendType { get; }
	bool IsAccessible { get; }
	/// <summary>
	/// Returns a Holder; success receives the list of identities, while failure receives no
	/// details.
	/// </summary>
	Game.Core.Holder LoadFriends (Action<List<BattleMechs.Client.Message.Identity>> onSuccess, Action onError);
	void OnDispose ();
}
