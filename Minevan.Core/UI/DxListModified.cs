/*
 * Handler signature for list modification notices, with source and event arguments.
 */
using System;

namespace Minevan.Core.UI
{
	public delegate void DxListModified(object aSource, EventArgs aEvent);
}
