/*
 * Builds the common search options: a search-scope choice, a creator filter and a time filter. It
 * moves those choices between the controls, DxSearchParameters and the application's
 * SettingsManager. InitControl lays out the controls and restores saved choices from
 * SettingsManager, and ReloadOptions repeats that restore for LoadParameters. AddParameters turns
 * the current selections into search parameters by matching the combo boxes' display texts.
 * SaveParameters runs AddParameters on a fresh SgSearchParameters and stores the results as
 * strings under SearchIn, SearchCreatedBy, SearchTimeType and SearchTimeValue, and the time-kind
 * combo box decides whether the time range combo box is enabled.
 */
using System.Collections;
using System.Collections.Generic;

using System.Windows.Forms;
using Minevan.Core.Data;
using Minevan.Core.App;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Forms;

namespace Minevan.Rentalin.Client.UI.Controls.Search
{
	public class SgClSearchCommonOptionsTabPage : DxAbstractModelSearchTabPage
	{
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
		/// Title is assigned before InitControl runs. Because InitControl is virtual, a subclass
		/// override executes here, before that subclass's own constructor body has run.
		/// </summary>
		public SgClSearchCommonOptionsTabPage(string aTitle, DxIDETabControl aTabControl) : base(aTabControl)
		{
			Title = aTitle;
			InitControl();
		}
		
