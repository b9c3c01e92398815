// Stand-in for the game's server (plain, for running the game's client scripts outside the engine).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

namespace GameServerStandIn
{
    /// <summary>One message read from a client: its opcode, name and fields as text (floats as 1.50, strings bare).</summary>
    public record ReceivedMessage(int Session, int Code, string Name, string[] FieldNames, string[] Fields)
    {
        public string this[string field] => Fields[Array.IndexOf(FieldNames, field)];

        /// <summary>The printed line, e.g. recv ChatMessage text="hello" (strings quoted).</summary>
        public string Line { get; init; }

        public override string ToString() => Line;
    }

    /// <summary>A string sent with a 4-byte length (readLongString); a plain string gets a 1-byte length.</summary>
    public sealed record LongString(string Value);

    /// <summary>The game's server, as far as the client needs: login, chat echo, logout, and any message sent by hand.</summary>
    public partial class GameServer : IDisposable
    {
        /// <summary>Player update: sent by the client as the literal 43, not a Packet_c member.</summary>
        public const int PlayerUpdate = 43;

        // Fields of each client message as PacketManager writes them. b byte, s short, i int, f float (int/100),
        // S string (1-byte length), L long string (4-byte length). After "|", a group repeated (last value) times.
        private static readonly Dictionary<int, string> Specs = new Dictionary<int, string>
        {
            [(int)Packet_c.Logout] = "",
            [(int)Packet_c.ChatMessage] = "S:text",
            [(int)Packet_c.PlayerShot] = "f:originX f:originY f:originZ f:directionX f:directionY f:directionZ b:hits"
                + " | i:hitFlag f:impactX f:impactY f:impactZ S:objectHit i:entityId i:hitShield",
            [(int)Packet_c.LoginRequest] = "i:one S:version S:username S:password S:mac",
            [(int)Packet_c.ButtonClick] = "L:button",
            [(int)Packet_c.ObjectClick] = "S:object i:x i:y",
            [(int)Packet_c.DropItem] = "i:itemId i:slot",
            [(int)Packet_c.MoveItem] = "i:from i:to i:inventoryOrBank",
            [(int)Packet_c.ClickItem] = "i:itemId i:slot",
            [(int)Packet_c.PickupItem] = "i:itemId i:x i:y",
            [(int)Packet_c.UnequipItem] = "b:slot",
            [(int)Packet_c.Ping] = "f:x f:y f:z S:parent",
            [(int)Packet_c.MeleeAttack] = "i:hitFlag i:npcId",
            [(int)Packet_c.ThrowItem] = "f:dx f:dy f:dz",
            [(int)Packet_c.ThrowableExplosion] = "f:x f:y f:z",
            [(int)Packet_c.WithdrawBankItem] = "i:slot i:bankOrForge",
            [(int)Packet_c.VoiceChatID] = "S:voiceId",
            [(int)Packet_c.FractionalCryptoCollection] = "i:collectedPlayerId i:dropType",
            [(int)Packet_c.ForgWeaponTrackers] = "i:itemId",
            [(int)Packet_c.NPCAttack] = "i:type",
            [(int)Packet_c.ProjectileHit] = "S:projectile",
            [(int)Packet_c.ItemPlace] = "i:itemId f:x f:y f:z f:rotY",
            [(int)Packet_c.MineRock] = "i:rockId",
            [PlayerUpdate] = "f:x f:y f:z f:rotationY f:lookAngle f:animX f:animZ f:magnitude b:flag",
        };

        /// <summary>MessageID names and codes, read from the client's own MessageID class.</summary>
        public static readonly IReadOnlyDictionary<string, int> MessageIds = typeof(MessageID)
            .GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral)
            .ToDictionary(f => f.Name, f => (int)f.GetRawConstantValue(), StringComparer.OrdinalIgnoreCase);

        private class Session
        {
            public int Id;
            public string Username;
            public int Rights;
            public TcpClient Tcp;
            public NetworkStream Stream;
            public readonly object WriteLock = new object();
        }

