using System;
using Minevan.Core.UI;

namespace Minevan.Rentalin.Client.UI.Controls.RoleWizard
{
	/// <summary>
	/// Descripción breve de SgClRolePermissionsWizardPage.
	/// </summary>
	public class SgClRolePermissionsWizardPage : DxWizardPage
	{
		#region Sección de variables privadas y protegidas

		protected DxLabel mDescriptionLabel;
		protected DxTextArea mDescriptionTextArea;
		protected DxTabControl mTabControl;
		protected DxTabPage mReportsTabPage;
		protected DxTabPage mDataSourceTabPage;
		protected DxTabPage mToolsTabPage;
		protected DxTabPage mAdministrationTabPage;
		protected DxTabPage mRepositoriesTabPage;
		protected DxTabPage mDataMartsTabPage;
		/// <summary>
		/// One checked list box per tab, exposed read-only below; the page never adds items to
		/// them.
		/// </summary>
		protected DxCheckedListBox mReportsCheckedListBox;
		protected DxCheckedListBox mDataSourceCheckedListBox;
		protected DxCheckedListBox mToolsCheckedListBox;
		protected DxCheckedListBox mAdministrationCheckedListBox;
		protected DxCheckedListBox mRepositoriesCheckedListBox;
		protected DxCheckedListBox mDataMartsCheckedListBox;
		/// <summary>
		/// Each check box drives only the list on its own tab; checking or unchecking a single list
		/// item does not change it.
		/// </summary>
		protected DxCheckBox mReportsCheckBox;
		protected DxCheckBox mDataSourceCheckBox;
		protected DxCheckBox mToolsCheckBox;
		protected DxCheckBox mAdministrationCheckBox;
		protected DxCheckBox mRepositoriesCheckBox;
		protected DxCheckBox mDataMartsCheckBox;

		#endregion

		#region Sección del constructor

		/// <summary>
		/// The wizard control is passed to the base page, which supplies mContainerForm;
		/// InitControl needs it, so it runs after the base constructor.
		/// </summary>
		public SgClRolePermissionsWizardPage( SgClRoleWizardControl aWizardControl ) : base( aWizardControl )
		{
			InitControl();
		}

		#region Sección de métodos privados

