/*
 * Drives the server's folder, report book and report actions through the shared TestServer and
 * checks what they stored with SQL on its database. Each test logs in, builds its own folder, book
 * and reports with the ClientModels helpers, sends an action with Execute, and then reads the
 * folder, reportbook or report table. The server and its database are shared by the whole
 * collection, so every query filters by ids the test has just created instead of counting whole
 * tables. AssertCopied and Level parse the textual accesslevel column back into SgAccessLevel with
 * Enum.Parse.
 */
using System;
using System.Data;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Xunit;

namespace Minevan.Tests.Server
{
	/// <summary>
	/// Folders, report books and reports over TCP, with the XML the client sends (SgClFolderAction,
	/// SgClReportBookAction, SgClReportAction).
	/// </summary>
	[Collection(TestServer.Collection)]
	public class ReportActionTests
	{
		/// <summary>
		/// Injected by xunit; every test class of the collection gets the same running server.
		/// </summary>
		private readonly TestServer mServer;

		public ReportActionTests(TestServer aServer)
		{
			mServer = aServer;
		}

		/// <summary>
		/// Counts the rows a query returns; the tests compare it with 0 to show that a delete
		/// removed a row.
		/// </summary>
		private int Count(string aSql)
		{
			return mServer.Query(aSql).Rows.Count;
		}

		[Fact]
		public void FolderIsCreatedRenamedAndDeleted()
		{
			SgSessionModel lSession = mServer.Login();
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, lSession, "Ventas", SgFolderType.Report);
			// The type column holds the enum member's name as text, so it is parsed back before
			// the comparison.
			DataRow lRow = mServer.Query("SELECT * FROM folder WHERE id=" + lFolder.ID).Rows[0];
			Assert.Equal(SgFolderType.Report, (SgFolderType)Enum.Parse(typeof(SgFolderType), (string)lRow["type"]));

			lFolder.Name = "Ventas 2024";
			mServer.Execute(lSession.ID, SgActionName.FolderProperties, lFolder);
			// The rename goes through FolderProperties with the same model and id, so the row is
			// changed in place.
			Assert.Equal("Ventas 2024", mServer.Query("SELECT name FROM folder WHERE id=" + lFolder.ID).Rows[0][0]);

			mServer.Execute(lSession.ID, SgActionName.DeleteFolder, lFolder);
			Assert.Equal(0, Count("SELECT * FROM folder WHERE id=" + lFolder.ID));
		}

		[Fact]
		public void ReportBookIsRenamedRestyledAndDeletedWithItsReports()
		{
			SgSessionModel lSession = mServer.Login();
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, lSession, "Libros", SgFolderType.Report);
			SgReportBookModel lBook = ClientModels.NewReportBook(mServer, lSession, "Mensual", lFolder.ID);
			SgReportModel lReport = ClientModels.NewReport(mServer, lSession, ClientModels.Report(lSession, "Ventas", lBook, SgReportDataSourceType.Fuente, 0));
			// Detalle uses Reporte as its source with lReport.ID as its parent, which makes it a
			// sub-report of Ventas; the later checks rely on this link.
			ClientModels.NewReport(mServer, lSession, ClientModels.Report(lSession, "Detalle", lBook, SgReportDataSourceType.Reporte, lReport.ID));

			lBook.Name = "Mensual 2024";
			mServer.Execute(lSession.ID, SgActionName.UpdateReportBook, lBook);
			Assert.Equal("Mensual 2024", mServer.Query("SELECT name FROM reportbook WHERE id=" + lBook.ID).Rows[0][0]);

			lBook.ReportStyle = SgReportStyle.Tile;
			mServer.Execute(lSession.ID, SgActionName.UpdateReportStyle, lBook);
			string lStyle = (string)mServer.Query("SELECT reportstyle FROM reportbook WHERE id=" + lBook.ID).Rows[0][0];
			Assert.Equal(SgReportStyle.Tile, (SgReportStyle)Enum.Parse(typeof(SgReportStyle), lStyle));

