/*
 * Registers a one-argument scalar SQL function named SHA1 with the Mono SQLite provider, which
 * hashes a blob or a UTF-8 encoded string and returns the digest as lowercase hex text.
 */
using System.Security.Cryptography;
using System.Text;
using Mono.Data.Sqlite;

namespace RalnoRa.Data
{
    [SqliteFunction(Name = "SHA1", FuncType = FunctionType.Scalar, Arguments = 1)]
    public class Sha1 : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            // convert input to a byte array
            var data = args[0] as byte[];
            if (data == null)
            {
                // try to convert from a string
                var str = args[0] as string;
                if (str != null)
                {
                    data = Encoding.UTF8.GetBytes(str);
                }
            }

            // Any other argument type, such as an integer or SQL NULL, yields NULL.
            if (data == null)
            {
                return null;
            }

            // create hash
            var res = string.Empty;
            foreach (var x in SHA1.Create().ComputeHash(data))
            {
                // Each byte becomes two hex digits, so the 20-byte digest gives a 40-character
                // string.
                res += string.Format("{0:x2}", x);
            }

            return res;
        }
    }
}
