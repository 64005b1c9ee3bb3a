/*
 * Handles report book actions on the server. Each Execute method reads the action data as an
 * XmlDocument, rebuilds an SgReportBookModel from it, changes the in-memory model managers of the
 * SgSrvApplication.Application singleton, and queues a notice through UpdateManager. Reports
 * inside a book are not changed directly. Each one is passed, serialized to XML, to
 * ActionController.ExecuteAction with a report action (new, update or delete), so it goes through
 * its own action handler. Publish, publish copy and clone accept either a single ReportBook
 * element or a serialized list whose first item is the book and whose other items are its reports.
 * The two private helpers clear ConnectionString, DataMember and CommandText contents from report
 * OwcXmlData when reports come from that list.
 */
using System;
using System.Xml;
using System.Collections;

using Minevan.Core.Data;

using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Server.App;
using Minevan.Rentalin.Server.Data;

namespace Minevan.Rentalin.Server.Actions
{
	/// <summary>
	/// Sailfish server implementation of report book action.
	/// </summary>
    public class SgSrvReportBookAction: SgReportBookAction
    {
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="aActionName">Name of action.</param>
        public SgSrvReportBookAction(SgActionName aActionName)
            : base(aActionName)
        {
        }

        /// <summary>
        /// Implementation of new action.
        /// </summary>
        /// <param name="aSource">Source of action.</param>
        /// <param name="aData">Data of action.</param>
		/// <returns>Result of action.</returns>
        protected override object ExecuteNew(object aSource, object aData)
        {
            // aData must be an XmlDocument whose root element is a serialized report book; any ID
            // it carries is replaced by a fresh one from the reportbook table before the model is
            // stored.
            XmlDocument tReportBookModelDoc = (XmlDocument)(aData);
            SgReportBookModel tReportBookModel = new SgReportBookModel(tReportBookModelDoc.DocumentElement, null);
            int tID = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("reportbook");
            tReportBookModel.ID = tID;
            SgSrvApplication.Application.SrvMainModel.ReportBookModelManager.AddModel(tReportBookModel);
            // Queued after AddModel with the same object, so the notice carries the newly assigned
            // ID.
            SgSrvApplication.Application.UpdateManager.Add(SgActionName.NewReportBookItem, (SgModel)tReportBookModel);
            return tReportBookModel;
		}

		/// <summary>
		/// Implementation of delete action.
		/// </summary>
		/// <param name="aSource">Source of action.</param>
		/// <param name="aData">Data of action.</param>
		/// <returns>Result of action.</returns>
        protected override object ExecuteDelete(object aSource, object aData)
        {
            XmlDocument tReportBookModelDoc = (XmlDocument)(aData);
            SgReportBookModel tReportBookModel = new SgReportBookModel(tReportBookModelDoc.DocumentElement, null);
            // A book unknown to the manager is treated as already gone: null is returned, no
            // reports are touched and no notice is queued.
            if (SgSrvApplication.Application.SrvMainModel.ReportBookModelManager.GetModelByID(tReportBookModel.ID) == null)
            {
                return null;
            }
            // Child reports are deleted before the book, each through the DeleteReportItem action
            // with its own XML, so report-level deletion runs for every one; the ReportBookID test
            // keeps only reports that point at this book.
            IList tReportModelList = SgSrvApplication.Application.SrvMainModel.ReportModelManager.GetReportsByReportBookID(tReportBookModel.ID);
			if (tReportModelList != null)
			{
				foreach (SgReportModel tReportModel in tReportModelList)
				{
					if (tReportModel.ReportBookID == tReportBookModel.ID)
					{
						SgSrvApplication.Application.ActionController.ExecuteAction(aSource, SgActionName.DeleteReportItem, tReportModel.Serialize().OuterXml);
					}
				}
			}
			SgSrvApplication.Application.SrvMainModel.ReportBookModelManager.RemoveModel(tReportBookModel.ID);
            // The notice carries the model rebuilt from the payload, not the instance held by the
            // manager.
            SgSrvApplication.Application.UpdateManager.Add(SgActionName.DeleteReportBookItem, (SgModel)tReportBookModel);
            return tReportBookModel;
		}

