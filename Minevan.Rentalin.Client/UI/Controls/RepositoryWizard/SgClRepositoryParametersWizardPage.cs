using System;

using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls.RepositoryWizard.DbmsParameterPanels;

namespace Minevan.Rentalin.Client.UI.Controls.RepositoryWizard
{
	/// <summary>
	/// Repository wizard page "Parámetros": shows the connection parameters panel of the DBMS chosen on
	/// the type page (the panel is swapped each time the page is entered).
	/// </summary>
	public class SgClRepositoryParametersWizardPage : DxWizardPage
	{
		#region Attributes

		/// <summary>
		/// The repository wizard
		/// </summary>
		protected SgClRepositoryWizardControl mRepositoryWizardControl;

		/// <summary>
		/// Panel for MySQL and SQL Server
		/// </summary>
		protected SgClStandardConnectionParametersPanel mStandardPanel;

		/// <summary>
		/// Panel for PostgreSQL
		/// </summary>
		protected SgClPostgresqlConnectionParametersPanel mPostgresqlPanel;

		/// <summary>
		/// Panel for Informix
		/// </summary>
		protected SgClInformixConnectionParametersPanel mInformixPanel;

		/// <summary>
		/// Panel for text files
		/// </summary>
		protected SgClTextConnectionParametersPanel mTextPanel;

		/// <summary>
		/// Panel shown
		/// </summary>
		protected ISgClRepositoryConnectionParameters mSelectedPanel;

		#endregion

		#region Constructors and initialization methods

		/// <summary>
		/// Creates the page for a repository wizard.
		/// </summary>
		public SgClRepositoryParametersWizardPage(SgClRepositoryWizardControl aWizardControl) : base(aWizardControl)
		{
			mRepositoryWizardControl = aWizardControl;
			// The parameters panel is chosen each time this page becomes the selected page, so a
			// DBMS change on the type page is picked up on return.
			aWizardControl.SelectedPageChanged += new EventHandler(ProcessSelectedPageChanged);
		}

		#endregion

		#region Properties

		/// <summary>
		/// The connection parameters entered (the panel of the DBMS chosen).
		/// </summary>
		public ISgClRepositoryConnectionParameters RepositoryConnectionParameters
		{
			get
			{
				// If the parameters are read before the page was ever entered, the panel is built
				// from the type page's current choice.
				if (mSelectedPanel == null)
					ShowPanel(mRepositoryWizardControl.TypeWizardPage.Dbms);
				return mSelectedPanel;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Shows the panel matching aDbms in place of the current one.
		/// </summary>
		protected void ShowPanel(SgDataSourceDbDbms aDbms)
		{
			ISgClRepositoryConnectionParameters lPanel;
			// Panels are created on first use and kept, so values typed into one survive switching
			// to another DBMS and back. Every DBMS without its own case, such as MySQL and SQL
			// Server, shares the standard panel.
			switch (aDbms)
			{
				case SgDataSourceDbDbms.PostgreSql:
					if (mPostgresqlPanel == null)
						mPostgresqlPanel = new SgClPostgresqlConnectionParametersPanel(mRepositoryWizardControl, mContainerForm);
					lPanel = mPostgresqlPanel;
					break;
				case SgDataSourceDbDbms.Informix:
					if (mInformixPanel == null)
						mInformixPanel = new SgClInformixConnectionParametersPanel(mRepositoryWizardControl, mContainerForm);
					lPanel = mInformixPanel;
					break;
				case SgDataSourceDbDbms.Texto:
					if (mTextPanel == null)
						mTextPanel = new SgClTextConnectionParametersPanel(mRepositoryWizardControl, mContainerForm);
					lPanel = mTextPanel;
					break;
				default:
					if (mStandardPanel == null)
						mStandardPanel = new SgClStandardConnectionParametersPanel(mRepositoryWizardControl, mContainerForm);
					else if (mSelectedPanel == mStandardPanel)
						mStandardPanel.Reboot();
					lPanel = mStandardPanel;
					break;
			}

			// The same panel is not removed and re-added.
			if (lPanel == mSelectedPanel)
				return;
			if (mSelectedPanel != null)
				Controls.Remove((DxPanel)mSelectedPanel);
			mSelectedPanel = lPanel;
			Controls.Add((DxPanel)mSelectedPanel);
		}

		#endregion

		#region Event handling methods

		/// <summary>
		/// Swaps the panel when this page is entered.
		/// </summary>
		protected void ProcessSelectedPageChanged(object aSource, EventArgs aEvent)
		{
			if (mRepositoryWizardControl.SelectedPage == this)
				ShowPanel(mRepositoryWizardControl.TypeWizardPage.Dbms);
		}

		#endregion
	}
}
