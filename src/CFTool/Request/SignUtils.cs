/*
 * Hashes text as UTF-8 with MD5 and writes the 16 bytes as 32 uppercase hex digits, the form that
 * MakeSign produces and CheckSign compares.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace CFTool.Request
{
    public static class SignUtils
    {
        //UTF-8 的 MD5，大写十六进制
        public static string GetMD5(string str)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(str)).Select(b => b.ToString("X2")));
            }
        }
    }
}
