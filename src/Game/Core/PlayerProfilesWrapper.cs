/*
 * Wraps a player profile with its creation time so it can be judged fresh or stale, and defines
 * the mail message that announces updated profiles.
 */
using System;
using System.Collections.Generic;

using BattleMechs.Client.Api.V1.Clans;
using Game.Mail;
using UnityEngine;

namespace Game.Core {
    class PlayerProfileWrapper {
        /// <summary>
        /// Age limit in seconds: a profile younger than this is READY, and from this age on it is
        /// DIRTY.
        /// </summary>
        public const int PLAYER_PROFILE_LIFE_TIME = 60;
        long _creationTime;

        public PlayerProfileWrapper(PlayerProfile playerProfile) {
            PlayerProfile = playerProfile;
            _creationTime = GetCurrentTime();
        }

        /// <summary>
        /// Seconds since the wrapper was created; for example, created at t=1000 and read at t=1075
        /// gives 75, so the profile is DIRTY.
        /// </summary>
        public long LifeTime {
            get {
                return GetCurrentTime() - _creationTime;
            }
        }

        public PlayerProfile PlayerProfile { get; private set; }

        public ProfileStatus Status {
            get {
                if (LifeTime < PLAYER_PROFILE_LIFE_TIME) {
                    return ProfileStatus.READY;
                }

                return ProfileStatus.DIRTY;
            }
        }

        public bool IsReady() {
            return Status == ProfileStatus.READY;
        }

        public bool IsDirty() {
            return Status == ProfileStatus.DIRTY;
        }

        public enum ProfileStatus {
            READY,
            DIRTY,
        }

        /// <summary>
        /// Whole seconds since the Unix epoch, in UTC.
        /// </summary>
        long GetCurrentTime() {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }
    }

    /// <summary>
    /// Immediate-notification mail whose message id is generated from this type's name.
    /// </summary>
    public class PlayerProfilesUpdated : MailMessage {
        public PlayerProfilesUpdated(List<PlayerProfile> playerProfiles)
            : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(PlayerProfilesUpdated).ToString())) {
            PlayerProfiles = playerProfiles;
        }

        public List<PlayerProfile> PlayerProfiles { get; private set; }
    }
}
