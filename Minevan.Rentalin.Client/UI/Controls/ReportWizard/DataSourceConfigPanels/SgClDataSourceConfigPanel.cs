/*
 * Wizard panel for choosing an existing data source from a combo box or creating a new one, with a
 * read-only description of the current choice. Only data sources whose CubeID is 0 are listed, and
 * the first is selected when any exist. The new-source button carries a permission and acts only
 * in the enterprise edition: it runs the data-source wizard, sends the result to the server as an
 * insert action, and adds and selects the model built from the reply. Each selection change
 * rewrites the description, and DataSourceID reports the selected source's ID, or 0 for an empty
 * list.
 */
using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Controls.Permissions;
using Minevan.Rentalin.Client.Managers;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;

namespace Minevan.Rentalin.Client.UI.Controls.ReportWizard.DataSourceConfigPanels
{
	public class SgClDataSourceConfigPanel : DxPanel
	{

		#region Declaration of attributes

		protected DxLabel mDataSourceLabel;
		protected DxComboBox mDataSourceComboBox;
		protected SgClPButton mNewDataSourceButton;

		protected DxPanel mHeaderPanel;
		
		protected DxGroupBox mDescriptionGroupBox;
		protected DxTextArea mDescriptionTextArea;

		#endregion

		public SgClDataSourceConfigPanel(DxForm aContainerForm) : base(aContainerForm)
		{
			Initialize();
		}

		public SgClDataSourceConfigPanel(DxForm aContainerForm, SgDataSourceModel aModel) : base(aContainerForm)
		{
			Initialize();

			// A null model keeps the default first-item selection. Otherwise the matching entry is
			// found by Equals, so the combo selects its own instance rather than the passed one,
			// and a model not in the list, such as one with a nonzero CubeID, leaves the default.
			if (aModel != null)
			{
				object lDataSource = null;

				foreach (SgDataSourceModel lDataSourceFromList in mDataSourceComboBox.Items)
				{
					if (aModel.Equals(lDataSourceFromList))
					{
						lDataSource = lDataSourceFromList;
						break;
					}
				}

				if (lDataSource !=  null)
				{
					mDataSourceComboBox.SelectedItem = lDataSource;
				}
			}
		}

		protected void Initialize()
		{
			mHeaderPanel = new DxPanel(base.ContainerForm);
			mHeaderPanel.Dock = DockStyle.Fill;

			mDataSourceLabel = new DxLabel(base.ContainerForm);
			mDataSourceLabel.Top = 8;
			mDataSourceLabel.Left = 8;
			mDataSourceLabel.Text = "Fuente de datos:";
			mHeaderPanel.Controls.Add(mDataSourceLabel);

			// Created before the combo box because selecting index 0 below raises
			// SelectedValueChanged, whose handler writes to this text area.
			mDescriptionTextArea = new DxTextArea(mContainerForm);
			mDescriptionTextArea.ScrollBars = ScrollBars.Vertical;

			mDataSourceComboBox = new DxComboBox(base.ContainerForm);
			mDataSourceComboBox.Top = mDataSourceLabel.Top - 2;
			mDataSourceComboBox.Left = 125;
			mDataSourceComboBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left |  AnchorStyles.Right);
			// The box starts at 125 pixels and leaves a 12-pixel right margin; the right anchor
			// then stretches it with the panel.
			mDataSourceComboBox.Width = base.Width - 137;
			mDataSourceComboBox.Name = "Fuente de datos";
			mDataSourceComboBox.Mandatory = true;
			mDataSourceComboBox.SelectedValueChanged += new EventHandler(ProcessSelectedValueChanged);

			IList lDataSourceModels =  SgMainModel.MainModel.DataSourceModelManager.GetModels();
			int lCount = lDataSourceModels.Count;

			SgDataSourceModel lDataSourceModel;
			bool lHasAddedCubes = false;

