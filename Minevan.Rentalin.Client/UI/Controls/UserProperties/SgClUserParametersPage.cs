/*
 * Reuses the user wizard's parameters page to show an existing user's properties. The fields are
 * filled from the model, the user's role is looked up by ID in the main model's role manager, and
 * all inputs are widened to 250. The password and retype fields and their labels are removed from
 * the page. In their place, a button runs the application's change-password action on the same
 * user model.
 */
using System;
using Minevan.Core.UI;
using Minevan.Core.Data;
using System.Windows.Forms;
using Minevan.Core.Actions;

using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Actions;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;

using Minevan.Rentalin.Client.UI.Controls.UserWizard;

namespace Minevan.Rentalin.Client.UI.Controls.UserProperties
{
	/// <summary>
	/// Página de parámetros del usuario.
	/// </summary>
	public class SgClUserParametersPage: SgClUserParametersWizardPage
	{
		protected SgUserModel					mUserModel;
		protected DxButton						mChangePasswordButton;

		/// <summary>
		/// The base page is built on a new wizard control over the container form, and InitControl
		/// then fills its fields, so the model must be stored first.
		/// </summary>
		public SgClUserParametersPage(DxForm aContainerForm, SgUserModel aModel) : base(new SgClUserWizardControl(aContainerForm))
		{
			mUserModel			= aModel;
			this.InitControl();
		}

		private void InitControl()
		{
			mUserFirstNameTextBox.Text			= mUserModel.FirstName;
			mUserLastNameTextBox.Text			= mUserModel.LastName;
			mUserPasswordTextBox.Text			= "";
			mUserEmailTextBox.Text				= mUserModel.Email;
			mUserStateComboBox.SelectedItem		= mUserModel.UserState;		 

			SgMainModel SgMainModel			= (SgMainModel)SgClApplication.Application.MainModel;

			SgUserRoleModel SgUserRoleModel	= (SgUserRoleModel)SgMainModel.UserRoleModelManager.GetModelByID(mUserModel.UserRoleID);
			mUserRoleComboBox.SelectedItem		= SgUserRoleModel;

			mUserFirstNameTextBox.Width			= 250;
			mUserLastNameTextBox.Width			= 250;
			mUserPasswordTextBox.Width			= 250;
			mUserRetypePasswordTextBox.Width	= 250;
			mUserEmailTextBox.Width				= 250;
			mUserRoleComboBox.Width				= 250;
			mUserStateComboBox.Width			= 250;
		
			mChangePasswordButton				= new DxButton(mContainerForm);
			mChangePasswordButton.Text			= "Cambiar contraseña";
			mChangePasswordButton.Width			+= 35;
			// Aligns the button's right edge with the password box's right edge on the same row,
			// so the button takes that field's place once the field is removed below.
			mChangePasswordButton.Left			= mUserPasswordTextBox.Left + mUserPasswordTextBox.Width - mChangePasswordButton.Width;
			mChangePasswordButton.Top			= mUserPasswordTextBox.Top;
			mChangePasswordButton.Click += new EventHandler(ProccessChangePassword);
			this.Controls.Add(mChangePasswordButton);

			mUserPasswordTextBox.Mandatory				= false;
			this.Controls.Remove(mUserPasswordTextBox);
			this.Controls.Remove(mUserRetypePasswordTextBox);
			this.Controls.Remove(this.mUserRetypePasswordLabel);
			this.Controls.Remove(this.mUserPasswordLabel);

		}

		private void ProccessChangePassword(object sender, EventArgs e)
		{
			IDxAction							lChangePasswordAction;

			lChangePasswordAction				= SgClApplication.Application.ActionController.GetActionByName(SgActionName.OpenChangePasswordAction); 
			lChangePasswordAction.Execute(this, mUserModel);
		}
	}
}
