/*
 * Keeps the client-side tool file models, read from a "ToolFiles" XML element. It supplies the
 * icon, path, search type and display name used for this model kind. Files of one tool are found
 * by filtering the models of the shared manager on SgMainModel.MainModel.
 */
using System;
using System.Xml;
using System.Collections;

using Minevan.Core.Data;

using Minevan.Rentalin.Common;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.Data
{
	public class SgClToolFileModelManager : SgClModelManager, ISgToolFileModelManager
	{
		public SgClToolFileModelManager()
		{
		}

		#region Properties

		#region ModelManagerSerializableName

		public override String ModelManagerSerializableName
		{
			get
			{
				return "ToolFiles";
			}
		}

		#endregion

		#region ModelSerializableName

		public override String ModelSerializableName
		{
			get
			{
				return "ToolFile";
			}
		}

		#endregion

		#endregion

		#region Methods

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgToolFileModel(aElement,null);
		}

		/// <summary>
		/// Reads from the global ToolFileModelManager, not from this instance. Returns an empty
		/// list, not null, when no file has the given ToolID.
		/// </summary>
		public IList GetToolFileModelByToolID(int aToolID)
		{
			ArrayList lList = new ArrayList();
			IList lToolFiles = SgMainModel.MainModel.ToolFileModelManager.GetModels();
			foreach (SgToolFileModel toolFile in lToolFiles)
			{
				if (toolFile.ToolID == aToolID)
				{
					lList.Add(toolFile);
				}
			}
			return lList;
		}

		#region GetIconPath ()

		public override String GetIconPath(int aID)
		{
			// Doubles each backslash in the configured images path, then appends the icon name
			// after a single backslash. For example, "C:\img" gives "C:\\img\Excel File.ico". The
			// same icon is returned for every aID.
			return SgClApplication.Application.ConfigurationReader["ImagesPath"].Replace(@"\",@"\\") + @"\Excel File.ico";
		}

		#endregion

		#region GetObjectPath()
		
		/// <summary>
		/// Tool files report an empty object path for every aID.
		/// </summary>
		public override String GetObjectPath(int aID)
		{
			return "";
		}

		#endregion
		#region SearchType

		protected override string SearchType
		{
			get
			{
				return SgSearchItemType.ToolFile.ToString();
			}
		}

		#endregion
		#region ShowedName()

		public override String ShowedName
		{
			get
			{
				return "Archivo de herramienta";
			}
		}

		#endregion

		#endregion
	}
}
