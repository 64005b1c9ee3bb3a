/*
 * Builds a small options box with two check boxes, one to include reports in results and one to
 * search inside databases, and passes their states on to a search as the booleans "mGetReports"
 * and "mSearchInCubes". The same two states are saved to and read from the settings entry
 * "SearchAdvancedOptions", a single string of semicolon-separated "Name:Value" pairs such as
 * "GetReports:True;CubeSearchInCubes:False". SaveParameters rewrites only its own two pairs in
 * that string and keeps any other pairs in place. LoadParameters reads the pairs back and leaves a
 * box unchanged when its pair is absent or unreadable.
 */
using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Core.UI;
using System;

namespace Minevan.Rentalin.Client.UI.Controls.Cube.Search
{
    public class SgClCubeModelAdvancedOptionsGroupBox : DxAbstractModelSearchGroupBox
    {
        /// <summary>
        /// Both boxes start checked; their Checked values are what AddParameters, SaveParameters
        /// and Reset read and write.
        /// </summary>
        DxCheckBox mGetReportsCheckBox;
        DxCheckBox mSearchInCubesCheckBox;

        /// <summary>
        /// Lays out the two boxes top to bottom at a fixed left edge of 10 and sizes the group box
        /// so both fit.
        /// </summary>
        public SgClCubeModelAdvancedOptionsGroupBox(String aTitle, DxForm aContainerForm)
            : base(aTitle, aContainerForm)
        {
            mGetReportsCheckBox = new DxCheckBox(aContainerForm);
            mGetReportsCheckBox.Text = "Incluir reportes en los resultados";
            mGetReportsCheckBox.Checked = true;
            mGetReportsCheckBox.Left = 10;
            mGetReportsCheckBox.Width = 330;
            mGetReportsCheckBox.Top = 15;

            mSearchInCubesCheckBox = new DxCheckBox(aContainerForm);
            mSearchInCubesCheckBox.Text = "Buscar dentro de bases de datos";
            mSearchInCubesCheckBox.Checked = true;
            mSearchInCubesCheckBox.Left = 10;
            mSearchInCubesCheckBox.Width = 330;
            // The second box sits 5 pixels below the first, so its position depends on the first
            // box's height being set before this line.
            mSearchInCubesCheckBox.Top = mGetReportsCheckBox.Top + mGetReportsCheckBox.Height + 5;

            Controls.Add(mGetReportsCheckBox);
            Controls.Add(mSearchInCubesCheckBox);

            Width = 350;
            // The height is the 15 pixel top offset, both box heights, the 5 pixel gap and a 10
            // pixel bottom margin; with boxes 20 pixels high it is 15+20+5+20+10 = 70.
            Height = 15 + mGetReportsCheckBox.Height + 5 + mSearchInCubesCheckBox.Height + 10;
        }

        public override void AddParameters(DxSearchParameters aSearchParameters)
        {
            // The keys are fixed strings, so the search side must read exactly "mGetReports" and
            // "mSearchInCubes".
            aSearchParameters.Add("mGetReports", mGetReportsCheckBox.Checked);
            aSearchParameters.Add("mSearchInCubes", mSearchInCubesCheckBox.Checked);
        }

        /// <summary>
        /// Sets the reports box on and the database search box off.
        /// </summary>
        public override void Reset()
        {
            mGetReportsCheckBox.Checked = true;
            mSearchInCubesCheckBox.Checked = false;
        }

