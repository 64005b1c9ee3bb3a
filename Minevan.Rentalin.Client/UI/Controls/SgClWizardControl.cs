/*
 * Provides the common frame for wizards: a white header strip across the top and a coloured banner
 * with an image on the left. Each time the selected page changes, the header labels are refreshed
 * from that page's Title, Description and NameCreation. Derived wizards set those page values
 * before calling the base handler.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

using Minevan.Core.UI;

namespace Minevan.Rentalin.Client.UI.Controls {
	public class SgClWizardControl : DxWizardControl
	{

		#region Miembros

		protected DxPanel mBannerPanel;
		protected DxPanel mTopPanel;
		protected DxLabel mTitleLabel;
		protected DxLabel mDescriptionLabel;
		protected DxLabel mNameCreationLabel;

		#endregion

		public SgClWizardControl( DxForm aContainerForm ): base ( aContainerForm ) {
			InitControl();
		}

		protected void InitControl() {

			// The header is 64 pixels high and holds three stacked labels at tops 5, 31 and 46.
			this.mTopPanel = new DxPanel(mContainerForm);			
			this.mTopPanel.Height = 64;
			this.mTopPanel.Dock = DockStyle.Top;
			this.mTopPanel.BackColor = Color.White;
			this.Controls.Add(mTopPanel);
			
			this.mBannerPanel = new DxPanel(mContainerForm);			
			this.mBannerPanel.Width = 150;
			// WinForms docks the later-added control first, so this banner runs the full height on
			// the left and the header sits to its right.
			this.mBannerPanel.Dock = DockStyle.Left;
            this.mBannerPanel.BackColor = Color.LightCoral;

            new Minevan.Core.App.DxResourceManager(typeof(Minevan.Rentalin.Client.UI.Forms.SgClMainForm));

            DxLabel lLabel = new DxLabel(mContainerForm);
			// Docked to the bottom so the banner image rests at the lower edge of the 150-pixel
			// strip.
			lLabel.Dock = DockStyle.Bottom;
			lLabel.Image = Minevan.Rentalin.Client.App.SgClApplication.Application.MainForm.GetWizardBanner();;

            this.mBannerPanel.Controls.Add(lLabel);

			this.Controls.Add(mBannerPanel);

			this.mTitleLabel = new DxLabel (mContainerForm);
			mTitleLabel.Font=new Font("Arial",13,FontStyle.Bold);
			mTitleLabel.Top=5;
			mTitleLabel.Left=8;
			// The bracketed placeholders stay visible until the first page change replaces them.
			mTitleLabel.Text="[Title]";
			mTitleLabel.AutoSize=true;
			mTopPanel.Controls.Add(mTitleLabel);

			this.mDescriptionLabel = new DxLabel (mContainerForm);
			mDescriptionLabel.Top=31;
			mDescriptionLabel.Left=8;
			mDescriptionLabel.Font=new Font("Arial",9);
			mDescriptionLabel.Text="[Description]";
			mDescriptionLabel.AutoSize=true;
			mTopPanel.Controls.Add(mDescriptionLabel);

			this.mNameCreationLabel = new DxLabel (mContainerForm);
			mNameCreationLabel.Top=46;
			mNameCreationLabel.Left=8;
			// The name line is drawn in red bold 8 point type.
			mNameCreationLabel.Font=new Font("Arial",8,FontStyle.Bold);
			mNameCreationLabel.ForeColor = Color.Red;
			mNameCreationLabel.Text="[Name]";
			mNameCreationLabel.AutoSize=true;
			mTopPanel.Controls.Add(mNameCreationLabel);


		}

		#region Propiedaes de Instancia

		public DxPanel BannerPanel {
			get {
				return mBannerPanel;
			}
		}
			

		#endregion

		#region Metodos de Instancia

		/// <summary>
		/// Reads the page that is already selected, so the labels always show the new page's
		/// values, including an empty name line for pages with no NameCreation.
		/// </summary>
		protected override void OnSelectedPageChanged( EventArgs aEvent ) {
			DxWizardPage lPage = this.SelectedPage;
			this.mTitleLabel.Text = lPage.Title;
			this.mDescriptionLabel.Text = lPage.Description;
			this.mNameCreationLabel.Text = lPage.NameCreation;
			base.OnSelectedPageChanged (aEvent);
		}
				
		#endregion
		
	}
}
