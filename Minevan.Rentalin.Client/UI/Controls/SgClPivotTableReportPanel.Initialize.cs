using System;
using System.IO;
using System.Windows.Forms;

using Minevan.Core.App;
using Minevan.Core.UI;
using Minevan.Core.ReportComponents;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Controls
{
	/// <summary>
	/// The pivot table report panel: building the pivot table and loading the report into it.
	/// </summary>
	public partial class SgClPivotTableReportPanel
	{
		#region 'Initialization'

		/// <summary>
		/// Builds the pivot table under the toolbar and loads the report: its saved definition (OwcXmlData, with the
		/// connection of its data source put back by FixOwcXmlData) or, for a new report, the data source's
		/// connection and cube. A cube data source reads the cube file unzipped from its downloaded .dxc.
		/// </summary>
		protected void Initialize()
		{
			mPanel = new DxPanel(mContainerForm);
			mPanel.Dock = DockStyle.Fill;
			Controls.Add(mPanel);
			mPanel.BringToFront();
			// Top padding equal to the toolbar height keeps the filled panel clear of the toolbar;
			// without a toolbar it is 0.
			DockPadding.Top = mToolBar == null ? 0 : mToolBar.Height;

			int lVersion;
			// An OWCVersion setting that parses as an integer selects the pivot table version;
			// otherwise the default is used.
			mPivotTable = int.TryParse(SgClApplication.Application.SettingsManager["OWCVersion"], out lVersion)
				? DxAPivotTable.GetPivotTable(lVersion) : DxAPivotTable.GetPivotTable();
			mPivotTable.BeginInit();
			mPivotTable.Dock = DockStyle.Fill;
			mPanel.Controls.Add(mPivotTable);
			mPivotTable.EndInit();
			mPivotTable.Initialize();
			mPivotTable.UseInternalFormatting = mReportModel.UseInternalFormat;

			SgDataSourceModel lDataSource = GetReportDataSource();
			try
			{
				if (lDataSource != null)
				{
					// The cube is unzipped before the definition or connection is loaded, because
					// both read the local cube file.
					PrepareCubeFile(lDataSource);
					if (mReportModel.OwcXmlData != null && mReportModel.OwcXmlData.Trim().Length > 0)
					{
						mPivotTable.XMLData = FixOwcXmlData(mReportModel.OwcXmlData, lDataSource);
					}
					else
					{
						mPivotTable.ConnectionString = FixConnectionString(lDataSource);
						if (lDataSource.CsCommandText != null && lDataSource.CsCommandText.Length > 0)
							mPivotTable.CommandText = lDataSource.CsCommandText;
						mPivotTable.DataMember = lDataSource.CsDataMember;
					}
				}
			}
			catch (Exception e)
			{
				// A load failure is only logged; the table keeps its title and click handler and
				// stays empty.
				SgClApplication.Application.Log.Write(this, "The report " + mReportModel.Name + " could not be loaded into the pivot table\n" + e, DxLogLevel.Warning);
			}
			mPivotTable.Title = mReportModel.Name;
			mPivotTable.ClickEventEnable(true);
			mPivotTable.Click += new EventHandler(ProcessPivotTableClick);
		}

		/// <summary>
		/// The report's data source; a report synchronized with another one reads that one's.
		/// </summary>
		protected SgDataSourceModel GetReportDataSource()
		{
			// A data source set on the panel wins; otherwise that of the report in
			// DataSourceReportID is used, and 0 gives null.
			if (mDataSourceModel != null)
				return mDataSourceModel;
			SgReportModel lSourceReport = mReportModel.DataSourceReportID == 0 ? null
				: (SgReportModel)SgMainModel.MainModel.ReportModelManager.GetModelByID(mReportModel.DataSourceReportID);
			return lSourceReport == null ? null
				: (SgDataSourceModel)SgMainModel.MainModel.DataSourceModelManager.GetModelByID(lSourceReport.DataSourceID);
		}

		/// <summary>
		/// The data source's connection string with the local cube directory and the OLAP provider of this machine.
		/// </summary>
		private string FixConnectionString(SgDataSourceModel aDataSource)
		{
			// A null connection string becomes empty, and [[CUBESDIR]] becomes mPath
			// (ApplicationData\SAGEF).
			string lConnection = ("" + aDataSource.CsConnectionString).Replace("[[CUBESDIR]]", mPath);
			// Exact, case-sensitive match including the semicolon; an empty provider string leaves
			// the saved one.
			if (lConnection.IndexOf("Provider=MSOLAP;") >= 0)
			{
				string lProvider = "";
				try
				{
					lProvider = SgClApplication.OlapVersionString;
				}
				catch (Exception)
				{
					// no Analysis Services installation to ask (not Windows): the provider stays as saved
				}
				if (lProvider.Length > 0)
					lConnection = lConnection.Replace("Provider=MSOLAP;", "Provider=" + lProvider + ";");
			}
			// For a location starting with \\, every doubled backslash in the connection string is
			// collapsed to one.
			if (("" + aDataSource.DbIPAddress).StartsWith(@"\\"))
				lConnection = lConnection.Replace(@"\\", @"\");
			return lConnection;
		}

		/// <summary>
		/// For a cube data source: unzips the downloaded cube (CubesDir + location, .dxc) into the local cube
		/// directory (mPath\cube id\) unless it is there already.
		/// </summary>
		private void PrepareCubeFile(SgDataSourceModel aDataSource)
		{
			SgCubeModel lCube = aDataSource.CubeID == 0 ? null
				: (SgCubeModel)SgMainModel.MainModel.CubeModelManager.GetModelByID(aDataSource.CubeID);
			if (lCube == null)
				return;
			// CubesDir and the location are joined without a separator. The .dxc sits beside the
			// .cub path, and the copy goes to mPath\cube id\.
			string lCubePath = SgClApplication.Application.ConfigurationReader["CubesDir"] + aDataSource.DbIPAddress;
			string lFileName = Path.GetFileName(lCubePath);
			string lLocalCube = mPath + @"\" + lCube.ID + @"\" + lFileName;
			string lZipFile = lCubePath.Replace(".cub", ".dxc");
			// An existing local copy is kept; a missing .dxc means nothing to extract.
			if (File.Exists(lLocalCube) || !File.Exists(lZipFile))
				return;
			// Password: SgMD5Encrypter over the cube id followed by its name.
			ExtractZipCubeFile(lZipFile, lCube.ID.ToString(), lFileName, SgMD5Encrypter.Encode("" + lCube.ID + lCube.Name));
		}

		private void ProcessPivotTableClick(object aSource, EventArgs aEvent)
		{
			// Clicking the table makes this panel the book's selected one.
			mReportBookTabPage.SelectedReportPanel = this;
		}

		#endregion
	}
}
