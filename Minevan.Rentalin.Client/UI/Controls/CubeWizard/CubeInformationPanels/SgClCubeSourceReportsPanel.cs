/*
 * Keeps an editable list of source reports for a cube model. The list is a single-column list view
 * filled from the model's SourceReports, and each item carries its SgSourceReportModel in Tag. The
 * Add and Modify buttons open a modal parameter dialog, and Remove drops the selected item. Every
 * selection change runs UpdateButtons, which enables the buttons and fills a read-only description
 * area. Adds and removes change only the list view, edits change the tagged objects in place, and
 * SourceReports reads the current list back out of the tags.
 */
using System.Collections;
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;

using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Minevan.Rentalin.Client.UI.Controls.CubeWizard.CubeInformationPanels
{
	/// <summary>
	/// Sizes and layout differ between the WIZARD panel type and any other type. Everything else
	/// behaves the same.
	/// </summary>
	public class SgClCubeSourceReportsPanel:DxPanel
	{
        /// <summary>
        /// Read only by LoadDataFromModel to seed the list, and may be null. Adds and removes never
        /// write back to its SourceReports.
        /// </summary>
        protected SgCubeModel mCubeModel;
        /// <summary>
        /// Picks the list view size and column width in InitControl.
        /// </summary>
        protected DxPanelType mPanelType; 
        /// <summary>
        /// Single-selection list whose item Tags hold SgSourceReportModel instances. This list is
        /// what SourceReports returns, so it is the working state.
        /// </summary>
        protected DxListView mSourceReportListView; 
        protected DxButton mAddSourceReportButton;
        protected DxButton mRemoveSourceReportButton;
        protected DxButton mModifySourceReportButton;
        protected DxGroupBox mDescriptionGroupBox;
        /// <summary>
        /// Display-only, because TextAreaKeyCancel swallows typed characters. Its text is rebuilt
        /// by LoadDescription or cleared by UpdateButtons.
        /// </summary>
        protected DxTextArea mDescriptionTextArea;
        
		/// <summary>
		/// Both fields are assigned before InitControl because InitControl reads mPanelType for
		/// layout and then calls LoadDataFromModel, which reads mCubeModel.
		/// </summary>
		public SgClCubeSourceReportsPanel(DxForm aContainerForm,SgCubeModel aModel,DxPanelType aPanelType):base(aContainerForm)
		{
            mPanelType=aPanelType;
            mCubeModel=aModel;
            InitControl();
		}

        protected void InitControl()
        {
            this.Dock=DockStyle.Fill;
            // The list view is 350x125 in a wizard and 300x255 otherwise, positioned absolutely at
            // (8,16).
            mSourceReportListView=new DxListView(mContainerForm);  
            mSourceReportListView.Left=8;mSourceReportListView.Top=16;
            if(mPanelType==DxPanelType.WIZARD)
                 mSourceReportListView.Width=350;
            else mSourceReportListView.Width=300;
            if(mPanelType==DxPanelType.WIZARD)
                 mSourceReportListView.Height=125;
            else mSourceReportListView.Height=255;
            mSourceReportListView.MultiSelect=false;
            mSourceReportListView.View=View.Details;
            mSourceReportListView.AllowColumnReorder=false;
            mSourceReportListView.HeaderStyle=ColumnHeaderStyle.Nonclickable;
            // With this handler hooked, every selection change refreshes the button states and the
            // description text.
            mSourceReportListView.SelectedIndexChanged+=new EventHandler(this.ProcessSourceListViewSelectedIndexChanged);
            this.Controls.Add(mSourceReportListView);
            // The single column is always 5 px narrower than the list view (345 vs 350, 295 vs
            // 300).
            if(mPanelType==DxPanelType.WIZARD)
                 mSourceReportListView.Columns.Add("Reporte",345,HorizontalAlignment.Left);
            else mSourceReportListView.Columns.Add("Reporte",295,HorizontalAlignment.Left);
            mAddSourceReportButton=new DxButton(mContainerForm); 
            // The buttons stack in a column 5 px to the right of the list. In a wizard, Left is
            // 8+350+5 = 363, and each later button sits its predecessor's Height plus 5 below it.
            mAddSourceReportButton.Left=mSourceReportListView.Left+mSourceReportListView.Width+5;mAddSourceReportButton.Top=mSourceReportListView.Top;
            mAddSourceReportButton.Text="Agregar";
            mAddSourceReportButton.Click+=new EventHandler(ProcessAddSourceReportButtonClick);
            this.Controls.Add(mAddSourceReportButton);
            mRemoveSourceReportButton=new DxButton(mContainerForm); 
            mRemoveSourceReportButton.Left=mAddSourceReportButton.Left;mRemoveSourceReportButton.Top=mAddSourceReportButton.Top+mAddSourceReportButton.Height+5;
            mRemoveSourceReportButton.Text="Eliminar";
            // Remove and Modify start disabled, and UpdateButtons enables them once an item is
            // selected.
            mRemoveSourceReportButton.Enabled=false;
            mRemoveSourceReportButton.Click+=new EventHandler(ProcessRemoveSourceReportButtonClick);
            this.Controls.Add(mRemoveSourceReportButton);
            mModifySourceReportButton=new DxButton(mContainerForm); 
            mModifySourceReportButton.Left=mAddSourceReportButton.Left;mModifySourceReportButton.Top=mRemoveSourceReportButton.Top+mRemoveSourceReportButton.Height+5;
            mModifySourceReportButton.Text="Modificar";
            mModifySourceReportButton.Enabled=false;
            mModifySourceReportButton.Click+=new EventHandler(ProcessModifySourceReportButtonClick);
            this.Controls.Add(mModifySourceReportButton);
            mDescriptionGroupBox=new DxGroupBox(mContainerForm);
            mDescriptionGroupBox.Text="Descripción";
            // Docked to the bottom, the group box spans the panel width beneath the absolutely
            // placed list and buttons.
            mDescriptionGroupBox.Dock=DockStyle.Bottom;
            mDescriptionTextArea=new DxTextArea(mContainerForm);
            mDescriptionTextArea.Dock=DockStyle.Fill;
            mDescriptionTextArea.ScrollBars=ScrollBars.Vertical;
            mDescriptionTextArea.KeyPress+=new KeyPressEventHandler(TextAreaKeyCancel);
            mDescriptionGroupBox.Controls.Add(mDescriptionTextArea);
            this.Controls.Add(mDescriptionGroupBox);   
            // Runs last because it adds items to the list view, which must exist first.
            LoadDataFromModel();
        }

        protected void LoadDataFromModel()
        {
            // Returns early on a null model, a null list or an empty list. The Count check also
            // keeps the Items[Count-1] access below from using index -1.
            if(mCubeModel==null)
                 return;
            if(mCubeModel.SourceReports==null)
                 return;
            if(mCubeModel.SourceReports.Count==0)
                 return;
            foreach(SgSourceReportModel sourceReportModel in mCubeModel.SourceReports)
            {
                 ListViewItem item=new ListViewItem(new string[] {sourceReportModel.Name});
                 item.Tag=sourceReportModel;
                 mSourceReportListView.AddItem(item);
            }
            // Selects the last loaded item so a selection exists as soon as the panel shows.
            mSourceReportListView.Items[mSourceReportListView.Items.Count-1].Selected=true;
        }

        private void ProcessModifySourceReportButtonClick(object sender,System.EventArgs e)
        {
             // Nothing to modify without a selection. MultiSelect is off, so at most one item is
             // selected.
             if(mSourceReportListView.SelectedItems.Count==0)
                  return;
             ListViewItem listViewItem=mSourceReportListView.SelectedItems[0];
             // The index is saved so the same row can be updated and reselected after the dialog
             // closes.
             int indexOfItemBeeingProcessed=listViewItem.Index;
             SgSourceReportModel sourceReportModel=(SgSourceReportModel)listViewItem.Tag;
             // Builds the same five-field dialog as Add, but pre-filled with the selected report's
             // current values. Only the name is mandatory.
             ArrayList parameters=new ArrayList();
             DxTextBox nameTextBox=new DxTextBox(this.mContainerForm);
             nameTextBox.Name="Nombre";
             nameTextBox.Mandatory=true;
             nameTextBox.Text=sourceReportModel.Name;
             nameTextBox.AllowCertainChars=false;
             parameters.Add(nameTextBox);
             DxTextBox sourceOriginTextBox=new DxTextBox(this.mContainerForm);
             sourceOriginTextBox.Name="Origen";
             sourceOriginTextBox.Text=sourceReportModel.SourceOrigin;
             sourceOriginTextBox.AllowCertainChars=false;
             sourceOriginTextBox.Mandatory=false;
             parameters.Add(sourceOriginTextBox);
             DxTextBox sourceInstitutionTextBox=new DxTextBox(this.mContainerForm);
             sourceInstitutionTextBox.Name="Fuente";
             sourceInstitutionTextBox.Text=sourceReportModel.SourceInstitution;
             sourceInstitutionTextBox.AllowCertainChars=false;
             sourceInstitutionTextBox.Mandatory=false;
             parameters.Add(sourceInstitutionTextBox);
             DxTextBox sourceChartTextBox=new DxTextBox(this.mContainerForm);
             sourceChartTextBox.Name="Cuadro";
             sourceChartTextBox.AllowCertainChars=false;
             sourceChartTextBox.Text=sourceReportModel.SourceChart;
             sourceChartTextBox.Mandatory=false;
             parameters.Add(sourceChartTextBox);
             DxTextArea descriptionTextArea=new DxTextArea(this.mContainerForm);
             descriptionTextArea.Name="Observaciones";
             descriptionTextArea.AllowCertainChars=false;
             descriptionTextArea.Text=sourceReportModel.Description;
             descriptionTextArea.Mandatory=false;
             descriptionTextArea.Height=descriptionTextArea.Height*3;
             descriptionTextArea.ScrollBars=ScrollBars.Vertical;
             parameters.Add(descriptionTextArea);
             // Shown modally. The entered values are read back from the text box instances
             // themselves after it closes.
             DxParameterForm parameterForm=new DxParameterForm(parameters);
             parameterForm.Text="Reporte fuente";
             parameterForm.ShowDialog(this);
             if(!parameterForm.OkPressed)
                 return;
             // A temporary model built from the trimmed input lets Equals decide whether anything
             // changed. If it did not, the method returns with no side effects.
             SgSourceReportModel sourceReportModelAux=new SgSourceReportModel();
             sourceReportModelAux.Name=nameTextBox.Text.Trim();
             sourceReportModelAux.Description=descriptionTextArea.Text.Trim();
             sourceReportModelAux.SourceInstitution=sourceInstitutionTextBox.Text.Trim();
             sourceReportModelAux.SourceChart=sourceChartTextBox.Text.Trim();
             sourceReportModelAux.SourceOrigin=sourceOriginTextBox.Text.Trim();
             if(sourceReportModel.Equals(sourceReportModelAux))
                      return;
             // The row text is rewritten only when the name changed, since the name is the only
             // value the list shows.
             if(sourceReportModel.Name!=sourceReportModelAux.Name)
                  mSourceReportListView.Items[indexOfItemBeeingProcessed].SubItems[0].Text=sourceReportModelAux.Name;
             // Fields are copied into the existing instance instead of replacing the Tag. The
             // object is updated in place, including in the model's list if it came from there.
             sourceReportModel.Name=sourceReportModelAux.Name;
             sourceReportModel.Description=sourceReportModelAux.Description;
             sourceReportModel.SourceChart=sourceReportModelAux.SourceChart;
             sourceReportModel.SourceInstitution=sourceReportModelAux.SourceInstitution;
             sourceReportModel.SourceOrigin=sourceReportModelAux.SourceOrigin;
             indexOfItemBeeingProcessed=listViewItem.Index;
             // Deselecting and reselecting the row raises a selection change, so the description
             // area is rebuilt with the edited values.
             mSourceReportListView.Items[indexOfItemBeeingProcessed].Selected=false;
             mSourceReportListView.Items[indexOfItemBeeingProcessed].Selected=true;
        }

        private void ProcessAddSourceReportButtonClick(object sender,System.EventArgs e)
        {
             // Same dialog fields as Modify, but empty.
             ArrayList parameters=new ArrayList();
             DxTextBox nameTextBox=new DxTextBox(this.mContainerForm);
             nameTextBox.Name="Nombre";
             nameTextBox.Mandatory=true;
             nameTextBox.AllowCertainChars=false;
             parameters.Add(nameTextBox);
             DxTextBox sourceOriginTextBox=new DxTextBox(this.mContainerForm);
             sourceOriginTextBox.Name="Origen";
             sourceOriginTextBox.AllowCertainChars=false;
             sourceOriginTextBox.Mandatory=false;
             parameters.Add(sourceOriginTextBox);
             DxTextBox sourceInstitutionTextBox=new DxTextBox(this.mContainerForm);
             sourceInstitutionTextBox.Name="Fuente";
             sourceInstitutionTextBox.AllowCertainChars=false;
             sourceInstitutionTextBox.Mandatory=false;
             parameters.Add(sourceInstitutionTextBox);
             DxTextBox sourceChartTextBox=new DxTextBox(this.mContainerForm);
             sourceChartTextBox.Name="Cuadro";
             sourceChartTextBox.AllowCertainChars=false;
             sourceChartTextBox.Mandatory=false;
             parameters.Add(sourceChartTextBox);
             DxTextArea descriptionTextArea=new DxTextArea(this.mContainerForm);
             descriptionTextArea.Name="Observaciones";
             descriptionTextArea.AllowCertainChars=false;
             descriptionTextArea.Mandatory=false;
             descriptionTextArea.Height=descriptionTextArea.Height*3;
             descriptionTextArea.ScrollBars=ScrollBars.Vertical;
             parameters.Add(descriptionTextArea);
             DxParameterForm parameterForm=new DxParameterForm(parameters);
             parameterForm.Text="Reporte fuente";
             parameterForm.ShowDialog(this);
             if(!parameterForm.OkPressed)
                 return;
             // As in Modify, every field is trimmed before storing.
             SgSourceReportModel sourceReportModel=new SgSourceReportModel();
             sourceReportModel.Name=nameTextBox.Text.Trim();
             sourceReportModel.Description=descriptionTextArea.Text.Trim();
             sourceReportModel.SourceInstitution=sourceInstitutionTextBox.Text.Trim();
             sourceReportModel.SourceChart=sourceChartTextBox.Text.Trim();
             sourceReportModel.SourceOrigin=sourceOriginTextBox.Text.Trim();
             // Linear duplicate check: Equals is compared against every existing Tag. On a match
             // an error box is shown and the entered values are discarded.
             int numberOfItems=mSourceReportListView.Items.Count;
             for(int indexOfItem=0;indexOfItem<numberOfItems;indexOfItem++)
             {  
                  SgSourceReportModel sourceReportModelExisting=(SgSourceReportModel)mSourceReportListView.Items[indexOfItem].Tag;
                  if(sourceReportModel.Equals(sourceReportModelExisting))
                  {
                       MessageBox.Show(this.mContainerForm,"Reporte ya añadido","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
                       return;
                  }
             }
             ListViewItem listViewItem=new ListViewItem(new string[] {sourceReportModel.Name});
             listViewItem.Tag=sourceReportModel;
             mSourceReportListView.AddItem(listViewItem);
             // The new item is appended last and selected, which refreshes the buttons and the
             // description.
             mSourceReportListView.Items[this.mSourceReportListView.Items.Count-1].Selected=true;
        }

        private void ProcessRemoveSourceReportButtonClick(object sender,System.EventArgs e)
        {
             if(mSourceReportListView.SelectedItems.Count==0)
                  return;
             ListViewItem listViewItem=mSourceReportListView.SelectedItems[0];
             // The index is read before RemoveItem so a neighbour can be selected afterwards.
             int indexOfItemBeeingProcessed=listViewItem.Index;
             mSourceReportListView.RemoveItem(listViewItem);
             // Selects the item that moved into the removed slot, or the new last item. Example:
             // removing index 2 of 3 leaves Count 2, and Min(2,1) = 1. Removing the only item
             // gives -1, so nothing is selected.
             indexOfItemBeeingProcessed=Math.Min(indexOfItemBeeingProcessed,mSourceReportListView.Items.Count-1);
             if(indexOfItemBeeingProcessed>=0)
                 mSourceReportListView.Items[indexOfItemBeeingProcessed].Selected=true;
        }
        
        private void ProcessSourceListViewSelectedIndexChanged(object sender,System.EventArgs e)
		{
		     UpdateButtons();
		}	

		/// <summary>
		/// Handles three states: an empty list, a list with a selection, and a list with no
		/// selection.
		/// </summary>
		protected void UpdateButtons()
		{
			 if(mSourceReportListView.Items.Count==0)
			 {
			      this.mRemoveSourceReportButton.Enabled=false;
			      this.mModifySourceReportButton.Enabled=false;
			      // An empty list clears and disables the description area as well as both
			      // buttons.
			      this.mDescriptionTextArea.Text="";
			      this.mDescriptionTextArea.Enabled=false;
				  return;
			 }
			 // With a selection, both buttons are enabled and the description shows the selected
			 // report's fields.
			 if(mSourceReportListView.SelectedItems.Count>0)
			 {
			      this.mRemoveSourceReportButton.Enabled=true;
			      this.mModifySourceReportButton.Enabled=true;
                  ListViewItem selectedItem=this.mSourceReportListView.SelectedItems[0];    
			      LoadDescription((SgSourceReportModel)(selectedItem.Tag));
				  return;
			 }
             // Items exist but none is selected, so the description is cleared and both buttons
             // are disabled.
             mDescriptionTextArea.Text="";
			 mRemoveSourceReportButton.Enabled=false;
			 mModifySourceReportButton.Enabled=false;
		}	
		
		/// <summary>
		/// Rebuilds the text from scratch. The name line is always written, and the other fields
		/// appear only when non-blank after trimming, each ending with CRLF. Description,
		/// SourceOrigin, SourceInstitution and SourceChart must be non-null, because Trim is called
		/// on each.
		/// </summary>
		protected void LoadDescription(SgSourceReportModel aSourceReportModel)
		{
			  mDescriptionTextArea.Text="";
              mDescriptionTextArea.Text+="Reporte: "+aSourceReportModel.Name+"\r\n";
              if(aSourceReportModel.Description.Trim()!="")
                   mDescriptionTextArea.Text+="Observaciones: "+aSourceReportModel.Description+"\r\n";
              if(aSourceReportModel.SourceOrigin.Trim()!="")
                   mDescriptionTextArea.Text+="Origen: "+aSourceReportModel.SourceOrigin+"\r\n";
              if(aSourceReportModel.SourceInstitution.Trim()!="")
                   mDescriptionTextArea.Text+="Fuente: "+aSourceReportModel.SourceInstitution+"\r\n";
              if(aSourceReportModel.SourceChart.Trim()!="")
                   mDescriptionTextArea.Text+="Cuadro: "+aSourceReportModel.SourceChart+"\r\n";
		}

        /// <summary>
        /// Marking every key press handled keeps typed characters out of the description area.
        /// </summary>
        private void TextAreaKeyCancel(object sender,KeyPressEventArgs e)
		{
			 e.Handled=true;	
		}
		
		/// <summary>
		/// Builds a new ArrayList on each call, in list order, holding the same objects that are
		/// stored as item Tags. An empty list yields an empty ArrayList, not null.
		/// </summary>
		public ArrayList SourceReports
		{
		    get
			{
			   ArrayList	sourceReports=new ArrayList();
               if(mSourceReportListView.Items.Count>0)
			   {
					foreach(ListViewItem item in mSourceReportListView.Items)
					         sourceReports.Add(item.Tag);
			   }
			   return sourceReports;
			}
		}
	}
}
