/*
 * Collects a new user's names, password, email, state and role on a wizard page. Initialize stacks
 * label and input pairs in rows 30 pixels apart, then fills the two combo boxes, which stay
 * disabled until PopulateComboBoxes enables them. Callers read the inputs through the read-only
 * properties. The confirmation box has no property and is used only by ValidateControl, which
 * rejects the page when the two passwords differ before handing over to the base validation.
 */
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Controls.UserWizard
{
    public class SgClUserParametersWizardPage : DxWizardPage
    {
        protected DxLabel mUserFirstNameLabel;
        protected DxTextBox mUserFirstNameTextBox;

        protected DxLabel mUserLastNameLabel;
        protected DxTextBox mUserLastNameTextBox;

        protected DxLabel mUserPasswordLabel;
        protected DxTextBox mUserPasswordTextBox;

        protected DxLabel mUserRetypePasswordLabel;
        protected DxTextBox mUserRetypePasswordTextBox;

        protected DxLabel mUserEmailLabel;
        protected DxTextBox mUserEmailTextBox;

        protected DxLabel mUserRoleLabel;
        protected DxComboBox mUserRoleComboBox;

        protected DxLabel mUserStateLabel;
        protected DxComboBox mUserStateComboBox;

        public SgClUserParametersWizardPage( SgClUserWizardControl aWizardControl ) : base( aWizardControl )
        {
            Initialize();
        }

        #region Private internal funcions

        private void Initialize()
        {
            mUserFirstNameLabel = new DxLabel ( mContainerForm );		
            mUserFirstNameLabel.Text = "Nombres:";
            mUserFirstNameLabel.Left = 8;
            // Rows start at 18, and each later label is 30 lower: 48, 78, 108, 138 and 168. The
            // role row adds 3 more, giving 168 + 30 + 3 = 201.
            mUserFirstNameLabel.Top = 18;
            mUserFirstNameLabel.Width = 100;
            this.Controls.Add( mUserFirstNameLabel );

            mUserFirstNameTextBox = new DxTextBox ( mContainerForm );
            // Text boxes sit 2 pixels above their label's top, while the combo boxes further down
            // sit 2 pixels below it.
            mUserFirstNameTextBox.Top = mUserFirstNameLabel.Top - 2;
            mUserFirstNameTextBox.Left = 128;
            mUserFirstNameTextBox.Width = 300;
            mUserFirstNameTextBox.Text = ""; 
            mUserFirstNameTextBox.MaxLength = 100;
            mUserFirstNameTextBox.Mandatory = true;
            mUserFirstNameTextBox.AllowCertainChars = false;
            // The Name is the label text without its last character, the colon. "Nombres:" has
            // length 8, so Remove(7, 1) leaves "Nombres". The last-name and password boxes take
            // their Name the same way.
            mUserFirstNameTextBox.Name =  mUserFirstNameLabel.Text.Remove( 
                mUserFirstNameLabel.Text.Length - 1, 1 );
            this.Controls.Add( mUserFirstNameTextBox );

            mUserLastNameLabel = new DxLabel ( mContainerForm );		
            mUserLastNameLabel.Text = "Apellidos:";
            mUserLastNameLabel.Top = mUserFirstNameLabel.Top + 30;
            mUserLastNameLabel.Left = 8;
            mUserLastNameLabel.Width = 100;
            this.Controls.Add( mUserLastNameLabel );

            mUserLastNameTextBox = new DxTextBox ( mContainerForm );
            mUserLastNameTextBox.Top = mUserLastNameLabel.Top - 2;
            mUserLastNameTextBox.Left = 128;
            mUserLastNameTextBox.Width = 300;
            mUserLastNameTextBox.Text = ""; 
            mUserLastNameTextBox.MaxLength = 100;
            mUserLastNameTextBox.Mandatory = true;
            mUserLastNameTextBox.AllowCertainChars = false;
            mUserLastNameTextBox.Name =  mUserLastNameLabel.Text.Remove( 
                mUserLastNameLabel.Text.Length - 1, 1 );
            this.Controls.Add( mUserLastNameTextBox );

            mUserPasswordLabel = new DxLabel ( mContainerForm );		
            mUserPasswordLabel.Text = "Contraseña:";
            mUserPasswordLabel.Top = mUserLastNameLabel.Top + 30;
            mUserPasswordLabel.Left = 8;
            mUserPasswordLabel.Width = 100;
            this.Controls.Add( mUserPasswordLabel );

            mUserPasswordTextBox = new DxTextBox ( mContainerForm );
            mUserPasswordTextBox.Top = mUserPasswordLabel.Top - 2;
            mUserPasswordTextBox.Left = 128;
            mUserPasswordTextBox.Width = 300;
            mUserPasswordTextBox.Text = ""; 
            // PasswordChar '*' masks the typed characters. The confirmation box uses the same
            // setting.
            mUserPasswordTextBox.PasswordChar = '*';
            mUserPasswordTextBox.MaxLength = 100;
            mUserPasswordTextBox.Mandatory = true;
            mUserPasswordTextBox.AllowControlLength = true;
            mUserPasswordTextBox.Name =  mUserPasswordLabel.Text.Remove( 
                mUserPasswordLabel.Text.Length - 1, 1 );
            this.Controls.Add( mUserPasswordTextBox );

            mUserRetypePasswordLabel = new DxLabel ( mContainerForm );		
            mUserRetypePasswordLabel.Text = "Confirmar:";
            mUserRetypePasswordLabel.Top = mUserPasswordLabel.Top + 30;
            mUserRetypePasswordLabel.Left = 8;
            mUserRetypePasswordLabel.Width = 100;
            this.Controls.Add( mUserRetypePasswordLabel );

            mUserRetypePasswordTextBox = new DxTextBox ( mContainerForm );
            mUserRetypePasswordTextBox.Top = mUserRetypePasswordLabel.Top - 2;
            mUserRetypePasswordTextBox.Left = 128;
            mUserRetypePasswordTextBox.Width = 300;
            mUserRetypePasswordTextBox.Text = ""; 
            mUserRetypePasswordTextBox.PasswordChar = '*';
            mUserRetypePasswordTextBox.MaxLength = 100;
            mUserRetypePasswordTextBox.Mandatory = true;
            mUserRetypePasswordTextBox.AllowControlLength = true;
            mUserRetypePasswordTextBox.Name =  mUserRetypePasswordLabel.Text.Remove(
                mUserRetypePasswordLabel.Text.Length - 1, 1 );
            this.Controls.Add( mUserRetypePasswordTextBox );

            mUserEmailLabel = new DxLabel ( mContainerForm );		
            mUserEmailLabel.Text = "Correo:";
            mUserEmailLabel.Top = mUserRetypePasswordLabel.Top + 30;
            mUserEmailLabel.Left = 8;
            mUserEmailLabel.Width = 100;
            this.Controls.Add( mUserEmailLabel );

            mUserEmailTextBox = new DxTextBox ( mContainerForm );
            mUserEmailTextBox.Top = mUserEmailLabel.Top - 2;
            mUserEmailTextBox.Left = 128;
            mUserEmailTextBox.Width = 300;
            mUserEmailTextBox.Text = ""; 
            mUserEmailTextBox.MaxLength = 100;
            // Unlike the other boxes, the email box is neither mandatory nor given a Name.
            // ValidEmail is its only check setting.
            mUserEmailTextBox.ValidEmail = true;
            this.Controls.Add( mUserEmailTextBox );

            mUserStateLabel = new DxLabel( mContainerForm );
            mUserStateLabel.Top = mUserEmailLabel.Top + 30;
            mUserStateLabel.Left = 8;
            mUserStateLabel.Text = "Estado:";
            mUserStateLabel.Width = 100;
            this.Controls.Add( mUserStateLabel );

            mUserStateComboBox = new DxComboBox( mContainerForm );
            mUserStateComboBox.Top = mUserStateLabel.Top + 2;
            mUserStateComboBox.Left = 128;
            mUserStateComboBox.Width = 300;
            // The combo box is disabled here and enabled in PopulateComboBoxes once its items are
            // in place.
            mUserStateComboBox.Enabled = false;
            this.Controls.Add( mUserStateComboBox );

            mUserRoleLabel = new DxLabel( mContainerForm );
            mUserRoleLabel.Top = mUserStateLabel.Top + 30 + 3;
            mUserRoleLabel.Left = 8;
            mUserRoleLabel.Text = "Rol:";
            mUserRoleLabel.Width = 100;
            this.Controls.Add( mUserRoleLabel );

            mUserRoleComboBox = new DxComboBox( mContainerForm );
            mUserRoleComboBox.Top = mUserRoleLabel.Top + 2;
            mUserRoleComboBox.Left = 128;
            mUserRoleComboBox.Width = 300;
			mUserRoleComboBox.Enabled = false;
            this.Controls.Add( mUserRoleComboBox );

            // This call runs last, after both combo boxes exist.
            PopulateComboBoxes();
        }

        private void PopulateComboBoxes()
        {
            //States
            mUserStateComboBox.Items.Add( SgUserState.Enabled );
            mUserStateComboBox.Items.Add( SgUserState.Disabled );
            // States are added as SgUserState values, so index 0 makes Enabled the default.
            mUserStateComboBox.SelectedIndex = 0;
            mUserStateComboBox.Enabled = true;

            //Roles
            SgMainModel lMainModel = (SgMainModel) SgClApplication.Application.MainModel;
            ISgUserRoleModelManager lUR = lMainModel.UserRoleModelManager;
            System.Collections.IList lList = lUR.GetModels();

            // Roles appear in the order GetModels returns them, each added as its model object, so
            // RoleComboBox.SelectedItem is an SgUserRoleModel.
            foreach ( SgUserRoleModel lRoleModel in lList )
            {
                mUserRoleComboBox.Items.Add( lRoleModel );
            }
            mUserRoleComboBox.Enabled = true;

            // With no roles, no index is set, because index 0 would not exist in an empty list.
            // The combo box is still enabled, with nothing selected.
            if ( lList.Count > 0 )
            {
                mUserRoleComboBox.SelectedIndex = 0;
            }
        }

        #endregion

        /// <summary>
        /// The properties hand out the controls themselves, so callers read and change values on
        /// the live page.
        /// </summary>
        public DxTextBox FirstNameTextBox
        {
            get
            {
                return mUserFirstNameTextBox;
            }
        }

        public DxTextBox LastNameTextBox
        {
            get
            {
                return mUserLastNameTextBox;
            }
        }

        public DxTextBox PasswordTextBox
        {
            get
            {
                return mUserPasswordTextBox;
            }
        }

        public DxTextBox EmailTextBox
        {
            get
            {
                return mUserEmailTextBox;
            }
        }

        public DxComboBox RoleComboBox
        {
            get
            {
                return mUserRoleComboBox;
            }
        }

        public DxComboBox UserStateComboBox
        {
            get
            {
                return mUserStateComboBox;
            }
        }

        /// <summary>
        /// A password mismatch adds one error for this page and returns before
        /// base.ValidateControl. Whatever the base validation would report is therefore skipped in
        /// that pass.
        /// </summary>
        public override void ValidateControl( ArrayList aErrorControls )
        {
            // This is an exact string comparison: "abc" against "Abc" or "abc " counts as
            // different.
            if ( mUserPasswordTextBox.Text != mUserRetypePasswordTextBox.Text )
            {
                aErrorControls.Add( new DxControlValidateErrorDescriptor( this, 
                    "Las contraseñas deben ser iguales", this.Name ) );
                return;
            }

            // With matching passwords, the base implementation runs and may add its own errors to
            // the same list.
            base.ValidateControl( aErrorControls );
        }
    }
}
