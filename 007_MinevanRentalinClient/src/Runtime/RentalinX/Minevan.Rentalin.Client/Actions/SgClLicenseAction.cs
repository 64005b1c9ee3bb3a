using System;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Tools;
using System.Windows.Forms;
using System.IO;
using System.Xml;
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

			if (lLicenseFileName == null)
			{
				return null;
			}

			DateTime lDateTime = DateTime.Now;
			SgLicenseModel lLicenseData = new SgLicenseModel(0);
			lLicenseData.CreationDate = SgDateTimeTools.ToIntDate(lDateTime);
			lLicenseData.CreationTime = SgDateTimeTools.ToIntTime(lDateTime);
			lLicenseData.LastChangeDate = lLicenseData.CreationDate;
			lLicenseData.LastChangeTime = lLicenseData.CreationTime;
			StreamReader lReader = new StreamReader(lLicenseFileName, Encoding.Unicode, true);
			lLicenseData.CheckSum = lReader.ReadToEnd();
			lReader.Close();

			XmlDocument result = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.LicenseUpload, lLicenseData, false);

			if (result.DocumentElement.Name == "NULL")
			{
				return null;
			}

			return null;
		}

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
