/*
 * Holds one validation failure: the control to focus, and a message that may be a format string
 * with its arguments.
 */
using System;
using System.Windows.Forms;

using Minevan.Core.App;
using Minevan.Core.Actions;

namespace Minevan.Core.UI
{
	/// <summary>
	/// Summary description for DxControlValidateErrorDescriptor.
	/// </summary>
	public class DxControlValidateErrorDescriptor
	{
		protected Control mControl;
		protected string mErrorMessage;
		protected object[] mArgs;
		
		public DxControlValidateErrorDescriptor(Control aControl, string aErrorMessage)
		{
			mControl = aControl;
			mErrorMessage = aErrorMessage;
			mArgs = null;
		}
		
		public DxControlValidateErrorDescriptor(Control aControl, string aErrorMessage, params object[] aArgs)
		{
			mControl = aControl;
			mErrorMessage = aErrorMessage;
			mArgs = aArgs;
		}
		
		public Control Control
		{
			get
			{
				return mControl;
			}
		}
		
		public string ErrorMessage
		{
			get
			{
				// The message is formatted on every read; the two-argument constructor leaves
				// mArgs null, so any braces come back literally. Example: "{0} es obligatorio"
				// with Name "cboTipo" gives "cboTipo es obligatorio".
				if (mArgs != null)
				{
					return String.Format(mErrorMessage, mArgs);
				}
				
				return mErrorMessage;
			}
		}
	}
}
