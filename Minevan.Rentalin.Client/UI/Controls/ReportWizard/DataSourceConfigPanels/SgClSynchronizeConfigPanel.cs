/*
 * Shows the table reports of one report book in a combo box, so that another report can be
 * synchronized with one of them. The chosen report's name and description appear in a text area
 * below the combo. Initialize builds the controls and fills the combo from the report manager. The
 * second constructor then preselects the item equal to the given model, which fires the selection
 * handler that fills the description. DataSourceReportID reads the chosen report's ID back.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Controls.ReportWizard.DataSourceConfigPanels
{
	/// <summary>
	/// Summary description for SgClSynchronizeConfigPanel.
	/// </summary>
	public class SgClSynchronizeConfigPanel: DxPanel
	{
	
		protected DxLabel mReportLabel;
		protected DxRadioButton mSynchronizeRadioButton;
		protected DxComboBox mReportComboBox;
		protected SgReportBookModel mReportBookModel;
		protected DxPanel mHeaderPanel;	
		protected DxGroupBox mDescriptionGroupBox;
		protected DxTextArea mDescriptionTextArea;
		
		public SgClSynchronizeConfigPanel(DxForm aContainerForm,SgReportBookModel aReportBookModel):base(aContainerForm)
		{
			mReportBookModel = aReportBookModel;
			Initialize();
		}
	
		public SgClSynchronizeConfigPanel(DxForm aContainerForm,SgReportBookModel aReportBookModel,SgReportModel aReportModel):base(aContainerForm)
		{
			mReportBookModel = aReportBookModel;
			Initialize();
			// Matching uses Equals, so the item selected is the combo's own instance; if nothing
			// matches, the selection stays empty and DataSourceReportID returns 0.
			if(aReportModel != null && mReportComboBox.Items.Count > 0)
			{
				Object or = null;
				foreach(SgReportModel aModel in mReportComboBox.Items)
				{
					if(aModel.Equals(aReportModel))
					{
						or = aModel;
						break;
					}
				}
				if(or != null)
				{
					mReportComboBox.SelectedItem = or;
				}

			}
		}
		
		protected void Initialize()
		{
		
			//----------------
			mHeaderPanel = new DxPanel(ContainerForm);
			mHeaderPanel.Dock = DockStyle.Fill;
			
			mDescriptionTextArea = new DxTextArea(ContainerForm);
			mDescriptionTextArea.ScrollBars = ScrollBars.Vertical;
			//
			// mReportLabel
			//
			mReportLabel = new DxLabel(ContainerForm);
			mReportLabel.Top = 8;
			mReportLabel.Left = 8;
			mReportLabel.Text = "Reporte:"; 			
			mHeaderPanel.Controls.Add(mReportLabel);
			//
			// mReportComboBox
			//
			mReportComboBox = new DxComboBox(ContainerForm);
			// Top is 8 - 2 = 6, one line with the label. Left 125 and width Width - 137 leave a
			// 12-pixel right margin, which the right anchor keeps as the panel resizes.
			mReportComboBox.Top = mReportLabel.Top - 2;
			mReportComboBox.Left = 125;
			mReportComboBox.Anchor =  (AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right);
			mReportComboBox.Width = Width - 137;
			mReportComboBox.Name = "Reporte";
			mReportComboBox.Mandatory = true;
			// The handler is hooked before items are added; only a change of selection fills the
			// description text.
			mReportComboBox.SelectedValueChanged += new EventHandler(ProcessSelectedValueChanged);	
			//
			// Populate combo with data
			//

			IList ReportList = SgMainModel.MainModel.ReportModelManager.GetReportsByReportBookID(mReportBookModel.ID);
			for(int i = 0; i < ReportList.Count; i++)
			{
				SgReportModel aReportModel = (SgReportModel) ReportList[i];
				//
				// Add only table reports
				//
				if(aReportModel.Type == SgReportType.TableReport)
				{
					mReportComboBox.Items.Add(aReportModel);
				}
			}
			mHeaderPanel.Controls.Add(mReportComboBox);
			Controls.Add(mHeaderPanel);

			//--
			mDescriptionGroupBox = new DxGroupBox(mContainerForm);
			mDescriptionGroupBox.Text = "Descripción";
			mDescriptionGroupBox.Dock = DockStyle.Bottom;
			mDescriptionTextArea.Dock =  DockStyle.Fill;
			mDescriptionTextArea.KeyPress  += new KeyPressEventHandler(DescriptionTextArea);
			mDescriptionGroupBox.Controls.Add(mDescriptionTextArea);
			
			Controls.Add(mDescriptionGroupBox);
			//
			mHeaderPanel.Height = mReportComboBox.Top + mReportComboBox.Height + 15;
			
		}
		
		public int DataSourceReportID
		{
			get
			{
				int aReportID = 0;
				// Returns 0 when the combo is empty or nothing is selected, so callers must read 0
				// as no report chosen.
				if(mReportComboBox.Items.Count > 0 && mReportComboBox.SelectedItem != null)
				{
					aReportID = ((SgReportModel) mReportComboBox.SelectedItem).ID;
				}
				return aReportID;
			}
		}
		
		public DxComboBox ReportComboBox
		{
			get {return mReportComboBox;}
		}
		
		private void ProcessSelectedValueChanged(object sender,EventArgs e)
		{
			if(mReportComboBox.SelectedItem != null && mReportComboBox.SelectedItem is SgReportModel)
			{
				SgReportModel aReportModel = (SgReportModel) mReportComboBox.SelectedItem;
				// Name and description go on separate lines; a cleared or non-report selection
				// blanks the text instead.
				mDescriptionTextArea.Text = aReportModel.Name + "\r\n" + aReportModel.Description;
			}
			else
			{
				mDescriptionTextArea.Text = "";
			}
		}
		
		/// <summary>
		/// Marks every key press as handled so typed characters never reach the text area; its text
		/// is set only by the selection handler.
		/// </summary>
		private void DescriptionTextArea(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
		}

		
		

	}
}
