/*
 * Mail message carrying the spawn panel and actor state flags that MatchCurrencyStateManager posts
 * to HUD elements. It is stored as an immediate notification, with an identifier generated from
 * the type's name.
 */
using Game.Mail;
using UI.Battle.Resurrection;

public class MatchCurrencyStateChangedMailMessage : MailMessage
{
    public MatchCurrencyStateChangedMailMessage(MatchSpawnPanelState panelState, MatchActorState actorState)
        : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(MatchCurrencyStateChangedMailMessage).ToString()))
    {
        ActorState = actorState;
        PanelState = panelState;
    }

    public MatchActorState ActorState { get; private set; }

    public MatchSpawnPanelState PanelState { get; private set; }
}
