using System;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Asks where a copy of a system (MINEVAN) report is saved, since the report itself cannot be changed:
	/// public or private. Cancel leaves Level at the system level, which the callers take as "do not save".
	/// </summary>
	public class SgClExternalSaveDialog : DxForm
	{
		#region Attributes
		protected DxLabel mMessageLabel;
		protected DxRadioButton mPublicRadioButton;
		protected DxRadioButton mPrivateRadioButton;
		protected DxButtonPanel mButtonPanel;
		/// <summary>
		/// Starts at the system level so that any close other than OK (Cancel or the window's close
		/// box) leaves Level at Sistema and OkPressed false.
		/// </summary>
		protected SgAccessLevel mLevel = SgAccessLevel.Sistema;
		#endregion

		#region Constructor
		public SgClExternalSaveDialog()
		{
			Text = "Guardar reporte";
			ClientSize = new System.Drawing.Size(380, 150);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			mMessageLabel = new DxLabel(this);
			mMessageLabel.Top = 10;
			mMessageLabel.Left = 8;
			mMessageLabel.Width = 360;
			mMessageLabel.Height = 30;
			mMessageLabel.Text = "El reporte es del sistema y no puede modificarse.\nSe guardará una copia como:";
			Controls.Add(mMessageLabel);

			mPublicRadioButton = new DxRadioButton(this);
			mPublicRadioButton.Top = 48;
			mPublicRadioButton.Left = 24;
			mPublicRadioButton.Width = 300;
			mPublicRadioButton.Text = "Reporte público";
			Controls.Add(mPublicRadioButton);

			mPrivateRadioButton = new DxRadioButton(this);
			mPrivateRadioButton.Top = 74;
			mPrivateRadioButton.Left = 24;
			mPrivateRadioButton.Width = 300;
			mPrivateRadioButton.Text = "Reporte privado";
			// Private is the default when OK is pressed without changing the choice.
			mPrivateRadioButton.Checked = true;
			Controls.Add(mPrivateRadioButton);

			mButtonPanel = new DxButtonPanel(this, true, false, false, true);
			mButtonPanel.Dock = DockStyle.Bottom;
			mButtonPanel.OkButton.Click += new EventHandler(ProcessOkClick);
			// Cancel never runs ProcessOkClick, so mLevel keeps its initial system value.
			mButtonPanel.CancelButton.DialogResult = DialogResult.Cancel;
			Controls.Add(mButtonPanel);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Public or Private as chosen; the system level when cancelled.
		/// </summary>
		public SgAccessLevel Level { get { return mLevel; } }

		public DxRadioButton PublicRadioButton { get { return mPublicRadioButton; } }

		public DxRadioButton PrivateRadioButton { get { return mPrivateRadioButton; } }

		/// <summary>Whether OK was pressed.</summary>
		public bool OkPressed { get { return mLevel != SgAccessLevel.Sistema; } }
		#endregion

		#region Events
		protected void ProcessOkClick(object aSource, EventArgs aEvent)
		{
			// Only Public or Private can be set here, never Sistema, so OkPressed becomes true
			// exactly when this handler runs. No DialogResult is set, so ShowDialog returns Cancel
			// and callers go by Level and OkPressed.
			mLevel = mPublicRadioButton.Checked ? SgAccessLevel.Public : SgAccessLevel.Private;
			Close();
		}
		#endregion
	}
}
