/*
 * Runs one application either as a console process, when any command-line argument is given, or as
 * a Windows service otherwise; the application and installer share one name string.
 */
using System.Threading;
using System.ServiceProcess;
using Minevan.Rentalin.Server.App;

namespace Minevan.Analyze.Service
{
	public class AApplication : SgSrvApplication
	{ 
		public AApplication()
		{

		}
		public override string Name
		{
			get { return "Minevan.Analyze.Service"; }
		}


	}

	public class AService : SgSrvService
	{
		public AService(SgSrvApplication aApplication)
            : base(aApplication)
		{ // constructor 
		}
		public static void Main(string[] args)
		{ //main methode, argument used for running as program insted of service

			if (args.Length > 0)
			{
				new AApplication();
				// A timeout of -1 blocks forever, so Main never returns after constructing the
				// application.
				Thread.Sleep(-1);
			}
			else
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


	public class AServiceInstaller : SgServiceInstaller
	{
        public AServiceInstaller()
            : base()
        {

        }
		public override string NewServiceName
		{
			get { return "Minevan.Analyze.Service"; }
		}
	}
}
