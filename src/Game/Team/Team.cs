using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Game.Common;
using Game.Damage;

namespace Game.Team
{
    /// <summary>
    /// One side of a match. Teams form a ring through next; members keep their place in the list
    /// in ITeamMember.Index, and a member leaves the team when its damage controller is destructed.
    /// </summary>
    public class Team
    {
        private readonly List<ITeamMember> _members = new List<ITeamMember>();
        private readonly ReadOnlyCollection<ITeamMember> _readOnlyMembers;
        private readonly Dictionary<ITeamMember, IDamageController> _damageControllers = new Dictionary<ITeamMember, IDamageController>();

        public Team(int index, int layer)
        {
            this.index = index;
            this.layer = layer;
            _readOnlyMembers = _members.AsReadOnly();
        }

        public int index { get; private set; }

        public int layer { get; private set; }

        public Team next { get; internal set; }

        public ReadOnlyCollection<ITeamMember> Members
        {
            get { return _readOnlyMembers; }
        }

        public event Action<ITeamMember, Team> memberAddedEvent;

        /// <summary>
        /// The member, the index it held, this team and the hit that destructed it (null when it
        /// left otherwise).
        /// </summary>
        public event Action<ITeamMember, int, Team, DamageInfo> memberRemovedEvent;

        /// <summary>
        /// Moves the member here from its old team, if any; adding a member twice does nothing.
        /// </summary>
        public void Add(ITeamMember member)
        {
            if (member == null || _members.Contains(member))
                return;

            if (member.Team != null && member.Team != this)
                member.Team.Remove(member);

            member.Index = _members.Count;
            _members.Add(member);

            var damageController = Iface.FindIface<IDamageController>(member);
            if (damageController != null)
            {
                _damageControllers[member] = damageController;
                damageController.DestructedEvent += OnMemberDestructed;
            }

            member.SetTeam(this);

            if (memberAddedEvent != null)
                memberAddedEvent(member, this);
        }

        public void Remove(ITeamMember member)
        {
            Remove(member, null);
        }

        /// <summary>
        /// The last member takes the removed member's index, so indexes stay 0..Count-1.
        /// </summary>
        private void Remove(ITeamMember member, DamageInfo damageInfo)
        {
            int memberIndex = _members.IndexOf(member);
            if (memberIndex < 0)
                return;

            int last = _members.Count - 1;
            if (memberIndex != last)
            {
                _members[memberIndex] = _members[last];
                _members[memberIndex].Index = memberIndex;
            }
            _members.RemoveAt(last);

            IDamageController damageController;
            if (_damageControllers.TryGetValue(member, out damageController))
            {
                damageController.DestructedEvent -= OnMemberDestructed;
                _damageControllers.Remove(member);
            }

            if (memberRemovedEvent != null)
                memberRemovedEvent(member, memberIndex, this, damageInfo);
        }

        private void OnMemberDestructed(IDamageController damageController, DamageInfo damageInfo)
        {
            foreach (var pair in _damageControllers)
            {
                if (pair.Value == damageController)
                {
                    Remove(pair.Key, damageInfo);
                    return;
                }
            }
        }

        internal void Clear()
        {
            for (int i = _members.Count - 1; i >= 0; i--)
                Remove(_members[i], null);
            memberAddedEvent = null;
            memberRemovedEvent = null;
        }
    }
}
