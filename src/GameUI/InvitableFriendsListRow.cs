/*
 * Defines a scroll-list row that shows two invitable friends, left and right, together with the
 * data object that describes one row. On reuse, the row passes both its previous data and its new
 * data to each side.
 */
namespace GameUI 
{
    using Game.Core;
    using JetBrains.Annotations;
    using System;
    using UnityEngine.UI;
    using UnityEngine;

    public class InvitableFriendsListRow : BaseListElement 
    {
        [SerializeField] private InvitableFriendsListItem _leftElement;
        [SerializeField] private InvitableFriendsListItem _rightElement;

        public override void Replicate(BaseListElementData elementData)
        {
            // The old data is captured before `base.Replicate` replaces `ElementData`, so that
            // each item can unsubscribe the old callback.
            ItemData oldData = ElementData as ItemData;
            
            base.Replicate(elementData);

            ItemData data = ElementData as ItemData;

            _leftElement.Replicate(oldData, data, true);
            _rightElement.Replicate(oldData, data, false);
        }

        /// <summary>
        /// Either friend may be null. `Group` is shared by every row, so only one friend can be
        /// toggled on across the whole list.
        /// </summary>
        public class ItemData : BaseListElementData
        {
            public ItemData(int idx, FacebookUserInfo left, FacebookUserInfo right, 
                ToggleGroup group, [NotNull] Action<InvitableFriendsListItem, bool> onToggleValueChange)
            {
                index = idx;
                LeftFriend = left;
                RightFriend = right;
                Group = group;
                OnToggleValueChangedEvent = onToggleValueChange;
            }

            public FacebookUserInfo LeftFriend { get; private set; }
            public FacebookUserInfo RightFriend { get; private set; }
            public ToggleGroup Group { get; private set; }
            public Action<InvitableFriendsListItem, bool> OnToggleValueChangedEvent { get; private set; }
        }
    }
}
