/*
 * Base for the per-type model managers. It keeps the three change events, the sort flag and the
 * generic XML round-trip, and leaves storage, lookup and search to subclasses. Serialize writes
 * one section element named ModelManagerSerializableName, with a child for each model returned by
 * GetModels. PopulateFromXmlElement reads such a section back: it turns each matching child into a
 * model through GetModelFromXmlElement and passes it to AddModel.
 */
using System.Collections;
using System.Xml;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// Summary description for SgModelManager.
	/// </summary>
	public abstract class SgModelManager : IDxModelManager, IDxXmlSerializable
	{
		#region Implementación de eventos de los managers
		/// <summary>
		/// Handlers are added and removed under a lock on this instance, so concurrent
		/// subscriptions do not lose each other's changes to the delegate.
		/// </summary>
		private DxModelUpdateEventHandler mModelAdded;
		public event DxModelUpdateEventHandler ModelAdded
		{
			add
			{
				lock(this)
				{
					mModelAdded += value;
				}
			}
			remove
			{
				lock(this)
				{
					mModelAdded -= value;
				}
			}
		}

		private DxModelUpdateEventHandler mModelEdited;
		public event DxModelUpdateEventHandler ModelEdited
		{
			add
			{
				lock(this)
				{
					mModelEdited += value;
				}
			}
			remove
			{
				lock(this)
				{
					mModelEdited -= value;
				}
			}
		}

		private DxModelUpdateEventHandler mModelRemoved;
		public event DxModelUpdateEventHandler ModelRemoved
		{
			add
			{
				lock(this)
				{
					mModelRemoved += value;
				}
			}
			remove
			{
				lock(this)
				{
					mModelRemoved -= value;
				}
			}
		}
		#endregion


		#region Parámetros
		protected bool mSortByID;
		#endregion


		#region Constructor
		public SgModelManager()
		{
			// Managers start with SortByID on; nothing in this class reads the flag.
			mSortByID = true;
		}
		#endregion


		#region Métodos abstractos

		public abstract void AddModel(DxModel aModel);

		public abstract void UpdateModel(DxModel aModel);

		public abstract DxModel GetModelByID(int aID);

		public abstract IList GetModels();

		public abstract IList GetModels(IList aIDs);

		public abstract void RemoveModel(int aID);

		#endregion
			
		#region Métodos Virtuales

		/// <summary>
		/// Each On method raises its event with this manager as sender and does nothing when no
		/// handler is attached.
		/// </summary>
		public virtual void OnModelAdded(DxModelUpdatedEventArgs aEvent)
		{
			if (mModelAdded != null) mModelAdded(this, aEvent);
		}

		public virtual void OnModelEdited(DxModelUpdatedEventArgs aEvent )
		{
			if (mModelEdited != null) mModelEdited(this, aEvent);
		}

		public virtual void OnModelRemoved(DxModelUpdatedEventArgs aEvent)
		{
			if (mModelRemoved != null) mModelRemoved(this, aEvent);
		}

		#endregion


		#region Propiedad SortByID

		public bool SortByID 
		{
			get
			{
				return mSortByID;
			}
			set
			{
				mSortByID = value;
			}
		}

		#endregion

		#region IDxXmlSerializable Members

		public virtual XmlElement Serialize(XmlNode aNode)
		{
			// OwnerDocument is null only when aNode is itself an XmlDocument, so the cast covers
			// the call from the parameterless Serialize below.
			XmlDocument vDocument = aNode.OwnerDocument;
			if (vDocument == null) vDocument = (XmlDocument)aNode;
			XmlElement vElement = vDocument.CreateElement(ModelManagerSerializableName);
			aNode.AppendChild(vElement);
			IList vList = GetModels();
			// A null list still yields an empty section element, so a reader always finds the
			// section.
			if (vList == null) 
			{
				return vElement;
			}
			// Every item in the list must be an SgModel; any other type makes the foreach throw
			// InvalidCastException.
			foreach (SgModel vModel in vList) 
			{
				vModel.Serialize(vElement);
			}
			return vElement;
		}

		public virtual XmlDocument Serialize()
		{
			XmlDocument vDocument = new XmlDocument();
			Serialize(vDocument);
			return vDocument;
		}
		/// <summary>
		/// Serialize and PopulateFromXmlElement name the section with ModelManagerSerializableName,
		/// not with this value.
		/// </summary>
		public virtual string XmlElementName
		{
			get { return "ModelManager"; }
		}
		public virtual void PopulateFromXmlElement(XmlElement aElement)
		{
			// Elements belonging to other sections are ignored without error, which lets a caller
			// offer the same element to every manager.
			if (aElement.Name != ModelManagerSerializableName) return;
			int vChildrenCount = aElement.ChildNodes.Count;
			XmlNode vChildNode;
			XmlElement vChildElement;
			SgModel vModel;
			for (int i = 0; i < vChildrenCount; ++i)
			{
				vChildNode = aElement.ChildNodes[i];
				if ( (vChildNode is XmlElement) && (vChildNode.Name == ModelSerializableName) ) 
				{
					vChildElement = (XmlElement)vChildNode;
					vModel = GetModelFromXmlElement(vChildElement);
					// Children that GetModelFromXmlElement maps to null are dropped silently.
					if (vModel != null) 
					{
						AddModel(vModel);
					}
				}
			}

		}

		public abstract SgModel GetModelFromXmlElement(XmlElement aElement);
		#endregion

		#region Abstract Properties
		public abstract string ModelManagerSerializableName { get; }
		public abstract string ModelSerializableName { get; }
		public abstract bool ContainsModelByID(int aID);
		#endregion

		public abstract SgSearchResults SearchModels(SgSearchParameters aSearchParameters);

		public abstract SgSearchResults SearchModels(XmlDocument aSearchParametersDocument);
	}
}
