/*
 * Builds a tab page where the user picks a DBMS in a combo box and edits connection settings in a
 * matching parameter panel. All four panels (Informix, MySQL, PostgreSQL and text) are created up
 * front, but only one is placed on the page at a time. That panel is held in mSelectedPanel, and
 * it is the only panel with Mandatary set to true. The combo box's SelectedIndexChanged handler
 * swaps panels when the user changes the DBMS. The read-only properties pass values through from
 * whichever panel is showing at the moment they are read.
 */
using System.Windows.Forms;
using Minevan.Rentalin.Client.UI.Controls.RepositoryWizard.DbmsParameterPanels;
using Minevan.Rentalin.Common.Data;
using Minevan.Core.UI;

namespace Minevan.Rentalin.Client.UI.Controls.RepositoryProperties
{
    public class SgClRepositoryPropertiesTabPage : DxIDETabPage
    {
        /// <summary>
        /// Source of the initial DBMS type and of the values loaded into the first panel; it must
        /// be set before InitControl runs, which the constructor does.
        /// </summary>
        private SgRepositoryModel mRepositoryModel;
        private DxLabel mServerTypeLabel;
        private DxComboBox mServerTypeComboBox;
        /// <summary>
        /// The panel currently added to Controls, which every public property reads from; it is
        /// always one of the four panel fields below.
        /// </summary>
        private ISgClRepositoryConnectionParameters mSelectedPanel;
        /// <summary>
        /// These panels are built once and reused, so values typed into a panel stay in that
        /// instance when the user switches away and back.
        /// </summary>
        private SgClInformixConnectionParametersPanel mInformixPanel;
        private SgClStandardConnectionParametersPanel mMysqlPanel;
        private SgClPostgresqlConnectionParametersPanel mPostgresqlPanel;
        private SgClTextConnectionParametersPanel mTextPanel;

        public SgClRepositoryPropertiesTabPage(DxIDETabControl aControl, SgRepositoryModel aRepositoryModel)
            : base(aControl)
        {
            mRepositoryModel = aRepositoryModel;
            InitControl();
        }

        private void InitControl()
        {
            Title = "Repositorio";

            mServerTypeLabel = new DxLabel(ContainerForm)
                                   {
                                       Top = 18,
                                       Left = 8,
                                       Text = "DBMS:",
                                       AutoSize = true,
                                   };
            Controls.Add(mServerTypeLabel);

            // Starting at Left 125 with width Width - 137, the box ends 12 pixels short of the
            // page's right edge, and the right anchor keeps that margin as the page resizes.
            mServerTypeComboBox = new DxComboBox(ContainerForm)
                                      {
                                          Top = mServerTypeLabel.Top,
                                          Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right),
                                          Left = 125,
                                          Width = Width - 137,
                                          Mandatory = true,
                                          Name = "DBMS"
                                      };
            // The initial SelectedItem is set before the handler is attached on the next line, so
            // this selection cannot trigger ChangeRepositoryPanel before any panel exists.
            PopulateServerTypeComboBox();
            mServerTypeComboBox.SelectedIndexChanged += new System.EventHandler(ChangeRepositoryPanel);

            Controls.Add(mServerTypeComboBox);

            // The first argument is null for every panel; each panel shares the page's
            // ContainerForm.
            mInformixPanel = new SgClInformixConnectionParametersPanel(null, ContainerForm);
            mMysqlPanel = new SgClStandardConnectionParametersPanel(null, ContainerForm);
            mPostgresqlPanel = new SgClPostgresqlConnectionParametersPanel(null, ContainerForm);
            mTextPanel = new SgClTextConnectionParametersPanel(null, ContainerForm);

            mInformixPanel.PanelType = DxPanelType.Ide;
            mMysqlPanel.PanelType = DxPanelType.Ide;
            mPostgresqlPanel.PanelType = DxPanelType.Ide;
            mTextPanel.PanelType = DxPanelType.Ide;

            // The model's type picks the starting panel, and only that panel gets Mandatary true,
            // so only the visible panel's fields count as required.
            if (mRepositoryModel.Type == SgDataSourceDbDbms.INFORMIX)
            {
                // Only the starting panel is filled from the model; panels reached later through
                // the combo box are not loaded from it here.
                mInformixPanel.LoadInfo(mRepositoryModel);
                mInformixPanel.Mandatary = true;
                mMysqlPanel.Mandatary = false;
                mPostgresqlPanel.Mandatary = false;
                mTextPanel.Mandatary = false;
                mSelectedPanel = mInformixPanel;
            }
            else if (mRepositoryModel.Type == SgDataSourceDbDbms.MYSQL)
            {
                mMysqlPanel.LoadInfo(mRepositoryModel);
                mMysqlPanel.Mandatary = true;
                mInformixPanel.Mandatary = false;
                mPostgresqlPanel.Mandatary = false;
                mTextPanel.Mandatary = false;
                mSelectedPanel = mMysqlPanel;
            }
            else if (mRepositoryModel.Type == SgDataSourceDbDbms.POSTGRESQL)
            {
                mPostgresqlPanel.LoadInfo(mRepositoryModel);
                mPostgresqlPanel.Mandatary = true;
                mInformixPanel.Mandatary = false;
                mMysqlPanel.Mandatary = false;
                mTextPanel.Mandatary = false;
                mSelectedPanel = mPostgresqlPanel;
            }
            else if (mRepositoryModel.Type == SgDataSourceDbDbms.TEXT)
            {
                mTextPanel.LoadInfo(mRepositoryModel);
                mTextPanel.Mandatary = true;
                mPostgresqlPanel.Mandatary = false;
                mInformixPanel.Mandatary = false;
                mMysqlPanel.Mandatary = false;
                mSelectedPanel = mTextPanel;
            }

