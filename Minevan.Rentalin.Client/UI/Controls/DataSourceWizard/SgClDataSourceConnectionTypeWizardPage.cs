/*
 * A wizard page where the user chooses the kind of data source ("Cubo" or "Relacional") and then a
 * database manager. The second combo's items depend on the first. Each change of the first combo
 * clears and refills the manager list and selects its first entry. The two properties return the
 * selected texts as shown in the lists.
 */
using System;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.UI.Controls;

namespace Minevan.Rentalin.Client.UI.Controls.DataSourceWizard
{
	/// <summary>
	/// SgClDataSourceConnectionTypeWizardPage.
	/// </summary>
    [Serializable()]
	public class SgClDataSourceConnectionTypeWizardPage : DxWizardPage
	{
		/// <summary>
		/// mDataSourceDbTypeComboBox.
		/// </summary>
		protected DxComboBox mDataSourceDbTypeComboBox;
		/// <summary>
		/// mDataSourceDbTypeLabel.
		/// </summary>
		protected DxLabel mDataSourceDbTypeLabel;

		protected DxLabel mDataSourceDbmsLabel;

		protected DxComboBox mDataSourceDbmsComboBox;

		public SgClDataSourceConnectionTypeWizardPage(SgClDataSourceWizardControl aControl)
			: base(aControl)
		{
			// Building the page's controls here means both combos are filled and have a selection
			// as soon as the page is created.
			InitControl();
		}

		private void InitControl()
		{
			mDataSourceDbTypeLabel = new DxLabel(ContainerForm);
			mDataSourceDbTypeLabel.Top = 18;
			mDataSourceDbTypeLabel.Left = 8;
			mDataSourceDbTypeLabel.Text = "Tipo de fuente de datos:";
			mDataSourceDbTypeLabel.Height += 5;
			this.Controls.Add(mDataSourceDbTypeLabel);
			mDataSourceDbTypeComboBox = new DxComboBox(ContainerForm);
			mDataSourceDbTypeComboBox.Top = 18;
			mDataSourceDbTypeComboBox.Left = 125;
			mDataSourceDbTypeComboBox.Anchor = AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
			// Fills the page width after a 125-pixel left offset and a 12-pixel right margin; the
			// right anchor keeps that margin when the page is resized.
			mDataSourceDbTypeComboBox.Width = this.Width - 137;
			mDataSourceDbTypeComboBox.Items.Add("Cubo");
            mDataSourceDbTypeComboBox.Items.Add("Relacional");
			// Selecting before the handler is attached means this selection does not fill the
			// manager list, so InitControl calls PopulateDataSourceDbms itself.
			mDataSourceDbTypeComboBox.SelectedIndex = 0;
			mDataSourceDbTypeComboBox.SelectedIndexChanged += new EventHandler(mDataSourceDbTypeComboBox_SelectedIndexChanged);
			this.Controls.Add(mDataSourceDbTypeComboBox);

			mDataSourceDbmsLabel = new DxLabel(ContainerForm);
			mDataSourceDbmsLabel.Top = 53;
			mDataSourceDbmsLabel.Left = 8;
			mDataSourceDbmsLabel.Text = "Manejador de Base de Datos:";
			mDataSourceDbmsLabel.Height += 5;
			this.Controls.Add(mDataSourceDbmsLabel);
			mDataSourceDbmsComboBox = new DxComboBox(ContainerForm);
			mDataSourceDbmsComboBox.Top = 53;
			mDataSourceDbmsComboBox.Left = 125;
			mDataSourceDbmsComboBox.Anchor = AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
			mDataSourceDbmsComboBox.Width = this.Width - 137;
			// Populates
			PopulateDataSourceDbms();
			this.Controls.Add(mDataSourceDbmsComboBox);
		}

		/// <summary>
		/// Rebuilds the manager list for the current type: six relational managers, including
		/// "Texto", or two cube kinds. It then selects the first entry, so a type change always
		/// resets the manager choice.
		/// </summary>
		private void PopulateDataSourceDbms()
		{
			if (mDataSourceDbmsComboBox.Items.Count > 0)
			{
				mDataSourceDbmsComboBox.Items.Clear();
			}
			switch ((string) mDataSourceDbTypeComboBox.SelectedItem)
			{
                case "Relacional":
						mDataSourceDbmsComboBox.Items.Add("PostgreSql");
						mDataSourceDbmsComboBox.Items.Add("SqlServer");
						mDataSourceDbmsComboBox.Items.Add("MySql");
						mDataSourceDbmsComboBox.Items.Add("Informix");
                        mDataSourceDbmsComboBox.Items.Add("Access");
						mDataSourceDbmsComboBox.Items.Add("Texto");
					break;

				case "Cubo":
						mDataSourceDbmsComboBox.Items.Add("Cubo Offline");
						mDataSourceDbmsComboBox.Items.Add("Cubo OLAP");
					break;
			}
			mDataSourceDbmsComboBox.SelectedIndex = 0;
		}

		/// <summary>
		/// mDataSourceDbTypeComboBox_SelectedIndexChanged.
		/// </summary>
		/// <param name="aSource">aSource.</param>
		/// <param name="aEvent">aEvent.</param>
		protected void mDataSourceDbTypeComboBox_SelectedIndexChanged(object aSource, EventArgs aEvent) 
		{
			PopulateDataSourceDbms();
		}

		/// <summary>
		/// Returns the displayed text, "Cubo" or "Relacional", so callers compare against these
		/// exact strings.
		/// </summary>
		public string DataSourceDbType 
		{
			get 
			{
				return (string) mDataSourceDbTypeComboBox.SelectedItem;
			}
		}

		/// <summary>
		/// Returns the displayed manager name, such as "SqlServer" or "Cubo OLAP".
		/// </summary>
		public string DataSourceDbms
		{
			get 
			{
				return (string) mDataSourceDbmsComboBox.SelectedItem;
			}
		}
	} // SgClDataSourceConnectionTypeWizardPage.
} // Minevan.Rentalin.Client.UI.Controls.DataSourceWizard.
