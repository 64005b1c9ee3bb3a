/*
 * Keeps task history models on the client, loaded from a "TaskHistories" XML element whose
 * children become models. PopulateFromXmlElement turns each child element into a model through
 * GetModelFromXmlElement and adds it with AddModel. The ordered and per-task queries throw
 * NotSupportedException on this side.
 */
using System;
using System.Xml;
using System.Collections;

using Minevan.Core.Data;

using Minevan.Rentalin.Common;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Core.App;

namespace Minevan.Rentalin.Client.Data
{
	public class SgClTaskHistoryModelManager : SgClModelManager, ISgTaskHistoryModelManager
    {
		public SgClTaskHistoryModelManager()
		{
		}

		#region Properties

		#region ModelManagerSerializableName

		public override String ModelManagerSerializableName
		{
			get
			{
				return "TaskHistories";
			}
		}

		#endregion

		#region ModelSerializableName

		public override String ModelSerializableName
		{
			get
			{
				return "TaskHistory";
			}
		}

		#endregion

		#endregion

		#region Methods

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgTaskHistoryModel(aElement,null);
		}

		/// <summary>
		/// Does nothing when given an element with another name, so the caller gets no error for
		/// mismatched XML.
		/// </summary>
		public override void PopulateFromXmlElement(XmlElement aElement)
		{
			if (aElement.Name != this.ModelManagerSerializableName)
			{
				return;
			}
			XmlNode lNode;
			XmlElement lElement;
			SgModel lModel ;

			int count = aElement.ChildNodes.Count;
			for (int i = 0; i < count; i++)
			{
				lNode = aElement.ChildNodes[i];
				// Text, comment and whitespace nodes among the children are skipped; only elements
				// become models.
				if (lNode is XmlElement)
				{
					lElement = (XmlElement)lNode;
					lModel = this.GetModelFromXmlElement(lElement);
					// A null model from the factory is dropped rather than added.
					if (lModel != null)
					{
						// AddModel takes a DxModel, so a model that is not one makes this cast
						// throw InvalidCastException.
						this.AddModel((DxModel) lModel) ;
					}
				}
			}
		}
		/// <summary>
		/// This and the next three queries throw unconditionally, so callers must not rely on them
		/// from this manager.
		/// </summary>
		public IList GetNonArchivedOrdenedList()
		{
			throw new NotSupportedException();
		}
		public IList GetAllOrdenedHistory()
		{
			throw new NotSupportedException();
		}

		public IList GetOrdenedListByState(SgTaskState aTaskState)
		{
			throw new NotSupportedException();
		}

		public SgTaskHistoryModel GetHistoryByTaskID(int aID)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
