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
	/// The pivot chart report panel: building the chart and loading the report into it.
	/// </summary>
	public partial class SgClPivotChartReportPanel
	{
		#region Initialization

		/// <summary>
		/// Builds the chart under the toolbar and loads the report. A chart made from a table report of the book
		/// draws that table's data (bound to its pivot table when it is open, else to its data source); otherwise
		/// the saved definition (OwcXmlData through FixOwcXmlData) or, for a new chart, the data source's connection
		/// and cube. A cube data source reads the cube file unzipped from its downloaded .dxc.
		/// </summary>
		protected void Initialize()
		{
			mPanel = new DxPanel(mContainerForm);
			mPanel.Dock = DockStyle.Fill;
			Controls.Add(mPanel);
			mPanel.BringToFront();
			// Top padding equal to the toolbar height keeps the filled panel from lying under the
			// toolbar; without a toolbar there is no padding.
			DockPadding.Top = mToolBar == null ? 0 : mToolBar.Height;

			int lVersion;
			// An OWCVersion setting that parses as an integer picks the chart version; anything
			// else gets the default chart.
			mPivotChart = int.TryParse(Minevan.Rentalin.Client.App.SgClApplication.Application.SettingsManager["OWCVersion"], out lVersion)
				? DxAPivotChart.GetPivotChart(lVersion) : DxAPivotChart.GetPivotChart();
			mPivotChart.BeginInit();
			mPivotChart.Dock = DockStyle.Fill;
			mPanel.Controls.Add(mPivotChart);
			mPivotChart.EndInit();
			mPivotChart.Initialize();
			mPivotChart.UseInternalFormatting = mReportModel.UseInternalFormat;

			SgDataSourceModel lDataSource = GetReportDataSource();
			try
			{
				SgClPivotTableReportPanel lTablePanel = GetSourceTablePanel();
				object lTableOcx = lTablePanel == null ? null : lTablePanel.PivotTable.GetOcx();
				// The cube is unzipped before either branch, so it is in place even when the chart
				// binds to the table.
				if (lDataSource != null)
					PrepareCubeFile(lDataSource);
				// Only an open table panel whose control is an msdatasrc.DataSource feeds the
				// chart directly; otherwise the data source is used.
				if (lTableOcx is msdatasrc.DataSource)
				{
					mPivotChart.DataSource = lTableOcx;
				}
				else if (lDataSource != null)
				{
					if (mReportModel.OwcXmlData != null && mReportModel.OwcXmlData.Trim().Length > 0)
					{
						mPivotChart.XMLData = FixOwcXmlData(mReportModel.OwcXmlData, lDataSource);
					}
					else
					{
						mPivotChart.ConnectionString = FixConnectionString(lDataSource);
						if (lDataSource.CsCommandText != null && lDataSource.CsCommandText.Length > 0)
							mPivotChart.CommandText = lDataSource.CsCommandText;
						mPivotChart.DataMember = lDataSource.CsDataMember;
					}
				}
			}
			catch (Exception e)
			{
				Minevan.Rentalin.Client.App.SgClApplication.Application.Log.Write(this, "The report " + mReportModel.Name + " could not be loaded into the chart\n" + e, DxLogLevel.Warning);
			}
			mPivotChart.Title = mReportModel.Name;
			mPivotChart.ClickEventEnable(true);
			mPivotChart.Click += new EventHandler(ProcessPivotChartClick);
		}

		/// <summary>
		/// The report's data source; a chart of a table report reads the table's.
		/// </summary>
		protected SgDataSourceModel GetReportDataSource()
		{
			// A data source set on the panel wins. Otherwise the one of the report in
			// DataSourceReportID is used, where 0 means none and gives null.
			if (mDataSourceModel != null)
				return mDataSourceModel;
			SgReportModel lSourceReport = mReportModel.DataSourceReportID == 0 ? null
				: (SgReportModel)SgMainModel.MainModel.ReportModelManager.GetModelByID(mReportModel.DataSourceReportID);
			return lSourceReport == null ? null
				: (SgDataSourceModel)SgMainModel.MainModel.DataSourceModelManager.GetModelByID(lSourceReport.DataSourceID);
		}

		/// <summary>
		/// The open panel of the table report this chart was made from, if any.
		/// </summary>
		protected SgClPivotTableReportPanel GetSourceTablePanel()
		{
			if (mReportModel.DataSourceReportID == 0 || mReportBookTabPage.ReportPanelHashtable == null)
				return null;
			// A panel of another type under that id gives null, like a closed one.
			return mReportBookTabPage.ReportPanelHashtable[mReportModel.DataSourceReportID] as SgClPivotTableReportPanel;
		}

		/// <summary>
		/// The data source's connection string with the local cube directory and the OLAP provider of this machine.
		/// </summary>
		private string FixConnectionString(SgDataSourceModel aDataSource)
		{
			// A null connection string becomes empty. Example: Data Source=[[CUBESDIR]]\7\a.cub
			// becomes Data Source=<ApplicationData>\SAGEF\7\a.cub.
			string lConnection = ("" + aDataSource.CsConnectionString).Replace("[[CUBESDIR]]", mPath);
			// The match is exact and case-sensitive, semicolon included.
			if (lConnection.IndexOf("Provider=MSOLAP;") >= 0)
			{
				string lProvider = "";
				try
				{
					lProvider = Minevan.Rentalin.Client.App.SgClApplication.OlapVersionString;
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
			// No separator is added, so the location must carry it. Example: CubesDir C:\Cubes\
			// and location a.cub give C:\Cubes\a.dxc, extracted to mPath\7\a.cub for cube 7.
			string lCubePath = Minevan.Rentalin.Client.App.SgClApplication.Application.ConfigurationReader["CubesDir"] + aDataSource.DbIPAddress;
			string lFileName = Path.GetFileName(lCubePath);
			string lLocalCube = mPath + @"\" + lCube.ID + @"\" + lFileName;
			string lZipFile = lCubePath.Replace(".cub", ".dxc");
			// An existing local copy is never replaced here (Close does that when a .bak is
			// present); without a .dxc there is nothing to do.
			if (File.Exists(lLocalCube) || !File.Exists(lZipFile))
				return;
			// The zip password is SgMD5Encrypter over the cube id followed by its name; Close
			// builds the same one.
			ExtractZipCubeFile(lZipFile, lCube.ID.ToString(), lFileName, SgMD5Encrypter.Encode("" + lCube.ID + lCube.Name));
		}

		private void ProcessPivotChartClick(object aSource, EventArgs aEvent)
		{
			// Clicking the chart makes this panel the book's selected one.
			mReportBookTabPage.SelectedReportPanel = this;
		}

		#endregion
	}
}
