/*
 * Builds a task-wizard panel for an ETL task: a source repository from the job's data mart, a
 * required transformation XML file and an optional filter XML file. Each Buscar button opens a
 * file dialog, parses the chosen file into an XmlDocument and shows its path. For an existing
 * task, LoadInfo keeps the task's stored XML strings and marks their boxes "(actual)".
 * TransformationXML and FilterXML then return a newly picked document when one exists and the
 * stored text otherwise. ValidateControl checks only that the transformation box is not empty.
 */
namespace Minevan.Rentalin.Client.UI.Controls.TaskWizard.TaskConfigPanels
{
	using System;
	using System.Xml;
	using System.Collections;
	using System.Windows.Forms;
	using Minevan.Core.UI;
	using Minevan.Rentalin.Common.Data;
	using Minevan.Rentalin.Client.App;

	public class SgClETLParameterPanel : DxPanel , ISgClTaskParameters 
	{
		protected DxLabel mDBSourceLabel;                         
		protected DxComboBox mDBSourceComboBox;

		protected DxLabel mTransformationLabel ;                 
		protected DxTextBox mTransformationTextBox;
		protected DxButton mTransformationButton;                 
		protected DxLabel mFilterLabel ;
		protected DxTextBox mFilterTextBox;
		protected DxButton mFilterButton;                                                                                                                         

		/// <summary>
		/// Parsed documents from the file dialogs. They stay null until a file loads without error,
		/// which is what makes the XML properties fall back to the loaded strings.
		/// </summary>
		protected XmlDocument mTransformationXML;                                                           
		protected XmlDocument mFilterXML;
		/// <summary>The transformation and filter the task had when shown (properties).</summary>
		protected string mLoadedTransformationXML = "";
		protected string mLoadedFilterXML = "";    

		private DxPanelType mPanelType = DxPanelType.NORMAL;
		protected SgJobModel mJobModel;

		public SgClETLParameterPanel(DxForm aContainerForm, SgJobModel aJobModel) : base(aContainerForm)
		{
			this.mJobModel = aJobModel;
			this.InitControl();
		}

		protected void InitControl()
		{

			this.mDBSourceLabel = new DxLabel(this.ContainerForm);                         
			this.mDBSourceLabel.Top = 18;
			this.mDBSourceLabel.Left = 8;
			this.mDBSourceLabel.Width = 110;
			this.mDBSourceLabel.Height +=5;
			this.mDBSourceLabel.Text = "Base de datos fuente:";
			this.Controls.Add(this.mDBSourceLabel);

			this.mDBSourceComboBox = new DxComboBox(this.ContainerForm);  
			this.mDBSourceComboBox.Top = this.mDBSourceLabel.Top;
			this.mDBSourceComboBox.Left = 128;                             
			this.mDBSourceComboBox.Width = 300;

			this.PopulateDBSourceComboBox();

			this.Controls.Add(this.mDBSourceComboBox);

			this.mTransformationLabel = new DxLabel(this.ContainerForm);                 
			// Rows stack downward, each starting 5 pixels below the bottom of the control above.
			// The labels are first made 5 pixels taller than their default, which also pushes the
			// next row down.
			this.mTransformationLabel.Top = this.mDBSourceLabel.Top + this.mDBSourceLabel.Height+5;
			this.mTransformationLabel.Left = 8;                                  
			this.mTransformationLabel.Width = 110;
			this.mTransformationLabel.Height +=5;
			this.mTransformationLabel.Text = "Archivo XML de Transformaciones:";
			this.Controls.Add(this.mTransformationLabel);

			this.mTransformationTextBox = new DxTextBox(this.ContainerForm);
			this.mTransformationTextBox.Top = this.mTransformationLabel.Top;
			this.mTransformationTextBox.Left = 128;                                    
			this.mTransformationTextBox.Width = 300;  
			// The path box is disabled, so a path only arrives through the file dialog or as
			// "(actual)" from LoadInfo.
			this.mTransformationTextBox.Enabled = false;
			this.Controls.Add(this.mTransformationTextBox);

			this.mTransformationButton = new DxButton(this.ContainerForm);              
			this.mTransformationButton.Text = "Buscar";
			// Right-aligns the button with the text box on its own line below, so its right edge
			// sits at 128 + 300 = 428, the text box's right edge.
			this.mTransformationButton.Left = this.mTransformationTextBox.Left+this.mTransformationTextBox.Width-this.mTransformationButton.Width ;
			this.mTransformationButton.Top = this.mTransformationTextBox.Top + this.mTransformationTextBox.Height+5;

			this.mTransformationButton.Click +=new EventHandler(this.LookForTransformationXMLFile);
			
			this.Controls.Add(this.mTransformationButton);


			this.mFilterLabel = new DxLabel(this.ContainerForm);                         
			this.mFilterLabel.Top = this.mTransformationButton.Top + this.mTransformationButton.Height+5;
			this.mFilterLabel.Left = 8;                         
			this.mFilterLabel.Text = "Archivo XML de Filtros:";   
			this.mFilterLabel.Height +=5;       
			this.mFilterLabel.Width = 110;
			this.Controls.Add(this.mFilterLabel);

			this.mFilterTextBox = new DxTextBox(this.ContainerForm);
			this.mFilterTextBox.Top = this.mFilterLabel.Top;
			this.mFilterTextBox.Left = 128;                         
			this.mFilterTextBox.Width = 300;       
			this.mFilterTextBox.Enabled = false;  
			this.Controls.Add(this.mFilterTextBox);
          
			this.mFilterButton = new DxButton(this.ContainerForm);              
			this.mFilterButton.Text = "Buscar";
			this.mFilterButton.Top = this.mFilterTextBox.Top + this.mFilterTextBox.Height+5;
			this.mFilterButton.Left = this.mFilterTextBox.Left+this.mFilterTextBox.Width-this.mFilterButton.Width ;
			this.mFilterButton.Click +=new EventHandler(this.LookForFilterXMLFile);
                       
			this.Controls.Add(this.mFilterButton);
		}

