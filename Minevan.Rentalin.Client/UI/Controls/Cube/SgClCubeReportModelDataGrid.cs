using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Controls.Base.Search;
using Minevan.Rentalin.Client.UI.Controls.Cube.Search;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Client.UI.Controls.Report;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Client.UI;

namespace Minevan.Rentalin.Client.UI.Controls.Cube
{
	/// <summary>
	/// Represents a data grid to view cube models and the report models associated to each of them
	/// </summary>
	public class SgClCubeReportModelDataGrid : DxMasterDetailDataGrid
	{
		private bool mShowReportsAssociated = true;
		private bool mShowDimensions = false;
		private bool mShowLevels = false;

		/// <summary>
		/// Indicate if the association between the cube models and their report models should be showed
		/// </summary>
		public bool ShowReportsAssociated
		{
			set
			{
				// The setters do nothing when the value is unchanged, so each flag must match
				// whether the relation is currently present.
				if(value == mShowReportsAssociated) return;
				if(value)
				{
					AddRelationsForChildTableIndex(0);
				}
				else
				{
					RemoveRelationsForChildTableIndex(0);
				}
				mShowReportsAssociated = value;
				
			}
			get{ return mShowReportsAssociated;}
		}
		/// <summary>
		/// Indicate if the association between the cube models and their dimensions should be showed
		/// </summary>
		public bool ShowDimensions
		{
			set
			{
				if(value == mShowDimensions) return;
				if(value)
				{
					// The child table name is the enum member's name and must match the name given
					// to AddChildTable in Initialize.
					AddRelationsForChildTableName(""+SgClCubeModelSearchTabPage.MoreInfo.Dimensiones);
					if (mShowLevels) 
					{
						RemoveRelationsForChildTableName(""+SgClCubeModelSearchTabPage.MoreInfo.Niveles);
						mShowLevels = false;
					}
				}
				else
				{
					RemoveRelationsForChildTableName(""+SgClCubeModelSearchTabPage.MoreInfo.Dimensiones);
				}
				mShowDimensions = value;
				
			}
			get{ return mShowDimensions;}
		}
		
		/// <summary>
		/// Indicate if the association between the cube models and their levels should be showed
		/// </summary>
		public bool ShowLevels
		{
			set
			{
				if(value == mShowLevels) return;
				if(value)
				{
					AddRelationsForChildTableName(""+SgClCubeModelSearchTabPage.MoreInfo.Niveles);
					if (mShowDimensions) 
					{
						RemoveRelationsForChildTableName(""+SgClCubeModelSearchTabPage.MoreInfo.Dimensiones);
						mShowDimensions = false;
					}
				}
				else
				{
					RemoveRelationsForChildTableName(""+SgClCubeModelSearchTabPage.MoreInfo.Niveles);
				}
				mShowLevels = value;
				
			}
			get{ return mShowLevels;}
		}

		/// <summary>
		/// Default constructor
		/// </summary>
		/// <param name="aContainerForm"></param>
		public SgClCubeReportModelDataGrid(DxForm aContainerForm):base(aContainerForm)
		{
			Initialize();
		}

