/*
 * Runs the whole tool workflow against the shared test server, one action after another. It
 * creates a tool with an uploaded file, replaces that file, and creates a project whose working
 * copy comes from the tool file. It then checks that file out and back in, records a modification,
 * and deletes the project and the tool. Each step feeds the next: the ids that actions return
 * become paths under the server's data folder and keys in the SQL that the assertions read.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Xunit;

namespace Minevan.Tests.Server
{
	/// <summary>
	/// Tools, tool projects, project files (check-out, check-in) and file modifications over TCP. The client has
	/// no tool actions yet, so the XML is the one the server's actions read: a tool goes with its file content
	/// in one list, a check-in sends the file content under the project file's id.
	/// </summary>
	[Collection(TestServer.Collection)]
	public class ToolActionTests
	{
		private readonly TestServer mServer;

		public ToolActionTests(TestServer aServer)
		{
			mServer = aServer;
			// Makes sure a current application exists before any model or action code runs.
			TestApplication.EnsureCurrent();
		}

		/// <summary>The content of a local file as the client uploads it.</summary>
		private static SgToolFileContent Upload(string aName, string aText)
		{
			// A fresh GUID folder for each call means uploads with the same file name never
			// collide.
			string lDir = Path.Combine(Path.GetTempPath(), "minevan-tool-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(lDir);
			string lPath = Path.Combine(lDir, aName);
			File.WriteAllText(lPath, aText);
			SgToolFileContent lContent = new SgToolFileContent(lPath);
			// The folder is removed right after the content object is built, so that object must
			// already hold the text; the later asserts that read the text on the server show it
			// does.
			Directory.Delete(lDir, true);
			return lContent;
		}

		[Fact]
		public void ToolProjectFileIsCheckedOutCheckedInAndItsChangeRecorded()
		{
			SgSessionModel lSession = mServer.Login();
			SgToolModel lTool = new SgToolModel(0);
			lTool.Name = "Presupuesto";
			lTool.Description = "";
			ClientModels.Stamp(lTool, lSession);
			lTool.Type = SgToolType.ExcelFile;
			DxXmlSerializableArrayList lUpload = new DxXmlSerializableArrayList();
			lUpload.Add(lTool);
			lUpload.Add(Upload("presupuesto.xls", "versión 1"));
			// The server replies with the stored tool, and its assigned ID replaces the 0 the
			// model was created with.
			lTool = new SgToolModel(mServer.Execute(lSession.ID, SgActionName.ToolNew, lUpload).DocumentElement, null);
			// Tool files are kept at tools/<tool id>/<original file name>.
			string lToolFile = Path.Combine(mServer.DataFolder, "tools", lTool.ID.ToString(), "presupuesto.xls");
			Assert.Equal("versión 1", File.ReadAllText(lToolFile));

			lUpload = new DxXmlSerializableArrayList();
			lUpload.Add(lTool);
			lUpload.Add(Upload("presupuesto.xls", "versión 2"));
			// Sending new content through ToolProperties overwrites the same path, so lToolFile
			// still points at it.
			mServer.Execute(lSession.ID, SgActionName.ToolProperties, lUpload);
			Assert.Equal("versión 2", File.ReadAllText(lToolFile));

			// A project of the tool gets a working copy of each tool file.
			SgToolProjectModel lProject = new SgToolProjectModel(0);
			lProject.Name = "Presupuesto 2024";
			lProject.Description = "";
			ClientModels.Stamp(lProject, lSession);
			lProject.ToolID = lTool.ID;
			lProject = new SgToolProjectModel(mServer.Execute(lSession.ID, SgActionName.ToolProjectNew, lProject).DocumentElement, null);
			// ToolProjectNew returns only the project, so its file is looked up by query; Rows[0]
			// fits because the tool has exactly one file.
			DataRow lRow = mServer.Query("SELECT * FROM toolprojectfile WHERE toolprojectid=" + lProject.ID).Rows[0];
			SgToolProjectFileModel lFile = new SgToolProjectFileModel(mServer.GetModel(lSession.ID, "ToolProjectFile", (int)lRow["id"]), null);
			string lWorkingCopy = Path.Combine(mServer.DataFolder, "toolswork", lFile.ID.ToString(), "presupuesto.xls");
			Assert.Equal("versión 2", File.ReadAllText(lWorkingCopy));

			// The checkout request carries the user who takes the file, and the following assert
			// reads it back from currentuserid.
			lFile.CurrentUserID = lSession.UserID;
			mServer.Execute(lSession.ID, SgActionName.ToolProjectFileCheckout, lFile);
			Assert.Equal(lSession.UserID, mServer.Query("SELECT currentuserid FROM toolprojectfile WHERE id=" + lFile.ID).Rows[0][0]);

			SgToolFileContent lChanged = Upload("presupuesto.xls", "cifras de marzo");
			lChanged.ID = lFile.ID;
			mServer.Execute(lSession.ID, SgActionName.ToolProjectFileCheckin, lChanged);
			Assert.Equal("cifras de marzo", File.ReadAllText(lWorkingCopy));
			// After check-in, currentuserid is back to 0, so nobody holds the file.
			Assert.Equal(0, mServer.Query("SELECT currentuserid FROM toolprojectfile WHERE id=" + lFile.ID).Rows[0][0]);

			SgToolProjectFileModificationModel lChange = new SgToolProjectFileModificationModel(0);
			lChange.Name = "Marzo";
			lChange.Description = "";
			ClientModels.Stamp(lChange, lSession);
			lChange.ToolProjectID = lProject.ID;
			lChange.ToolProjectFileID = lFile.ID;
			lChange.UserID = lSession.UserID;
			lChange.Status = "checkin";
			mServer.Execute(lSession.ID, SgActionName.ToolProjectFileModificationNew, lChange);
			Assert.Equal(1, mServer.Query("SELECT * FROM toolprojectfilemodification WHERE toolprojectfileid=" + lFile.ID).Rows.Count);

			mServer.Execute(lSession.ID, SgActionName.ToolProjectDelete, lProject);
			mServer.Execute(lSession.ID, SgActionName.ToolDelete, lTool);
			Assert.Equal(0, mServer.Query("SELECT * FROM toolproject WHERE id=" + lProject.ID).Rows.Count);
			Assert.Equal(0, mServer.Query("SELECT * FROM tool WHERE id=" + lTool.ID).Rows.Count);
		}
	}
}
