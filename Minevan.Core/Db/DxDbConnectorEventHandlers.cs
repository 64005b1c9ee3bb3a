/*
 * Handler signatures for database connector events: a state change carries the new state, the
 * others only the source.
 */
using System;

namespace Minevan.Core.Db
{
	public delegate void DxStateChangedEventHandler(object aSource, DxDbConnectorState aState);

	public delegate void DxConnectionSetEventHandler(object aSource);

	public delegate void DxConnectionLostEventHandler(object aSource);

	public delegate void DxReConnectionEventHandler(object aSource);

	public delegate void DxConnectionClosedEventHandler(object aSource);
}
