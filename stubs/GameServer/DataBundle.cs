// Stand-in for the game's data build: packs the tables of data/ into Data.unity3d in the stand-in bundle format.
using System.IO;
using System.IO.Compression;

/// <summary>
/// Data.unity3d as the stand-in engine reads it: a zip archive with one entry a table, named as
/// DataSet loads it (config_card, script, ...), holding the table's JSON text.
/// </summary>
public static class DataBundle
{
    public static void Pack(string dataDir, string file)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
        File.Delete(file);
        using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
        {
            foreach (string table in Directory.GetFiles(dataDir, "*.json"))
            {
                zip.CreateEntryFromFile(table, Path.GetFileNameWithoutExtension(table));
            }
        }
    }

    public static long Crc32(byte[] data)
    {
        uint crc = 0xFFFFFFFF;
        foreach (byte b in data)
        {
            crc ^= b;
            for (int i = 0; i < 8; i++)
            {
                crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
        }
        return ~crc;
    }
}
