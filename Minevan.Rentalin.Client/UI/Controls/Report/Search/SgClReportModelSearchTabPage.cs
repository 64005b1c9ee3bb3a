/*
 * A report search tab that adds a "search in data sources" checkbox below the base tab's time-kind
 * combo box. It sends the checkbox state as the "mSearchInCubes" parameter along with the base
 * parameters, and Reset restores it to checked.
 */
#region

using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using System.Windows.Forms;
using Minevan.Rentalin.Client.UI.Controls.Base.Search;
using Minevan.Core.App;
using Minevan.Core.Data;

#endregion

namespace Minevan.Rentalin.Client.UI.Controls.Report.Search
{
  public class SgClReportModelSearchTabPage : SgModelSearchTabPage
  {
    private DxCheckBox mSearchInCubesCheckBox;

    public SgClReportModelSearchTabPage( SgModelSearchUIDescriptor aSearchUIDescriptor, DxIDETabControl aTabControl )
      : base( aSearchUIDescriptor, "Reportes", aTabControl )
    {
    }

    protected override void InitControl()
    {
      // Must run first, because the checkbox's position comes from mTimeKindComboBox and the
      // checkbox is added to mDefaultOptionsPanel.
      base.InitControl();

      mSearchInCubesCheckBox = new DxCheckBox(mTabControl.ContainerForm);
      mSearchInCubesCheckBox.Text = "Buscar en las fuentes de datos";
      mSearchInCubesCheckBox.Checked = true;
      mSearchInCubesCheckBox.Left = 115;
      mSearchInCubesCheckBox.Width = 330;
      // Ten pixels below the bottom edge of the time-kind combo box.
      mSearchInCubesCheckBox.Top = ( mTimeKindComboBox.Top + mTimeKindComboBox.Height + 10)  ;
      mDefaultOptionsPanel.Controls.Add(mSearchInCubesCheckBox);

      this.Height = 155;
    }


    public override void AddParameters( DxSearchParameters aSearchParameters )
    {

      base.AddParameters( aSearchParameters );
      // This is the same key the advanced options group box sends.
      aSearchParameters.Add( "mSearchInCubes", this.mSearchInCubesCheckBox.Checked );

    }

    public override void Reset()
    {
      base.Reset();
      mSearchInCubesCheckBox.Checked = true;
    }

  }
}
