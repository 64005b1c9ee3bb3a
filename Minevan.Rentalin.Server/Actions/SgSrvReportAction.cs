/*
 * Handles report create, update, properties and delete on the server against ReportModelManager,
 * queueing each change in UpdateManager. Before a report is stored, FixOwcXmlData clears the
 * contents of its ConnectionString, DataMember and CommandText elements, whether they appear as
 * raw tags or as entity-escaped text. Deleting a report also deletes the reports whose
 * DataSourceReportID points at it. Client-only, chart and cube requests do nothing here and return
 * null.
 */
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;
using Minevan.Rentalin.Server.Helpers;
using System;
using System.Xml;

namespace Minevan.Rentalin.Server.Actions
{
	public class SgSrvReportAction : SgReportAction
	{
		public SgSrvReportAction(SgActionName aActionName)
			: base(aActionName)
		{

		}

		protected override object ExecuteNewReportAction(object aSource, object aData)
		{
			XmlDocument xmlDocument = (System.Xml.XmlDocument)aData;
			SgReportModel reportModel = new SgReportModel(xmlDocument.DocumentElement, null);
			// A fresh ID from the "report" table replaces any ID in the XML, and the data is
			// stripped before the model is added.
			int id = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("report");
			reportModel.ID = id;
			reportModel.OwcXmlData = FixOwcXmlData(reportModel.OwcXmlData);
			SgSrvApplication.Application.SrvMainModel.ReportModelManager.AddModel(reportModel);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.ADD_REPORT, reportModel);
			return reportModel;
		}

