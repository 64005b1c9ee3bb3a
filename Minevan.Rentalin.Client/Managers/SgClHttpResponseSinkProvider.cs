using System.Collections;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;

namespace Minevan.Rentalin.Client.Managers
{
	/// <summary>
	/// Crea el sink que el canal HTTP del cliente pone entre el formateador binario y el transporte.
	/// </summary>
	public class SgClHttpResponseSinkProvider : IClientChannelSinkProvider
	{
		protected IClientChannelSinkProvider mNext;

		public IClientChannelSinkProvider Next
		{
			get { return mNext; }
			set { mNext = value; }
		}

		public IClientChannelSink CreateSink(IChannelSender aChannel, string aUrl, object aRemoteChannelData)
		{
			// Next must be set before the channel asks for sinks. The sink built here always wraps
			// the one the next provider creates, so every response passes through ReadResponse.
			return new SgClHttpResponseSink(mNext.CreateSink(aChannel, aUrl, aRemoteChannelData));
		}
	}

	/// <summary>
	/// Lee cada respuesta HTTP a memoria y cierra la original: el transporte de Mono no la cierra, y la conexión
	/// quedaría ocupada hasta agotar las que permite connectionManagement.
	/// </summary>
	public class SgClHttpResponseSink : IClientChannelSink
	{
		protected IClientChannelSink mNextChannelSink;

		public SgClHttpResponseSink(IClientChannelSink aNextChannelSink)
		{
			mNextChannelSink = aNextChannelSink;
		}

		public IClientChannelSink NextChannelSink
		{
			get { return mNextChannelSink; }
		}

		public IDictionary Properties
		{
			get { return null; }
		}

		public void ProcessMessage(IMessage aMsg, ITransportHeaders aRequestHeaders, Stream aRequestStream, out ITransportHeaders aResponseHeaders, out Stream aResponseStream)
		{
			mNextChannelSink.ProcessMessage(aMsg, aRequestHeaders, aRequestStream, out aResponseHeaders, out aResponseStream);
			// The caller gets the in-memory copy; by this point the transport's stream is already
			// closed.
			aResponseStream = ReadResponse(aResponseStream);
		}

		public void AsyncProcessRequest(IClientChannelSinkStack aSinkStack, IMessage aMsg, ITransportHeaders aHeaders, Stream aStream)
		{
			// Pushing this sink is what routes the reply back through AsyncProcessResponse.
			// Without it, asynchronous calls would skip ReadResponse.
			aSinkStack.Push(this, null);
			mNextChannelSink.AsyncProcessRequest(aSinkStack, aMsg, aHeaders, aStream);
		}

		public void AsyncProcessResponse(IClientResponseChannelSinkStack aSinkStack, object aState, ITransportHeaders aHeaders, Stream aStream)
		{
			aSinkStack.AsyncProcessResponse(aHeaders, ReadResponse(aStream));
		}

		public Stream GetRequestStream(IMessage aMsg, ITransportHeaders aHeaders)
		{
			return mNextChannelSink.GetRequestStream(aMsg, aHeaders);
		}

		/// <summary>
		/// Copia la respuesta a memoria y cierra la original, devolviendo su conexión.
		/// </summary>
		protected Stream ReadResponse(Stream aResponseStream)
		{
			MemoryStream lResponse = new MemoryStream();
			// The original stream is closed even when the copy throws. The whole body is held in
			// memory.
			using (aResponseStream)
			{
				aResponseStream.CopyTo(lResponse);
			}
			// CopyTo leaves the position at the end, so rewind it or the formatter reads nothing.
			lResponse.Position = 0;
			return lResponse;
		}
	}
}
