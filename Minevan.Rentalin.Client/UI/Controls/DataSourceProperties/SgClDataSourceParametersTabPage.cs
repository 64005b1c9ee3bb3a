/*
 * Shows and swaps the connection-parameter panel for a data source inside a properties tab
 * control. InitDataSourcePanel picks one panel per database type and DBMS and keeps it in
 * mParameters. Every ISgClDataSourceParameters member here forwards to that panel, so callers
 * always read the panel built most recently. The change button runs the data source wizard. A
 * confirmed wizard yields a new model, which rebuilds the panel and is then passed to the consult
 * tab page.
 */
using System;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Client.UI.Controls.DataSourceProperties.DataSourcePropertiesPanels;
using ISgClDataSourceParameters = Minevan.Rentalin.Client.UI.Controls.DataSourceWizard.DataSourceWizardPanels.ISgClDataSourceParameters;

namespace Minevan.Rentalin.Client.UI.Controls.DataSourceProperties
{
	public class SgClDataSourceParametersTabPage : DxIDETabPage, ISgClDataSourceParameters
	{
		/// <summary>
		/// Model that the current panel was built from; InitDataSourcePanel replaces it whenever
		/// the source type changes.
		/// </summary>
		protected SgDataSourceModel		mDataSourceModel;
		/// <summary>
		/// Active parameters panel; it is held through the interface, so it has to be cast back to
		/// its concrete type before it can be removed from Controls.
		/// </summary>
		protected ISgClDataSourceParameters		mParameters;
		protected DxButton		mChangeButton;
		/// <summary>
		/// Sibling consult tab found by scanning the tab control; it receives the new model after a
		/// wizard change.
		/// </summary>
		protected SgClDataSourceConsultTabPage	mConsultTabPage;
		public SgClDataSourceParametersTabPage(DxIDETabControl aTabControl, SgDataSourceModel aModel):base(aTabControl)
		{
			mDataSourceModel = aModel;
			InitControl();
			// Only pages already in the tab control at this point are found; if several consult
			// pages exist, the last one wins.
			foreach (DxIDETabPage tp in mTabControl.TabPages)
			{
				if (tp is SgClDataSourceConsultTabPage)
				{
					this.mConsultTabPage = (SgClDataSourceConsultTabPage)tp;
				}
			}
		}
		private void InitControl()
		{
			Title = "Parámetros";
			mChangeButton = new DxButton(ContainerForm);
			mChangeButton.Width += 5;
			mChangeButton.Height += 10;
			// Places the button five of its own heights above the form's bottom edge; for example,
			// a 30-pixel button on a 500-pixel form sits at 350.
			mChangeButton.Top = ContainerForm.Height - 5 * mChangeButton.Height;
			// Right-aligns the button with a 10-pixel margin from the form's right edge.
			mChangeButton.Left = ContainerForm.Width - 10 - mChangeButton.Width;
			mChangeButton.Text = "Cambiar tipo de fuente";
			mChangeButton.Click += new EventHandler(DataSourceEdit);
			Controls.Add(mChangeButton);

			// Builds the initial panel after the button so both share this page's Controls.
			InitDataSourcePanel(mDataSourceModel);
		}

