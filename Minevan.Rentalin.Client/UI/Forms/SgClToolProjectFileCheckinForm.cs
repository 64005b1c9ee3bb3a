using System;
using System.Windows.Forms;

using Minevan.Core.UI;

using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Asks for the description of the change made to a tool project file before it is
	/// published (checked in).
	/// </summary>
	public class SgClToolProjectFileCheckinForm : DxForm
	{
		#region Constructors and initialization methods

		/// <summary>
		/// Creates the dialog for the given project file.
		/// </summary>
		public SgClToolProjectFileCheckinForm(SgToolProjectFileModel aModel)
		{
			InitControl(aModel);
		}

		/// <summary>
		/// Builds the description area and the button panel.
		/// </summary>
		private void InitControl(SgToolProjectFileModel aModel)
		{
			Width = 420;
			Height = 230;
			// aModel must not be null; its FilePath goes into the title.
			Text = "Publicar " + aModel.FilePath;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			mDescriptionLabel = new DxLabel(this);
			mDescriptionLabel.Top = 12;
			mDescriptionLabel.Left = 8;
			mDescriptionLabel.Width = 300;
			mDescriptionLabel.Text = "Descripción del cambio:";
			Controls.Add(mDescriptionLabel);

			mDescriptionTextArea = new DxTextArea(this);
			mDescriptionTextArea.Top = 36;
			mDescriptionTextArea.Left = 8;
			mDescriptionTextArea.Width = 390;
			mDescriptionTextArea.Height = 100;
			// Marked mandatory; the description is checked by Validate(true) when Aceptar is
			// pressed.
			mDescriptionTextArea.Mandatory = true;
			mDescriptionTextArea.Name = "Descripción del cambio";
			Controls.Add(mDescriptionTextArea);

			mButtonPanel = new DxButtonPanel(this, true, false, false, true);
			mButtonPanel.Dock = DockStyle.Bottom;
			mButtonPanel.OkButton.Click += new EventHandler(ProcessOkButtonClick);
			mButtonPanel.CancelButton.Click += new EventHandler(ProcessCancelButtonClick);
			Controls.Add(mButtonPanel);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Whether "Aceptar" closed the dialog with a description.
		/// </summary>
		public bool OkPressed
		{
			get { return mOkPressed; }
		}

		/// <summary>
		/// The description of the change.
		/// </summary>
		public DxTextArea DescriptionTextArea
		{
			get { return mDescriptionTextArea; }
		}

		/// <summary>
		/// The "Aceptar"/"Cancelar" button panel.
		/// </summary>
		public DxButtonPanel ButtonPanel
		{
			get { return mButtonPanel; }
		}

		#endregion

		#region Event handling methods

		/// <summary>
		/// "Aceptar": closes with OkPressed set when a description was written.
		/// </summary>
		protected void ProcessOkButtonClick(object aSender, EventArgs aEventArgs)
		{
			// On failed validation the dialog stays open and OkPressed keeps its previous value.
			if (!Validate(true))
				return;
			// Both OkPressed and DialogResult are set, so callers may test either. On a modal
			// form, setting DialogResult already closes it; Close() also covers a form shown
			// modelessly.
			mOkPressed = true;
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// "Cancelar": closes without OkPressed.
		/// </summary>
		protected void ProcessCancelButtonClick(object aSender, EventArgs aEventArgs)
		{
			// Cleared explicitly, in case an earlier Aceptar on the same instance set it.
			mOkPressed = false;
			DialogResult = DialogResult.Cancel;
			Close();
		}

		#endregion

		#region Attributes

		/// <summary>
		/// Label of the description
		/// </summary>
		protected DxLabel mDescriptionLabel;

		/// <summary>
		/// Description of the change
		/// </summary>
		protected DxTextArea mDescriptionTextArea;

		/// <summary>
		/// "Aceptar"/"Cancelar" button panel
		/// </summary>
		protected DxButtonPanel mButtonPanel;

		/// <summary>
		/// Whether "Aceptar" closed the dialog
		/// </summary>
		protected bool mOkPressed = false;

		#endregion
	}
}
