using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Minevan.Core.UI
{
	/// <summary>
	/// Hosts DxForms as child controls, tracked in mForms in the order they were added.
	/// </summary>
	public class DxFormContainerPanel : DxPanel
	{
		protected ArrayList mForms;
		protected DxForm mSelectedForm;

		/// <summary>
		/// Raised when another contained form is selected (the sender is the panel).
		/// </summary>
		public event EventHandler SelectionChanged;

		public DxFormContainerPanel(DxForm aContainerForm) : base(aContainerForm)
		{
			InitializeControl();
		}

		private void InitializeControl()
		{
			mForms = new ArrayList();
			Enabled = true;
			BackColor = SystemColors.Desktop;
		}

		public void AddForm(DxForm aForm)
		{
			// A form must stop being top-level before it can go into Controls. WinForms refuses to
			// add a top-level control.
			aForm.TopLevel = false;
			// Each existing form shifts the new one 32 px, so the third form lands at 64,64.
			aForm.Left = mForms.Count << 5;
			aForm.Top = mForms.Count << 5;
			aForm.Width = 500;
			aForm.Height = 350;
			AddFormEvents(aForm);
			mForms.Add(aForm);
			Controls.Add(aForm);
			aForm.Show();
			aForm.BringToFront();
			SelectForm(aForm);
		}

		public void RemoveForm(DxForm aForm)
		{
			Controls.Remove(aForm);
			mForms.Remove(aForm);
			aForm.Close();
			aForm.Controls.Clear();
			aForm.Dispose();
			// The form has already left mForms, so the new selection is the last remaining form,
			// or null when none remain.
			if (aForm == mSelectedForm)
				SelectForm(mForms.Count > 0 ? (DxForm)mForms[mForms.Count - 1] : null);
		}

		public IList Forms {
			get { return mForms; }
		}

		/// <summary>
		/// The form last added or clicked.
		/// </summary>
		public DxForm SelectedForm {
			get { return mSelectedForm; }
		}

		protected void SelectForm(DxForm aForm)
		{
			// SelectionChanged fires only on an actual change.
			if (aForm == mSelectedForm)
				return;
			mSelectedForm = aForm;
			if (SelectionChanged != null)
				SelectionChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Lays the forms over each other, each one a step down and right.
		/// </summary>
		public void Cascade()
		{
			for (int i = 0; i < mForms.Count; i++) {
				DxForm lForm = (DxForm)mForms[i];
				// Each form gets two thirds of the client size, at least 200x150. A 900x600 panel
				// gives 600x400 forms.
				lForm.SetBounds(i << 5, i << 5, Math.Max(200, ClientSize.Width * 2 / 3), Math.Max(150, ClientSize.Height * 2 / 3));
				lForm.BringToFront();
			}
		}

		/// <summary>
		/// Lays the forms one under another, sharing the panel's height.
		/// </summary>
		public void TileHorizontally()
		{
			if (mForms.Count == 0)
				return;
			// Integer division leaves the remainder unused at the bottom: 3 forms in 100 px get 33
			// px each.
			int lHeight = ClientSize.Height / mForms.Count;
			for (int i = 0; i < mForms.Count; i++)
				((DxForm)mForms[i]).SetBounds(0, i * lHeight, ClientSize.Width, lHeight);
		}

		/// <summary>
		/// Only controls present at the time of the call are hooked. Controls added to the form
		/// later raise no selection.
		/// </summary>
		protected void AddFormEvents(Control aControl)
		{
			aControl.MouseDown += new MouseEventHandler(this.ProcessMouseDown);
			foreach (Control c in aControl.Controls) {
				AddFormEvents(c);
			}
		}

		protected void ProcessMouseDown(object aSource, MouseEventArgs aEvent)
		{
			Control tControl = (Control)aSource;

			if (tControl is IDxControl) {
				// its ContainerForm is the form that made it (the main form for a report), no contained form: nothing to select
				((IDxControl)tControl).ContainerForm.BringToFront();
			} else {
				// Climbs until it reaches a contained form or a direct child of this panel.
				while (!mForms.Contains(tControl) && tControl.Parent != null && tControl.Parent != this)
					tControl = tControl.Parent;
				tControl.BringToFront();
				if (tControl is DxForm)
					SelectForm((DxForm)tControl);
			}
		}
		
	}
}
