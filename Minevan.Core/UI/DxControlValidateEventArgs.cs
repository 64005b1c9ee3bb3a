using System;
using System.Collections;

using Minevan.Core.App;
using Minevan.Core.Actions;

namespace Minevan.Core.UI
{

	/// <summary>
	/// Summary description for DxControlValidateEventArgs.
	/// </summary>
	public class DxControlValidateEventArgs : EventArgs
	{
		/// <summary>
		/// Held by reference, so handlers add errors straight into the caller's list.
		/// </summary>
		protected ArrayList mErrorControls;
		
		/// <summary>
		///  Initializes a new instance of DxControlValidateEventArgs.
		/// </summary>
		public DxControlValidateEventArgs(	ArrayList aErrorControls)
		{
			mErrorControls = aErrorControls;
		}
		
		//
		// Properties Members
		//
		
		public ArrayList ErrorControls
		{
			get
			{
				return mErrorControls;
			}
		}
	}
}
