/*
 * Adds cube-specific options to the base model search tab: a box to search inside databases, a
 * detail-level combo that is enabled only while that box is checked, and a box to include reports.
 * AddParameters passes these to the search as "mGetReports", "mSearchInCubes" and "mGetMoreInfo",
 * the last being the selected detail level as an int, or 0 when database search is off. The nested
 * MoreInfo enum also names the child tables that the result panel fills with dimensions and
 * levels.
 */
using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.UI.Controls.Base.Search;
using Minevan.Rentalin.Client.App;
using System;

namespace Minevan.Rentalin.Client.UI.Controls.Cube.Search
{
    public class SgClCubeModelSearchTabPage : SgModelSearchTabPage
    {
        /// <summary>
        /// Values are 0, 1 and 2 in declaration order; "mGetMoreInfo" carries these numbers, and
        /// the names Dimensiones and Niveles are used as child table names.
        /// </summary>
        public enum MoreInfo
        {
            Ignorar,
            Dimensiones,
            Niveles
        }

        DxCheckBox mGetReportsCheckBox;
        DxCheckBox mSearchInCubesCheckBox;
        DxComboBox mMoreInfoComboBox;
        DxLabel mMoreInfoLabel;

        public SgClCubeModelSearchTabPage(SgModelSearchUIDescriptor aSearchUIDescriptor,
            DxIDETabControl aTabControl)
            : base(aSearchUIDescriptor, "Bases de datos", aTabControl)
        {
        }

        /// <summary>
        /// Stacks the new controls under the base class's time kind combo in the default options
        /// panel and grows the form to make room.
        /// </summary>
        protected override void InitControl()
        {
            base.InitControl();

            mSearchInCubesCheckBox = new DxCheckBox(mTabControl.ContainerForm);
            mSearchInCubesCheckBox.Text = "Buscar dentro de bases de datos";
            mSearchInCubesCheckBox.Checked = false;
            mSearchInCubesCheckBox.Left = 115;
            mSearchInCubesCheckBox.Width = 330;
            mSearchInCubesCheckBox.Top = mTimeKindComboBox.Top + mTimeKindComboBox.Height + 10;
            // Attached while the box is unchecked, so the later switch to checked goes through the
            // handler.
            mSearchInCubesCheckBox.CheckedChanged += new EventHandler(SearchInsideCubeChekedEvent);

            mDefaultOptionsPanel.Controls.Add(mSearchInCubesCheckBox);

            mMoreInfoLabel = new DxLabel(ContainerForm);
            mMoreInfoLabel.AutoSize = true;
            mMoreInfoLabel.Left = 8;
            mMoreInfoLabel.Top = mSearchInCubesCheckBox.Top + mSearchInCubesCheckBox.Height + 12;
            mMoreInfoLabel.Text = "Nivel de detalle:";
            mDefaultOptionsPanel.Controls.Add(mMoreInfoLabel);

            mMoreInfoComboBox = new DxComboBox(ContainerForm);
            mMoreInfoComboBox.Left = 115;
            mMoreInfoComboBox.Width = 330;
            // Starts disabled because the box is still unchecked at this point.
            mMoreInfoComboBox.Enabled = mSearchInCubesCheckBox.Checked;
            // Placed 2 pixels above the label's top to line the combo up with the label text.
            mMoreInfoComboBox.Top = mMoreInfoLabel.Top - 2;
            mMoreInfoComboBox.Items.Add(MoreInfo.Ignorar);
            mMoreInfoComboBox.Items.Add(MoreInfo.Dimensiones);
            mMoreInfoComboBox.Items.Add(MoreInfo.Niveles);
            mMoreInfoComboBox.SelectedIndex = 0;
            mDefaultOptionsPanel.Controls.Add(mMoreInfoComboBox);

            mGetReportsCheckBox = new DxCheckBox(mTabControl.ContainerForm);
            mGetReportsCheckBox.Text = "Incluir reportes en los resultados";
            mGetReportsCheckBox.Checked = true;
            mGetReportsCheckBox.Left = 115;
            mGetReportsCheckBox.Width = 330;
            mGetReportsCheckBox.Top = mMoreInfoLabel.Top + mMoreInfoLabel.Height + 10;

            mDefaultOptionsPanel.Controls.Add(mGetReportsCheckBox);

            // Grows the form by the combo row plus the database search row, with the same 12 and
            // 10 pixel gaps used in the layout above.
            ContainerForm.Height += (mMoreInfoComboBox.Height + 12);
            ContainerForm.Height += (mSearchInCubesCheckBox.Height + 10);

            this.Height = 150;
            // Turning the box on after the handler is attached brings the combo's Enabled state
            // along with it.
            mSearchInCubesCheckBox.Checked = true;
            // Index 2 selects Niveles as the starting detail level.
            mMoreInfoComboBox.SelectedIndex = 2;
        }

        public override void AddParameters(DxSearchParameters aSearchParameters)
        {
            base.AddParameters(aSearchParameters);
            aSearchParameters.Add("mGetReports", mGetReportsCheckBox.Checked);
            aSearchParameters.Add("mSearchInCubes", mSearchInCubesCheckBox.Checked);
            if (mSearchInCubesCheckBox.Checked) {
                // The selected item is a MoreInfo value, so Niveles is sent as 2 and Dimensiones
                // as 1.
                aSearchParameters.Add("mGetMoreInfo", (int)mMoreInfoComboBox.SelectedItem);
            }
            else {
                // 0 matches MoreInfo.Ignorar, so with database search off no extra detail is
                // requested.
                aSearchParameters.Add("mGetMoreInfo", 0);
            }
        }

        /// <summary>
        /// Turns reports on and sets the detail level back to Ignorar.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            mGetReportsCheckBox.Checked = true;
            mMoreInfoComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Keeps the combo's Enabled state equal to the database search box's Checked state.
        /// </summary>
        void SearchInsideCubeChekedEvent(object sender, EventArgs e)
        {
            mMoreInfoComboBox.Enabled = mSearchInCubesCheckBox.Checked;
        }
    }
}
