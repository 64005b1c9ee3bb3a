using System;
using System.Windows.Forms;

using Minevan.Core.UI;

using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Forms 
{
  /// <summary>
  /// Summary description for SgClChangePasswordForm.
  /// </summary>
  public class SgClChangePasswordForm : DxForm 
  {

    #region Constructors and initialization methods

    /// <summary>
    /// Instantiates a new form of type SgClChangePasswordForm
    /// </summary>
    public SgClChangePasswordForm() 
    {
      // Without a user model the OK button does nothing; the model can be set later through
      // UserModel.
      InitControl();
    }

    /// <summary>
    /// Instaintiates a new form of type SgClChangePasswordForm with a UserModel object associated
    /// </summary>
    /// <param name="aUserModel">User model object</param>
    public SgClChangePasswordForm(SgUserModel aUserModel) 
    {
      mUserModel = aUserModel;
      InitControl();
    }
    
    /// <summary>
    /// Initializes control objects
    /// </summary>
    protected void InitControl() 
    {
      // Setup a form
      Width = 300;
      Height = 175;    
      Text = "Cambiar contraseña";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      ShowInTaskbar = false;
      // Centering uses the size set above, 300 by 175, before any controls are added.
      CenterToScreen();
      
      // Setup actual password label
      mActualPasswordLabel = new DxLabel(this);
      mActualPasswordLabel.Top = 18;
      mActualPasswordLabel.Left = 8;
      mActualPasswordLabel.Text = "Contraseña actual:";
      Controls.Add(mActualPasswordLabel);

      // Setup actual password text box
      mActualPasswordTextBox = new DxTextBox(this);
      mActualPasswordTextBox.Top = mActualPasswordLabel.Top;
      mActualPasswordTextBox.Left = 128;
      mActualPasswordTextBox.Width = 150;
      mActualPasswordTextBox.PasswordChar = '*';
	  	mActualPasswordTextBox.MaxLength = 125;
      mActualPasswordTextBox.Multiline = false;
      Controls.Add(mActualPasswordTextBox);

      // Setup new password label
      mNewPasswordLabel = new DxLabel(this);
      mNewPasswordLabel.Text = "Nueva contraseña:";
      // Each row sits 10 pixels below the previous label, using that label's height, so rows
      // follow the label height.
      mNewPasswordLabel.Top = mActualPasswordLabel.Top + mActualPasswordLabel.Height + 10;
      mNewPasswordLabel.Left = 8;
      Controls.Add(mNewPasswordLabel);

      // Setup new password text box
      mNewPasswordTextBox = new DxTextBox(this);
      mNewPasswordTextBox.Top = mNewPasswordLabel.Top;
      mNewPasswordTextBox.Left = 128;
      mNewPasswordTextBox.Width = 150;
      mNewPasswordTextBox.PasswordChar = '*';
      mNewPasswordTextBox.MaxLength = 125;
      mNewPasswordTextBox.AllowControlLength = true;
      mNewPasswordTextBox.Mandatory = true;
      mNewPasswordTextBox.Multiline = false;
      Controls.Add(mNewPasswordTextBox);

      // Setup retype new password label
      mNewRetypePasswordLabel = new DxLabel(this);
      mNewRetypePasswordLabel.Text = "Confirmar:";
      mNewRetypePasswordLabel.Top = mNewPasswordLabel.Top + mNewPasswordLabel.Height + 10;
      mNewRetypePasswordLabel.Left = 8;
      Controls.Add(mNewRetypePasswordLabel);

      // Setup new retype password text box
      mNewRetypePasswordTextBox = new DxTextBox(this);
      mNewRetypePasswordTextBox.Top = mNewRetypePasswordLabel.Top;
      mNewRetypePasswordTextBox.Left = 128;
      mNewRetypePasswordTextBox.Width = 150;
      mNewRetypePasswordTextBox.PasswordChar = '*';
      mNewRetypePasswordTextBox.MaxLength = 125;
      mNewRetypePasswordTextBox.Multiline = false;
      Controls.Add(mNewRetypePasswordTextBox);

      // Setup button panel     
      mButtonPanel = new DxButtonPanel(this, true, false, false, true);
      // The form closes from this handler only when every check passes.
      mButtonPanel.OkButton.Click += new EventHandler(ProcessOkButtonClick);
      mButtonPanel.Dock = DockStyle.Bottom;
      Controls.Add(mButtonPanel);
    }
   #endregion 

    #region Properties

    /// <summary>
    /// Gets and sets the UserModel of this form
    /// </summary>
    public SgUserModel UserModel 
    {
      get 
      {
        return mUserModel;
      }
      set 
      {
        mUserModel = value;
      }
    }

    /// <summary>
    /// Gets a boolean value which indicates if ok button was pressed
    /// </summary>
    public bool OkPressed
    {
      // Stays false unless ProcessOkButtonClick passes all its checks, so closing the form any
      // other way leaves it false.
      get
      {
        return mOkPressed;
      }
    }

		/// <summary>
    /// Gets the object of mNewPasswordTextBox
    /// </summary>
    public DxTextBox NewPasswordTextBox
    {
      get
      {
        return mNewPasswordTextBox;
      }
    }

    #endregion

     #region Event handling methods

    /// <summary>
    /// Event handler for OK button
    /// </summary>
    /// <param name="aSender">Event source</param>
    /// <param name="aEventArgs">Event data</param>
    protected void ProcessOkButtonClick(Object aSender,EventArgs aEventArgs) 
    {
      // No user model means there is no stored password to compare with; the click is ignored and
      // the form stays open.
      if (mUserModel == null) 
      {
        return;
      }
      // The typed current password is MD5-encoded before the comparison, so mUserModel.Password
      // must hold the encoded form, not plain text.
      if (SgMD5Encrypter.Encode(mActualPasswordTextBox.Text).Equals(mUserModel.Password) == false)
      {
        MessageBox.Show(SgClApplication.Application.MainForm, "Debe escribir su contraseña actual correctamente", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }
      // The minimum length comes from the text box's LengthPassword and is checked before the
      // match; with LengthPassword 6, a five-character password fails even if both entries agree.
      if (mNewPasswordTextBox.Text.Length < mNewPasswordTextBox.LengthPassword) 
      {
        MessageBox.Show(SgClApplication.Application.MainForm, "La contraseña tiene que tener un mínimo de " + mNewPasswordTextBox.LengthPassword + " caracteres", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }
      // An exact comparison, so a difference in case or a trailing space counts as a mismatch.
      if (mNewPasswordTextBox.Text != mNewRetypePasswordTextBox.Text) 
      {
        MessageBox.Show(SgClApplication.Application.MainForm, "Debe escribir la contraseña nueva correctamente", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }
      // Set only here, after all three checks pass; this form never changes mUserModel, and
      // callers read the new text through NewPasswordTextBox.
      mOkPressed = true;
      Close();
    }

		#endregion

    #region Attributes
    /// <summary>
    /// Reference to UserModel object
    /// </summary>
    protected SgUserModel mUserModel;

    /// <summary>
    /// Reference to label of actual password
    /// </summary>
    protected DxLabel mActualPasswordLabel;

    /// <summary>
    /// Reference to text box of actual password
    /// </summary>
    protected DxTextBox mActualPasswordTextBox;

    /// <summary>
    /// Reference to label of new password
    /// </summary>
    protected DxLabel mNewPasswordLabel;

    /// <summary>
    /// Reference to text box of new password
    /// </summary>
    protected DxTextBox mNewPasswordTextBox;

    /// <summary>
    /// Reference to label of retype new password
    /// </summary>
    protected DxLabel mNewRetypePasswordLabel;

    /// <summary>
    /// Reference to text box of retype new password
    /// </summary>
    protected DxTextBox mNewRetypePasswordTextBox;

    /// <summary>
    /// Reference to DxButtonPanel object
    /// </summary>
    protected DxButtonPanel mButtonPanel;

    /// <summary>
    /// Boolean value which indicates if OK button was pressed
    /// </summary>
    protected bool mOkPressed = false;

    #endregion
  }
}
