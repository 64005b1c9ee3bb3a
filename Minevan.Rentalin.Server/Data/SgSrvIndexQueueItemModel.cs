/*
 * Represents one entry in the index update queue: the model manager that reported a change, the
 * kind of change, the affected model ID and whether the entry has been processed. An entry is
 * built from a live update event, or restored from a semicolon-separated text line, an XML element
 * or a database row. Each restore path finds the manager by resolving the stored type name and
 * looking it up in SgMainModel.MainModel.ModelManagers. GetAttributesString, GetAttributes and
 * Serialize write the forms that the matching constructors read back, and only the event
 * constructor fills Model and OutdatedModel.
 */
using System;
using System.Collections;
using System.Xml;
using System.Data;

using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;

namespace Minevan.Rentalin.Server.Data
{
	public class SgSrvIndexQueueItemModel : SgModel
	{    
		/// <summary>
		/// GetAttributesString, GetAttributes and Serialize all call ModelManager.GetType(), so
		/// this must be set before any of them runs; the restore constructors leave it null when
		/// the stored type name cannot be resolved.
		/// </summary>
		protected SgSrvModelManager mModelManager;
		protected DxModelUpdateType mUpdateType;	
		protected bool mProcessed;
		protected int mModelID;

		protected DxModel mModel;
		protected DxModel mOutdatedModel;

		public SgSrvIndexQueueItemModel() : base(0)
		{
			mModel = null;
			mOutdatedModel = null;

			// These defaults stay in place when the string constructor gets a line it cannot split
			// into five fields: an Add entry with ID 0 that is not processed.
			mUpdateType = DxModelUpdateType.Add;
			mID = 0;
			mModelID = 0;

			mProcessed = false;

			mModelManager = null;
		}

		public SgSrvIndexQueueItemModel(string aStringModel) : this()
		{		
			// Expects the line written by GetAttributesString,
			// id;managerType;updateType;processed;modelID, e.g. 3;TypeName;Add;false;12. Splitting
			// into at most 6 parts lets a line with extra fields show up as a sixth part, so only
			// lines with exactly five fields are parsed.
			string[] zValues = aStringModel.Split(new char[]{';'}, 6);

			if((zValues != null)&&(zValues.Length == 5))
			{
				mID = int.Parse(zValues[0]);

				Type zManagerType = null;
				// With throwOnError false, Type.GetType returns null for a name it cannot resolve
				// instead of throwing; ignoreCase true matches the name in any letter case.
				zManagerType = Type.GetType(zValues[1],false,true);
				if(zManagerType != null)
					mModelManager = (SgSrvModelManager) SgMainModel.MainModel.ModelManagers[zManagerType];
				else
					mModelManager = null;

				// Enum.Parse is case sensitive here, so the text must match the names produced by
				// UpdateType.ToString().
				mUpdateType = (DxModelUpdateType) Enum.Parse(typeof(DxModelUpdateType),zValues[2],false);

				// bool.Parse ignores case, so the lowercase true or false written by
				// GetAttributesString reads back.
				mProcessed = bool.Parse(zValues[3]);

				mModelID = int.Parse(zValues[4]);				
			}
		}
		/// <summary>
		/// Reads back the attributes written by Serialize; a missing id, processed or modelID
		/// attribute comes back as an empty string and makes the parse throw.
		/// </summary>
		public SgSrvIndexQueueItemModel(XmlElement aElement, SgXmlInstantiator aInstantiator)  : base(0)
		{
			mID = int.Parse(aElement.GetAttribute("id"));

			mModel = null;			
			mOutdatedModel = null;																			

			string zManagerType = aElement.GetAttribute("managerType");
			string zUpdateType = aElement.GetAttribute("updateType");
			mProcessed = bool.Parse(aElement.GetAttribute("processed"));
			mModelID = int.Parse(aElement.GetAttribute("modelID"));

			Type zType = null;
			zType = Type.GetType(zManagerType,false,true);
			if(zType != null)
				mModelManager = (SgSrvModelManager) SgMainModel.MainModel.ModelManagers[zType];
			else
				mModelManager = null;

			mUpdateType = (DxModelUpdateType) Enum.Parse(typeof(DxModelUpdateType),zUpdateType,false);
		}
		/// <summary>
		/// Reads the columns named in GetAttributes; the casts require id and modelid to come back
		/// as int and managertype, updatetype and processed as text.
		/// </summary>
		public SgSrvIndexQueueItemModel(DataRow aRow) : this()
		{
			mID = (int)aRow["id"];

			mModel = null;			
			mOutdatedModel = null;																			

			string zManagerType = (string) aRow["managertype"];
			string zUpdateType = (string) aRow["updatetype"];
			mModelID = (int)aRow["modelid"];
			mProcessed = bool.Parse((string)aRow["processed"]);
			
			Type zType = null;
			zType = Type.GetType(zManagerType,false,true);
			if(zType != null)
				mModelManager = (SgSrvModelManager) SgMainModel.MainModel.ModelManagers[zType];
			else
				mModelManager = null;

			mUpdateType = (DxModelUpdateType) Enum.Parse(typeof(DxModelUpdateType),zUpdateType,false);
		}		
		/// <summary>
		/// Built when a model manager reports a change: it keeps the live models and takes the
		/// model ID from the new model, or 0 when the event carries no model.
		/// </summary>
		public SgSrvIndexQueueItemModel(SgSrvModelManager aModelManager, DxModelUpdatedEventArgs aEventArgs) : this()
		{
			mModelManager = aModelManager;
			mUpdateType = aEventArgs.ModelUpdateType;
			mModel = aEventArgs.Model;
			mOutdatedModel = aEventArgs.OutdatedModel;
			mModelID = (aEventArgs.Model != null)? aEventArgs.Model.ID : 0;
			mProcessed = false;
		}

