/*
 * Registers the running assembly as a Windows service that starts automatically, depends on the
 * HTTP service, and logs to the Application event log under its own name. The constructor builds
 * the service, event log and process installers. Install and Uninstall each create a fresh
 * instance, wrap it in a TransactedInstaller, give it a context that points at this assembly, and
 * run the chosen action.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using Broadbeach.Service.Properties;

namespace Broadbeach.Service
{
    [RunInstaller(true)]
    public class Installer : System.Configuration.Install.Installer
    {
        public Installer()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var name = assembly.GetName().Name;
            // Single throws unless the assembly carries exactly one AssemblyProductAttribute; its
            // Product text becomes the display name.
            var product = assembly.GetCustomAttributes(true).OfType<AssemblyProductAttribute>().Single().Product;

            var serviceInstaller = new ServiceInstaller
            {
                DisplayName = product,
                ServiceName = name,
                StartType = ServiceStartMode.Automatic,
                ServicesDependedOn = new[] { "HTTP" }
            };

            Installers.Add(serviceInstaller);

            // ServiceInstaller creates its own EventLogInstaller child, and Single throws if there
            // is not exactly one.
            var eventLogInstaller = serviceInstaller.Installers.OfType<EventLogInstaller>().Single();
            eventLogInstaller.Log = "Application";
            eventLogInstaller.Source = serviceInstaller.ServiceName;

            // ServiceProcessInstaller picks up the username and password context parameters that
            // RunInstaller may supply.
            var processInstaller = new ServiceProcessInstaller();
            Installers.Add(processInstaller);
        }

        public static void Install(string username, string password)
        {
            var parameters = new NameValueCollection();

            // A null or empty credential is omitted rather than added blank, so Install(null,
            // null) adds no parameters at all.
            if (!string.IsNullOrEmpty(username))
            {
                parameters.Add("username", username);
            }

            if (!string.IsNullOrEmpty(password))
            {
                parameters.Add("password", password);
            }

            // The transacted wrapper rolls back every child installer if any step fails.
            RunInstaller(i => i.Install(new Hashtable()), parameters);
        }

        public static void Uninstall()
        {
            RunInstaller(i => i.Uninstall(null), new NameValueCollection());
        }

        private static void RunInstaller(Action<System.Configuration.Install.Installer> installerAction, NameValueCollection parameters)
        {
            using (var installer = new TransactedInstaller())
            using (var serviceInstaller = new Installer())
            {
                installer.Installers.Add(serviceInstaller);

                // The installers find the service executable through this parameter, which here
                // names the running assembly's own file.
                var assemblyPath = string.Format("/assemblypath={0}", Assembly.GetExecutingAssembly().Location);
                
                var context = new InstallContext("", new string[] {assemblyPath});

                foreach (var key in parameters.AllKeys)
                {
                    context.Parameters.Add(key, parameters[key]);
                }

                // The context is set before the action runs because the child installers read it
                // during install and uninstall.
                installer.Context = context;

                installerAction(installer);
            }
        }
    }
}
