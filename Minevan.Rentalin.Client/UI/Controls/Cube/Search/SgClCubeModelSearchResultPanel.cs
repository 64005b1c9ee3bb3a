/*
 * Shows cube search results in a single data grid that fills the panel, adding for each found cube
 * the reports linked to it and, in the dimension and level variants, child rows with dimensions or
 * dimension levels. Each Populate method loads the cube models named under the SgCubeModel key of
 * the search results, records how many were found, fills the grid with them and attaches the
 * linked report models before finishing with the grid's Apply. The cube count kept here is what
 * ResultsDescritpion reports. Access to the cube and report managers goes through the
 * application's main model.
 */
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Client.Managers;
using Minevan.Rentalin.Client.UI.Controls.Base.Search;
using Minevan.Rentalin.Common.Data;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Minevan.Rentalin.Client.UI.Controls.Cube.Search
{
    public class SgClCubeModelSearchResultPanel : SgClSearchResultControl
    {
        /// <summary>
        /// Created in Initialize from the constructor; every display property and Add method
        /// forwards to it, so it must exist before any of them is used.
        /// </summary>
        protected SgClCubeReportModelDataGrid mGrid;
        /// <summary>
        /// ShowReportsAssociated, ShowDimensions and ShowLevels store nothing here and read and
        /// write the grid's settings directly.
        /// </summary>
        public bool ShowReportsAssociated
        {
            get { return mGrid.ShowReportsAssociated; }
            set { mGrid.ShowReportsAssociated = value; }
        }

        public bool ShowDimensions
        {
            get { return mGrid.ShowDimensions; }
            set { mGrid.ShowDimensions = value; }
        }

        public bool ShowLevels
        {
            get { return mGrid.ShowLevels; }
            set { mGrid.ShowLevels = value; }
        }

        /// <summary>
        /// Kept from the last Populate call; mCubesFound is the number of cube models loaded there,
        /// reports not included.
        /// </summary>
        protected SgSearchResults mSearchResults;
        protected int mCubesFound;

        public SgClCubeModelSearchResultPanel(DxForm aContainerForm)
            : base(aContainerForm)
        {
            Initialize();
        }

        /// <summary>
        /// The panel and the grid both fill their parents, so the 300 by 200 size only applies
        /// until docking lays the grid out.
        /// </summary>
        protected void Initialize()
        {
            this.Dock = DockStyle.Fill;

            mGrid = new SgClCubeReportModelDataGrid(ContainerForm);
            mGrid.Size = new Size(300, 200);
            mGrid.Dock = DockStyle.Fill;

            Controls.Add(mGrid);
            // Brought to the front so that, with other docked controls from the base class, the
            // grid is the one drawn on top.
            mGrid.BringToFront();
        }

        public void PopulateCubeInformation()
        {
        }

        /// <summary>
        /// Both Add methods pass their arguments to the grid unchanged.
        /// </summary>
        public void AddCubeDimensionLevel(int aCubeID, string aDimension, string aLevel)
        {
            mGrid.AddCubeDimensionLevel(aCubeID, aDimension, aLevel);
        }

        public void AddCubeDimension(int aCubeID, string aDimension)
        {
            mGrid.AddCubeDimension(aCubeID, aDimension);
        }

        /// <summary>
        /// Loads the cube models, fills the grid, then adds each report linked to each cube id
        /// before calling Apply once at the end.
        /// </summary>
        public override void PopulateSearchResults(SgSearchResults aSearchResults)
        {
            mSearchResults = aSearchResults;
            ArrayList lCubeModels;
            SgReportModel lReportModel;
            int lCubeId;
            ArrayList lRelationShips;

            // The ids come from the search results under the key formed from
            // SgSearchItemType.SgCubeModel, and the manager's result is cast to ArrayList.
            lCubeModels = (ArrayList)MainModel.CubeModelManager.GetModels(aSearchResults.GetModelIdsByModelKey(SgSearchItemType.SgCubeModel.ToString()));
            // With three cube models returned, mCubesFound becomes 3 and the description reads "3
            // items encontrados".
            mCubesFound = lCubeModels.Count;
            this.mGrid.PopulateCubeModels(lCubeModels);
            //Se recorren los cubos encontrados
            DxParameterList lParameterList = aSearchResults.GetParameterListByModelKey(SgSearchItemType.SgCubeModel.ToString());
            // A missing parameter list means no report rows are added, but the cube rows from
            // PopulateCubeModels remain.
            if (lParameterList != null) {
                foreach (DxParameter lParameter in lParameterList) {
                    // Each parameter's Value is unboxed as an int and used as the cube id for the
                    // report lookup.
                    lCubeId = (int)lParameter.Value;

                    lRelationShips = (ArrayList)MainModel.ReportModelManager.GetReportIDsByCubeID(lCubeId);
                    // A cube with no report id list gets no report rows.
                    if (lRelationShips != null) {
                        foreach (int lReportModelId in lRelationShips) {
                            lReportModel = (SgReportModel)MainModel.ReportModelManager.GetModelByID(lReportModelId);
                            this.mGrid.AddReportModel(lCubeId, lReportModel);
                        }
                    }
                }
            }
            // Apply is called after all rows are added.
            this.mGrid.Apply();
        }

        /// <summary>
        /// Does the same cube and report loading as PopulateSearchResults, then adds one child row
        /// per dimension name under the table named after MoreInfo.Dimensiones.
        /// </summary>
        public void PopulateDimensionResults(Hashtable aDimensionResults, SgSearchResults aSearchResults)
        {
            mSearchResults = aSearchResults;
            ArrayList lCubeModels;
            ArrayList lRelationShips;
            int lCubeId;
            SgReportModel lReportModel;
            ArrayList lDimensions;

            lCubeModels = (ArrayList)MainModel.CubeModelManager.GetModels(aSearchResults.GetModelIdsByModelKey(SgSearchItemType.SgCubeModel.ToString()));
            mCubesFound = lCubeModels.Count;
            this.mGrid.PopulateCubeModels(lCubeModels);

            DxParameterList lParameterList = aSearchResults.GetParameterListByModelKey(SgSearchItemType.SgCubeModel.ToString());
            if (lParameterList != null) {
                foreach (DxParameter lParameter in lParameterList) {
                    lCubeId = (int)lParameter.Value;

                    lRelationShips = (ArrayList)MainModel.ReportModelManager.GetReportIDsByCubeID(lCubeId);
                    if (lRelationShips != null) {
                        foreach (int lReportModelId in lRelationShips) {
                            lReportModel = (SgReportModel)MainModel.ReportModelManager.GetModelByID(lReportModelId);
                            this.mGrid.AddReportModel(lCubeId, lReportModel);
                        }
                    }
                }
            }
            // When no dimension results are given the method returns here, so Apply is not reached
            // on this path.
            if (aDimensionResults == null) {
                return;
            }
            // Keys are unboxed as int document ids, and each value is read as an ArrayList of
            // dimension name strings.
            foreach (int lDocumentId in aDimensionResults.Keys) {
                lDimensions = (ArrayList)aDimensionResults[lDocumentId];

                foreach (string lDimension in lDimensions) {
                    // The table name is the enum's text, "Dimensiones", and each row holds the
                    // document id and one dimension.
                    this.mGrid.AddChildTableRow(SgClCubeModelSearchTabPage.MoreInfo.Dimensiones.ToString(),
                        lDocumentId,
                        new object[] { lDocumentId, lDimension });
                }
            }
            this.mGrid.Apply();
        }

        /// <summary>
        /// Does the same cube and report loading, then adds one child row per dimension level under
        /// the table named after MoreInfo.Niveles.
        /// </summary>
        public void PopulateDimensionLevelResults(Hashtable aDimensionLevelResults, SgSearchResults aSearchResults)
        {
            mSearchResults = aSearchResults;
            ArrayList lCubeModels;
            ArrayList lRelationShips;
            int lCubeId;
            ArrayList lDimensionLevels;
            SgReportModel lReportModel;

            lCubeModels = (ArrayList)MainModel.CubeModelManager.GetModels(aSearchResults.GetModelIdsByModelKey(SgSearchItemType.SgCubeModel.ToString()));
            mCubesFound = lCubeModels.Count;
            this.mGrid.PopulateCubeModels(lCubeModels);

            DxParameterList lParameterList = aSearchResults.GetParameterListByModelKey(SgSearchItemType.SgCubeModel.ToString());

            if (lParameterList != null) {
                foreach (DxParameter lParameter in lParameterList) {
                    lCubeId = (int)lParameter.Value;

                    lRelationShips = (ArrayList)MainModel.ReportModelManager.GetReportIDsByCubeID(lCubeId);
                    if (lRelationShips != null) {
                        foreach (int lReportModelId in lRelationShips) {
                            lReportModel = (SgReportModel)MainModel.ReportModelManager.GetModelByID(lReportModelId);
                            this.mGrid.AddReportModel(lCubeId, lReportModel);
                        }
                    }
                }
            }
            // As in PopulateDimensionResults, a null table returns before Apply.
            if (aDimensionLevelResults == null) {
                return;
            }
            // Here the keys are read as strings, and each value as an ArrayList of DimensionLevel
            // items giving a dimension and a level.
            foreach (string lDocumentIdStr in aDimensionLevelResults.Keys) {
                // Any exception while reading one key's entries is swallowed, so rows already
                // added for that key stay and the loop goes on to the next key.
                try {
                    lDimensionLevels = (ArrayList)aDimensionLevelResults[lDocumentIdStr];
                    foreach (SgClCubeDimensionSearcher.DimensionLevel lDimensionLevel in lDimensionLevels) {
                        this.mGrid.AddChildTableRow(SgClCubeModelSearchTabPage.MoreInfo.Niveles.ToString(),
                            lDocumentIdStr,
                            new object[] { lDocumentIdStr, lDimensionLevel.Dimension, lDimensionLevel.Level });
                    }
                }
                catch (System.Exception) {
                }
            }
            this.mGrid.Apply();
        }

        public override string ResultsDescritpion
        {
            get
            {
                // Counts only the cube models from the last Populate call.
                return string.Format("{0} items encontrados", mCubesFound);
            }
        }

        /// <summary>
        /// Casts the application's main model to SgClMainModel each time it is read.
        /// </summary>
        protected SgClMainModel MainModel
        {
            get
            {
                return (SgClMainModel)App.SgClApplication.Application.MainModel;
            }
        }
    }
}
