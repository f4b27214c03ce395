// Stand-in for the game's web servers (scores, forum users, analytics, music, prices, version files)
// and the licence server, on loopback. The engine stand-in sends every http(s) request here keeping
// only path and query, so requests are routed by path. Data files are read on each request.
// The licence server always refuses: checks answer empty, registrations answer 403.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;

/// <summary>
/// Requests are served one at a time on a single background thread until Dispose closes the
/// listener. Score posts whose hash checks out are appended to the scores file and analytics posts
/// to a log, both while holding a lock on the server.
/// </summary>
public sealed class GameServer : IDisposable
{
    // Same value as UIScores.secretKey.
    public const string SecretKey = "YOUR_SECRET_KEY";

    readonly HttpListener listener = new HttpListener();
    readonly Thread thread;
    readonly string data;

    public int Port { get; }
    public string Url { get; } // "http://127.0.0.1:N", no trailing slash (usable as UNITY_SERVER)
    public string DataDir => data;

    // port 0 picks a free port.
    public GameServer(int port, string dataDir)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Port = port;
        Url = "http://127.0.0.1:" + port;
        data = Path.GetFullPath(dataDir);
        listener.Prefixes.Add(Url + "/");
        listener.Start();
        thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
        thread.Start();
    }

    public void Dispose()
    {
        try { listener.Close(); } catch (Exception) { }
        thread.Join(2000);
    }

    void Loop()
    {
        while (true)
        {
            HttpListenerContext ctx;
            try { ctx = listener.GetContext(); }
            catch (Exception) { return; } // closed
            try { Handle(ctx); }
            catch (Exception e) { Reply(ctx.Response, 500, "Error. " + e.Message); }
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        var req = ctx.Request;
        var res = ctx.Response;
        string path = Uri.UnescapeDataString(req.Url.AbsolutePath);
        var query = HttpUtility.ParseQueryString(req.Url.Query);

        if (path.EndsWith("/downloads/version.txt")) { ServeFile(res, "version.txt", "text/plain"); return; }
        if (path.EndsWith("/downloads/mayorversion.txt")) { ServeFile(res, "mayorversion.txt", "text/plain"); return; }
        if (path.StartsWith("/audio/songs/"))
        {
            string name = path.Substring("/audio/songs/".Length);
            if (name.Length == 0 || name.StartsWith(".") || Path.GetFileName(name) != name || name.Contains('\\'))
                Reply(res, 404, "Not found");
            else
                ServeFile(res, Path.Combine("songs", name), "audio/mpeg");
            return;
        }

        switch (path)
        {
            // scores
            case "/MahJong/display.php": Reply(res, 200, TopScores()); return;
            case "/MahJong/addscore.php": AddScore(res, query["name"], query["score"], query["hash"]); return;
            case "/forum/validuser.php":
                string user = Form(req)["forum_user"];
                bool exists = user != null && ReadLines("forum_users.txt").Any(l => l.Trim() == user);
                Reply(res, 200, exists ? "EXISTS" : "CLEAR");
                return;

            // analytics
            case "/analytics/adddevice.php":
            case "/analytics/addevent.php":
            case "/analytics/addbatch.php":
                var form = Form(req);
                var fields = form.AllKeys.Select(k => Uri.EscapeDataString(k ?? "") + "=" + Uri.EscapeDataString(form[k] ?? ""));
                lock (this) File.AppendAllText(Path.Combine(data, "analytics.log"), path + " " + string.Join("&", fields) + "\n");
                Reply(res, 200, "OK");
                return;

            // music
            case "/audio/mmacjongurl.txt": ServeFile(res, "songurl.txt", "text/plain"); return;
            case "/audio/macjongsongs.txt": ServeFile(res, "songs.txt", "text/plain"); return;

            // prices
            case "/MahJong/prices.txt": ServeFile(res, "prices.txt", "text/plain"); return;

            // licence server: always refuses
            case "/pppelmfhustyeurmnv/SQLCheck.php":
            case "/pppelmfhustyeurmnv/PPPCheck.php":
            case "/pppelmfhustyeurmnv/MSSCheck.php":
                Reply(res, 200, ""); return;
            case "/pppelmfhustyeurmnv/SQLCheckDates2.php":
                Reply(res, 200, "Error. There is no purchase from this email address"); return;
            case "/pppelmfhustyeurmnv/SQLMod.php":
            case "/pppelmfhustyeurmnv/PPPMod.php":
            case "/pppelmfhustyeurmnv/MSSMod.php":
            case "/pppelmfhustyeurmnv/PPPSubs.php":
            case "/pppelmfhustyeurmnv/registerItem.php":
                Reply(res, 403, "Error. Refused by the licence server"); return;
        }
        Reply(res, 404, "Not found");
    }

    // "rank name score\n" for the top 100, score descending (file order among equal scores).
    string TopScores()
    {
        var rows = new List<(string name, int score)>();
        foreach (string line in ReadLines("scores.txt"))
        {
            string l = line.Trim();
            int sp = l.LastIndexOf(' ');
            if (sp > 0 && int.TryParse(l.Substring(sp + 1), out int score))
                rows.Add((l.Substring(0, sp).Trim(), score));
        }
        var sb = new StringBuilder();
        int rank = 0;
        foreach (var r in rows.OrderByDescending(r => r.score).Take(100))
            sb.Append(++rank).Append(' ').Append(r.name).Append(' ').Append(r.score).Append('\n');
        return sb.ToString();
    }

    // Stores when hash == md5(name + score + secret); a bad request is a 400, which the game reports
    // as "could not post".
    void AddScore(HttpListenerResponse res, string name, string score, string hash)
    {
        if (string.IsNullOrWhiteSpace(name) || name.Contains('\n') || name.Contains('\r') || !int.TryParse(score, out int value))
        { Reply(res, 400, "Bad request"); return; }
        string expected = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(name + score + SecretKey)));
        if (hash != expected) { Reply(res, 400, "Bad hash"); return; }
        lock (this)
        {
            string file = Path.Combine(data, "scores.txt");
            string sep = File.Exists(file) && new FileInfo(file).Length > 0 && !File.ReadAllText(file).EndsWith("\n") ? "\n" : "";
            File.AppendAllText(file, sep + name.Trim() + " " + value + "\n");
        }
        Reply(res, 200, "OK");
    }

    // Fields of a POST body (WWWForm sends them urlencoded).
    static NameValueCollection Form(HttpListenerRequest req)
    {
        return HttpUtility.ParseQueryString(new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd());
    }

    IEnumerable<string> ReadLines(string file)
    {
        string p = Path.Combine(data, file);
        return File.Exists(p) ? File.ReadAllLines(p) : Array.Empty<string>();
    }

    void ServeFile(HttpListenerResponse res, string file, string type)
    {
        string p = Path.GetFullPath(Path.Combine(data, file));
        if (!p.StartsWith(data + Path.DirectorySeparatorChar) || !File.Exists(p)) { Reply(res, 404, "Not found"); return; }
        Reply(res, 200, File.ReadAllBytes(p), type);
    }

    static void Reply(HttpListenerResponse res, int status, string text) =>
        Reply(res, status, Encoding.UTF8.GetBytes(text), "text/plain; charset=utf-8");

    static void Reply(HttpListenerResponse res, int status, byte[] body, string type)
    {
        try
        {
            res.StatusCode = status;
            res.ContentType = type;
            res.ContentLength64 = body.Length;
            res.OutputStream.Write(body, 0, body.Length);
            res.Close();
        }
        catch (Exception) { } // client went away
    }
}
