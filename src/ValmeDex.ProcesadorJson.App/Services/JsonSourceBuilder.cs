using System.IO.Compression;

namespace ValmeDex.ProcesadorJson.App.Services;

/// <summary>
/// Locates JSON files from any source (ZIP or folder) and produces
/// raw bytes that the core facade can consume.
///
/// <para>
/// Why normalize to ZIP bytes: the core facade already accepts a byte[]
/// holding a ZIP. By re-zipping a folder source we keep one code path
/// downstream and let users select either location equally.
/// </para>
/// </summary>
public class JsonSourceBuilder
{
	public Task<(byte[] bytes, int jsonCount)> BuildFromZipAsync(string zipFilePath)
	{
		return Task.Run(() =>
		{
			var bytes = File.ReadAllBytes(zipFilePath);
			var count = CountJsonsInZip(bytes);
			return (bytes, count);
		});
	}

	public Task<(byte[] bytes, int jsonCount)> BuildFromFolderAsync(string folderPath)
	{
		return Task.Run(() =>
		{
			// Sorting fixes the ZIP entry order, so the same folder always yields the same entry
			// sequence.
			var jsonPaths = Directory
				.GetFiles(folderPath, "*.json", SearchOption.AllDirectories)
				.OrderBy(f => f)
				.ToList();

			using var ms = new MemoryStream();
			using (var archive = new ZipArchive(ms, ZipArchiveMode.Create, leaveOpen: true))
			{
				foreach (var path in jsonPaths)
				{
					// Preserve relative structure so logs/debug show meaningful paths.
					var entryName = Path.GetRelativePath(folderPath, path).Replace('\\', '/');
					var entry = archive.CreateEntry(entryName, CompressionLevel.Fastest);
					using var entryStream = entry.Open();
					using var fileStream = File.OpenRead(path);
					fileStream.CopyTo(entryStream);
				}
			}

			// Read the bytes only after the archive is disposed, because the ZIP central directory
			// is written on dispose. leaveOpen keeps the stream usable here. An empty folder
			// yields a valid empty ZIP with count 0.
			return (ms.ToArray(), jsonPaths.Count);
		});
	}

	/// <summary>
	/// Uses the same pattern and recursion as BuildFromFolderAsync, so both report the same count.
	/// </summary>
	public static Task<int> CountJsonsInFolderAsync(string folderPath)
		=> Task.Run(() => Directory.GetFiles(folderPath, "*.json", SearchOption.AllDirectories).Length);

	public static Task<int> CountJsonsInZipAsync(string zipFilePath)
		=> Task.Run(() => CountJsonsInZip(File.ReadAllBytes(zipFilePath)));

	/// <summary>
	/// Names are matched case-insensitively, so "a.JSON" counts. Entries with an empty Name, such
	/// as directories, are excluded.
	/// </summary>
	private static int CountJsonsInZip(byte[] bytes)
	{
		using var stream = new MemoryStream(bytes);
		using var archive = new ZipArchive(stream, ZipArchiveMode.Read);
		// Only count *.json entries. Directory entries and non-JSON files
		// are filtered out.
		return archive.Entries.Count(e =>
			!string.IsNullOrEmpty(e.Name) &&
			e.Name.EndsWith(".json", StringComparison.OrdinalIgnoreCase));
	}

}
