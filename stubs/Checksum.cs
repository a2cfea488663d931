// Stand-in for the payment gateway's checksum library, which no package registry serves:
// generateSignature signs the request body with the merchant key (HMAC-SHA256, Base64).
using System;
using System.Security.Cryptography;
using System.Text;

namespace Paytm
{
    public class Checksum
    {
        public static string generateSignature(string body, string key)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(body)));
            }
        }
    }
}
