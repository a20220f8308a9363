using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TelvaLio.Services;
using Xunit;

namespace TelvaLio.Services.Tests
{
    public class ClientTests
    {
        // A TelvaLio host on 127.0.0.1 at the transport's port 2000 with one motor and one FOM channel.
        // It reads HTTP itself: the client's body-less POST carries no Content-Length, which HttpListener refuses.
        private class Peer : IDisposable
        {
            /// <summary>
            /// Start throws if port 2000 is taken, so only one Peer can run at a time.
            /// </summary>
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 2000);
            /// <summary>
            /// Only m1 is known; setPosition and status return null, and so a 400, for any other
            /// locator.
            /// </summary>
            private readonly Dictionary<string, double> positions = new Dictionary<string, double> { { "m1", 0 } };

            public Peer()
            {
                listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }

            private void Serve()
            {
                try
                {
                    while (true)
                    {
                        // Disposing the socket after each reply matches the Connection: close
                        // header: one request per connection.
                        using (Socket socket = listener.AcceptSocket())
                        {
                            string request = "";
                            byte[] buffer = new byte[4096];
                            // The body is never read; the client's POSTs carry none.
                            while (!request.Contains("\r\n\r\n"))
                                request += Encoding.ASCII.GetString(buffer, 0, socket.Receive(buffer));
                            // For a request line such as "POST /service/motor/status?locator=m1
                            // HTTP/1.1", index 1 is the target, which is appended to the host to
                            // build a Uri.
                            Uri uri = new Uri("http://127.0.0.1" + request.Split(' ')[1]);
                            NameValueCollection query = new NameValueCollection();
                            // "?locator=m1&value=1.5" yields locator=m1 and value=1.5. A repeated
                            // key keeps its last value.
                            foreach (string pair in uri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                                query[pair.Split('=')[0]] = Uri.UnescapeDataString(pair.Split('=')[1]);
                            string body = Answer(uri.AbsolutePath, query);
                            // Content-Length counts UTF-8 bytes, not characters; a 400 carries
                            // length 0 and no body.
                            string response = (body == null ? "HTTP/1.1 400 Bad Request" : "HTTP/1.1 200 OK") +
                                              "\r\nContent-Length: " + Encoding.UTF8.GetByteCount(body ?? "") + "\r\nConnection: close\r\n\r\n" + body;
                            socket.Send(Encoding.UTF8.GetBytes(response));
                        }
                    }
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }

            private string Answer(string path, NameValueCollection query)
            {
                string locator = query["locator"];
                switch (path)
                {
                    case "/list":
                        return "<r serializerVersion=\"1.0.0\" version=\"1.0.0\"><services>" +
                               "<service typeId=\"motor\" id=\"motor\" version=\"1.0.0\"/>" +
                               "<service typeId=\"fom\" id=\"fom\" version=\"1.0.0\"/></services></r>";
                    case "/service/motor/list":
                        return "<r><motor locator=\"m1\"><label>Lift</label><stepSize>0.5</stepSize><canGetPosition>true</canGetPosition>" +
                               "<canMoveTo>true</canMoveTo><canMoveBy>true</canMoveBy><isCalibrated>false</isCalibrated></motor></r>";
                    case "/service/motor/setPosition":
                        if (!positions.ContainsKey(locator)) return null;
                        // The invariant culture reads "1.5" as 1.5 but "1,5" as 15, because the
                        // comma is taken as a group separator. The later status check therefore
                        // fails if the client formats with a comma.
                        positions[locator] = double.Parse(query["value"], CultureInfo.InvariantCulture);
                        return "<r/>";
                    case "/service/motor/status":
                        if (!positions.ContainsKey(locator)) return null;
                        // The value is written with a point, for example "1.5". A client parsing
                        // it under de-DE would get 15.
                        return "<r><status><type>Stopped</type><arg>0</arg><position>" +
                               positions[locator].ToString(CultureInfo.InvariantCulture) + "</position></status></r>";
                    case "/service/fom/measure":
                        // channel n reads n / 4
                        return "<r><value>" + (int.Parse(query["channelIdx"]) / 4.0).ToString(CultureInfo.InvariantCulture) + "</value></r>";
                }
                // Unknown paths get a 400.
                return null;
            }

            public void Dispose()
            {
                // Stopping the listener ends the blocked AcceptSocket with an exception, which
                // Serve catches.
                listener.Stop();
            }
        }

        /// <summary>
        /// Lets a test pass a locator that the peer never listed.
        /// </summary>
        private class MotorRecord : Motor.IMotorRecord
        {
            public string Locator { get; set; }
            public string Label { get; set; }
            public double StepSize { get; set; }
            public bool CanGetPosition { get; set; }
            public bool CanMoveTo { get; set; }
            public bool CanMoveBy { get; set; }
            public bool IsCalibrated { get; set; }
        }

        /// <summary>
        /// de-DE uses a comma as its decimal separator. The finally block restores the caller's
        /// culture even if the action throws.
        /// </summary>
        private static T OnCommaLocale<T>(Func<T> action)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                return action();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void MotorPositionIsSentAndReadWithAPointOnCommaLocales()
        {
            using (new Peer())
            {
                var client = new Motor.Client(TransportFactories.CreateForHttp("127.0.0.1"));
                client.Connect();
                Motor.IMotorRecord motor = null;
                // The peer lists one motor, so the loop leaves m1. Its step size of 0.5 is parsed
                // before the locale switch.
                foreach (var m in client.List())
                    motor = m;
                Assert.Equal(0.5, motor.StepSize);

                Motor.MotorStatus status = OnCommaLocale(() =>
                {
                    client.SetPosition(motor, 1.5);
                    return client.GetMotorStatus(motor);
                });

                Assert.Equal(Motor.MotorStatusType.Stopped, status.Type);
                // This holds only if 1.5 went out as "1.5" and "1.5" was read back under de-DE.
                Assert.Equal(1.5, status.Position);
            }
        }

        [Fact]
        public void FomMeasureIsReadWithAPointOnCommaLocales()
        {
            using (new Peer())
            {
                var client = new FOM.Client(TransportFactories.CreateForHttp("127.0.0.1"));
                client.Connect();

                // The peer reads channel 3 as 3 / 4 = 0.75 and ignores the locator "f1".
                Assert.Equal(0.75, OnCommaLocale(() => client.Measure("f1", 3)));
            }
        }

        [Fact]
        public void RefusedOperationThrowsOperationLogicException()
        {
            using (new Peer())
            {
                var client = new Motor.Client(TransportFactories.CreateForHttp("127.0.0.1"));
                client.Connect();

                // m9 is unknown to the peer, so the request gets a 400. The exception names the
                // operation "status", the last segment of the path.
                var error = Assert.Throws<OperationLogicException>(() => client.GetMotorStatus(new MotorRecord { Locator = "m9" }));
                Assert.Equal("status", error.OperationName);
            }
        }

        [Fact]
        public void OperationResultRefusesANullDocument()
        {
            Assert.Throws<ArgumentException>(() => new OperationResult(null, "status", null));
        }
    }
}
