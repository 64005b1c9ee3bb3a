/*
 * Search results type built on DxSearchResults that adds a protected Hashtable for extra
 * per-result information. Neither constructor initialises that table, so it starts as null.
 */
using System.Xml;
using System.Collections;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	public class SgSearchResults : DxSearchResults
	{
		#region Campos
		
		protected Hashtable mResultsAddedInfo;
		
		#endregion
		
		#region Constructores

		public SgSearchResults()
		{
		}
		
		public SgSearchResults(XmlElement aElement) : base(aElement)
		{
		}
		
		#endregion
		
	}
}
