/*
 * Keeps the client's happenings and festival infos in step with the server. Player init and
 * level-up rebuild happenings from garage badge settings cached on the player.
 * RequireFetchHappenings first fetches fresh settings, stores them on the player, then rebuilds.
 * RequireFetchFestivalInfos fetches festival messages and turns them into fresh FestivalInfo
 * objects. A rebuild reuses existing happenings whose Id is still listed, creates the rest through
 * the factory by preset, disposes the ones that dropped out, and posts HappeningsUpdatedMessage.
 * The public getters look up the current list by entry point, preset mask, id or active state.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha;
using MVCS.Services.Happenings.Containers;
using MVCS.Services.Player;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Scripts.Utils;
using Zenject;
using StrangePlayerService = MVCS.Services.Player.PlayerService;
using Game.Mail;
using System.Collections.Generic;
using BattleMechs.Client.Message.Festival;
namespace MVCS.Services.Happenings
{
    public class HappeningService : IHappeningService, IInitializable, IDisposable, IMailSubscriber<PlayerGarageMessageUpdated>
    {
        [Inject]
        private StrangePlayerService.Inited _onPlayerInited;
        [Inject]
        private StrangePlayerService.LevelUp _onPlayerLevelUp;
        [Inject]
        private RequireFetchHappenings _requireFetchHappenings;
        [Inject]
        private RequireFetchFestivalInfos _requireFetchFestivalInfos;
        [Inject]
        private IHappeningPopupNotificationService _notifications;
        [Inject]
        private IGachaResource _gachaResource;
        [Inject]
        private IPlayerService _player;
        [Inject]
        private HappeningFactory _factory;
        /// <summary>
        /// Rebuilt by UpdateHappenings; an instance survives a rebuild for as long as its Id keeps
        /// appearing in the badge settings.
        /// </summary>
        private readonly List<IHappening> _happenings = new List<IHappening>();
        private readonly List<FestivalInfo> _festivalInfos = new List<FestivalInfo>();
        private DisposableCollection _disposer = new DisposableCollection();
        /// <summary>
        /// Every subscription is added to _disposer so that Dispose removes them all together.
        /// </summary>
        public void Initialize() {
            _disposer += _onPlayerInited.MapListener(UpdateHappenings);
            _disposer += _onPlayerLevelUp.MapListener(UpdateHappenings);
            _disposer += _requireFetchHappenings.MapListener(FetchHappeningsSettingsHandler);
            _disposer += _requireFetchFestivalInfos.MapListener(FetchFestivalInfosHandler);
            _disposer += MailMessenger.SubscribeAsDisposable(this);
            // If the player has already loaded, the Inited signal has already passed, so both
            // updates run right away.
            _player.IsLoaded.May(UpdateHappenings);
            _player.IsLoaded.May(FetchFestivalInfosHandler);
        }
        public void Dispose() {
            _disposer.Dispose();
            // Also releases every happening and festival info still held.
            _happenings.ForEach(x => x.Dispose());
            _festivalInfos.ForEach(x => x.Dispose());
        }

        /// <summary>
        /// Linear scan that returns the first happening with that entry point, or null.
        /// </summary>
        public IHappening GetByEntryPoint(string entryPoint) {
            foreach (var happening in _happenings) {
                if (happening.Settings.EntryPoint == entryPoint)
                    return happening;
            }
            return null;
        }
        public T GetHappeningByPreset<T>(HappeningPreset.Type type) where T : class, IHappening {
            return GetHappeningByPreset<T>(_happenings, type);
        }
        public T GetActiveHappeningByPreset<T>(HappeningPreset.Type type) where T : class, IHappening {
            // Filters to active happenings first, then applies the same mask test.
            return GetHappeningByPreset<T>(_happenings.Filter(x => x.IsActive()), type);
        }
        public T GetHappeningById<T>(string happeningId) where T : class, IHappening {
            // The as cast gives null when the happening with that Id is not a T.
            return _happenings.Find(x => x.Settings.Id == happeningId) as T;
        }
        public FestivalInfo GetFestivalInfoById(string festivalId) {
            return _festivalInfos.Find(x => string.Equals(x.Settings.Id.id, festivalId));
        }
        /// <summary>
        /// Returns the preset of each active happening, each preset only once.
        /// </summary>
        public HashSet<HappeningPreset.Type> GetActiveTypes()
        {
            var activeTypes = new HashSet<HappeningPreset.Type>();
            foreach (var happening in _happenings)
            {
                var eventType = happening.Settings.PresetType;
                if (!happening.IsActive() || activeTypes.Contains(eventType))
                {
                    continue;
                }
                activeTypes.Add(eventType);
            }
            return activeTypes;
        }
        /// <summary>
        /// Returns the first happening whose preset shares a bit with the mask; for example, the
        /// mask Permanent | Lottery matches a Lottery happening. If that first match is not a T,
        /// null is returned without looking further.
        /// </summary>
        private T GetHappeningByPreset<T>(IList<IHappening> happenings, HappeningPreset.Type type) where T : class, IHappening {
            foreach (var eventInfo in happenings) {
                if ((type & eventInfo.Settings.PresetType) != 0)
                    return eventInfo as T;
            }
            return null;
        }
        private void FetchHappeningsSettingsHandler()
        {
            _gachaResource.GetHappeningSettings()
                          .Done(HappeningsUpdatedHandler);
        }
        private void FetchFestivalInfosHandler()
        {
            _gachaResource.GetFestivalInfoMessage()
                          .Done(FestivalInfosUpdatedHandler);
        }
        /// <summary>
        /// The raw messages are kept on the player so that MailReceived can rebuild from them later
        /// without a request.
        /// </summary>
        private void FestivalInfosUpdatedHandler(List<FestivalInfoMessage> festivalInfos)
        {
            _player.FestivalInfos = festivalInfos;
            List<FestivalInfo> newFestivalInfos = new List<FestivalInfo>();
            foreach (FestivalInfoMessage serverMessage in festivalInfos)
            {
                FestivalInfo festivalInfo = new FestivalInfo();
                festivalInfo.Apply(serverMessage);
                newFestivalInfos.Add(festivalInfo);
            }
            // Old infos are disposed only after the replacements have been built.
            _festivalInfos.ForEach(f => f.Dispose());
            _festivalInfos.Clear();
            _festivalInfos.AddRange(newFestivalInfos);
            // Runs after the list is swapped, so the popup checks see the new festival infos.
            _notifications.TryShowPopups();
        }
        private void HappeningsUpdatedHandler(GarageBadgesSettings happeningViewSettings)
        {
            // Cached on the player so that later init or level-up rebuilds reuse these settings
            // without fetching again.
            _player.CustomParams.GarageBadgesSettings = happeningViewSettings;
            UpdateHappenings();
        }
        private void UpdateHappenings()
        {
            GarageBadgesSettings garageBadgesSettings = _player.CustomParams.GarageBadgesSettings;
            List<IHappening> newHappenings = new List<IHappening>();
            // Missing settings give an empty list, so the rebuild clears every happening.
            List<GarageBadgeMessage> badgeMessages = garageBadgesSettings.May(x => x.GarageBadgeMessages) ?? new Collection<GarageBadgeMessage>();
            foreach (GarageBadgeMessage eventInfo in badgeMessages)
            {
                IHappening happening = RequireHappening(eventInfo);
                if (happening != null)
                {
                    happening.Apply(eventInfo);
                    // Taking a reused instance out of the old list keeps it from being disposed
                    // below.
                    _happenings.Remove(happening);
                    newHappenings.Add(happening);
                }
            }
            // What remains are happenings the server no longer lists.
            _happenings.Foreach(x => x.Dispose());
            _happenings.Clear();
            _happenings.AddRange(newHappenings);
            MailMessenger.AddMessageToInbox(new HappeningsUpdatedMessage());
        }
        private IHappening RequireHappening(GarageBadgeMessage eventInfo)
        {
            // Matching by Id lets a happening keep its state across updates.
            IHappening happening = _happenings.Find(x => x.Settings.Id == eventInfo.Id);
            return happening ?? CreateHappening(eventInfo);
        }
        private IHappening CreateHappening(GarageBadgeMessage eventInfo)
        {
            // Unknown preset strings become None; if the factory returns null, the caller skips
            // that badge.
            var happeningType = HappeningPreset.FromString(eventInfo.GachaPresetType);
            var happening = _factory.Create(happeningType);
            return happening;
        }
        public void MailReceived(PlayerGarageMessageUpdated message)
        {
            // Rebuilds festival infos from the cached messages, with no network request.
            FestivalInfosUpdatedHandler(_player.FestivalInfos);
        }
    }
}
