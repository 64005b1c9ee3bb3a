/*
 * Extends the general properties tab for report models with a last-change timestamp, a checkbox
 * for internal number format, a bold label and an auto-update checkbox, stacked below the
 * description area. InitControl builds these controls and fills them from the model, which it
 * casts to SgReportModel. The overridden ShowAccessLevel and ShowDescription setters move the
 * label and the auto-update checkbox by fixed amounts, so they stay aligned when those sections of
 * the base page are shown or hidden.
 */
using System.Windows.Forms;
using System.Drawing;

using Minevan.Core.UI;

using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls
{
  /// <summary>
  /// Summary description for SgClReportGeneralTabPage.
  /// </summary>
  public class SgClReportGeneralTabPage : SgClGeneralTabPage {

    protected DxCheckBox    mUseInternalFormatCheckBox;  
    protected DxLabel       mExternalLabel;
    protected DxCheckBox    mAutoUpdateCheckBox;

    /// <summary>
    /// Starts as true, so the external label and the auto-update checkbox are visible until
    /// ShowExternalReportInfo is set to false.
    /// </summary>
    protected bool          mShowExternalReportInfo = true;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="aTabControl"></param>
    /// <param name="aModel"></param>
    public SgClReportGeneralTabPage(DxIDETabControl aTabControl, SgModel aModel) : base(aTabControl, aModel) {
          
        InitControl();    
    } //end constructor


    private void InitControl() {
      
      mLastChangeDateTimeCaptionLabel = new DxLabel(ContainerForm);
      // The row sits 5 pixels below a base offset of 178 plus the description height. For example,
      // a description 60 pixels high gives Top 243. The caption at Left 8 and the value at Left
      // 125 share this row.
      mLastChangeDateTimeCaptionLabel.Top = 178 + mDescriptionTextArea.Height + 5;
      mLastChangeDateTimeCaptionLabel.Left = 8;
      mLastChangeDateTimeCaptionLabel.Text = "Último cambio:";
      Controls.Add(mLastChangeDateTimeCaptionLabel);

      mLastChangeDateTimeLabel = new DxLabel(ContainerForm);
      mLastChangeDateTimeLabel.Top = 178 + mDescriptionTextArea.Height + 5;
      mLastChangeDateTimeLabel.Left = 125;
      mLastChangeDateTimeLabel.Width = Width - 137;
      mLastChangeDateTimeLabel.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
      // The timestamp is built from the model's separate date and time fields. It is formatted
      // with the "F" full date and time pattern of the current culture.
      mLastChangeDateTimeLabel.Text = Minevan.Rentalin.Common.Tools.SgDateTimeTools.ToDateTime(mModel.LastChangeDate, mModel.LastChangeTime).ToString("F");
      mLastChangeDateTimeLabel.Height += 5;
      Controls.Add(mLastChangeDateTimeLabel);

      mUseInternalFormatCheckBox = new DxCheckBox(ContainerForm);
      // Each control below is placed 5 pixels under the bottom of the one above it. Because of
      // this, the Height += 5 adjustments also push every following control down.
      mUseInternalFormatCheckBox.Top = mLastChangeDateTimeLabel.Top + mLastChangeDateTimeLabel.Height + 5;
      mUseInternalFormatCheckBox.Left = 125;
      mUseInternalFormatCheckBox.Text = "Usar formato interno de números";
      mUseInternalFormatCheckBox.Width += 100;
      // The cast throws if the model passed to the constructor is not an SgReportModel.
      mUseInternalFormatCheckBox.Checked = ((SgReportModel)mModel).UseInternalFormat;
      Controls.Add(mUseInternalFormatCheckBox);

      mExternalLabel = new DxLabel(ContainerForm);
      mExternalLabel.Top = mUseInternalFormatCheckBox.Top + mUseInternalFormatCheckBox.Height + 5;
      mExternalLabel.Left = 125;
      mExternalLabel.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
      mExternalLabel.Text = "Reporte MINEVAN";
      // The XOR toggles bold rather than setting it, so a font that is already bold comes out
      // regular.
      mExternalLabel.Font = new Font(mExternalLabel.Font, mExternalLabel.Font.Style ^ FontStyle.Bold);
      mExternalLabel.Height += 5;
      Controls.Add(mExternalLabel);

      mAutoUpdateCheckBox = new DxCheckBox(ContainerForm);
      mAutoUpdateCheckBox.Top = mExternalLabel.Top + mExternalLabel.Height + 5;
      mAutoUpdateCheckBox.Left = 125;
      mAutoUpdateCheckBox.Text = "Actualización automática";
      mAutoUpdateCheckBox.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
      mAutoUpdateCheckBox.Checked = ((SgReportModel)mModel).AutoUpdate;
      mAutoUpdateCheckBox.Height += 5;
      Controls.Add(mAutoUpdateCheckBox);
    }

    /// <summary>
    /// Gets or sets whether the checkbox use internal format is checked.
    /// </summary>
    public bool UseInternalFormat {
      get { return mUseInternalFormatCheckBox.Checked; }
      set { mUseInternalFormatCheckBox.Checked = value; }
    }

    /// <summary>
    /// Gets or sets whether the checkbox autoUpdate is checked.
    /// </summary>
    public bool AutoUpdate {
      get {
        // When the external info is hidden, this getter returns false whatever the checkbox holds,
        // but the setter still writes to the checkbox.
        if (!mShowExternalReportInfo)
          return false;

        return mAutoUpdateCheckBox.Checked;
      }
      set { mAutoUpdateCheckBox.Checked = value; }
    }


    /// <summary>
    /// Gets or sets whether this panel must show the combo with the user access level to the model
    /// </summary>
    public override bool ShowAccessLevel {

      get { return mShowAccessLevel; }
      set {
        // The early return keeps a repeated assignment of the same value from shifting the
        // controls twice.
        if (value == mShowAccessLevel)
          return;

        if (value) {
          // Only the label and the auto-update checkbox move, by 30 pixels. The timestamp row and
          // the internal-format checkbox stay in place.
          mAutoUpdateCheckBox.Top += 30;
          mExternalLabel.Top += 30;
        } else {
          mAutoUpdateCheckBox.Top -= 30;
          mExternalLabel.Top -= 30;
        }

        base.ShowAccessLevel = value;
      }
    }

    /// <summary>
    /// Gets or sets whether this panel must show the description label box
    /// </summary>
    public override bool ShowDescription {

      get { return mShowDescription; }
      set {
        if (value == mShowDescription)
          return;

        if (value) {
          //Show the knowledge source description
          mAutoUpdateCheckBox.Top += (mDescriptionHeight + 5);
          mExternalLabel.Top += (mDescriptionHeight + 5);
        } else {
          mAutoUpdateCheckBox.Top -= (mDescriptionHeight + 5);
          mExternalLabel.Top -= (mDescriptionHeight + 5);
        }

        base.ShowDescription = value;
      }
    }

    public bool ShowExternalReportInfo
    {
      set
      {
        if (value == mShowExternalReportInfo) return;

        // This only changes visibility and moves nothing, so the space these controls take up
        // stays in the layout.
        mAutoUpdateCheckBox.Visible = value;
        mExternalLabel.Visible = value;

        mShowExternalReportInfo = value;
      }

      get { return (mShowExternalReportInfo); }
    }

    public DxCheckBox UseInternalFormatCheckBox {
      get { return (mUseInternalFormatCheckBox); }
    }

  } //end class
} //end namespace
