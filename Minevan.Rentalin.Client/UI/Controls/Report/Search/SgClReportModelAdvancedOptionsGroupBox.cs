/*
 * Adds one "search in data sources" checkbox to a model search's advanced options. It passes the
 * checkbox state as the "mSearchInCubes" search parameter and keeps it in a semicolon-separated
 * settings string. SaveParameters rewrites only the SearchInCubes:value token inside the
 * "SearchAdvancedOptions" setting and leaves the other tokens alone. LoadParameters reads the
 * token back, and Reset restores the default of checked.
 */
#region

using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Core.UI;

#endregion

namespace Minevan.Rentalin.Client.UI.Controls.Report.Search
{
  public class SgClReportModelAdvancedOptionsGroupBox : DxAbstractModelSearchGroupBox
  {
    private DxCheckBox mSearchInCubesCheckBox;

    public SgClReportModelAdvancedOptionsGroupBox( string aTitle, DxForm aContainerForm )
      : base( aTitle, aContainerForm )
    {
      mSearchInCubesCheckBox = new DxCheckBox( aContainerForm );
      mSearchInCubesCheckBox.Text = "Buscar en las fuentes de datos";
      mSearchInCubesCheckBox.Checked = true;
      mSearchInCubesCheckBox.Left = 10;
      mSearchInCubesCheckBox.Width = 330;
      mSearchInCubesCheckBox.Top = 15;
      Controls.Add( mSearchInCubesCheckBox );
      Width = 350;
      // The height is the checkbox's 15-pixel top offset, plus the checkbox's own height, plus a
      // 10-pixel bottom margin.
      Height = 15 + mSearchInCubesCheckBox.Height + 10;
    }

    public override void AddParameters( DxSearchParameters aSearchParameters )
    {
      aSearchParameters.Add( "mSearchInCubes", this.mSearchInCubesCheckBox.Checked );
    }

    public override void Reset()
    {
      mSearchInCubesCheckBox.Checked = true;
    }

    /// <summary>
    /// The setting holds name:value tokens joined by ';'; every other token stays in place, and the
    /// new token reads SearchInCubes:True or SearchInCubes:False.
    /// </summary>
    public override void SaveParameters( DxSettingsManager aSettingsManager )
    {
      int index, semicolonIndex;
      if( aSettingsManager.ContainsKey( "SearchAdvancedOptions" ) )
      {
        index = aSettingsManager["SearchAdvancedOptions"].IndexOf( "SearchInCubes" );

        if( index >= 0 )
        {
          semicolonIndex = aSettingsManager["SearchAdvancedOptions"].IndexOf( ";", index );
          if( semicolonIndex >= 0 )
          {
            // When the token comes first there is no leading ';' to remove:
            // "SearchInCubes:True;B:2" loses its first 18 characters and becomes
            // "SearchInCubes:False;B:2" after the insert.
            if( index == 0 )
            {
              aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"].Remove( index, semicolonIndex - index );
              aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"].Insert( index, "SearchInCubes:" + mSearchInCubesCheckBox.Checked.ToString() );
            }
            else
            {
              // Starting one character earlier also removes the ';' before the token. In
              // "A:1;SearchInCubes:True;B:2", index 4 and semicolon 22 remove 19 characters from
              // position 3, leaving "A:1;B:2", and the insert gives "A:1;SearchInCubes:False;B:2".
              aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"].Remove( index - 1, semicolonIndex - index + 1 );
              aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"].Insert( index - 1, ";SearchInCubes:" + mSearchInCubesCheckBox.Checked.ToString() );
            }
          }
          else
          {
            // The token is last, so everything from it (or from its leading ';') to the end is cut
            // and the new token is appended.
            if( index == 0 )
            {
              aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"].Remove( index, aSettingsManager["SearchAdvancedOptions"].Length - index );
              aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"] + "SearchInCubes:" + mSearchInCubesCheckBox.Checked.ToString();
            }
            else
            {
              aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"].Remove( index - 1, aSettingsManager["SearchAdvancedOptions"].Length - index + 1 );
              aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"] + ";SearchInCubes:" + mSearchInCubesCheckBox.Checked.ToString();
            }
          }
        }
        else if( aSettingsManager["SearchAdvancedOptions"].Length > 0 )
        {
          // A non-empty setting without the token gets it appended after a ';' separator; an empty
          // setting gets it with no separator.
          aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"] + ";SearchInCubes:" + mSearchInCubesCheckBox.Checked.ToString();
        }
        else
        {
          aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"] + "SearchInCubes:" + mSearchInCubesCheckBox.Checked.ToString();
        }
      }
      else
      {
        aSettingsManager["SearchAdvancedOptions"] = "SearchInCubes:" + mSearchInCubesCheckBox.Checked.ToString();
      }
    }


    public override void LoadParameters( DxSettingsManager aSettingsManager )
    {

      if( aSettingsManager.ContainsKey( "SearchAdvancedOptions" ) )
      {
        // If the setting or the token is missing, the checkbox keeps its current state, since
        // nothing here resets it.
        string[] parameters = aSettingsManager["SearchAdvancedOptions"].Split( ';' );
        foreach( string parameter in parameters )
        {
          if( parameter.StartsWith( "SearchInCubes" ) )
          {
            string[] strChecked = parameter.Split( ':' );
            try
            {
              // bool.Parse accepts True or False in any letter case. A missing value or any other
              // text throws, the exception is swallowed, and the checkbox keeps its state.
              bool lChecked = bool.Parse( strChecked[1] );
              mSearchInCubesCheckBox.Checked = lChecked;
            }
            catch( System.Exception )
            {
            }
            // Only the first token that starts with SearchInCubes is used.
            break;
          }
        }
      }
    }
  }
}
