// Stand-in for the sync client's file server, written for this project from the client's own calls
// (003 service classes, 005 MainHelper/HttpDownload). It keeps the folders and files of the personal
// (onlinedisk) and enterprise (sharedisk) spaces in a data folder: meta.json for the records,
// blobs/<id> for file contents, partial/ for unfinished chunked uploads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FileServer
{
    /// <summary>
    /// One folder or file. parentId 0 is the root of its space.
    /// </summary>
    public class Item
    {
        public long id;
        public string type;
        public long parentId;
        public string name;
        public bool folder;
        public long size;
        public string md5;
        public long version;
        public long createTime;
        public long updateTime;
    }

    /// <summary>
    /// Everything kept in meta.json.
    /// </summary>
    public class Meta
    {
        public long nextId = 4;
        public List<Item> items = new List<Item>();
        public Dictionary<string, string> sessions = new Dictionary<string, string>();
        public Dictionary<string, long> users = new Dictionary<string, long>();
        public string rsaKey;
    }

    /// <summary>
    /// A refusal sent back as the reply's statusCode (or as the raw body on raw-text endpoints).
    /// </summary>
    public class Refusal : Exception
    {
        public Refusal(string statusCode) : base(statusCode)
        {
        }
    }

    public class StandInServer : IDisposable
    {
        /// <summary>
        /// File types this server refuses to take, as the unsupporttype probe reports them.
        /// </summary>
        private const string UnsupportedTypes = "exe,bat,cmd,vbs";

        /// <summary>
        /// The one enterprise every account belongs to.
        /// </summary>
        private const long EntId = 1;

        private const string JsonType = "application/json; charset=utf-8";

        private readonly int port;
        private readonly string dataFolder;
        private readonly object gate = new object();
        private Meta meta;
        private HttpListener listener;

        public StandInServer(int port, string dataFolder)
        {
            this.port = port;
            this.dataFolder = Path.GetFullPath(dataFolder);
        }

        /// <summary>
        /// Loads the data folder and returns once listening on http://127.0.0.1:port/.
        /// </summary>
        public void Start()
        {
            Directory.CreateDirectory(Path.Combine(dataFolder, "blobs"));
            Directory.CreateDirectory(Path.Combine(dataFolder, "partial"));
            string metaPath = Path.Combine(dataFolder, "meta.json");
            meta = File.Exists(metaPath) ? JsonConvert.DeserializeObject<Meta>(File.ReadAllText(metaPath)) : new Meta();
            if (meta.rsaKey == null)
            {
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
                {
                    meta.rsaKey = rsa.ToXmlString(true);
                }
                Save();
            }
            HttpListener started = new HttpListener();
            started.Prefixes.Add("http://127.0.0.1:" + port + "/");
            started.Start();
            listener = started;
            new Thread(() => Accept(started)) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            if (listener != null)
            {
                listener.Close();
                listener = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Accept(HttpListener from)
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = from.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                new Thread(() => Handle(ctx)) { IsBackground = true }.Start();
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            try
            {
                string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
                if (path == "onlinedisk/download")
                {
                    Download(ctx);
                    return;
                }
                MemoryStream body = new MemoryStream();
                ctx.Request.InputStream.CopyTo(body);
                lock (gate)
                {
                    try
                    {
                        Route(ctx, path, body.ToArray());
                    }
                    catch (Refusal r)
                    {
                        Send(ctx, 200, JsonType, JsonConvert.SerializeObject(new { statusCode = r.Message, error = r.Message, data = (object)null }));
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    Send(ctx, 500, "text/plain; charset=utf-8", ex.Message);
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                try
                {
                    ctx.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private void Route(HttpListenerContext ctx, string path, byte[] body)
        {
            HttpListenerRequest req = ctx.Request;
            JObject d;
            switch (path)
            {
                case "unsupporttype":
                    // ClientSystemService cuts the list out of the raw text: it must follow the second colon.
                    Send(ctx, 200, JsonType, JsonConvert.SerializeObject(new { data = new { types = UnsupportedTypes }, statusCode = "OK" }));
                    return;
                case "getpublickey":
                    using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                    {
                        rsa.FromXmlString(meta.rsaKey);
                        Ok(ctx, new JObject { ["publicKey"] = rsa.ToXmlString(false) });
                    }
                    return;
                case "os/login":
                case "os/java/pub/user/resignin":
                    {
                        // Any account and password are taken; the token only maps back to the account.
                        string account = S(Data(body), "account");
                        string token = Guid.NewGuid().ToString("N");
                        meta.sessions[token] = account;
                        UserId(account);
                        Save();
                        Cookie ocid = req.Cookies["ocid"];
                        JObject logon = new JObject
                        {
                            ["ut"] = token,
                            ["ocid"] = ocid != null && ocid.Value != "" ? ocid.Value : Guid.NewGuid().ToString("N"),
                            ["account"] = account,
                            ["vip"] = false
                        };
                        if (path == "os/login")
                        {
                            Ok(ctx, logon);
                        }
                        else
                        {
                            Send(ctx, 200, JsonType, logon.ToString(Formatting.None));
                        }
                    }
                    return;
                case "os/java/sc/user/logout":
                    // UserService.Logout posts here.
                    meta.sessions.Remove(req.Headers["ut"] ?? "");
                    Save();
                    Ok(ctx, null);
                    return;
                case "os/java/sc/entinfo":
                    Ok(ctx, new JObject { ["entId"] = EntId });
                    return;
                case "os/java/sc/user/current":
                    {
                        string account;
                        if (!meta.sessions.TryGetValue(req.Headers["ut"] ?? "", out account))
                        {
                            account = req.Headers["ua"] ?? "";
                        }
                        Ok(ctx, new JObject { ["userId"] = UserId(account), ["entId"] = EntId, ["userName"] = account, ["diskEnabled"] = true });
                    }
                    return;
                case "os/java/sc/file/disksise":
                case "os/java/sc/disk/getPersonalDiskUsedSizeByUserId":
                    Ok(ctx, new JObject { ["usedSize"] = meta.items.Where(i => i.type == "onlinedisk").Sum(i => i.size) });
                    return;
                case "os/java/pub/feed":
                    File.AppendAllText(Path.Combine(dataFolder, "feedback.txt"), Data(body).ToString(Formatting.None) + "\n");
                    Ok(ctx, null);
                    return;
                case "os/java/sc/files":
                    {
                        d = Data(body);
                        IEnumerable<Item> page = Children(Folder(L(d, "folderId")), S(d, "type")).Skip((int)L(d, "skip"));
                        if (L(d, "max") > 0)
                        {
                            page = page.Take((int)L(d, "max"));
                        }
                        Ok(ctx, new JObject { ["files"] = new JArray(page.Select(Dto)) });
                    }
                    return;
                case "os/java/sc/folders":
                    if (req.HttpMethod == "GET")
                    {
                        long parentId = Folder(long.Parse(req.QueryString["fileid"]));
                        Ok(ctx, new JObject { ["files"] = new JArray(Children(parentId, req.QueryString["type"]).Where(i => i.folder).Select(Dto)) });
                    }
                    else
                    {
                        // An existing folder of that name is handed back as it is.
                        d = Data(body);
                        long parentId = Folder(L(d, "parentId"));
                        Item same = Sibling(parentId, S(d, "type"), S(d, "name"));
                        if (same != null && !same.folder)
                        {
                            throw new Refusal("errorSameFile");
                        }
                        Ok(ctx, Dto(same ?? Add(new Item { type = S(d, "type"), parentId = parentId, name = S(d, "name"), folder = true, md5 = "" })));
                    }
                    return;
                case "os/java/sc/file/getComplexFolder":
                    d = Data(body);
                    Send(ctx, 200, JsonType, new JObject { ["files"] = new JArray(Children(Folder(L(d, "fileId")), S(d, "type")).Select(Dto)) }.ToString(Formatting.None));
                    return;
                case "os/java/sc/user/sync/getSyncEntFolders":
                    Send(ctx, 200, JsonType, new JObject { ["folders"] = new JArray(Children(0, "sharedisk").Where(i => i.folder).Select(Dto)) }.ToString(Formatting.None));
                    return;
                case "os/java/sc/file":
                    Ok(ctx, Dto(Existing(long.Parse(req.QueryString["fileid"]))));
                    return;
                case "os/java/sc/file/getFile":
                    Send(ctx, 200, JsonType, Dto(Existing(L(Data(body), "fileId"))).ToString(Formatting.None));
                    return;
                case "os/java/sc/change/file/info":
                    {
                        d = Data(body);
                        Item item = Existing(L(d, "fileId"));
                        Item same = Sibling(item.parentId, item.type, S(d, "name"));
                        if (same != null && same != item)
                        {
                            throw new Refusal(item.folder ? "errorSameFolder" : "errorSameFile");
                        }
                        item.name = S(d, "name");
                        Touch(item);
                        Save();
                        Ok(ctx, Dto(item));
                    }
                    return;
                case "os/java/sc/remove/files":
                    // Deletes are recursive, and ids already gone count as deleted.
                    foreach (JToken f in (JArray)Data(body)["files"] ?? new JArray())
                    {
                        Remove(L(f, "fileId"));
                    }
                    Save();
                    Send(ctx, 200, "text/plain; charset=utf-8", "OK");
                    return;
                case "os/java/sc/entDisk/moveEntFolder":
                case "os/java/sc/entDisk/moveEntFile":
                case "os/java/sc/disk/movePersonalFolder":
                case "os/java/sc/disk/movePersonalFile":
                    Send(ctx, 200, "text/plain; charset=utf-8", Move(Data(body)));
                    return;
                case "download/check":
                    Ok(ctx, new JObject { ["url"] = DownloadUrl(Existing(L(Data(body), "fileId"))) });
                    return;
                case "os/java/sc/file/download":
                    Ok(ctx, new JObject { ["url"] = DownloadUrl(Existing(long.Parse(req.QueryString["fileid"]))) });
                    return;
                case "upload/check":
                    {
                        // The same content already in place is taken as uploaded; otherwise the
                        // length of a matching unfinished chunked upload is reported.
                        d = Data(body);
                        long folderId;
                        Item item = Target(d, out folderId);
                        if (Same(item, d))
                        {
                            Ok(ctx, Uploaded(item));
                            return;
                        }
                        Writable(item, d);
                        string partial = PartialPath(d);
                        Ok(ctx, new JObject { ["fileSize"] = 0, ["uploadedSize"] = File.Exists(partial) ? new FileInfo(partial).Length : 0 });
                    }
                    return;
                case "upload/single":
                    {
                        string fileName;
                        Dictionary<string, byte[]> parts = Multipart(req, body, out fileName);
                        byte[] content = parts["file"];
                        // Without a param part (ServiceUtil.UploadFile) the file goes to the
                        // personal root under its own name.
                        d = parts.ContainsKey("param") ? JObject.Parse(Encoding.UTF8.GetString(parts["param"])) : new JObject
                        {
                            ["type"] = "onlinedisk",
                            ["name"] = fileName,
                            ["size"] = content.Length,
                            ["md5"] = Hex(content)
                        };
                        long folderId;
                        Item item = Target(d, out folderId);
                        if (!Same(item, d))
                        {
                            Writable(item, d);
                            string temp = Path.Combine(dataFolder, "partial", Guid.NewGuid().ToString("N"));
                            File.WriteAllBytes(temp, content);
                            item = Commit(item, d, folderId, temp);
                        }
                        Ok(ctx, Uploaded(item));
                    }
                    return;
                case "upload/section":
                    {
                        string fileName;
                        Dictionary<string, byte[]> parts = Multipart(req, body, out fileName);
                        byte[] block = parts["file"];
                        d = JObject.Parse(Encoding.UTF8.GetString(parts["param"]));
                        long folderId;
                        Item item = Target(d, out folderId);
                        Writable(item, d);
                        // startPosition -1 starts over; otherwise the block goes where the
                        // previous reply's uploadedSize said.
                        string partial = PartialPath(d);
                        long start = Math.Max(0, L(d, "startPosition"));
                        long uploaded = start + block.Length;
                        using (FileStream fs = new FileStream(partial, FileMode.OpenOrCreate))
                        {
                            if (start > fs.Length)
                            {
                                throw new Refusal("errorStartPosition");
                            }
                            fs.SetLength(start);
                            fs.Position = start;
                            fs.Write(block, 0, block.Length);
                        }
                        if (uploaded == L(d, "size"))
                        {
                            Ok(ctx, Uploaded(Commit(item, d, folderId, partial)));
                        }
                        else
                        {
                            Ok(ctx, new JObject { ["uploadedSize"] = uploaded });
                        }
                    }
                    return;
                default:
                    Send(ctx, 404, "text/plain; charset=utf-8", "no such endpoint: " + path);
                    return;
            }
        }

        /// <summary>
        /// Serves a file's current content, honouring "Range: bytes=N-" (and N-M) with a 206.
        /// </summary>
        private void Download(HttpListenerContext ctx)
        {
            FileStream stream;
            lock (gate)
            {
                Item item = meta.items.FirstOrDefault(i => i.id.ToString() == ctx.Request.QueryString["fileid"]);
                string blob = item == null ? "" : Path.Combine(dataFolder, "blobs", item.id.ToString());
                if (!File.Exists(blob))
                {
                    Send(ctx, 404, "text/plain; charset=utf-8", "errorFileDeleted");
                    return;
                }
                stream = new FileStream(blob, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            }
            HttpListenerResponse res = ctx.Response;
            try
            {
                long start = 0;
                long end = stream.Length - 1;
                string range = ctx.Request.Headers["Range"];
                if (range != null && range.StartsWith("bytes="))
                {
                    string[] bounds = range.Substring(6).Split('-');
                    start = long.Parse(bounds[0]);
                    if (bounds[1] != "")
                    {
                        end = Math.Min(end, long.Parse(bounds[1]));
                    }
                    if (start > end)
                    {
                        res.Headers["Content-Range"] = "bytes */" + stream.Length;
                        Send(ctx, 416, "text/plain; charset=utf-8", "range not satisfiable");
                        return;
                    }
                    res.StatusCode = 206;
                    res.Headers["Content-Range"] = "bytes " + start + "-" + end + "/" + stream.Length;
                }
                res.ContentType = "application/octet-stream";
                res.ContentLength64 = end - start + 1;
                stream.Position = start;
                byte[] buffer = new byte[81920];
                long left = end - start + 1;
                int n;
                while (left > 0 && (n = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, left))) > 0)
                {
                    res.OutputStream.Write(buffer, 0, n);
                    left -= n;
                }
            }
            finally
            {
                stream.Close();
            }
        }

        private string Move(JObject d)
        {
            // File moves name the file in fileId, folder moves name the folder in folderId.
            try
            {
                Item item = Existing(L(d, "fileId") > 0 ? L(d, "fileId") : L(d, "folderId"));
                long to = Folder(L(d, "toFolderId"));
                for (long p = to; p != 0; p = Find(p).parentId)
                {
                    if (p == item.id)
                    {
                        throw new Refusal("errorNoPermission");
                    }
                }
                Item same = Sibling(to, item.type, item.name);
                if (same != null && same != item)
                {
                    throw new Refusal("errorSameFile");
                }
                item.parentId = to;
                Touch(item);
                Save();
                return "OK";
            }
            catch (Refusal r)
            {
                return r.Message;
            }
        }

        /// <summary>
        /// The file an upload writes to: the one fileId names, else the one of that name in the
        /// target folder (null for a new file). Refuses unknown folders and refused file types.
        /// </summary>
        private Item Target(JObject d, out long folderId)
        {
            folderId = Folder(L(d, "folderId"));
            string extension = Path.GetExtension(S(d, "name") ?? "").TrimStart('.').ToLowerInvariant();
            if (UnsupportedTypes.Split(',').Contains(extension))
            {
                throw new Refusal("errorUnsupportFileType");
            }
            Item item = Find(L(d, "fileId"));
            return item != null && !item.folder ? item : Sibling(folderId, S(d, "type"), S(d, "name"));
        }

        /// <summary>
        /// A new version may replace the file fileId names, or a same-named file when ignoreSame is set.
        /// </summary>
        private static void Writable(Item item, JObject d)
        {
            if (item != null && (item.folder || (item.id != L(d, "fileId") && !B(d, "ignoreSame"))))
            {
                throw new Refusal("errorSameFile");
            }
        }

        private static bool Same(Item item, JObject d)
        {
            return item != null && !item.folder && item.size == L(d, "size") && string.Equals(item.md5, S(d, "md5"), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Stores the content at contentPath as a new file, or as the next version of item.
        /// </summary>
        private Item Commit(Item item, JObject d, long folderId, string contentPath)
        {
            if (item == null)
            {
                item = Add(new Item { type = S(d, "type"), parentId = folderId, name = S(d, "name") });
            }
            else
            {
                Touch(item);
            }
            item.size = new FileInfo(contentPath).Length;
            item.md5 = S(d, "md5");
            string blob = Path.Combine(dataFolder, "blobs", item.id.ToString());
            File.Delete(blob);
            File.Move(contentPath, blob);
            Save();
            return item;
        }

        private string PartialPath(JObject d)
        {
            string key = string.Join("|", S(d, "type"), L(d, "folderId"), L(d, "shareId"), L(d, "fileId"), S(d, "name"), S(d, "md5"), L(d, "size"));
            return Path.Combine(dataFolder, "partial", Hex(Encoding.UTF8.GetBytes(key)));
        }

        private static string DownloadUrl(Item item)
        {
            return "onlinedisk/download?fileid=" + item.id + "&type=" + item.type;
        }

        private Item Add(Item item)
        {
            item.id = meta.nextId++;
            item.version = 1;
            item.createTime = item.updateTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            meta.items.Add(item);
            Save();
            return item;
        }

        private static void Touch(Item item)
        {
            item.version++;
            item.updateTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        private void Remove(long id)
        {
            Item item = Find(id);
            if (item == null)
            {
                return;
            }
            foreach (Item child in meta.items.Where(i => i.parentId == id).ToList())
            {
                Remove(child.id);
            }
            meta.items.Remove(item);
            File.Delete(Path.Combine(dataFolder, "blobs", id.ToString()));
        }

        private Item Find(long id)
        {
            return meta.items.FirstOrDefault(i => i.id == id);
        }

        private Item Existing(long id)
        {
            Item item = Find(id);
            if (item == null)
            {
                throw new Refusal("errorFileDeleted");
            }
            return item;
        }

        /// <summary>
        /// Ids up to 3 are the client's roots and mean the root of the space (0).
        /// </summary>
        private long Folder(long id)
        {
            if (id < 4)
            {
                return 0;
            }
            Item folder = Find(id);
            if (folder == null || !folder.folder)
            {
                throw new Refusal("errorFolderDeleted");
            }
            return id;
        }

        private List<Item> Children(long parentId, string type)
        {
            return meta.items.Where(i => i.parentId == parentId && (parentId != 0 || i.type == type)).OrderBy(i => i.id).ToList();
        }

        private Item Sibling(long parentId, string type, string name)
        {
            return Children(parentId, type).FirstOrDefault(i => string.Equals(i.name, name, StringComparison.OrdinalIgnoreCase));
        }

        private long UserId(string account)
        {
            long id;
            if (!meta.users.TryGetValue(account, out id))
            {
                id = meta.users[account] = meta.users.Count + 1;
                Save();
            }
            return id;
        }

        private void Save()
        {
            string path = Path.Combine(dataFolder, "meta.json");
            File.WriteAllText(path + ".tmp", JsonConvert.SerializeObject(meta));
            if (File.Exists(path))
            {
                File.Replace(path + ".tmp", path, null);
            }
            else
            {
                File.Move(path + ".tmp", path);
            }
        }

        private static JObject Dto(Item i)
        {
            return new JObject
            {
                ["fileId"] = i.id,
                ["parentId"] = i.parentId,
                ["fileName"] = i.name,
                ["fileType"] = i.type,
                ["folder"] = i.folder,
                ["sysFolder"] = false,
                ["fileSize"] = i.size,
                ["MD5"] = i.md5,
                ["version"] = i.version,
                ["createTime"] = i.createTime,
                ["updateTime"] = i.updateTime
            };
        }

        private static JObject Uploaded(Item item)
        {
            JObject dto = Dto(item);
            dto["uploadedSize"] = item.size;
            return dto;
        }

        private static JObject Data(byte[] body)
        {
            JObject root = body.Length == 0 ? new JObject() : JObject.Parse(Encoding.UTF8.GetString(body));
            return root["data"] as JObject ?? root;
        }

        private static long L(JToken d, string key)
        {
            return (long?)d[key] ?? 0;
        }

        private static string S(JToken d, string key)
        {
            return (string)d[key];
        }

        private static bool B(JToken d, string key)
        {
            return (bool?)d[key] ?? false;
        }

        private static string Hex(byte[] bytes)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", "").ToLowerInvariant();
            }
        }

        private static void Ok(HttpListenerContext ctx, JToken data)
        {
            Send(ctx, 200, JsonType, JsonConvert.SerializeObject(new { statusCode = "OK", error = (string)null, data }));
        }

        private static void Send(HttpListenerContext ctx, int status, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Splits a multipart/form-data body into its parts by name; fileName is the "file" part's filename.
        /// </summary>
        private static Dictionary<string, byte[]> Multipart(HttpListenerRequest req, byte[] body, out string fileName)
        {
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + Regex.Match(req.ContentType, "boundary=\"?([^\";]+)").Groups[1].Value);
            byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            Dictionary<string, byte[]> parts = new Dictionary<string, byte[]>();
            fileName = null;
            int at = IndexOf(body, delimiter, 0);
            while (at >= 0 && at + delimiter.Length + 2 <= body.Length && body[at + delimiter.Length] != '-')
            {
                int headersStart = at + delimiter.Length + 2;
                int next = IndexOf(body, delimiter, headersStart);
                int contentStart = IndexOf(body, headerEnd, headersStart) + 4;
                string headers = Encoding.UTF8.GetString(body, headersStart, contentStart - 4 - headersStart);
                string name = Regex.Match(headers, "\\bname=\"([^\"]*)\"").Groups[1].Value;
                byte[] content = new byte[next - 2 - contentStart];
                Buffer.BlockCopy(body, contentStart, content, 0, content.Length);
                parts[name] = content;
                if (name == "file")
                {
                    fileName = Regex.Match(headers, "filename=\"([^\"]*)\"").Groups[1].Value;
                }
                at = next;
            }
            return parts;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