			mServer.Execute(lSession.ID, SgActionName.DeleteReportBook, lBook);
			// Deleting the book also removes its reports, so both queries must come back empty.
			Assert.Equal(0, Count("SELECT * FROM reportbook WHERE id=" + lBook.ID));
			Assert.Equal(0, Count("SELECT * FROM report WHERE reportbookid=" + lBook.ID));
		}

		[Fact]
		public void ReportBookIsPublishedWithAndWithoutCopyAndCloned()
		{
			SgSessionModel lSession = mServer.Login();
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, lSession, "Publicados", SgFolderType.Report);
			SgReportBookModel lBook = ClientModels.NewReportBook(mServer, lSession, "Trimestral", lFolder.ID);
			SgReportModel lReport = ClientModels.NewReport(mServer, lSession, ClientModels.Report(lSession, "Ventas", lBook, SgReportDataSourceType.Fuente, 0));
			SgReportModel lSubReport = ClientModels.NewReport(mServer, lSession, ClientModels.Report(lSession, "Detalle", lBook, SgReportDataSourceType.Reporte, lReport.ID));

			// Publish keeping a copy, with the open book's reports (PublishReportBookConsserveCopyWithReports).
			SgReportBookModel lCopy = (SgReportBookModel)lBook.Clone();
			// The clone still carries lBook's id, and the server's answer supplies the new book,
			// whose id must differ.
			lCopy.Name = "Trimestral publicado";
			lCopy.PublicationDate = DateTime.Now;
			// The list holds the copied book followed by the reports to copy with it; Detalle
			// still points at the original lReport.ID.
			DxXmlSerializableArrayList lList = new DxXmlSerializableArrayList();
			lList.Add(lCopy);
			lList.Add(lReport);
			lList.Add(lSubReport);
			// The answer's root element is deserialized into the new book, replacing the local
			// clone.
			lCopy = new SgReportBookModel(mServer.Execute(lSession.ID, SgActionName.PublishReportBookConsserveCopyWithReports, lList).DocumentElement, null);
			Assert.NotEqual(lBook.ID, lCopy.ID);
			AssertCopied(lCopy.ID, SgAccessLevel.Public);

			// Clone into a private book (CloneReportBook: the client sends the new book under the old id).
			SgReportBookModel lClone = new SgReportBookModel(0);
			lClone.ID = lBook.ID;
			lClone.FolderID = lFolder.ID;
			lClone.AccessLevel = SgAccessLevel.Private;
			lClone.Name = "Trimestral clon";
			lClone.Description = "";
			ClientModels.Stamp(lClone, lSession);
			// The code is the encrypted text "MINEVAN@" + name + "@" + folder id + "@" + access
			// level, for example "MINEVAN@Trimestral clon@" followed by the folder id and
			// "@Private".
			lClone.Code = SgCryptographyTools.EncryptText("MINEVAN@" + lClone.Name + "@" + lClone.FolderID + "@" + lClone.AccessLevel);
			lClone = new SgReportBookModel(mServer.Execute(lSession.ID, SgActionName.CloneReportBook, lClone).DocumentElement, null);
			Assert.NotEqual(lBook.ID, lClone.ID);
			// The clone was sent as Private, yet its copied reports are expected to be Public.
			AssertCopied(lClone.ID, SgAccessLevel.Public);

			// Publish without a copy: the book itself and its reports become public.
			lBook.PublicationDate = DateTime.Now;
			// This action returns no new book, so the original book's and report's ids are
			// checked.
			mServer.Execute(lSession.ID, SgActionName.PublicReportBookNotConsserveCopy, lBook);
			Assert.Equal(SgAccessLevel.Public, Level("SELECT accesslevel FROM reportbook WHERE id=" + lBook.ID));
			Assert.Equal(SgAccessLevel.Public, Level("SELECT accesslevel FROM report WHERE id=" + lReport.ID));
		}

		/// <summary>The book holds copies of "Ventas" and its sub-report "Detalle", which points at the copy.</summary>
		private void AssertCopied(int aBookID, SgAccessLevel aLevel)
		{
			// Sorting by id puts Ventas in row 0 and Detalle in row 1, which is the order the
			// assertions below index by.
			DataTable lReports = mServer.Query("SELECT * FROM report WHERE reportbookid=" + aBookID + " ORDER BY id");
			Assert.Equal(2, lReports.Rows.Count);
			Assert.Equal("Ventas", lReports.Rows[0]["name"]);
			// The copied Detalle must point at the copied Ventas, not at the original report.
			Assert.Equal(lReports.Rows[0]["id"], lReports.Rows[1]["datasourcereportid"]);
			// Only the first row's access level is checked.
			Assert.Equal(aLevel, (SgAccessLevel)Enum.Parse(typeof(SgAccessLevel), (string)lReports.Rows[0]["accesslevel"]));
		}

		/// <summary>
		/// Parses the first column of the first row as an SgAccessLevel name.
		/// </summary>
		private SgAccessLevel Level(string aSql)
		{
			return (SgAccessLevel)Enum.Parse(typeof(SgAccessLevel), (string)mServer.Query(aSql).Rows[0][0]);
		}

		[Fact]
		public void ReportIsCreatedUpdatedRenamedAndDeletedWithItsSubReports()
		{
			SgSessionModel lSession = mServer.Login();
			SgFolderModel lFolder = ClientModels.NewFolder(mServer, lSession, "Informes", SgFolderType.Report);
			SgReportBookModel lBook = ClientModels.NewReportBook(mServer, lSession, "Diario", lFolder.ID);
			SgReportModel lReport = ClientModels.NewReport(mServer, lSession, ClientModels.Report(lSession, "Ventas", lBook, SgReportDataSourceType.Fuente, 0));
			SgReportModel lSubReport = ClientModels.NewReport(mServer, lSession, ClientModels.Report(lSession, "Detalle", lBook, SgReportDataSourceType.Reporte, lReport.ID));
			// ReportNew2 is sent directly, and lOther is built from the server's answer, so it
			// carries the id the server assigned.
			SgReportModel lOther = new SgReportModel(mServer.Execute(lSession.ID, SgActionName.ReportNew2,
				ClientModels.Report(lSession, "Compras", lBook, SgReportDataSourceType.Fuente, 0)).DocumentElement, null);
			// Ventas, Detalle and Compras together make 3 reports in the book.
			Assert.Equal(3, Count("SELECT * FROM report WHERE reportbookid=" + lBook.ID));

			// Saving the report sends the pivot table's XML; the server keeps no connection details.
			lReport.OwcXmlData = "<xml><x:ConnectionString>Password=secreto</x:ConnectionString><x:DataMember>v</x:DataMember></xml>";
			mServer.Execute(lSession.ID, SgActionName.UPDATE_REPORT, lReport);
			// Both elements are kept but emptied, so the connection string and data member that
			// were sent are not stored.
			Assert.Equal("<xml><x:ConnectionString></x:ConnectionString><x:DataMember></x:DataMember></xml>",
				mServer.Query("SELECT owcxmldata FROM report WHERE id=" + lReport.ID).Rows[0][0]);

			lOther.Name = "Compras netas";
			// SAVE_AS_REPORT with lOther's id renames that row, as the query by lOther.ID shows.
			mServer.Execute(lSession.ID, SgActionName.SAVE_AS_REPORT, lOther);
			Assert.Equal("Compras netas", mServer.Query("SELECT name FROM report WHERE id=" + lOther.ID).Rows[0][0]);

			mServer.Execute(lSession.ID, SgActionName.DELETE_REPORT, lReport);
			// Deleting Ventas also removes its sub-report Detalle.
			Assert.Equal(0, Count("SELECT * FROM report WHERE id IN (" + lReport.ID + "," + lSubReport.ID + ")"));
			// Only Compras is left, so the count drops from 3 to 1.
			Assert.Equal(1, Count("SELECT * FROM report WHERE reportbookid=" + lBook.ID));
		}
	}
}
