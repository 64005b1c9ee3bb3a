using System;

using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Picks the private folder (of the current user) where a private copy of a report book goes, and its name.
	/// </summary>
	public class SgClSelectPrivateReportBookFolderForm : SgClSelectReportBookFolderForm
	{
		#region Constructor
		/// <summary>
		/// The name box starts with aReportBookName.
		/// </summary>
		public SgClSelectPrivateReportBookFolderForm(string aReportBookName) : base(SgAccessLevel.Private, false, aReportBookName)
		{
			// The base gets false for aSelectReportBook, so a folder is picked. A non-null
			// aReportBookName adds the name box.
			Text = "Guardar copia privada";
		}
		#endregion
	}
}