		/// <summary>
		/// Initializes the columns, child tables and relations of the grid
		/// </summary>
		protected virtual void Initialize()
		{
			FullRowSelection = true;
			Width = 300;
			Height = 200;
			
			// add row columns to the grid
			AddColumn("Image"				, typeof(Image), 20);
			AddColumn("Id"					,typeof(int), 35);
			AddColumn("Nombre"				, typeof(string), 280);
			AddColumn("Fecha creacion"		, typeof(DateTime), 0);
			AddColumn("Creado por"			, typeof(string), 100);
			
			// add child table columns to the grid
			AddChildTableColumn("Image"				, typeof(Image), 20);
			AddChildTableColumn("Id"				, typeof(int), 35);
			AddChildTableColumn("Nombre"			, typeof(string), 170);
			AddChildTableColumn("Libro"				, typeof(string), 170);
			AddChildTableColumn("Fecha creacion"	, typeof(DateTime), 0);
			AddChildTableColumn("Creado por"		, typeof(string), 100);
			// CubeId links each report row to its cube's Id through the relation below.
			AddChildTableColumn("CubeId"			, typeof(int), 100);
			// add a relationship between the cube model and their associated report models
			AddDataRelation("Ver reportes relacionados", new string[]{"Id"}, new string[]{"CubeId"});
			
			
			AddChildTable(""+Minevan.Rentalin.Client.UI.Controls.Cube.Search.SgClCubeModelSearchTabPage.MoreInfo.Niveles);
			AddChildTableColumn(""+Minevan.Rentalin.Client.UI.Controls.Cube.Search.SgClCubeModelSearchTabPage.MoreInfo.Niveles, "Id", typeof(int), 35);
			AddChildTableColumn(""+Minevan.Rentalin.Client.UI.Controls.Cube.Search.SgClCubeModelSearchTabPage.MoreInfo.Niveles, "Dimension", typeof(string), 170);
			AddChildTableColumn(""+Minevan.Rentalin.Client.UI.Controls.Cube.Search.SgClCubeModelSearchTabPage.MoreInfo.Niveles, "Nivel", typeof(string), 170);
			
			// Joins the cube Id to the child Id. AddCubeDimensionLevel writes the cube ID into
			// that Id column.
			AddDataRelation("Ver dimensiones y niveles asociados", new string[]{"Id"}, new string[]{"Id"}, ""+Minevan.Rentalin.Client.UI.Controls.Cube.Search.SgClCubeModelSearchTabPage.MoreInfo.Niveles);
			// Records the relation added just above, so that ShowLevels = false below really
			// removes it.
			mShowLevels = true;
			
			AddChildTable(""+Minevan.Rentalin.Client.UI.Controls.Cube.Search.SgClCubeModelSearchTabPage.MoreInfo.Dimensiones);
			AddChildTableColumn(""+Minevan.Rentalin.Client.UI.Controls.Cube.Search.SgClCubeModelSearchTabPage.MoreInfo.Dimensiones, "Id", typeof(int), 35);
			AddChildTableColumn(""+Minevan.Rentalin.Client.UI.Controls.Cube.Search.SgClCubeModelSearchTabPage.MoreInfo.Dimensiones, "Dimension", typeof(string), 170);
			
			AddDataRelation("Ver dimensiones asociadas", new string[]{"Id"}, new string[]{"Id"}, ""+Minevan.Rentalin.Client.UI.Controls.Cube.Search.SgClCubeModelSearchTabPage.MoreInfo.Dimensiones);
			// The dimension relation is removed right away while mShowDimensions stays false, so
			// ShowDimensions = false below changes nothing and the flag stays true to the grid.
			RemoveRelationsForChildTableName(""+Minevan.Rentalin.Client.UI.Controls.Cube.Search.SgClCubeModelSearchTabPage.MoreInfo.Dimensiones);
			
			
			// mShowReportsAssociated starts true, so this call removes the report relation.
			ShowReportsAssociated = false;
			ShowDimensions = false;
			ShowLevels = false;
		}
		
		/// <summary>
		/// Add a list of cube models to the data grid
		/// </summary>
		/// <param name="aCubeModels"></param>
		public void PopulateCubeModels(ArrayList aCubeModels)
		{
			// populate the data grid
			DateTime lCreationDate;
			Image lImage;
			string lCreatedBy;
			SgUserModel lCreationUser;
			
			foreach(SgModel lCurrentCubeModel in aCubeModels)			
			{
				lCreationUser = (SgUserModel)SgMainModel.MainModel.UserModelManager.GetModelByID(lCurrentCubeModel.CreationUserID);
				lCreatedBy = lCreationUser.Name;
				lCreationDate = SgDateTimeTools.ToDateTime(lCurrentCubeModel.CreationDate, lCurrentCubeModel.CreationTime);
				lImage = GetModelImage(lCurrentCubeModel);
				
				// Values must follow the column order: Image, Id, Nombre, Fecha creacion, Creado
				// por.
				AddRow(lCurrentCubeModel, new object[] { lImage, lCurrentCubeModel.ID, lCurrentCubeModel.Name, lCreationDate, lCreatedBy });
			}
		}

