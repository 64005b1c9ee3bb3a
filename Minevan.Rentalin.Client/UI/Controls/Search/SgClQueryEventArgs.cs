/*
 * Event data carrying a list of query parameters, created empty so handlers can fill it.
 */
using System;
using System.Collections;

namespace Minevan.Rentalin.Client.UI.Controls.Search
{
	///<summary>
	///Class for Query Parameter
	///</summary>
	public class SgClQueryEventArgs : EventArgs
	{
		public ArrayList QueriesParameters;
		public SgClQueryEventArgs() : base()
		{
			QueriesParameters = new ArrayList();
		}		
	}
}
