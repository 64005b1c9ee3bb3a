using System;
using System.Collections;
using Minevan.Core.Actions;

namespace Minevan.Core.UI
{
	/// <summary>
	/// A control of a DxForm: it knows its form and action, populates itself and takes part in the form's validation.
	/// </summary>
	public interface IDxControl
	{
		DxForm ContainerForm
		{
			get;
		}

		IDxAction Action
		{
			get;
		}

		/// <summary>
		/// When false, container controls skip this control's ValidateControl.
		/// </summary>
		bool AllowControlValidation
		{
			get;
		}

		event DxControlValidateEventHandler ControlValidating;
		event EventHandler ControlValidated;

		void Populate();

		/// <summary>
		/// Adds one error descriptor per failure to aErrorControls; nothing added means the control
		/// passed.
		/// </summary>
		void ValidateControl(ArrayList aErrorControls);

		void OnControlValidating(DxControlValidateEventArgs aEvent);

		void OnControlValidated(EventArgs aEvent);
	}
}