		protected override object ExecuteUpdateAction(object aSource, object aData)
		{
			// The session resolved from the source is passed along with the queued update; the
			// properties path queues without one.
			SgSessionModel sessionModel = SgSrvRegistrationHelper.GetSessionModel(aSource);
			XmlDocument xmlDocument = (System.Xml.XmlDocument)aData;
			SgReportModel reportModel = new SgReportModel(xmlDocument.DocumentElement, null);
			// An unknown report ID yields null, so nothing is stripped, stored or queued.
			if (SgSrvApplication.Application.SrvMainModel.ReportModelManager.GetModelByID(reportModel.ID) == null)
			{
				return null;
			}
			reportModel.OwcXmlData = FixOwcXmlData(reportModel.OwcXmlData);
			SgSrvApplication.Application.SrvMainModel.ReportModelManager.UpdateModel(reportModel);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.PROPERTIES_REPORT, reportModel, sessionModel);
			return reportModel;
		}

		protected override object ExecuteDeleteAction(object aSource, object aData)
		{
			XmlDocument xmlDocument = (System.Xml.XmlDocument)aData;
			SgReportModel reportModel = new SgReportModel(xmlDocument.DocumentElement, null);
			if (SgSrvApplication.Application.SrvMainModel.ReportModelManager.GetModelByID(reportModel.ID) == null)
			{
				return null;
			}

			// Reports that use this one as their data source are removed and queued first. Only
			// direct dependents are found, since the loop does not look further down from each
			// removed report.
			var reports = SgSrvApplication.Application.SrvMainModel.ReportModelManager.GetModels();
			foreach(SgReportModel report in reports)
			{
				if(report.DataSourceReportID == reportModel.ID)
				{
					SgSrvApplication.Application.SrvMainModel.ReportModelManager.RemoveModel(report.ID);
					SgSrvApplication.Application.UpdateManager.Add(SgActionName.DELETE_REPORT, report);
				}
			}
			SgSrvApplication.Application.SrvMainModel.ReportModelManager.RemoveModel(reportModel.ID);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.DELETE_REPORT, reportModel);

			return reportModel;
		}

		protected override object ExecutePropertiesAction(object aSource, object aData)
		{
			XmlDocument xmlDocument = (System.Xml.XmlDocument)aData;
			SgReportModel reportModel = new SgReportModel(xmlDocument.DocumentElement, null);
			if (SgSrvApplication.Application.SrvMainModel.ReportModelManager.GetModelByID(reportModel.ID) == null)
			{
				return null;
			}
			reportModel.OwcXmlData = FixOwcXmlData(reportModel.OwcXmlData);
			SgSrvApplication.Application.SrvMainModel.ReportModelManager.UpdateModel(reportModel);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.PROPERTIES_REPORT, reportModel);

			return reportModel;
		}

		private string FixOwcXmlData(string aOwcXmlData)
		{
			//remove user id and password from the connection string in the report
			string lLeftValue = "";
			string lRightValue = "";
			string lDataMemberLeft = "";
			string lDataMemberRight = "";
			string lCommandTextLeft = "";
			string lCommandTextRight = "";

			// Raw tags are checked first. When a raw ConnectionString tag is found, only the raw
			// forms of the three tags are processed, and escaped ones are left as they are.
			int lLeftValueIndex = aOwcXmlData.IndexOf("<x:ConnectionString>");
			if(lLeftValueIndex >= 0)
			{
				lLeftValue = "<x:ConnectionString>";
				lRightValue = "</x:ConnectionString>";
				lDataMemberLeft = "<x:DataMember>";
				lDataMemberRight = "</x:DataMember>";
				lCommandTextLeft = "<x:CommandText>";
				lCommandTextRight = "</x:CommandText>";
			}
			else
			{
				lLeftValueIndex = aOwcXmlData.IndexOf("&lt;x:ConnectionString&gt;");
				if (lLeftValueIndex >= 0)
				{
					lLeftValue = "&lt;x:ConnectionString&gt;";
					lRightValue = "&lt;/x:ConnectionString&gt;";
					lDataMemberLeft = "&lt;x:DataMember&gt;";
					lDataMemberRight = "&lt;/x:DataMember&gt;";
					lCommandTextLeft = "&lt;x:CommandText&gt;";
					lCommandTextRight = "&lt;/x:CommandText&gt;";
				}
				else
				{
					// With neither form of the ConnectionString tag present, the data is returned
					// unchanged, even if DataMember or CommandText tags exist.
					return aOwcXmlData;
				}
			}

			aOwcXmlData = RemoveAllBetweenStrings(aOwcXmlData, lLeftValue, lRightValue);
			aOwcXmlData = RemoveAllBetweenStrings(aOwcXmlData, lDataMemberLeft, lDataMemberRight);
			aOwcXmlData = RemoveAllBetweenStrings(aOwcXmlData, lCommandTextLeft, lCommandTextRight);
			return aOwcXmlData;
		}

		/// <summary>
		/// Empties the text between each left marker and the next right marker after it, keeping
		/// both markers. Example with left "&lt;L&gt;" (3 chars) and right "&lt;/L&gt;" (4 chars)
		/// on "a&lt;L&gt;xyz&lt;/L&gt;b": left is at 1 and right at 7, so Remove(4, 3) gives
		/// "a&lt;L&gt;&lt;/L&gt;b", and the search resumes at 1+3+4 = 8, just past the right
		/// marker.
		/// </summary>
		private string RemoveAllBetweenStrings(string aStringParameter, string aLeftValue, string aRightValue)
		{
			int lLeftValueIndex = aStringParameter.IndexOf(aLeftValue);
			// A left marker with no right marker after it stops the loop, leaving the rest of the
			// string untouched.
			int lRightValueIndex = lLeftValueIndex >= 0 ? aStringParameter.IndexOf(aRightValue, lLeftValueIndex) : -1;

			while(lLeftValueIndex >= 0 && lRightValueIndex >= 0)
			{
				aStringParameter = aStringParameter.Remove(lLeftValueIndex + aLeftValue.Length, lRightValueIndex - (lLeftValueIndex + aLeftValue.Length));
				int lNextIndex = lLeftValueIndex + aLeftValue.Length + aRightValue.Length;
				lLeftValueIndex = aStringParameter.IndexOf(aLeftValue, lNextIndex);
				lRightValueIndex = lLeftValueIndex >= 0 ? aStringParameter.IndexOf(aRightValue, lLeftValueIndex) : -1;
			}
			return aStringParameter;
		}

        /// <summary>The second new-report path (report saved as new) stores the report like ReportNew.</summary>
        protected override object ExecuteNewReport2Action(object aSource, object aData)
        {
            return ExecuteNewReportAction(aSource, aData);
        }


        /// <summary>
        /// There is no server-side work for this action or the cube-info one below; both return
        /// null.
        /// </summary>
        protected override object ExecuteClientCreateIndependentChart(object aSource, object aData)
        {
            return null;
        }

        protected override object ExecuteReportCubeInfo(object aSource, object aData)
        {
            return null;
        }

        #region client-only actions (a server has no window: nothing to do)
        protected override object ExecuteOpenAction(object aSource, object aData) { return null; }
        protected override object ExecuteClientReportTabbedAction(object aSource, object aData) { return null; }
        protected override object ExecuteClientReportCascadeAction(object aSource, object aData) { return null; }
        protected override object ExecuteClientReportTileAction(object aSource, object aData) { return null; }
        protected override object ExecuteClientCreateChart(object aSource, object aData) { return null; }
        #endregion
    }
}