		private void InitControl()
		{
			// Every control is created with mContainerForm; the tab control is 427 wide so a
			// 405-wide list at Left 8 (right edge 413) fits inside a tab page.
			mTabControl = new DxTabControl( mContainerForm );
			mTabControl.Left = 8;
			mTabControl.Top = 8;
			mTabControl.Height = 250;
			mTabControl.Width = 427;
			this.Controls.Add( mTabControl );

			// The same block repeats for all six tabs: create the page, add the list, add the
			// check box with its handler, then add the page to the tab control.
			mReportsTabPage = new DxTabPage( mContainerForm );
			mReportsTabPage.Text = "Reportes";
			mReportsCheckedListBox = new DxCheckedListBox( mContainerForm );
			mReportsCheckedListBox.HorizontalScrollbar = true;
			mReportsCheckedListBox.Left = 8;
			mReportsCheckedListBox.Top = 8;
			mReportsCheckedListBox.Height = 213;
			mReportsCheckedListBox.Width = 405;
			mReportsTabPage.Controls.Add( mReportsCheckedListBox );
			mReportsCheckBox = new DxCheckBox( mContainerForm );
			mReportsCheckBox.Text = "Seleccionar todos";
			// The handler is wired before layout and before the box joins the page, so a later
			// change of Checked applies to whatever items the list holds at that moment.
			mReportsCheckBox.CheckedChanged += new EventHandler( ReportsCheckBoxCheckedChanged );
			mReportsCheckBox.Left = 8;
			// Top is taken from the list's Height, not its bottom edge: 213 - 8 = 205, while the
			// list runs from 8 to 221, so changing the list's Top or Height moves the two controls
			// differently.
			mReportsCheckBox.Top = mReportsCheckedListBox.Height - 8;
			mReportsCheckBox.Width = 405;
			mReportsTabPage.Controls.Add( mReportsCheckBox );
			// Tabs appear in the order they are added to the tab control, so moving a block
			// reorders the tabs.
			mTabControl.Controls.Add( mReportsTabPage );

			mDataSourceTabPage = new DxTabPage( mContainerForm );
			mDataSourceTabPage.Text = "Fuentes de datos";
			mDataSourceCheckedListBox = new DxCheckedListBox( mContainerForm );
			mDataSourceCheckedListBox.HorizontalScrollbar = true;
			mDataSourceCheckedListBox.Left = 8;
			mDataSourceCheckedListBox.Top = 8;
			mDataSourceCheckedListBox.Height = 213;
			mDataSourceCheckedListBox.Width = 405;
			mDataSourceTabPage.Controls.Add( mDataSourceCheckedListBox );
			mDataSourceCheckBox = new DxCheckBox( mContainerForm );
			mDataSourceCheckBox.Text = "Seleccionar todos";
			mDataSourceCheckBox.CheckedChanged += new EventHandler( mDataSourceCheckBoxCheckedChanged );
			mDataSourceCheckBox.Left = 8;
			mDataSourceCheckBox.Top = mDataSourceCheckedListBox.Height - 8;
			mDataSourceCheckBox.Width = 405;
			mDataSourceTabPage.Controls.Add( mDataSourceCheckBox );
			mTabControl.Controls.Add( mDataSourceTabPage );

			mToolsTabPage = new DxTabPage( mContainerForm );
			mToolsTabPage.Text = "Herramientas";
			mToolsCheckedListBox = new DxCheckedListBox( mContainerForm );
			mToolsCheckedListBox.HorizontalScrollbar = true;
			mToolsCheckedListBox.Left = 8;
			mToolsCheckedListBox.Top = 8;
			mToolsCheckedListBox.Height = 213;
			mToolsCheckedListBox.Width = 405;
			mToolsTabPage.Controls.Add( mToolsCheckedListBox );
			mToolsCheckBox = new DxCheckBox( mContainerForm );
			mToolsCheckBox.Text = "Seleccionar todos";
			mToolsCheckBox.CheckedChanged += new EventHandler( mToolsCheckBoxCheckedChanged );
			mToolsCheckBox.Left = 8;
			mToolsCheckBox.Top = mToolsCheckedListBox.Height - 8;
			mToolsCheckBox.Width = 405;
			mToolsTabPage.Controls.Add( mToolsCheckBox );
			mTabControl.Controls.Add( mToolsTabPage );

			mAdministrationTabPage = new DxTabPage( mContainerForm );
			mAdministrationTabPage.Text = "Administración";
			mAdministrationCheckedListBox = new DxCheckedListBox( mContainerForm );
			mAdministrationCheckedListBox.HorizontalScrollbar = true;
			mAdministrationCheckedListBox.Left = 8;
			mAdministrationCheckedListBox.Top = 8;
			mAdministrationCheckedListBox.Height = 213;
			mAdministrationCheckedListBox.Width = 405;
			mAdministrationTabPage.Controls.Add( mAdministrationCheckedListBox );
			mAdministrationCheckBox = new DxCheckBox( mContainerForm );
			mAdministrationCheckBox.Text = "Seleccionar todos";
			mAdministrationCheckBox.CheckedChanged += new EventHandler( mAdministrationCheckBoxCheckedChanged );
			mAdministrationCheckBox.Left = 8;
			mAdministrationCheckBox.Top = mAdministrationCheckedListBox.Height - 8;
			mAdministrationCheckBox.Width = 405;
			mAdministrationTabPage.Controls.Add( mAdministrationCheckBox );
			mTabControl.Controls.Add( mAdministrationTabPage );

			mRepositoriesTabPage = new DxTabPage( mContainerForm );
			mRepositoriesTabPage.Text = "Repositorios";
			mRepositoriesCheckedListBox = new DxCheckedListBox( mContainerForm );
			mRepositoriesCheckedListBox.HorizontalScrollbar = true;
			mRepositoriesCheckedListBox.Left = 8;
			mRepositoriesCheckedListBox.Top = 8;
			mRepositoriesCheckedListBox.Height = 213;
			mRepositoriesCheckedListBox.Width = 405;
			mRepositoriesTabPage.Controls.Add( mRepositoriesCheckedListBox );
			mRepositoriesCheckBox = new DxCheckBox( mContainerForm );
			mRepositoriesCheckBox.Text = "Seleccionar todos";
			mRepositoriesCheckBox.CheckedChanged += new EventHandler( mRepositoriesCheckBoxCheckedChanged );
			mRepositoriesCheckBox.Left = 8;
			mRepositoriesCheckBox.Top = mRepositoriesCheckedListBox.Height - 8;
			mRepositoriesCheckBox.Width = 405;
			mRepositoriesTabPage.Controls.Add( mRepositoriesCheckBox );
			mTabControl.Controls.Add( mRepositoriesTabPage );

			mDataMartsTabPage = new DxTabPage( mContainerForm );
			mDataMartsTabPage.Text = "Módulos de información";
			mDataMartsCheckedListBox = new DxCheckedListBox( mContainerForm );
			mDataMartsCheckedListBox.HorizontalScrollbar = true;
			mDataMartsCheckedListBox.Left = 8;
			mDataMartsCheckedListBox.Top = 8;
			mDataMartsCheckedListBox.Height = 213;
			mDataMartsCheckedListBox.Width = 405;
			mDataMartsTabPage.Controls.Add( mDataMartsCheckedListBox );
			mDataMartsCheckBox = new DxCheckBox( mContainerForm );
			mDataMartsCheckBox.Text = "Seleccionar todos";
			mDataMartsCheckBox.CheckedChanged += new EventHandler( mDataMartsCheckBoxCheckedChanged );
			mDataMartsCheckBox.Left = 8;
			mDataMartsCheckBox.Top = mDataMartsCheckedListBox.Height - 8;
			mDataMartsCheckBox.Width = 405;
			mDataMartsTabPage.Controls.Add( mDataMartsCheckBox );
			mTabControl.Controls.Add( mDataMartsTabPage );
		}

