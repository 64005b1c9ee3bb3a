using System;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.RepositoryWizard
{
	/// <summary>
	/// Repository wizard page "Tipo de Base de Datos": the DBMS that holds the repository.
	/// </summary>
	public class SgClRepositoryConnectionTypeWizardPage : DxWizardPage
	{
		#region Constants

		/// <summary>
		/// Texts shown in the DBMS combo box, in the order of DbmsValues.
		/// </summary>
		protected static readonly string[] DbmsNames = { "PostgreSQL", "MySQL", "SQL Server", "Informix", "Texto" };

		/// <summary>
		/// DBMS of each entry of DbmsNames.
		/// </summary>
		protected static readonly SgDataSourceDbDbms[] DbmsValues =
		{
			SgDataSourceDbDbms.PostgreSql, SgDataSourceDbDbms.MySql, SgDataSourceDbDbms.SqlServer,
			SgDataSourceDbDbms.Informix, SgDataSourceDbDbms.Texto
		};

		#endregion

		#region Attributes

		/// <summary>
		/// Label of the DBMS combo box
		/// </summary>
		protected DxLabel mDbmsLabel;

		/// <summary>
		/// DBMS combo box
		/// </summary>
		protected DxComboBox mDbmsComboBox;

		#endregion

		#region Constructors and initialization methods

		/// <summary>
		/// Creates the page for a repository wizard.
		/// </summary>
		public SgClRepositoryConnectionTypeWizardPage(SgClRepositoryWizardControl aWizardControl) : base(aWizardControl)
		{
			InitControl();
		}

		/// <summary>
		/// Builds the DBMS label and combo box.
		/// </summary>
		private void InitControl()
		{
			mDbmsLabel = new DxLabel(mContainerForm);
			mDbmsLabel.Top = 18;
			mDbmsLabel.Left = 8;
			mDbmsLabel.Text = "Manejador de Base de Datos:";
			mDbmsLabel.Width = 110;
			mDbmsLabel.Height += 5;
			Controls.Add(mDbmsLabel);

			mDbmsComboBox = new DxComboBox(mContainerForm);
			mDbmsComboBox.Top = 18;
			mDbmsComboBox.Left = 128;
			mDbmsComboBox.Width = 300;
			mDbmsComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			mDbmsComboBox.Name = "Manejador de Base de Datos";
			mDbmsComboBox.Mandatory = true;
			// Item i of the combo box stands for DbmsValues[i]. DbmsNames and DbmsValues must keep
			// the same length and order.
			mDbmsComboBox.Items.AddRange(DbmsNames);
			// PostgreSQL is preselected. With DropDownList the user can only choose one of the
			// listed entries.
			mDbmsComboBox.SelectedIndex = 0;
			Controls.Add(mDbmsComboBox);

			mFirstFocusableControl = mDbmsComboBox;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The DBMS chosen.
		/// </summary>
		public SgDataSourceDbDbms Dbms
		{
			get
			{
				int lIndex = mDbmsComboBox.SelectedIndex;
				// With no selection this returns PostgreSql, the same as the first entry.
				return lIndex < 0 ? SgDataSourceDbDbms.PostgreSql : DbmsValues[lIndex];
			}
		}

		#endregion
	}
}
