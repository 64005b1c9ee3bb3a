using System;
using System.Windows.Forms;

namespace Minevan.Core.UI
{
	/// <summary>
	/// A page of a DxWizardControl, with the title and description the wizard shows above it.
	/// </summary>
	public class DxWizardPage : DxPanel
	{
		#region Members

		protected DxWizardControl mWizardControl;
		protected Control mFirstFocusableControl;
		protected string mTitle = "";
		protected string mDescription = "";
		protected string mNameCreation = "";

		#endregion

		/// <summary>
		/// aWizardControl must not be null: its ContainerForm is read before the constructor body
		/// runs.
		/// </summary>
		public DxWizardPage(DxWizardControl aWizardControl) : base(aWizardControl.ContainerForm)
		{
			mWizardControl = aWizardControl;
			// fills its wizard, or the properties tab page it is added to
			Dock = DockStyle.Fill;
		}

		#region Properties

		public string Title
		{
			get { return mTitle; }
			set { mTitle = value; }
		}

		public string Description
		{
			get { return mDescription; }
			set { mDescription = value; }
		}

		public string NameCreation
		{
			get { return mNameCreation; }
			set { mNameCreation = value; }
		}

		#endregion

		/// <summary>
		/// Each time the page becomes visible, focus moves to mFirstFocusableControl when one is
		/// set.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs aEvent)
		{
			base.OnVisibleChanged(aEvent);
			if (Visible && mFirstFocusableControl != null)
				mFirstFocusableControl.Focus();
		}
	}
}
