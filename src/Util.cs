/*
 * Static client helpers: JSON conversion through fastJSON, UTF-8 and Base64 text, GZip packing of
 * strings, grade colours as NGUI hex codes or Unity colours, signed number text, and a depth-first
 * search for a named transform.
 */
using UnityEngine;
using System.IO;
using System.IO.Compression;
using System.Text;

public static class Util
{
    // NGUI colour codes of the grades C, B, A, S, SS, SSS, 4S, 5S and max (config_card.quality).
    static readonly string[] qualityColors = { "ffffff", "00ff00", "0096ff", "c800ff", "ff9600", "ff0000", "ffff00", "ff00ff", "00ffff" };

    public static T ToObject<T>(string json)
    {
        return fastJSON.JSON.ToObject<T>(json);
    }

    public static string ToString(object obj)
    {
        return fastJSON.JSON.ToJSON(obj);
    }

    public static byte[] ToBytes(object obj)
    {
        return Encoding.UTF8.GetBytes(ToString(obj));
    }

    public static string bytesToString(this byte[] data)
    {
        return Encoding.UTF8.GetString(data);
    }

    public static string Encode(string s)
    {
        return System.Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
    }

    public static string Decode(string s)
    {
        return Encoding.UTF8.GetString(System.Convert.FromBase64String(s));
    }

    public static byte[] Compress(string s)
    {
        MemoryStream ms = new MemoryStream();
        using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress))
        {
            byte[] data = Encoding.UTF8.GetBytes(s);
            gz.Write(data, 0, data.Length);
        }
        // ToArray is read after the using block because only disposing the GZipStream writes its
        // last block and trailer. MemoryStream.ToArray still works once the stream is closed.
        return ms.ToArray();
    }

    public static string Decompress(byte[] b)
    {
        // The inverse of Compress. Bytes that are not GZip data make the read throw.
        using (GZipStream gz = new GZipStream(new MemoryStream(b), CompressionMode.Decompress))
        using (StreamReader reader = new StreamReader(gz, Encoding.UTF8))
        {
            return reader.ReadToEnd();
        }
    }

    public static string quality_color_string(int quality)
    {
        // quality indexes the table directly, so only 0 to 8 are valid; any other value throws
        // IndexOutOfRangeException.
        return qualityColors[quality];
    }

    public static Color quality_color(int quality)
    {
        // Parses the hex code in base 16 and splits it into 8-bit channels. For example "0096ff"
        // gives r = 0, g = 150/255 ≈ 0.59 and b = 1, with alpha 1.
        int c = System.Convert.ToInt32(qualityColors[quality], 16);
        return new Color(((c >> 16) & 255) / 255f, ((c >> 8) & 255) / 255f, (c & 255) / 255f);
    }

    public static string toSignedString(float v)
    {
        // Only positive values gain a "+": 5 gives "+5", -2 gives "-2" and 0 gives "0".
        return v > 0 ? "+" + v : v.ToString();
    }

    public static Transform FindSkeletonInChildren(Transform root, string name)
    {
        // Depth-first and pre-order: each child is compared before its own subtree, and the first
        // match wins. The root itself is never compared.
        for (int i = 0; i < root.childCount; i++)
        {
            Transform child = root.GetChild(i);
            if (child.name == name)
                return child;
            Transform found = FindSkeletonInChildren(child, name);
            if (found != null)
                return found;
        }
        return null;
    }
}