			for (int i = 0; i < lCount; i++)
			{
				lDataSourceModel = (SgDataSourceModel) lDataSourceModels[i];

				// Only sources with a CubeID of 0 are offered; the rest are skipped.
				if (lDataSourceModel.CubeID == 0)
				{
					mDataSourceComboBox.Items.Add(lDataSourceModel);
					// Set whenever an entry is listed, so SelectedIndex 0 is only assigned to a
					// non-empty list, where it is valid.
					lHasAddedCubes = true;
				}
			}

			if (lHasAddedCubes)
			{
				mDataSourceComboBox.SelectedIndex = 0;
			}

			mHeaderPanel.Controls.Add(mDataSourceComboBox);

			mNewDataSourceButton = new SgClPButton(base.ContainerForm);
			mNewDataSourceButton.Top = mDataSourceComboBox.Top + mDataSourceComboBox.Height + 10;
			mNewDataSourceButton.Width = 125;
			mNewDataSourceButton.Left = 125;
			mNewDataSourceButton.Text = "Nueva fuente de datos";
			mNewDataSourceButton.Click += new EventHandler(ProcessNewDataSource);
			mNewDataSourceButton.Permission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.DataSourceNew);
			// Called after Permission is assigned, so the check works against the data-source
			// creation permission just looked up.
			mNewDataSourceButton.VerifyPermission();
			mHeaderPanel.Controls.Add(mNewDataSourceButton);

			base.Controls.Add(mHeaderPanel);

			mDescriptionGroupBox = new DxGroupBox(mContainerForm);
			mDescriptionGroupBox.Text = "Descripción";
			mDescriptionGroupBox.Dock = DockStyle.Bottom;

			mDescriptionTextArea.Dock = DockStyle.Fill;

			mDescriptionGroupBox.Controls.Add(mDescriptionTextArea);
			mDescriptionTextArea.KeyPress += new KeyPressEventHandler(DescriptionKeyPress);

			Controls.Add(mDescriptionGroupBox);