		private void InitDataSourcePanel(SgDataSourceModel aModel)
		{
			// Adopts the passed model first, because the switch below reads DbType and DbDbms from
			// the field, not the argument.
			mDataSourceModel = aModel;
			// Detaches the previous panel before building a new one, so repeated changes never
			// stack panels on the page.
			if (mParameters != null)
			{
				if(mParameters is SgClDataSourceOfflineCubePanel)
					this.Controls.Remove((SgClDataSourceOfflineCubePanel) mParameters);
				if(mParameters is SgClDataSourceInformixPanel)
					this.Controls.Remove((SgClDataSourceInformixPanel) mParameters);
				if(mParameters is SgClDataSourceAccessPanel)
					this.Controls.Remove((SgClDataSourceAccessPanel) mParameters);
				if(mParameters is SgClDataSourceRelationalPanel)
					this.Controls.Remove((SgClDataSourceRelationalPanel) mParameters);
				if(mParameters is SgClDataSourcePostgresqlPanel)
					this.Controls.Remove((SgClDataSourcePostgresqlPanel) mParameters);
				if(mParameters is SgClDataSourceOlapCubePanel)
					this.Controls.Remove((SgClDataSourceOlapCubePanel) mParameters);
				if(mParameters is SgClDataSourceTextPanel)
					this.Controls.Remove((SgClDataSourceTextPanel) mParameters);
			}

			// Only the offline cube, relational and OLAP cube types build a panel.
			switch (mDataSourceModel.DbType)
			{
				case SgDataSourceDbType.DbType_OfflineCube:
					SgClDataSourceOfflineCubePanel lOfflineCubePanel = new SgClDataSourceOfflineCubePanel(this.ContainerForm, mDataSourceModel);
					this.mParameters = lOfflineCubePanel;
					this.Controls.Add(lOfflineCubePanel);
				break;
				case SgDataSourceDbType.DbType_Relational:
					switch (mDataSourceModel.DbDbms)
					{
						case SgDataSourceDbDbms.Dbms_Access:
							SgClDataSourceAccessPanel lAccessPanel = new SgClDataSourceAccessPanel(this.ContainerForm, mDataSourceModel);
							this.mParameters = lAccessPanel;
							this.Controls.Add(lAccessPanel);
							break;
						case SgDataSourceDbDbms.Dbms_Informix:
							SgClDataSourceInformixPanel lInformixPanel = new SgClDataSourceInformixPanel(this.ContainerForm, mDataSourceModel);
							this.mParameters = lInformixPanel;
							this.Controls.Add(lInformixPanel);
							break;
						case SgDataSourceDbDbms.Dbms_Postgresql:
							SgClDataSourcePostgresqlPanel lPostgresqlPanel = new SgClDataSourcePostgresqlPanel(this.ContainerForm, mDataSourceModel);
							this.mParameters = lPostgresqlPanel;
							this.Controls.Add(lPostgresqlPanel);
							break;
						case SgDataSourceDbDbms.Dbms_Text:
							SgClDataSourceTextPanel lTextPanel = new SgClDataSourceTextPanel(this.ContainerForm, mDataSourceModel);
							this.mParameters = lTextPanel;
							this.Controls.Add(lTextPanel);
							break;
						// Any relational DBMS other than Access, Informix, PostgreSQL or Text
						// falls back to the generic relational panel.
						default:
							SgClDataSourceRelationalPanel lRelationalPanel = new SgClDataSourceRelationalPanel(this.ContainerForm, mDataSourceModel);
							this.mParameters = lRelationalPanel;
							this.Controls.Add(lRelationalPanel);
							break;
					}
				break;
				case SgDataSourceDbType.DbType_OlapCube:
					SgClDataSourceOlapCubePanel lOlapCubePanel = new SgClDataSourceOlapCubePanel(this.ContainerForm, mDataSourceModel);
					this.mParameters = lOlapCubePanel;
					this.Controls.Add(lOlapCubePanel);
				break;
			}
		}

		#region Propiedades
		public DxIDETabControl TabControl
		{
			get
			{
				return mTabControl;
			}
		}
		public ISgClDataSourceParameters Parameters
		{
			get
			{
				return mParameters;
			}
		}

