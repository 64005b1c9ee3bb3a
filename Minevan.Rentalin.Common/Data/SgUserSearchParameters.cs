using System;
using System.Collections;
using System.Xml;

namespace Minevan.Rentalin.Common.Data {
	/// <summary>
	/// Summary description for SgUserSearchParameters.
	/// Name changed from UserSearchParameters to avoid confusion.
	/// </summary>
	public class SgUserSearchParameters : SgSearchParameters {
		/// <summary>
		/// Default Constructor
		/// </summary>
		public SgUserSearchParameters() : base() {}

		/// <summary>
		/// Constructor a partir de un elemento
		/// </summary>
		/// <param name="aElement">deserializa desde un elemento xml.</param>
		public SgUserSearchParameters(XmlElement aElement) : base(aElement) {}

		/// <summary>
		/// Gets the search parameters.
		/// </summary>
		/// <returns>The searched column names mapped to their types.</returns>
		public override Hashtable GetSearchAttributes() {
			Hashtable lHash = new Hashtable();
			// SearchCriteria is matched by exact, case-sensitive comparison, accents included. Any
			// other value, and null, leaves the table empty.
			switch (this.SearchCriteria) {
				case "Nombre":
				{
					lHash.Add("firstname", typeof(System.String));
					lHash.Add("lastname", typeof(System.String));
					break;
				}
				// The shown code adds "description" only for this label.
				case "Nombre y descripción":
				{
					lHash.Add("firstname", typeof(System.String));
					lHash.Add("lastname", typeof(System.String));
					lHash.Add("description", typeof(System.String));
					break;
				}
			}
			return lHash;
		}
	}
}