		private void PopulateDBSourceComboBox()
		{
			SgDataMartModel vDataMartModel = (SgDataMartModel)((SgMainModel)SgClApplication.Application.MainModel).DataMartModelManager.GetModelByID(this.mJobModel.DataMartID);
			// Repositories are looked up through the data mart model fetched by the job's
			// DataMartID, using that model's ID.
			IList repositoryModelList = ((SgMainModel)SgClApplication.Application.MainModel).RepositoryModelManager.GetModelsByDataMartID(vDataMartModel.ID);
			// An empty list leaves the combo box with no items, and SourceRepository then returns
			// null.
			if(repositoryModelList.Count == 0)
			{
				return;
			}
			else
			{
				foreach(SgRepositoryModel iRepositoryModel in repositoryModelList)
				{
					this.mDBSourceComboBox.Items.Add(iRepositoryModel);
				}
				this.mDBSourceComboBox.SelectedIndex = 0;
			}
		}
		public override void ValidateControl(ArrayList aErrorControls)
		{
			// Any non-empty text passes, including "(actual)" set by LoadInfo, so an edited task
			// with a stored transformation validates without a new file. The filter is never
			// checked.
			if(this.mTransformationTextBox.Text != "")
			{
				return;
			}
			aErrorControls.Add(new DxControlValidateErrorDescriptor(this,"Tiene que por lo menos seleccionar un archivo de transformación."));
		}
 
		protected void LookForTransformationXMLFile(object aSource, EventArgs aEvent)
		{
			OpenFileDialog vOpenFileDialog = new OpenFileDialog();
			vOpenFileDialog.Filter = "Arhivo XML (*.xml)|*.xml";
			vOpenFileDialog.Multiselect = false;
			vOpenFileDialog.ReadOnlyChecked = true;
			vOpenFileDialog.RestoreDirectory = true;
			vOpenFileDialog.Title = "Escoja el archivo XML de transformación";
			vOpenFileDialog.CheckFileExists = true;

			if(vOpenFileDialog.ShowDialog() == DialogResult.OK)
			{
				XmlDocument xDoc = new XmlDocument();
				// A null resolver keeps Load from fetching external DTDs or entities referenced by
				// the file.
				xDoc.XmlResolver = null;
				try
				{
					// The path and document are stored only after Load succeeds. On a parse or I/O
					// failure the box is cleared and the exception is thrown on from the click
					// handler, and the field keeps any earlier document.
					xDoc.Load(vOpenFileDialog.FileName);
					this.mTransformationTextBox.Text = vOpenFileDialog.FileName;
					this.mTransformationXML = xDoc;
				}
				catch(Exception vException)
				{
					this.mTransformationTextBox.Text = "";
					throw vException;
				}
			}
		}


