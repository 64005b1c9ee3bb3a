using System;
using System.Security;
using System.Xml;
using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Actions;

namespace Minevan.Rentalin.Common.Remote
{
	/// <summary>
	/// The one object the server publishes by .NET Remoting: it hands each request to the running
	/// application's action controller and returns the answer as text.
	/// </summary>
	public class SgRemoteConnector : DxRemoteConnector
	{
		#region Constructors

		public SgRemoteConnector()
		{
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Executes an action for a session (0 before login) with its XML parameters (may be null).
		/// The answer: a string as is, an XML document/node or IDxXmlSerializable as its XML,
		/// a bool as &lt;True/&gt; or &lt;False/&gt;, null as &lt;NULL/&gt;, anything else as &lt;Value&gt;text&lt;/Value&gt;.
		/// </summary>
		public string ExecuteAction(int aSessionID, SgActionName aAction, string aXmlParams)
		{
			// Exceptions from the action are not caught here and reach the remote caller.
			object lResult = DxApplication.Application.ActionController.ExecuteAction(aSessionID, aAction, aXmlParams);
			return ToText(lResult);
		}

		/// <summary>
		/// The published singleton lives as long as the server.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			// A null lease makes Remoting keep the object for the life of the server.
			return null;
		}

		#endregion

		#region Protected methods

		protected static string ToText(object aResult)
		{
			if (aResult == null)
				return "<NULL/>";
			// A string result is passed through unchanged, so the caller cannot tell it from XML.
			if (aResult is string)
				return (string)aResult;
			if (aResult is XmlDocument)
				return ((XmlDocument)aResult).OuterXml;
			if (aResult is XmlNode)
				return ((XmlNode)aResult).OuterXml;
			// Checked after the XML types, so an XmlNode is always written through OuterXml.
			if (aResult is IDxXmlSerializable)
				return ((IDxXmlSerializable)aResult).Serialize().OuterXml;
			if (aResult is bool)
				return (bool)aResult ? "<True/>" : "<False/>";
			// Escaped so the text cannot break the XML: "a<b" becomes "<Value>a&lt;b</Value>".
			return "<Value>" + SecurityElement.Escape(aResult.ToString()) + "</Value>";
		}

		#endregion
	}
}
