/*
 * Before activation, passes the payload's player id, and the player store when present, to each
 * profile part.
 */
namespace GameUI
{
    public class ProfileScreen : UIScreen
    {
        public override void Activate()
        {
            _childParts.ForEach(part =>
            {
                if (part is ProfileScreenPart)
                {
                    // "player_id" is read without a check, so the payload must contain it; when
                    // "player_store" is absent, null is passed.
                    string playerStore = Payload.ContainsKey("player_store") ? Payload["player_store"] : null;
                    (part as ProfileScreenPart).SetPayload(Payload["player_id"], playerStore);
                }
            });

            base.Activate();
        }
    }
}
