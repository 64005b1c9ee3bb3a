/*
 * Builds a search options page with three rows (search scope, creating user and a time filter) and
 * turns the chosen entries into a DxSearchParameters object. The constructor stores the descriptor
 * and title. InitControl then lays out the controls and fills the user list from the application's
 * main model through PopulateUsers. AddParameters reads each selection by its displayed text, so
 * the item strings added in InitControl and the switch cases must stay identical. A handler keeps
 * the time range list disabled and on its first entry whenever the time kind is on its first
 * entry, and Reset puts the scope, time kind and user lists back to their first entries.
 */
using System;
using System.Collections.Generic;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.UI.Controls.Base.Search;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Core.App;

namespace Minevan.Rentalin.Client.UI.Controls.Search
{
    public class SgClCommonModelSearchTabPage : DxAbstractModelSearchTabPage
    {
        protected SgModelSearchUIDescriptor mSearchUIDescriptor;
        /// <summary>
        /// Panel filling the page that holds every option control; only this panel is added to the
        /// page's own Controls.
        /// </summary>
        protected DxPanel mDefaultOptionsPanel;
        protected DxLabel mSearchWordsLabel;
        protected DxTextBox mSearchWordsTextBox;
        protected DxLabel mSearchInLabel;
        protected DxComboBox mSearchInComboBox;
        protected DxLabel mUserLabel;
        protected DxComboBox mUserComboBox;
        protected DxLabel mTimeLabel;
        protected DxComboBox mTimeComboBox;
        protected DxComboBox mTimeKindComboBox;

        /// <summary>
        /// InitControl is virtual and is called here, so an override runs before any derived
        /// constructor body and cannot rely on fields that body sets.
        /// </summary>
        public SgClCommonModelSearchTabPage(SgModelSearchUIDescriptor aSearchUIDescriptor, String aTitle, DxIDETabControl aTabControl)
            : base(aTabControl)
        {
            mSearchUIDescriptor = aSearchUIDescriptor;
            Title = aTitle;
            InitControl();
        }

        /// <summary>
        /// Rows go top to bottom: labels sit at Left 8, and inputs sit at Left 115 and 2 pixels
        /// above their label. Each row's Top is the previous input's Top plus its Height plus 12;
        /// for example, a search combo at Top 10 with Height 21 puts the user label at 43.
        /// </summary>
        protected virtual void InitControl()
        {
            this.Height = 130;
            this.Dock = System.Windows.Forms.DockStyle.Fill;

            mDefaultOptionsPanel = new DxPanel(ContainerForm);
            mDefaultOptionsPanel.Dock = System.Windows.Forms.DockStyle.Fill;

            mSearchInLabel = new DxLabel(ContainerForm);
            mSearchInLabel.AutoSize = true;
            mSearchInLabel.Left = 8;
            mSearchInLabel.Top = 12;
            mSearchInLabel.Text = "Buscar en:";
            mDefaultOptionsPanel.Controls.Add(mSearchInLabel);

            mSearchInComboBox = new DxComboBox(ContainerForm);
            mSearchInComboBox.Left = 115;
            mSearchInComboBox.Width = 330;
            mSearchInComboBox.Top = mSearchInLabel.Top - 2;
            mSearchInComboBox.Items.Add("Nombre");
            mSearchInComboBox.Items.Add("Nombre y descripción");
            mSearchInComboBox.Items.Add("Nombre, descripción y carpeta");
            // Index 1, name and description, is the starting scope.
            mSearchInComboBox.SelectedIndex = 1;
            mDefaultOptionsPanel.Controls.Add(mSearchInComboBox);

            mUserLabel = new DxLabel(ContainerForm);
            mUserLabel.AutoSize = true;
            mUserLabel.Left = 8;
            mUserLabel.Top = mSearchInComboBox.Top + mSearchInComboBox.Height + 12;
            mUserLabel.Text = "Creado por:";
            mDefaultOptionsPanel.Controls.Add(mUserLabel);

            mUserComboBox = new DxComboBox(ContainerForm);
            mUserComboBox.Left = 115;
            mUserComboBox.Width = 330;
            mUserComboBox.Top = mUserLabel.Top - 2;
            mDefaultOptionsPanel.Controls.Add(mUserComboBox);

            // Called only after mUserComboBox exists, because PopulateUsers adds items to it and
            // selects its first entry.
            PopulateUsers();

            mTimeLabel = new DxLabel(ContainerForm);
            mTimeLabel.Left = 8;
            mTimeLabel.Top = mUserComboBox.Top + mUserComboBox.Height + 12;
            mTimeLabel.Text = "Tiempo:";
            mDefaultOptionsPanel.Controls.Add(mTimeLabel);

            mTimeKindComboBox = new DxComboBox(ContainerForm);
            mTimeKindComboBox.Left = 115;
            mTimeKindComboBox.Width = 100;
            mTimeKindComboBox.Top = mTimeLabel.Top - 2;
            mTimeKindComboBox.Items.Add("Ignorar");
            mTimeKindComboBox.Items.Add("Creación");
            mTimeKindComboBox.Items.Add("Modificación");
            mTimeKindComboBox.SelectedIndex = 0;
            // Attached after the initial SelectedIndex is set, so building the page does not run
            // the handler; mTimeComboBox is disabled explicitly instead.
            mTimeKindComboBox.SelectedIndexChanged += new EventHandler(ProcesTimeKindComboBox_SelectedIndexChanged);
            mDefaultOptionsPanel.Controls.Add(mTimeKindComboBox);

            mTimeComboBox = new DxComboBox(ContainerForm);
            mTimeComboBox.Left = mTimeKindComboBox.Left + mTimeKindComboBox.Width + 10;
            mTimeComboBox.Top = mTimeKindComboBox.Top;
            mTimeComboBox.Enabled = false;
            mTimeComboBox.Items.Add("Cualquier tiempo");
            mTimeComboBox.Items.Add("Hoy");
            mTimeComboBox.Items.Add("Ayer");
            mTimeComboBox.Items.Add("Los ultimos 7 dias");
            mTimeComboBox.Items.Add("Este mes");
            mTimeComboBox.Items.Add("El mes pasado");
            mTimeComboBox.SelectedIndex = 0;
            mTimeComboBox.Width = 220;
            mDefaultOptionsPanel.Controls.Add(mTimeComboBox);

            Controls.Add(mDefaultOptionsPanel);
        }