        /// <summary>
        /// Updates the "GetReports" pair first and then the "CubeSearchInCubes" pair, each by
        /// finding it in the stored string, cutting it out and writing the current value back in
        /// the same position, or appending it when it is not there. Values are written with
        /// Boolean.ToString, so they appear as "True" or "False".
        /// </summary>
        public override void SaveParameters(DxSettingsManager aSettingsManager)
        {
            int lFirstIndex;
            int lEnd;

            if (aSettingsManager.ContainsKey("SearchAdvancedOptions")) {
                // IndexOf finds the first place the name occurs anywhere in the string; the end of
                // the pair is the next ';' after it.
                lFirstIndex = aSettingsManager["SearchAdvancedOptions"].IndexOf("GetReports");
                if (lFirstIndex >= 0) {
                    lEnd = aSettingsManager["SearchAdvancedOptions"].IndexOf(";", lFirstIndex);
                    if (lEnd >= 0) {
                        // At the start of the string there is no leading ';', so only the pair
                        // itself is removed and rewritten, and the ';' that follows stays in
                        // place.
                        if (lFirstIndex == 0) {
                            aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"].Remove(lFirstIndex, lEnd - lFirstIndex);
                            aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"].Insert(lFirstIndex, "GetReports:" + mGetReportsCheckBox.Checked.ToString());
                        }
                        else {
                            // In the middle, the ';' before the pair is removed with it and
                            // written back. For "A:1;GetReports:False;B:2" the name is at 4 and
                            // the ';' at 20, so Remove(3, 17) gives "A:1;B:2" and inserting
                            // ";GetReports:True" at 3 gives "A:1;GetReports:True;B:2".
                            aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"].Remove(lFirstIndex - 1, lEnd - lFirstIndex + 1);
                            aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"].Insert(lFirstIndex - 1, ";GetReports:" + mGetReportsCheckBox.Checked.ToString());
                        }
                    }
                    else {
                        // No ';' after the name means the pair is the last one, so everything from
                        // it (or from its leading ';') to the end is cut off and the new pair is
                        // appended.
                        if (lFirstIndex == 0) {
                            aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"].Remove(lFirstIndex, aSettingsManager["SearchAdvancedOptions"].Length - lFirstIndex);
                            aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"] + "GetReports:" + mGetReportsCheckBox.Checked.ToString();
                        }
                        else {
                            aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"].Remove(lFirstIndex - 1, aSettingsManager["SearchAdvancedOptions"].Length - lFirstIndex + 1);
                            aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"] + ";GetReports:" + mGetReportsCheckBox.Checked.ToString();
                        }
                    }
                }
                else {
                    // A separator is added only when the string already has content, so an empty
                    // stored string becomes "GetReports:True" with no leading ';'.
                    if (aSettingsManager["SearchAdvancedOptions"].Length > 0) {
                        aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"] + ";GetReports:" + mGetReportsCheckBox.Checked.ToString();
                    }
                    else {
                        aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"] + "GetReports:" + mGetReportsCheckBox.Checked.ToString();
                    }
                }

                // The stored string searched here already includes the GetReports update made
                // above.
                lFirstIndex = aSettingsManager["SearchAdvancedOptions"].IndexOf("CubeSearchInCubes");
                if (lFirstIndex >= 0) {
                    lEnd = aSettingsManager["SearchAdvancedOptions"].IndexOf(";", lFirstIndex);
                    if (lEnd >= 0) {
                        if (lFirstIndex == 0) {
                            aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"].Remove(lFirstIndex, lEnd - lFirstIndex);
                            aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"].Insert(lFirstIndex, "CubeSearchInCubes:" + mSearchInCubesCheckBox.Checked.ToString());
                        }
                        else {
                            aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"].Remove(lFirstIndex - 1, lEnd - lFirstIndex + 1);
                            aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"].Insert(lFirstIndex - 1, ";CubeSearchInCubes:" + mSearchInCubesCheckBox.Checked.ToString());
                        }
                    }
                    else {
                        if (lFirstIndex == 0) {
                            aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"].Remove(lFirstIndex, aSettingsManager["SearchAdvancedOptions"].Length - lFirstIndex);
                            aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"] + "CubeSearchInCubes:" + mSearchInCubesCheckBox.Checked.ToString();
                        }
                        else {
                            aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"].Remove(lFirstIndex - 1, aSettingsManager["SearchAdvancedOptions"].Length - lFirstIndex + 1);
                            aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"] + ";CubeSearchInCubes:" + mSearchInCubesCheckBox.Checked.ToString();
                        }
                    }
                }
                else {
                    if (aSettingsManager["SearchAdvancedOptions"].Length > 0) {
                        aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"] + ";CubeSearchInCubes:" + mSearchInCubesCheckBox.Checked.ToString();
                    }
                    else {
                        aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"] + "CubeSearchInCubes:" + mSearchInCubesCheckBox.Checked.ToString();
                    }
                }
            }
            else {
                // With no stored entry, both pairs are written fresh, for example
                // "GetReports:True;CubeSearchInCubes:True".
                aSettingsManager["SearchAdvancedOptions"] = "GetReports:" + mGetReportsCheckBox.Checked.ToString();
                aSettingsManager["SearchAdvancedOptions"] = aSettingsManager["SearchAdvancedOptions"] + ";CubeSearchInCubes:" + mSearchInCubesCheckBox.Checked.ToString();
            }
        }

        /// <summary>
        /// Splits the stored string on ';', then splits each pair on ':' and parses the part after
        /// the colon as a boolean.
        /// </summary>
        public override void LoadParameters(DxSettingsManager aSettingsManager)
        {
            Boolean lBool;
            String[] lArray;
            String[] lParameters;

            if (aSettingsManager.ContainsKey("SearchAdvancedOptions")) {
                lArray = aSettingsManager["SearchAdvancedOptions"].Split(new char[] { ';' });

                for (int i = 0; i < lArray.Length; i++) {
                    // Pairs are matched by prefix, and any pair whose name starts with neither
                    // name is ignored.
                    if (lArray[i].StartsWith("GetReports")) {
                        lParameters = lArray[i].Split(new char[] { ':' });
                        try {
                            // A pair without ':' throws on the index and a value that is not a
                            // boolean throws in Parse; both are caught, and the box keeps its
                            // current state.
                            lBool = Boolean.Parse(lParameters[1]);
                            mGetReportsCheckBox.Checked = lBool;
                        }
                        catch (Exception) {
                        }
                    }
                    else if (lArray[i].StartsWith("CubeSearchInCubes")) {
                        lParameters = lArray[i].Split(new char[] { ':' });
                        try {
                            lBool = Boolean.Parse(lParameters[1]);
                            mSearchInCubesCheckBox.Checked = lBool;
                        }
                        catch (Exception) {
                        }
                    }
                }
            }
        }

    }
}
