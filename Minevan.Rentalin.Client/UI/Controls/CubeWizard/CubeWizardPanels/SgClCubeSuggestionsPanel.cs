/*
 * Shows a label and a multiline area for suggestions about a cube, with the area filled from a
 * cube model when the model has non-empty suggestion text. The panel type chosen by the caller
 * sets the area's size. The constructor stores the panel type and model before calling
 * InitControl, which builds the controls and then calls LoadDataFromModel. Suggestions returns the
 * current text trimmed.
 */
using System;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.CubeWizard.CubeWizardPanels
{
    /// <summary>
    /// This is the cube suggestions panel.
    /// </summary>
    public class SgClCubeSuggestionsPanel : DxPanel
    {

        #region Fields

        protected SgCubeModel mCubeModel;

        protected DxPanelType mPanelType;

        protected DxLabel mSuggestionsLabel;

        protected DxTextArea mSuggestionsTextArea;

        #endregion

        #region Builders

        /// <summary>
        /// Constructor for the suggestions control.
        /// </summary>
        public SgClCubeSuggestionsPanel(DxForm aContainerForm, SgCubeModel aModel, DxPanelType aPanelType) : base(aContainerForm)
        {
            // Both values must be stored before InitControl, which reads the panel type for sizing
            // and then, through LoadDataFromModel, reads the model.
            mPanelType = aPanelType;
            mCubeModel = aModel;
            InitControl();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Initialize graphical control.
        /// </summary>
        protected void InitControl()
        {
            this.Dock = DockStyle.Fill;
            mSuggestionsLabel = new DxLabel(mContainerForm);
            mSuggestionsLabel.Left = 8;
            mSuggestionsLabel.Top = 8;
            mSuggestionsLabel.Text = "Sugerencias y recomendaciones";
            mSuggestionsLabel.AutoSize = true;
            this.Controls.Add(mSuggestionsLabel);
            mSuggestionsTextArea = new DxTextArea(mContainerForm);
            mSuggestionsTextArea.Left = 8;
            // The area starts 5 pixels below the label's bottom edge; the label is AutoSize, so
            // its height comes from its text.
            mSuggestionsTextArea.Top = mSuggestionsLabel.Top + mSuggestionsLabel.Height + 5;
            // A Wizard panel gets a 428 × 235 area; any other type gets 378 × 440.
            if (mPanelType == DxPanelType.Wizard)
            {
                mSuggestionsTextArea.Height = 235;

            }
            else
                mSuggestionsTextArea.Height = 440;

            if (mPanelType == DxPanelType.Wizard)
            {
                mSuggestionsTextArea.Width = 428;

            }
            else
                mSuggestionsTextArea.Width = 378;

            this.Controls.Add(mSuggestionsTextArea);
            LoadDataFromModel();
        }

        protected void LoadDataFromModel()
        {
            // A null model, or suggestions that are null or empty, leaves the area as it is;
            // otherwise the model text is copied into it once, at construction.
            if (mCubeModel == null)
                return;
            if (mCubeModel.Suggestions == null)
                return;
            if (mCubeModel.Suggestions == "")
                return;
            mSuggestionsTextArea.Text = mCubeModel.Suggestions;
        }

        #endregion

        #region Properties
        public string Suggestions
        {
            // Trimmed on every read, so text that is only whitespace comes back as "".
            get { return mSuggestionsTextArea.Text.Trim(); }
        }

        public DxTextArea SuggestionsTextArea
        {
            get { return mSuggestionsTextArea; }
        }

        #endregion
    }
}
