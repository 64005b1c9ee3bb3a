using System.Net.Sockets;
using System.Collections;
using System.Collections.Specialized;
using System.Runtime.Serialization.Formatters; 
using System.Runtime.Remoting; 
using System.Runtime.Remoting.Channels; 
using System.Runtime.Remoting.Channels.Http; 
using System.Runtime.Remoting.Channels.Tcp;
using Minevan.Core.Data;
using Minevan.Rentalin.Server.App;
using Minevan.Rentalin.Server.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Remote;
using Minevan.XTral.DataBase;
using Minevan.Core.App;
using System.Collections.Generic;

namespace Minevan.Rentalin.Server.Managers
{
    /// <summary>
    /// Implements the server manager for remote communication
    /// </summary>
    public class SgSrvCommunicationManager
    {
        #region Members

        /// <summary>
        /// Objeto conector remoto publicado (server side)
        /// </summary>
        protected SgRemoteConnector mRemoteConnector;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SgSrvCommunicationManager()
            : base()
        {
            // Remoting creates the served objects from this instance's type. Clients do not reach
            // this instance itself.
            mRemoteConnector = new SgRemoteConnector();

            // HTTP is published before TCP, and each registers its own channel. HTTPPort and
            // TCPPort must be present and numeric or int.Parse throws, and both ports must be free
            // to bind.
            PublishHttpRemoteConnector();

            PublishTcpRemoteConnector();

            //Enviamos mensaje al log
            Application.Log.Write(this, "Waiting for remote requests", DxLogLevel.INFORMATION);
        }

        #endregion

        #region Methods

        protected void PublishHttpRemoteConnector()
        {
            Application.Log.Write(this, "Publishing HTTP remote access", DxLogLevel.INFORMATION);
            int httpPort = int.Parse(Application.ConfigurationReader["HTTPPort"]);
            IDictionary dic = new ListDictionary();
            dic.Add("port", httpPort);
            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
            // Low restricts which types the binary formatter will deserialize from client
            // messages.
            serverProvider.TypeFilterLevel = TypeFilterLevel.Low;
            //Add our IP injector on a chain behind the default providers
            DxClientIPInjectorSinkProvider ipinjector = new DxClientIPInjectorSinkProvider();
            // The IP injector is chained after the binary formatter in the server sink chain.
            serverProvider.Next = ipinjector;
            // Binary formatters are set on both sides, replacing the HTTP channel's default SOAP
            // formatting.
            HttpChannel httpChannel = new HttpChannel(dic, new BinaryClientFormatterSinkProvider(), serverProvider);

            ChannelServices.RegisterChannel(httpChannel);
            // Singleton mode serves every client call on one URI from the same object, so
            // connector state is shared across clients. The URI is the HTTP connector type name.
            RemotingConfiguration.RegisterWellKnownServiceType
             (
                mRemoteConnector.GetType(),
                DxRemoteConnectorType.HTTP.ToString(),
                WellKnownObjectMode.Singleton
            //This option is the singleton type of instancing. There exists another option: WellKnowObjectMode.SingleCall. It generates a different instance for every method call from the client. 
            );

        }

        protected void PublishTcpRemoteConnector()
        {
            Application.Log.Write(this, "Publishing TCP remote access", DxLogLevel.INFORMATION);
            int tcpPort = int.Parse(Application.ConfigurationReader["TCPPort"]);
            IDictionary dic = new ListDictionary();
            dic.Add("port", tcpPort);
            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
            serverProvider.TypeFilterLevel = TypeFilterLevel.Low;
            //Add our IP injector on a chain behind the default providers
            DxClientIPInjectorSinkProvider ipinjector = new DxClientIPInjectorSinkProvider();
            serverProvider.Next = ipinjector;
            // A null client provider leaves the TCP channel's default client sinks in place.
            TcpChannel tcpChannel = new TcpChannel(dic, null, serverProvider);

            ChannelServices.RegisterChannel(tcpChannel);
            // The URI is the TCP connector type name, so the same connector type is reachable
            // under a separate URI on each channel.
            RemotingConfiguration.RegisterWellKnownServiceType
             (
                mRemoteConnector.GetType(),
                DxRemoteConnectorType.TCP.ToString(),
                WellKnownObjectMode.Singleton
            //This option is the singleton type of instancing. There exists another option: WellKnowObjectMode.SingleCall. It generates a different instance for every method call from the client. 
            );

        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets the application object singleton.
        /// </summary>
        public static SgSrvApplication Application
        {
            get
            {
                return SgSrvApplication.Application;
            }
        }
        #endregion
    }
}
