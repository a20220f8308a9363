/*
 * Runs an HttpListener on a fixed loopback prefix, with a background thread that takes requests
 * one at a time. For each request it stores the URL with the full body, replies with the same
 * UTF-8 text and then signals Received. Dispose closes the listener, which ends the thread's
 * blocked GetContext with an exception that the loop swallows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Suite.Utilities.Tests
{
    /// <summary>
    /// The log upload and update check server on the test's loopback address, where the test's configuration points
    /// them: it keeps each request it is sent and answers with the given text.
    /// </summary>
    public sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _answer;

        public LoopbackServer(string answer = "")
        {
            _answer = answer;
            _listener.Prefixes.Add("http://127.0.0.22:8722/");
            _listener.Start();
            // A background thread does not keep the test process alive if Dispose is never
            // reached.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public List<KeyValuePair<Uri, byte[]>> Requests { get; } = new List<KeyValuePair<Uri, byte[]>>();

        public AutoResetEvent Received { get; } = new AutoResetEvent(false);

        private void Serve()
        {
            try
            {
                while (true)
                {
                    var context = _listener.GetContext();
                    var body = new MemoryStream();
                    context.Request.InputStream.CopyTo(body);
                    // The list is not thread-safe, so readers on other threads need to take the
                    // same lock.
                    lock (Requests)
                        Requests.Add(new KeyValuePair<Uri, byte[]>(context.Request.Url, body.ToArray()));
                    var answer = Encoding.UTF8.GetBytes(_answer);
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                    // The event is set only after the response is closed, so a woken waiter finds
                    // the request already stored. It auto-resets, so two requests before one wait
                    // give only one signal.
                    Received.Set();
                }
            }
            catch (HttpListenerException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
