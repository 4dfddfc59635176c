/*
 * Ties the application's lifetime to the service's, starting it on service start and stopping it
 * on service stop.
 */
using System.ServiceProcess;

namespace Broadbeach.Service
{
    public class Service : ServiceBase
    {
        private readonly Core.Application _application;

        public Service(Core.Application application)
        {
            _application = application;
        }

        protected override void OnStart(string[] args)
        {
            // The application starts before the base handler runs.
            _application.Start();
            base.OnStart(args);
        }

        protected override void OnStop()
        {
            _application.Stop();
            base.OnStop();
        }
    }
}
