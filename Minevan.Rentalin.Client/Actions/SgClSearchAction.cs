/*
 * Handles search on the client. ExecuteNewSearch adds a new search tab to the main form's tab
 * control and returns null. ExecuteSearch sends the SgSearchParameters in aData to the server with
 * SEARCH_PERFORM, passing false as the last argument. It then wraps the root element of the XML
 * reply in SgSearchResults.
 */
using System.Xml;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Controls.Search;
namespace Minevan.Rentalin.Client.Actions
{
	public class SgClSearchAction : SgSearchAction
	{
		public SgClSearchAction (SgActionName aActionName) :
			base (aActionName)
		{
		}

		protected override object ExecuteNewSearch (object aSource, object aData)
		{
			SgClSearchIDETabPage searchTabPage= new SgClSearchIDETabPage (SgClApplication.Application.MainForm.MainIDETabControl);
			SgClApplication.Application.MainForm.MainIDETabControl.TabPages.Add (searchTabPage);
			return null;
		}

		protected override object ExecuteSearch (object aSource, object aData)
		{
			SgSearchParameters searchParameters = (SgSearchParameters) aData;
			
			XmlDocument xmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction (SgActionName.SEARCH_PERFORM,
	                          searchParameters, false);

			return new SgSearchResults (xmlDocument.DocumentElement);
		}
	}
}
