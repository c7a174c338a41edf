/*
 * Holds a player's received buff list and formats it for analytics as slash-separated Kind:Total
 * pairs.
 */
using System.Text;
using BattleMechs.Client.Message.Buff;

namespace Game.Match.Services.Models
{
    public class BuffsCollectionModel
    {
        public ClientBuffInfo[] Buffs;
    
        public string GetBuffsForAnalytics()
        {
            if (Buffs == null || Buffs.Length <= 0)
            {
                return string.Empty;
            }

            var builder = new StringBuilder(Buffs.Length * 2);
            // Empty before the first pair and "/" after it, so buffs A with 3 and B with 1 give
            // "A:3/B:1".
            var delimiter = string.Empty;
            foreach (var buff in Buffs)
            {
                builder.AppendFormat("{0}{1}:{2}", delimiter, buff.Kind.ToString(), buff.Total);            
                delimiter = "/";
            }

            return builder.ToString();
        }
    }
}
