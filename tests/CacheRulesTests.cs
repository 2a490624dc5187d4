using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The rules that cloud recognition and web video rest on: the cache list, the
// prefab name of a bundle path, and a zip made by the SDK coming back through DecompressFile.
public class CacheRulesTests
{
	static string NewDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "cache-rules-" + Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		return dir;
	}

	[Fact]
	public void CacheListAnswersWhetherADownloadIsNeeded()
	{
		string dir = NewDir();
		Assert.True(ZalraVikUtils.needUpdate("t1", "s1", Path.Combine(dir, "none"), "list.txt"));
		Assert.True(ZalraVikUtils.needUpdate("t1", "s1", dir, "list.txt"));
		Assert.True(ZalraVikUtils.updateList("t1", "s1", dir, "list.txt"));
		ZalraVikUtils.updateList("t2", "s2", dir, "list.txt");
		Assert.False(ZalraVikUtils.needUpdate("t1", "s1", dir, "list.txt"));
		Assert.True(ZalraVikUtils.needUpdate("t1", "s9", dir, "list.txt"));
		Assert.True(ZalraVikUtils.needUpdate("t3", "s1", dir, "list.txt"));

		// A new value replaces the key's entry, which moves to the end of the list.
		ZalraVikUtils.updateList("t1", "s9", dir, "list.txt");
		Assert.False(ZalraVikUtils.needUpdate("t1", "s9", dir, "list.txt"));
		Assert.True(ZalraVikUtils.needUpdate("t1", "s1", dir, "list.txt"));
		string text = File.ReadAllText(Path.Combine(dir, "list.txt"));
		Assert.True(text.IndexOf("\"t2\"") < text.IndexOf("\"t1\""));
		Assert.Equal(1, text.Split("\"t1\"").Length - 1);
	}

	[Fact]
	public void PrefabNameIsTheFileNameWithoutPrefab()
	{
		Assert.Equal("Cube", ZalraVikFileUtil.getPrefabName("Assets/a/Cube.prefab"));
		Assert.Equal("", ZalraVikFileUtil.getPrefabName("Cube.prefab"));
		Assert.Equal("", ZalraVikFileUtil.getPrefabName(null));
	}

	[Fact]
	public void ZipMadeByZipFileComesBackThroughDecompressFile()
	{
		string dir = NewDir();
		string src = Path.Combine(dir, "key.db"), zip = Path.Combine(dir, "key.zip"), outFile = Path.Combine(dir, "out.db");
		byte[] data = new byte[5000];
		for (int i = 0; i < data.Length; i++) data[i] = (byte)(i * 7);
		File.WriteAllBytes(src, data);
		ZalraVikFileUtil.ZipFile(src, zip, "key.db");
		Assert.True(new ZipFile(zip).Count == 1);
		ZalraVikFileUtil.DecompressFile(zip, outFile);
		Assert.Equal(data, File.ReadAllBytes(outFile));
	}
}
