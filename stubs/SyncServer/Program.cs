// Stand-in for the ERP's sync server that PelbeTia's MainPage.Main_Sincronizza_Button_Click talks to, and for
// the UDM web API that MainPage.GetTokenAPI/GetUDM call (http://udm-api.example, reached through http_proxy).
//
//   mono SyncServer.exe PORT USER PASSWORD [DATADIR|-] [HTTPPORT]
//
// Binds 127.0.0.1 only. DATADIR (default: data/ beside the exe) holds one text file per DataSet table
// (Articoli, Lotti, Anagrafiche, IndirizziSpedizione, Magazzini, Utenti, Feedback, Ordini .txt), udm.txt and
// udm_login.txt: "//" comment lines at the top, a tab-separated header (column names; ":bool", ":int",
// ":double", ":datetime" mark typed columns, text otherwise), then tab-separated rows. Files are read at every
// sync/request. The rows a terminal sends are appended to DATADIR/ricevuti.txt (tab-separated, a header line
// with the column names written once when the file is created, then one line per row; no comment line).
// Without HTTPPORT the UDM API is not served. One log line per event on stdout.
//
// Sync protocol (little-endian ints, one session at a time, others wait: the app shows "Attesa altri connessi"):
//  C->S 258 bytes: 12010, Modo (0 full sync, 1 "Invio dati veloce"), then 50 cp1252 chars each: client
//       version, Utente, Password, Terminalino, Azienda.
//  S->C 201, then 250 + server version (50 chars)  |  100 on a wrong user/password  |  199 + 8000 chars error.
//  C->S packet 1 (1, gzip size, raw size: 12 bytes), packets 2 (2, n <= 992, n bytes, padding: 1000 bytes
//       each), packet 3 (3, gzip size, raw size): a gzip'd BinaryFormatter DataTable (the "X" rows).
//  S->C 300 (rows stored)  |  199 + 8000 chars (bad data). Then 99 keep-alives (one per table read), 98
//       (compressing), then the DataSet the same way: packet 1, packets 2, packet 3. (The client takes 99/98
//       only between its 300 and packet 1, and nothing may come before the 300.) Any server-side failure,
//       e.g. a missing data file, is answered 199 + its message (the app shows "Errore lato SERVER").
//  C->S 300 when stored  |  199 + 8000 chars on its own error (also after a 100).
// Modo 0 sends all eight tables (IndirizziSpedizione only when its file is there: MainPage checks for that
// table); Modo 1 only Feedback and Ordini (all MainPage reads in that mode).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SyncServer
{
    public static class Program
    {
        const string ServerVersion = "1.1";
        const string UdmHost = "udm-api.example";
        static readonly string[] FullTables = { "Articoli", "Lotti", "Anagrafiche", "IndirizziSpedizione", "Magazzini", "Utenti", "Feedback", "Ordini" };
        static readonly string[] FastTables = { "Feedback", "Ordini" };
        static string User, Password, DataDir;
        static Encoding Cp1252;
        static readonly object SessionLock = new object(), LogLock = new object();
        static readonly HashSet<string> Tokens = new HashSet<string>();

        public static int Main(string[] args)
        {
            if (args.Length < 3 || args.Length > 5)
            {
                Console.Error.WriteLine("usage: mono SyncServer.exe PORT USER PASSWORD [DATADIR|-] [HTTPPORT]");
                return 2;
            }
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            int port = int.Parse(args[0]);
            User = args[1];
            Password = args[2];
            DataDir = args.Length > 3 && args[3] != "-" ? args[3]
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            DataDir = Path.GetFullPath(DataDir);
            Cp1252 = Encoding.GetEncoding(1252);
            var sync = new TcpListener(IPAddress.Loopback, port);
            sync.Start();
            Log($"sync server listening on 127.0.0.1:{port}, data {DataDir}");
            if (args.Length > 4)
            {
                var http = new TcpListener(IPAddress.Loopback, int.Parse(args[4]));
                http.Start();
                Log($"UDM API (http proxy for {UdmHost}) listening on 127.0.0.1:{args[4]}");
                new Thread(() => AcceptLoop(http, HttpSession)) { IsBackground = true }.Start();
            }
            AcceptLoop(sync, SyncSession);
            return 0;
        }

        static void AcceptLoop(TcpListener listener, Action<TcpClient> handler)
        {
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() =>
                {
                    try { handler(client); }
                    catch (Exception ex) { Log("connection ended: " + ex.GetType().Name + ": " + ex.Message); }
                    finally { client.Close(); }
                }) { IsBackground = true }.Start();
            }
        }

        static void Log(string line)
        {
            lock (LogLock) { Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + line); Console.Out.Flush(); }
        }

        // ---------------------------------------------------------------- sync protocol

        static void SyncSession(TcpClient client)
        {
            lock (SessionLock)
            {
                client.ReceiveTimeout = 120 * 1000;
                var s = client.GetStream();
                try { SyncSteps(client, s); }
                catch (Exception ex)
                {
                    Log("sync: session failed: " + ex.GetType().Name + ": " + ex.Message);
                    try { SendError(s, ex.Message); } catch (Exception) { }
                }
            }
        }

        static void SyncSteps(TcpClient client, NetworkStream s)
        {
            byte[] login = ReadExact(s, 258);
            int magic = BitConverter.ToInt32(login, 0), modo = BitConverter.ToInt32(login, 4);
            string Field(int i) => Cp1252.GetString(login, 8 + 50 * i, 50).Trim();
            string version = Field(0), user = Field(1), password = Field(2), terminal = Field(3), azienda = Field(4);
            if (magic != 12010)
            {
                SendError(s, "Pacchetto di login non riconosciuto (" + magic + ")");
                Log($"sync: refused, login packet starts with {magic}, not 12010");
                return;
            }
            if (user != User || password != Password)
            {
                WriteInts(s, 100);
                Log($"sync: login refused (wrong user or password) user={user} terminal={terminal} azienda={azienda}");
                client.ReceiveTimeout = 5000;
                ReadClientError(s);
                return;
            }
            var ok = new byte[4 + 4 + 50];
            BitConverter.GetBytes(201).CopyTo(ok, 0);
            BitConverter.GetBytes(250).CopyTo(ok, 4);
            Cp1252.GetBytes(ServerVersion.PadRight(50)).CopyTo(ok, 8);
            s.Write(ok, 0, ok.Length);
            Log($"sync: login ok user={user} terminal={terminal} azienda={azienda} modo={modo} client version={version}");

            byte[] received = ReceivePackets(s);
            if (received == null) return;
            DataTable rows;
            try
            {
                using (var gz = new GZipStream(new MemoryStream(received), CompressionMode.Decompress))
                    rows = (DataTable)new BinaryFormatter().Deserialize(gz);
            }
            catch (Exception ex)
            {
                SendError(s, "Dati ricevuti non leggibili: " + ex.Message);
                Log("sync: received data unreadable: " + ex.Message);
                return;
            }
            AppendReceived(rows);
            WriteInts(s, 300);
            Log($"sync: {rows.Rows.Count} rows received from terminal {terminal} ({received.Length} bytes gzip), appended to ricevuti.txt, answered 300");

            var ds = new DataSet();
            foreach (var name in modo == 1 ? FastTables : FullTables)
            {
                if (name == "IndirizziSpedizione" && !File.Exists(Path.Combine(DataDir, name + ".txt"))) continue;
                ds.Tables.Add(LoadTable(name));
                WriteInts(s, 99);
            }
            WriteInts(s, 98);
            byte[] raw, gzip;
            using (var ms = new MemoryStream()) { new BinaryFormatter().Serialize(ms, ds); raw = ms.ToArray(); }
            using (var ms = new MemoryStream())
            {
                using (var gz = new GZipStream(ms, CompressionMode.Compress, true)) gz.Write(raw, 0, raw.Length);
                gzip = ms.ToArray();
            }
            WriteInts(s, 1, gzip.Length, raw.Length);
            for (int off = 0; off < gzip.Length; off += 992)
            {
                var packet = new byte[1000];
                int n = Math.Min(992, gzip.Length - off);
                BitConverter.GetBytes(2).CopyTo(packet, 0);
                BitConverter.GetBytes(n).CopyTo(packet, 4);
                Array.Copy(gzip, off, packet, 8, n);
                s.Write(packet, 0, packet.Length);
            }
            WriteInts(s, 3, gzip.Length, raw.Length);
            Log("sync: tables sent (" + gzip.Length + " bytes gzip): "
                + string.Join(" ", ds.Tables.Cast<DataTable>().Select(t => t.TableName + "=" + t.Rows.Count)));

            byte[] end = ReadUpTo(s, 4);
            int code = end.Length == 4 ? BitConverter.ToInt32(end, 0) : -1;
            if (code == 300) Log("sync: terminal confirmed with 300, session done");
            else if (code == 199) LogClientError(s);
            else Log("sync: terminal closed without 300 (got " + (end.Length == 4 ? code.ToString() : "end of stream") + ")");
        }

        // Packets 1, 2..., 3 from the client; returns the gzip bytes, or null after answering an error.
        static byte[] ReceivePackets(NetworkStream s)
        {
            var data = new MemoryStream();
            long compSize = -1;
            while (true)
            {
                byte[] head = ReadUpTo(s, 4);
                if (head.Length < 4) { Log("sync: terminal closed the connection while sending"); return null; }
                int type = BitConverter.ToInt32(head, 0);
                if (type == 199) { LogClientError(s); return null; }
                if (type == 1 && compSize < 0)
                {
                    compSize = BitConverter.ToUInt32(ReadExact(s, 8), 0);
                }
                else if (type == 2 && compSize >= 0)
                {
                    byte[] p = ReadExact(s, 996);
                    int n = BitConverter.ToInt32(p, 0);
                    if (n < 0 || n > 992) { SendError(s, "Pacchetto 2 con lunghezza " + n); Log("sync: bad packet 2 length " + n); return null; }
                    data.Write(p, 4, n);
                }
                else if (type == 3 && compSize >= 0)
                {
                    byte[] p = ReadExact(s, 8);
                    uint size3 = BitConverter.ToUInt32(p, 0);
                    if (size3 != compSize || data.Length != compSize)
                    {
                        SendError(s, $"Dimensione dati errata: annunciati {compSize}, ricevuti {data.Length}");
                        Log($"sync: size mismatch, announced {compSize}/{size3}, received {data.Length}");
                        return null;
                    }
                    return data.ToArray();
                }
                else
                {
                    SendError(s, "Pacchetto inatteso " + type);
                    Log("sync: unexpected packet " + type);
                    return null;
                }
            }
        }

        static void WriteInts(Stream s, params int[] values)
        {
            var b = new byte[values.Length * 4];
            for (int i = 0; i < values.Length; i++) BitConverter.GetBytes(values[i]).CopyTo(b, i * 4);
            s.Write(b, 0, b.Length);
        }

        static void SendError(Stream s, string message)
        {
            var b = new byte[4 + 8000];
            BitConverter.GetBytes(199).CopyTo(b, 0);
            byte[] text = Cp1252.GetBytes(message.PadRight(8000));
            Array.Copy(text, 0, b, 4, Math.Min(8000, text.Length));
            s.Write(b, 0, b.Length);
        }

        // After a 100 the client answers with its own 199 + 8000 chars (its exception); log it if it comes.
        static void ReadClientError(NetworkStream s)
        {
            try
            {
                byte[] head = ReadUpTo(s, 4);
                if (head.Length == 4 && BitConverter.ToInt32(head, 0) == 199) LogClientError(s);
            }
            catch (IOException) { }
        }

        static void LogClientError(NetworkStream s)
        {
            byte[] text = ReadUpTo(s, 8000);
            string first = Cp1252.GetString(text).Trim().Split('\n')[0].Trim();
            Log("sync: terminal reported an error (199): " + first);
        }

        static byte[] ReadExact(Stream s, int count)
        {
            byte[] b = ReadUpTo(s, count);
            if (b.Length < count) throw new EndOfStreamException($"connection closed after {b.Length} of {count} bytes");
            return b;
        }

        static byte[] ReadUpTo(Stream s, int count)
        {
            var b = new byte[count];
            int got = 0, n;
            while (got < count && (n = s.Read(b, got, count - got)) > 0) got += n;
            if (got < count) Array.Resize(ref b, got);
            return b;
        }

        // ---------------------------------------------------------------- data files

        static DataTable LoadTable(string name)
        {
            string file = Path.Combine(DataDir, name + ".txt");
            var lines = File.ReadAllLines(file, Encoding.UTF8).SkipWhile(l => l.StartsWith("//")).ToList();
            if (lines.Count == 0) throw new InvalidDataException(file + " has no header line");
            var table = new DataTable(name);
            foreach (string h in lines[0].Split('\t'))
            {
                string[] p = h.Trim().Split(':');
                Type type = p.Length < 2 ? typeof(string)
                    : p[1] == "bool" ? typeof(bool) : p[1] == "int" ? typeof(int) : p[1] == "double" ? typeof(double)
                    : p[1] == "datetime" ? typeof(DateTime) : throw new InvalidDataException(file + ": unknown type " + p[1]);
                table.Columns.Add(p[0], type);
            }
            foreach (string line in lines.Skip(1).Where(l => l.Trim() != ""))
            {
                string[] f = line.Split('\t');
                var values = new object[table.Columns.Count];
                for (int i = 0; i < values.Length; i++)
                {
                    string v = i < f.Length ? f[i] : "";
                    Type t = table.Columns[i].DataType;
                    values[i] = t == typeof(string) ? v
                        : v.Trim() == "" ? DBNull.Value
                        : t == typeof(DateTime) ? DateTime.Parse(v, CultureInfo.InvariantCulture)
                        : Convert.ChangeType(v.Trim(), t, CultureInfo.InvariantCulture);
                }
                table.Rows.Add(values);
            }
            return table;
        }

        static void AppendReceived(DataTable rows)
        {
            if (rows.Rows.Count == 0) return;
            string file = Path.Combine(DataDir, "ricevuti.txt");
            var names = rows.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
            var sb = new StringBuilder();
            if (File.Exists(file) && new FileInfo(file).Length > 0)
                names = File.ReadLines(file).First().Split('\t').ToList();   // keep the file's column order
            else
                sb.Append(string.Join("\t", names)).Append('\n');
            foreach (DataRow r in rows.Rows)
                sb.Append(string.Join("\t", names.Select(n => rows.Columns.Contains(n) ? Text(r[n]) : ""))).Append('\n');
            File.AppendAllText(file, sb.ToString(), new UTF8Encoding(false));
        }

        static string Text(object v)
        {
            string s = v is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                : v is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : v?.ToString() ?? "";
            return s.Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
        }

        // ---------------------------------------------------------------- UDM web API, as an HTTP proxy gets it

        static void HttpSession(TcpClient client)
        {
            client.ReceiveTimeout = 30 * 1000;
            var s = client.GetStream();
            var head = new List<byte>();
            int b;
            while ((b = s.ReadByte()) >= 0)
            {
                head.Add((byte)b);
                int n = head.Count;
                if (n >= 4 && head[n - 4] == '\r' && head[n - 3] == '\n' && head[n - 2] == '\r' && head[n - 1] == '\n') break;
            }
            string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.None);
            string[] req = lines[0].Split(' ');
            if (req.Length < 3) return;
            string method = req[0], target = req[1];
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string l in lines.Skip(1).Where(l => l.Contains(':')))
                headers[l.Substring(0, l.IndexOf(':')).Trim()] = l.Substring(l.IndexOf(':') + 1).Trim();

            Uri uri;
            if (!Uri.TryCreate(target, UriKind.Absolute, out uri) || uri.Scheme != "http" || uri.Host != UdmHost)
            {
                Reply(s, method, target, 502, "{\"message\":\"this proxy only serves http://" + UdmHost + "\"}");
                return;
            }
            string body = headers.TryGetValue("Content-Length", out var length) ? Encoding.UTF8.GetString(ReadExact(s, int.Parse(length))) : "";

            string path = uri.AbsolutePath.TrimEnd('/');
            var query = uri.Query.TrimStart('?').Split('&').Where(q => q != "")
                .Select(q => q.Split(new[] { '=' }, 2)).ToDictionary(q => Uri.UnescapeDataString(q[0]), q => q.Length > 1 ? Uri.UnescapeDataString(q[1]) : "");
            if (method == "POST" && path.Equals("/api/apiusers/authenticate", StringComparison.OrdinalIgnoreCase))
            {
                JObject json = null;
                try { json = JObject.Parse(body); } catch (JsonException) { }
                string user = (string)json?["username"], pass = (string)json?["password"];
                var logins = LoadTable("udm_login");
                if (user != null && logins.Rows.Cast<DataRow>().Any(r => (string)r["username"] == user && (string)r["password"] == pass))
                {
                    string token = Guid.NewGuid().ToString("N");
                    lock (Tokens) Tokens.Add(token);
                    Reply(s, method, uri.ToString(), 200, JsonConvert.SerializeObject(new { token }), "token given to " + user);
                }
                else Reply(s, method, uri.ToString(), 401, "{\"message\":\"Username or password is incorrect\"}", "login refused for " + (user ?? "(no username)"));
            }
            else if (method == "GET" && path.Equals("/api/v2/Utils/Explore", StringComparison.OrdinalIgnoreCase))
            {
                headers.TryGetValue("Authorization", out var auth);
                string token = auth != null && auth.StartsWith("Bearer ") ? auth.Substring(7).Trim() : "";
                bool known;
                lock (Tokens) known = Tokens.Contains(token);
                if (!known) Reply(s, method, uri.ToString(), 401, "{\"message\":\"Unauthorized\"}", "no valid Bearer token");
                else if (!query.TryGetValue("myParam", out var p) || p != "udmmd")
                    Reply(s, method, uri.ToString(), 400, "{\"message\":\"unknown myParam\"}");
                else
                {
                    var udm = LoadTable("udm");
                    var list = udm.Rows.Cast<DataRow>().Select(r => udm.Columns.Cast<DataColumn>()
                        .ToDictionary(c => c.ColumnName, c => r[c] == DBNull.Value ? null : r[c])).ToList();
                    Reply(s, method, uri.ToString(), 200, JsonConvert.SerializeObject(list), list.Count + " UDM rows sent");
                }
            }
            else Reply(s, method, uri.ToString(), 404, "{\"message\":\"not found\"}");
        }

        static void Reply(Stream s, string method, string url, int code, string json, string note = null)
        {
            string reason = code == 200 ? "OK" : code == 400 ? "Bad Request" : code == 401 ? "Unauthorized"
                : code == 404 ? "Not Found" : "Bad Gateway";
            byte[] body = Encoding.UTF8.GetBytes(json);
            string head = $"HTTP/1.1 {code} {reason}\r\nContent-Type: application/json; charset=utf-8\r\n"
                + $"Content-Length: {body.Length}\r\nConnection: close\r\n\r\n";
            s.Write(Encoding.ASCII.GetBytes(head), 0, head.Length);
            s.Write(body, 0, body.Length);
            s.Flush();
            Log($"http: {method} {url} -> {code}" + (note != null ? " (" + note + ")" : ""));
        }
    }
}
