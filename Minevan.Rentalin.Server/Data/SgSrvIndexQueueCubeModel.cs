/*
 * Holds one entry of the cube index queue: its own queue ID, the kind of change, whether it has
 * been processed, and the ID of the changed model. An entry can be built from a model-updated
 * event, from a semicolon-separated line, from XML or from a DataRow. GetAttributesString writes
 * the line form that the queue manager stores on disk and later parses back with the string
 * constructor.
 */
using System;
using System.Data;
using System.Xml;
using System.Collections;

using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Rentalin.Server.App;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Server.Data
{
	public class SgSrvIndexQueueCubeModel : SgModel
	{
		protected DxModelUpdateType mUpdateType;
		protected bool mProcessed;
		/// <summary>
		/// ID of the model whose change queued this entry, separate from mID, which numbers the
		/// entry within the queue.
		/// </summary>
		protected int mModelID;
		public SgSrvIndexQueueCubeModel()
			:base(0)
		{
			mUpdateType = DxModelUpdateType.Added;
			mID = 0;
			mModelID = 0;
			mProcessed = false;

		}
		/// <summary>
		/// Parses "id;UpdateType;processed;modelid", e.g. "7;Added;false;42" gives queue ID 7,
		/// Added, unprocessed, model 42. Split is capped at four parts, so any further semicolons
		/// stay in the last field; a line with fewer than four parts keeps the defaults from the
		/// parameterless constructor. Enum.Parse here is case-sensitive.
		/// </summary>
		public SgSrvIndexQueueCubeModel (string aStringModel) : this()
		{
			string [] mStringModelSplitted = aStringModel.Split(new char[] {';'}, 4);
			if(null!=mStringModelSplitted && mStringModelSplitted.Length == 4)
			{
				mID = Int32.Parse(mStringModelSplitted[0]);
				mUpdateType = (DxModelUpdateType) Enum.Parse(typeof(DxModelUpdateType),mStringModelSplitted[1],false);
				mProcessed = bool.Parse(mStringModelSplitted[2]);
				mModelID = Int32.Parse(mStringModelSplitted[3]);
			}

		}

		/// <summary>
		/// The queue ID stays 0, which the manager's AddModel treats as unassigned.
		/// </summary>
		public SgSrvIndexQueueCubeModel (DxModelUpdatedEventArgs aEventArgs) : this()
		{
			mUpdateType = aEventArgs.ModelUpdateType;
			mModelID = aEventArgs.Model.ID;
		}

		/// <summary>
		/// This constructor skips the parameterless defaults, so every attribute must be present; a
		/// missing one reads as an empty string and makes its Parse call throw.
		/// </summary>
		public SgSrvIndexQueueCubeModel(XmlElement aElement, SgXmlInstantiator aInstantiator) : base(0)
		{
			mID = Int32.Parse(aElement.GetAttribute("id"));
			string mUpdateTypes = aElement.GetAttribute("updateType");
			mProcessed = bool.Parse(aElement.GetAttribute("processed" ));
			mModelID = Int32.Parse(aElement.GetAttribute("modelID"));
			mUpdateType = (DxModelUpdateType) Enum.Parse(typeof(DxModelUpdateType),mUpdateTypes,false);

		}

		public SgSrvIndexQueueCubeModel(DataRow aRow) : this()
		{
			mID = (int) aRow["id"];
			string mUpdateTypes = (string) aRow["updatetype"];
			mModelID = (int) aRow["modelid"];
			mProcessed = bool.Parse( (string) aRow["processed"]);
			mUpdateType = (DxModelUpdateType) Enum.Parse(typeof(DxModelUpdateType),mUpdateTypes,false);
		}

		/// <summary>
		/// The flag is lower-cased so the manager can find entries by the literal markers ";false;"
		/// and ";true;"; the line still round-trips through the string constructor because
		/// bool.Parse ignores case.
		/// </summary>
		public string GetAttributesString()
		{		
			return "" + mID + ";" + mUpdateType.ToString() + ";" + mProcessed.ToString().ToLower() + ";" + mModelID;
		}
		public override Hashtable GetAttributes()
		{
			Hashtable mAttributes = new Hashtable();
			mAttributes.Add("id",mID);
			mAttributes.Add("updatetype",mUpdateType.ToString());
			mAttributes.Add("processed",mProcessed.ToString());
			mAttributes.Add("modelid",mModelID.ToString());
			return mAttributes;
		}

		public override XmlElement Serialize(XmlNode aNode)
		{

			XmlElement mElement = base.Serialize(aNode);

			mElement.SetAttribute("id", mID.ToString());
			mElement.SetAttribute("updateType",mUpdateType.ToString());
			mElement.SetAttribute("processed",mProcessed.ToString());
			mElement.SetAttribute("modelID",mModelID.ToString());
			return mElement;
		}

		public override string XmlElementName 
		{
			get { return "IndexQueueCube"; }
		}

		public override string DbTableName
		{
			get { return "indexqueuecube"; }
		}
		public int ModelID 
		{
			get { return mModelID; }
		}
		public bool Processed 
		{
			get { return mProcessed; }
			set { mProcessed = value; }
		}

		public DxModelUpdateType UpdateType
		{
			get { return mUpdateType; }
		}

	}
}
