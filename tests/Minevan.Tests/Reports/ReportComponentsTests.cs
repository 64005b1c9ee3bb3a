/*
 * Tests the pivot table and pivot chart wrappers and the cube schema reader with version 11
 * components. Definition is a pivot table XML description (connection, data member and caption)
 * that a table loads through XMLData and writes back. The chart test binds a chart to a table
 * loaded from the same description. The schema test builds a local cube file through an ADODB
 * connection, then reads its dimensions, levels and measures back.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Minevan.Core.ReportComponents;
using Minevan.Core.ReportComponents.OWCv11;
using Minevan.Rentalin.Common.CubeSchema;
using Xunit;

namespace Minevan.Tests.Reports
{
	/// <summary>
	/// The report components (Minevan.Core.ReportComponents) over the OWC11 stand-ins (run under Xvfb).
	/// </summary>
	public class ReportComponentsTests
	{
		/// <summary>
		/// The elements sit in the Office Excel namespace under the x prefix. The Caption inside
		/// TitleBar is what Title reads back.
		/// </summary>
		private const string Definition =
			"<xml xmlns:x=\"urn:schemas-microsoft-com:office:excel\"><x:PivotTable>"
			+ "<x:ConnectionString>Provider=MSOLAP;Data Source=C:\\Cubos\\Ventas.cub</x:ConnectionString>"
			+ "<x:DataMember>Ventas</x:DataMember><x:CommandText></x:CommandText>"
			+ "<x:TitleBar><x:Caption>Ventas por zona</x:Caption><x:Visible>1</x:Visible></x:TitleBar>"
			+ "</x:PivotTable></xml>";

		[Fact]
		public void PivotTableIsVersion11AndItsXmlDataRoundTrips()
		{
			Assert.Equal(11, DxAPivotTable.GetVersion());
			// The factory called without a version is expected to return the version 11 class.
			using (DxAPivotTable lTable = DxAPivotTable.GetPivotTable())
			{
				Assert.IsType<DxPivotTable>(lTable);
				int lLoaded = 0;
				lTable.CubeLoadedEvent += delegate { lLoaded++; };
				// Dock is set between BeginInit and EndInit, and Initialize runs before XMLData is
				// assigned; this test follows that order.
				lTable.BeginInit();
				lTable.Dock = DockStyle.Fill;
				lTable.EndInit();
				lTable.Initialize();
				lTable.XMLData = Definition;

				// Loading the definition raises CubeLoadedEvent exactly once.
				Assert.Equal(1, lLoaded);
				Assert.Equal("Ventas", lTable.DataMember);
				Assert.Equal("Ventas por zona", lTable.Title);
				Assert.Equal(DataSourceTypeEnum.Multidimensional, lTable.DataSourceType);

				lTable.Title = "Ventas por mes";
				// The changed title is expected to appear in the XML read back.
				string lSaved = lTable.XMLData;
				using (DxAPivotTable lOther = DxAPivotTable.GetPivotTable(11))
				{
					lOther.XMLData = lSaved;
					Assert.Equal("Ventas por mes", lOther.Title);
					Assert.Equal(lTable.ConnectionString, lOther.ConnectionString);
					// Loading the saved XML into a second table and reading it again yields
					// identical text.
					Assert.Equal(lSaved, lOther.XMLData);
				}
			}
		}

		[Fact]
		public void PivotChartBoundToAPivotTable()
		{
			using (Form lForm = new Form())
			using (DxAPivotTable lTable = DxAPivotTable.GetPivotTable(11))
			{
				DxAPivotChart lChart = DxAPivotChart.GetPivotChart(11);
				Assert.IsType<DxPivotChart>(lChart);
				lTable.XMLData = Definition;
				lChart.BeginInit();
				lChart.Dock = DockStyle.Fill;
				lForm.Controls.Add(lChart);
				lChart.EndInit();
				lChart.Initialize();
				// GetOcx exposes the table's underlying control object, which the chart takes as
				// its data source.
				lChart.DataSource = lTable.GetOcx();
				lChart.Title = "Gráfico de ventas";

				Assert.Same(lTable.GetOcx(), lChart.DataSource);
				Assert.Equal(DataSourceTypeEnum.PivotTable, lChart.DataSourceType);
				// The chart reuses the table's connection object instead of getting its own.
				Assert.Same(lTable.Connection, lChart.Connection);
				Assert.Contains("Ventas por zona", lChart.XMLData);
				Assert.Equal("Gráfico de ventas", lChart.Title);

				// Clicks on the chart reach the control's Click only while enabled.
				int lClicks = 0;
				lChart.Click += delegate { lClicks++; };
				// OnClick is protected, so reflection invokes it on the chart's first child
				// control to simulate a click on the chart surface.
				MethodInfo lOnClick = typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic);
				Control lInner = lChart.Controls[0];
				lChart.ClickEventEnable(true);
				lOnClick.Invoke(lInner, new object[] { EventArgs.Empty });
				lChart.ClickEventEnable(false);
				lOnClick.Invoke(lInner, new object[] { EventArgs.Empty });
				// Only the click made while enabled reached the chart's Click handler.
				Assert.Equal(1, lClicks);

				lChart.CheckStatus();
				lChart.CloseConnection();
				// CloseConnection is expected to take the chart off its form.
				Assert.Empty(lForm.Controls);
			}
		}

		[Fact]
		public void CubeSchemaReadsACubeWrittenThroughTheLocalCubePath()
		{
			string lFile = Path.Combine(Path.Combine(Path.GetTempPath(), "minevan-tests"), "Ventas.cub");
			// Any existing cube file is deleted so that CREATECUBE builds a new one.
			if (File.Exists(lFile))
				File.Delete(lFile);
			// The server's physical cube build: LOCATION and CREATECUBE opened with MSOLAP.
			ADODB.Connection lConnection = new ADODB.ConnectionClass();
			lConnection.Provider = "MSOLAP.2";
			// The LOCATION and CREATECUBE pair in the connection string has MSOLAP create the
			// local cube file when the connection opens.
			lConnection.Open("LOCATION=" + lFile + ";\nCREATECUBE=CREATE CUBE Ventas\n  (\n"
				+ "DIMENSION [Zona], LEVEL [Todas] TYPE ALL, LEVEL [Region], LEVEL [Ciudad],\n"
				+ "DIMENSION [Tiempo] TYPE TIME, LEVEL [Anio] TYPE YEAR,\n"
				+ "MEASURE [Importe] FUNCTION SUM FORMAT 'Standard', MEASURE [Unidades] FUNCTION COUNT\n  )\n", "", "", 0);
			lConnection.Close();

			SgCubeSchema lSchema = new SgCubeSchema();
			// The test expects the ALL-type level to be left out of the schema, so Zona's first
			// two levels are Region and Ciudad.
			lSchema.FillFromCubeFileSchema(1, lFile);

			Assert.Equal("Ventas", lSchema.Name);
			Assert.Equal(2, lSchema.Dimensions.Count);
			SgDimensionSchema lZona = (SgDimensionSchema)lSchema.Dimensions[0];
			Assert.Equal("Zona", lZona.Name);
			Assert.Equal(new string[] { "Region", "Ciudad" },
				new string[] { ((SgLevelSchema)lZona.Levels[0]).Name, ((SgLevelSchema)lZona.Levels[1]).Name });
			Assert.Equal("Tiempo", ((SgDimensionSchema)lSchema.Dimensions[1]).Name);
			// Measures keep their declaration order.
			Assert.Equal(2, lSchema.Measures.Count);
			Assert.Equal("Importe", ((SgMeasureSchema)lSchema.Measures[0]).Name);
			Assert.Equal("Unidades", ((SgMeasureSchema)lSchema.Measures[1]).Name);
		}
	}
}
