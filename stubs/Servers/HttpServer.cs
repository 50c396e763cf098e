// Stand-in for the HTTP API and the file server: POST <base>Login and <base>resource/ContentsList
// answered from the users and contents data files, and GET /files/... served from data/files.
// Requests may come straight or through it as an HTTP proxy (absolute URLs), as the client's
// proxy setting sends them; an https:// request comes as CONNECT and is answered over TLS with a
// certificate for the named host, issued by the authority this server makes when it starts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace StandInServers
{
    public sealed class HttpServer : IDisposable
    {
        readonly TcpListener listener;
        readonly string dataDir;
        readonly TextWriter log;
        readonly HashSet<string> tokens = new HashSet<string>();
        readonly X509Certificate2 authority;
        readonly Dictionary<string, X509Certificate2> hostCertificates = new Dictionary<string, X509Certificate2>();

        /// <summary>The certificate of the authority that issues this server's TLS certificates, for a client to trust.</summary>
        public X509Certificate2 Authority => X509CertificateLoader.LoadCertificate(authority.RawData);

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
        string BaseUrl => "http://127.0.0.1:" + Port;

        public HttpServer(int port, string dataDir, TextWriter log)
        {
            this.dataDir = dataDir;
            this.log = log;
            using (var key = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=Stand-in servers authority", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
                request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign, true));
                authority = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            }
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(Accept);
        }

        async Task Accept()
        {
            while (true)
            {
                TcpClient c;
                try { c = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(c));
            }
        }

        void Serve(TcpClient c)
        {
            using (c)
            using (var stream = c.GetStream())
                Serve(stream, "http");
        }

        void Serve(Stream stream, string scheme)
        {
            try
            {
                string requestLine = ReadLine(stream);
                if (string.IsNullOrEmpty(requestLine)) return;
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (string line = ReadLine(stream); !string.IsNullOrEmpty(line); line = ReadLine(stream))
                {
                    int i = line.IndexOf(':');
                    if (i > 0) headers[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
                }
                byte[] body = new byte[headers.TryGetValue("Content-Length", out var cl) ? int.Parse(cl) : 0];
                for (int read = 0; read < body.Length;)
                {
                    int n = stream.Read(body, read, body.Length - read);
                    if (n <= 0) break;
                    read += n;
                }
                string[] parts = requestLine.Split(' ');
                if (parts[0] == "CONNECT")
                {
                    log.WriteLine($"http: CONNECT {parts[1]}");
                    stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
                    using var tls = new SslStream(stream);
                    tls.AuthenticateAsServer(CertificateFor(parts[1].Split(':')[0]));
                    Serve(tls, "https");
                    return;
                }
                string path = parts[1].StartsWith("http", StringComparison.OrdinalIgnoreCase) ? new Uri(parts[1]).AbsolutePath : parts[1];
                var (status, type, content) = Answer(parts[0], Uri.UnescapeDataString(path), headers, Encoding.UTF8.GetString(body));
                log.WriteLine($"{scheme}: {parts[0]} {parts[1]} -> {status}");
                string head = $"HTTP/1.1 {status} {(status == 200 ? "OK" : status == 404 ? "Not Found" : "Bad Request")}\r\n" +
                              $"Content-Type: {type}\r\nContent-Length: {content.Length}\r\nConnection: close\r\n\r\n";
                byte[] h = Encoding.ASCII.GetBytes(head);
                stream.Write(h, 0, h.Length);
                stream.Write(content, 0, content.Length);
            }
            catch (Exception e) { log.WriteLine(scheme + ": " + e.Message); }
        }

        X509Certificate2 CertificateFor(string host)
        {
            lock (hostCertificates)
            {
                if (hostCertificates.TryGetValue(host, out var known)) return known;
                using var key = RSA.Create(2048);
                var request = new CertificateRequest("CN=" + host, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var names = new SubjectAlternativeNameBuilder();
                names.AddDnsName(host);
                request.CertificateExtensions.Add(names.Build());
                request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                using var issued = request.Create(authority, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30), Guid.NewGuid().ToByteArray());
                using var withKey = issued.CopyWithPrivateKey(key);
                return hostCertificates[host] = X509CertificateLoader.LoadPkcs12(withKey.Export(X509ContentType.Pkcs12), null);
            }
        }

        static string ReadLine(Stream s)
        {
            var sb = new StringBuilder();
            int b;
            while ((b = s.ReadByte()) >= 0 && b != '\n') if (b != '\r') sb.Append((char)b);
            return b < 0 && sb.Length == 0 ? null : sb.ToString();
        }

        (int, string, byte[]) Answer(string method, string path, Dictionary<string, string> headers, string body)
        {
            if (method == "POST" && path.EndsWith("/Login")) return Json(Login(body));
            if (method == "POST" && path.EndsWith("/resource/ContentsList"))
                return Json(ContentsList(headers.TryGetValue("AUTHORIZATION", out var t) ? t : ""));
            if (method == "GET" && path.StartsWith("/files/"))
            {
                string root = Path.GetFullPath(Path.Combine(dataDir, "files"));
                string file = Path.GetFullPath(Path.Combine(root, path.Substring("/files/".Length)));
                if (file.StartsWith(root) && File.Exists(file))
                    return (200, file.EndsWith(".png") ? "image/png" : "application/octet-stream", File.ReadAllBytes(file));
            }
            return (404, "text/plain", Encoding.UTF8.GetBytes("not found"));
        }

        static (int, string, byte[]) Json(string json) => (200, "application/json", Encoding.UTF8.GetBytes(json));

        string Login(string body)
        {
            string id, password;
            try
            {
                var doc = JsonDocument.Parse(body).RootElement;
                id = doc.GetProperty("id").GetString();
                password = doc.GetProperty("password").GetString();
            }
            catch (Exception) { return "{\"result\":\"1\"}"; }
            bool known = File.ReadAllLines(Path.Combine(dataDir, "users.txt"))
                .Select(l => l.Trim().Split(' ')).Any(p => p.Length == 2 && p[0] == id && p[1] == password);
            if (!known) return "{\"result\":\"10\"}";
            string token = Guid.NewGuid().ToString("N");
            lock (tokens) tokens.Add(token);
            return JsonSerializer.Serialize(new Dictionary<string, string>
            {
                ["result"] = "0", ["token"] = token, ["refreshToken"] = Guid.NewGuid().ToString("N"),
                ["expireTime"] = DateTime.UtcNow.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss"),
            });
        }

        string ContentsList(string token)
        {
            lock (tokens) if (!tokens.Contains(token)) return "{\"result\":\"20\"}";
            var list = JsonDocument.Parse(File.ReadAllText(Path.Combine(dataDir, "contents.json"))).RootElement;
            var items = list.EnumerateArray().Select(item => item.EnumerateObject()
                .ToDictionary(p => p.Name, p => p.Value.GetString().Replace("{base}", BaseUrl))).ToList();
            return JsonSerializer.Serialize(new Dictionary<string, object> { ["result"] = "0", ["rowCount"] = items.Count, ["list"] = items });
        }

        public void Dispose() => listener.Stop();
    }
}
