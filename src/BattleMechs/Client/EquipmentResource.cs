/*
 * Client calls for a player's equipment items: adding, fetching, fitting them into and out of mech
 * slots, upgrading and selling. Each method builds a message or id wrapper and hands it, with a
 * relative action name, to the AbstractResource DoPost or DoGet helpers. Results and errors come
 * back through the callbacks and the returned Holder.
 */
namespace BattleMechs.Client
{
	using System;
	using BattleMechs.Client.Api.V1.Duels;
	using BattleMechs.Client.Message;
	using global::Game.Core;
	using RestClient;
	using RSG;
	using RSG.Promises;
    using UnityEngine;

    public class EquipmentResource : AbstractResource
    {
        public EquipmentResource()
            : base("equipment")
        {
        }

        /// <summary>
        /// The message both creates the item and fits it into slotNumber of the given mech in one
        /// request.
        /// </summary>
        public Holder Add(string equipmentTypeId, string mechId, int slotNumber, string source, Action<string> action, ErrorCallback onError)
        {
            var message = new AddAndEquipMessage(equipmentTypeId, mechId, slotNumber);

            // An analytics bundle is attached only when a non-empty source is given. A null or ""
            // source leaves the field unset.
            if (!string.IsNullOrEmpty(source))
            {
                message.analyticBundle = new AnalyticBundle(source);
            }

            // The server answers with a BeanWithId, and only its id string is passed on to the
            // caller's action.
            return DoPost<BeanWithId>("add", message, delegate(BeanWithId bean)
            {
                action(bean.id);
            }, onError);
        }

        /// <summary>
        /// Remove, UnEquip and Sell all wrap the single id in a BeanWithId, and they differ only in
        /// the action name and response type.
        /// </summary>
        public Holder Remove(string equipmentId, Action action, ErrorCallback onError)
        {
            return DoPost("remove", new BeanWithId(equipmentId), action, onError);
        }

        /// <summary>
        /// Get passes the equipment id as an extra DoGet argument, while GetAll takes no id and
        /// returns a Collection of Equipment.
        /// </summary>
        public Holder Get(string equipmentId, Action<Equipment> action, ErrorCallback onError)
        {
            return DoGet("get", equipmentId, action, onError);
        }

        public Holder GetAll(Action<Collection<Equipment>> action, ErrorCallback onError)
        {
            return DoGet("all", action, onError);
        }

        public Holder Equip(string equipmentId, string mechId, int slotNumber, Action action, ErrorCallback onError)
        {
            return DoPost("equip", new EquipEquipmentMessage(equipmentId, mechId, slotNumber), action, onError);
        }

        public Holder UnEquip(string equipmentId, Action action, ErrorCallback onError)
        {
            return DoPost("unequip", new BeanWithId(equipmentId), action, onError);
        }

        /// <summary>
        /// All three upgrade calls build the same IdWithType message from id, type, level and
        /// source UI. The plain upgrade returns an UpgradeResponse, while skip and fast upgrade
        /// return an UpgradeEndResponse.
        /// </summary>
        public Holder Upgrade(string id, string typeId, int level, string sourceUI, Action<UpgradeResponse> action, ErrorCallback onError)
        {
            return DoPost("upgrade2", IdWithType.getMessage(id, typeId, level, sourceUI), action, onError);
        }

        public Holder SkipUpgrade(string id, string typeId, int level, string sourceUI, Action<UpgradeEndResponse> action, ErrorCallback onError)
        {
            return DoPost("skipupgrade2", IdWithType.getMessage(id, typeId, level, sourceUI), action, onError);
        }

        public Holder FastUpgrade(string id, string typeId, int level, string sourceUI, Action<UpgradeEndResponse> action, ErrorCallback onError)
        {
            return DoPost("fastupgrade2", IdWithType.getMessage(id, typeId, level, sourceUI), action, onError);
        }

        public Holder Sell(string id, Action<SellResponse> action, ErrorCallback onError)
        {
            return DoPost("sell", new BeanWithId(id), action, onError);
        }

        public Holder UpgradeByVideo(string equipmentId, VideoAdInGame placement, Action<UpgradeResponse> action, ErrorCallback onError)
        {
            // The placement is sent as its ToString form inside a VideoAdWatchedMessage, with the
            // equipment id in the id field.
            var video = new VideoAdWatchedMessage { id = equipmentId, Placement = placement.ToString() };
            return DoPost("upgrade/by-video", video, action, onError);
        }

    }


}
