using System.Security.Cryptography;
using System.Text;

public static class CryptographyHelper
{
    // MD5 of the UTF-8 text as lower-case hex (as PHP md5() gives it)
    public static string CalculateMd5Hash(string input)
    {
        byte[] hash;
        using (MD5 md5 = MD5.Create())
            hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
        StringBuilder builder = new StringBuilder(hash.Length * 2);
        for (int i = 0; i < hash.Length; i++)
            builder.Append(hash[i].ToString("x2"));
        return builder.ToString();
    }
}
