/*
 * Mutable slot for one squad member. The owner fills it and invokes OnUpdatedEvent after changes;
 * it counts as valid when its friend info has a non-empty Id.
 */
using System;
using UnityEngine;

public class DreamSquadMember
{
    public Action OnUpdatedEvent;
    public FacebookUserInfo FacebookInfo;
    public string MechId;
    public string MechTitle;
    public Texture AvatarTexture;

    public bool HasMech()
    {
        return !string.IsNullOrEmpty(MechId);
    }

    public bool IsValid()
    {
        return FacebookInfo != null && !string.IsNullOrEmpty(FacebookInfo.Id);
    }
}
