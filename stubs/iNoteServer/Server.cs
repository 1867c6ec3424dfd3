// Stand-in for the i-Note server, which these machines cannot have: the main (shared folder) server, the licence
// server, the update server and the timestamp server, all on 127.0.0.1 and serving the /app/... paths on every port
// given. Start: iNoteServer.exe <data folder> <port> [<port> ...]
// The data folder holds users.txt (one user a line: "id password [name]"; a password change rewrites it), files\
// (the uploaded note files, named by file id) and update\ (the update packages <version>.zip, with an optional
// <version>.txt holding the description). Projects, notes and sessions are kept in memory.
// The licence endpoints always refuse. The timestamp service imitates no certificate authority: timestamp.do gives
// back the uploaded PDF with this stand-in's own date and time written on its pages (PdfStamp.cs, shared with
// stubs/SignPDF), and timestampCheck.do answers tsUse "N", so the personal folder asks the timestamp server
// (ts_ServerIP) and the shared folder its own server, both served here.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json.Linq;

namespace iNoteServer
{
    /// <summary>
    /// One HttpListener serves every port. Each request body is read whole, then handled under a
    /// lock on this instance, so the in-memory users, sessions, projects, notes and file names
    /// change one request at a time. Handle answers a JObject (sent as JSON), a byte array (sent as
    /// a download) or null (sent as 404).
    /// </summary>
    public class Server
    {
        /// <summary>
        /// The fields a project create or modify request may set; a new project starts with all of
        /// them empty except status "R" and manager, the creator's name.
        /// </summary>
        static readonly string[] ProjectFields = { "id", "name", "description", "code", "manager", "title", "majorDept", "orderDept", "partnerDept", "startDate", "endDate", "status" };
        /// <summary>
        /// The fields a note create or modify request may set; id and creDate are among them, so a
        /// client value replaces the generated one.
        /// </summary>
        static readonly string[] NoteFields = { "projectId", "id", "name", "description", "creator", "creDate", "status", "orgFileId", "pdfFileId", "inspector" };

        readonly HttpListener listener = new HttpListener();
        readonly string dataDir;
        /// <summary>
        /// [0] is the password, [1] the display name, which is the id itself when the users.txt
        /// line gives none.
        /// </summary>
        readonly Dictionary<string, string[]> users = new Dictionary<string, string[]>();  // id -> password, name
        readonly Dictionary<string, string> sessions = new Dictionary<string, string>();   // session cookie -> user id
        /// <summary>
        /// Held only in memory: after a restart the stored files still download, but their names
        /// come back as "".
        /// </summary>
        readonly Dictionary<string, string> fileNames = new Dictionary<string, string>();  // file id -> uploaded name
        readonly List<JObject> projects = new List<JObject>();
        readonly List<JObject> notes = new List<JObject>();

        /// <summary>
        /// Each line of users.txt is split on spaces into at most three pieces, so a name may
        /// contain spaces: "kim pw Kim Min" gives id kim, password pw, name "Kim Min". Lines with
        /// fewer than two pieces are skipped, and a later line with the same id replaces an earlier
        /// one.
        /// </summary>
        public Server(string dataDir, params int[] ports)
        {
            this.dataDir = dataDir;
            Directory.CreateDirectory(Path.Combine(dataDir, "files"));
            Directory.CreateDirectory(Path.Combine(dataDir, "update"));
            if (File.Exists(UserFile))
                foreach (string[] f in File.ReadAllLines(UserFile).Select(l => l.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries)).Where(f => f.Length >= 2))
                    users[f[0]] = new[] { f[1], f.Length > 2 ? f[2] : f[0] };
            foreach (int port in ports)
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        string UserFile => Path.Combine(dataDir, "users.txt");

        string FilePath(string fileId) => Path.Combine(dataDir, "files", fileId);

        /// <summary>
        /// Starts the accept loop that Accept keeps going; a port that cannot be bound makes
        /// listener.Start throw.
        /// </summary>
        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(Accept, null);
        }

