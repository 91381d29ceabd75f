// Stand-in for the game server and its CDN: HTTP on 127.0.0.1, the game's AES body encryption, the asset list and blank bundles.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed class Server : IDisposable
    {
        // The same constants the game names (GameAPI_Transport.cs KEY/IV): key and IV are MD5 of them, AES-CBC-PKCS7, Base64.
        const string KEY = "YOUR_AES_KEY_16B";
        const string IV = "YOUR_AES_IV_16BY";
        /// <summary>Body of any other file the CDN serves (banner images and the like).</summary>
        public static readonly byte[] BlankBundle = Encoding.ASCII.GetBytes("BLANK-BUNDLE");
        const string BundleRoot = "/Assets/AssetBundles/";

        /// <summary>
        /// A blank bundle: its body is the asset's path as text ("Character/105/character.png"), from which the engine
        /// stand-in types the bundle's main asset. The asset list names the MD5 of that body.
        /// </summary>
        public static byte[] Bundle(string urlPath)
        {
            int at = urlPath.IndexOf(BundleRoot, StringComparison.Ordinal);
            if (at < 0) return BlankBundle;
            string asset = Uri.UnescapeDataString(urlPath.Substring(at + BundleRoot.Length));
            if (asset.EndsWith(".unity3d", StringComparison.Ordinal)) asset = asset.Substring(0, asset.Length - ".unity3d".Length);
            return Encoding.UTF8.GetBytes(asset);
        }
        public const string AssetListFile = "assetlist.json";

        readonly HttpListener listener = new HttpListener();
        readonly Thread thread;
        public int Port { get; private set; }
        public Dispatcher Dispatcher { get; private set; }
        /// <summary>Print one line per request (the console program turns it on).</summary>
        public static bool Verbose;

        Server(int port, string dataDir)
        {
            Dispatcher = new Dispatcher(dataDir ?? Path.Combine(AppContext.BaseDirectory, "Data"));
            Port = port != 0 ? port : FreePort();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
            thread.Start();
        }

        public static Server Start(int port, string dataDir = null) { return new Server(port, dataDir); }

        static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                byte[] reply;
                int apiAt = path.IndexOf("/api/", StringComparison.Ordinal);
                if (apiAt >= 0)
                {
                    string action = path.Substring(apiAt + 5);
                    string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    string json = string.IsNullOrEmpty(body) ? "" : Decrypt(body);
                    string answer;
                    answer = Dispatcher.Answer(action, json);
                    if (Verbose) Console.WriteLine(action + " " + json + " -> " + (answer.Length > 200 ? answer.Substring(0, 200) + "..." : answer));
                    reply = Encoding.UTF8.GetBytes(Encrypt(answer));
                }
                else if (ctx.Request.HttpMethod == "GET")
                {
                    // CDN: the asset list, else a blank bundle (also banner and other images).
                    reply = path.EndsWith("/" + AssetListFile, StringComparison.Ordinal) ? Encoding.UTF8.GetBytes(Dispatcher.AssetList()) : Bundle(path);
                    if (Verbose) Console.WriteLine("CDN " + path);
                }
                else
                {
                    ctx.Response.StatusCode = 404;
                    reply = new byte[0];
                }
                ctx.Response.ContentLength64 = reply.Length;
                ctx.Response.OutputStream.Write(reply, 0, reply.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: " + e);
                try { ctx.Response.StatusCode = 500; } catch { }
            }
            finally
            {
                try { ctx.Response.Close(); } catch { }
            }
        }

        static Aes Cipher()
        {
            Aes aes = Aes.Create();
            aes.Key = MD5.HashData(Encoding.UTF8.GetBytes(KEY));
            aes.IV = MD5.HashData(Encoding.UTF8.GetBytes(IV));
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            return aes;
        }

        public static string Encrypt(string text)
        {
            using (Aes aes = Cipher())
            {
                byte[] b = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(b, 0, b.Length));
            }
        }

        public static string Decrypt(string base64)
        {
            using (Aes aes = Cipher())
            {
                byte[] b = Convert.FromBase64String(base64.Trim());
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(b, 0, b.Length));
            }
        }

        public void Stop() { Dispose(); }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch { }
        }
    }
}