			// The header height follows the button, which follows the combo. With a 21-pixel combo
			// at top 6 and a 23-pixel button, the button sits at 6 + 21 + 10 = 37 and the header
			// gets 37 + 23 + 15 = 75 pixels.
			mHeaderPanel.Height = mNewDataSourceButton.Top + mNewDataSourceButton.Height + 15;
		}

		protected void ProcessNewDataSource(object aSender, EventArgs aEventArgs)
		{
			// Outside the enterprise edition the click does nothing.
			if (SgClApplication.Application.Edition != SgEdition.ENTERPRISE)
			{
				return;
			}

			SgClDataSourceWizardForm lDataSourceWizardForm = new SgClDataSourceWizardForm(true, 0);
			lDataSourceWizardForm.ShowDialog();

			if (!lDataSourceWizardForm.OkPressed)
			{
				return;
			}

			SgDataSourceModel lDataSourceModel = new SgDataSourceModel(0);
			// One timestamp feeds both the creation and last-change fields, so they match exactly.
			DateTime lNow = System.DateTime.Now;

			lDataSourceModel.DbType											= lDataSourceWizardForm.WizardControl.DataSourceParametersWizardPage.DbType;
			lDataSourceModel.DbDbms											= lDataSourceWizardForm.WizardControl.DataSourceParametersWizardPage.DbDbms;
			lDataSourceModel.Name											= lDataSourceWizardForm.WizardControl.DataSourceParametersWizardPage.DataSourceName;
			lDataSourceModel.DbName											= lDataSourceWizardForm.WizardControl.DataSourceParametersWizardPage.DbName;
			lDataSourceModel.DbUserName										= lDataSourceWizardForm.WizardControl.DataSourceParametersWizardPage.DbUserName;
			lDataSourceModel.DbUserPassword									= lDataSourceWizardForm.WizardControl.DataSourceParametersWizardPage.DbUserPassword;
			lDataSourceModel.DbPassword										= lDataSourceWizardForm.WizardControl.DataSourceParametersWizardPage.DbPassword;
			lDataSourceModel.DbIPAddress									= lDataSourceWizardForm.WizardControl.DataSourceParametersWizardPage.DbIPAddress;
			lDataSourceModel.DbPort											= lDataSourceWizardForm.WizardControl.DataSourceParametersWizardPage.DbPort;
			lDataSourceModel.CsCommandText									= lDataSourceWizardForm.WizardControl.DataSourceParametersWizardPage.CsCommandText;
			lDataSourceModel.CsDataMember									= lDataSourceWizardForm.WizardControl.DataSourceParametersWizardPage.CsDataMember;
			lDataSourceModel.CsConnectionString								= lDataSourceWizardForm.WizardControl.DataSourceParametersWizardPage.CsConnectionString;
			lDataSourceModel.CsProvider										= lDataSourceWizardForm.WizardControl.DataSourceParametersWizardPage.CsProvider;
			lDataSourceModel.CsIsUseConnectionString						= lDataSourceWizardForm.WizardControl.DataSourceParametersWizardPage.CsIsUseConnectionString;
			lDataSourceModel.CsIsWinAuth									= lDataSourceWizardForm.WizardControl.DataSourceParametersWizardPage.CsIsWinAuth;
			lDataSourceModel.CreationDate									= SgDateTimeTools.ToIntDate(lNow);
			lDataSourceModel.CreationTime									= SgDateTimeTools.ToIntTime(lNow);
			lDataSourceModel.LastChangeDate									= SgDateTimeTools.ToIntDate(lNow);
			lDataSourceModel.LastChangeTime									= SgDateTimeTools.ToIntTime(lNow);
			lDataSourceModel.CreationUserID									= SgClApplication.Application.SessionModel.UserID;
			// The new source is filed under the folder picked on the wizard's directory page.
			SgFolderModel lSelectedFolderModel								= lDataSourceWizardForm.WizardControl.DataSourceDirectoryWizardPage.SelectedFolder;
			lDataSourceModel.FolderID										= lSelectedFolderModel.ID;
			
			// The insert goes to the server, and the model is rebuilt from the returned document's
			// root element. The combo therefore holds the server's version of the record rather
			// than the local object created with ID 0.
			XmlDocument lNewDataSourceXmlDocument							= SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.RENTALIN_DATASOURCE_INSERT, lDataSourceModel, true);
			lDataSourceModel												= new SgDataSourceModel(lNewDataSourceXmlDocument.DocumentElement, null);

			mDataSourceComboBox.Items.Add(lDataSourceModel);
			// Selecting the new entry raises SelectedValueChanged, which shows its name and
			// description.
			mDataSourceComboBox.SelectedItem = lDataSourceModel;
		}

		public int DataSourceID
		{
			get
			{
				int lDataSourceID = 0;
				// Returns 0 for an empty list; with items it reads the selected model's ID.
				if (mDataSourceComboBox.Items.Count > 0)
				{
					lDataSourceID = ((SgDataSourceModel)mDataSourceComboBox.SelectedItem).ID;
				}
				return lDataSourceID;
			}
		}

		public DxComboBox DataSourceComboBox
		{
			get
			{
				return mDataSourceComboBox;
			}
		}

		
		private void ProcessSelectedValueChanged(object sender, EventArgs e)
		{
			// Any empty or non-model selection blanks the description; otherwise name and
			// description go on separate lines.
			if ((mDataSourceComboBox.SelectedItem != null) &&
				(mDataSourceComboBox.SelectedItem is SgDataSourceModel))
			{
				SgDataSourceModel lDataSourceModel = (SgDataSourceModel)mDataSourceComboBox.SelectedItem;
				mDescriptionTextArea.Text = lDataSourceModel.Name + "\r\n" + lDataSourceModel.Description;
			}
			else
			{
				mDescriptionTextArea.Text = "";
			}
		}

		/// <summary>
		/// Swallowing typed characters keeps the description from being changed by typing.
		/// </summary>
		private void DescriptionKeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = true;
		}
	}
}
