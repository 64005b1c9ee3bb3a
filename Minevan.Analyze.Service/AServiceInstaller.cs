/*
 * Installer class that registers the service under the fixed name returned below.
 */
using System.ServiceProcess;
using System.Configuration.Install;
using Minevan.Rentalin.Server.App;

namespace Minevan.Analyze.Service
{
    public class AServiceInstaller : SgServiceInstaller
    {
        public AServiceInstaller()
        {
        }

        public override string NewServiceName
        {
            get
            {
                // Same string as AApplication.Name; changing one leaves the two out of step.
                return "Minevan.Analyze.Service";
            }
        }
    }
}
