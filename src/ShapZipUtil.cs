/*
 * Extracts a password-protected zip from a stream into a directory with SharpZipLib's FastZip.
 * Progress is reported at the given interval through one callback, and each finished file through
 * the other.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// 解压加密的 zip 包（SharpZipLib FastZip）
/// </summary>
public static class ShapZipUtil
{
    /// <summary>
    /// 将流中的 zip 解压到目标目录；流由调用者关闭
    /// </summary>
    public static void ExtractZipFile(Stream zip, string targetDirectory, string password, ProgressHandler progress,
        double progressIntervalSeconds, CompletedFileHandler completedFile)
    {
        FastZipEvents events = new FastZipEvents();
        events.Progress = progress;
        events.ProgressInterval = TimeSpan.FromSeconds(progressIntervalSeconds);
        events.CompletedFile = completedFile;

        FastZip fastZip = new FastZip(events);
        fastZip.Password = password;
        // Directory entries with no files in them are created as well.
        fastZip.CreateEmptyDirectories = true;
        // Existing files are overwritten without any confirmation. The null filters extract every
        // entry, and isStreamOwner false leaves the stream open for the caller. File times are not
        // restored from the archive.
        fastZip.ExtractZip(zip, targetDirectory, FastZip.Overwrite.Always, null, null, null, false, false, false);
    }
}
