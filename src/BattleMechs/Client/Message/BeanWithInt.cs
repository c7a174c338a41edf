/*
 * Wraps one integer with an analytics bundle. The value constructor leaves analyticBundle null.
 */
namespace BattleMechs.Client.Message
{
    public class BeanWithInt
    {
        public AnalyticBundle analyticBundle;
        public int value;
        
        public BeanWithInt()
        {
        }
        
        public BeanWithInt(int value)
        {
            this.value = value;
        }
    }
}
