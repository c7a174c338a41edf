/*
 * A StringWriter that reports UTF-8 as its Encoding, instead of StringWriter's default UTF-16.
 */
using System.IO;
using System.Text;

namespace BattleMechs.Client {
    public class Utf8StringWriter: StringWriter {
        public override Encoding Encoding => Encoding.UTF8;
    }
}