            (mSelectedPanel as DxPanel).Top = mServerTypeLabel.Top + mServerTypeLabel.Height + 8;
            // The panel sits 8 pixels below the bottom edge of the DBMS label, and
            // ChangeRepositoryPanel uses the same offset so every panel appears in the same spot.
            Controls.Add((mSelectedPanel as DxPanel));

        }

        /// <summary>
        /// Item order sets the list order (PostgreSQL, MySQL, Informix, text). Each call adds all
        /// four items again, so calling it a second time would duplicate every entry.
        /// </summary>
        public void PopulateServerTypeComboBox()
        {
            mServerTypeComboBox.Items.Add(SgDataSourceDbDbms.POSTGRESQL);
            mServerTypeComboBox.Items.Add(SgDataSourceDbDbms.MYSQL);
            mServerTypeComboBox.Items.Add(SgDataSourceDbDbms.INFORMIX);
            mServerTypeComboBox.Items.Add(SgDataSourceDbDbms.TEXT);
            mServerTypeComboBox.SelectedItem = mRepositoryModel.Type;

        }

        /// <summary>
        /// Like the properties below, this returns the value from the panel showing now, so a DBMS
        /// switch changes what all of them return.
        /// </summary>
        public string Server
        {
            get
            {
                return mSelectedPanel.DbIPAddress;
            }
        }

        /// <summary>
        /// Comes from the selected panel's DbDbms, not from the combo box's selected item.
        /// </summary>
        public SgDataSourceDbDbms Type
        {
            get { return mSelectedPanel.DbDbms; }
        }

        public string DbName
        {
            get
            {
                return mSelectedPanel.DbName;
            }
        }

        public string Port
        {
            get
            {
                return mSelectedPanel.DbPort;
            }
        }

        public string UserName
        {
            get
            {
                return mSelectedPanel.DbUserName;
            }
        }

        public string UserPassword
        {
            get
            {
                return mSelectedPanel.DbUserPassword;
            }
        }

        public int TimeOut
        {
            get { return mSelectedPanel.DbTimeout; }
        }

        /// <summary>
        /// Runs on every selection change. Each branch removes the old panel, moves the Mandatary
        /// flag to the new one, positions it and adds it to Controls. Reselecting the same DBMS
        /// removes and re-adds the same panel.
        /// </summary>
        private void ChangeRepositoryPanel(object sender, System.EventArgs e)
        {
            if ((SgDataSourceDbDbms)mServerTypeComboBox.SelectedItem == SgDataSourceDbDbms.INFORMIX)
            {
                // The old panel must be removed while mSelectedPanel still points to it; after the
                // swap on the following lines that reference would be lost and the old panel would
                // stay on the page.
                Controls.Remove((mSelectedPanel as DxPanel));

                mMysqlPanel.Mandatary = false;
                mInformixPanel.Mandatary = true;
                mPostgresqlPanel.Mandatary = false;
                mTextPanel.Mandatary = false;

                mSelectedPanel = mInformixPanel;
                
                (mSelectedPanel as DxPanel).Top = mServerTypeLabel.Top + mServerTypeLabel.Height + 8;
                Controls.Add((mSelectedPanel as DxPanel));

            }
            else if ((SgDataSourceDbDbms)mServerTypeComboBox.SelectedItem == SgDataSourceDbDbms.MYSQL)
            {
                Controls.Remove((mSelectedPanel as DxPanel));

                mMysqlPanel.Mandatary = true;
                mInformixPanel.Mandatary = false;
                mPostgresqlPanel.Mandatary = false;
                mTextPanel.Mandatary = false;

                mSelectedPanel = mMysqlPanel;
                
                (mSelectedPanel as DxPanel).Top = mServerTypeLabel.Top + mServerTypeLabel.Height + 8;
                Controls.Add((mSelectedPanel as DxPanel));
            }
            else if ((SgDataSourceDbDbms)mServerTypeComboBox.SelectedItem == SgDataSourceDbDbms.POSTGRESQL)
            {
                Controls.Remove((mSelectedPanel as DxPanel));

                mMysqlPanel.Mandatary = false;
                mInformixPanel.Mandatary = false;
                mPostgresqlPanel.Mandatary = true;
                mTextPanel.Mandatary = false;

                mSelectedPanel = mPostgresqlPanel;

                (mSelectedPanel as DxPanel).Top = mServerTypeLabel.Top + mServerTypeLabel.Height + 8;
                Controls.Add((mSelectedPanel as DxPanel));
            }
            else if ((SgDataSourceDbDbms)mServerTypeComboBox.SelectedItem == SgDataSourceDbDbms.TEXT)
            {
                Controls.Remove((mSelectedPanel as DxPanel));

                mMysqlPanel.Mandatary = false;
                mInformixPanel.Mandatary = false;
                mPostgresqlPanel.Mandatary = false;
                mTextPanel.Mandatary = true;

                mSelectedPanel = mTextPanel;
                
                (mSelectedPanel as DxPanel).Top = mServerTypeLabel.Top + mServerTypeLabel.Height + 8;
                Controls.Add((mSelectedPanel as DxPanel));
            }
            
        }
    }
}
