/*
 * Builds an MD5-based text key for a mech. It joins the mech id, skin id and a string made from
 * every slot's key and item type id. GetMechHash chains GetSlotsAsString into GetHash, and the
 * result depends on the order of the slots in the list.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Game.Core
{
    public static class MechHashUtils
    {
        /// <summary>
        /// This function generates full mech hash from player master data. Used when loading
        /// mech prefabs in prefab catalog service
        /// </summary>
        public static string GetMechHash(string id, int level, int rank, string skinId, List<BattleMechs.Client.Message.SlotsKeyValuePair> slots)
        {
            string data = id + skinId + GetSlotsAsString(slots);
            return GetHash(data);
        }

        /// <summary>
        /// Appends key then typeId for each slot with no separator. The same slots in another order
        /// give a different string and so a different hash.
        /// </summary>
        public static string GetSlotsAsString(List<BattleMechs.Client.Message.SlotsKeyValuePair> slots)
        {
            string preHash = string.Empty;

            foreach (var pair in slots)
            {
                preHash += String.Format("{0}{1}", pair.key, pair.value.typeId);
            }

            return preHash;
        }

        public static string GetHash(string data)
        {
            var md5 = MD5.Create();
            // ASCII encoding turns every non-ASCII character into '?', so inputs that differ only
            // in such characters hash the same.
            byte[] inputBytes = Encoding.ASCII.GetBytes(data);
            byte[] outputBytes = md5.ComputeHash(inputBytes);

            // BitConverter renders the 16 digest bytes as 16 uppercase hex pairs joined by
            // hyphens, a 47-character string.
            return BitConverter.ToString(outputBytes);
        }

    }
}