		private void LookForFilterXMLFile(object sender, EventArgs e)
		{
			OpenFileDialog vOpenFileDialog = new OpenFileDialog();
			vOpenFileDialog.Filter = "Arhivo XML (*.xml)|*.xml";
			vOpenFileDialog.Multiselect = false;
			vOpenFileDialog.ReadOnlyChecked = true;
			vOpenFileDialog.RestoreDirectory = true;
			vOpenFileDialog.Title = "Escoja el archivo XML de filtros";
			vOpenFileDialog.CheckFileExists = true;

			if(vOpenFileDialog.ShowDialog() == DialogResult.OK)
			{
				XmlDocument xDoc = new XmlDocument();
				xDoc.XmlResolver = null;
				try
				{
					// Same sequence as the transformation picker, writing to the filter box and
					// filter document instead.
					xDoc.Load(vOpenFileDialog.FileName);
					this.mFilterTextBox.Text = vOpenFileDialog.FileName;
					this.mFilterXML = xDoc;
				}
				catch(Exception vException)
				{
					this.mFilterTextBox.Text = "";
					throw vException;
				}
			}

		}

		#region Propiedades
		public DxPanelType PanelType
		{
			get
			{
				return this.mPanelType;
			}
			set
			{
				this.mPanelType = value;

				int vControlWidth = 300;
				// Example: NORMAL gives 300, the construction width. PANEL_CONTROL gives 250, and
				// each button moves so its right edge stays at 128 + 250 = 378.
				if(value == DxPanelType.PANEL_CONTROL)
				{
					vControlWidth = 250;
				}

				this.mDBSourceComboBox.Width  = vControlWidth;
				this.mTransformationTextBox.Width = vControlWidth;
				this.mTransformationButton.Left = this.mTransformationTextBox.Left+this.mTransformationTextBox.Width-this.mTransformationButton.Width ;                

				this.mFilterTextBox.Width = vControlWidth;
				this.mFilterButton.Left = this.mFilterTextBox.Left+this.mFilterTextBox.Width-this.mFilterButton.Width ;

			}
		}

		public string TransformationXML
		{
			get
			{
				// A picked document wins over the stored string. With neither,
				// mLoadedTransformationXML still holds its initial "" and that is returned.
				return this.mTransformationXML != null ? this.mTransformationXML.OuterXml : this.mLoadedTransformationXML;
			}
		}

		public string FilterXML
		{
			get
			{
				// The filter box text gates the result: an empty box yields "" whatever is held. A
				// path or "(actual)" lets the document or the stored string through.
				if(this.mFilterTextBox.Text != "")
				{
					return this.mFilterXML != null ? this.mFilterXML.OuterXml : this.mLoadedFilterXML;
				}
				else
				{
					return "";
				}
			}
		}

		public SgRepositoryModel SourceRepository
		{
			get
			{
				// Assumes a selection exists whenever items do, which PopulateDBSourceComboBox
				// ensures by selecting index 0.
				if(this.mDBSourceComboBox.Items.Count > 0)
				{
					return (SgRepositoryModel)mDBSourceComboBox.SelectedItem;
				}
				else
				{
					return null;
				}
			}
		}

		#endregion

		/// <summary>The task's own XML, shown as "(actual)" in its file box.</summary>
		private static string Loaded(string aXml, DxTextBox aFileTextBox)
		{
			// Example: null, "" or "  " return "" and leave the box as it was; any other text is
			// returned unchanged after the box is set.
			if (aXml == null || aXml.Trim() == "")
				return "";
			aFileTextBox.Text = "(actual)";
			return aXml;
		}

		public void LoadInfo(SgTaskModel aTaskModel)
		{
			if(aTaskModel is SgETLTaskModel)
			{
				// The repository selection changes only if the model from the manager matches an
				// item already listed.
				this.mDBSourceComboBox.SelectedItem = ((SgMainModel)SgClApplication.Application.MainModel).RepositoryModelManager.GetModelByID(((SgETLTaskModel)aTaskModel).SourceRepositoryID);
				// The task keeps its transformation and filter unless other files are chosen.
				this.mLoadedTransformationXML = Loaded(((SgETLTaskModel)aTaskModel).TransformationXML, this.mTransformationTextBox);
				this.mLoadedFilterXML = Loaded(((SgETLTaskModel)aTaskModel).FilterXML, this.mFilterTextBox);
			}        
		}

	}
}
