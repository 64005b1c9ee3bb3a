/*
 * Holds the settings of a task whose one extra setting is a directory, stored twice: in the
 * mDirectory field and in the inherited mParameters table under the key "Directory". The XML
 * constructor finds the Parameters child element and hands it to LoadParameters. That method lets
 * the base process the element first, then copies "Directory" from the table into the field. The
 * Directory setter writes to both places so the field and the table stay in step.
 */
using System;
using System.Xml;
using System.Data;
using System.Collections;

namespace Minevan.Rentalin.Common.Data
{
	public class SgRETLTaskModel : SgTaskModel
	{
		#region Membersdata

		protected string	mDirectory;
		#endregion

		#region Constructors
		
		public	SgRETLTaskModel(int aID)
			: base (aID)
		{
		}

		public	SgRETLTaskModel(XmlElement aElement, SgXmlInstantiator aInstantiator)
			: base (aElement, aInstantiator)
		{
			XmlNode lParametersNode = null;

			// If the element has more than one Parameters child, the last one is the one that gets
			// loaded.
			foreach(XmlNode lNode in aElement)
			{
				if (lNode.Name == "Parameters")
				{
					lParametersNode		= lNode;
				}
			}
			
			LoadParameters((XmlElement) lParametersNode);
		}

		public	SgRETLTaskModel(DataRow aRow)
			: base (aRow)
		{
		}

		#endregion
		
		#region GetAttributes
		
		public override Hashtable GetAttributes()
		{
			return base.GetAttributes();
		}

		#endregion

		#region PropertyMembers

		public string Directory
		{
			get { return mDirectory; }
			set
			{
				mDirectory		= value;
				// Hashtable.Add throws on a key that is already present, so an existing entry is
				// overwritten by index instead.
				if (!this.mParameters.ContainsKey("Directory"))
					mParameters.Add("Directory", mDirectory);
				else
					mParameters["Directory"] = mDirectory;
			}
		}

		#endregion
 
		#region Serialize / XmlElementName
		public override XmlElement Serialize(XmlNode aNode)
		{
			return base.Serialize(aNode);
		}

		public override string XmlElementName
		{
			get { return "RETLTask"; }
		}
		#endregion

        #region Load Settings & Parameters
        protected override void	LoadParameters(XmlElement aElement)
		{
			base.LoadParameters (aElement);

			// The name check runs only after base.LoadParameters has already been given the
			// element.
			if (aElement.Name != "Parameters")
				throw new ArgumentException("Invalid XML document element name, Incorrect name is: " + 
						aElement.Name + "\n" + aElement.OuterXml, aElement.Name);

			if (mParameters.ContainsKey("Directory"))
				mDirectory	= (string) mParameters["Directory"];
		}

		protected override void LoadParameters(string aParameters)
		{
			XmlDocument lXmlDocument = new XmlDocument();
			// With no XmlResolver, external entities or DTDs referenced by the string are not
			// fetched while it is parsed.
			lXmlDocument.XmlResolver = null;
			lXmlDocument.LoadXml(aParameters);

			LoadParameters(lXmlDocument.DocumentElement);
		}
		#endregion
    }
}
