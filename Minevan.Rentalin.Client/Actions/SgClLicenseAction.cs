/*
 * Lets the user pick a license file on the client, sends its raw text to the server as a new
 * license record and reports the outcome in a message box. The upload returns the server's XML
 * reply on success, and null on cancel or rejection. The two check actions do nothing here.
 */
using System;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Tools;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Security.Cryptography;
using System.Text;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.Actions
{
	public class SgClLicenseAction : SgLicenseAction
	{
		public SgClLicenseAction(SgActionName aActionName)
			: base(aActionName)
		{
		}

		protected override object ExecuteUploadLicense(object aSource, object aData)
		{
			OpenFileDialog lFileDialog;
			string lLicenseFileName;

			lLicenseFileName = null;

			lFileDialog = new OpenFileDialog();

			lFileDialog.Filter = "Archivo de la licencia (*.lic)|*.lic";
			lFileDialog.Multiselect = false;
			lFileDialog.ReadOnlyChecked = true;
			lFileDialog.RestoreDirectory = true;
			lFileDialog.Title = "Seleccione un archivo de licencia";
			lFileDialog.CheckFileExists = true;

			if (lFileDialog.ShowDialog() == DialogResult.OK)
			{
				lLicenseFileName = lFileDialog.FileName;
			}

			// Cancelling the dialog leaves the name null, so nothing is read or sent.
			if (lLicenseFileName == null)
			{
				return null;
			}

			// Both timestamp pairs come from one DateTime.Now reading, so creation and last change
			// match exactly.
			DateTime lDateTime = DateTime.Now;
			SgLicenseModel lLicenseData = new SgLicenseModel(0);
			lLicenseData.CreationDate = SgDateTimeTools.ToIntDate(lDateTime);
			lLicenseData.CreationTime = SgDateTimeTools.ToIntTime(lDateTime);
			lLicenseData.LastChangeDate = lLicenseData.CreationDate;
			lLicenseData.LastChangeTime = lLicenseData.CreationTime;
			// Encoding.Unicode is UTF-16 little-endian unless a byte order mark says otherwise,
			// and the whole text goes into CheckSum unparsed.
			StreamReader lReader = new StreamReader(lLicenseFileName, Encoding.Unicode, true);
			lLicenseData.CheckSum = lReader.ReadToEnd();
			lReader.Close();

			// the server refuses a licence it cannot decrypt: it answers NULL (or its decryption error)
			XmlDocument result = null;
			// A CryptographicException is swallowed, which leaves result null so the user gets the
			// same rejection message.
			try
			{
				result = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.LicenseUpload, lLicenseData, false);
			}
			catch (CryptographicException)
			{
			}

			if (result == null || result.DocumentElement.Name == "NULL")
			{
				MessageBox.Show(SgClApplication.Application.MainForm, "El archivo no contiene una licencia válida.\nLa licencia no fue cargada.",
					"Cargar licencia", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return null;
			}

			MessageBox.Show(SgClApplication.Application.MainForm, "La licencia fue cargada.", "Cargar licencia",
				MessageBoxButtons.OK, MessageBoxIcon.Information);
			return result;
		}

		/// <summary>
		/// Returns null without checking anything, and ExecuteNewUserCheck does the same.
		/// </summary>
		protected override object ExecuteUserSessionCheck(object aSource, object aData)
		{
			return null;
		}

		protected override object ExecuteNewUserCheck(object aSource, object aData)
		{
			return null;
		}
	}
}
