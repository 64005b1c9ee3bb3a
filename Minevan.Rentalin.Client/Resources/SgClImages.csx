// Makes SgClImages.resources: plain images under the names the client asks DxResourceManager for (the tree ships none).
// Run from this folder: csharp -r:System.Drawing SgClImages.csx
using System.Drawing;
using System.Resources;

string[] lNames = { "Administration16", "Cascade16", "ChartNew16", "ChartView16", "ClosedFolder16", "Copy16", "Cube16",
	"CubeBuilding16", "CubeDownloading16", "CubeFailed16", "CubeMain16", "CubeNotCreated16", "DataBase16", "DataMart16",
	"DataMartMain16", "DataMartNew16", "DataMartRoot16", "DataSource16", "DataSourceMain16", "DataSourceNew16",
	"DataSourceRoot16", "ExcelFile16", "Export16", "HorizontalView16", "Job16", "JobMain16", "JobQueued16", "JobRunning16",
	"OpenFolder16", "Portal16", "PreView16", "Printer16", "Properties16", "Remove16", "Rentalin16", "Report16", "ReportMain16",
	"ReportRoot16", "RepositoryMain16", "RepositoryRoot16", "Save16", "SaveAs16", "Search16", "Spim16", "TabbedView16",
	"TableView16", "Task16", "TaskNew16", "TaskQueued16", "TaskRunning16", "TileView16", "ToolProject16", "ToolProjectFile16",
	"ToolProjectFileCheckIn16", "ToolProjectFileCheckOut16", "ToolProjectNew16", "Tools16", "ToolsMain16", "ToolsRoot16",
	"User16", "UserFolder16", "UserNew16", "UserRole16", "UserRoleFolder16", "ViewNew16" };
ResourceWriter lWriter = new ResourceWriter("SgClImages.resources");
foreach (string lName in lNames)
	lWriter.AddResource(lName, new Bitmap(16, 16));
Bitmap lSplash = new Bitmap(400, 250);
using (Graphics lGraphics = Graphics.FromImage(lSplash))
{
	lGraphics.Clear(Color.White);
	lGraphics.DrawString("Minevan Rentalin", new Font(FontFamily.GenericSansSerif, 24f, FontStyle.Bold), Brushes.SteelBlue, 40f, 100f);
}
lWriter.AddResource("Splash", lSplash);
Bitmap lBanner = new Bitmap(150, 300);
using (Graphics lGraphics = Graphics.FromImage(lBanner))
	lGraphics.Clear(Color.LightCoral);
lWriter.AddResource("WizardBanner", lBanner);
lWriter.Close();
