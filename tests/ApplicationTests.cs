/*
 * Drive Application end to end over HTTP. The static constructor writes a Bug.ps1 under a per-run
 * temp folder and runs the TfsStub entry point on a background thread to serve that folder on port
 * 8081. It then starts Application on port 8082. Each test posts notification.xml with its id and
 * type replaced, then checks the ids the script appended to ids.txt.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Broadbeach.Tests
{
    public class ApplicationTests
    {
        private const string Address = "http://localhost:8082/Broadbeach";
        private static readonly string Scripts = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private static readonly string Recorded = Path.Combine(Scripts, "ids.txt");

        static ApplicationTests()
        {
            // Mirrors the template passed to Application, so
            // "$/Sample/WorkItemChangedEvent/Bug.ps1" resolves to this file.
            var bug = Path.Combine(Scripts, "Sample", "WorkItemChangedEvent", "Bug.ps1");
            Directory.CreateDirectory(Path.GetDirectoryName(bug));
            // The script parses the event from standard input and appends the System.Id field's
            // NewValue to ids.txt.
            File.WriteAllText(bug, "([xml]($input | Out-String)).SelectSingleNode('//Field[ReferenceName=\"System.Id\"]/NewValue').InnerText | Add-Content '" + Recorded + "'");
            new Thread(() => Assembly.Load("TfsStub").EntryPoint.Invoke(null, new object[] { new[] { Scripts, "http://localhost:8081/tfs/" } })) { IsBackground = true }.Start();
            // Waits up to ten seconds for port 8081 to accept connections, without failing if it
            // never does.
            SpinWait.SpinUntil(() => Listening(8081), 10000);
            new Core.Application(Address, "http://localhost:8081/tfs", "$/$(Project)/WorkItemChangedEvent/$(WorkItemType).ps1").Start();
        }

        /// <summary>
        /// A connection that opens and closes means something is listening; SocketException means
        /// nothing is.
        /// </summary>
        private static bool Listening(int port)
        {
            try
            {
                new TcpClient("localhost", port).Close();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private static void Notify(string id, string workItemType = "Bug")
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/soap+xml; charset=utf-8";
                // Replaces every "42" with the id and the escaped ">Bug<" type value, because the
                // event XML sits entity-escaped inside the SOAP body.
                client.UploadString(Address, File.ReadAllText("notification.xml")
                    .Replace("42", id).Replace("&gt;Bug&lt;", "&gt;" + workItemType + "&lt;"));
            }
        }

        [Fact]
        public void EachNotificationRunsItsWorkItemTypesScript()
        {
            Notify("1");
            Notify("2");
            Assert.Contains("1", File.ReadAllLines(Recorded));
            Assert.Contains("2", File.ReadAllLines(Recorded));
        }

        [Fact]
        public void MissingScriptFaultsAndTheNextNotificationStillRuns()
        {
            // Task has no script, so the download gets a 404 and the service answers with HTTP
            // 500.
            var fault = Assert.Throws<WebException>(() => Notify("3", "Task"));
            Assert.Equal(HttpStatusCode.InternalServerError, ((HttpWebResponse)fault.Response).StatusCode);
            // Shows that the shared instance keeps serving after a fault.
            Notify("4");
            Assert.Contains("4", File.ReadAllLines(Recorded));
        }

        private class EnterReader : StringReader
        {
            public bool Started;

            public EnterReader() : base("") { }

            public override string ReadLine()
            {
                // Stands in for pressing Enter and records whether port 80 is listening at that
                // moment.
                Started = Listening(80);
                return "";
            }
        }

        [Fact]
        public void DebugSwitchRunsTheApplicationUntilEnter()
        {
            var enter = new EnterReader();
            Console.SetIn(enter);
            // With "-d", the entry point is expected to listen on port 80 until a line is read and
            // to stop listening before it returns.
            typeof(Service.Service).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "-d" } });
            Assert.True(enter.Started);
            Assert.False(Listening(80));
        }
    }
}
