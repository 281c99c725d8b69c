/*
 * Runs the plug-in's EntryPoint against a stub host and checks what reaches the console log and a
 * local proxy. Run redirects console output, sets the stub PluginContext, and disposes the entry
 * point after an optional callback. Each run therefore yields start lines, then the callback's
 * events, then stop lines. The static constructor starts the proxy once and points HTTPS_PROXY at
 * it, so outgoing HTTPS connections reach it instead of the network.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Resto.Front.Api;
using Serilog;
using Xunit;

namespace Plugin.Tests
{
    // PluginContext and Log.Logger are static: in one class, the tests run one by one.
    public class EntryPointTests
    {
        private static readonly ConcurrentBag<string> ProxyRequests = new ConcurrentBag<string>();

        // ELK and Sentry are reached through this local proxy, which records what each asks for.
        static EntryPointTests()
        {
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            Environment.SetEnvironmentVariable("HTTPS_PROXY", "http://" + proxy.LocalEndpoint);
            // Each connection is accepted, its first line (the CONNECT request) is recorded, and
            // it is closed without a reply.
            Task.Run(() =>
            {
                while (true)
                    using (var client = proxy.AcceptTcpClient())
                        ProxyRequests.Add(new StreamReader(client.GetStream()).ReadLine());
            });
        }

        private static string[] Run(Host host, Action started = null)
        {
            var console = new StringWriter();
            Console.SetOut(console);
            PluginContext.Log = new ConsoleLog();
            PluginContext.Operations = host;
            using (new EntryPoint())
                started?.Invoke();
            // Splitting on newlines puts each line of an exception's text in its own entry, which
            // the asserts below index by position.
            return console.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        }

        private static Host Cafe() => new Host
        {
            Terminal = new Terminal { Name = "Till 1" },
            Restaurant = new Restaurant { Name = "Cafe on Main", DepartmentCode = "D-01" }
        };

        [Fact]
        public void StartWritesTheSailPlayStartLine()
        {
            var log = Run(Cafe());

            Assert.StartsWith("INFO SailPlay plugin started", log[0]);
            Assert.Contains(Consts.ReleaseVersion, log[0]);
            Assert.Contains("Till 1", log[0]);
        }

        [Fact]
        public void StopWritesTheStopLineAndEndsWithPluginStopped()
        {
            var log = Run(Cafe());

            // log[^2..] takes the last two lines: the SailPlay stop line, then the entry point's
            // own stop line.
            Assert.Equal(new[] { "INFO SailPlay plugin stopped.", "INFO Plugin stopped." }, log[^2..]);
        }

        [Fact]
        public void SerilogEventsReachIikoLogAsIikoSinkMapsThem()
        {
            var log = Run(Cafe(), () =>
            {
                Log.Error(new InvalidOperationException("broken"), "failed");
                Log.Error("error");
                Log.Information("information");
                Log.Warning("warning");
            });

            // log[1..6] skips the start line at index 0 and takes the next five; the exception
            // adds its own line after "ERROR failed".
            Assert.Equal(new[] { "ERROR failed", "System.InvalidOperationException: broken", "ERROR error", "INFO information", "WARN warning" }, log[1..6]);
        }

        [Fact]
        public void EventsGoToElkAndWarningsToSentry()
        {
            // The bag is shared by every test, so it is emptied first and holds only this run's
            // connections.
            ProxyRequests.Clear();

            Run(Cafe(), () => Log.Warning("warning"));

            Assert.Contains("CONNECT elk.logging.example:443 HTTP/1.1", ProxyRequests);
            Assert.Contains("CONNECT sentry.logging.example:443 HTTP/1.1", ProxyRequests);
        }

        [Fact]
        public void FailedStartIsLoggedAndStopStillRuns()
        {
            // A Host with no terminal makes the start fail, which shows as an ERROR line followed
            // by the exception text.
            var log = Run(new Host());

            Assert.StartsWith("ERROR ", log[0]);
            Assert.StartsWith("System.NullReferenceException", log[1]);
            Assert.Equal("INFO Plugin stopped.", log[^1]);
        }
    }
}
