/*
 * Gives the MD5 hash of a string's UTF-8 bytes as 32 lowercase hex digits.
 */
using System.Text;

public class MD5
{
    public static string CalculateMD5Hash(string input)
    {
        byte[] hash = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(input));
        return System.Convert.ToHexStringLower(hash);
    }
}
