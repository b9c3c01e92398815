// Stand-in for the game's share page, the web part of the game's server stand-in (plain, for running the game's client scripts outside the engine).
// Serves HTTP while the server runs: GET /qr/gameshare/telegram/<name> answers an HTML page holding an <svg> QR code
// (made by QRCoder) of the page's own address, the share link for that player; no name or any other path answers 404.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using QRCoder;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        private const string SharePath = "/qr/gameshare/telegram/";

        private readonly List<(string Path, string Page)> webAnswers = new List<(string, string)>();
        private HttpListener web;

        /// <summary>Each web request in order: the path asked and the page answered (null for 404).</summary>
        public IReadOnlyList<(string Path, string Page)> WebAnswers { get { lock (webAnswers) return webAnswers.ToArray(); } }

        private void StartWeb(int port)
        {
            web = new HttpListener();
            web.Prefixes.Add("http://127.0.0.1:" + port + "/");
            web.Start();
            Print("web share page on http://127.0.0.1:" + port + SharePath + "<name>");
            var w = web;
            new Thread(() => ServeWeb(w)) { IsBackground = true, Name = "GameServer web" }.Start();
        }

        private void StopWeb()
        {
            web?.Close();
            web = null;
        }

        private void ServeWeb(HttpListener w)
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = w.GetContext(); }
                catch (Exception) { return; }
                string path = context.Request.Url.AbsolutePath;
                string name = path.StartsWith(SharePath) ? path.Substring(SharePath.Length) : "";
                string page = name.Length == 0 ? null : "<html><body>"
                    + new SvgQRCode(QRCodeGenerator.GenerateQrCode(context.Request.Url.ToString(), QRCodeGenerator.ECCLevel.Q)).GetGraphic(4)
                    + "</body></html>";
                lock (webAnswers) webAnswers.Add((path, page));
                Print("web GET " + path + (page == null ? " 404" : " 200"));
                try
                {
                    context.Response.StatusCode = page == null ? 404 : 200;
                    // Each answer closes its connection, so no kept-alive connection outlives a stopped server.
                    context.Response.KeepAlive = false;
                    context.Response.ContentType = "text/html; charset=utf-8";
                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(page ?? "Not found"));
                    context.Response.Close();
                }
                catch (Exception e) when (e is ObjectDisposedException || e is HttpListenerException || e is System.IO.IOException)
                {
                    // The client went, or the server stopped (the next GetContext then ends the loop), while it answered.
                }
            }
        }
    }
}
