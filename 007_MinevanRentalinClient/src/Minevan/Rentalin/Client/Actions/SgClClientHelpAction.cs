using System.Windows.Forms;
using System.Diagnostics;

using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Forms;


namespace Minevan.Rentalin.Client.Actions
{
	/// <summary>
	/// Summary description for SgClClientHelpAction.
	/// </summary>
	public class SgClClientHelpAction: SgClientHelpAction
	{
		public SgClClientHelpAction(SgActionName aActionName): base(aActionName)
		{
		}

		override protected object ExecuteUserContents(object aSource, object aData)
		{
			Process.Start(Application.StartupPath + "\\Help\\Manual_de_Usuario.chm");

			return null;
		}

		override protected object ExecuteAdminContents(object aSource, object aData)
		{
			Process.Start(Application.StartupPath + "\\Help\\Manual_de_Administración.chm");

			return null;
		}

		override protected object ExecuteAbout(object aSource, object aData)
		{
			SgClAboutForm pAboutForm = new SgClAboutForm();

			pAboutForm.ShowDialog(SgClApplication.Application.MainForm);

			pAboutForm.Dispose();

			return null;
		}

		override protected object ExecuteBlock(object aSource, object aData)
		{
			return null;
		}

		override protected object ExecuteInfoProvider(object aSource, object aData)
		{
		
			SgClApplication.Application.CommunicationManager.ExecuteAction(
				SgActionName.ClientHelpInfoProvider, null, true);

			return null;
		}
	}
}
