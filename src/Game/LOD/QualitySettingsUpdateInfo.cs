/*
 * Turns a server reply into an action that QualitySourcesContainer.SetupSource follows.
 */
using BattleMechs.Client.Message;

namespace Game.LOD
{
    public class QualitySettingsUpdateInfo
    {
        public enum UpdateAction
        {
            Skip,
            DiscardCache,
            UseNewCache,
            ForceCache,
            ForceEmbedded,
        }
        
        public QualitySettingsUpdateInfo(UpdateAction code, string contents)
        {
            Code = code;
            Contents = contents;
        }

        /// <summary>
        /// CLIENT_HASH_EXPIRED maps to DiscardCache and any other error to Skip; with no error,
        /// non-empty contents map to UseNewCache and empty contents to Skip. ForceCache and
        /// ForceEmbedded are produced only through the constructor.
        /// </summary>
        public static QualitySettingsUpdateInfo Create(ResponseError? errorCode, string contents)
        {
            UpdateAction code;
            if (errorCode.HasValue)
            {
                switch (errorCode.Value)
                {
                    case ResponseError.CLIENT_SECRET_USELESS:
                        code = UpdateAction.Skip;
                        break;
                    case ResponseError.CLIENT_HASH_EXPIRED:
                        code = UpdateAction.DiscardCache;    
                        break;
                    default:
                        code = UpdateAction.Skip;
                        break;
                }
            }
            else if (!string.IsNullOrEmpty(contents))
            {
                code = UpdateAction.UseNewCache;    
            }
            else
            {
                code = UpdateAction.Skip;   
            }
            return new QualitySettingsUpdateInfo(code, contents);   
        }
        
        public UpdateAction Code { get; private set; }
        public string Contents { get; private set; }
    }
}
