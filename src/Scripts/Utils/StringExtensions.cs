/*
 * Cuts a substring safely: null or empty input and an out-of-range start index all yield an empty
 * string.
 */
namespace Scripts.Utils {
    public static class StringExtensions {
        public static string SafeSubstring(this string target, int index, int length, string cutPostfix = "") {
            if(target.IsNullOrEmpty())
                return string.Empty;

            if(index >= 0 && index < target.Length) {
                // The postfix is added only when text remains after the cut: ("abcdef", 1, 3,
                // "...") gives "bcd...", while ("abcdef", 2, 4) reaches the end and gives "cdef".
                bool isFull = index + length < target.Length;
                var result = target.Substring(index, isFull ? length : target.Length - index);
                return isFull ? result + cutPostfix : result;
            }

            return string.Empty;
        }
    }
}