		/// <summary>
		/// Implementation of open action.
		/// </summary>
		/// <param name="aSource">Source of action.</param>
		/// <param name="aData">Data of action.</param>
		/// <returns>Result of action.</returns>
        protected override object ExecuteOpen(object aSource, object aData)
        {
			// Opening needs no server work; aData is ignored and null is returned.
			return null;
		}

        /// <summary>Closing a report book is a client window job: nothing to do on the server.</summary>
        protected override object ExecuteClose(object aSource, object aData)
        {
			return null;
		}

		/// <summary>
		/// Implementation of publish action.
		/// </summary>
		/// <param name="aSource">Source of action.</param>
		/// <param name="aData">Data of action.</param>
		/// <returns>Result of action.</returns>
        protected override object ExecutePublish(object aSource, object aData)
        {
			// The payload form decides where the book comes from, as in publish copy and clone
			// below.
			XmlDocument tReportBookModelDoc = (XmlDocument)(aData);
			SgReportBookModel tReportBookModel = null;
			ArrayList tReportModelModelList = new ArrayList();
			// A root named ReportBook is parsed directly; anything else is read as a
			// DxXmlSerializableArrayList with item 0 as the book and items 1 onward as reports.
			if (tReportBookModelDoc.DocumentElement.Name == "ReportBook")
			{
				tReportBookModel = new SgReportBookModel(tReportBookModelDoc.DocumentElement, null);
			}
			else
			{
				DxXmlSerializableArrayList tList = new DxXmlSerializableArrayList(((XmlDocument)(aData)).DocumentElement, new SgXmlInstantiator());
				// Example: a list of three items gives the book at index 0 and reports at 1 and 2;
				// a list of one item gives just the book and no reports.
				int tListCount = tList == null ? 0 : tList.Count;
				if (tListCount > 0)
				{
					tReportBookModel = (SgReportBookModel)(tList[0]);
					if (tListCount > 1)
					{
						for (int i = 1; i < tListCount; i ++)
						{
							tReportModelModelList.Add((SgReportModel)tList[i]);
						}
					}
				}
			}
			// The book is marked PROTECTED and saved whole; its reports are then looked up on the
			// server by book ID, so reports sent in the payload list are not used here.
			tReportBookModel.AccessLevel = SgAccessLevel.PROTECTED;
			SgSrvApplication.Application.SrvMainModel.ReportBookModelManager.UpdateModel(tReportBookModel);
			IList tReportModelList = SgSrvApplication.Application.SrvMainModel.ReportModelManager.GetReportsByReportBookID(tReportBookModel.ID);
            foreach (SgReportModel tReportModel in tReportModelList)
            {
                if (tReportModel.ReportBookID == tReportBookModel.ID)
                {
					tReportModel.AccessLevel = SgAccessLevel.PROTECTED;
					// Code is rebuilt from name and type: a report named Sales gives
					// "MINEVAN@Sales@" plus its Type text and a trailing "@", which goes to
					// SgCryptographyTools.EncryptText.
					string tData = "MINEVAN@" + tReportModel.Name + "@" + tReportModel.Type.ToString() + "@";
					tReportModel.Code = SgCryptographyTools.EncryptText(tData);
					// Each report is saved through the UpdateReportItem action rather than through
					// the manager directly.
					SgSrvApplication.Application.ActionController.ExecuteAction(aSource, SgActionName.UpdateReportItem, tReportModel.Serialize().OuterXml);
				}
			}
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.PublishReportBookItem, (SgModel)tReportBookModel);
            return tReportBookModel;
        }

