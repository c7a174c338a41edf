/*
 * Wraps a single name string. Both constructors are declared, so either form of creation works.
 */
namespace BattleMechs.Client.Message
{
    public class BeanWithName
    {
        public string name;
        
        public BeanWithName()
        {
        }
        
        public BeanWithName(string name)
        {
            this.name = name;
        }
    }
}
