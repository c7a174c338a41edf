/*
 * Carries one ID, optionally with a source UI string. getMessage builds both in one call.
 */
namespace BattleMechs.Client.Message
{
    public class BeanWithId
    {
        public string sourceUI;

        /// <summary>
        /// Uses the parameterless constructor and an object initializer, so sourceUI is set
        /// alongside id.
        /// </summary>
        public static BeanWithId getMessage(string id, string sourceUI)
        {
            return new BeanWithId { id = id, sourceUI = sourceUI };
        }

        public string id;

        public BeanWithId()
        {
        }

        public BeanWithId(string id)
        {
            this.id = id;
        }
    }
}
