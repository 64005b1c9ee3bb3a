/*
 * Builds a fixed-size "about" dialog whose title, version text and splash image come from the
 * running application. A bottom panel holds the OK button and, when the application is online, a
 * blue expiry label. A filling panel stacks the splash image above a version line. All controls
 * are created and docked in one pass between SuspendLayout and ResumeLayout.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Forms {
  /// <summary>
  /// Summary description for SgClAboutForm.
  /// </summary>
  public class SgClAboutForm : DxForm
  {

    #region Constructors and initialization methods

    /// <summary>
    /// Instanciates a form
    /// </summary>
    public SgClAboutForm() 
    {
      
      InitControl();
    }

    /// <summary>
    /// Initializes the form with the setup components
    /// </summary>
    private void InitControl() 
    {     
      // Paired with ResumeLayout at the end, so layout runs once after every control and dock
      // setting is in place rather than after each change.
      SuspendLayout();

			// Strips ".Console" from the application name, so a name such as "Rentalin.Console"
			// gives the title "Acerca de Rentalin".
			Text = "Acerca de " + SgClApplication.Application.Name.Replace(".Console", "");
      Width = 410;
      Height = 315;
      ShowInTaskbar = false;
			FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;

      mBottomPanel = new DxPanel(this);
			mBottomPanel.Dock = DockStyle.Bottom;
			mBottomPanel.Height = 35;
			mBottomPanel.ForeColor = Color.FromArgb(239,239,239);
			mBottomPanel.BackColor = Color.FromArgb(239,239,239);

			mOkButton = new DxButton(this);
      mOkButton.Width = 75;
      mOkButton.Height = 25;
      mOkButton.Top = 5;
      // Left 322 plus width 75 puts the button's right edge at 397, inside the 410-pixel form
      // width.
      mOkButton.Left = 322;
      mOkButton.Text = "Aceptar";

			mBottomPanel.Controls.Add(mOkButton);

			// The expiry label is only created online; offline, mLabelExpired stays null.
			if (!SgClApplication.Application.WorkingOffline)
			{
				mLabelExpired = new DxLabel(this);
				int daysToExpire = SgClApplication.Application.SessionModel.ExpiredRegister;
				DateTime tiempoActual = DateTime.Now;
				DateTime tiempoExpiracion = tiempoActual.AddDays(daysToExpire);
				int horaMostrar = 24-tiempoExpiracion.Hour;
				if (horaMostrar == 24)
				{
					horaMostrar = 0;
				}
				int minutoMostrar = 60-tiempoExpiracion.Minute;
				if (minutoMostrar == 60)
				{
					minutoMostrar = 0;
				}        
				mLabelExpired.Top = 5;
				mLabelExpired.Height = 25;
				mLabelExpired.Width = 310;
				mLabelExpired.Left = 5;
				mLabelExpired.ForeColor = Color.Blue;
				mLabelExpired.Font = new Font("Arial", 8f);
				mBottomPanel.Controls.Add(mLabelExpired);
			}

			DxPanel infoPanel = new DxPanel(this);
			infoPanel.Dock = DockStyle.Fill;

			mLabel = new DxLabel(this);
			mLabel.Text = Application.ProductName + " Versión: " + Application.ProductVersion + "   \nHecho por: " + Application.CompanyName + "   ";
			mLabel.Dock = DockStyle.Bottom;
			mLabel.TextAlign = ContentAlignment.BottomRight;
			mLabel.Width = this.Width;
			mLabel.ForeColor = Color.Blue;
			mLabel.BackColor = Color.FromArgb(239,239,239);
			mLabel.Height = 25;
			mLabel.Font = new Font("Arial", 8f);
			// Keeps the version label, because mLabel is reused just below and from then on refers
			// to the splash image label.
			Control versionLabel = mLabel;

			mLabel = new DxLabel(this);
			mLabel.Dock = DockStyle.Fill;
			mLabel.ForeColor = Color.FromArgb(239,239,239);
			mLabel.BackColor = Color.FromArgb(239, 239, 239);
			mLabel.ImageAlign = ContentAlignment.TopLeft;    
			DxForm splashForm = SgClApplication.Application.GetSplashForm();
			mLabel.Image = splashForm.ResourceManager.GetImage("Splash");

			infoPanel.Controls.Add(mLabel);
			// WinForms docks later-added controls first, so the bottom-docked version label claims
			// its strip before the image label fills what is left.
			infoPanel.Controls.Add(versionLabel);

			Controls.Add(infoPanel);
			Controls.Add(mBottomPanel);

			// Both Enter and Esc click the same OK button.
			AcceptButton = mOkButton;
      CancelButton = mOkButton;
			CenterToScreen();
			// Added after centering, so the extra 25 pixels extend the form downward from its
			// centered position.
			Height = Height + 25;

			ResumeLayout();
    }
    #endregion

    #region Attributes

    /// <summary>
    /// Reference to the splash image label
    /// </summary>
    protected DxLabel mLabel;

    /// <summary>
    /// Reference to button panel
    /// </summary>
    protected DxPanel mBottomPanel;

    /// <summary>
    /// Reference to Ok button
    /// </summary>
    protected DxButton mOkButton;

		/// <summary>
    /// Reference to label for expired license
    /// </summary>
    protected DxLabel mLabelExpired;

		#endregion
	}
}
