/*
 * Abstract base panel for search result views. A subclass fills itself from an SgSearchResults
 * object and supplies a text description of the results it shows.
 */
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.Managers;

namespace Minevan.Rentalin.Client.UI.Controls.Base.Search
{
	/// <summary>
	/// Summary description for SgClSearchResultControl.
	/// </summary>
	public abstract class SgClSearchResultControl : DxPanel
	{
		public SgClSearchResultControl( DxForm aContainerForm ) : base ( aContainerForm )
		{
		}

		public abstract void PopulateSearchResults( SgSearchResults aSearchResults );
		public abstract string ResultsDescritpion { get; }
	}
}
