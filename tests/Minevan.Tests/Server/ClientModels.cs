using System;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;

namespace Minevan.Tests.Server
{
	/// <summary>
	/// Models filled and sent the way the client's actions do (the SgCl*Action classes), for tests that need one to work on.
	/// Each method sends the model and returns the server's answer as a model (with its new id).
	/// </summary>
	public static class ClientModels
	{
		/// <summary>Stamps a new model as the client's wizards do: now, by the session's user.</summary>
		public static void Stamp(SgModel aModel, SgSessionModel aSession)
		{
			// DateTime.Now is read once, so all four stamps hold the same date and time, even if
			// the call straddles midnight.
			DateTime lNow = DateTime.Now;
			aModel.CreationDate = lNow.ToIntDate();
			aModel.CreationTime = lNow.ToIntTime();
			aModel.LastChangeDate = lNow.ToIntDate();
			aModel.LastChangeTime = lNow.ToIntTime();
			// The user comes from the session, so a model stamped by one session is credited to
			// that session's user.
			aModel.CreationUserID = aSession.UserID;
		}

		/// <summary>A root folder (SgClFolderAction.ProcessNew: NewFolder).</summary>
		public static SgFolderModel NewFolder(TestServer aServer, SgSessionModel aSession, string aName, SgFolderType aType)
		{
			SgFolderModel lFolder = new SgFolderModel(0);
			lFolder.Type = aType;
			lFolder.ParentFolderID = 0;
			Stamp(lFolder, aSession);
			lFolder.Name = aName;
			lFolder.Description = "";
			lFolder.AccessLevel = SgAccessLevel.Public;
			// The code is built from ParentFolderID, so it has to come after that field is set. A
			// root folder uses 0.
			lFolder.Code = SgCryptographyTools.EncryptText("MINEVAN@" + lFolder.ParentFolderID);
			// The server's answer is parsed into a new model that carries the new id. The local
			// lFolder is not updated.
			return new SgFolderModel(aServer.Execute(aSession.ID, SgActionName.NewFolder, lFolder).DocumentElement, null);
		}

		/// <summary>A private report book in a folder (SgClReportAction.ExecuteNewReportAction: INSERT_REPORT_BOOK).</summary>
		public static SgReportBookModel NewReportBook(TestServer aServer, SgSessionModel aSession, string aName, int aFolderID)
		{
			SgReportBookModel lBook = new SgReportBookModel(0);
			lBook.FolderID = aFolderID;
			lBook.AccessLevel = SgAccessLevel.PRIVATE;
			lBook.Name = aName;
			lBook.Description = "";
			Stamp(lBook, aSession);
			// Name, FolderID and AccessLevel are read here, so they must be set before this line.
			lBook.Code = SgCryptographyTools.EncryptText("MINEVAN@" + lBook.Name + "@" + lBook.FolderID + "" + lBook.AccessLevel);
			return new SgReportBookModel(aServer.Execute(aSession.ID, SgActionName.INSERT_REPORT_BOOK, lBook).DocumentElement, null);
		}

		/// <summary>
		/// A report filled as the report wizard fills it, not yet sent (SgClReportAction.ExecuteNewReportAction).
		/// A sub-report has DataSourceType Reporte and DataSourceReportID = its source report.
		/// </summary>
		public static SgReportModel Report(SgSessionModel aSession, string aName, SgReportBookModel aBook, SgReportDataSourceType aSourceType, int aSourceID)
		{
			SgReportModel lReport = new SgReportModel(0);
			lReport.Name = aName;
			lReport.Description = "";
			lReport.AutoUpdate = true;
			lReport.Type = SgReportType.PivotTable;
			lReport.DataSourceType = aSourceType;
			// A sub-report takes its rows from another report. Only one of the two source ids is
			// set, depending on the type.
			if (aSourceType == SgReportDataSourceType.Reporte)
				lReport.DataSourceReportID = aSourceID;
			else
				lReport.DataSourceID = aSourceID;
			lReport.Left = 0;
			lReport.Top = 0;
			lReport.Width = 700;
			lReport.Height = 300;
			lReport.DockPosition = DxDockablePosition.Bottom;
			Stamp(lReport, aSession);
			lReport.ReportBookID = aBook.ID;
			// The report copies the book's access level, so a private book gives a private report.
			lReport.AccessLevel = aBook.AccessLevel;
			lReport.OwcXmlData = "";
			// Name and Type are read here, so they must be set first.
			lReport.Code = SgCryptographyTools.EncryptText("MINEVAN@" + lReport.Name + "@" + lReport.Type);
			return lReport;
		}

		/// <summary>Sends a report as new (INSERT_REPORT) and returns it with its id.</summary>
		public static SgReportModel NewReport(TestServer aServer, SgSessionModel aSession, SgReportModel aReport)
		{
			// The id is on the returned model. Callers should keep that model rather than the one
			// they sent.
			return new SgReportModel(aServer.Execute(aSession.ID, SgActionName.INSERT_REPORT, aReport).DocumentElement, null);
		}
	}
}