        /// <summary>
        /// SearchWords is always set to an empty string here. The scope text is passed through as
        /// SearchCriteria, e.g. "Nombre y descripción" with the default selection.
        /// </summary>
        public override void AddParameters(DxSearchParameters aSearchParameters)
        {
            aSearchParameters.SearchWords = "";
            aSearchParameters.SearchCriteria = (String)mSearchInComboBox.SelectedItem;
            // PopulateUsers adds only SgUserModel items, so the cast holds; the placeholder entry
            // yields UserId 0.
            SgUserModel lUserSelected = (SgUserModel)mUserComboBox.SelectedItem;
            aSearchParameters.UserId = lUserSelected.ID;
            // Matching is on display text: "Ignorar", or any text without a case, maps to Null.
            // Likewise any unmatched range, including "Cualquier tiempo", maps to Undefined.
            switch ((String)mTimeKindComboBox.SelectedItem)
            {
                case "Creación":
                    aSearchParameters.UpdateType = DxSearchParameters.DxSearchItemUpdateType.CreationDate;
                    break;
                case "Modificación":
                    aSearchParameters.UpdateType = DxSearchParameters.DxSearchItemUpdateType.ModificationDate;
                    break;
                default:
                    aSearchParameters.UpdateType = DxSearchParameters.DxSearchItemUpdateType.Null;
                    break;
            }
            switch ((String)mTimeComboBox.SelectedItem)
            {
                case "Hoy":
                    aSearchParameters.UpdateTimeOptions = DxSearchParameters.DxSearchItemUpdateTimeOptions.Today;
                    break;
                case "Ayer":
                    aSearchParameters.UpdateTimeOptions = DxSearchParameters.DxSearchItemUpdateTimeOptions.Yesterday;
                    break;
                case "Los ultimos 7 dias":
                    aSearchParameters.UpdateTimeOptions = DxSearchParameters.DxSearchItemUpdateTimeOptions.Last7days;
                    break;
                case "Este mes":
                    aSearchParameters.UpdateTimeOptions = DxSearchParameters.DxSearchItemUpdateTimeOptions.ThisMonth;
                    break;
                case "El mes pasado":
                    aSearchParameters.UpdateTimeOptions = DxSearchParameters.DxSearchItemUpdateTimeOptions.LastMonth;
                    break;
                default:
                    aSearchParameters.UpdateTimeOptions = DxSearchParameters.DxSearchItemUpdateTimeOptions.Undefined;
                    break;
            }
        }

        /// <summary>
        /// Index 0 is a locally built placeholder with ID 0 shown as "Ignorar", which AddParameters
        /// turns into UserId 0.
        /// </summary>
        protected void PopulateUsers()
        {
            SgUserModel lUserSelected = new SgUserModel(0);
            lUserSelected.FirstName = "Ignorar";
            lUserSelected.LastName = "";
            lUserSelected.UserRoleID = 1;
            lUserSelected.Password = "";
            lUserSelected.UserState = SgUserState.NotDeclared;
            mUserComboBox.Items.Add(lUserSelected);
            // The loop casts each item to SgUserModel, so a list holding another type throws
            // InvalidCastException out of the constructor; users in the Deleted state are skipped
            // and all others are listed.
            System.Collections.IList lUsers = MainModel.UserModelManager.GetModels();
            foreach (SgUserModel lUse in lUsers)
            {
                if(lUse.UserState != SgUserState.Deleted){
                    mUserComboBox.Items.Add(lUse);
                }
            }
            mUserComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// The scope goes to index 0 (name only), not to the index 1 chosen in InitControl. When
        /// the time kind index actually changes, the handler also resets and disables the time
        /// range list.
        /// </summary>
        public override void Reset()
        {
            mSearchInComboBox.SelectedIndex = 0;
            mTimeKindComboBox.SelectedIndex = 0;
            mUserComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Casts the application's main model on every access; a main model that is not an
        /// SgMainModel throws InvalidCastException.
        /// </summary>
        protected SgMainModel MainModel
        {
            get
            {
                return (SgMainModel)SgClApplication.Application.MainModel;
            }
        }

        /// <summary>
        /// A time range is selectable only while a creation or modification kind is chosen; going
        /// back to "Ignorar" forces "Cualquier tiempo", so AddParameters sends Undefined.
        /// </summary>
        private void ProcesTimeKindComboBox_SelectedIndexChanged(Object sender, EventArgs e)
        {
            if (mTimeKindComboBox.SelectedIndex == 0)
            {
                mTimeComboBox.SelectedIndex = 0;
                mTimeComboBox.Enabled = false;
            }
            else
            {
                mTimeComboBox.Enabled = true;
            }
        }

        /// <summary>
        /// Nothing is stored or loaded, so each new page starts from the InitControl defaults.
        /// </summary>
        public override void SaveParameters(DxSettingsManager aSettingsManager)
        {
        }

        public override void LoadParameters(DxSettingsManager aSettingsManager)
        {
        }
    }
}