		// Initialize Child Controls
		protected virtual void InitControl()
		{
			// Docked at the top with a fixed height of 130 pixels; the option rows below are
			// placed with absolute coordinates inside that height.
			this.Height = 130;
			this.Dock = DockStyle.Top;

			//////////////////////////////////////////////////////////////////////////
			// mDefaultOptionsPanel

			mDefaultOptionsPanel = new DxPanel(this.ContainerForm);
			// The panel fills the page, and every option control is added to the panel rather than
			// directly to the page.
			mDefaultOptionsPanel.Dock = DockStyle.Fill;
		    

		    // Buscar en:
			mSearchInLabel = new DxLabel(ContainerForm);
			mSearchInLabel.AutoSize = true;
            mSearchInLabel.Left = 8;
			mSearchInLabel.Top = 12;
			mSearchInLabel.Text = "Buscar en:";
			mDefaultOptionsPanel.Controls.Add(mSearchInLabel);

			// Combobox Buscar en:
			mSearchInComboBox = new DxComboBox(ContainerForm);
			// Each row puts its label at Left 8 and its combo box at Left 115, with the combo box
			// 2 pixels above the label's Top so the two line up; here label Top 12 gives combo Top
			// 10.
			mSearchInComboBox.Left = 115; 
			mSearchInComboBox.Width = 330;
			mSearchInComboBox.Top = mSearchInLabel.Top - 2;
			mSearchInComboBox.Items.Add("Nombre");
			mSearchInComboBox.Items.Add("Nombre y descripción");
            mSearchInComboBox.Items.Add("Nombre, descripción y carpeta");


            // A saved SearchIn value is the display text of an item, as written by SaveParameters,
            // so it is matched against the items by equality; with no saved value, index 1,
            // "Nombre y descripción", is the default.
            if (SgClApplication.Application.SettingsManager.ContainsKey("SearchIn"))
            {
                mSearchInComboBox.SelectedItem = SgClApplication.Application.SettingsManager["SearchIn"];
            }
            else
            {
                mSearchInComboBox.SelectedIndex = 1;
            }
            mDefaultOptionsPanel.Controls.Add(mSearchInComboBox);



            //Label Creado por:
            mUserLabel = new DxLabel(ContainerForm);
            mUserLabel.AutoSize = true;
            mUserLabel.Left = 8;
            // Each later row starts 12 pixels below the previous combo box: with the first combo
            // at Top 10 and, for example, Height 21, this label sits at Top 43.
            mUserLabel.Top = mSearchInComboBox.Top + mSearchInComboBox.Height + 12;
            mUserLabel.Text = "Creado por:";
            mDefaultOptionsPanel.Controls.Add(mUserLabel);

            // Combobox Creado por:
            mUserComboBox = new DxComboBox(ContainerForm);
            mUserComboBox.Left = 115;
            mUserComboBox.Width = 330;
            mUserComboBox.Top = mUserLabel.Top - 2;
            mDefaultOptionsPanel.Controls.Add(mUserComboBox);
            // PopulateUsers must run before the saved creator is looked up, because the lookup
            // scans the items it adds; it also leaves index 0, the placeholder, selected.
            PopulateUsers();

            if (SgClApplication.Application.SettingsManager.ContainsKey("SearchCreatedBy"))
            {
                // SearchCreatedBy holds a user ID written by SaveParameters, and int.Parse throws
                // FormatException if the stored text is not an integer. When no item has that ID,
                // for example because the user is now Deleted and was filtered out, the
                // placeholder at index 0 stays selected.
                int selectedUserId = int.Parse(SgClApplication.Application.SettingsManager["SearchCreatedBy"]);

                for (int i = 0; i < mUserComboBox.Items.Count; i++)
                {
                    // The cast holds because PopulateUsers adds only SgUserModel items.
                    SgUserModel currentUser = (SgUserModel)mUserComboBox.Items[i];
                    if (currentUser.ID == selectedUserId) {
                        mUserComboBox.SelectedIndex = i;
                        break;
                    }
                }
            }

            //Label Tiempo
            mTimeLabel = new DxLabel(ContainerForm);
            mTimeLabel.Left = 8;
            mTimeLabel.Top = mUserComboBox.Top + mUserComboBox.Height + 12;
            mTimeLabel.Text = "Tiempo:";
            mDefaultOptionsPanel.Controls.Add(mTimeLabel);

            // Combobox Tiempo:
            mTimeKindComboBox = new DxComboBox(ContainerForm);
            mTimeKindComboBox.Left = 115;
            mTimeKindComboBox.Width = 100;
            mTimeKindComboBox.Top = mTimeLabel.Top - 2;
            mTimeKindComboBox.Items.Add("Ignorar");
            mTimeKindComboBox.Items.Add("Creación");
            mTimeKindComboBox.Items.Add("Modificación");
            // Index 0 is selected before the handler is attached, so this initial choice does not
            // run ProcesTimeKindComboBox_SelectedIndexChanged.
            mTimeKindComboBox.SelectedIndex = 0;
            // The handler reads and writes mTimeComboBox, which is created below, so the
            // SearchTimeType restore that can trigger the handler comes after mTimeComboBox
            // exists.
            mTimeKindComboBox.SelectedIndexChanged += new System.EventHandler(this.ProcesTimeKindComboBox_SelectedIndexChanged);
            mDefaultOptionsPanel.Controls.Add(mTimeKindComboBox);

            mTimeComboBox = new DxComboBox(ContainerForm);
            mTimeComboBox.Left = mTimeKindComboBox.Left + mTimeKindComboBox.Width + 10;
            mTimeComboBox.Top = mTimeKindComboBox.Top;
            // Starts disabled to match the initial "Ignorar" kind; the kind handler enables it
            // once another kind is chosen.
            mTimeComboBox.Enabled = false;
            mTimeComboBox.Items.Add("Cualquier tiempo");
            mTimeComboBox.Items.Add("Hoy");
            mTimeComboBox.Items.Add("Ayer");
            mTimeComboBox.Items.Add("Los ultimos 7 dias");
            mTimeComboBox.Items.Add("Este mes");
            mTimeComboBox.Items.Add("El mes pasado");
            mTimeComboBox.SelectedIndex = 0;
            mTimeComboBox.Width= 220;

            // SearchTimeValue holds an enum member name produced by ToString in SaveParameters,
            // and Enum.Parse throws ArgumentException for a name that is not a member. The switch
            // maps each member to the item position that AddParameters maps back; for example,
            // "ThisMonthValue" selects index 4, "Este mes".
            if (SgClApplication.Application.SettingsManager.ContainsKey("SearchTimeValue"))
            {
                DxSearchParameters.DxSearchItemUpdateTimeOptions value =Minevan.Core.Data.DxSearchParameters.DxSearchItemUpdateTimeOptions.NoTimeValue;
                value = (DxSearchParameters.DxSearchItemUpdateTimeOptions)System.Enum.Parse(typeof(DxSearchParameters.DxSearchItemUpdateTimeOptions), SgClApplication.Application.SettingsManager["SearchTimeValue"]);
                switch (value)
                {
                    case Minevan.Core.Data.DxSearchParameters.DxSearchItemUpdateTimeOptions.TodayValue:
                        mTimeComboBox.SelectedIndex = 1;
                        break;
                    case Minevan.Core.Data.DxSearchParameters.DxSearchItemUpdateTimeOptions.YesterdayValue:
                        mTimeComboBox.SelectedIndex = 2;
                        break;
                    case Minevan.Core.Data.DxSearchParameters.DxSearchItemUpdateTimeOptions.LastSevenDaysValue:
                        mTimeComboBox.SelectedIndex = 3;
                        break;
                    case Minevan.Core.Data.DxSearchParameters.DxSearchItemUpdateTimeOptions.ThisMonthValue:
                        mTimeComboBox.SelectedIndex = 4;
                        break;
                    case Minevan.Core.Data.DxSearchParameters.DxSearchItemUpdateTimeOptions.PassedMonthValue:
                        mTimeComboBox.SelectedIndex = 5;
                        break;
                    case Minevan.Core.Data.DxSearchParameters.DxSearchItemUpdateTimeOptions.NoTimeValue:
                        mTimeComboBox.SelectedIndex = 0;
                        break;
                }
            }

            // The time value is restored before the kind. Setting the kind to 1 or 2 here fires
            // the kind handler, which enables mTimeComboBox without changing its restored
            // selection.
            if (SgClApplication.Application.SettingsManager.ContainsKey("SearchTimeType"))
            {
                DxSearchParameters.DxSearchItemUpdateType type = Minevan.Core.Data.DxSearchParameters.DxSearchItemUpdateType.NoType;
                type = (DxSearchParameters.DxSearchItemUpdateType)System.Enum.Parse(typeof(DxSearchParameters.DxSearchItemUpdateType), SgClApplication.Application.SettingsManager["SearchTimeType"]);
                switch (type)
                {
                    case Minevan.Core.Data.DxSearchParameters.DxSearchItemUpdateType.CreationType:
                        mTimeKindComboBox.SelectedIndex = 1;
                        break;
                    case Minevan.Core.Data.DxSearchParameters.DxSearchItemUpdateType.ModificationType:
                        mTimeKindComboBox.SelectedIndex = 2;
                        break;
                    case Minevan.Core.Data.DxSearchParameters.DxSearchItemUpdateType.NoType:
                        mTimeKindComboBox.SelectedIndex = 0;
                        break;

                }
                
            }
            
			
			mDefaultOptionsPanel.Controls.Add(mTimeComboBox);
			
            this.Controls.Add(mDefaultOptionsPanel);
        
		}

