/*
 * Lets the user pick an account and type a password, then hands the check to the UserLoginValidate
 * action. The constructor leaves the user list empty. Populate fills it with every user whose
 * state is not Deleted and selects the first one. On OK the action runs with the OK button as its
 * source. A null result leaves the dialog open; any other result sets OKButtonClicked and closes
 * it.
 */
using System;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Log-in dialog: user and password; OK runs the UserLoginValidate action and closes when it accepts.
	/// </summary>
	public class SgClUserLoginForm : DxForm
	{
		#region Attributes
		protected ComboBox mUserComboBox;
		protected DxTextBox mPasswordTextBox;
		protected DxButtonPanel mButtonPanel;
		protected bool mOKButtonClicked;
		#endregion

		#region Constructor
		public SgClUserLoginForm()
		{
			// The title uses the application name with ".Client" removed and the remaining dots
			// turned into spaces, so "A.B.Client" becomes "A B".
			Text = "Iniciar sesión - " + SgClApplication.Application.Name.Replace(".Client", "").Replace(".", " ");
			ClientSize = new System.Drawing.Size(300, 110);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;

			DxLabel lUserLabel = new DxLabel(this);
			lUserLabel.Text = "Usuario:";
			lUserLabel.SetBounds(8, 14, 100, 20);
			Controls.Add(lUserLabel);
			mUserComboBox = new ComboBox();
			// DropDownList allows only listed users, and DisplayMember shows each user model's
			// Name property.
			mUserComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			mUserComboBox.DisplayMember = "Name";
			mUserComboBox.SetBounds(110, 12, 180, 21);
			Controls.Add(mUserComboBox);

			DxLabel lPasswordLabel = new DxLabel(this);
			lPasswordLabel.Text = "Contraseña:";
			lPasswordLabel.SetBounds(8, 44, 100, 20);
			Controls.Add(lPasswordLabel);
			mPasswordTextBox = new DxTextBox(this);
			mPasswordTextBox.PasswordChar = '*';
			mPasswordTextBox.SetBounds(110, 42, 180, 21);
			Controls.Add(mPasswordTextBox);

			mButtonPanel = new DxButtonPanel(this, true, false, false, true);
			mButtonPanel.Dock = DockStyle.Bottom;
			mButtonPanel.OkButton.Click += new EventHandler(ProcessOkButtonClick);
			mButtonPanel.CancelButton.DialogResult = DialogResult.Cancel;
			Controls.Add(mButtonPanel);
		}
		#endregion

		#region Properties
		/// <summary>Users to choose from.</summary>
		public ComboBox UserComboBox { get { return mUserComboBox; } }

		/// <summary>Password typed.</summary>
		public DxTextBox PasswordTextBox { get { return mPasswordTextBox; } }

		/// <summary>Whether the user logged in.</summary>
		public bool OKButtonClicked { get { return mOKButtonClicked; } set { mOKButtonClicked = value; } }
		#endregion

		#region Methods
		/// <summary>Fills the user list with the users not deleted.</summary>
		public override void Populate()
		{
			// Clearing first lets Populate be called again without listing users twice.
			mUserComboBox.Items.Clear();
			foreach (SgUserModel lUser in SgMainModel.MainModel.UserModelManager.GetModels())
				if (!lUser.UserState.Equals(SgUserState.Deleted))
					mUserComboBox.Items.Add(lUser);
			// Selecting the first user gives OK an item to work with; with no users the selection
			// stays null and OK does nothing.
			if (mUserComboBox.Items.Count > 0)
				mUserComboBox.SelectedIndex = 0;
		}

		private void ProcessOkButtonClick(object aSender, EventArgs aEvent)
		{
			if (mUserComboBox.SelectedItem == null)
				return;
			// The action gets the OK button as its source and a null argument; a null result keeps
			// the dialog open for another try.
			object lResult = SgClApplication.Application.ActionController.GetActionByName(SgActionName.UserLoginValidate)
				.Execute(mButtonPanel.OkButton, null);
			if (lResult == null)
				return;
			mOKButtonClicked = true;
			Close();
		}
		#endregion
	}
}
