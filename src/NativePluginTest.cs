/*
 * Round-trips a fixed string through the native EncryptionLib encrypt and decrypt functions. It
 * logs the cipher and decrypted bytes in hex, then both texts for comparison.
 */
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

public class NativePluginTest : MonoBehaviour
{
    [DllImport("EncryptionLib", CallingConvention = CallingConvention.Cdecl)]
    public static extern void encryptHexData(byte[] input, byte[] output, int len, string key);

    [DllImport("EncryptionLib", CallingConvention = CallingConvention.Cdecl)]
    public static extern void decryptHexData(byte[] input, byte[] output, int len, string key);

    void Start()
    {
        string data = "Hello Unity Native!";
        string key = "MySecret123";

        byte[] inputBytes = Encoding.UTF8.GetBytes(data);
        // Both output buffers have the input's length, and the native calls receive that length
        // and write into these caller-owned arrays.
        byte[] encrypted = new byte[inputBytes.Length];
        byte[] decrypted = new byte[inputBytes.Length];

        // 加密
        encryptHexData(inputBytes, encrypted, inputBytes.Length, key);
        // 解密
        decryptHexData(encrypted, decrypted, inputBytes.Length, key);

        Debug.Log(BytesToHexCustom(encrypted, true));
        Debug.Log(BytesToHexCustom(decrypted, true));

        string result = Encoding.UTF8.GetString(decrypted);
        Debug.Log($"原文: {data}");
        Debug.Log($"解密后: {result}");
    }

    /// <summary>
    /// Each byte becomes two uppercase hex digits, with a space after each when asked and the
    /// trailing space trimmed; e.g. {0x0A, 0xFF} gives "0A FF", and an empty array gives an empty
    /// string.
    /// </summary>
    public static string BytesToHexCustom(byte[] data, bool withSpaces = false)
    {
        StringBuilder sb = new StringBuilder(data.Length * 2);
        foreach (byte b in data)
        {
            sb.AppendFormat("{0:X2}", b);
            if (withSpaces)
                sb.Append(" ");
        }

        return sb.ToString().TrimEnd(); // 去掉结尾空格
    }
}