		#endregion

		#region Sección de métodos públicos y de acceso

		public DxTextArea DescriptionTextArea
		{
			get
			{
				return mDescriptionTextArea;
			}
		}

		/// <summary>
		/// The returned list is the same instance shown on the page, so items added or checked
		/// through it appear in the UI directly.
		/// </summary>
		public DxCheckedListBox ReportsCheckedListBox
		{
			get
			{
				return mReportsCheckedListBox;
			}
		}

		public DxCheckedListBox DataSourceCheckedListBox
		{
			get
			{
				return mDataSourceCheckedListBox;
			}
		}

		public DxCheckedListBox ToolsCheckedListBox
		{
			get
			{
				return mToolsCheckedListBox;
			}
		}

		public DxCheckedListBox AdministrationCheckedListBox
		{
			get
			{
				return mAdministrationCheckedListBox;
			}
		}

		public DxCheckedListBox RepositoriesCheckedListBox
		{
			get
			{
				return mRepositoriesCheckedListBox;
			}
		}

		public DxCheckedListBox DataMartsCheckedListBox
		{
			get
			{
				return mDataMartsCheckedListBox;
			}
		}

		#endregion

		#endregion

		#region Sección de los manejadores de eventos de eventos

		/// <summary>
		/// Applies to the reports list only; the other five handlers do the same for their own
		/// lists.
		/// </summary>
		private void ReportsCheckBoxCheckedChanged( object sender, EventArgs e )
		{
			// An empty list makes this loop do nothing; items added after the box was checked are
			// not checked by it.
			for ( int i = 0; i < mReportsCheckedListBox.Items.Count; i++ )
			{
				// The cast relies on the handler being attached only to a DxCheckBox; the box's
				// CheckState is set on each item by index.
				mReportsCheckedListBox.SetItemCheckState( i, ( ( DxCheckBox )sender ).CheckState );
			}
		}

		private void mDataSourceCheckBoxCheckedChanged( object sender, EventArgs e )
		{
			for ( int i = 0; i < mDataSourceCheckedListBox.Items.Count; i++ )
			{
				mDataSourceCheckedListBox.SetItemCheckState( i, ( ( DxCheckBox )sender ).CheckState );
			}
		}

		private void mToolsCheckBoxCheckedChanged( object sender, EventArgs e )
		{
			for ( int i = 0; i < mToolsCheckedListBox.Items.Count; i++ )
			{
				mToolsCheckedListBox.SetItemCheckState( i, ( ( DxCheckBox )sender ).CheckState );
			}
		}
		
		private void mAdministrationCheckBoxCheckedChanged( object sender, EventArgs e )
		{
			for ( int i = 0; i < mAdministrationCheckedListBox.Items.Count; i++ )
			{
				mAdministrationCheckedListBox.SetItemCheckState( i, ( ( DxCheckBox )sender ).CheckState );
			}
		}
		
		private void mRepositoriesCheckBoxCheckedChanged( object sender, EventArgs e )
		{
			for ( int i = 0; i < mRepositoriesCheckedListBox.Items.Count; i++ )
			{
				mRepositoriesCheckedListBox.SetItemCheckState( i, ( ( DxCheckBox )sender ).CheckState );
			}
		}
		
		private void mDataMartsCheckBoxCheckedChanged( object sender, EventArgs e )
		{
			for ( int i = 0; i < mDataMartsCheckedListBox.Items.Count; i++ )
			{
				mDataMartsCheckedListBox.SetItemCheckState( i, ( ( DxCheckBox )sender ).CheckState );
			}
		}

		#endregion
	}
}