		/// <summary>
		/// SearchCriteria is the selected scope text itself. The time kind and range are mapped
		/// back from display text, so these case labels must stay identical to the items added in
		/// InitControl. Any other text, such as "Ignorar" or "Cualquier tiempo", falls to NoType
		/// and NoTimeValue.
		/// </summary>
		public override void AddParameters(DxSearchParameters aSearchParameters)
		{
			aSearchParameters.SearchWords = "";
			aSearchParameters.SearchCriteria = (string)mSearchInComboBox.SelectedItem;
			// PopulateUsers selects index 0, so an item is selected once InitControl has run; if
			// SelectedItem were null, reading usr.ID would throw NullReferenceException. Choosing
			// the placeholder sends the ID it was built with.
			SgUserModel usr = (SgUserModel)mUserComboBox.SelectedItem;
			aSearchParameters.UserId = usr.ID;
            switch (mTimeKindComboBox.SelectedItem as string)
            {
                case "Creación":
                    aSearchParameters.UpdateType = DxSearchParameters.DxSearchItemUpdateType.CreationType;
                    break;
                case "Modificación":
                    aSearchParameters.UpdateType = DxSearchParameters.DxSearchItemUpdateType.ModificationType;
                    break;
                default:
                    aSearchParameters.UpdateType = DxSearchParameters.DxSearchItemUpdateType.NoType;
                    break;
            }
            switch (mTimeComboBox.SelectedItem as string)
            {
                case "Hoy":
                    aSearchParameters.UpdateTimeOptions = DxSearchParameters.DxSearchItemUpdateTimeOptions.TodayValue;
                    break;
                case "Ayer":
                    aSearchParameters.UpdateTimeOptions = DxSearchParameters.DxSearchItemUpdateTimeOptions.YesterdayValue;
                    break;
                case "Los ultimos 7 dias":
                    aSearchParameters.UpdateTimeOptions = DxSearchParameters.DxSearchItemUpdateTimeOptions.LastSevenDaysValue;
                    break;
                case "Este mes":
                    aSearchParameters.UpdateTimeOptions = DxSearchParameters.DxSearchItemUpdateTimeOptions.ThisMonthValue;
                    break;
                case "El mes pasado":
                    aSearchParameters.UpdateTimeOptions = DxSearchParameters.DxSearchItemUpdateTimeOptions.PassedMonthValue;
                    break;
                default:
                    aSearchParameters.UpdateTimeOptions = DxSearchParameters.DxSearchItemUpdateTimeOptions.NoTimeValue;
                    break;
            }

		}

