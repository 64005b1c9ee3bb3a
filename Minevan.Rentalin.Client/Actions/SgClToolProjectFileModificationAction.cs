using System.Xml;

using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.Actions
{
	/// <summary>
	/// Records on the server a change made to a tool project file (its change history).
	/// </summary>
	public class SgClToolProjectFileModificationAction : SgToolProjectFileModificationAction
	{
		#region Constructors

		/// <summary>
		/// Creates the action for the given name.
		/// </summary>
		public SgClToolProjectFileModificationAction(SgActionName aActionName) : base(aActionName) { }

		#endregion

		#region Protected methods

		/// <summary>
		/// Sends the modification (SgToolProjectFileModificationModel) to the server.
		/// </summary>
		/// <returns>the modification the server recorded</returns>
		protected override object ProcessNew(object aSource, object aData)
		{
			// The server's reply is returned instead of aData, so the caller gets the values the
			// server recorded.
			XmlDocument lResponse = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.ToolProjectFileModificationNew, (SgToolProjectFileModificationModel)aData, true);
			return new SgToolProjectFileModificationModel(lResponse.DocumentElement);
		}

		#endregion
	}
}
