/*
 * Tests the updater's registry and unpack steps against real per-user registry keys and a
 * temporary folder. The constructor clears every value under both version keys and makes the
 * folder, and Dispose does both again, so tests start from no stored values whatever order they
 * run in. The registry tests call RegistryClass in the order the updater would, write then update
 * then roll back, and read the results back through the same class.
 */
extern alias updater;
using System;
using System.IO;
using System.IO.Compression;
using Microsoft.Win32;
using Xunit;
using RegistryClass = updater::iNotePC_v3.RegistryClass;
using ZipClass = updater::iNotePC_v3.ZipClass;

namespace iNotePC_v3.Tests
{
    /// <summary>
    /// The updater's steps that run without WPF: its registry steps (on Mono's registry) and its unpack step.
    /// </summary>
    public class UpdaterTests : IDisposable
    {
        // The names as RegistryClass writes them (Mono keeps one handle per name)
        const string OldKey = @"Software\\JALDEVIA-i\\i-Note PC v3.0";
        const string NewKey = @"Software\\JALDEVIA-i\\i-Note PC v3.1";
        /// <summary>
        /// A new GUID per test class instance keeps each test's folder apart from others and from
        /// earlier runs.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "inote-updater-" + Guid.NewGuid().ToString("N"));

        public UpdaterTests()
        {
            // Values left by an earlier run would change what ReadRegistry and UpdateRegistry see.
            ClearKeys();
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            ClearKeys();
            Directory.Delete(dir, true);
        }

        static void ClearKeys()
        {
            foreach (string name in new[] { OldKey, NewKey })
            {
                // CreateSubKey opens the key or creates it, so GetValueNames never runs on a
                // missing key.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(name))
                {
                    // Only values are deleted, and the keys themselves stay.
                    foreach (string value in key.GetValueNames())
                        key.DeleteValue(value);
                }
            }
        }

        [Fact]
        public void ReadRegistry_GivesWhatWriteRegistryStored_AndEmptyForMissingValue()
        {
            // A value that was never written reads back as an empty string.
            Assert.Equal("", RegistryClass.ReadRegistry("201"));
            RegistryClass.WriteRegistry("201", "v3.1.0");
            Assert.Equal("v3.1.0", RegistryClass.ReadRegistry("201"));
            Assert.True(RegistryClass.CheckRegistryExists("201"));
            RegistryClass.DeleteRegistry("201");
            Assert.False(RegistryClass.CheckRegistryExists("201"));
        }

        [Fact]
        public void UpdateRegistry_CopiesTheV30ValuesTheV31KeyLacks()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(OldKey))
            {
                key.SetValue("300", @"C:\Program Files\i-Note PC v3.0");
                key.SetValue("201", "v3.0.5");
            }
            // The v3.1 key already holds 201, so UpdateRegistry must keep "v3.1.0" and not take
            // "v3.0.5".
            RegistryClass.WriteRegistry("201", "v3.1.0");

            RegistryClass.UpdateRegistry();

            Assert.Equal(@"C:\Program Files\i-Note PC v3.0", RegistryClass.ReadRegistry("300"));
            Assert.Equal("v3.1.0", RegistryClass.ReadRegistry("201"));
        }

        [Fact]
        public void RollbackRegistry_ReturnsToTheValuesUpdateRegistryFound()
        {
            RegistryClass.WriteRegistry("201", "v3.1.0");
            // UpdateRegistry is what records the state that RollbackRegistry later returns to.
            RegistryClass.UpdateRegistry();
            RegistryClass.WriteRegistry("201", "v3.1.1");
            // 204 did not exist when UpdateRegistry ran, so the rollback has to remove it.
            RegistryClass.WriteRegistry("204", "20261201");

            RegistryClass.RollbackRegistry();

            Assert.Equal("v3.1.0", RegistryClass.ReadRegistry("201"));
            Assert.False(RegistryClass.CheckRegistryExists("204"));
        }

        [Fact]
        public void ExtractZIPFile_UnpacksFilesAndFolders_OverTheInstalledOnes_AndSkipsAnEntryOutsideTheFolder()
        {
            string zip = Path.Combine(dir, "update.zip");
            using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(archive.CreateEntry("UpdateList.xml").Open()))
                    writer.Write("<Root><Count>1</Count></Root>");
                // A name ending in "/" is a folder entry with no content.
                archive.CreateEntry("logs/");
                using (var writer = new StreamWriter(archive.CreateEntry("bin/app.dll").Open()))
                    writer.Write("dll");
                // "../" resolves to dir, one level above the extract target.
                using (var writer = new StreamWriter(archive.CreateEntry("../evil.txt").Open()))
                    writer.Write("evil");
            }
            string target = Path.Combine(dir, "v3.1.1");
            // A ZIP update unpacks over the installed files
            Directory.CreateDirectory(Path.Combine(target, "bin"));
            // This file is there so the test can show the archive's copy replaces it.
            File.WriteAllText(Path.Combine(target, "bin", "app.dll"), "installed dll");

            ZipClass.ExtractZIPFile(zip, target);

            Assert.Equal("<Root><Count>1</Count></Root>", File.ReadAllText(Path.Combine(target, "UpdateList.xml")));
            Assert.Equal("dll", File.ReadAllText(Path.Combine(target, "bin", "app.dll")));
            Assert.True(Directory.Exists(Path.Combine(target, "logs")));
            // The entry must not be written beside the target folder.
            Assert.False(File.Exists(Path.Combine(dir, "evil.txt")));
        }
    }
}