		#endregion
		/// <summary>
		/// Handles the change button: runs the wizard and, only on confirmation, rebuilds this page
		/// and refreshes the consult page from the wizard's answers.
		/// </summary>
		protected void DataSourceEdit(Object aSource, EventArgs aEvent)
		{
			// Repeats the constructor's scan so that a consult page added to the tab control after
			// this page was built is still found.
			foreach (DxIDETabPage tp in mTabControl.TabPages)
			{
				if (tp is SgClDataSourceConsultTabPage)
				{
					this.mConsultTabPage = (SgClDataSourceConsultTabPage)tp;
				}
			}

			SgClDataSourceWizardForm wizard = new SgClDataSourceWizardForm("yes");
			// The same caption, built from the current source's name, is shown on all three wizard
			// pages.
			wizard.WizardControl.TypeWizardPage.NameCreation = "Nombre de la fuente : " + mDataSourceModel.Name;
			wizard.WizardControl.DataSourceParametersWizardPage.NameCreation = "Nombre de la fuente : " + mDataSourceModel.Name;
			wizard.WizardControl.DataSourceConsultWizardPage.NameCreation = "Nombre de la fuente : " + mDataSourceModel.Name;
			wizard.ShowDialog();

			// A cancelled wizard leaves the panel and models unchanged.
			if (!wizard.OkPressed)
				return;

			// Fresh model filled only with the parameter and connection fields read from the
			// wizard's parameters page below.
			SgDataSourceModel dataSourceModel = new SgDataSourceModel(0);

			// 4.- Registrando datos de: Parámetros de la Fuente de Información

			dataSourceModel.DbType = wizard.WizardControl.DataSourceParametersWizardPage.DbType;
			dataSourceModel.DbDbms = wizard.WizardControl.DataSourceParametersWizardPage.DbDbms;
			dataSourceModel.DbName = wizard.WizardControl.DataSourceParametersWizardPage.DbName;
			dataSourceModel.DbCatalog = wizard.WizardControl.DataSourceParametersWizardPage.DbCatalog;
			dataSourceModel.DbUserName = wizard.WizardControl.DataSourceParametersWizardPage.DbUserName;
			dataSourceModel.DbUserPassword = wizard.WizardControl.DataSourceParametersWizardPage.DbUserPassword;
			dataSourceModel.DbPassword = wizard.WizardControl.DataSourceParametersWizardPage.DbPassword;
			dataSourceModel.DbIPAddress = wizard.WizardControl.DataSourceParametersWizardPage.DbIPAddress;
			dataSourceModel.DbPort = wizard.WizardControl.DataSourceParametersWizardPage.DbPort;

			dataSourceModel.CsCommandText = wizard.WizardControl.DataSourceParametersWizardPage.CsCommandText;
			dataSourceModel.CsDataMember = wizard.WizardControl.DataSourceParametersWizardPage.CsDataMember;
			dataSourceModel.CsConnectionString = wizard.WizardControl.DataSourceParametersWizardPage.CsConnectionString;
			dataSourceModel.CsProvider = wizard.WizardControl.DataSourceParametersWizardPage.CsProvider;
			dataSourceModel.CsIsUseConnectionString = wizard.WizardControl.DataSourceParametersWizardPage.CsIsUseConnectionString;
			dataSourceModel.CsIsWinAuth = wizard.WizardControl.DataSourceParametersWizardPage.CsIsWinAuth;
			// Rebuilds the panel from the new model before the consult page reloads, so this page
			// reflects the chosen type first.
			this.InitDataSourcePanel(dataSourceModel);
			mConsultTabPage.ReloadModelInfo(dataSourceModel);
		}

		/// <summary>
		/// Query validation is left to whichever panel is active.
		/// </summary>
		public bool ExtraCheckSqlQuery(string aQuery, ref string aMessage)
		{
			return this.mParameters.ExtraCheckSqlQuery(aQuery, ref aMessage);
		}
		#region ISgClDataSourceParameters Members

		/// <summary>
		/// Each getter below reads the live panel, so values change as soon as InitDataSourcePanel
		/// swaps mParameters.
		/// </summary>
		public string	DbName				{get{return this.mParameters.DbName;}}
		public string	DbCatalog			{get{return this.mParameters.DbCatalog;}}
		public string	DbUserName			{get{return this.mParameters.DbUserName;}}
		public string	DbUserPassword		{get{return this.mParameters.DbUserPassword;}}
		public string	DbPassword			{get{return this.mParameters.DbPassword;}}
		public string	DbIPAddress			{get{return this.mParameters.DbIPAddress;}}
		public int		DbPort				{get{return this.mParameters.DbPort;}}
		public int		DbTimeout			{get{return this.mParameters.DbTimeout;}}
		public SgDataSourceDbType		DbType			{get{return this.mParameters.DbType;}}
		public SgDataSourceDbDbms		DbDbms			{get{return this.mParameters.DbDbms;}}
		public string	CsCommandText		{get{return this.mParameters.CsCommandText;}}
		public string	CsDataMember		{get{return this.mParameters.CsDataMember;}}
		public string	CsConnectionString	{get{return this.mParameters.CsConnectionString;}}
		public string	CsProvider			{get{return this.mParameters.CsProvider;}}
		public int		CsIsWinAuth			{get{return this.mParameters.CsIsWinAuth;}}
		public int		CsIsUseConnectionString	{get{return this.mParameters.CsIsUseConnectionString;}}

		#endregion
	}
}
