/*
 * This is the process entry point: Main wraps a new AApplication in an AService and passes that
 * single service to the Windows service control manager.
 */
using System.ServiceProcess;
using Minevan.Rentalin.Server.App;

namespace Minevan.Analyze.Service
{
    public class AService : SgSrvService
    {
        public AService(SgSrvApplication aApplication)
            : base (aApplication)
        {
        }

        public static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
            { 
                new AService(new AApplication())
            };
            // Run blocks until the service control manager stops the service.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
