/*
 * Sends actions to a remote info provider through a .NET Remoting proxy, creating the proxy and a
 * login session on first use. ExecuteAction first ensures the connector, then ensures a live
 * session, then forwards the serialized parameters and parses the XML reply. The connector and
 * session model are shared by all calls on the instance. GetNextBlock skips both checks, so it
 * depends on an earlier ExecuteAction having set up the connector and session.
 */
using System;

using System.Xml;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Runtime.Remoting;

using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Remote;
using Minevan.Rentalin.Server.App;
using Minevan.Rentalin.Common.Tools;



namespace Minevan.Rentalin.Server.Managers
{
	/// <summary>
	/// The class to manage the information or info provider server instance
	/// </summary>
	public class SgSrvInfoProviderServerManager
	{
		/// <summary>
		/// Null until Initialize runs; VerifyConnection calls Initialize whenever this is still
		/// null.
		/// </summary>
		SgRemoteConnector				mRemoteConnector;
		/// <summary>
		/// Null until VerifySession logs in; it is reset to null when verification of an existing
		/// session fails.
		/// </summary>
		SgSessionModel					mSessionModel;

		public SgSrvInfoProviderServerManager()
		{
			mSessionModel		= null;
			mRemoteConnector	= null;
		}

		/// <summary>
		/// initializing Remote Connector!
		/// </summary>
		public void Initialize()
		{
			// Only "TCP" and "HTTP" are matched, case-sensitively; any other protocol value leaves
			// mRemoteConnector null. Activator.GetObject only builds a proxy from the URL and does
			// not contact the server at this point.
			IDxConfigurationReader configurationreader		= SgSrvApplication.Application.ConfigurationReader;
			string connectiontype							= configurationreader["InfoProviderProtocol"];
			if(connectiontype == "TCP")
				mRemoteConnector = (SgRemoteConnector)
					Activator.GetObject(typeof (SgRemoteConnector),	"tcp://" + configurationreader["InfoProviderIPAddress"] + ":" + configurationreader["InfoProviderPort"] + "/" + DxRemoteConnectorType.TCP);
			else if(connectiontype == "HTTP")
				mRemoteConnector = (SgRemoteConnector)
					Activator.GetObject(typeof(SgRemoteConnector), "http://" + configurationreader["InfoProviderIPAddress"] + ":" + configurationreader["InfoProviderPort"] + "/" + DxRemoteConnectorType.HTTP);
		}

		public XmlDocument ExecuteAction(SgActionName aActionName, IDxXmlSerializable aParameters)
		{
            // The connector must exist before VerifySession, because VerifySession calls it
            // directly.
            VerifyConnection();

			VerifySession();

			// Null parameters are forwarded to the remote side as a null string rather than an
			// empty document.
			XmlDocument opparameters = (aParameters == null) ? null : aParameters.Serialize();

			string sparameters = (opparameters == null) ? null : opparameters.OuterXml;

			string result = mRemoteConnector.ExecuteAction(mSessionModel == null ? 0 : mSessionModel.ID, aActionName, sparameters);

			XmlDocument resultDocument = new XmlDocument();
			// Throws if the reply is null or is not well-formed XML.
			resultDocument.LoadXml(result);

			return resultDocument;
		}

		/// <summary>
		/// Verify session
		/// </summary>
		private void VerifySession()
		{
			// With no session, a new one is opened with the user ID and password from
			// configuration; int.Parse throws if the configured user ID is missing or non-numeric.
			if(mSessionModel == null)
			{
				IDxConfigurationReader configurationreader		= SgSrvApplication.Application.ConfigurationReader;
				SgUserModel usermodel	= new SgUserModel(int.Parse(configurationreader["InfoProviderUserID"]));
				usermodel.Password		= configurationreader["InfoProviderPassword"];
				SgSrvApplication.Application.Log.Write(this, "Creating new session", DxLogLevel.DL3);
				string sparameters		= usermodel.Serialize().DocumentElement.OuterXml;
				// Session ID 0 is sent because no session exists yet.
				string result			= mRemoteConnector.ExecuteAction(0, SgActionName.SgSrvBeginSession, sparameters);
				XmlDocument resultDocument		= new XmlDocument();
				resultDocument.LoadXml(result);
				SgSrvApplication.Application.Log.Write(this, "Session: [0]", DxLogLevel.DL3, resultDocument.OuterXml);

				// get session model
				mSessionModel			= new SgSessionModel(resultDocument.DocumentElement);
			}
			else
			{
				// Any exception from the verify call is treated as an expired session: the model
				// is cleared and the method calls itself once, which takes the login branch. An
				// exception raised by that login propagates to the caller.
				try
				{
					mRemoteConnector.ExecuteAction(mSessionModel.ID, SgActionName.SgSrvVerifySession, null);
				}
				catch(Exception)
				{
					SgSrvApplication.Application.Log.Write(this, "Session expired. Establishing new session", DxLogLevel.DL3);

					// set session model to null as to create a new session
					mSessionModel = null;

					// call it again
					this.VerifySession();
				}
			}
		}


		private void VerifyConnection()
		{
			if (mRemoteConnector != null)
				return;

			Initialize();
		}

		/// <summary>
		/// Returns the raw reply string without parsing it, and uses session ID 0 when no session
		/// has been opened yet.
		/// </summary>
		public string GetNextBlock(SgBlockInfoModel aBlockInfoModel)
		{
			XmlDocument opparameters = (aBlockInfoModel == null) ? null : aBlockInfoModel.Serialize();

			string sparameters = (opparameters == null) ? null : opparameters.OuterXml;
             
			string result;

			// The lock serializes block requests made through this instance; ExecuteAction does
			// not take the same lock.
			lock (this)
			{
				// next block
				result = mRemoteConnector.ExecuteAction( mSessionModel == null ? 0 :  mSessionModel.ID, SgActionName.GetNextFileBlock, sparameters);
			}

			return result; 
		}
	}
}
