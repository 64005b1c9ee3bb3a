/*
 * Lists report models in a grid, one row per report, showing an image, ID, name, report book name,
 * data source type, creation date and creator name. Initialize defines seven columns in a fixed
 * order, and Populate must build each row's values in that same order.
 */
using System;
using System.Drawing;
using System.Collections;

using Minevan.Core.UI;
using Minevan.Core.Data;

using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;

namespace Minevan.Rentalin.Client.UI.Controls.Report
{
    /// <summary>
    /// Summary description for SgClReportModelDataGrid.
    /// </summary>
    public class SgClReportModelDataGrid : SgClModelDataGrid
    {
        #region Constructors

        public SgClReportModelDataGrid(DxForm aContainerForm) : base(aContainerForm)
        {
        }

        #endregion
        #region Overriden Methods

        protected override void Initialize()
        {
            Width = 300;
            Height = 200;

            AddColumn("Image", typeof(Image), 20);
            AddColumn("Id", typeof(Int32), 35);
            AddColumn("Nombre", typeof(String), 100);
            AddColumn("Libro", typeof(String), 100);
            AddColumn("Fuente de datos", typeof(String), 100);
            AddColumn("Fecha creacion", typeof(DateTime), 0);
            AddColumn("Creado por", typeof(String), 100);
        }

        public override void Populate(ICollection aModelCollection)
        {
            foreach (SgReportModel lModel in aModelCollection)
            {
                // The creator and the report book are looked up by ID for each row; the results
                // are cast to their concrete model types.
                SgUserModel lUserModel = (SgUserModel)SgMainModel.MainModel.UserModelManager.GetModelByID(lModel.CreationUserID);
                SgReportBookModel lReportBookModel = (SgReportBookModel)SgMainModel.MainModel.ReportBookModelManager.GetModelByID(lModel.ReportBookID);

                String lCreationUser = lUserModel.Name;
                // The separately stored creation date and time are combined into one DateTime for
                // the date column.
                DateTime lCreationDate = SgDateTimeTools.ToDateTime(lModel.CreationDate, lModel.CreationTime);

                Image lImage = GetModelImage(lModel);
                // Values follow the column order from Initialize, and the model itself is passed
                // along with its row.
                AddRow(lModel, new Object[] { lImage, lModel.ID, lModel.Name, lReportBookModel.Name, lModel.DataSourceType.ToString(), lCreationDate, lCreationUser });
            }
            // Apply runs once, after every row has been added.
            Apply();
        }
        
        #endregion
    }
}
