/*
 * Empty MarshalByRefObject, so instances cross remoting boundaries by reference.
 */
using System;

namespace Minevan.Core.App
{
	public class DxRemoteConnector : MarshalByRefObject
	{
		public DxRemoteConnector()
		{
		}
	}
}
