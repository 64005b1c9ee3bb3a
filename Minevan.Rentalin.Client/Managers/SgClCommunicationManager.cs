/*
 * Sends named actions to a remote connector object over .NET Remoting and turns its string replies
 * into XML. The constructor picks TCP or HTTP from the "Protocol" setting, registers a client
 * channel and gets a proxy whose address is built from the "IPAddress" and "Port" settings plus
 * the connector type name. Any other protocol value leaves mRemoteConnector null. ExecuteAction
 * and GetNextBlock both serialize their argument to XML text and send it with the current session
 * ID. Each can then ask the update manager to load updates once the reply has arrived.
 */
using System;
using System.Collections.Specialized;
using System.Xml;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels.Http;
using Minevan.Core.App;
using Minevan.Rentalin.Common.Actions;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Remote;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Data;

namespace Minevan.Rentalin.Client.Managers
{
	public class SgClCommunicationManager
	{
		protected SgRemoteConnector mRemoteConnector;

		public SgClCommunicationManager()
		{
			// En este constructor hay que instanciar el objeto Connector de la clase remota.
			IDxConfigurationReader lConfigReader = SgClApplication.Application.ConfigurationReader;
			if(lConfigReader["Protocol"] == "TCP")
			{
				// The parameterless TcpChannel is a client channel only; it opens no listening
				// port.
				TcpChannel channel = new TcpChannel();
				ChannelServices.RegisterChannel(channel);
                mRemoteConnector = (SgRemoteConnector)Activator.GetObject(typeof(SgRemoteConnector), "tcp://" + lConfigReader["IPAddress"] + ":" + lConfigReader["Port"] + "/" + DxRemoteConnectorType.TCP.ToString());
			}
			else if(lConfigReader["Protocol"] == "HTTP")
			{
				ListDictionary properties = new ListDictionary();
				// Port 0 lets the channel listen on any free port the system picks, rather than a
				// fixed one.
				properties.Add("port", 0);

				BinaryClientFormatterSinkProvider lClientProvider = new BinaryClientFormatterSinkProvider();
				// The binary formatter sink comes first in the client chain, so the custom sink
				// chained after it handles the already-formatted message before transport.
				lClientProvider.Next = new SgClHttpResponseSinkProvider();
				HttpChannel channel = new HttpChannel(properties, lClientProvider, new BinaryServerFormatterSinkProvider());
				ChannelServices.RegisterChannel(channel);
                mRemoteConnector = (SgRemoteConnector)Activator.GetObject(typeof(SgRemoteConnector), "http://" + lConfigReader["IPAddress"] + ":" + lConfigReader["Port"] + "/" + DxRemoteConnectorType.HTTP.ToString());
			}
		}

		/// <summary>
		/// The offline check runs before any serialization or network call. A null aParameters
		/// sends null parameter text. If the reply is not well-formed XML, LoadXml throws and
		/// updates are not loaded.
		/// </summary>
		public XmlDocument ExecuteAction(SgActionName aActionName, IDxXmlSerializable aParameters, bool aLoadUpdates)
		{
			// Este método envía la acción al connector remoto para su ejecución y se devuelve el
			// resultado.
            
            if (SgClApplication.Application.WorkingOffline)
                throw new SgClOfflineException();

			XmlDocument lParametersDoc	= aParameters?.Serialize();
			string lParameters				= lParametersDoc?.OuterXml;

			SgSessionModel lSessionModel			= SgClApplication.Application.SessionModel;

			string lReturn;
            // A missing session model is sent as session ID 0.
            lReturn = mRemoteConnector.ExecuteAction(lSessionModel?.ID ?? 0, aActionName, lParameters);

			XmlDocument lReturnDoc			= new XmlDocument();
			lReturnDoc.LoadXml(lReturn);
			if (aLoadUpdates)
			{
				SgClApplication.Application.UpdateManager.LoadUpdates();
			}

			return lReturnDoc;
		}
	
	
		/// <summary>
		/// Unlike ExecuteAction, this has no offline check and returns the raw reply text. Only the
		/// remote call is inside lock(this), so block requests through one instance go out one at a
		/// time while LoadUpdates runs outside the lock.
		/// </summary>
		public string GetNextBlock(SgBlockInfoModel aBlockInfoModel, bool aLoadUpdates)
		{
			XmlDocument	lBlockInfoModelDoc		= aBlockInfoModel?.Serialize();
			string lBlockInfoModelXmlText			= lBlockInfoModelDoc?.OuterXml;

			SgSessionModel lSessionModel			= SgClApplication.Application.SessionModel;

			string lReturn				= null;
			
			lock(this)
			{
                lReturn = mRemoteConnector.ExecuteAction(lSessionModel?.ID ?? 0, SgActionName.GET_NEXT_BLOCK, lBlockInfoModelXmlText);
			}
		
			if (aLoadUpdates)
			{
				SgClApplication.Application.UpdateManager.LoadUpdates();
			}
		
			return lReturn;
		}
	}
}
