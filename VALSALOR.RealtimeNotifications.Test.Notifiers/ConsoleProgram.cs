/*
 * An end-to-end test of the console program. A loopback TCP listener answers every request it
 * receives with one fixed RSS feed, and the console DLL is started under dotnet with HTTP_PROXY
 * pointing at that listener. The test then collects the program's standard output and waits up to
 * 30 seconds for the expected Growl and Realtime lines to appear. It kills the process and stops
 * the listener before asserting.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace VALSALOR.RealtimeNotifications.Test.Notifiers {
    [TestClass]
    public class ConsoleProgram {
        [TestMethod]
        public void RunTest() {
            // The description is 120 characters long so that truncation shows in the Realtime
            // message: the expected text keeps 97 characters plus "...", which makes 100.
            var description = new string('d', 120);
            var rss = "<rss version=\"2.0\"><channel><title>Test</title><item><title>Say \"hi\"</title><description>" + description +
                      "</description><link>http://example.com/hi</link><pubDate>01 Dec 2026 10:00:00 GMT</pubDate></item></channel></rss>";
            // Content-Length uses rss.Length, a count of characters, which equals the byte count
            // only because the feed text is all ASCII.
            var response = Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/rss+xml\r\nContent-Length: " + rss.Length +
                                                  "\r\nConnection: close\r\n\r\n" + rss);
            // Stands in for the proxy that HTTP_PROXY names: every feed request gets the same feed.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task.Run(() => {
                while (true) {
                    using (var client = listener.AcceptTcpClient()) {
                        var reader = new StreamReader(client.GetStream());
                        // The server reads the request headers up to the blank line before
                        // replying. Together with "Connection: close" and disposing the client,
                        // this makes each request use a new connection.
                        while (!string.IsNullOrEmpty(reader.ReadLine())) {
                        }
                        client.GetStream().Write(response, 0, response.Length);
                    }
                }
            });

            var start = new ProcessStartInfo("dotnet", "VALSALOR.RealtimeNotifications.Test.Console.dll") {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            start.Environment["HTTP_PROXY"] = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            var output = new StringBuilder();
            using (var process = Process.Start(start)) {
                // Output lines arrive on another thread while SpinUntil reads the builder, so both
                // sides lock it.
                process.OutputDataReceived += (sender, line) => { lock (output) output.AppendLine(line.Data); };
                process.BeginOutputReadLine();
                var expected = new[] {
                    "Growl (local): Codeplex [Realtime] Channel Subscribed: ortcClientSubscribed - Realtime Notifier",
                    "Growl (local): Codeplex [Feed] New Feed: Say \"hi\"",
                    "Realtime [feeds]: {\"xrtml\":{\"t\":\"newfeed\",\"a\":\"insert\",\"d\":{\"content\":{\"title\":\"Say \\\"hi\\\"\",\"description\":\"" +
                    description.Substring(0, 97) + "...\",\"link\":\"http://example.com/hi\""
                };
                // Contains only matches substrings, so the Realtime line is checked up to its link
                // and any later fields are not checked.
                var seen = SpinWait.SpinUntil(() => { lock (output) return Array.TrueForAll(expected, output.ToString().Contains); }, 30000);
                // Kill(true) also ends child processes, so a run that fails does not leave the
                // program running.
                process.Kill(true);
                listener.Stop();
                Assert.IsTrue(seen, output.ToString());
            }
        }
    }
}
