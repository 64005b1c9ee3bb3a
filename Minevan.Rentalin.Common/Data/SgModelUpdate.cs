/*
 * Pairs an action name with the model it applies to and carries the pair as XML. The XML form is
 * an SgModelUpdate element with an actionName attribute and the model's element as its child. The
 * XML constructor uses the supplied instantiator to turn that child back into a model.
 */
using System;
using System.Xml;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Actions;

namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// Summary description for SgModelUpdate.
	/// </summary>
	public class SgModelUpdate: IDxXmlSerializable
	{
		#region Parameters
		protected SgActionName mActionName;
		protected SgModel mModel;
		#endregion

		#region Constructor
		public SgModelUpdate(SgActionName aActionName, SgModel aModel)
		{
			mActionName = aActionName;
			mModel = aModel;
		}

		public SgModelUpdate(XmlElement aElement, DxXmlInstantiator aInstantiator)
		{
			if (aElement.Name != XmlElementName) 
			{
				throw new ArgumentException("Element is not a valid model update descriptor");
			}
			// Parsing is case-sensitive. A missing attribute reads as an empty string, which
			// Enum.Parse rejects with ArgumentException.
			mActionName = (SgActionName)Enum.Parse(typeof(SgActionName), aElement.GetAttribute("actionName"), false);
			// Each element child replaces the previous one, so with several children the last
			// wins; with none, Model stays null.
			foreach (XmlNode vNode in aElement.ChildNodes) 
			{
				if (vNode.NodeType == XmlNodeType.Element) 
				{
					XmlElement vNodeElement = (XmlElement)vNode;
					mModel = (SgModel)aInstantiator.GetInstance(vNodeElement);
				}
			}
		}
		#endregion

		#region Properties
		public SgActionName ActionName 
		{
			get 
			{
				return mActionName;
			}
		}
		public SgModel Model 
		{
			get 
			{
				return mModel;
			}
		}
		#endregion

		#region IDxXmlSerializable members
		public XmlElement Serialize(XmlNode aNode)
		{
			XmlDocument vDocument = aNode.OwnerDocument;
			if (vDocument == null) vDocument = (XmlDocument)aNode;
			XmlElement vModelUpdateElement = vDocument.CreateElement(XmlElementName);
			aNode.AppendChild(vModelUpdateElement);
			vModelUpdateElement.SetAttribute("actionName", mActionName.ToString());
			// A null model produces an update element that has only the actionName attribute.
			if (mModel != null) 
			{
				XmlElement vModelElement = mModel.Serialize(vModelUpdateElement);
				vModelUpdateElement.AppendChild(vModelElement);
			}
			return vModelUpdateElement;
		}

		public XmlDocument Serialize()
		{
			XmlDocument vDocument = new XmlDocument();
			Serialize(vDocument);
			return vDocument;
		}

		public string XmlElementName
		{
			get 
			{
				return "SgModelUpdate";
			}
		}
		#endregion
	}
}