        /// <summary>
        /// Puts a placeholder user labelled "Ignorar" first, then every user from the main model's
        /// UserModelManager whose state is not Deleted, and selects the placeholder. The
        /// placeholder is constructed in memory with the argument 0. The foreach casts each
        /// returned model to SgUserModel, so any other type in the list throws
        /// InvalidCastException.
        /// </summary>
        protected void PopulateUsers()
        {
            SgUserModel defUser = new SgUserModel(0);
            defUser.FirstName = "Ignorar";
            defUser.LastName = "";
            defUser.UserRoleID = 1;
            defUser.Password = "";
            defUser.UserState = SgUserState.Active;
            mUserComboBox.Items.Add(defUser);
            IList users = MainModel.UserModelManager.GetModels();
            foreach (SgUserModel user in users)
            {
                if (user.UserState != SgUserState.Deleted)
                {
                    mUserComboBox.Items.Add(user);
                }
            }
            mUserComboBox.SelectedIndex = 0;
        }
		/// <summary>
		/// Leaves every control unchanged; saved choices come back only through LoadParameters.
		/// </summary>
		public override void Reset()
		{
		}


        /// <summary>
        /// Choosing "Ignorar" (index 0) resets the range to "Cualquier tiempo" and disables it, so
        /// AddParameters then sends NoType with NoTimeValue. Any other kind enables the range and
        /// keeps its current selection.
        /// </summary>
        private void ProcesTimeKindComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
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
        /// Casts the application's main model on each access; an object that is not an SgMainModel
        /// raises InvalidCastException.
        /// </summary>
        protected SgMainModel MainModel
        {
            get { return (SgMainModel)SgClApplication.Application.MainModel; }
        }


