/*
 * Calls the buff shop endpoints and returns promises instead of taking callbacks. Every call here
 * is a POST, and calls without arguments send a new empty object as the body.
 */
using RSG;
using RestClient;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Buff;

namespace BattleMechs.Client
{
    public class BuffShopResource : PromiseResource, IBuffShopResource
    {
        public BuffShopResource() : base("buff")
        {
        }

        public IPromise<BuffsInfoMessage> All()
        {
            return DoPost<BuffsInfoMessage>("shop", new object());
        }

        public IPromise<PlayerBuffInfoMessage> Status()
        {
            return DoPost<PlayerBuffInfoMessage>("get", new object());
        }

        public IPromise<PlayerBuffInfoMessage> Activate(string buffId)
        {
            // The buff id travels in a BeanWithId. This call passes BuffActivateConflictMessage as
            // a second type argument to DoPost, which no other call here does.
            var beanWithId = new BeanWithId();
            beanWithId.id = buffId;
            return DoPost<PlayerBuffInfoMessage, BuffActivateConflictMessage>("activate", beanWithId);
        }

        public IPromise<PlayerBuffInfoMessage> Replace(string active, string conflict)
        {
            // Both ids go into one BuffReplaceMessage, with the active id first and the
            // conflicting id second.
            return DoPost<PlayerBuffInfoMessage>("replace", new BuffReplaceMessage(active, conflict));
        }

        public IPromise<PlayerBuffInfoMessage> DisableAll()
        {
            return DoPost<PlayerBuffInfoMessage>("disable/all", new object());
        }
    }
}
