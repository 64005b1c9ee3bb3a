/*
 * Wizard page where the user chooses where a new report gets its data: a cube database, a data
 * source, or synchronization with a table report already in the same report book. Each radio
 * button change swaps the description text and reinitializes the wizard's data source page.
 * RefreshOptions enables the data source choice by user permission, and the synchronize choice
 * only for chart reports in a book that holds a table report. It runs when the page is built and
 * whenever the config page's report type changes. When only one choice is enabled, the page moves
 * the wizard past itself.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Managers;

namespace Minevan.Rentalin.Client.UI.Controls.ReportWizard
{
	/// <summary>
	/// Summary description for SgClReportDataSourceTypeWizardPage.
	/// </summary>
	public class SgClReportDataSourceTypeWizardPage:DxWizardPage
	{
		
		protected DxRadioButton mCubeDataSourceRadioButton;
		protected DxRadioButton mDataSourceRadioButton;
		protected DxRadioButton mSynchronizeRadioButton;
		protected DxGroupBox mDataSourceTypeGroupBox;
		protected DxGroupBox mDescriptionGroupBox;
		protected DxLabel mDescriptionLabel;

        /// <summary>
        /// Flips on each automatic skip: the first arrival at the page moves forward one page, the
        /// next arrival moves back one.
        /// </summary>
        protected bool mAlreadySkipForward;
		
		
		public SgClReportDataSourceTypeWizardPage(SgClReportWizardControl aWizardControl): base(aWizardControl)
		{
			Initialize();
		}
		
		protected void Initialize()
		{
			mAlreadySkipForward = false;
			DockPadding.All = 8;
			
			//
			// mDataSourceTypeGroupBox
			//
			mDataSourceTypeGroupBox = new DxGroupBox(ContainerForm);
			mDataSourceTypeGroupBox.Text = "Tipo de fuente de datos";
			mDataSourceTypeGroupBox.Left = 8;
			mDataSourceTypeGroupBox.Dock = DockStyle.Top;
			Controls.Add(mDataSourceTypeGroupBox);
			//
			// mCubeDataSourceRadioButton
			//
			mCubeDataSourceRadioButton = new DxRadioButton(ContainerForm);
			mCubeDataSourceRadioButton.Top = 18;
			mCubeDataSourceRadioButton.Left = 8;
			mCubeDataSourceRadioButton.Anchor =  (AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right);
			mCubeDataSourceRadioButton.Text = "Conectar reporte a una base de datos";
			// Cube is the default choice, which matches the description label's initial text.
			mCubeDataSourceRadioButton.Checked = true;
			mCubeDataSourceRadioButton.CheckedChanged +=new EventHandler(ProcessDsTypeChanged);
			mDataSourceTypeGroupBox.Controls.Add(mCubeDataSourceRadioButton);
			//				
			// mDataSourceRadioButton
			//
			mDataSourceRadioButton = new DxRadioButton(ContainerForm);
			mDataSourceRadioButton.Top = mCubeDataSourceRadioButton.Top + mCubeDataSourceRadioButton.Height + 5;
			mDataSourceRadioButton.Left = 8;
			mDataSourceRadioButton.Anchor =  (AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right);
			mDataSourceRadioButton.Text = "Conectar reporte a una fuente de datos";
			mDataSourceRadioButton.CheckedChanged +=new EventHandler(ProcessDsTypeChanged);
			mDataSourceTypeGroupBox.Controls.Add(mDataSourceRadioButton);
			
			//				
			// mSynchronizeRadioButton
			//
			mSynchronizeRadioButton = new DxRadioButton(ContainerForm);
			mSynchronizeRadioButton.Top = mDataSourceRadioButton.Top + mDataSourceRadioButton.Height + 5;
			mSynchronizeRadioButton.Left = 8;
			mSynchronizeRadioButton.Anchor =  (AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right);
			mSynchronizeRadioButton.Text = "Sincronizar reporte con otra reporte del libro";
			mSynchronizeRadioButton.CheckedChanged +=new EventHandler(ProcessDsTypeChanged);
			mDataSourceTypeGroupBox.Controls.Add(mSynchronizeRadioButton);
			
			// Sizes the group box to the bottom of the third stacked button plus a 5-pixel margin.
			mDataSourceTypeGroupBox.Height =  mSynchronizeRadioButton.Top + mSynchronizeRadioButton.Height + 5;
			//
			//--
			mDescriptionGroupBox = new DxGroupBox(mContainerForm);
			mDescriptionGroupBox.Text = "Descripción: ";
			mDescriptionGroupBox.Dock = DockStyle.Bottom;
			mDescriptionLabel = new DxLabel(mContainerForm);
			mDescriptionLabel.Text = CubeTypeDescription;
			mDescriptionLabel.Dock =  DockStyle.Fill;
			mDescriptionGroupBox.Controls.Add(mDescriptionLabel);
			
			
			Controls.Add(mDescriptionGroupBox);
			

			// Reads the config page's ReportType, so the wizard's ConfigWizardPage must already be
			// built when this page is constructed.
			RefreshOptions();
			mWizardControl.SelectedPageChanged+=new EventHandler(SelectedPageChanged);
			
		}
		
		public SgReportDataSourceType DataSourceType
		{
			get 
			{
				// Data source is checked first, then cube; with neither checked, the synchronize
				// button is the one left, and it is reported as TableReport.
				if(mDataSourceRadioButton.Checked)
					return SgReportDataSourceType.DataSources;
				else
					return mCubeDataSourceRadioButton.Checked ? SgReportDataSourceType.CubeDataBases : SgReportDataSourceType.TableReport;
			}
		}

		public string CubeTypeDescription
		{
			// Strips ".Console" and "Minevan." from the application name to get the word that
			// opens the text; for example, "Minevan.X.Console" yields "X".
			get{ string aKeyword =  SgClApplication.Application.Name.Replace(".Console",""); 
				aKeyword = aKeyword.Replace("Minevan.","");
				return aKeyword +" organiza los datos identificados como importante para la toma de decisiones en áreas de información orientadas a temas específicos, a las que se denomina módulo de información,  a su vez estos tienen relacionados bases de datos que permiten realizar un análisis multidimensional de los datos, estos pueden ser usados como fuentes de datos para los reportes.";}
		}
		
		public string DataSourceTypeDescription
		{
			get{return "Las fuentes de datos son modelos que permiten a los reportes conectarse a una gran variedad de tipos de bases de datos, usted puede seleccionar una fuente de datos previamente creada o crear una nueva y asociarla al reporte a ser creado";}
		}
		
		public string SynchronizedTypeDescription
		{
			get{ return "Un reporte puede estar sincronizado a otro, permitiendo presentar la misma información en perspectivas diferentes.";}
		}
		
		public void RefreshOptions()
		{
			SgClReportWizardControl aWizardControl = (SgClReportWizardControl) mWizardControl;
			
			//
			// Enabled synchornized radiobutton
			//
			mSynchronizeRadioButton.Enabled = aWizardControl.ConfigWizardPage.ReportType == SgReportType.ChartReport && (!((SgClReportWizardControl)mWizardControl).ShowDirectoryPage);
			//
			// Check if the report book has a table report
			//
			mSynchronizeRadioButton.Enabled = mSynchronizeRadioButton.Enabled ? ReportBookHasTableReports() : false;
			//
			// Enabled data source radiobutton
			//
			mDataSourceRadioButton.Enabled =  SgClUserRolePermissionManager.UserHasAnyRoleGroupPermission(SgClUserRolePermissionManager.PERMISSION_GROUP_DATA_SOURCE);
		}

		private bool ReportBookHasTableReports()
		{
			// A wizard with no report book has nothing to synchronize with, so the answer is
			// false.
			SgReportBookModel aReportBook =  (((SgClReportWizardControl)mWizardControl).ReportBookModel==null)? null : (((SgClReportWizardControl)mWizardControl).ReportBookModel);
			if(aReportBook == null)
			{	
				return false;
			}
			IList aReportList = SgMainModel.MainModel.ReportModelManager.GetReportsByReportBookID(aReportBook.ID);
			if(aReportList.Count == 0)
			{
				return false;
			}
			// Returns on the first table report found; a book holding only charts yields false.
			foreach (SgReportModel aReport in aReportList)
			{
				if(aReport.Type == SgReportType.TableReport) 
				{
					return true;
				}
			}
			return false;
		}

		#region Event Handlers

		private void ProcessDsTypeChanged(object sender,EventArgs e)
		{
			//
			// Change the description sentence
			//
			if(mDataSourceRadioButton.Checked)
			{
				mDescriptionLabel.Text = DataSourceTypeDescription;
				
			}
			else if (mCubeDataSourceRadioButton.Checked)
			{
				mDescriptionLabel.Text = CubeTypeDescription;
			}
			else
			{
				mDescriptionLabel.Text = SynchronizedTypeDescription;				
			}
			//
			// Refesh the config page
			//
			SgClReportWizardControl aWizardControl = (SgClReportWizardControl) mWizardControl;
			// Rebuilds the data source page so it matches the new choice; the page may not exist
			// yet while the wizard is being constructed.
			if(aWizardControl.DataSourceWizardPage != null)
			{
				aWizardControl.DataSourceWizardPage.Initialize();
			}
			
			

		}
		
		private void SelectedPageChanged(object sender,EventArgs e)
		{
			//
			// Check if the current wizard page is the DataSourceType page
			//
			if(mWizardControl.SelectedPage is SgClReportDataSourceTypeWizardPage)
			{
				//
				// Only cube datasource can be selected
				//
				if(mCubeDataSourceRadioButton.Enabled && (!mDataSourceRadioButton.Enabled) && (!mSynchronizeRadioButton.Enabled))
				{
                    if (!mAlreadySkipForward)
                    {
                        // If changing the index raises SelectedPageChanged again, the new page is
                        // a different one, and the type test above stops any further action.
                        mWizardControl.SelectedPageIndex = mWizardControl.SelectedPageIndex +1;
                    }
                    else
                    {
                        mWizardControl.SelectedPageIndex = mWizardControl.SelectedPageIndex - 1;
                    }
                    // Trace: Next from page 1 lands here at 2, skips to 3 and sets the flag; Back
                    // from 3 lands at 2, goes back to 1 and clears it.
                    mAlreadySkipForward = !mAlreadySkipForward;
				}	// Only datasource can be selected
				else if(!mCubeDataSourceRadioButton.Enabled && mDataSourceRadioButton.Enabled && (!mSynchronizeRadioButton.Enabled) )
				{ 
                    if (!mAlreadySkipForward)
                    {
                        mWizardControl.SelectedPageIndex = mWizardControl.SelectedPageIndex + 1;
                    }
                    else
                    {
                        mWizardControl.SelectedPageIndex = mWizardControl.SelectedPageIndex - 1;
                    }
                    mAlreadySkipForward = !mAlreadySkipForward;				
				} //Only sync can be selected
				else if(!mCubeDataSourceRadioButton.Enabled  && (!mDataSourceRadioButton.Enabled)  && (mSynchronizeRadioButton.Enabled))
				{ 
			
                    if (!mAlreadySkipForward)
                    {
                        mWizardControl.SelectedPageIndex = mWizardControl.SelectedPageIndex + 1;
                    }
                    else
                    {
                        mWizardControl.SelectedPageIndex = mWizardControl.SelectedPageIndex - 1;
                    }
                    mAlreadySkipForward = !mAlreadySkipForward;
				}
			}
			
		}

		#endregion
		
	
	}
}
