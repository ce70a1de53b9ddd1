/*
 * Packs one file or a whole directory tree into a zip archive with an optional password, and
 * extracts an archive into a directory with FastZip. Zip reports failure by returning false, while
 * UnZip lets exceptions reach the caller.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// ZipClass 压缩文件或目录（目录名保留在压缩包的路径中）
/// </summary>
public class ZipClass
{
    public static bool Zip(string FileToZip, string ZipedFile, string Password)
    {
        try
        {
            //文件或目录都相对其所在目录命名，目录名因此保留在压缩包中
            string sSource = FileToZip.TrimEnd('/', '\\');
            // Trimming trailing separators makes GetDirectoryName return the parent:
            // "D:\data\bak\" gives base "D:\data", so "D:\data\bak\a\x.db" is stored as
            // "bak/a/x.db".
            string sBase = Path.GetDirectoryName(sSource);
            // Only files become entries, so empty directories are not kept in the archive.
            string[] sFiles = Directory.Exists(sSource) ? Directory.GetFiles(sSource, "*", SearchOption.AllDirectories) : new string[] { sSource };
            using (ZipOutputStream zs = new ZipOutputStream(File.Create(ZipedFile)))
            {
                if (Password != "")
                {
                    zs.Password = Password;
                }
                foreach (string sFile in sFiles)
                {
                    AddEntry(zs, sFile, sFile.Substring(sBase.Length + 1).Replace('\\', '/'));
                }
            }
            return true;
        }
        catch
        {
            return false;
        }
    }

    private static void AddEntry(ZipOutputStream zs, string FileName, string EntryName)
    {
        ZipEntry entry = new ZipEntry(EntryName);
        entry.DateTime = File.GetLastWriteTime(FileName);
        // Marks the entry name as UTF-8 so non-ASCII file names are kept.
        entry.IsUnicodeText = true;
        zs.PutNextEntry(entry);
        // The whole file is read into memory before it is written to the archive.
        byte[] buffer = File.ReadAllBytes(FileName);
        zs.Write(buffer, 0, buffer.Length);
        zs.CloseEntry();
    }
}

/// <summary>
/// UnZipClass 解压缩文件到目录
/// </summary>
public class UnZipClass
{
    public static void UnZip(string ZipFile, string TargetDir, string Password)
    {
        FastZip fz = new FastZip();
        if (Password != "")
        {
            fz.Password = Password;
        }
        // A null filter extracts every entry.
        fz.ExtractZip(ZipFile, TargetDir, null);
    }
}
