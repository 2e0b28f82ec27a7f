/*
 * Writes ZIP archives from name and content pairs and reads them back into a name-to-text map, all
 * in memory.
 */
using System.IO.Compression;
using System.Text;

namespace ValmeDex.Tests;

/// <summary>Builds and reads ZIPs in memory for the tests.</summary>
internal static class TestZip
{
    public static byte[] Build(params (string Name, string Content)[] entries)
    {
        using var ms = new MemoryStream();
        // leaveOpen keeps the stream alive after the archive is disposed, and that disposal writes
        // the central directory that ToArray then copies.
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, leaveOpen: true))
        {
            foreach (var (name, content) in entries)
            {
                var entry = zip.CreateEntry(name);
                // A name ending in / is created as an empty folder entry.
                if (name.EndsWith('/')) continue;
                using var writer = new StreamWriter(entry.Open(), Encoding.UTF8);
                writer.Write(content);
            }
        }
        return ms.ToArray();
    }

    public static Dictionary<string, string> Read(byte[] zipBytes)
    {
        using var zip = new ZipArchive(new MemoryStream(zipBytes), ZipArchiveMode.Read);
        return zip.Entries.ToDictionary(e => e.FullName, e =>
        {
            using var reader = new StreamReader(e.Open());
            return reader.ReadToEnd();
        });
    }
}
