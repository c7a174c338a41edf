/*
 * Holds server-side balance data for mechs and equipment, keyed by type id, level and rank, in
 * memory and in the disk cache, and answers lookups against it. Begin loads the cached copy, then
 * reacts to player loading. If the server's custom params disable the feature, the data is
 * dropped. If a refresh was scheduled, the latest balance is requested with the current version.
 * Applied data and failed fetches post a ServerBalanceChangedMail so listeners can re-read.
 * Lookups return null while the service is disabled or the data lacks entries.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Message.balance;
using Scripts.Utils;
using UnityEngine;
using BattleMechs.Client.Message;
using Game.Core.Balance;

namespace Game.Core.Balance
{
    /// <summary>
    /// Empty notification message; its arrival is the whole signal.
    /// </summary>
    public class ServerBalanceChangedMail : Game.Mail.MailMessage
    {
        public ServerBalanceChangedMail()
            :base(Game.Mail.MailMessage.StorageType.IMMEDIATE_NOTIFICATION)
        {
        }
    }

    public class ServerBalanceService : Service
    {
        private const string BalanceOnDiskKey = "ServerBalance";

        public bool IsServiceEnabled
        {
            get
            {
                return Player.serverCustomParamsData != null && Player.serverCustomParamsData.ServerBalanceDataEnabled;
            }
        }

        /// <summary>
        /// True while the service is disabled. Otherwise it is true only after a fetch succeeded,
        /// or was answered as cached, and a version is known. Each request sets it to false first.
        /// </summary>
        public bool IsActual 
        {
            get { return !IsServiceEnabled || _isActual && !string.IsNullOrEmpty(_version);}
            private set { _isActual = value; }
        }

        /// <summary>
        /// Never null: an unknown version is reported as the literal "null", which is also what
        /// GetActualBalance sends.
        /// </summary>
        public string Version { get { return _version ?? "null";}
        }
        public string ShortVersion {
            get
            {
                var version = Version;
                // Takes up to the first six characters, so a 10-character signature gives its
                // first 6 and a 4-character one stays whole.
                return version.Substring(0, Math.Min(6, version.Length));
            }
        }

        private string _version;
        private BalanceMessage _balance;
        private bool _isActual;
        /// <summary>
        /// Set by ScheduleGetActualBalance and consumed on the next OnPlayerLoaded, so a request
        /// made before the player loads is sent once loading finishes.
        /// </summary>
        private bool _sheduledActualizeRequest;

        public ServerBalanceService()
        {
        }

        public override void Begin()
        {
            Load();
            // Subscribing and then checking isLoaded runs the handler whether the player loaded
            // before or after Begin.
            Player.playerLoadedEvent += OnPlayerLoaded;
            if (Player.isLoaded)
            {
                OnPlayerLoaded();
            }
        }


        public override void End()
        {
            Player.playerLoadedEvent -= OnPlayerLoaded;
        }

        public void ScheduleGetActualBalance()
        {
            _sheduledActualizeRequest = true;
            if (Player.isLoaded)
            {
                OnPlayerLoaded();
            }
        }

        /// <summary>
        /// The flag is cleared in every branch, so a schedule made while the service is disabled is
        /// dropped, not kept.
        /// </summary>
        private void OnPlayerLoaded()
        {
            if (!IsServiceEnabled)
            {
                Reset();
            }
            else if (_sheduledActualizeRequest)
            {
                GetActualBalance();
            }
            _sheduledActualizeRequest = false;
        }

        private void GetActualBalance()
        {
            IsActual = false;
            RestApiClient.ServerBalanceResource.GetActual(
                Version,
                (message) => {
                    IsActual = true;
                    OnSuccessUpdateData(message);
                },
                (status, code, msg) =>
                {
                    // ERROR_BALANCE_CACHED counts as success. The held _balance is re-applied, and
                    // with an unchanged signature only the mail is posted.
                    if (code == ResponseError.ERROR_BALANCE_CACHED)
                    {
                        IsActual = true;
                        OnSuccessUpdateData(_balance);
                    }
                    else
                    {
                        OnErrorMessage(status, code, msg);
                    }
                });
        }

        /// <summary>
        /// Requests a specific balance version, with both callbacks wrapped in the returned
        /// holder's SafeDeliver. IsActual is set false here and is not set true again by this
        /// method.
        /// </summary>
        public Holder GetBalanceByVersion(string version, Action onSuccess, ErrorCallback onError)
        {
            IsActual = false;
            var outerHolder = new SimpleHolder();

            RestApiClient.ServerBalanceResource.GetVersion(
                version,
                (message) =>
                {
                    outerHolder.SafeDeliver(() =>
                    {
                        OnSuccessUpdateData(message);
                        onSuccess.SafeInvoke();
                    });
                },
                (status, code, msg) =>
                {
                    outerHolder.SafeDeliver(() =>
                    {
                        if (code == ResponseError.ERROR_BALANCE_CACHED)
                        {
                            OnSuccessUpdateData(_balance);
                        }
                        else
                        {
                            OnErrorMessage(status, code, msg);
                        }
                        // onError runs for every error code, including the cached case handled
                        // above.
                        onError.SafeInvoke(status, code, msg);
                    });
                });

            return outerHolder;
        }

        public MechBalance GetMechData(string typeId, int level, int rank)
        {
            if(!IsServiceEnabled)
                return null;
            if (_balance == null || _balance.Data == null || _balance.Data.Mechs == null || _balance.Data.Mechs.Count == 0)
                return null;

            // Returns the first entry whose type id, level and rank all match, or null. This
            // lookup checks only the mech list, while the others also require equipment entries
            // via IsBalanceValid.
            var mechData = _balance.Data.Mechs.Find(t => t != null && typeId.Equals(t.TypeId) && level.Equals(t.Level) && rank.Equals(t.Rank));
            return mechData;
        }

        public EquipBalance GetEquipData(string typeId, int level, int rank)
        {
            if(!IsServiceEnabled)
                return null;
            if (!IsBalanceValid())
                return null;

            var equipBalance = _balance.Data.Equips.Find(t => t != null && typeId.Equals(t.TypeId) && level.Equals(t.Level) && rank.Equals(t.Rank));
            return equipBalance;
        }

        public List<MechBalance> GetMechDataByPredicate(Predicate<MechBalance> condition)
        {
            if(!IsServiceEnabled)
                return null;
            if (!IsBalanceValid())
                return null;

            return _balance.Data.Mechs.FindAll(condition);
        }

        public List<EquipBalance> GetEquipDataByPredicate(Predicate<EquipBalance> condition)
        {
            if(!IsServiceEnabled)
                return null;
            if (!IsBalanceValid())
                return null;

            return _balance.Data.Equips.FindAll(condition);
        }

        /// <summary>
        /// Splits an id of the form type#level#rank; missing or non-numeric parts default to 1. For
        /// example, "Foo#3" gives Foo, 3, 1 and "Foo#x#2" gives Foo, 1, 2. Parts after the third
        /// are ignored.
        /// </summary>
        public static void ParseComplexId(string mechId, out string classId, out int level, out int rank)
        {
            level = 1;
            rank = 1;
            var splittedId = mechId.Split('#');
            classId = splittedId[0];
            if (splittedId.Length >= 2)
            {
                if (!Int32.TryParse(splittedId[1], out level))
                {
                    level = 1;
                }
            }
            if (splittedId.Length >= 3)
            {
                if (!Int32.TryParse(splittedId[2], out rank))
                {
                    rank = 1;
                }
            }
        }

        public static string ConstructComplexId(string typeId, int level, int rank)
        {
            // Inverse of ParseComplexId, with values below 1 raised to 1, so Foo, 0, 4 gives
            // "Foo#1#4".
            return string.Format("{0}#{1}#{2}", typeId, level >= 1 ? level : 1, rank >= 1 ? rank : 1);
        }

        private void OnSuccessUpdateData(BalanceMessage message)
        {
            // Data is replaced and saved only when the signature differs from the held version and
            // the message has data; the mail is posted either way.
            if (!message.Signature.Equals(_version) 
                && message.Data != null)
            { 
                _balance = message;
                _version = message.Signature;
                Save(_balance);
            }
            Game.Mail.MailMessenger.AddMessageToInbox(new ServerBalanceChangedMail());
        }

        private void OnErrorMessage(int errCode, ResponseError error, ErrorMessage emsg)
        {
            AnalyticsUtils.TrackBalanceLoadFailed(error.ToString());
            Game.Mail.MailMessenger.AddMessageToInbox(new ServerBalanceChangedMail());
        }

        /// <summary>
        /// Reads the cached balance and drops the cache entry if it does not deserialize or if its
        /// re-serialized hash differs from the stored hash. Otherwise it applies the balance as if
        /// it had been fetched.
        /// </summary>
        private void Load()
        {
            string cachedContent = ApplicationContext.CacheOnDiskService.Load(BalanceOnDiskKey);

            if (cachedContent == null) {
                return;
            }

            var cachedContentObj = AbstractResource.Deserialize<BalanceMessage>(cachedContent);

            if (!( cachedContentObj is BalanceMessage)) {
                ApplicationContext.CacheOnDiskService.Clear(BalanceOnDiskKey);
                return;
            }

            var cachedContentObjStr  = AbstractResource.Serialize(cachedContentObj);
            var dataHash = Game.Utils.CacheOnDiskService.CalculateHash(cachedContentObjStr);
            var savedHash = ApplicationContext.CacheOnDiskService.GetHash(BalanceOnDiskKey);

            if (!savedHash.Equals(dataHash)) {
                ApplicationContext.CacheOnDiskService.Clear(BalanceOnDiskKey);
                return;
            }

            var message = (BalanceMessage)cachedContentObj;
            OnSuccessUpdateData(message);

        }

        private void Save(BalanceMessage message)
        {
            string version = ApplicationContext.CacheOnDiskService.GetVersion(BalanceOnDiskKey);

            // Skips the write when the cache already holds this signature.
            if (message.Signature.Equals(version))
            {
                return;
            }

            string data = AbstractResource.Serialize(message);
            ApplicationContext.CacheOnDiskService.Save(BalanceOnDiskKey, message.Signature, data);
        }

        /// <summary>
        /// Requires both the mech list and the equipment list to be present and non-empty.
        /// </summary>
        private bool IsBalanceValid()
        {
            return !(_balance == null
                || _balance.Data == null
                || _balance.Data.Mechs == null
                || _balance.Data.Mechs.Count == 0
                || _balance.Data.Equips == null 
                || _balance.Data.Equips.Count == 0);
        }

        /// <summary>
        /// Clears the in-memory data only; the disk cache entry is kept.
        /// </summary>
        private void Reset()
        {
            _version = null;
            _balance = null;
        }
    }
}
