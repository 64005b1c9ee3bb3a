/*
 * Server-side .NET Remoting channel sink that copies the caller's IP address from the transport
 * headers into the logical CallContext under "ClientIP" and then forwards the message unchanged.
 * The provider builds the rest of the chain through its Next provider and wraps that sink, so this
 * one runs ahead of it on each incoming call.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Channels;
using System.IO;
using System.Net;

namespace Minevan.Core.App
{
	public class DxClientIPInjectorSink: BaseChannelObjectWithProperties, IServerChannelSink 
	{
		IServerChannelSink nextSink;
		public DxClientIPInjectorSink(IServerChannelSink nextSink) 
		{
			this.nextSink = nextSink;
		}
		public Stream GetResponseStream (IServerResponseChannelSinkStack sinkStack, 
			object state,IMessage msg, ITransportHeaders headers) 
		{
			return null;
		}
		public ServerProcessing ProcessMessage (IServerChannelSinkStack sinkStack, 
			IMessage requestMsg, 
			ITransportHeaders requestHeaders, Stream requestStream,
			out IMessage responseMsg, out ITransportHeaders responseHeaders,
			out Stream responseStream) 
		{
			try 
			{
				// If the header is absent or not an IPAddress, the exception is swallowed and the
				// call still proceeds without the value set.
				IPAddress clientIP = (IPAddress)requestHeaders[CommonTransportKeys.IPAddress];
				CallContext.SetData("ClientIP", clientIP);
			} 
			catch (Exception)
			{
			}
			// Pushing itself on the sink stack registers this sink for AsyncProcessResponse when
			// the response is handled asynchronously.
			sinkStack.Push (this, null);
			return nextSink.ProcessMessage (sinkStack, 
				requestMsg, requestHeaders, requestStream, 
				out responseMsg, out responseHeaders, out responseStream);
		}
		public void AsyncProcessResponse (IServerResponseChannelSinkStack sinkStack, 
			object state, IMessage msg, 
			ITransportHeaders headers,
			Stream stream)
		{
			try 
			{
				IPAddress clientIP = (IPAddress)headers[CommonTransportKeys.IPAddress];
				CallContext.SetData("ClientIP", clientIP);
			} 
			catch (Exception)
			{
			}
			sinkStack.AsyncProcessResponse (msg, headers, stream) ;
		}
		public IServerChannelSink NextChannelSink 
		{ 
			get { return nextSink; } 
		}
	}

	public class DxClientIPInjectorSinkProvider: IServerChannelSinkProvider 
	{
		private IServerChannelSinkProvider nextProvider;

		public IServerChannelSink CreateSink (IChannelReceiver channel) 
		{
			// Next must be set before CreateSink is called, since it builds the downstream sink
			// this one forwards to.
			IServerChannelSink nextSink = nextProvider.CreateSink (channel);
			return new DxClientIPInjectorSink(nextSink);
		}

		public IServerChannelSinkProvider Next
		{
			get { return this.nextProvider; }
			set { this.nextProvider = value;}
		}

		public void GetChannelData(IChannelDataStore channelData)
		{}
		
	}
}