		/// <summary>
		/// Implementation of publish copy action.
		/// </summary>
		/// <param name="aSource">Source of action.</param>
		/// <param name="aData">Data of action.</param>
		/// <returns>Result of action.</returns>
		protected override object ExecutePublishCopy(object aSource, object aData)
		{
			// Parses the payload the same way as ExecutePublish: a ReportBook root, or a list of
			// the book followed by its reports.
			XmlDocument tReportBookModelDoc = (XmlDocument)(aData);
			SgReportBookModel tReportBookModel = null;
			ArrayList tReportModelModelList = new ArrayList();
			if (tReportBookModelDoc.DocumentElement.Name == "ReportBook")
			{
				tReportBookModel = new SgReportBookModel(tReportBookModelDoc.DocumentElement, null);
			}
			else
			{
				DxXmlSerializableArrayList tList = new DxXmlSerializableArrayList(((XmlDocument)(aData)).DocumentElement, new SgXmlInstantiator());
				int tListCount = tList == null ? 0 : tList.Count;
				if (tListCount > 0)
				{
					tReportBookModel = (SgReportBookModel)(tList[0]);
					if (tListCount > 1)
					{
						for (int i = 1; i < tListCount; i ++)
						{
							tReportModelModelList.Add((SgReportModel)tList[i]);
						}
					}
				}
			}
			// Save the report book id.
			int tSourceReportBookID = tReportBookModel.ID;
			// The source ID saved above is needed later to find and filter the original reports,
			// because the book object is now renumbered and stored as a new, PROTECTED book.
			int tNewReportBookID = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("reportbook");
			tReportBookModel.ID = tNewReportBookID;
			tReportBookModel.AccessLevel = SgAccessLevel.PROTECTED;
			SgSrvApplication.Application.SrvMainModel.ReportBookModelManager.AddModel(tReportBookModel);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.NewReportBookItem, (SgModel)tReportBookModel);
			// Reports come from the server by source ID, unless the payload carried reports; those
			// then replace the server list and have their OwcXmlData passed through FixOwcXmlData.
			IList tReportModelList = SgSrvApplication.Application.SrvMainModel.ReportModelManager.GetReportsByReportBookID(tSourceReportBookID);
			IList tReportList = tReportModelList;
			if (tReportModelModelList.Count > 0)
			{
				tReportList = tReportModelModelList;
			}
			// Maps each original report ID to the ID of its copy; it is filled in the first pass
			// and read in the second.
			Hashtable tIDTable = new Hashtable();
			// The first pass copies each report of the source book that is not a SUBREPORT; these
			// must exist first because a subreport refers to its data source report by ID.
			// Hashtable.Add throws if two reports share an ID.
			foreach (SgReportModel tReportModel in tReportList)
			{
				if (tReportModel.ReportBookID == tSourceReportBookID && (!tReportModel.DataSourceType.Equals(SgReportDataSourceType.SUBREPORT)))
				{
					SgReportModel tNewReportModel = (SgReportModel)tReportModel.Clone();
					tNewReportModel.AccessLevel = SgAccessLevel.PROTECTED;
					tNewReportModel.ReportBookID = tReportBookModel.ID;
					if (tReportModelModelList.Count > 0)
					{
						tNewReportModel.OwcXmlData = FixOwcXmlData(tReportModel.OwcXmlData);
					}
					string tData = "MINEVAN@" + tNewReportModel.Name + "@" + tNewReportModel.Type.ToString() + "@";
					tNewReportModel.Code = SgCryptographyTools.EncryptText(tData);
					// NewReportItem returns the stored report, and its ID, not the clone's, is the
					// one recorded in tIDTable.
					SgReportModel tResultReportModel = (SgReportModel)SgSrvApplication.Application.ActionController.ExecuteAction(aSource, SgActionName.NewReportItem, tNewReportModel.Serialize().OuterXml);
					tIDTable.Add(tReportModel.ID, tResultReportModel.ID);
				}
			}
			// The second pass copies SUBREPORT reports and redirects DataSourceReportID to the
			// copied source: a subreport reading report 12, whose copy became 40, now reads 40. A
			// source missing from tIDTable gives null, and the int unboxing throws.
			foreach (SgReportModel tReportModel in tReportList)
			{
				if (tReportModel.ReportBookID == tSourceReportBookID && (tReportModel.DataSourceType.Equals(SgReportDataSourceType.SUBREPORT)))
				{
					SgReportModel tNewReportModel = (SgReportModel)tReportModel.Clone();
					tNewReportModel.AccessLevel = SgAccessLevel.PROTECTED;
					tNewReportModel.ReportBookID = tReportBookModel.ID;
					tNewReportModel.DataSourceReportID = (int)tIDTable[tReportModel.DataSourceReportID];
					string tData = "MINEVAN@" + tNewReportModel.Name + "@" + tNewReportModel.Type.ToString() + "@";
					tNewReportModel.Code = SgCryptographyTools.EncryptText(tData);
					SgReportModel tResultReportModel = (SgReportModel)SgSrvApplication.Application.ActionController.ExecuteAction(aSource, SgActionName.NewReportItem, tNewReportModel.Serialize().OuterXml);
				}
			}
			// Sent after all copies exist; the NewReportBookItem notice for the same book was
			// queued before any report was created.
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.PublishCopyReportBookItem, (SgModel)tReportBookModel);
			return tReportBookModel;
		}

		/// <summary>
		/// Implementation of update report style action.
		/// </summary>
		/// <param name="aSource">Source of action.</param>
		/// <param name="aData">Data of action.</param>
		/// <returns>Result of action.</returns>
		protected override object ExecuteUpdateReportStyle(object aSource, object aData)
		{
			// Only ReportStyle is written, by book ID; other fields in the payload are ignored.
			XmlDocument tReportBookModelDoc = (XmlDocument)(aData);
			SgReportBookModel aReportBookModel = new SgReportBookModel(tReportBookModelDoc.DocumentElement, null);
			SgSrvApplication.Application.SrvMainModel.ReportBookModelManager.UpdateReportBookReportStyle(aReportBookModel.ID, aReportBookModel.ReportStyle);
			// Get new data after update to send the new data
			aReportBookModel = (SgReportBookModel)SgSrvApplication.Application.SrvMainModel.ReportBookModelManager.GetModelByID(aReportBookModel.ID);
			// aSource must be a boxed int, or the cast throws InvalidCastException; it goes to
			// UpdateManager with the re-read model. Null is returned instead of the model.
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.UpdateReportBookStyleItem, (SgModel)aReportBookModel, (int)aSource);
			return null;
		}

		/// <summary>
		/// Implementation of properties action.
		/// </summary>
		/// <param name="aSource">Source of action.</param>
		/// <param name="aData">Data of action.</param>
		/// <returns>Result of action.</returns>
        protected override object ExecuteProperties(object aSource, object aData)
        {
            // Replaces the stored book with the full model from the payload, with no existence
            // check, and returns it.
            XmlDocument tReportBookModelDoc = (XmlDocument)(aData);
            SgReportBookModel tReportBookModel = new SgReportBookModel(tReportBookModelDoc.DocumentElement, null);
            SgSrvApplication.Application.SrvMainModel.ReportBookModelManager.UpdateModel(tReportBookModel);
            SgSrvApplication.Application.UpdateManager.Add(SgActionName.UpdateReportBookPropertiesItem, (SgModel)tReportBookModel);
            return tReportBookModel;
        }

		/// <summary>
		/// Implementation of clone action.
		/// </summary>
		/// <param name="aSource">Source of action.</param>
		/// <param name="aData">Data of action.</param>
		/// <returns>Result of action.</returns>
        protected override object ExecuteClone(object aSource, object aData)
        {
			// Unlike publish copy, clone leaves the book's access level as sent, copies every
			// report in the list regardless of ReportBookID, makes copies PUBLIC and stamps them
			// with the book's creation and change fields; the same two-pass ID remapping applies.
			XmlDocument tReportBookModelDoc = (XmlDocument)(aData);

			SgReportBookModel tReportBookModel = null;
			ArrayList tReportModelModelList = new ArrayList();
			if (tReportBookModelDoc.DocumentElement.Name == "ReportBook")
			{
				tReportBookModel = new SgReportBookModel(tReportBookModelDoc.DocumentElement, null);
			}
			else
			{
				DxXmlSerializableArrayList tList = new DxXmlSerializableArrayList(((XmlDocument)(aData)).DocumentElement, new SgXmlInstantiator());
				int tListCount = tList == null ? 0 : tList.Count;
				if (tListCount > 0)
				{
					tReportBookModel = (SgReportBookModel)(tList[0]);
					if (tListCount > 1)
					{
						for (int i = 1; i < tListCount; i ++)
						{
							tReportModelModelList.Add((SgReportModel)tList[i]);
						}
					}
				}
			}
			// Save the report book id.
			int tSourceReportBookID = tReportBookModel.ID;
			// The payload book is renumbered and added as a new book, while tSourceReportBookID
			// still finds the original reports.
			int tNewReportBookID = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("reportbook");
			tReportBookModel.ID = tNewReportBookID;
			SgSrvApplication.Application.SrvMainModel.ReportBookModelManager.AddModel(tReportBookModel);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.NewReportBookItem, (SgModel)tReportBookModel);
			IList tReportModelList = SgSrvApplication.Application.SrvMainModel.ReportModelManager.GetReportsByReportBookID(tSourceReportBookID);
			IList tReportList = tReportModelList;
			if (tReportModelModelList.Count > 0)
			{
				tReportList = tReportModelModelList;
			}
			Hashtable tIDTable = new Hashtable();
			// First pass: copies of non-subreport reports, recording old-to-new IDs for the
			// subreport pass below.
			foreach (SgReportModel tReportModel in tReportList)
			{
				if (!tReportModel.DataSourceType.Equals(SgReportDataSourceType.SUBREPORT))
				{
					SgReportModel tNewReportModel = (SgReportModel)tReportModel.Clone();
					tNewReportModel.ReportBookID = tReportBookModel.ID;
					tNewReportModel.CreationUserID = tReportBookModel.CreationUserID;
					tNewReportModel.CreationDate = tReportBookModel.CreationDate;
					tNewReportModel.CreationTime = tReportBookModel.CreationTime;
					tNewReportModel.LastChangeDate = tReportBookModel.LastChangeDate;
					tNewReportModel.LastChangeTime = tReportBookModel.LastChangeTime;
					tNewReportModel.AccessLevel = SgAccessLevel.PUBLIC;
					if (tReportModelModelList.Count > 0)
					{
						tNewReportModel.OwcXmlData = FixOwcXmlData(tReportModel.OwcXmlData);
					}
					string tData = "MINEVAN@" + tNewReportModel.Name + "@" + tNewReportModel.Type.ToString() + "@";
					tNewReportModel.Code = SgCryptographyTools.EncryptText(tData);
					SgReportModel tResultReportModel = (SgReportModel)SgSrvApplication.Application.ActionController.ExecuteAction(aSource, SgActionName.NewReportItem, tNewReportModel.Serialize().OuterXml);
					tIDTable.Add(tReportModel.ID, tResultReportModel.ID);
				}
			}
			// Second pass: subreports get DataSourceReportID remapped through tIDTable; a missing
			// entry makes the unboxing throw.
			foreach (SgReportModel tReportModel in tReportList)
			{
				if (tReportModel.DataSourceType.Equals(SgReportDataSourceType.SUBREPORT))
				{
					SgReportModel tNewReportModel = (SgReportModel)tReportModel.Clone();
					tNewReportModel.ReportBookID = tReportBookModel.ID;
					tNewReportModel.CreationUserID = tReportBookModel.CreationUserID;
					tNewReportModel.CreationDate = tReportBookModel.CreationDate;
					tNewReportModel.CreationTime = tReportBookModel.CreationTime;
					tNewReportModel.LastChangeDate = tReportBookModel.LastChangeDate;
					tNewReportModel.LastChangeTime = tReportBookModel.LastChangeTime;
					tNewReportModel.AccessLevel = SgAccessLevel.PUBLIC;
					tNewReportModel.DataSourceReportID = (int)tIDTable[tReportModel.DataSourceReportID];
					string tData = "MINEVAN@" + tNewReportModel.Name + "@" + tNewReportModel.Type.ToString();
					tNewReportModel.Code = SgCryptographyTools.EncryptText(tData);
					SgReportModel tResultReportModel = (SgReportModel)SgSrvApplication.Application.ActionController.ExecuteAction(aSource, SgActionName.NewReportItem, tNewReportModel.Serialize().OuterXml);
				}
			}
			// Returns the new book; no clone-specific notice is queued, only the NewReportBookItem
			// sent above.
			return tReportBookModel;
		}

		/// <summary>
		/// Implementation of export book action.
		/// </summary>
		/// <param name="aSource">Source of action.</param>
		/// <param name="aData">Data of action.</param>
		/// <returns>Result of action.</returns>
        protected override object ExecuteReportBookExport(object aSource, object aData)
        {
            // Export has no server work here and returns null.
            return null;
        }

		/// <summary>
		/// Implementation of import book action.
		/// </summary>
		/// <param name="aSource">Source of action.</param>
		/// <param name="aData">Data of action.</param>
		/// <returns>Result of action.</returns>
        protected override object ExecuteReportBookImport(object aSource, object aData)
        {
             return null;
        }

		/// <summary>
		/// Implementation of offline import book action.
		/// </summary>
		/// <param name="aSource">Source of action.</param>
		/// <param name="aData">Data of action.</param>
		/// <returns>Result of action.</returns>
		protected override object ExecuteReportBookOfflineImport(object aSource, object aData)
		{
			return null;
		}

		/// <summary>
		/// Clears the first ConnectionString, DataMember and CommandText contents in OWC XML. It
		/// looks for the literal tags first, then the entity-escaped form with &amp;lt; and
		/// &amp;gt;, and uses that one form for all three tags. If no ConnectionString tag is found
		/// in either form, the text is returned unchanged even when the other tags exist.
		/// </summary>
		private string FixOwcXmlData(string aOwcXmlData)
		{
			int tCountConnStrLeft = aOwcXmlData.IndexOf(@"<x:ConnectionString>");
			string tConnStrLeft, tConnStrRight, tDataMemLeft, tDataMemRight, tCommandTextLeft, tCommandTextRight;
			if (tCountConnStrLeft >= 0)
			{
				tConnStrLeft = "<x:ConnectionString>";
				tConnStrRight = "</x:ConnectionString>";
				tDataMemLeft = "<x:DataMember>";
				tDataMemRight = "</x:DataMember>";
				tCommandTextLeft = "<x:CommandText>";
				tCommandTextRight = "</x:CommandText>";
			}
			else if ((tCountConnStrLeft = aOwcXmlData.IndexOf(@"&lt;x:ConnectionString&gt;")) >= 0)
			{
				tConnStrLeft = "&lt;x:ConnectionString&gt;";
				tConnStrRight = "&lt;/x:ConnectionString&gt;";
				tDataMemLeft = "&lt;x:DataMember&gt;";
				tDataMemRight = "&lt;/x:DataMember&gt;";
				tCommandTextLeft = "&lt;x:CommandText&gt;";
				tCommandTextRight = "&lt;/x:CommandText&gt;";
			}
			else
			{
				return aOwcXmlData;
			}
			aOwcXmlData = RemoveAllBetweenStrings(aOwcXmlData, tConnStrLeft, tConnStrRight);
			aOwcXmlData = RemoveAllBetweenStrings(aOwcXmlData, tDataMemLeft, tDataMemRight);
			aOwcXmlData = RemoveAllBetweenStrings(aOwcXmlData, tCommandTextLeft, tCommandTextRight);
			return aOwcXmlData;
		}

		/// <summary>
		/// Removes the text between the first aLeftValue and the first aRightValue, keeping both
		/// markers. For "&lt;a&gt;xyz&lt;/a&gt;" with "&lt;a&gt;" and "&lt;/a&gt;", left is 0 and
		/// right is 6, so 3 characters from index 3 go and "&lt;a&gt;&lt;/a&gt;" remains. Later
		/// occurrences stay. If either marker is missing the string is returned as is; the right
		/// marker must come after the left, or String.Remove gets a negative count and throws.
		/// </summary>
		private string RemoveAllBetweenStrings(string aStringParameter, string aLeftValue, string aRightValue)
		{
			int tIndexConnStrLeft = aStringParameter.IndexOf(aLeftValue);
			int tIndexConnStrRight = aStringParameter.IndexOf(aRightValue);
			if (tIndexConnStrLeft >= 0 && tIndexConnStrRight >= 0)
			{
				aStringParameter = aStringParameter.Remove(tIndexConnStrLeft + aLeftValue.Length, tIndexConnStrRight - (tIndexConnStrLeft + aLeftValue.Length));
			}
			return aStringParameter;
		}
    }
}