        public TextWriter Log { get; set; } = Console.Out;
        /// <summary>username → (password, rights); loaded by Start from AccountsPath unless filled before.</summary>
        public Dictionary<string, (string Password, int Rights)> Accounts { get; } = new Dictionary<string, (string, int)>();
        public string AccountsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "accounts.txt");
        public int Port { get; private set; }
        /// <summary>Raised on the connection's thread for every message read, after it is added to Received.</summary>
        public event Action<ReceivedMessage> MessageReceived;

        private readonly List<ReceivedMessage> received = new List<ReceivedMessage>();
        private readonly List<Session> sessions = new List<Session>();
        private readonly object logLock = new object();
        private TcpListener listener;
        private Thread acceptThread;
        private int nextSessionId;

        public IReadOnlyList<ReceivedMessage> Received { get { lock (received) return received.ToArray(); } }
        public int ClientCount { get { lock (sessions) return sessions.Count; } }

        /// <summary>Listens for the client on port and serves the web share page on webPort (SharePage.cs).</summary>
        public void Start(int port = 3194, int webPort = 8080)
        {
            if (Accounts.Count == 0 && File.Exists(AccountsPath))
                foreach (var line in File.ReadAllLines(AccountsPath))
                {
                    var w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    if (w.Length >= 2 && !w[0].StartsWith("#"))
                        Accounts[w[0]] = (w[1], w.Length > 2 ? int.Parse(w[2], CultureInfo.InvariantCulture) : 0);
                }
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Print("listening on 127.0.0.1:" + Port);
            acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "GameServer accept" };
            acceptThread.Start();
            StartWeb(webPort);
        }

        public void Stop()
        {
            listener?.Stop();
            listener = null;
            StopWeb();
            Session[] all;
            lock (sessions) all = sessions.ToArray();
            foreach (var s in all) Close(s, "server stopped");
            acceptThread?.Join(2000);
        }

        public void Dispose() => Stop();

        /// <summary>Waits until a message with this name (or matching the test) has been received; null on timeout.</summary>
        public ReceivedMessage WaitFor(string name, int timeoutMs = 5000) => WaitFor(m => m.Name == name, timeoutMs);

        public ReceivedMessage WaitFor(Func<ReceivedMessage, bool> test, int timeoutMs = 5000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            lock (received)
                while (true)
                {
                    var found = received.FirstOrDefault(test);
                    var left = end - DateTime.UtcNow;
                    if (found != null || left <= TimeSpan.Zero) return found;
                    Monitor.Wait(received, left);
                }
        }

        /// <summary>Sends one message to every connected client in one frame. Fields: byte, short, int, float (x100),
        /// string (1-byte length), LongString (4-byte length). Returns how many clients it went to.</summary>
        public int Send(int messageId, params object[] fields) => SendFrame(new[] { Message(messageId, fields) });

        /// <summary>Sends the messages (each its code and fields) to every connected client, in one frame.</summary>
        public int SendFrame(IEnumerable<byte[]> messages)
        {
            var frame = Frame(messages);
            Session[] all;
            lock (sessions) all = sessions.ToArray();
            foreach (var s in all) Write(s, frame);
            return all.Length;
        }

        /// <summary>Writes bytes as they are to every client (e.g. part of a frame, to try how the client joins reads).</summary>
        public void SendBytes(byte[] bytes)
        {
            Session[] all;
            lock (sessions) all = sessions.ToArray();
            foreach (var s in all) Write(s, bytes);
        }

        public static byte[] Message(int messageId, params object[] fields)
        {
            var m = new List<byte> { (byte)messageId };
            foreach (var f in fields)
            {
                switch (f)
                {
                    case byte b: m.Add(b); break;
                    case short s: m.Add((byte)(s >> 8)); m.Add((byte)s); break;
                    case int i: AddInt(m, i); break;
                    case float x: AddInt(m, (int)Math.Round(x * 100.0)); break;
                    case double x: AddInt(m, (int)Math.Round(x * 100.0)); break;
                    case LongString ls: AddInt(m, ls.Value.Length); m.AddRange(Encoding.Latin1.GetBytes(ls.Value)); break;
                    case string str:
                        if (str.Length > 255) throw new ArgumentException("string longer than 255: use LongString");
                        m.Add((byte)str.Length); m.AddRange(Encoding.Latin1.GetBytes(str)); break;
                    default: throw new ArgumentException("unsupported field type " + f?.GetType().Name);
                }
            }
            return m.ToArray();
        }

        /// <summary>4-byte big-endian length that counts itself, then the messages.</summary>
        public static byte[] Frame(IEnumerable<byte[]> messages)
        {
            var list = messages.ToList();
            var body = list.SelectMany(x => x).ToList();
            // The client's Packet.hasNext stops one byte short of the end, so a last message that is a
            // lone code (no fields) would be skipped: a zero byte after it lets the client read it.
            if (list.Count > 0 && list[list.Count - 1].Length == 1) body.Add(0);
            var frame = new List<byte>();
            AddInt(frame, body.Count + 4);
            frame.AddRange(body);
            return frame.ToArray();
        }

        private static void AddInt(List<byte> m, int i)
        {
            m.Add((byte)(i >> 24)); m.Add((byte)(i >> 16)); m.Add((byte)(i >> 8)); m.Add((byte)i);
        }

        private void AcceptLoop()
        {
            var l = listener;
            while (true)
            {
                TcpClient tcp;
                try { tcp = l.AcceptTcpClient(); }
                catch (Exception) { return; }
                var s = new Session { Id = Interlocked.Increment(ref nextSessionId), Tcp = tcp, Stream = tcp.GetStream() };
                lock (sessions) sessions.Add(s);
                Print("session " + s.Id + " connected from " + tcp.Client.RemoteEndPoint);
                new Thread(() => ReadLoop(s)) { IsBackground = true, Name = "GameServer session " + s.Id }.Start();
            }
        }

        private void ReadLoop(Session s)
        {
            try
            {
                var header = new byte[2];
                while (true)
                {
                    s.Stream.ReadExactly(header, 0, 2);
                    var payload = new byte[((header[0] << 8) | header[1]) + 1];
                    s.Stream.ReadExactly(payload, 0, payload.Length);
                    var replies = new List<byte[]>();
                    bool logout = false;
                    foreach (var m in Parse(s.Id, payload))
                    {
                        Print(m.ToString());
                        lock (received) { received.Add(m); Monitor.PulseAll(received); }
                        MessageReceived?.Invoke(m);
                        logout |= Handle(s, m, replies);
                    }
                    if (replies.Count > 0) Write(s, Frame(replies));
                    if (logout) { Close(s, "logged out"); return; }
                }
            }
            catch (Exception e)
            {
                Close(s, e is IOException || e is ObjectDisposedException ? "disconnected" : "error: " + e.Message);
            }
        }

        /// <summary>Splits one client frame into its messages; an unknown code or a short message ends the frame.</summary>
        private List<ReceivedMessage> Parse(int session, byte[] p)
        {
            var list = new List<ReceivedMessage>();
            int pos = 0;
            while (pos < p.Length)
            {
                int code = p[pos];
                if (!Specs.TryGetValue(code, out var spec))
                {
                    Print("recv unknown opcode " + code + ", dropping the " + (p.Length - pos - 1) + " bytes after it");
                    break;
                }
                int start = pos++;
                var names = new List<string>();
                var values = new List<string>();
                var line = new StringBuilder("recv " + CodeName(code));
                try
                {
                    var parts = spec.Split('|');
                    ReadFields(p, ref pos, parts[0], "", names, values, line);
                    if (parts.Length > 1)
                    {
                        int count = int.Parse(values[values.Count - 1], CultureInfo.InvariantCulture);
                        for (int k = 0; k < count; k++) ReadFields(p, ref pos, parts[1], k.ToString(CultureInfo.InvariantCulture), names, values, line);
                    }
                }
                catch (IndexOutOfRangeException)
                {
                    Print("recv " + CodeName(code) + " cut short: frame ended after " + (p.Length - start) + " bytes");
                    break;
                }
                list.Add(new ReceivedMessage(session, code, CodeName(code), names.ToArray(), values.ToArray()) { Line = line.ToString() });
            }
            return list;
        }

        private static void ReadFields(byte[] p, ref int pos, string spec, string suffix, List<string> names, List<string> values, StringBuilder line)
        {
            foreach (var f in spec.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                names.Add(f.Substring(2) + suffix);
                switch (f[0])
                {
                    case 'b': values.Add(p[pos++].ToString(CultureInfo.InvariantCulture)); break;
                    case 's': values.Add(((short)((p[pos] << 8) | p[pos + 1])).ToString(CultureInfo.InvariantCulture)); pos += 2; break;
                    case 'i': values.Add(ReadInt(p, ref pos).ToString(CultureInfo.InvariantCulture)); break;
                    case 'f': values.Add((ReadInt(p, ref pos) / 100.0).ToString("0.00", CultureInfo.InvariantCulture)); break;
                    case 'S': values.Add(ReadText(p, ref pos, p[pos++])); break;
                    case 'L': values.Add(ReadText(p, ref pos, ReadInt(p, ref pos))); break;
                }
                line.Append(' ').Append(names[names.Count - 1]).Append('=')
                    .Append(f[0] == 'S' || f[0] == 'L' ? "\"" + values[values.Count - 1] + "\"" : values[values.Count - 1]);
            }
        }

        private static int ReadInt(byte[] p, ref int pos)
        {
            int v = (p[pos] << 24) | (p[pos + 1] << 16) | (p[pos + 2] << 8) | p[pos + 3];
            pos += 4;
            return v;
        }

        private static string ReadText(byte[] p, ref int pos, int length)
        {
            if (length < 0 || pos + length > p.Length) throw new IndexOutOfRangeException();
            var text = Encoding.Latin1.GetString(p, pos, length);
            pos += length;
            return text;
        }

        public static string CodeName(int code) =>
            code == PlayerUpdate ? "PlayerUpdate" : Enum.IsDefined(typeof(Packet_c), code) ? ((Packet_c)code).ToString() : code.ToString();

        /// <summary>The server's answers; returns true when the session should close.</summary>
        private bool Handle(Session s, ReceivedMessage m, List<byte[]> replies)
        {
            switch (m.Code)
            {
                case (int)Packet_c.LoginRequest:
                    bool ok = Accounts.TryGetValue(m["username"], out var account) && account.Password == m["password"];
                    if (ok) { s.Username = m["username"]; s.Rights = account.Rights; }
                    Print("session " + s.Id + " login " + m["username"] + (ok ? " accepted" : " refused"));
                    // Login: response byte (0 ok, 1 wrong user or password), player id short, rights int.
                    replies.Add(Message(MessageID.Login, (byte)(ok ? 0 : 1), (short)(ok ? s.Id : 0), ok ? s.Rights : 0));
                    return false;
                case (int)Packet_c.ChatMessage:
                    // ChatMessage: speaker id int (-1 = the receiving player itself, which is how the client
                    // finds its own chat bubble), rank int, then the speaker's name, then the text.
                    replies.Add(Message(MessageID.ChatMessage, -1, s.Rights, s.Username ?? "guest" + s.Id, m["text"]));
                    return false;
                case (int)Packet_c.Logout:
                    return true;
            }
            return false;
        }

        private void Write(Session s, byte[] frame)
        {
            try { lock (s.WriteLock) s.Stream.Write(frame, 0, frame.Length); }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException) { Close(s, "write failed"); }
        }

        private void Close(Session s, string why)
        {
            lock (sessions) if (!sessions.Remove(s)) return;
            Print("session " + s.Id + (s.Username != null ? " (" + s.Username + ")" : "") + " closed: " + why);
            s.Tcp.Close();
        }

        private void Print(string line)
        {
            lock (logLock) { Log.WriteLine(line); Log.Flush(); }
        }

        /// <summary>Runs one typed command line (send, clients, help, quit); returns false on quit.</summary>
        public bool Command(string line)
        {
            var tokens = Tokenize(line ?? "");
            if (tokens.Count == 0) return true;
            try
            {
                switch (tokens[0].ToLowerInvariant())
                {
                    case "quit": case "exit": return false;
                    case "help":
                        Print("send <MessageID name or number> <fields...> [; send ...]   (one frame to every client)");
                        Print("  fields: b:1 byte, s:2 short, i:3 int, f:1.5 float (x100), str:text or str:\"two words\", lstr:text");
                        Print("  e.g. send ChatMessage i:-1 i:0 str:server str:\"hello there\"   send Logout i:1243953842");
                        Print("clients   lists sessions;   quit");
                        Print("MessageID: " + string.Join(" ", MessageIds.OrderBy(k => k.Value).Select(k => k.Key + "=" + k.Value)));
                        return true;
                    case "clients":
                        lock (sessions) foreach (var s in sessions) Print("session " + s.Id + " " + (s.Username ?? "(not logged in)"));
                        return true;
                    case "send":
                        var messages = new List<byte[]>();
                        foreach (var part in Split(tokens))
                        {
                            if (part.Count < 2 || part[0].ToLowerInvariant() != "send") throw new FormatException("expected: send <MessageID> <fields...>");
                            int id = MessageIds.TryGetValue(part[1], out var known) ? known
                                : int.TryParse(part[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n
                                : throw new FormatException("unknown MessageID " + part[1]);
                            messages.Add(Message(id, part.Skip(2).Select(TypedField).ToArray()));
                        }
                        int sent = SendFrame(messages);
                        Print("sent " + messages.Count + " message(s) to " + sent + " client(s)");
                        return true;
                    default:
                        Print("unknown command " + tokens[0] + " (try help)");
                        return true;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
            {
                Print("error: " + e.Message);
                return true;
            }
        }

        private static object TypedField(string t)
        {
            int colon = t.IndexOf(':');
            string kind = colon < 0 ? "" : t.Substring(0, colon), v = t.Substring(colon + 1);
            var c = CultureInfo.InvariantCulture;
            switch (kind)
            {
                case "b": return byte.Parse(v, c);
                case "s": return short.Parse(v, c);
                case "i": return int.Parse(v, c);
                case "f": return double.Parse(v, c);
                case "str": return v;
                case "lstr": return new LongString(v);
                default: throw new FormatException("field " + t + " needs a type prefix: b: s: i: f: str: lstr:");
            }
        }

        private static IEnumerable<List<string>> Split(List<string> tokens)
        {
            var part = new List<string>();
            foreach (var t in tokens)
            {
                if (t == ";") { if (part.Count > 0) yield return part; part = new List<string>(); }
                else part.Add(t);
            }
            if (part.Count > 0) yield return part;
        }

        /// <summary>Splits on spaces; "quoted text" stays one token (\" for a quote); a bare ; is its own token.</summary>
        private static List<string> Tokenize(string line)
        {
            var tokens = new List<string>();
            var cur = new StringBuilder();
            bool inQuotes = false, any = false;
            for (int i = 0; i < line.Length; i++)
            {
                char ch = line[i];
                if (inQuotes)
                {
                    if (ch == '\\' && i + 1 < line.Length && line[i + 1] == '"') cur.Append(line[++i]);
                    else if (ch == '"') inQuotes = false;
                    else cur.Append(ch);
                }
                else if (ch == '"') { inQuotes = true; any = true; }
                else if (char.IsWhiteSpace(ch) || ch == ';')
                {
                    if (any) tokens.Add(cur.ToString());
                    cur.Clear(); any = false;
                    if (ch == ';') tokens.Add(";");
                }
                else { cur.Append(ch); any = true; }
            }
            if (any) tokens.Add(cur.ToString());
            return tokens;
        }
    }
}