        /// <summary>
        /// Repeats the restore steps of InitControl against the existing controls, without
        /// rebuilding them or repopulating users, and the same parse exceptions apply. When no
        /// saved user ID matches, the current selection is kept rather than reset to the
        /// placeholder.
        /// </summary>
        private void ReloadOptions()
        {

            if (SgClApplication.Application.SettingsManager.ContainsKey("SearchIn"))
            {
                mSearchInComboBox.SelectedItem = SgClApplication.Application.SettingsManager["SearchIn"];
            }
            else
            {
                mSearchInComboBox.SelectedIndex = 1;
            }

            if (SgClApplication.Application.SettingsManager.ContainsKey("SearchCreatedBy"))
            {
                int selectedUserId = int.Parse(SgClApplication.Application.SettingsManager["SearchCreatedBy"]);

                for (int i = 0; i < mUserComboBox.Items.Count; i++)
                {
                    SgUserModel currentUser = (SgUserModel)mUserComboBox.Items[i];
                    if (currentUser.ID == selectedUserId)
                    {
                        mUserComboBox.SelectedIndex = i;
                        break;
                    }
                }
            }
            if (SgClApplication.Application.SettingsManager.ContainsKey("SearchTimeValue"))
            {
                DxSearchParameters.DxSearchItemUpdateTimeOptions value = Minevan.Core.Data.DxSearchParameters.DxSearchItemUpdateTimeOptions.NoTimeValue;
                value = (DxSearchParameters.DxSearchItemUpdateTimeOptions)System.Enum.Parse(typeof(DxSearchParameters.DxSearchItemUpdateTimeOptions), SgClApplication.Application.SettingsManager["SearchTimeValue"]);
                switch (value)
                {
                    case Minevan.Core.Data.DxSearchParameters.DxSearchItemUpdateTimeOptions.TodayValue:
                        mTimeComboBox.SelectedIndex = 1;
                        break;
                    case Minevan.Core.Data.DxSearchParameters.DxSearchItemUpdateTimeOptions.YesterdayValue:
                        mTimeComboBox.SelectedIndex = 2;
                        break;
                    case Minevan.Core.Data.DxSearchParameters.DxSearchItemUpdateTimeOptions.LastSevenDaysValue:
                        mTimeComboBox.SelectedIndex = 3;
                        break;
                    case Minevan.Core.Data.DxSearchParameters.DxSearchItemUpdateTimeOptions.ThisMonthValue:
                        mTimeComboBox.SelectedIndex = 4;
                        break;
                    case Minevan.Core.Data.DxSearchParameters.DxSearchItemUpdateTimeOptions.PassedMonthValue:
                        mTimeComboBox.SelectedIndex = 5;
                        break;
                    case Minevan.Core.Data.DxSearchParameters.DxSearchItemUpdateTimeOptions.NoTimeValue:
                        mTimeComboBox.SelectedIndex = 0;
                        break;
                }
            }

            // If the saved kind is NoType while the kind combo sits at 1 or 2, the change fires
            // the kind handler, which resets the range restored just above to index 0 and disables
            // it.
            if (SgClApplication.Application.SettingsManager.ContainsKey("SearchTimeType"))
            {
                DxSearchParameters.DxSearchItemUpdateType type = Minevan.Core.Data.DxSearchParameters.DxSearchItemUpdateType.NoType;
                type = (DxSearchParameters.DxSearchItemUpdateType)System.Enum.Parse(typeof(DxSearchParameters.DxSearchItemUpdateType), SgClApplication.Application.SettingsManager["SearchTimeType"]);
                switch (type)
                {
                    case Minevan.Core.Data.DxSearchParameters.DxSearchItemUpdateType.CreationType:
                        mTimeKindComboBox.SelectedIndex = 1;
                        break;
                    case Minevan.Core.Data.DxSearchParameters.DxSearchItemUpdateType.ModificationType:
                        mTimeKindComboBox.SelectedIndex = 2;
                        break;
                    case Minevan.Core.Data.DxSearchParameters.DxSearchItemUpdateType.NoType:
                        mTimeKindComboBox.SelectedIndex = 0;
                        break;

                }

            }
        }

        /// <summary>
        /// A fresh SgSearchParameters, built with the session user's ID, receives the current
        /// selections through AddParameters, so saving and searching share one mapping. Each value
        /// goes to the application-wide SettingsManager as a string: the scope text, the user ID in
        /// decimal and the enum member names, such as "CreationType" and "TodayValue".
        /// </summary>
        public override void SaveParameters(DxSettingsManager aSettingsManager)
        {
            //Save search options

            DxSearchParameters searchParameters = new SgSearchParameters(SgClApplication.Application.SessionModel.UserID);
            AddParameters(searchParameters);
            SgClApplication.Application.SettingsManager["SearchIn"] = searchParameters.SearchCriteria;
            SgClApplication.Application.SettingsManager["SearchCreatedBy"] = searchParameters.UserId.ToString();
            SgClApplication.Application.SettingsManager["SearchTimeType"] = searchParameters.UpdateType.ToString();
            SgClApplication.Application.SettingsManager["SearchTimeValue"] = searchParameters.UpdateTimeOptions.ToString();

        }

        /// <summary>
        /// Loading rereads the application SettingsManager through ReloadOptions; aSettingsManager
        /// is not consulted.
        /// </summary>
        public override void LoadParameters(DxSettingsManager aSettingsManager)
        {
            ReloadOptions();
        }
        


	}
}
