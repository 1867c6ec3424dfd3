/*
 * Starts an iNoteServer.Server per test on a free loopback port, serving a temp folder that holds
 * two user accounts. The main app's HttpClass and the updater's HttpClass then call it over HTTP.
 * The updater assembly is referenced through the updater alias, and its types are named through
 * it. The main app's tests cover login and the session cookie, projects, note upload, listing,
 * download and locking, and a timestamped PDF coming back. The updater's tests cover the update
 * chain, a refused download and the licence check. One test uses its own HttpListener to send a
 * chunked download.
 */
extern alias updater;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using iNotePC_v3.data;
using iNotePC_v3.data.response;
using iNotePC_v3.util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using HttpClass = iNotePC_v3.util.HttpClass;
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
            // Each line holds a user id, a password and a display name. The tests log in as the
            // first two ids, and the project info read returns the third field as the manager.
            File.WriteAllText(Path.Combine(dir, "users.txt"), "kim secret 김연구\nlee secret 이연구\n");
            // Binding port 0 lets the OS choose a free port. The listener is stopped only to
            // release that port, which the server then binds.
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
            // The server is stopped before its folder is deleted.
            server.Stop();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The session cookie lives in the HttpClass instance, so each call returns a separately
        /// logged-in client; the lock test relies on this to act as a second user.
        /// </summary>
        HttpClass LoggedIn(string user = "kim")
        {
            HttpClass web = new HttpClass();
            web.GetWebLogin(url + "/app/auth/processing", user, "secret");
            return web;
        }

        [Fact]
        public void MainApp_LogsInWithTheForm_AndItsSessionCookieCarriesTheNextCall()
        {
            HttpClass web = new HttpClass();
            const string listRequest = "{\"nowPage\":null,\"perPage\":0}";

            // A wrong password yields error code 001, and the list call on the same client then
            // answers F because no session was opened.
            Assert.Equal("001", JsonConvert.DeserializeObject<LoginResponse>(web.GetWebLogin(url + "/app/auth/processing", "kim", "wrong")).errorCode);
            Assert.Equal("F", JsonConvert.DeserializeObject<ContentListResponse>(web.GetWebRequestJSON(url + "/app/project/list.do", listRequest)).result);

            // After the right password, the same instance's list call answers S, which shows the
            // cookie from the login is sent with later requests.
            Assert.Equal("kim", JsonConvert.DeserializeObject<LoginResponse>(web.GetWebLogin(url + "/app/auth/processing", "kim", "secret")).userId);
            Assert.Equal("S", JsonConvert.DeserializeObject<ContentListResponse>(web.GetWebRequestJSON(url + "/app/project/list.do", listRequest)).result);
        }

        [Fact]
        public void MainApp_CreatesAProject_ThenListsIt()
        {
            HttpClass web = LoggedIn();
            // The fields ServerRequest.GetRequestNewContent sends
            JObject project = new JObject { ["id"] = "p1", ["name"] = "연구과제", ["description"] = "", ["code"] = "RN-01", ["manager"] = "김연구",
                ["title"] = "사업", ["majorDept"] = "", ["orderDept"] = "", ["partnerDept"] = "", ["startDate"] = "2024-01-01", ["endDate"] = "2024-12-31", ["status"] = "C" };

            // The create call answers S, and the project only becomes visible through the list
            // call after it.
            Assert.Equal("S", (string)JObject.Parse(web.GetWebRequestJSON(url + "/app/project/create.do", project.ToString()))["result"]);
            ContentListResponse list = JsonConvert.DeserializeObject<ContentListResponse>(web.GetWebRequestJSON(url + "/app/project/list.do", "{\"nowPage\":null,\"perPage\":0}"));

            ProjectInfoClass listed = Assert.Single(list.projectList);
            // The status sent as C is listed as 진행. The manager id is the logged-in user, not the
            // manager name sent in the request.
            Assert.Equal(("p1", "RN-01", "연구과제", "kim", "진행"), (listed.PrjId, listed.PrjCode, listed.Title, listed.ManagerId, listed.StatusDesc));
            // Choosing the project makes a clone of it the current one, which keeps its manager
            Assert.Equal("kim", ((ProjectInfoClass)listed.Clone()).ManagerId);
        }

        [Fact]
        public void MainApp_UploadsANoteFile_ListsTheNote_ThenDownloadsItsFile()
        {
            HttpClass web = LoggedIn();
            // Only id and name are sent here; the info read at 320 shows which fields the server
            // fills in.
            web.GetWebRequestJSON(url + "/app/project/create.do", "{\"id\":\"p1\",\"name\":\"연구과제\"}");
            string path = Path.Combine(dir, "실험.docx");
            byte[] bytes = { 0x50, 0x4B, 0x03, 0x04, 0x0D, 0x0A, 0x0D, 0x0A, 0x00, 0xFF };
            File.WriteAllBytes(path, bytes);

            FormFile file = new FormFile { Name = "실험.docx", ContentType = "application/octet-stream", FilePath = path };
            // The returned JSON carries result S, and the file is registered under the id f1,
            // which the note created next refers to as its orgFileId.
            string upload = web.GetWebRequestUpload("f1", "N", url + "/app/file/upload.do", new Dictionary<string, FormFile> { { "file", file } });
            Assert.Equal("S", (string)JObject.Parse(upload)["result"]);
            web.GetWebRequestJSON(url + "/app/note/create.do", "{\"noteList\":[{\"projectId\":\"p1\",\"id\":\"n1\",\"name\":\"노트\",\"status\":\"S\",\"orgFileId\":\"f1\",\"pdfFileId\":\"\"}]}");
            NoteInfoClass note = Assert.Single(JsonConvert.DeserializeObject<NoteListResponse>(web.GetWebRequestJSON(url + "/app/note/list.do", "{\"projectId\":\"p1\"}")).noteList);
            // The note's file id and original file name come from the upload. The registrant comes
            // from the session, and Status2 is empty while PreserveFile stays null.
            Assert.Equal(("f1", "실험.docx", "kim", "", null), (note.NoteFile, note.OrgFileName, note.registrantId, note.Status2, note.PreserveFile));

            string saved = Path.Combine(dir, note.NoteFile + ".docx");
            // The body names both the file and the note. The reply is success, the bytes go to
            // saved, and they must equal the uploaded ones exactly.
            Assert.Equal("success", web.GetWebRequestDownload(url + "/app/file/download.do", new JObject { ["fileId"] = note.NoteFile, ["noteId"] = note.NoteId }.ToString(), saved));
            Assert.Equal(bytes, File.ReadAllBytes(saved));

            // The project was sent only id and name: the fields the client's project info read takes are there
            JToken info = JObject.Parse(web.GetWebRequestJSON(url + "/app/project/info.do", "{\"id\":\"p1\"}"))["projectData"];
            // The missing fields come back filled in: status R, an empty code, and as manager the
            // display name of the user who created the project.
            Assert.Equal(("R", "", "김연구"), ((string)info["status"], (string)info["code"], (string)info["manager"]));
            // Its notes are locked to another user once kim locks it
            web.GetWebRequestJSON(url + "/app/project/lock.do", "{\"id\":\"p1\"}");
            // The listing is read through a fresh client logged in as the second user, and its
            // single note is flagged as locked.
            Assert.True(Assert.Single(JsonConvert.DeserializeObject<NoteListResponse>(LoggedIn("lee").GetWebRequestJSON(url + "/app/note/list.do", "{\"projectId\":\"p1\"}")).noteList).isLockedDocument);
        }

        [Fact]
        public void MainAppDownload_OfAFileSentWithoutALength_SavesIt()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // The same free-port method gives a prefix for an HttpListener; the prefix must end
            // with a slash.
            string chunkedUrl = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(chunkedUrl);
            listener.Start();
            byte[] bytes = { 0x25, 0x50, 0x44, 0x46 };
            // A server that streams the file sends it chunked, with no Content-Length
            listener.BeginGetContext(ar =>
            {
                HttpListenerResponse response = listener.EndGetContext(ar).Response;
                response.ContentType = "application/download";
                // Chunked sending leaves out Content-Length, so the download has to read until the
                // stream ends rather than for a given length.
                response.SendChunked = true;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }, null);
            string saved = Path.Combine(dir, "p1.pdf");

            // The listener answers a single request, so the download is made once and its saved
            // bytes are compared with the ones sent.
            Assert.Equal("success", new HttpClass().GetWebRequestDownload(chunkedUrl, "{\"fileId\":\"p1\"}", saved));
            Assert.Equal(bytes, File.ReadAllBytes(saved));
            listener.Stop();
        }

        [Fact]
        public void MainApp_Timestamp_GetsItsPdfBackWithTheStandInsTimeWrittenOnIt()
        {
            string path = Path.Combine(dir, "보존.pdf");
            // PdfSharp writes a one-page PDF with no text, which makes a readable time on page 1
            // afterwards come only from the server.
            using (PdfSharp.Pdf.PdfDocument doc = new PdfSharp.Pdf.PdfDocument())
            {
                doc.AddPage();
                doc.Save(path);
            }
            byte[] sent = File.ReadAllBytes(path);
            // One second is taken off because the written time has whole seconds only. If Now is
            // 10:00:00.700 and the server writes 10:00:00, the parsed time would fall below an
            // unadjusted start.
            DateTime before = DateTime.Now.AddSeconds(-1);

            FormFile file = new FormFile { Name = "보존.pdf", ContentType = "application/octet-stream", FilePath = path };
            // The call returns success and writes the server's PDF over the file it sent, so the
            // byte comparison next shows the file was replaced.
            Assert.Equal("success", new HttpClass().GetWebRequestTimestamp("f1", "KEY", "00-11-22-33-44-55", path, url + "/app/timestamp.do", new Dictionary<string, object> { { "file", file } }));

            Assert.NotEqual(sent, File.ReadAllBytes(path));
            using (UglyToad.PdfPig.PdfDocument pdf = UglyToad.PdfPig.PdfDocument.Open(path))
            {
                // PdfPig reads page 1's text, and the first yyyy-MM-dd HH:mm:ss match is parsed
                // and must lie between the start and now.
                string time = Regex.Match(pdf.GetPage(1).Text, @"\d{4}-\d\d-\d\d \d\d:\d\d:\d\d").Value;
                Assert.InRange(DateTime.ParseExact(time, "yyyy-MM-dd HH:mm:ss", null), before, DateTime.Now);
            }
        }

        /// <summary>
        /// A null updateId becomes a JSON null, which is what the first check sends.
        /// </summary>
        static string UpdateCheck(string version, string updateId) =>
            new JObject { ["licenseKey"] = "KEY", ["version"] = version, ["updateId"] = updateId }.ToString();

        [Fact]
        public void Updater_FindsTheNextVersion_DownloadsAndUnpacksIt_ThenCountsDown()
        {
            foreach (string version in new[] { "v3.1.1", "v3.1.2" })
            {
                // Each update is a zip named after its version under the update folder, with an
                // UpdateList.xml giving that version.
                using (ZipArchive zip = ZipFile.Open(Path.Combine(dir, "update", version + ".zip"), ZipArchiveMode.Create))
                using (StreamWriter writer = new StreamWriter(zip.CreateEntry("UpdateList.xml").Open()))
                    writer.Write("<Root><Version>" + version + "</Version></Root>");
            }
            UpdaterHttp web = new UpdaterHttp();

            JObject check = JObject.Parse(web.getWebRequestJSON(url + "/app/update.do", UpdateCheck("v3.1.0", null), true));
            // From v3.1.0 the next version is v3.1.1 and the last is v3.1.2. restCount is 2, the
            // number of versions still above the current one.
            Assert.Equal(("S", "v3.1.1", "2", "v3.1.2"), ((string)check["result"], (string)check["nextVersion"], (string)check["restCount"], (string)check["finalVersion"]));

            string zipPath = Path.Combine(dir, "updatedata_v3.1.1.zip");
            // The download is addressed by the nextId from the check, not by the version string,
            // and the zip is unpacked to compare its UpdateList.xml.
            Assert.Equal("success", web.getWebRequestDownload(url + "/app/file.do", new JObject { ["updateId"] = check["nextId"] }.ToString(), zipPath));
            ZipClass.ExtractZIPFile(zipPath, Path.Combine(dir, "v3.1.1"));
            Assert.Equal("<Root><Version>v3.1.1</Version></Root>", File.ReadAllText(Path.Combine(dir, "v3.1.1", "UpdateList.xml")));

            // After installing it, the updater asks again with the version and id it installed
            JObject next = JObject.Parse(web.getWebRequestJSON(url + "/app/update.do", UpdateCheck("v3.1.1", (string)check["nextId"]), true));
            // After installing v3.1.1, one version remains, so restCount drops to 1 and v3.1.2 is
            // offered next.
            Assert.Equal(("v3.1.2", "1"), ((string)next["nextVersion"], (string)next["restCount"]));
        }

        [Fact]
        public void UpdaterDownload_OfAnUnknownUpdate_ReturnsTheRefusalAsText_AndWritesNoFile()
        {
            string zipPath = Path.Combine(dir, "updatedata_v9.zip");

            // On refusal the download call returns the server's JSON reply in place of success, so
            // the reply is parsed for its error code.
            string reply = new UpdaterHttp().getWebRequestDownload(url + "/app/file.do", "{\"updateId\":\"v9.0.0\"}", zipPath);

            Assert.Equal("002", (string)JObject.Parse(reply)["errorCode"]);
            // Nothing is saved for the refused update, so the target path must not exist.
            Assert.False(File.Exists(zipPath));
        }

        [Fact]
        public void LicenceVerification_IsRefused()
        {
            JObject request = new JObject { ["verifyType"] = "N", ["licenseKey"] = "KEY", ["userName"] = "kim", ["organization"] = "lab", ["mac"] = "00-11-22-33-44-55" };

            string reply = new UpdaterHttp().getWebRequestJSON(url + "/app/verify.do", request.ToString(), true);

            // The server answers F to the verify request.
            Assert.Equal("F", (string)JObject.Parse(reply)["result"]);
        }
    }
}
