/*
 * Runs the main app's file jobs against throwaway folders. A module initializer points the app
 * data root at a fresh temp folder before CommonPathDefine is first read, and each test gets its
 * own scratch folder and FileManage. MakeBackup builds a small DB and DataFile tree and zips it.
 * The restore, damaged-archive and import tests feed that zip to FileManage and read the results
 * back under CommonPathDefine's paths. The other tests call FileCopy, ReservedFilenameChecker and
 * DesClass directly, and Dispose removes the scratch folder and the backup folder after each test.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using iNotePC_v3.data;
using iNotePC_v3.util;
using Xunit;

// Mono may let another test class start while the module initializer below still runs: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Declaring the attribute here lets [ModuleInitializer] be used on a target framework that
    /// does not ship it; C# recognises the attribute by its full name, whatever assembly it is
    /// declared in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace iNotePC_v3.Tests
{
    /// <summary>
    /// The main app's jobs that run without WPF or OleDb: backup, restore and import of the note folder (zip), the note
    /// file name rules and the licence date cipher.
    /// </summary>
    public class MainAppFileTests : IDisposable
    {
        // The app keeps its data under ApplicationData (Mono: XDG_CONFIG_HOME): point it at a folder of the tests
        // before anything reads CommonPathDefine.
        internal static readonly string AppDataRoot = Path.Combine(Path.GetTempPath(), "inote-appdata-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Module initializers run once, when the test assembly is loaded and before any test class
        /// is built, so every later read of the application data folder sees AppDataRoot.
        /// </summary>
        [ModuleInitializer]
        internal static void UseTestAppData() => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppDataRoot);

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own Guid-named scratch
        /// folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "inote-files-" + Guid.NewGuid().ToString("N"));
        readonly FileManage fileManage = new FileManage();

        public MainAppFileTests()
        {
            // Never let a restore clear a real data folder.
            Assert.StartsWith(AppDataRoot, CommonPathDefine.strBackupPath);
            // The check runs first, so a test stops before creating anything when the app data
            // root was not moved.
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // The recursive delete removes everything a test wrote under its scratch folder,
            // including the zip that MakeBackup made.
            Directory.Delete(dir, true);
            // AppDataRoot itself is left in place; only the backup folder is cleared, so the next
            // test starts without an earlier test's restored files there.
            if (Directory.Exists(CommonPathDefine.strBackupPath))
                Directory.Delete(CommonPathDefine.strBackupPath, true);
        }

        static void Write(string path, string text)
        {
            // File.WriteAllText does not create missing folders, so the parent folder is made
            // first.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// The archive mirrors a data folder: DB holds the database file and DataFile holds the
        /// notes, with a nested images folder. The restore test shows where each part lands: DB
        /// content under strDataPath and DataFile content under strVinePath.
        /// </summary>
        string MakeBackup()
        {
            string src = Path.Combine(dir, "data");
            Write(Path.Combine(src, "DB", "NoteData.accdb"), "db of the backup");
            Write(Path.Combine(src, "DataFile", "n1.docx"), "note 1 of the backup");
            Write(Path.Combine(src, "DataFile", "images", "n3.png"), "image of the backup");
            // From the returned path, the zip is written to dir under the given name, and the
            // source folder is its content.
            Assert.True(fileManage.zip_directory(dir, src, "Backup.zip"));
            return Path.Combine(dir, "Backup.zip");
        }

        [Fact]
        public void Restore_ReplacesTheDatabaseAndNoteFilesWithTheBackups()
        {
            string zip = MakeBackup();
            Write(Path.Combine(CommonPathDefine.strVinePath, "n1.docx"), "changed since");
            // n2.docx exists only after the backup, so its absence at the end shows that a restore
            // replaces the note folder rather than merging into it.
            Write(Path.Combine(CommonPathDefine.strVinePath, "n2.docx"), "made after the backup");

            fileManage.ImportDbData(zip, out bool isResult);

            Assert.True(isResult);
            Assert.Equal("db of the backup", File.ReadAllText(Path.Combine(CommonPathDefine.strDataPath, "NoteData.accdb")));
            Assert.Equal("note 1 of the backup", File.ReadAllText(Path.Combine(CommonPathDefine.strVinePath, "n1.docx")));
            Assert.Equal("image of the backup", File.ReadAllText(Path.Combine(CommonPathDefine.strVinePath, "images", "n3.png")));
            Assert.False(File.Exists(Path.Combine(CommonPathDefine.strVinePath, "n2.docx")));
        }

        [Fact]
        public void Restore_FromADamagedArchive_FailsAndKeepsTheCurrentNotes()
        {
            string zip = Path.Combine(dir, "Backup.zip");
            // The file has a .zip name but is not a zip archive, so extracting it fails before any
            // current file is touched.
            File.WriteAllText(zip, "not a zip");
            Write(Path.Combine(CommonPathDefine.strVinePath, "n2.docx"), "current");

            fileManage.ImportDbData(zip, out bool isResult);

            Assert.False(isResult);
            Assert.Equal("current", File.ReadAllText(Path.Combine(CommonPathDefine.strVinePath, "n2.docx")));
        }

        [Fact]
        public void Import_AddsTheArchivesNoteFilesToTheCurrentOnes()
        {
            string zip = MakeBackup();
            // The import is checked against the restore: n1 from the archive is added, and n2,
            // which the archive lacks, keeps its content.
            Write(Path.Combine(CommonPathDefine.strVinePath, "n2.docx"), "current");

            // The database rows are added through OleDb, which Mono lacks: only the files are checked here.
            fileManage.ImportContentData(zip, out bool _);

            Assert.Equal("note 1 of the backup", File.ReadAllText(Path.Combine(CommonPathDefine.strVinePath, "n1.docx")));
            Assert.Equal("current", File.ReadAllText(Path.Combine(CommonPathDefine.strVinePath, "n2.docx")));
        }

        [Fact]
        public void Export_CopiesANoteFileUnderItsTitle()
        {
            Write(Path.Combine(dir, "vine", "f-1.docx"), "note");
            // FileCopy takes the source folder, the file id, the target folder, the title and the
            // extension. Here it copies vine/f-1.docx to the title 실험 노트.docx.
            Assert.True(fileManage.FileCopy(Path.Combine(dir, "vine"), "f-1", dir, "실험 노트", ".docx"));
            Assert.Equal("note", File.ReadAllText(Path.Combine(dir, "실험 노트.docx")));
            // The id f-2 has no file in the source folder, so the copy returns false.
            Assert.False(fileManage.FileCopy(Path.Combine(dir, "vine"), "f-2", dir, "없는 노트", ".docx"));
        }

        /// <summary>
        /// The cases pin how matching works. CONSOLE.docx passes because a reserved name is matched
        /// whole, not as a prefix. Lowercase con fails because matching ignores case. LPT1.xlsx
        /// fails because an extension does not lift the reservation. The slash and the tab are
        /// refused characters.
        /// </summary>
        [Theory]
        [InlineData("실험 노트 1", false)]
        [InlineData("CONSOLE.docx", false)]
        [InlineData("con", true)]
        [InlineData("LPT1.xlsx", true)]
        [InlineData("a/b", true)]
        [InlineData("tab\there", true)]
        public void NoteFileName_ReservedNamesAndCharactersAreRefused(string name, bool invalid)
        {
            Assert.Equal(invalid, ReservedFilenameChecker.HasInvalidChars(name));
        }

        [Fact]
        public void NoteFileName_RemoveSpecialChars_DropsOnlyReservedCharacters()
        {
            // The four characters < > and two * are dropped, while the space between b and c
            // stays.
            Assert.Equal("ab c", ReservedFilenameChecker.RemoveSpecialChars("a<b> c*"));
        }

        [Fact]
        public void LicenceDateCipher_GivesBackTheDateItWasGiven()
        {
            // The key is eight characters long, and the same instance both encrypts and decrypts.
            DesClass des = new DesClass("t3stK3y8");
            string stored = des.result(DesClass.DesType.Encrypt, "20261231");
            Assert.NotEqual("20261231", stored);
            Assert.Equal("20261231", des.result(DesClass.DesType.Decrypt, stored));
        }

        [Fact]
        public void LicenceDateCipher_WithTheProductsPlaceholderKey_Fails()
        {
            // ThrowsAny accepts an exception of any type, since the test checks only that
            // encryption with this key does not succeed.
            DesClass des = new DesClass("DES_KEY_PLACEHOLDER");
            Assert.ThrowsAny<Exception>(() => des.result(DesClass.DesType.Encrypt, "20261231"));
        }
    }
}