        /// <summary>
        /// Each completed accept re-arms the next one before serving, so a slow request does not
        /// stop new connections from being taken.
        /// </summary>
        void Accept(IAsyncResult ar)
        {
            HttpListenerContext c;
            try
            {
                c = listener.EndGetContext(ar);
            }
            catch (Exception)
            {
                // Stop closes the listener, which makes the pending EndGetContext throw; returning
                // here without re-arming ends the loop.
                return;  // stopped
            }
            listener.BeginGetContext(Accept, null);
            Serve(c);
        }

        public void Stop() => listener.Close();

        static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: iNoteServer <data folder> <port> [<port> ...]");
                return;
            }
            // Every argument after the folder must be an integer port, or int.Parse throws before
            // the server starts.
            Server server = new Server(args[0], args.Skip(1).Select(int.Parse).ToArray());
            server.Start();
            Console.WriteLine("i-Note server stand-in on 127.0.0.1, ports " + string.Join(", ", args.Skip(1)) + ". Enter stops it.");
            Console.ReadLine();
            server.Stop();
        }

        /// <summary>
        /// An exception anywhere, such as malformed JSON in the body, answers 500; the response is
        /// always closed in finally, also after 404 and 500.
        /// </summary>
        void Serve(HttpListenerContext c)
        {
            try
            {
                byte[] body;
                using (MemoryStream ms = new MemoryStream())
                {
                    c.Request.InputStream.CopyTo(ms);
                    body = ms.ToArray();
                }
                object reply;
                lock (this)
                {
                    reply = Handle(c, body);
                    if (reply is JObject)
                        reply = reply.ToString();
                }
                // Handle gives null only for a path it does not know.
                if (reply == null)
                {
                    c.Response.StatusCode = 404;
                    return;
                }
                // A file goes out as exactly application/download with its length: the callers test both
                byte[] bytes = reply as byte[] ?? Encoding.UTF8.GetBytes(reply.ToString());
                // Anything that is not a byte array, including an already serialised JObject, goes
                // out as UTF-8 JSON.
                c.Response.ContentType = reply is byte[] ? "application/download" : "application/json; charset=UTF-8";
                c.Response.ContentLength64 = bytes.Length;
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                c.Response.StatusCode = 500;
            }
            finally
            {
                c.Response.Close();
            }
        }

        /// <summary>
        /// Gives {"result":"S"}, plus one extra property when key is set.
        /// </summary>
        static JObject Ok(string key = null, JToken value = null)
        {
            JObject r = new JObject { ["result"] = "S" };
            if (key != null)
                r[key] = value;
            return r;
        }

        /// <summary>
        /// Gives {"result":"F","errorCode":code}; callers tell failures apart only by the code.
        /// </summary>
        static JObject Fail(string errorCode) => new JObject { ["result"] = "F", ["errorCode"] = errorCode };

        static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        /// <summary>
        /// Find gives the first project whose id matches, or null when none does.
        /// </summary>
        JObject Project(string id) => projects.Find(p => (string)p["id"] == id);

        JObject Note(string id) => notes.Find(n => (string)n["id"] == id);

        // The notes of idList, or null when one of them is missing
        List<JObject> Notes(JToken idList)
        {
            // A request with no idList selects an empty list, not null, so the bulk note jobs then
            // succeed and change nothing.
            List<JObject> list = (idList?.Values<string>() ?? Enumerable.Empty<string>()).Select(Note).ToList();
            return list.Contains(null) ? null : list;
        }

        /// <summary>
        /// Gives "" for a null file id or one no upload named.
        /// </summary>
        string FileName(string fileId) => fileId != null && fileNames.TryGetValue(fileId, out string name) ? name : "";

        /// <summary>
        /// A lock held by the same user does not count, so the locker can still change what it
        /// locked.
        /// </summary>
        static bool LockedByOther(JObject o, string user) => (string)o["lockFlag"] == "Y" && (string)o["lockerId"] != user;

        // A note of a project locked by another is locked to this user as well
        bool NoteLockedByOther(JObject n, string user) => LockedByOther(n, user) || LockedByOther(Project((string)n["projectId"]), user);

        /// <summary>
        /// Unlocking clears lockerId and lockerName to "" rather than removing them.
        /// </summary>
        void Lock(JObject o, string user, bool locked)
        {
            o["lockFlag"] = locked ? "Y" : "N";
            o["lockerId"] = locked ? user : "";
            o["lockerName"] = locked ? users[user][1] : "";
        }

        void Modified(JObject note, string user)
        {
            note["modifierId"] = user;
            note["modifierName"] = users[user][1];
            note["modDate"] = Now();
        }

        /// <summary>
        /// Only fields that are present and not JSON null are copied; missing fields keep their old
        /// value, and null cannot clear a field.
        /// </summary>
        static void Copy(JToken from, JObject to, string[] fields)
        {
            foreach (string f in fields)
                if (from[f] != null && from[f].Type != JTokenType.Null)
                    to[f] = from[f];
        }

        /// <summary>
        /// Each note is deep-cloned, so the added file names, managerId and the project's lock go
        /// only into the reply. A project locked by another user replaces each of its notes' own
        /// lock fields, so the client sees the note as locked too. userId tells the caller who it
        /// is logged in as.
        /// </summary>
        JObject NoteList(string user, IEnumerable<JObject> list)
        {
            JArray array = new JArray();
            foreach (JObject n in list)
            {
                JObject r = (JObject)n.DeepClone();
                r["orgFileName"] = FileName((string)n["orgFileId"]);
                r["pdfFileName"] = FileName((string)n["pdfFileId"]);
                JObject prj = Project((string)n["projectId"]);
                r["managerId"] = prj?["managerId"];
                if (LockedByOther(prj, user))
                    Copy(prj, r, new[] { "lockFlag", "lockerId", "lockerName" });
                array.Add(r);
            }
            JObject reply = Ok("noteList", array);
            reply["userId"] = user;
            return reply;
        }

        /// <summary>
        /// The first switch and the account, update and file paths need no session; every path
        /// after the cookie check does.
        /// </summary>
        object Handle(HttpListenerContext c, byte[] body)
        {
            string path = c.Request.Url.AbsolutePath;
            switch (path)
            {
                case "/app/verify.do":
                case "/app/info/license.do":
                case "/app/auth/license.do":
                    return Fail("001");  // 접속 허용 거부: the licence server refuses every request
                case "/app/timestampCheck.do":
                    // Answering "N" leaves timestamping to the server each folder is set to use.
                    return Ok("tsUse", "N");
                case "/app/timestamp.do":
                    Multipart(c.Request.ContentType, body, out _, out byte[] pdf);
                    // The timestamp goes top right (place 3); a body without a file part fails
                    // with no errorCode.
                    return pdf == null ? new JObject { ["result"] = "F" } : (object)PdfStamp.Stamp(pdf, "Timestamp " + Now(), null, null, 3);
                case "/app/auth/check.do":
                    return Ok();
                case "/app/auth/processing":
                    // Login comes as a URL-encoded form, not JSON; an unknown id and a wrong
                    // password both fail with 001.
                    var form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
                    string id = form["username"] ?? "";
                    if (!users.ContainsKey(id) || users[id][0] != form["password"])
                        return Fail("001");
                    // The session key is a Guid as 32 hex digits, sent back as the JSESSIONID
                    // cookie.
                    string session = Guid.NewGuid().ToString("N");
                    sessions[session] = id;
                    c.Response.SetCookie(new Cookie("JSESSIONID", session, "/"));
                    return Ok("userId", id);
            }

            // JSON is parsed only when the Content-Type says application/json; any other body
            // leaves an empty request, so every field reads as null.
            JObject req = body.Length > 0 && (c.Request.ContentType ?? "").StartsWith("application/json")
                ? JObject.Parse(Encoding.UTF8.GetString(body)) : new JObject();
            if (path == "/app/auth/account.do")
                return !users.ContainsKey((string)req["id"] ?? "") ? Fail("016") : users[(string)req["id"]][0] != (string)req["password"] ? Fail("008") : Ok();
            if (path == "/app/update.do")
                return Update((string)req["updateId"] ?? (string)req["version"]);
            if (path == "/app/file.do")
            {
                // The package is matched by its exact file name without .zip, so updateId "1.2"
                // does not find "v1.2.zip" even though ParseVersion reads both alike; the nextId
                // that update.do gives is that name and matches.
                string package = Packages().Select(p => p.Item2).FirstOrDefault(p => Path.GetFileNameWithoutExtension(p) == (string)req["updateId"]);
                return package == null ? Fail("002") : (object)File.ReadAllBytes(package);
            }

            // A missing cookie becomes "", which never matches a session key.
            string cookie = c.Request.Cookies["JSESSIONID"]?.Value ?? "";
            if (!sessions.TryGetValue(cookie, out string user))
                return Fail("001");
            // These three lookups run for every path: prj from "id", target from "projectId",
            // selected from "idList" (null when any listed note is unknown).
            JObject prj = Project((string)req["id"]);
            JObject target = Project((string)req["projectId"]);
            List<JObject> selected = Notes(req["idList"]);
            switch (path)
            {
                case "/app/auth/logout":
                    sessions.Remove(cookie);
                    return Ok();
                case "/app/project/list.do":
                    return Ok("projectList", new JArray(projects));
                case "/app/project/info.do":
                    return prj == null ? Fail("003") : Ok("projectData", prj);
                case "/app/project/create.do":
                    // 013 when the id already exists or a non-empty code is already used by
                    // another project.
                    if (prj != null || !string.IsNullOrEmpty((string)req["code"]) && projects.Any(p => (string)p["code"] == (string)req["code"]))
                        return Fail("013");
                    // Every field the client's project info read takes is there; a project given no status is 준비 (R)
                    prj = new JObject(ProjectFields.Select(f => new JProperty(f, f == "status" ? "R" : f == "manager" ? users[user][1] : "")));
                    // A request id that no project has replaces this Guid in the Copy below.
                    prj["id"] = Guid.NewGuid().ToString();
                    prj["managerId"] = user;
                    prj["storageId"] = "";
                    Copy(req, prj, ProjectFields);
                    // A new project starts unlocked, with lockFlag "N" and empty locker fields.
                    Lock(prj, user, false);
                    projects.Add(prj);
                    return Ok();
                case "/app/project/modify.do":
                    if (prj == null)
                        return Fail("003");
                    // An unlocked project can be modified by any logged-in user.
                    if (LockedByOther(prj, user))
                        return Fail("012");
                    Copy(req, prj, ProjectFields);
                    return Ok();
                case "/app/project/delete.do":
                    // All-or-nothing: every listed project must exist and none may be locked by
                    // another user before any is removed; their notes go with them, while their
                    // files stay on disk.
                    List<JObject> deleted = (req["idList"]?.Values<string>() ?? Enumerable.Empty<string>()).Select(Project).ToList();
                    if (deleted.Contains(null))
                        return Fail("003");
                    if (deleted.Any(p => LockedByOther(p, user)))
                        return Fail("012");
                    foreach (JObject p in deleted)
                    {
                        projects.Remove(p);
                        notes.RemoveAll(n => (string)n["projectId"] == (string)p["id"]);
                    }
                    return Ok();
                case "/app/project/lock.do":
                case "/app/project/unlock.do":
                    if (prj == null)
                        return Fail("003");
                    // Locking twice by the same user, or unlocking a project that is not locked,
                    // succeeds.
                    if (LockedByOther(prj, user))
                        return Fail(path.EndsWith("/lock.do") ? "010" : "011");
                    Lock(prj, user, path.EndsWith("/lock.do"));
                    return Ok();
                case "/app/project/export.do":
                    // noteCheck selects the original note files and backupCheck the PDFs; either
                    // defaults to true when missing.
                    return prj == null ? Fail("003") : (object)Export(prj, (bool?)req["noteCheck"] ?? true, (bool?)req["backupCheck"] ?? true);
                case "/app/note/list.do":
                    return target == null ? Fail("003") : NoteList(user, notes.Where(n => (string)n["projectId"] == (string)target["id"]));
                case "/app/note/info.do":
                    return selected == null ? Fail("005") : NoteList(user, selected);
                case "/app/note/create.do":
                    // Every note is checked before any is added: 003 when a project is missing,
                    // 002 when a given id is taken.
                    JToken[] created = req["noteList"]?.ToArray() ?? new JToken[0];
                    if (created.Any(n => Project((string)n["projectId"]) == null))
                        return Fail("003");
                    if (created.Any(n => Note((string)n["id"]) != null))
                        return Fail("002");
                    foreach (JToken n in created)
                    {
                        // Registrant and dates are set here, then Copy may replace id and creDate
                        // with client values, and Modified stamps the modifier.
                        JObject note = new JObject { ["id"] = Guid.NewGuid().ToString(), ["creDate"] = Now(), ["regDate"] = Now(), ["registrantId"] = user };
                        Copy(n, note, NoteFields);
                        Modified(note, user);
                        Lock(note, user, false);
                        notes.Add(note);
                    }
                    return Ok();
                case "/app/note/modify.do":
                    JToken[] changes = req["noteList"]?.ToArray() ?? new JToken[0];
                    // As with create, every note is checked first, so a refused request changes
                    // none of them.
                    if (changes.Any(n => Note((string)n["id"]) == null))
                        return Fail("005");
                    if (changes.Any(n => NoteLockedByOther(Note((string)n["id"]), user)))
                        return Fail("012");
                    foreach (JToken n in changes)
                    {
                        Copy(n, Note((string)n["id"]), NoteFields);
                        Modified(Note((string)n["id"]), user);
                    }
                    return Ok();
                case "/app/note/delete.do":
                case "/app/note/move.do":
                case "/app/note/copy.do":
                case "/app/note/lock.do":
                case "/app/note/unlock.do":
                case "/app/note/requestInspection.do":
                case "/app/note/cancelInspection.do":
                    if (selected == null)
                        return Fail("005");
                    if (path.EndsWith("/move.do") || path.EndsWith("/copy.do"))
                    {
                        if (target == null)
                            return Fail("003");
                    }
                    // A copy leaves its source unchanged, so the source's lock does not block it;
                    // the failure code follows the job: 010 lock, 011 unlock, 012 otherwise.
                    if (!path.EndsWith("/copy.do") && selected.Any(n => NoteLockedByOther(n, user)))
                        return Fail(path.EndsWith("/lock.do") ? "010" : path.EndsWith("/unlock.do") ? "011" : "012");
                    foreach (JObject n in selected)
                        NoteJob(path.Substring(path.LastIndexOf('/') + 1), n, user, (string)req["projectId"]);
                    return Ok();
                case "/app/note/deleteFile.do":
                    // Removes only the note's PDF file and clears pdfFileId; 015 when the note has
                    // no PDF or its file is gone.
                    JObject pdfNote = Note((string)req["noteId"]);
                    if (pdfNote == null)
                        return Fail("005");
                    string pdf = (string)pdfNote["pdfFileId"];
                    if (string.IsNullOrEmpty(pdf) || !File.Exists(FilePath(pdf)))
                        return Fail("015");
                    File.Delete(FilePath(pdf));
                    pdfNote["pdfFileId"] = "";
                    Modified(pdfNote, user);
                    return Ok();
                case "/app/file/upload.do":
                    return Upload(c.Request.ContentType, body);
                case "/app/file/download.do":
                    string fileId = (string)req["fileId"] ?? "";
                    // The id must be a bare file name: "a/b" or "..\x" differs from
                    // Path.GetFileName and is refused with 015, so reads stay inside the files
                    // folder.
                    return fileId == "" || fileId != Path.GetFileName(fileId) || !File.Exists(FilePath(fileId))
                        ? Fail("015") : (object)File.ReadAllBytes(FilePath(fileId));
                case "/app/info/password.do":
                    if (users[user][0] != (string)req["oldPassword"])
                        return Fail("008");
                    users[user][0] = (string)req["newPassword"];
                    // Rewrites users.txt with every user as "id password name", the form the
                    // constructor reads back.
                    File.WriteAllLines(UserFile, users.Select(u => u.Key + " " + u.Value[0] + " " + u.Value[1]));
                    return Ok();
            }
            // Reached only with a valid session; an unknown path without one already got 001.
            return null;
        }

        /// <summary>
        /// Delete and lock/unlock return before the modifier stamp; move, copy and the inspection
        /// jobs end at Modified, for a copy on the new note only.
        /// </summary>
        void NoteJob(string job, JObject n, string user, string projectId)
        {
            switch (job)
            {
                case "delete.do":
                    // The note's files stay on disk.
                    notes.Remove(n);
                    return;
                case "move.do":
                    n["projectId"] = projectId;
                    break;
                case "copy.do":
                    // The copy gets a new id, the target project and this user as registrant. Each
                    // of its files is copied under a new id, so deleting one note's PDF leaves the
                    // other's; a missing source file leaves the copy's field "".
                    n = (JObject)n.DeepClone();
                    n["id"] = Guid.NewGuid().ToString();
                    n["projectId"] = projectId;
                    n["regDate"] = Now();
                    n["registrantId"] = user;
                    foreach (string key in new[] { "orgFileId", "pdfFileId" })
                    {
                        string from = (string)n[key];
                        n[key] = "";
                        if (!string.IsNullOrEmpty(from) && File.Exists(FilePath(from)))
                        {
                            n[key] = Guid.NewGuid().ToString();
                            File.Copy(FilePath(from), FilePath((string)n[key]));
                            fileNames[(string)n[key]] = FileName(from);
                        }
                    }
                    // The copy starts unlocked whatever the source's lock.
                    Lock(n, user, false);
                    notes.Add(n);
                    break;
                case "lock.do":
                case "unlock.do":
                    Lock(n, user, job == "lock.do");
                    return;
                case "requestInspection.do":
                    n["status"] = "A";  // 점검요청
                    break;
                case "cancelInspection.do":
                    // Cancelling sets status "C".
                    n["status"] = "C";
                    break;
            }
            Modified(n, user);
        }

        // multipart/form-data: the "file" part is stored under the "id" part; modifyFlag "Y" replaces a stored file
        JObject Upload(string contentType, byte[] body)
        {
            // The "id" field names the stored file and must be a bare file name. Without
            // modifyFlag "Y" an existing file is overwritten as well; with it, the file must
            // already exist.
            Dictionary<string, string> fields = Multipart(contentType, body, out string fileName, out byte[] file);
            fields.TryGetValue("id", out string fileId);
            if (file == null || string.IsNullOrEmpty(fileId) || fileId != Path.GetFileName(fileId))
                return Fail("015");
            if (fields.TryGetValue("modifyFlag", out string flag) && flag == "Y" && !File.Exists(FilePath(fileId)))
                return Fail("015");
            File.WriteAllBytes(FilePath(fileId), file);
            // The uploaded name is remembered for lists, exports and copies.
            fileNames[fileId] = fileName;
            return Ok();
        }

        // The fields of a multipart/form-data body, and the name and bytes of its file part (null when it has none)
        static Dictionary<string, string> Multipart(string contentType, byte[] body, out string fileName, out byte[] file)
        {
            Encoding latin1 = Encoding.GetEncoding(28591);  // one char a byte, so the file bytes come through whole
            // "multipart/form-data; boundary=XYZ" gives "--XYZ", the delimiter that begins each
            // part in the body.
            string boundary = "--" + contentType.Substring(contentType.IndexOf("boundary=") + 9);
            fileName = null;
            file = null;
            Dictionary<string, string> fields = new Dictionary<string, string>();
            // Splitting on CRLF plus delimiter leaves each part's content without the CRLF that
            // ends it; the first piece still holds its headers after "--XYZ", and the closing "--"
            // piece has no blank line and is skipped.
            foreach (string part in latin1.GetString(body).Split(new[] { "\r\n" + boundary }, StringSplitOptions.None))
            {
                int split = part.IndexOf("\r\n\r\n");
                if (split < 0)
                    continue;
                // The headers are turned back into UTF-8 so that non-ASCII file names come
                // through; the filename must follow name directly after "; ".
                Match m = Regex.Match(Encoding.UTF8.GetString(latin1.GetBytes(part.Substring(0, split))), "name=\"([^\"]*)\"(; filename=\"([^\"]*)\")?");
                string content = part.Substring(split + 4);
                // A part with a filename is the file; with several, the last one wins.
                if (m.Groups[3].Success)
                {
                    fileName = m.Groups[3].Value;
                    file = latin1.GetBytes(content);
                }
                else
                    fields[m.Groups[1].Value] = Encoding.UTF8.GetString(latin1.GetBytes(content));
            }
            return fields;
        }

        /// <summary>
        /// Each note's files go in as "&lt;note id&gt;/&lt;uploaded name, else file id&gt;". The
        /// archive is left open on ms and disposed before ToArray, since it writes its directory on
        /// dispose.
        /// </summary>
        byte[] Export(JObject prj, bool noteFiles, bool pdfFiles)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    foreach (JObject n in notes.Where(n => (string)n["projectId"] == (string)prj["id"]))
                    {
                        // noteFiles selects orgFileId and pdfFiles pdfFileId; an id left null or
                        // with no file is skipped.
                        foreach (string fileId in new[] { noteFiles ? (string)n["orgFileId"] : null, pdfFiles ? (string)n["pdfFileId"] : null })
                        {
                            if (string.IsNullOrEmpty(fileId) || !File.Exists(FilePath(fileId)))
                                continue;
                            byte[] bytes = File.ReadAllBytes(FilePath(fileId));
                            using (Stream s = zip.CreateEntry(n["id"] + "/" + (FileName(fileId) != "" ? FileName(fileId) : fileId)).Open())
                                s.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
                return ms.ToArray();
            }
        }

        // The update packages, oldest first
        List<Tuple<Version, string>> Packages() => Directory.GetFiles(Path.Combine(dataDir, "update"), "*.zip")
            .Select(f => Tuple.Create(ParseVersion(Path.GetFileNameWithoutExtension(f)), f))
            .Where(p => p.Item1 != null).OrderBy(p => p.Item1).ToList();

        /// <summary>
        /// A leading v or V is dropped: "v1.2.3" gives 1.2.3. A single number such as "1" does not
        /// parse as a Version, so such a package is ignored.
        /// </summary>
        static Version ParseVersion(string v) => Version.TryParse((v ?? "").TrimStart('v', 'V'), out Version r) ? r : null;

        // The packages after the installed version: the next one, how many remain and the last one
        JObject Update(string installed)
        {
            Version current = ParseVersion(installed);
            // 001 when the installed version does not parse.
            if (current == null)
                return Fail("001");  // 현재 버전을 찾을 수 없음
            // Only strictly newer packages count: installed 1.0 with packages 1.0, 1.1 and 1.2
            // gives 1.1 next, restCount "2" and final 1.2.
            List<string> rest = Packages().Where(p => p.Item1 > current).Select(p => p.Item2).ToList();
            string next = rest.FirstOrDefault(), last = rest.LastOrDefault();
            string nextVersion = next == null ? "" : Path.GetFileNameWithoutExtension(next);
            string description = Path.ChangeExtension(next ?? "", ".txt");
            // With nothing newer, nextVersion is "", restCount "0" and finalVersion the installed
            // string as sent; counts are strings and dates are the package files' write dates as
            // yyyyMMdd.
            return new JObject
            {
                ["result"] = "S",
                ["nextVersion"] = nextVersion,
                ["nextId"] = nextVersion,
                ["restCount"] = rest.Count.ToString(),
                ["nextRegDate"] = next == null ? "" : File.GetLastWriteTime(next).ToString("yyyyMMdd"),
                ["nextDescription"] = next != null && File.Exists(description) ? File.ReadAllText(description) : "",
                ["finalVersion"] = last == null ? installed : Path.GetFileNameWithoutExtension(last),
                ["finalRegDate"] = last == null ? "" : File.GetLastWriteTime(last).ToString("yyyyMMdd"),
            };
        }
    }
}
