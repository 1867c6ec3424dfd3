/*
 * Packs a folder tree into a zip archive and unpacks an archive into a folder, logging each call
 * through log4net. CreateZIPFile stores every file under the folder with a path relative to it,
 * and ExtractZIPFile recreates those relative paths under the target, overwriting existing files.
 * Before writing, each extracted entry's resolved path is checked by IsInsideFolder and skipped if
 * it would land outside the target. In both directions only PathTooLongException is caught for
 * each entry, and other errors end the whole operation.
 */
using log4net;
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;

namespace iNotePC_v3
{
    class ZipClass
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static void CreateZIPFile(string targetFolder, string zipFilePath)
        {
            logger.Debug("============ CreateZIPFile Started ============");
            logger.Debug("targetFolder =====> " + targetFolder);
            logger.Debug("zipFilePath =====> " + zipFilePath);

            // FileMode.Create replaces any existing archive at zipFilePath.
            using (FileStream zipToOpen = new FileStream(zipFilePath, FileMode.Create, FileAccess.ReadWrite))
            {
                using (System.IO.Compression.ZipArchive archive = new System.IO.Compression.ZipArchive(zipToOpen, System.IO.Compression.ZipArchiveMode.Create))
                {
                    foreach (var filePath in Directory.EnumerateFiles(targetFolder, "*.*", SearchOption.AllDirectories))
                    {
                        // Assumes targetFolder has no trailing separator: with targetFolder
                        // 'C:\data' and file 'C:\data\sub\a.txt', skipping length + 1 characters
                        // leaves 'sub\a.txt' as the entry name.
                        string relativePath = filePath.Substring(targetFolder.Length + 1);
                        try
                        {
                            archive.CreateEntryFromFile(filePath, relativePath);
                        }
                        catch (PathTooLongException ex)
                        {
                            logger.Error("[Error] Zip create failed!!", ex);
                        }
                    }
                }
            }

            logger.Debug("============ CreateZIPFile Ended ============");
        }

        public static void ExtractZIPFile(string zipFilePath, string targetPath)
        {
            logger.Debug("============ ExtractZIPFile Started ============");
            logger.Debug("zipFilePath =====> " + zipFilePath);
            logger.Debug("targetPath =====> " + targetPath);

            using (System.IO.Compression.ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(zipFilePath))
            {
                foreach (System.IO.Compression.ZipArchiveEntry entry in archive.Entries)
                {
                    try
                    {
                        // GetFullPath collapses '..' segments, so an entry named '..\x.txt'
                        // resolves to the target's parent and fails the containment check below.
                        string destinationPath = Path.GetFullPath(Path.Combine(targetPath, entry.FullName));
                        if (IsInsideFolder(destinationPath, targetPath) == false)
                        {
                            logger.Error("[Error] Zip entry outside target path skipped : " + entry.FullName);
                            continue;
                        }
                        // Directory entries have an empty Name because their FullName ends with a
                        // path separator, so for them only the folder is created.
                        if (string.IsNullOrEmpty(entry.Name))
                        {
                            Directory.CreateDirectory(destinationPath);
                            continue;
                        }
                        string fileName = Path.GetDirectoryName(destinationPath);
                        if (Directory.Exists(fileName) == false)
                        {
                            Directory.CreateDirectory(fileName);
                        }
                        // A file that already exists is replaced, so an update can unpack over an
                        // installed copy.
                        entry.ExtractToFile(destinationPath, true);
                    }
                    catch (PathTooLongException ex)
                    {
                        logger.Error("[Error] Zip extract failed!!", ex);
                    }
                }
            }

            logger.Debug("============ ExtractZIPFile Ended ============");
        }

        /// <summary>
        /// Appending a separator before the prefix test keeps a sibling such as 'C:\app2\f' from
        /// matching folder 'C:\app'; an empty folder means the current directory, and the
        /// comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string fullPath, string folder)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
