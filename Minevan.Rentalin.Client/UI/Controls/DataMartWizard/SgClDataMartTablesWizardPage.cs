/*
 * Lets the user type a table name and add it to a list. Typing re-runs ChangeSelectedButtons: a
 * blank or whitespace-only name disables Add, and any other text enables it. Change and Remove are
 * left disabled in both branches, and only Add has a click handler.
 */
using System;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Core.App;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Controls.DataMartWizard
{
	public class SgClDataMartTablesWizardPage : DxWizardPage
	{
		//Label
		protected DxLabel mTablesLabel;
		//List View
		protected DxListView mTablesListView;
		//TextBox
		protected DxTextBox mTableTextBox;
		//Buttons
		protected DxButton mAddTableButton;
		protected DxButton mChangeTableButton;
		protected DxButton mRemoveTableButton;

		/// <summary>
		/// Create and initialize a new SgClDataMartTablesWizardPage. 
		/// </summary>
		public SgClDataMartTablesWizardPage(SgClDataMartWizardControl aControl) : base(aControl)
		{
			InitControl();
		}
		
		/// Initialize the wizard.
		private void InitControl()
		{
			mTablesLabel = new DxLabel(mContainerForm);
			mTablesLabel.Top = 18;
			mTablesLabel.Left = 8;
			mTablesLabel.Text = "Tablas:";
			this.Controls.Add(mTablesLabel);
			
			
			mTableTextBox = new DxTextBox(mContainerForm);
			mTableTextBox.Text = "NombreDeTabla";
			// The controls stack downward: label at 18, text box at 43, list at 73. The buttons
			// sit at 73, 103 and 133, at Left 268, just right of the 250-wide list.
			mTableTextBox.Top = mTablesLabel.Top + 25;
			mTableTextBox.Left = 8;
			mTableTextBox.Width = 250;
			mTableTextBox.TextChanged+=new EventHandler(mTableTextBox_TextChanged);
			mTableTextBox.AllowCertainChars = false;
			this.Controls.Add(mTableTextBox);

			mTablesListView = new DxListView(mContainerForm);
			mTablesListView.Top = mTableTextBox.Top + 30;
			mTablesListView.Left = 8;
			mTablesListView.Width = 250;
			mTablesListView.Height = 180;
			mTablesListView.View = View.List;
			mTablesListView.FullRowSelect = true;
			mTablesListView.GridLines = true;
			this.Controls.Add(mTablesListView);

			mAddTableButton = new DxButton(mContainerForm);
			mAddTableButton.Text = "Añadir";
			mAddTableButton.Top = mTablesListView.Top;
			mAddTableButton.Left = mTablesListView.Left + mTablesListView.Width + 10;
			mAddTableButton.Width = 60;
			mAddTableButton.Click+=new EventHandler(mAddTableButton_Click);
			this.Controls.Add(mAddTableButton);

			mChangeTableButton = new DxButton(mContainerForm);
			mChangeTableButton.Text = "Cambiar";
			mChangeTableButton.Top = mAddTableButton.Top + 30;
			mChangeTableButton.Left = mTablesListView.Left + mTablesListView.Width + 10;
			mChangeTableButton.Width = 60;
			this.Controls.Add(mChangeTableButton);

			mRemoveTableButton = new DxButton(mContainerForm);
			mRemoveTableButton.Text = "Remover";
			mRemoveTableButton.Top = mChangeTableButton.Top + 30;
			mRemoveTableButton.Left = mTablesListView.Left + mTablesListView.Width + 10;
			mRemoveTableButton.Width = 60;
			this.Controls.Add(mRemoveTableButton);

			// The default text "NombreDeTabla" is not blank, so Add starts out enabled.
			ChangeSelectedButtons();
		}
		public void ChangeSelectedButtons()
		{
			string Texto = mTableTextBox.Text;
			
			// Trimming first means a name made only of spaces, such as "  ", counts as empty.
			if (Texto.Trim().Equals(""))
			{
				mAddTableButton.Enabled					  = false;
				mChangeTableButton.Enabled      = false;
				mRemoveTableButton.Enabled      = false;
			}
			else
			{
				mAddTableButton.Enabled						= true;
				mChangeTableButton.Enabled				= false;
				mRemoveTableButton.Enabled				= false;
			}
		}

		private void mAddTableButton_Click(object sender, System.EventArgs e)
		{
			// Adds the text exactly as typed, including any leading or trailing spaces.
			mTablesListView.Items.Add(mTableTextBox.Text);
		}

		private void mTableTextBox_TextChanged(object sender, System.EventArgs e)
		{
			ChangeSelectedButtons();
		}
	}
}
