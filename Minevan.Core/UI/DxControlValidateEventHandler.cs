/*
 * Handler signature for control validation, given the source and validation arguments.
 */
using System;

namespace Minevan.Core.UI
{
	public delegate void DxControlValidateEventHandler(object aSource, DxControlValidateEventArgs aEvent);
}
