using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Minevan.Core.UI
{
	public class DxMdiContainerPanel : DxPanel
	{
		protected ArrayList mForms;

		public DxMdiContainerPanel(DxForm aContainerForm) : base(aContainerForm)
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
			aForm.TopLevel = false;
			aForm.Left = mForms.Count << 5;
			aForm.Top = mForms.Count << 5;
			aForm.Width = 500;
			aForm.Height = 350;
			AddFormEvents(aForm);
			mForms.Add(aForm);
			Controls.Add(aForm);
			aForm.Show();
			aForm.BringToFront();
		}

		public void RemoveForm(DxForm aForm)
		{
			Controls.Remove(aForm);
			mForms.Remove(aForm);
			aForm.Close();
			aForm.Controls.Clear();
			aForm.Dispose();
		}

		public IList Forms {
			get { return mForms; }
		}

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
				((Control)((IDxControl)tControl).ContainerForm).BringToFront();
			} else {
				tControl.BringToFront();
			}
		}
		
	}
}
