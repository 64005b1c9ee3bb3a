/*
 * Defines the application object for this service, whose Name returns the same string the
 * installer uses as the service name.
 */
using Minevan.Rentalin.Server.App;

namespace Minevan.Analyze.Service
{
    public class AApplication : SgSrvApplication
    {
        public AApplication()
            : base()
        {
        }

        public override string Name
        {
            get
            {
                return "Minevan.Analyze.Service";
            }
        }
    }
}
