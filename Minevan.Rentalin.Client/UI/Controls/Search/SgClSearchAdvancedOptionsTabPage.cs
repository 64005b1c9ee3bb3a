/*
 * Provides a search tab page that is only a container: callers add and remove controls at run time
 * in an auto-arranging panel that fills the page. It contributes no search parameters and has
 * nothing to reset, save or load.
 */
using System;
using System.Collections.Generic;
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Core.App;

namespace Minevan.Rentalin.Client.UI.Controls.Search
{
    public class SgClSearchAdvancedOptionsTabPage : DxAbstractModelSearchTabPage
    {
        protected DxAutoArrangePanel mContainerPanel;

        public SgClSearchAdvancedOptionsTabPage(String aTitle, DxIDETabControl aTabControl)
            : base(aTabControl)
        {
            Title = aTitle;
            mContainerPanel = new DxAutoArrangePanel(aTabControl.ContainerForm);
            mContainerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            Controls.Add(mContainerPanel);
        }

        public override void AddParameters(DxSearchParameters aSearchParameters)
        {
        }
        
        public override void Reset()
        {
        }

        /// <summary>
        /// The control must also be a Windows Forms Control, otherwise the cast throws
        /// InvalidCastException.
        /// </summary>
        public void AddControl(IDxControl aControl)
        {
            mContainerPanel.Controls.Add((System.Windows.Forms.Control)aControl);
        }
        
        public void ClearControl()
        {            
            mContainerPanel.Controls.Clear();
        }

        /// <summary>
        /// Removing a control that is not in the panel does nothing, because of the Contains check.
        /// </summary>
        public void RemoveControl(IDxControl aControl)
        {
            if (mContainerPanel.Controls.Contains((System.Windows.Forms.Control)aControl))
            {
                mContainerPanel.Controls.Remove((System.Windows.Forms.Control)aControl);
            }
        }

        /// <summary>
        /// Height of the arranged controls as reported by the panel.
        /// </summary>
        public int ControlsHeight
        {
            get
            {
                return mContainerPanel.ControlsHeight;
            }
        }
        
        public override void SaveParameters(DxSettingsManager aSettingsManager)
        {
        }
        
        public override void LoadParameters(DxSettingsManager aSettingsManager)
        {
        }
    }
}
