/*
 * Wraps a single long value. Both constructors are declared, so either form of creation works.
 */
namespace BattleMechs.Client.Message
{
    public class BeanWithLong
    {
        public long value;
        
        public BeanWithLong()
        {
        }
        
        public BeanWithLong(long value)
        {
            this.value = value;
        }
    }
}
