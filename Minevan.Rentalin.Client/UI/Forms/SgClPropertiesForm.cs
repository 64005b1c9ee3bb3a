using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Base of the properties dialogs: a tab control with the model's tab pages over an
	/// "Aceptar"/"Cancelar" button panel. "Aceptar" validates every tab page and, when all
	/// are valid, sets OkPressed and closes the dialog.
	/// </summary>
	public class SgClPropertiesForm : DxForm
	{
		#region Constructors and initialization methods

		/// <summary>
		/// Creates an empty properties dialog; subclasses add their tab pages with AddTabPage.
		/// </summary>
		public SgClPropertiesForm()
		{
			// The controls are built in the base constructor, so subclass constructors find
			// mTabControl and mButtonPanel ready for AddTabPage.
			InitControl();
		}

		/// <summary>
		/// Builds the tab control and the button panel.
		/// </summary>
		private void InitControl()
		{
			Text = "Propiedades";
			Width = 520;
			Height = 480;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			// The tab control is added first and docked Fill, and the button panel docked Bottom
			// is added after it. The panel therefore takes the bottom edge before the tabs fill
			// the rest.
			mTabControl = new DxIDETabControl(this);
			mTabControl.Dock = DockStyle.Fill;
			Controls.Add(mTabControl);

			mButtonPanel = new DxButtonPanel(this, true, false, false, true);
			mButtonPanel.Dock = DockStyle.Bottom;
			mButtonPanel.OkButton.Click += new EventHandler(ProcessOkButtonClick);
			mButtonPanel.CancelButton.Click += new EventHandler(ProcessCancelButtonClick);
			Controls.Add(mButtonPanel);
		}

		#endregion

		#region Properties

		/// <summary>
		/// The tab control holding the tab pages of the dialog.
		/// </summary>
		public DxIDETabControl TabControl
		{
			get { return mTabControl; }
		}

		/// <summary>
		/// The "Aceptar"/"Cancelar" button panel.
		/// </summary>
		public DxButtonPanel ButtonPanel
		{
			get { return mButtonPanel; }
		}

		/// <summary>
		/// Whether the dialog was closed with "Aceptar" and its pages were valid.
		/// </summary>
		public bool OkPressed
		{
			get { return mOkPressed; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Adds a tab page; the first one added is selected.
		/// </summary>
		protected void AddTabPage(DxIDETabPage aTabPage)
		{
			mTabControl.TabPages.Add(aTabPage);
			// Only the first page added is selected. Pages added later leave the selection
			// unchanged.
			if (mTabControl.TabPages.Count == 1)
				mTabControl.SelectedTab = aTabPage;
		}

		/// <summary>
		/// Validates the tab pages; the errors are shown and the first page with an error is selected.
		/// </summary>
		/// <returns>true when every page is valid</returns>
		public virtual bool ValidatePages()
		{
			ArrayList lErrorControls = new ArrayList();
			// Errors from every page are gathered in one pass through the tab control.
			mTabControl.ValidateControl(lErrorControls);
			if (lErrorControls.Count == 0)
				return true;

			// The first error decides which page is shown. Each element must be a
			// DxControlValidateErrorDescriptor, or the cast throws InvalidCastException.
			Control lErrorControl = ((DxControlValidateErrorDescriptor)lErrorControls[0]).Control;
			foreach (DxIDETabPage lPage in mTabControl.TabPages)
			{
				// Contains is true for descendants at any depth, so a field nested in a panel
				// still finds its page. If no page contains the control, the selection is left
				// unchanged.
				if (lPage.Contains(lErrorControl))
				{
					mTabControl.SelectedTab = lPage;
					break;
				}
			}
			ShowValidationErrorMessageBox(lErrorControls);
			return false;
		}

		#endregion

		#region Event handling methods

		/// <summary>
		/// "Aceptar": validates the pages, then closes with OkPressed set.
		/// </summary>
		protected virtual void ProcessOkButtonClick(object aSender, EventArgs aEventArgs)
		{
			if (!ValidatePages())
				return;
			mOkPressed = true;
			// ShowDialog returns OK here, and OkPressed is also set for callers that read it.
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// "Cancelar": closes without OkPressed.
		/// </summary>
		protected virtual void ProcessCancelButtonClick(object aSender, EventArgs aEventArgs)
		{
			mOkPressed = false;
			// ShowDialog returns Cancel, and OkPressed stays false.
			DialogResult = DialogResult.Cancel;
			Close();
		}

		#endregion

		#region Attributes

		/// <summary>
		/// Tab control holding the tab pages
		/// </summary>
		protected DxIDETabControl mTabControl;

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
