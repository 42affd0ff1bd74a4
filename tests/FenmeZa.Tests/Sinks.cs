/*
 * Receivers on 127.0.0.1 for the report jobs: a minimal SMTP server and a webhook endpoint, each
 * keeping what it received.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace FenmeZa.Tests
{
    public sealed class SmtpSink : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free loopback port, which Port reads back after Start.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// The Serve thread adds to this list, so readers should lock it as Serve does.
        /// </summary>
        public readonly List<string> Messages = new List<string>();
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public SmtpSink()
        {
            _listener.Start();
            // A background thread does not keep the test process alive after the tests end.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Clients are served one at a time: QUIT gets 221, DATA collects a message, and every
        /// other command gets 250 without being checked.
        /// </summary>
        private void Serve()
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = _listener.AcceptTcpClient())
                    using (var reader = new StreamReader(client.GetStream(), Encoding.UTF8))
                    using (var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
                    {
                        writer.WriteLine("220 localhost");
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            string verb = line.Split(' ')[0].ToUpperInvariant();
                            if (verb == "QUIT") { writer.WriteLine("221 bye"); break; }
                            if (verb != "DATA") { writer.WriteLine("250 ok"); continue; }
                            writer.WriteLine("354 go on");
                            var message = new StringBuilder();
                            while ((line = reader.ReadLine()) != null && line != ".") message.AppendLine(line);
                            lock (Messages) Messages.Add(message.ToString());
                            writer.WriteLine("250 ok");
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Stopping the listener makes the blocked AcceptTcpClient throw, which the empty catch
        /// turns into the end of Serve.
        /// </summary>
        public void Dispose() => _listener.Stop();
    }

    public sealed class WebhookSink : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        public readonly List<string> Bodies = new List<string>();
        public readonly string Url;

        public WebhookSink()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/hook/";
            probe.Stop();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext ctx = _listener.GetContext();
                    using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                        lock (Bodies) Bodies.Add(ctx.Request.ContentType + "\n" + reader.ReadToEnd());
                    // 204 No Content sends an empty reply.
                    ctx.Response.StatusCode = 204;
                    ctx.Response.Close();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Closing the listener makes GetContext throw, ending Serve.
        /// </summary>
        public void Dispose() => _listener.Close();
    }
}
