using UnityEngine;
using System.IO;

/// <summary>
/// Reads a text file from Resources as a stream, the same way as a file on disk.
/// </summary>
public class TextAssetStreamReader
{
	// Returns null when there is no such resource.
	public static StreamReader Create(string name)
	{
		TextAsset asset = Resources.Load(name) as TextAsset;
		if (asset == null)
			return null;
		
		return new StreamReader(new MemoryStream(asset.bytes));
	}
}
