/*
 * Server-side handlers for client actions, each overriding a hook of the base action class and
 * reaching shared state through the SgSrvApplication.Application singleton. Session-bound handlers
 * treat aSource as a boxed int session ID and look the session up in the session model manager.
 * Handlers that take input parse aData as an XmlDocument whose root element builds a model. The
 * first-time handler rewrites stored drive paths in the datasource and report tables to a folder
 * sent by the client, and the exception handler records a history entry with a freshly allocated
 * ID.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;

using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;

using Minevan.Rentalin.Server.App;
using Minevan.Rentalin.Server.Data;

namespace Minevan.Rentalin.Server.Actions {
    public class SgSrvServerAction : SgServerAction {

        public SgSrvServerAction(SgActionName aActionName) :
            base(aActionName) {
        }

        /// <summary>
        /// Returns null when no session has the ID. Otherwise the session's pending updates are
        /// wrapped in a serializable list, which is returned.
        /// </summary>
        protected override object ExecuteGetUpdates(object aSource, object aData) {
            SgSessionModel lModel = (SgSessionModel)SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModelByID((int)aSource);
            if (lModel == null)
                return null;
            ArrayList lResult = lModel.GetUpdates();
            DxXmlSerializableArrayList lList = new DxXmlSerializableArrayList(lResult);
            // The XML is built only for the debug log line; the caller receives the list, not this
            // document.
            XmlDocument lDoc = lList.Serialize();
            SgSrvApplication.Application.Log.Write(this, "Update array list: {0}", DxLogLevel.DEBUG, new object[] { lDoc.OuterXml });
            return lList;
        }

        /// <summary>
        /// Always returns null; its work is the database updates. The folder model's Name is the
        /// new base path that replaces the fixed drive prefix.
        /// </summary>
        protected override object ExecuteFirstTime(object aSource, object aData) {
            XmlDocument lDoc = (XmlDocument)aData;
            SgFolderModel lModel = new SgFolderModel(lDoc.DocumentElement, null);
            // Each backslash becomes four here and two in lReportPath. For a Name of E:\Data,
            // lCubesPath is E:\\\\Data and lReportPath is E:\\Data.
            string lCubesPath = lModel.Name.Replace("\\", "\\\\\\\\");
            string lReportPath = lModel.Name.Replace("\\", "\\\\");
            // The first search string holds doubled backslashes and the second holds single ones,
            // so a stored value matches at most one of the two branches below.
            string lSearch = "D:\\\\Cubos\\\\";
            string lSearchReport = "D:\\Cubos\\";
            string lQuery = "SELECT id,dbConnectionString FROM datasource";
            DataSet lDataSet = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(lQuery);
            if (lDataSet.Tables.Count == 0)
                return null;
            int lTableIndex = 0;
            // When the query yields more than one table, the second table is read.
            if (lDataSet.Tables.Count > 1)
                lTableIndex++;
            int lResultCount = lDataSet.Tables[lTableIndex].Rows.Count;
            // An empty datasource result returns here, so the report table is not processed
            // either.
            if (lResultCount == 0)
                return null;
            DataRow lRow;
            int lRowIndex;
            string lID, lConnString, lUpdate, lUpdateReport;

            for (lRowIndex = 0; lRowIndex < lResultCount; lRowIndex++) {
                lRow = lDataSet.Tables[lTableIndex].Rows[lRowIndex];
                lID = lRow["id"].ToString();
                lConnString = lRow["dbConnectionString"].ToString();
                // The match test lowercases both sides, but the Replace call below compares by
                // exact case.
                if (lConnString.ToLower().IndexOf(lSearch.ToLower()) >= 0) {
                    // Four backslashes collapse to two, giving the doubled-backslash form of Name
                    // plus a trailing pair. With Name E:\Data, D:\\Cubos\\x becomes E:\\Data\\x.
                    lConnString = lConnString.Replace(lSearch, lCubesPath.Replace("\\\\", "\\") + "\\\\");
                    // Every backslash in the whole value is doubled again before it goes into the
                    // SQL literal, so the example is written as E:\\\\Data\\\\x.
                    lConnString = lConnString.Replace("\\", "\\\\");
                    // Single quotes in both the value and the ID are doubled so they stay inside
                    // the quoted SQL literals.
                    lUpdate = "UPDATE datasource SET dbConnectionString='" + lConnString.Replace("'", "''") + "' WHERE id='" + lID.Replace("'", "''") + "'";
                    // A failing update is swallowed, so one bad row does not stop the remaining
                    // rows.
                    try {
                        SgSrvApplication.Application.DatabaseManager.ExecuteNonQuery(lUpdate);
                    } catch (Exception) {
                    }
                }
                else if (lConnString.ToLower().IndexOf(lSearchReport.ToLower()) >= 0) {
                    // Collapsing lReportPath restores Name's single backslashes. With Name
                    // E:\Data, D:\Cubos\x becomes E:\Data\x and, after the next line, E:\\Data\\x.
                    lConnString = lConnString.Replace(lSearchReport, lReportPath.Replace("\\\\", "\\")+ "\\");
                    lConnString = lConnString.Replace("\\", "\\\\");
                    lUpdateReport = "UPDATE datasource SET dbConnectionString='" + lConnString.Replace("'", "''") + "' WHERE id='" + lID.Replace("'", "''") + "'";
                    try {
                        SgSrvApplication.Application.DatabaseManager.ExecuteNonQuery(lUpdateReport);
                    }
                    catch (Exception) {
                    }
                }
            }
            //Relatorios
            lQuery = "SELECT id,owcXmlData FROM report";
            // Reports get the same two prefix rewrites, applied to the owcXmlData column instead
            // of the connection string.
            lDataSet = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(lQuery);
            if (lDataSet.Tables.Count == 0)
                return null;
            lTableIndex = 0;
            if (lDataSet.Tables.Count > 1)
                lTableIndex++;
            
            lResultCount = lDataSet.Tables[lTableIndex].Rows.Count;
            if (lResultCount == 0)
                return null;

            for (lRowIndex = 0; lRowIndex < lResultCount; lRowIndex++) {
                lRow = lDataSet.Tables[lTableIndex].Rows[lRowIndex];
                lID = lRow["id"].ToString();
                lConnString = lRow["owcXmlData"].ToString();
                if (lConnString.ToLower().IndexOf(lSearch.ToLower()) >= 0) {
                    lConnString = lConnString.Replace(lSearch, lCubesPath.Replace("\\\\","\\") + "\\\\");
                    lConnString = lConnString.Replace("\\", "\\\\");
                    lUpdate = "UPDATE report SET owcXmlData='" + lConnString.Replace("'", "''") + "' WHERE id='" + lID.Replace("'", "''") + "'";
                    try {
                        SgSrvApplication.Application.DatabaseManager.ExecuteNonQuery(lUpdate);
                    } catch (Exception) {
                    }
                }
                else if (lConnString.ToLower().IndexOf(lSearchReport.ToLower()) >= 0) {
                    lConnString = lConnString.Replace(lSearchReport, lReportPath.Replace("\\\\", "\\") + "\\");
                    lConnString = lConnString.Replace("\\", "\\\\");
                    lUpdateReport = "UPDATE report SET owcXmlData='" + lConnString.Replace("'", "''") + "' WHERE id='" + lID.Replace("'", "''") + "'";
                    try {
                        SgSrvApplication.Application.DatabaseManager.ExecuteNonQuery(lUpdateReport);
                    }
                    catch (Exception) {
                    }
                }
            }

            // Reached after both tables are processed; the result carries no data.
            return null;
        }

        /// <summary>
        /// The new ID is set on the model before it is added to the history manager, and the same
        /// model is returned to the caller.
        /// </summary>
        protected override object ExecuteRegisterException(object aSource, object aData) {
            XmlDocument lDoc = (XmlDocument)aData;
            SgHistoryModel lModel = new SgHistoryModel(lDoc.DocumentElement, null);
            int lID = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("history");
            lModel.ID = lID;
            SgSrvApplication.Application.SrvMainModel.HistoryModelManager.AddModel(lModel);
            return lModel;
        }

        protected override object ExecuteGetBlock(object aSource, object aData) {
            SgSrvApplication.Application.Log.Write(this, "GetBlock from server called", DxLogLevel.DEBUG);
            // Unlike ExecuteGetUpdates, the looked-up session is used without a null check.
            SgSessionModel lSession = (SgSessionModel)SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModelByID((int)aSource);
            XmlDocument lDoc = (XmlDocument)aData;
            SgBlockInfoModel lBlockInfo = new SgBlockInfoModel(lDoc.DocumentElement, null);
            SgSrvApplication.Application.Log.Write(this, "Before returning GetBlock", DxLogLevel.DEBUG);
            // Returns whatever the session yields for the requested block description.
            return lSession.GetBlock(lBlockInfo);
        }

        protected override object ExecuteRemoveBlock(object aSource, object aData) {
            SgSrvApplication.Application.Log.Write(this, "RemoveBlock from server called", DxLogLevel.DEBUG);
            SgSessionModel lSession = (SgSessionModel)SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModelByID((int)aSource);
            XmlDocument lDoc = (XmlDocument)aData;
            SgBlockInfoModel lBlockInfo = new SgBlockInfoModel(lDoc.DocumentElement, null);
            SgSrvApplication.Application.Log.Write(this, "Before removing Block with the session", DxLogLevel.DEBUG);            
            // Only the block's ID from the parsed XML is used for removal.
            lSession.RemoveBlock(lBlockInfo.ID);
            return null;
        }

        protected override object ExecutePing(object aSource, object aData) {
            // Returns the lookup result for the session ID in aSource.
            return SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModelByID((int)aSource);
        }

    }

}
