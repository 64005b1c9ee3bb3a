using System;
using System.Collections;
using System.Data;
using System.Xml;

using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Rentalin.Server.App;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Server.Data
{
	public class SgSrvFolderModelManager : SgSrvModelManager, ISgFolderModelManager
	{
		public SgSrvFolderModelManager()
		{
		}

		#region SgSrvModelManager Members

		/// <summary>
		/// Deletes the folder's contents before the folder row itself: data marts, then each report
		/// book's reports followed by the book, then data sources, then subfolders of the same type
		/// recursively. The folder row is removed last, so a failure partway leaves the folder in
		/// place.
		/// </summary>
		public override void RemoveModel(int aID)
		{
			SgSrvApplication.Application.Log.Write(this, "Removing folder with ID = {0}", DxLogLevel.DebugInfo, aID);
			SgFolderModel aModel = (SgFolderModel) this.GetModelByID(aID);

			// Remove all data marts in the folder
			System.Collections.IList ilist = SgMainModel.MainModel.DataMartModelManager.GetModelsByFolderID(aID);
			foreach (SgModel lModel in ilist)
			{
				SgMainModel.MainModel.DataMartModelManager.RemoveModel(lModel.ID);
			}
			// Only report books at the folder's own access level are fetched and removed.
			ilist = SgMainModel.MainModel.ReportBookModelManager.GetReportBooksByFolderID(aID, aModel.AccessLevel);
			foreach (SgModel lModel in ilist)
			{
				System.Collections.IList vIlist = SgMainModel.MainModel.ReportModelManager.GetReportsByReportBookID(lModel.ID);
				foreach (SgModel vModel in vIlist)
				{
					SgMainModel.MainModel.ReportModelManager.RemoveModel(vModel.ID);
				}
				// Reports are removed before their book.
				SgMainModel.MainModel.ReportBookModelManager.RemoveModel(lModel.ID);
			}
			ilist = SgMainModel.MainModel.DataSourceModelManager.GetModelsByFolderID(aID);
			foreach (SgModel lModel in ilist)
			{
				SgMainModel.MainModel.DataSourceModelManager.RemoveModel(lModel.ID);
			}

			if (aModel != null)
			{
				// Subfolders are also matched by this folder's Type, so children of another type
				// are not removed.
				ilist = GetModelsByParentFolderID(aID, aModel.Type);
				foreach (SgModel lModel in ilist)
				{
					this.RemoveModel(lModel.ID);
				}
			}

			// Remove the folder from database
			base.RemoveModel(aID);
		}

		public override string ModelManagerSerializableName 
		{
			get {return "Folders";}
		}

		public override string ModelSerializableName 
		{
			get {return "Folder";}
		}

		public override string DbTableName
		{
			get {return "folder";}
		}

		public override DxModel GetModelFromDataRow(DataRow aRow)
		{
			return new SgFolderModel(aRow);
		}

		#endregion

		#region ISgFolderModelManager Members
		/// <summary>
		/// Direct children only; the type is compared with the enum name produced by ToString.
		/// Empty list, never null, when nothing matches.
		/// </summary>
		public virtual IList GetModelsByParentFolderID(int aID, SgFolderType aType)
		{
			ArrayList lList = new ArrayList();

			string lSql = "SELECT * FROM " +
				SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar +
				"folder"  +
				SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar +
				" WHERE parentfolderid = " + aID + " AND type = '" + aType.ToString() + "'";

			DataSet lDs = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(lSql);

			// Verify sanity of dataset
			if (lDs.Tables.Count == 0)
				return lList;
			int lTableIndex = 0;
			// If we have more than 1 query result, get the first valid one
			if (lDs.Tables.Count > 1)
				lTableIndex++;

			int lRowCount = lDs.Tables[lTableIndex].Rows.Count;

			// No rows found. This is all we have to do ...
			if (lRowCount == 0)
				return lList;

			// Wrap each row by ModelObject
			for (int lRow = 0; lRow < lRowCount; lRow++)
			{
				DataRow lModelRow = lDs.Tables[lTableIndex].Rows[lRow];
				lList.Add(this.GetModelFromDataRow(lModelRow));
			}

			return lList;
		}
		/// <summary>
		/// Public report folders directly under the parent. The table name here is written plain,
		/// not wrapped in ParameterEnclosingChar.
		/// </summary>
		public virtual IList GetPublicReportFoldersByParentFolderID(int aParentFolderID)
		{
			ArrayList lList = new ArrayList();

			string lSql = "SELECT * FROM folder WHERE parentFolderid = " 
				+ aParentFolderID +
				" AND type = '" + SgFolderType.Report +
				"'  AND accesslevel = '" + SgAccessLevel.Public + "'";

			DataSet lDs = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(lSql);

			// Verify sanity of dataset
			if (lDs.Tables.Count == 0)
				return lList;
			int lTableIndex = 0;
			// If we have more than 1 query result, get the first valid one
			if (lDs.Tables.Count > 1)
				lTableIndex++;

			int lRowCount = lDs.Tables[lTableIndex].Rows.Count;

			// No rows found. This is all we have to do ...
			if (lRowCount == 0)
				return lList;

			// Wrap each row by ModelObject
			for (int lRow = 0; lRow < lRowCount; lRow++)
			{
				DataRow lModelRow = lDs.Tables[lTableIndex].Rows[lRow];
				lList.Add(this.GetModelFromDataRow(lModelRow));
			}

			return lList;
		}

		/// <summary>
		/// External report folders directly under the parent; enum names are inlined between single
		/// quotes.
		/// </summary>
		public virtual IList GetExternalReportFoldersByParentFolderID(int aParentFolderID)
		{
			ArrayList lList = new ArrayList();

			string lSql = "SELECT * FROM folder WHERE parentFolderid = " 
				+ aParentFolderID +" AND type = '" + SgFolderType.Report +
				"'  AND accesslevel = '" + SgAccessLevel.External + "'";
			
			DataSet lDs = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(lSql);

			// Verify sanity of dataset
			if (lDs.Tables.Count == 0)
				return lList;
			int lTableIndex = 0;
			// If we have more than 1 query result, get the first valid one
			if (lDs.Tables.Count > 1)
				lTableIndex++;

			int lRowCount = lDs.Tables[lTableIndex].Rows.Count;

			// No rows found. This is all we have to do ...
			if (lRowCount == 0)
				return lList;

			// Wrap each row by ModelObject
			for (int lRow = 0; lRow < lRowCount; lRow++)
			{
				DataRow lModelRow = lDs.Tables[lTableIndex].Rows[lRow];
				lList.Add(this.GetModelFromDataRow(lModelRow));
			}

			return lList;		
		}

		/// <summary>
		/// Private report folders under the parent, limited to those created by aUserID.
		/// </summary>
		public virtual IList GetPrivateReportFoldersByParentFolderID(int aParentFolderID, int aUserID)
		{
			ArrayList lList = new ArrayList();

			string lSql = "SELECT * FROM folder WHERE parentfolderid = " 
				+ aParentFolderID +" AND type = '" + SgFolderType.Report +
				"'  AND accesslevel = '" + SgAccessLevel.Private + "' AND creationuserid = " + aUserID;

			DataSet lDs = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(lSql);

			// Verify sanity of dataset
			if (lDs.Tables.Count == 0)
				return lList;
			int lTableIndex = 0;
			// If we have more than 1 query result, get the first valid one
			if (lDs.Tables.Count > 1)
				lTableIndex++;

			int lRowCount = lDs.Tables[lTableIndex].Rows.Count;

			// No rows found. This is all we have to do ...
			if (lRowCount == 0)
				return lList;

			// Wrap each row by ModelObject
			for (int lRow = 0; lRow < lRowCount; lRow++)
			{
				DataRow lModelRow = lDs.Tables[lTableIndex].Rows[lRow];
				lList.Add(this.GetModelFromDataRow(lModelRow));
			}

			return lList;
		}
		#endregion

		#region IDxXmlSerializable Members

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgFolderModel(aElement, null);
		}

		#endregion // END IDxXmlSerializable Members
	}
}
