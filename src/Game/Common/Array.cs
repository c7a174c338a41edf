/*
 * Shares one zero-length array per element type instead of allocating new ones.
 */
namespace Game.Common
{
    public static class Array<T>
    {
        public static T[] empty
        {
            get { return _empty; }
        }

        private static T[] _empty = new T[0];
    }
}
