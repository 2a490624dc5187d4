/*
 * Static helpers for file input and output, built on System.IO, Unity's application paths, WWW and
 * SharpZipLib. Paths are either passed whole or built as a directory plus "//" plus a name. The
 * read helpers return null when a file cannot be opened or is missing. ReadFile, readByte and
 * DecompressFile swallow exceptions instead of throwing them. The zip helpers handle one file at a
 * time: ZipFile packs a single file under a chosen entry name, and DecompressFile writes entry
 * contents to a single output file.
 */
using System;
using UnityEngine.Rendering;
using UnityEngine;
using System.Runtime.CompilerServices;
using System.IO;
using System.Security.Cryptography;
using System.Text;


/// <summary>
/// 文件管理工具
/// </summary>
public class ZalraVikFileUtil
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ReadFile(string path, string name)
    {
        StreamReader sr = null;
        // If opening the file throws, the method returns null instead of a string.
        try
        {
            sr = File.OpenText(path + "//" + name);
        }
        catch (Exception e)
        {
            e.ToString();
            return null;
        }
        string line;
        StringBuilder builder = new StringBuilder();
        // Lines are appended with no separator, so a file holding "ab" and "cd" on two lines comes
        // back as "abcd".
        while ((line = sr.ReadLine()) != null)
        {
            builder.Append(line);
        }
        sr.Close();
        sr.Dispose();
        return builder.ToString();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void DeleteFile(string path, string name)
    {
        // Builds the path the same way as ReadFile, with "//" between the directory and the name.
        File.Delete(path + "//" + name);
    }



    /**
     * 删除文件
     * @param fileName
     */
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void deleteFile(String fileName)
    {
        if (!File.Exists(fileName))
        {
            return;
        }
        File.Delete(fileName);
    }

    /**
     * 获取platform的名字
     * @return
     */
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static String getPlatformName()
    {
        String platformName = "";
        // Maps the running platform to a numeric code string. Editor and player builds of macOS
        // share one code, as do those of Windows. Any platform not listed returns the empty
        // string.
        switch (Application.platform)
        {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
                platformName = "11";
                break;
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
                platformName = "10";
                break;
            case RuntimePlatform.IPhonePlayer:
                platformName = "9";
                break;
            case RuntimePlatform.Android:
                platformName = "8";
                break;
        }
        return platformName;
    }

    /// <summary>
    /// 二进制流写为文件
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void translateFile(string inFile,string outFile)
    {
        if (File.Exists(inFile))
        {
            return;
        }

        var www = new WWW(inFile);
        // Busy-waits on the calling thread until the request completes, so the call blocks for the
        // whole transfer.
        while (!www.isDone)
        {
        }

        // On a request error nothing is written and the caller is not told.
        if (!string.IsNullOrEmpty(www.error))
        {
            return;
        }
        File.WriteAllBytes(outFile, www.bytes);
    }

    /// <summary>
    /// 保存到文件
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void saveByte(byte[] bytes, string fileName)
    {
        // A null array is ignored. An existing file is deleted before the new bytes are written.
        if (bytes == null)
        {
            return;
        }
        if (File.Exists(fileName))
        {
            File.Delete(fileName);
        }
        File.WriteAllBytes(fileName, bytes);
    }

    /// <summary>
    /// 读取文件成内存字节
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static byte[] readByte(string fileName)
    {
        byte[] ret = null;
        try
        {
            // A missing file yields null. So does any read exception, which is first passed to
            // LogUtil.Log.
            if (File.Exists(fileName))
            {
                ret = File.ReadAllBytes(fileName);
            }
        }
        catch (Exception e)
        {
            LogUtil.Log(e.ToString());
            return null;
        }
        return ret;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string getPrefabName(string path)
    {
        string prefabName = "";
        if (path != null && !"".Equals(path))
        {
            // Takes the text between the last slash and the last ".prefab". For
            // "Assets/Ui/Button.prefab" the slash is at 9 and the extension at 16, giving
            // Substring(10, 6) = "Button". A path with no slash, or only a leading slash, returns
            // the empty string.
            int slashIndex = path.LastIndexOf("/");
            if (slashIndex <= 0)
            {
                return prefabName;
            }
            int extensionIndex = path.LastIndexOf(".prefab");
            prefabName = path.Substring(slashIndex + 1, extensionIndex - (slashIndex + 1));
        }

        return prefabName;
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public static String getCloudResourcePath()
    {
        String path;
        // In the macOS and Windows editors this reads from streamingAssetsPath. Every other
        // platform uses persistentDataPath.
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            path = Application.streamingAssetsPath;
        }
        else
        {
            path = Application.persistentDataPath;
        }
        return path;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void ZipFile(string sourcefilename, string zipfilename, string fileName)
    {

        var sourceFile = File.OpenRead(sourcefilename);
        // Reads the whole source into one buffer sized from the stream length, so memory use grows
        // with the file size.
        var buffer = new byte[sourceFile.Length];
        sourceFile.Read(buffer, 0, buffer.Length);
        sourceFile.Close();

        var zipFile = File.Create(zipfilename);
        var zipOutputStream = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(zipFile);
        // The archive holds a single entry named fileName, whatever the source file is called.
        var entry = new ICSharpCode.SharpZipLib.Zip.ZipEntry(fileName);
        // The level is set after PutNextEntry. The write below uses level 6.
        zipOutputStream.PutNextEntry(entry);
        zipOutputStream.SetLevel(6);
        zipOutputStream.Write(buffer, 0, buffer.Length);
        zipOutputStream.Finish();
        zipOutputStream.Close();
    }



    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void DecompressFile(string inFile, string outFile)
    {
        try
        {
            using (ICSharpCode.SharpZipLib.Zip.ZipInputStream zipStream = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(inFile)))
            {
                ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry;
                while ((theEntry = zipStream.GetNextEntry()) != null)
                {
                    // Directory parts of entry names are created relative to the current working
                    // directory, not beside outFile.
                    string directoryName = Path.GetDirectoryName(theEntry.Name);
                    string fileName = Path.GetFileName(theEntry.Name);
                    if (directoryName.Length > 0)
                    {
                        Directory.CreateDirectory(directoryName);
                    }
                    if (fileName != String.Empty)
                    {
                        // Every named entry is written to the same outFile, and File.Create
                        // truncates it each time. With several entries, only the last one's
                        // contents remain.
                        using (FileStream streamWriter = File.Create(outFile))
                        {
                            int size = 2048;
                            byte[] data = new byte[2048];
                            // Copies the entry in 2048-byte chunks until Read returns 0.
                            while (true)
                            {
                                size = zipStream.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            // The exception is discarded, so a failed extraction returns normally and outFile may
            // be partly written or absent.
            e.ToString();
        }
    }
}
