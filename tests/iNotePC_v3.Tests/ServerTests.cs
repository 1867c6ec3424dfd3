extern alias updater;
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using Xunit;
using UpdaterHttp = updater::iNotePC_v3.HttpClass;
using ZipClass = updater::iNotePC_v3.ZipClass;

namespace iNotePC_v3.Tests
{
    /// <summary>
    /// The jobs that go through the i-Note server, run through the programs' own HttpClass against the stand-in
    /// (stubs/iNoteServer) on a free loopback port.
    /// </summary>
    public class ServerTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "inote-server-" + Guid.NewGuid().ToString("N"));
        readonly iNoteServer.Server server;
        readonly string url;

        public ServerTests()
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "users.txt"), "kim secret 김연구\n");
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new iNoteServer.Server(dir, port);
            server.Start();
            url = "http://127.0.0.1:" + port;
        }

        public void Dispose()
        {
            server.Stop();
            Directory.Delete(dir, true);
        }

        static string UpdateCheck(string version, string updateId) =>
            new JObject { ["licenseKey"] = "KEY", ["version"] = version, ["updateId"] = updateId }.ToString();

        [Fact]
        public void Updater_FindsTheNextVersion_DownloadsAndUnpacksIt_ThenCountsDown()
        {
            foreach (string version in new[] { "v3.1.1", "v3.1.2" })
            {
                using (ZipArchive zip = ZipFile.Open(Path.Combine(dir, "update", version + ".zip"), ZipArchiveMode.Create))
                using (StreamWriter writer = new StreamWriter(zip.CreateEntry("UpdateList.xml").Open()))
                    writer.Write("<Root><Version>" + version + "</Version></Root>");
            }
            UpdaterHttp web = new UpdaterHttp();

            JObject check = JObject.Parse(web.getWebRequestJSON(url + "/app/update.do", UpdateCheck("v3.1.0", null), true));
            Assert.Equal(("S", "v3.1.1", "2", "v3.1.2"), ((string)check["result"], (string)check["nextVersion"], (string)check["restCount"], (string)check["finalVersion"]));

            string zipPath = Path.Combine(dir, "updatedata_v3.1.1.zip");
            Assert.Equal("success", web.getWebRequestDownload(url + "/app/file.do", new JObject { ["updateId"] = check["nextId"] }.ToString(), zipPath));
            ZipClass.ExtractZIPFile(zipPath, Path.Combine(dir, "v3.1.1"));
            Assert.Equal("<Root><Version>v3.1.1</Version></Root>", File.ReadAllText(Path.Combine(dir, "v3.1.1", "UpdateList.xml")));

            // After installing it, the updater asks again with the version and id it installed
            JObject next = JObject.Parse(web.getWebRequestJSON(url + "/app/update.do", UpdateCheck("v3.1.1", (string)check["nextId"]), true));
            Assert.Equal(("v3.1.2", "1"), ((string)next["nextVersion"], (string)next["restCount"]));
        }

        [Fact]
        public void UpdaterDownload_OfAnUnknownUpdate_ReturnsTheRefusalAsText_AndWritesNoFile()
        {
            string zipPath = Path.Combine(dir, "updatedata_v9.zip");

            string reply = new UpdaterHttp().getWebRequestDownload(url + "/app/file.do", "{\"updateId\":\"v9.0.0\"}", zipPath);

            Assert.Equal("002", (string)JObject.Parse(reply)["errorCode"]);
            Assert.False(File.Exists(zipPath));
        }

        [Fact]
        public void LicenceVerification_IsRefused()
        {
            JObject request = new JObject { ["verifyType"] = "N", ["licenseKey"] = "KEY", ["userName"] = "kim", ["organization"] = "lab", ["mac"] = "00-11-22-33-44-55" };

            string reply = new UpdaterHttp().getWebRequestJSON(url + "/app/verify.do", request.ToString(), true);

            Assert.Equal("F", (string)JObject.Parse(reply)["result"]);
        }
    }
}
