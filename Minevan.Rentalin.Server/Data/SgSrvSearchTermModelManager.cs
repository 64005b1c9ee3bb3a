/*
 * Looks up and creates search term records in the "searchterm" table, on top of the
 * SgSrvModelManager base. A new term gets an id from the application database manager and is
 * stored through the inherited AddModel. The lookups build a SELECT on the term column and turn
 * the first matching row into an SgSearchTermModel through GetModelFromDataRow. Every method goes
 * through SgSrvApplication.Application.DatabaseManager, so that manager must be set up before any
 * call.
 */
using System;
using System.Data;
using System.Xml;

using Minevan.Core.Data;
using Minevan.Core.Db;
using Minevan.Rentalin.Common;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;

namespace Minevan.Rentalin.Server.Data
{
	public class SgSrvSearchTermModelManager : SgSrvModelManager, ISgSearchTermModelManager
	{
		#region Constructors

		public SgSrvSearchTermModelManager()
		{

		}

		#endregion Constructors

		#region ISgSearchTermModelManager Members

		/// <summary>
		/// Takes a fresh id from the table before building the model. The model is therefore
		/// created with its final id, then handed to the inherited AddModel overload for storing.
		/// </summary>
		public void AddModel(string aTerm)
		{
			//Get id for new model
			int mId = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable(DbTableName);
			//Create model
			SgSearchTermModel mModel = new SgSearchTermModel(mId);
			mModel.Term = aTerm;

			//Add model
			AddModel(mModel);
		}

		#endregion ISgSearchTermModelManager Members

        #region SgSrvModelManager Members

        #region IDxModelManager Members

        public override string ModelManagerSerializableName
		{
			get
			{
				return "SearchTerms";
			}
		}

		public override string ModelSerializableName
		{
			get
			{
				return "SearchTerm";
			}
		}

		public override string DbTableName
		{
			get
			{
				return "searchterm";
			}
		}

		#endregion IDxModelManager Members

		public override DxModel GetModelFromDataRow(DataRow aRow)
		{
			return new SgSearchTermModel(aRow);
		}

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgSearchTermModel(aElement, null);
		}

		#endregion SgSrvModelManager Members

        public bool ExistsSearchTermModelFromTerm(string aTerm)
        {
            IDxDbConnector mConn = SgSrvApplication.Application.DatabaseManager.Connector;
            // The table name is wrapped in the connector's ParameterEnclosingChar, and the term,
            // after Normalize, in its StringEnclosingChar. The quoting therefore follows whichever
            // database the connector targets.
            string mQuery = "SELECT * FROM " + mConn.ParameterEnclosingChar + DbTableName + mConn.ParameterEnclosingChar
                + " WHERE term = " + mConn.StringEnclosingChar + mConn.Normalize(aTerm) + mConn.StringEnclosingChar;
            DataSet mDataSet = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(mQuery);
            if (mDataSet.Tables.Count == 0)
            {
                return false;
            }
            int mTableNumber = 0;
            // When the query returns more than one table, the second table (index 1) is read; with
            // a single table, index 0 is kept.
            if (mDataSet.Tables.Count > 1)
            {
                mTableNumber = 1;
            }

            //If there is not any row, the model doesnt exists
            DataTable mTable = mDataSet.Tables[mTableNumber];
            // Only the row count matters here, so one matching row or many both give true.
            if (mTable.Rows.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses the same query and table choice as ExistsSearchTermModelFromTerm but returns null
        /// in the empty cases. Otherwise it builds the model from the first row only, and any
        /// further matching rows are ignored.
        /// </summary>
        public SgSearchTermModel GetModelByTerm(string aTerm)
        {
            string mQuery = "SELECT * FROM " + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar
                + DbTableName + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar
                + " WHERE term = " + SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar
                +  SgSrvApplication.Application.DatabaseManager.Connector.Normalize(aTerm) + SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar;
            DataSet mDataSet = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(mQuery);
            if (mDataSet.Tables.Count == 0)
            {
                return null;
            }
            int mTableNumber = 0;
            if (mDataSet.Tables.Count > 1)
            {
                mTableNumber = 1;
            }

            //If there is not any row, the model doesnt exists
            DataTable mTable = mDataSet.Tables[mTableNumber];
            if (mTable.Rows.Count == 0)
            {
                return null;
            }

            return (SgSearchTermModel)GetModelFromDataRow(mTable.Rows[0]);
        }

    }
}
