/*
 * Carries a purchase receipt and a battle id; the two-argument constructor takes the receipt
 * first, and the empty one leaves both fields null.
 */
namespace BattleMechs.Client.Message
{
    public class VerifyPremium
    {
        public string battleId;
        public string receipt;
        
        public VerifyPremium()
        {
        }
        
        public VerifyPremium(string receipt, string battleId)
        {
            this.receipt = receipt;
            this.battleId = battleId;
        }
    }
}
