/*
 * Keeps the client-side tool models, read from a "Tools" XML element of "Tool" items. It also
 * supplies the icon, search type and display name for tools. Each item element becomes an
 * SgToolModel with a null second argument.
 */
using System;
using System.Xml;

using Minevan.Core.Data;

using Minevan.Rentalin.Common;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.Data
{
	public class SgClToolModelManager : SgClModelManager, ISgToolModelManager
	{
		public SgClToolModelManager()
		{
		}

		#region Properties

		#region ModelManagerSerializableName

		public override String ModelManagerSerializableName
		{
			get
			{
				return "Tools";
			}
		}

		#endregion

		#region ModelSerializableName

		public override String ModelSerializableName
		{
			get
			{
				return "Tool";
			}
		}

		#endregion

		#endregion

		#region Methods

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgToolModel(aElement,null);
		}

		#region GetIconPath ()

		public override String GetIconPath(int aID)
		{
			// The configured images path has each backslash doubled before the icon name is
			// appended. The result is the same for every aID.
			return SgClApplication.Application.ConfigurationReader["ImagesPath"].Replace(@"\",@"\\") + @"\Herramientas 16.ico";
		}

		#endregion

		#region GetObjectPath()
		
		public override String GetObjectPath(int aID)
		{
			// Tools report an empty object path for every aID.
			return "";			
		}

		#endregion
		#region SearchType

		protected override string SearchType
		{
			get
			{
				// The search type is the name of the Tool enum member.
				return SgSearchItemType.Tool.ToString();
			}
		}

		#endregion
		#region ShowedName()

		public override String ShowedName
		{
			get
			{
				return "Herramienta";
			}
		}

		#endregion

		#endregion
	}
}
