/*
 * Hosts this class as a WCF service with one shared instance, so every call reaches the same
 * object and its configuration. Each Notify parses the event XML and reads the project and work
 * item type from it, then fills them into the script path template. It downloads that script from
 * the collection's TFVC items API into a fresh temp .ps1 and runs it under PowerShell with the
 * event XML on standard input, deleting the file afterwards. Start must run before Stop, because
 * Stop closes the host that Start creates.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Xml.Linq;

namespace Broadbeach.Core
{
    /// <summary>
    /// Receives Team Foundation Server's work item change notifications at the base address and,
    /// for each one, runs the PowerShell script that the item's team project keeps in version
    /// control for its work item type.
    /// </summary>
    [ServiceContract(Namespace = Namespace)]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class Application
    {
        /// <summary>
        /// Serves as both the contract namespace and the prefix of Notify's action, so an incoming
        /// SOAP action must equal this value plus "/Notify".
        /// </summary>
        private const string Namespace = "http://schemas.microsoft.com/TeamFoundation/2005/06/Services/Notification/03";

        private readonly string _baseAddress;
        private readonly string _teamProjectCollectionUri;
        private readonly string _scriptPath;
        /// <summary>
        /// Assigned only in Start.
        /// </summary>
        private ServiceHost _host;

        public Application(string baseAddress, string teamProjectCollectionUri, string scriptPath)
        {
            _baseAddress = baseAddress;
            _teamProjectCollectionUri = teamProjectCollectionUri;
            _scriptPath = scriptPath;
        }

        public void Start()
        {
            // Passing an existing instance to ServiceHost requires InstanceContextMode.Single,
            // which the class attribute supplies.
            _host = new ServiceHost(this, new Uri(_baseAddress));
            // The empty relative address puts the endpoint at the base address itself, with no
            // transport or message security.
            _host.AddServiceEndpoint(typeof(Application), new WSHttpBinding(SecurityMode.None), "");
            _host.Open();
        }

        public void Stop()
        {
            _host.Close();
        }

        /// <summary>
        /// Runs the script for the changed work item with the event on its standard input; any
        /// failure goes back to the caller as a fault.
        /// </summary>
        [OperationContract(Action = Namespace + "/Notify")]
        public void Notify(string eventXml, string tfsIdentityXml)
        {
            var workItemChanged = XElement.Parse(eventXml);
            // Single throws if there are zero or several System.WorkItemType fields, and a missing
            // element throws too; either way the caller gets a fault.
            var workItemType = workItemChanged.Element("CoreFields").Element("StringFields").Elements("Field")
                .Single(f => (string)f.Element("ReferenceName") == "System.WorkItemType").Element("NewValue").Value;
            // For example, "$/$(Project)/WorkItemChangedEvent/$(WorkItemType).ps1" with project
            // Sample and type Bug becomes "$/Sample/WorkItemChangedEvent/Bug.ps1".
            var serverPath = _scriptPath
                .Replace("$(Project)", workItemChanged.Element("PortfolioProject").Value)
                .Replace("$(WorkItemType)", workItemType);

            // A new GUID per call keeps one call's script from overwriting another's.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ps1");
            try
            {
                using (var client = new WebClient { UseDefaultCredentials = true })
                {
                    // Escaping keeps the "$" and "/" of the server path inside one query value. An
                    // HTTP error such as 404 throws WebException before anything runs.
                    client.DownloadFile(string.Format("{0}/_apis/tfvc/items?path={1}&download=true&api-version=1.0",
                        _teamProjectCollectionUri, Uri.EscapeDataString(serverPath)), file);
                }

                var startInfo = new ProcessStartInfo(
                    Environment.OSVersion.Platform == PlatformID.Win32NT ? "powershell" : "pwsh",
                    string.Format("-NoProfile -NonInteractive -File \"{0}\"", file))
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true
                };
                using (var process = Process.Start(startInfo))
                {
                    // Closing input before waiting lets a script that reads all of $input reach
                    // the end; otherwise it would block and WaitForExit would never return.
                    process.StandardInput.Write(eventXml);
                    process.StandardInput.Close();
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        throw new InvalidOperationException(string.Format("{0} exited with code {1}.", serverPath, process.ExitCode));
                    }
                }
            }
            finally
            {
                // Runs after a failed download, start or script as well.
                File.Delete(file);
            }
        }
    }
}