		/// <summary>
		/// Add a report model to the collection of a cube model
		/// </summary>
		/// <param name="aCubeId"></param>
		/// <param name="aReportModel"></param>
		public void AddReportModel(int aCubeId, SgReportModel aReportModel)
		{
			DateTime lCreationDate;
			Image lImage;
			string lCreatedBy;
			SgUserModel lCreationUser;
			SgReportBookModel lReportBook;
			
			lCreationUser = (SgUserModel)SgMainModel.MainModel.UserModelManager.GetModelByID(aReportModel.CreationUserID);
			lReportBook = (SgReportBookModel)SgMainModel.MainModel.ReportBookModelManager.GetModelByID(aReportModel.ReportBookID);
			lCreatedBy = lCreationUser.Name;
			lCreationDate = SgDateTimeTools.ToDateTime(aReportModel.CreationDate, aReportModel.CreationTime);
			lImage = GetModelImage(aReportModel);

			// Values follow the child column order, with the cube ID last to fill CubeId.
			AddChildTableRow(aReportModel, new object[] { lImage, aReportModel.ID, aReportModel.Name, lReportBook.Name, lCreationDate, lCreatedBy, aCubeId });
		}

		/// <summary>
		/// Gets the Application
		/// </summary>
		protected SgClApplication Application
		{
			get{ return SgClApplication.Application;}
		}

		/// <summary>
		/// Returns the default image for a model type
		/// </summary>
		/// <param name="aModel"></param>
		/// <returns></returns>
		protected Image GetModelImage(SgModel aModel)
		{
			// A new resource manager is created for every row added.
			DxResourceManager lResManager  = new DxResourceManager(typeof(SgClMainForm));
			string lResourceName = "ChartView16";
			lResourceName = SgClModelUITools.ModelUITools.GetModelSmallImageResourceName(aModel);
			return lResManager.GetImage(lResourceName);
		}

		/// <summary>
		/// Gets the context menu for the selected item in the DataGrid
		/// </summary>
		/// <returns></returns>
		protected override DxContextMenu GetContextMenu()
		{
			ArrayList lSelectedData = this.GetSelectedData();
			if(lSelectedData == null || lSelectedData.Count == 0)
				return base.GetContextMenu();

			// Only a first selected item that is an SgModel gets a model menu. Any other non-empty
			// selection gets null.
			if(lSelectedData[0] is SgModel)
			{
				return SgClModelUITools.ModelUITools.GetContextMenuForModel(ContainerForm, (SgModel)lSelectedData[0]);
			}

			return null;
		}

		/// <summary>
		/// Marks the Action for this DataGrid and call base Method
		/// </summary>
		/// <param name="e"></param>
		protected override void OnDoubleClick(EventArgs e)
		{
			ArrayList lSelectedData = this.GetSelectedData();
			// Action is set before the base handler runs so that the base sees it. The cast
			// requires the first selected item to be an SgModel.
			if(lSelectedData != null && lSelectedData.Count > 0)
				Action = SgClModelUITools.ModelUITools.GetModelDefaultAction((SgModel)lSelectedData[0]);

			base.OnDoubleClick(e);
		}

		/// <summary>
		/// Gets the MainModel
		/// </summary>
		protected SgClMainModel MainModel
		{
			get{ return (SgClMainModel)SgClApplication.Application.MainModel;}
		}

		/// <summary>
		/// Agrega la dimension y el nivel a un cubo
		/// </summary>
		/// <param name="aCubeID"></param>
		/// <param name="aDimension"></param>
		/// <param name="aLevel"></param>
		public void AddCubeDimensionLevel(int aCubeID, string aDimension, string aLevel)
		{
			// The cube model is the row object. The values fill Id, Dimension and Nivel in that
			// order.
			AddChildTableRow(Minevan.Rentalin.Client.UI.Controls.Cube.Search.SgClCubeModelSearchTabPage.MoreInfo.Niveles.ToString(), SgMainModel.MainModel.CubeModelManager.GetModelByID(aCubeID), new object[]{aCubeID, aDimension, aLevel});
		}
		
		/// <summary>
		/// Agrega la dimension a un cubo
		/// </summary>
		/// <param name="aCubeID"></param>
		/// <param name="aDimension"></param>
		public void AddCubeDimension(int aCubeID, string aDimension)
		{
			AddChildTableRow(Minevan.Rentalin.Client.UI.Controls.Cube.Search.SgClCubeModelSearchTabPage.MoreInfo.Dimensiones.ToString(), SgMainModel.MainModel.CubeModelManager.GetModelByID(aCubeID), new object[]{aCubeID, aDimension});
		}
	}
}
