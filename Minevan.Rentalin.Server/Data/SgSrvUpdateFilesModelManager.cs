/*
 * Keeps update file models in its own Hashtable keyed by model name, replacing the base class
 * storage for adding, removing and lookup. Adding a name that is already present does nothing and
 * raises no event; otherwise each change is announced through OnModelAdded or OnModelRemoved.
 */
using System.Collections;
using System.Data;
using System.Xml;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;

namespace Minevan.Rentalin.Server.Data
{	
	public class SgSrvUpdateFilesModelManager : SgSrvModelManager, ISgUpdateFilesModelManager
	{
		protected Hashtable mModelHashTable;
		
		public SgSrvUpdateFilesModelManager()
		{
			mModelHashTable = new System.Collections.Hashtable();
		}

		public override string DbTableName
		{
			get
			{
				return "UpdateFiles";
			}
		}

		public override string ModelManagerSerializableName
		{
			get{	return "UpdateFiles"; }
		}
		
		public override string ModelSerializableName
		{
			get{ return "UpdateFile"; }
		}

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
	    	return new SgModelUpdateFile(aElement);		
		}
		
		public override DxModel GetModelFromDataRow(DataRow aRow)
		{
			return new SgModelUpdateFile(aRow);
		}
		
		public override void AddModel(DxModel aModel)
		{
			if(mModelHashTable.ContainsKey(aModel.Name)) return;
		
			mModelHashTable.Add(aModel.Name,aModel);
			this.OnModelAdded(new DxModelUpdatedEventArgs(aModel,DxModelUpdateType.Added));
		}
		
		public override void RemoveModel(int aID)
		{
			// Removal looks the model up by ID and then deletes it under its name, so an unknown
			// ID returns without an event.
			DxModel oModel = GetModelByID(aID);
			if(oModel==null) return;
			if(mModelHashTable.ContainsKey(oModel.Name))
			{
				mModelHashTable.Remove(oModel.Name);
				this.OnModelRemoved(new DxModelUpdatedEventArgs(oModel,DxModelUpdateType.Removed));
			}
		}
		
		public override IList GetModels()
		{
			ArrayList oList=new ArrayList();				
			// The values are copied into a new list while UpdateFilesLock is held, so each caller
			// gets its own list.
			lock(UpdateFilesLock)
			{	
				foreach(DxModel oModel in this.mModelHashTable.Values) 
				{
					oList.Add(oModel);
				}
			}
		
			return oList;
		}

		public override DxModel GetModelByID(int aID)
		{
			// ID lookups scan every value and return the first match, or null when no model has
			// that ID.
			foreach(DxModel oModel in this.mModelHashTable.Values)
			{
				if(oModel.ID==aID)
					return oModel;
			}
			return null;
		}
		
		public SgModelUpdateFile GetModelByName(string aName)
		{
			foreach(SgModelUpdateFile oModel in this.mModelHashTable.Values)
			{
				if(oModel.Name==aName)
					return oModel;
			}
			return null;
		}

        public static string UpdateFilesLock = "";
    }
}
