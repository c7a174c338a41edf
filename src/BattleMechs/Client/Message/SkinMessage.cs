/*
 * Skin request: mech id, skin, an activate flag and analytics.
 */
namespace BattleMechs.Client.Message
{
    public class SkinMessage
    {
        public bool activate;
        public AnalyticBundle analyticBundle;
        public string id;
        public string skin;
    }
}
