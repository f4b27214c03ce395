using System.Security.Cryptography;
using System.Text;

public class Md5
{
    // Lowercase hex MD5 of the string's UTF-8 bytes.
    public static string Md5Sum(string strToEncrypt)
    {
        byte[] hashBytes = MD5.HashData(Encoding.UTF8.GetBytes(strToEncrypt));
        return System.Convert.ToHexString(hashBytes).ToLowerInvariant();
    }
}