		/// <summary>
		/// Produces one line of the queue file kept by SgSrvIndexQueueItemModelManager. The
		/// processed value is lowercased because that manager finds and flips states by searching
		/// for ;true; and ;false;.
		/// </summary>
		public string GetAttributesString()
		{
			return "" + mID + ";" + ModelManager.GetType().ToString() + ";" + UpdateType.ToString() + ";" + mProcessed.ToString().ToLower() + ";" + mModelID;
		}

		public override Hashtable GetAttributes()
		{
			Hashtable zHashtable = new Hashtable();			
			zHashtable.Add("id",mID);			
			zHashtable.Add("managertype",ModelManager.GetType().ToString());
			zHashtable.Add("updatetype",UpdateType.ToString());						
			// Unlike the text line, processed keeps the capitalised form from bool.ToString here,
			// e.g. True.
			zHashtable.Add("processed",mProcessed.ToString());												
			zHashtable.Add("modelid",mModelID.ToString());			
			
			return zHashtable;
		}

		public override XmlElement Serialize(XmlNode aNode)
		{
			XmlElement zMain = base.Serialize(aNode);
  
			zMain.SetAttribute("id",mID.ToString());
			zMain.SetAttribute("managerType",ModelManager.GetType().ToString());
			zMain.SetAttribute("updateType",UpdateType.ToString());						
			zMain.SetAttribute("processed",mProcessed.ToString());												
			zMain.SetAttribute("modelID",mModelID.ToString());			
			
			return zMain;
		}

		public override string XmlElementName
		{
			get{return "IndexQueueItem";}
		}
		public override string DbTableName
		{
			get{return "indexqueueitem";}
		}
		public int ModelID
		{
			get{return mModelID;}
		}	
		public bool Processed
		{
			get{return mProcessed;}
			set{mProcessed = value;}
		}
		public SgSrvModelManager ModelManager
		{
			get{return mModelManager;}
		}
		public DxModel Model
		{
			get{return mModel;}
		}
		public DxModel OutdatedModel
		{
			get{return mOutdatedModel;}
		}
		public DxModelUpdateType UpdateType
		{
			get{return mUpdateType;}
		}
	}
}
