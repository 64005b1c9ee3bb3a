/*
 * Handler signature for model change events, given the source and update arguments.
 */
using System;

namespace Minevan.Core.Data
{
	public delegate void DxModelUpdateEventHandler(object aSource, DxModelUpdatedEventArgs aEvent);
}
