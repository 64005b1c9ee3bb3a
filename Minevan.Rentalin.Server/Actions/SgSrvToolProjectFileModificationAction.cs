using System.Xml;
using Minevan.Core.Data;
using Minevan.Core.App;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Server.App;

namespace Minevan.Rentalin.Server.Actions
{
	/// <summary>
	/// This action class alow to create XmlDocument containing
	/// tool project file changes.
	/// </summary>
	public class SgSrvToolProjectFileModificationAction : SgToolProjectFileModificationAction
	{
		#region Constructor

		/// <summary>
		/// SgSrvToolProjectFileModificationAction constructor method.
		/// </summary>
		/// <param name="aActionName">
		/// It is a tool project file modification <see cref="SgActionName"/> object.
		/// </param>
		public SgSrvToolProjectFileModificationAction(SgActionName aActionName) : base(aActionName)
		{

		}

		#endregion

		#region Methods

		#region Process methods

		/// <summary>
		/// This mehtod creates a new tool project file modification with a new ID,
		/// adds it to its manager and writes the log.
		/// </summary>
		/// <param name="aSource">
		/// An object containing all information of who has made the request.
		/// </param>
		/// <param name="aData">
		/// An object containing data.
		/// </param>
		/// <returns>
		/// Returns the tool project file modification.
		/// </returns>
		protected override object ProcessNew(object aSource, object aData)
		{
			//Serialize the data
			XmlDocument lDoc = (XmlDocument)aData;
			// Fields are taken as the client sent them, except the ID. Any ID sent is replaced by
			// the next one from the toolprojectfilemodification table.
			SgToolProjectFileModificationModel lToolProjectFileModification = new SgToolProjectFileModificationModel(lDoc.DocumentElement, null);
			// The ID is assigned before AddModel and the log entry, so both see the final value.
			int lNewId = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("toolprojectfilemodification");
			lToolProjectFileModification.ID = lNewId;


			//We add the instance into the list
			SgSrvApplication.Application.SrvMainModel.ToolProjectFileModificationModelManager.AddModel(lToolProjectFileModification);

			//We add data to logger
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.TOOL_PROJECT_FILE_MODIFICATION_NEW,lToolProjectFileModification);

			//We return the object
			return lToolProjectFileModification;
		}

		#endregion

		#endregion
	}
}
