/*
 * Covers actions that span sessions or touch server files: searching report books, the updates one
 * session's change queues for another, downloading an update file block by block, and licence
 * checks with no licence file. Each test logs in its own sessions and creates its own data. The
 * update-file test writes into the server's updatefiles folder and reloads the list. In finally it
 * deletes the file and reloads again, so the folder returns to how it was. Answers arrive as XML
 * and are read with the client's model classes.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Xunit;

namespace Minevan.Tests.Server
{
	/// <summary>
	/// What spans sessions: search, the updates one session's change sends to another, file blocks of an update
	/// file, and the licence checks of the minimum licence (no licence file), over TCP with the client's XML.
	/// </summary>
	[Collection(TestServer.Collection)]
	public class SessionActionTests
	{
		private readonly TestServer mServer;

		public SessionActionTests(TestServer aServer)
		{
			mServer = aServer;
		}

		[Fact]
		public void SearchFindsReportBooksByName()
		{
			SgSessionModel lSession = mServer.Login();
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, lSession, "Búsquedas", SgFolderType.Report);
			SgReportBookModel lBook = ClientModels.NewReportBook(mServer, lSession, "Cierre Semestral", lFolder.ID);
			// Both book names contain "Cierre", but only the first contains "semestral"; the
			// lower-case search word must match the capitalised name.
			ClientModels.NewReportBook(mServer, lSession, "Cierre anual", lFolder.ID);

			// SgClSearchQueryPanel: one parameter set per item type, with the common options' criterion and user.
			SgSearchParameters lParameters = new SgSearchParameters(lSession.UserID);
			lParameters.SearchItemType = SgSearchItemType.ReportBook;
			lParameters.SearchCriteria = "Nombre y descripción";
			lParameters.UserId = lSession.UserID;
			lParameters.UpdateType = DxSearchParameters.DxSearchItemUpdateType.None;
			lParameters.SearchWords = "semestral";
			SgSearchResults lResults = new SgSearchResults(mServer.Execute(lSession.ID, SgActionName.SEARCH_PERFORM, lParameters).DocumentElement);

			Assert.Equal(1, lResults.TotalResultsCount);
			// Result ids are grouped by model type key, and the first key holds the report books
			// found.
			ArrayList lIDs = lResults.GetModelIdsByModelKey((string)lResults.GetModelTypeKeys()[0]);
			Assert.Equal(lBook.ID.ToString(), lIDs[0].ToString());

			// a cube search that finds none, with its reports asked for (SgClCubeModelSearchTabPage)
			lParameters.SearchItemType = SgSearchItemType.Cube;
			// The same parameter set is reused for the cube search, with the mGetReports option
			// added.
			lParameters.Add("mGetReports", true);
			Assert.Equal(0, new SgSearchResults(mServer.Execute(lSession.ID, SgActionName.SEARCH_PERFORM, lParameters).DocumentElement).TotalResultsCount);
		}

		[Fact]
		public void ChangeOfOneSessionReachesAnotherSessionsUpdates()
		{
			SgSessionModel lWriter = mServer.Login();
			SgSessionModel lReader = mServer.Login();
			// Reads the reader's updates once before the writer acts, so the next answer can be
			// checked for the writer's change.
			mServer.Execute(lReader.ID, SgActionName.UPDATE_ACTION, (string)null);

			SgFolderModel lFolder = ClientModels.NewFolder(mServer, lWriter, "Compartida", SgFolderType.Report);

			// SgClUpdateManager.LoadUpdates
			XmlDocument lAnswer = mServer.Execute(lReader.ID, SgActionName.UPDATE_ACTION, (string)null);
			DxXmlSerializableArrayList lUpdates = new DxXmlSerializableArrayList(lAnswer.DocumentElement, new SgXmlInstantiator());
			SgModelUpdate lUpdate = null;
			// Other tests may have queued updates too, so the folder's update is picked out by
			// model type and id.
			foreach (SgModelUpdate lEach in lUpdates)
				if (lEach.Model is SgFolderModel && lEach.Model.ID == lFolder.ID)
					lUpdate = lEach;
			Assert.NotNull(lUpdate);
			Assert.Equal(SgActionName.FolderNew, lUpdate.ActionName);
			Assert.Equal("Compartida", lUpdate.Model.Name);
			// A third call returns no child elements, which shows the updates were handed out only
			// once.
			Assert.Equal(0, mServer.Execute(lReader.ID, SgActionName.UPDATE_ACTION, (string)null).DocumentElement.ChildNodes.Count);
		}

		[Fact]
		public void UpdateFileIsSentInBlocksAndItsBlockRemoved()
		{
			// 150000 bytes from a fixed seed (7), enough for more than one block, as the assertion
			// below requires.
			byte[] lContent = new byte[150000];
			new Random(7).NextBytes(lContent);
			string lFile = Path.Combine(mServer.DataFolder, "updatefiles", "complemento.dat");
			File.WriteAllBytes(lFile, lContent);
			SgSessionModel lAdmin = mServer.Login();
			mServer.Execute(lAdmin.ID, SgActionName.ApplicationReloadUpdateFiles, (string)null);
			try
			{
				// SgClApplication.InitUpdateFile: a session for the download, the files from the main model,
				// then SgClBlockDownloadThreadHandler: the blocks one by one, then the block is removed.
				SgSessionModel lSession = new SgSessionModel(mServer.Execute(0, SgActionName.GetAllModelUpdateFiles, (string)null).DocumentElement, null);
				XmlElement lElement = (XmlElement)mServer.GetMainModel(lSession.ID).SelectSingleNode("/*/UpdateFiles/UpdateFile[@name='complemento.dat']");
				SgModelUpdateFile lUpdateFile = new SgModelUpdateFile(lElement, null);
				SgBlockInfoModel lBlock = new SgBlockInfoModel(mServer.Execute(lSession.ID, SgActionName.GetModelUpdateFileBlock, lUpdateFile).DocumentElement, null);
				Assert.True(lBlock.BlockCount > 1);

				MemoryStream lReceived = new MemoryStream();
				for (int i = 0; i < lBlock.BlockCount; i++)
				{
					// GET_NEXT_BLOCK returns base64 text rather than XML, so it is sent through
					// Connector; CurrentIndex selects the block and goes up by one after each
					// call.
					byte[] lBytes = Convert.FromBase64String(mServer.Connector.ExecuteAction(lSession.ID, SgActionName.GET_NEXT_BLOCK, lBlock.Serialize().OuterXml));
					lReceived.Write(lBytes, 0, lBytes.Length);
					lBlock.CurrentIndex++;
				}
				mServer.Execute(lSession.ID, SgActionName.RemoveServerBlock, lBlock);

				Assert.Equal(lContent, lReceived.ToArray());
				// After RemoveServerBlock, asking again for block 0 returns <NULL/>.
				lBlock.CurrentIndex = 0;
				Assert.Equal("NULL", mServer.Execute(lSession.ID, SgActionName.GET_NEXT_BLOCK, lBlock).DocumentElement.Name);
			}
			finally
			{
				File.Delete(lFile);
				mServer.Execute(lAdmin.ID, SgActionName.ApplicationReloadUpdateFiles, (string)null);
			}
		}

		[Fact]
		public void MinimumLicenceRefusesASecondActiveUser()
		{
			SgSessionModel lSession = mServer.Login();
			SgUserModel lUser = new SgUserModel(0);
			ClientModels.Stamp(lUser, lSession);
			lUser.Name = "";
			lUser.FirstName = "Luis";
			lUser.LastName = "Gómez";
			// The password is sent MD5-encoded with SgMD5Encrypter.
			lUser.Password = SgMD5Encrypter.Encode("tres");
			lUser.Email = "";
			lUser.UserRoleID = 1;
			lUser.UserState = SgUserState.Active;

			// SgClUserAction.ExecuteNew asks before sending an active user: <NULL/> means over the licence.
			Assert.Equal("NULL", mServer.Execute(lSession.ID, SgActionName.IsTheNewUserDisponible, lUser).DocumentElement.Name);
		}

		[Fact]
		public void LicenceThatDoesNotDecryptIsRefused()
		{
			SgSessionModel lSession = mServer.Login();
			// Counts the license rows before the upload so the count can be compared afterward.
			int lRows = mServer.Query("SELECT * FROM license").Rows.Count;

			// SgClLicenseAction.ExecuteUploadLicense: the file's text goes in CheckSum.
			SgLicenseModel lLicense = new SgLicenseModel(0);
			DateTime lNow = DateTime.Now;
			// The creation and change stamps are the current date and time, converted to the int
			// forms the model holds.
			lLicense.CreationDate = lNow.ToIntDate();
			lLicense.CreationTime = lNow.ToIntTime();
			lLicense.LastChangeDate = lLicense.CreationDate;
			lLicense.LastChangeTime = lLicense.CreationTime;
			lLicense.CheckSum = "esto no es una licencia";

			Assert.Equal("NULL", mServer.Execute(lSession.ID, SgActionName.LicenseUpload, lLicense).DocumentElement.Name);
			// A refused upload adds no row and writes no file at the LicenseFile path.
			Assert.Equal(lRows, mServer.Query("SELECT * FROM license").Rows.Count);
			Assert.False(File.Exists(mServer.Settings["LicenseFile"]));
		}
	}
}
