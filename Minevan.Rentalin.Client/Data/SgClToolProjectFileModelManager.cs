/*
 * Keeps the client-side tool project file models, read from a "ToolProjectFiles" XML element of
 * "ToolProjectFile" items. Project files are found by filtering the models of the shared manager
 * on SgMainModel.MainModel.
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
	public class SgClToolProjectFileModelManager : SgClModelManager, ISgToolProjectFileModelManager
	{
		public SgClToolProjectFileModelManager()
		{
		}

		#region Properties

		#region ModelManagerSerializableName

		public override String ModelManagerSerializableName
		{
			get
			{
				return "ToolProjectFiles";
			}
		}
		#endregion

		#region ModelSerializableName

		public override String ModelSerializableName
		{
			get
			{
				return "ToolProjectFile";
			}
		}
		#endregion

		#endregion

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgToolProjectFileModel(aElement,null);
		}

		/// <summary>
		/// Reads the global ToolProjectFileModelManager rather than this instance. Keeps the models
		/// whose ToolProjectID equals aProjectID, and returns an empty list when none match.
		/// </summary>
		public IList GetProjectFileModelsByProjectID(int aProjectID)
		{
			ArrayList lList = new ArrayList();
			IList lToolProjectFiles = SgMainModel.MainModel.ToolProjectFileModelManager.GetModels();
			foreach (SgToolProjectFileModel toolProjectFile in lToolProjectFiles)
			{
				if (toolProjectFile.ToolProjectID == aProjectID)
				{
					lList.Add(toolProjectFile);
				}
			}
			return lList;
		}
	}
}
