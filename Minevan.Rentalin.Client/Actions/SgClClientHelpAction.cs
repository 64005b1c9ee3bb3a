using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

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
			return OpenHelp("Manual_de_Usuario.chm");
		}

		override protected object ExecuteAdminContents(object aSource, object aData)
		{
			return OpenHelp("Manual_de_Administración.chm");
		}

		/// <summary>
		/// Opens a help file of the Help folder beside the program; says so when it is not installed.
		/// </summary>
		private object OpenHelp(string aFileName)
		{
			string lPath = Path.Combine(Path.Combine(Application.StartupPath, "Help"), aFileName);

			if (!File.Exists(lPath))
			{
				MessageBox.Show(SgClApplication.Application.MainForm, "No se encontró el archivo de ayuda:\n" + lPath,
					"Ayuda", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return null;
			}

			// Opens the file with whatever viewer the shell associates with it, and returns
			// without waiting.
			Process.Start(lPath);

			return null;
		}

		override protected object ExecuteAbout(object aSource, object aData)
		{
			SgClAboutForm pAboutForm = new SgClAboutForm();

			pAboutForm.ShowDialog(SgClApplication.Application.MainForm);

			// A form shown with ShowDialog is not disposed when it closes, so it is released here.
			pAboutForm.Dispose();

			return null;
		}

		override protected object ExecuteBlock(object aSource, object aData)
		{
			return null;
		}

		override protected object ExecuteInfoProvider(object aSource, object aData)
		{
		
			// The request goes to the server; its reply is not used.
			SgClApplication.Application.CommunicationManager.ExecuteAction(
				SgActionName.ClientHelpInfoProvider, null, true);

			return null;
		}
	}
}
