/*
 * Keeps a registry of context button actions, grouped by the type of target they act on, and
 * returns the ones that apply to a given target, sorted by weight. The registry fills lazily: the
 * first ActionsFor call on an empty dictionary runs RegisterAll. RegisterAll creates one instance
 * of each action, and RegContextAction files it under its generic target type after Warm has made
 * that type's list. ActionsFor then keeps the entries of the requested type whose IsAllowed
 * accepts the target and orders them by ActionWeight. Begin and End do nothing, so registration is
 * driven only by ActionsFor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Core;

public class ContextActionController : Service {
    /// <summary>
    /// Lists are typed as object because ButtonAction&lt;T&gt; for different T share no common list
    /// type here; ActionsFor casts each entry back with a pattern match.
    /// </summary>
    private Dictionary<Type, List<object>> _actions = new Dictionary<Type, List<object>>();

    public ContextActionController() {
    }
    
    public override void Begin() {
        
    }
    
    public override void End() {
        
    }

    private void RegisterAll() {
        RegContextAction(new ContextActions.CancelInviteAction());
        RegContextAction(new ContextActions.CancelInviteForPlayerAction());
        RegContextAction(new ContextActions.SendInviteAction());
        
        RegContextAction(new ContextActions.CancelRequestAction());
        RegContextAction(new ContextActions.CancelRequestForPlayerAction());
        RegContextAction(new ContextActions.CancelRequestForClanAction());
        RegContextAction(new ContextActions.SendRequestAction());
        RegContextAction(new ContextActions.SendRequestForPlayerAction());
        RegContextAction(new ContextActions.RejectRequestAction());
        RegContextAction(new ContextActions.RejectRequestForPlayerAction());
        RegContextAction(new ContextActions.AcceptRequestAction());
        RegContextAction(new ContextActions.AcceptRequestForPlayerAction());

        RegContextAction(new ContextActions.RejectInviteAction());
        RegContextAction(new ContextActions.RejectInviteForClanAction());
        RegContextAction(new ContextActions.AcceptInviteAction());
        RegContextAction(new ContextActions.AcceptInviteForClanAction());

        RegContextAction(new ContextActions.MakeLeaderAction());
        RegContextAction(new ContextActions.KickMemberFromClan());
        RegContextAction(new ContextActions.DegradeMemberAction());
        RegContextAction(new ContextActions.PromoteMemberAction());
        RegContextAction(new ContextActions.SendPresentAction());
        RegContextAction(new ContextActions.ClanIsFull());
        RegContextAction(new ContextActions.MinRatingLabel());
        RegContextAction(new ContextActions.NotFullfillsClanRequirements());
        
        RegContextAction(new ContextActions.ProfileMemberOnClanRequestAction());
        RegContextAction(new ContextActions.ProfileMemberOnInviteToClanAction());
        RegContextAction(new ContextActions.ProfileMemberOnPlayerInviteToClanAction());
        RegContextAction(new ContextActions.ProfileMemberOnPlayerRequestToClanAction());
        RegContextAction(new ContextActions.InvitePlayerToSquad());
        RegContextAction(new ContextActions.Loading());
    }

    /// <summary>
    /// Creates an empty list only when no list exists yet for T, so later registrations for the
    /// same T append to the one list instead of replacing it.
    /// </summary>
    private void Warm<T>() {
        _actions.TryGetValue(typeof(T), out var actions);
        if (actions == null) {
            _actions[typeof(T)] = new List<object>();
        }
    }

    private void RegContextAction<T>(ContextActions.ButtonAction<T> action) {
        Warm<T>();
        _actions[typeof(T)].Add(action);
    }

    public List<ContextActions.ButtonAction<T>> ActionsFor<T>(T target) {
        // Registration happens on first use rather than in Begin, so the first caller of
        // ActionsFor pays the cost of building every action.
        if (_actions.Count == 0) {
            RegisterAll();
        }
        var allActions = new List<ContextActions.ButtonAction<T>>();
        // T must be a type that RegisterAll registered at least one action for; otherwise the
        // dictionary indexer throws KeyNotFoundException.
        var typeActions = _actions[typeof(T)];
        for (int i = 0; i < typeActions.Count; i++) {
            if ((typeActions[i] is ContextActions.ButtonAction<T> action) && action.IsAllowed(target)) {
                allActions.Add(action);
            }
        }
        // OrderBy is a stable sort, so actions with equal ActionWeight keep the order in which
        // RegisterAll added them.
        allActions = allActions.OrderBy(x => x.ActionWeight).ToList();
        return allActions;
    }
}
