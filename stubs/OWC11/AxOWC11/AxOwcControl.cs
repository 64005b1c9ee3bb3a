// Stand-in for the AxOWC11 ActiveX wrappers (aximp output over the OWC11 controls; COM, Windows only, not
// served by any registry). Mono's AxHost cannot create a window (and stops its container's handles), so the
// stand-ins derive from Control, wrap the managed OWC11 component (GetOcx) and draw a plain placeholder.
// Compiled into the AxInterop.OWC11 assembly, next to the event classes and multicasters they use.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace AxOWC11
{
	/// <summary>
	/// Base of the OWC stand-in controls: version, initialisation, data binding and XMLData of the wrapped
	/// component, and the placeholder painting.
	/// </summary>
	public abstract class AxOwcControl : Control, ISupportInitialize
	{
		#region Members
		private bool mInitializing;
		#endregion

		protected AxOwcControl()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			TabStop = true;
		}

		#region Properties
		/// <summary>The wrapped component.</summary>
		protected abstract OWC11.OwcComponent Ocx { get; }

		/// <summary>Major version of the components: 11.</summary>
		public int MajorVersion { get { return Ocx.MajorVersion; } }

		/// <summary>Whether BeginInit was called without EndInit.</summary>
		protected bool Initializing { get { return mInitializing; } }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string XMLData
		{
			// The property forwards even before the control has a handle, whereas a real aximp
			// wrapper throws InvalidActiveXStateException until its control is created.
			get { return Ocx.XMLData; }
			set { Ocx.XMLData = value; OnDataChanged(); }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ConnectionString
		{
			get { return Ocx.ConnectionString; }
			set { Ocx.ConnectionString = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string DataMember
		{
			get { return Ocx.DataMember; }
			set { Ocx.DataMember = value; OnDataChanged(); }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string CommandText
		{
			get { return Ocx.CommandText; }
			set { Ocx.CommandText = value; OnDataChanged(); }
		}
		#endregion

		#region Methods
		/// <summary>The wrapped component (the OCX of the real wrapper).</summary>
		public object GetOcx()
		{
			// This returns the component from construction on, whereas AxHost.GetOcx gives null
			// until the control is created.
			return Ocx;
		}

		public void BeginInit()
		{
			mInitializing = true;
		}

		public void EndInit()
		{
			mInitializing = false;
			Invalidate();
		}

		/// <summary>Hooks the component's changes to repainting; called by the subclass constructors.</summary>
		protected void AttachOcx()
		{
			Ocx.Changed += delegate (object aSender, EventArgs aArgs) { Invalidate(); };
		}

		/// <summary>Called when the data shown may have changed (XMLData, DataMember or CommandText set).</summary>
		protected virtual void OnDataChanged()
		{
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Ocx.Draw(e.Graphics, ClientRectangle);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (CanSelect && !Focused)
				Focus();
			base.OnMouseDown(e);
		}

		/// <summary>A mouse button as an OWC event code (1 left, 2 right, 4 middle).</summary>
		protected static int ButtonCode(MouseButtons aButtons)
		{
			return ((aButtons & MouseButtons.Left) != 0 ? 1 : 0) | ((aButtons & MouseButtons.Right) != 0 ? 2 : 0)
				| ((aButtons & MouseButtons.Middle) != 0 ? 4 : 0);
		}

		/// <summary>The modifier keys as an OWC event code (1 shift, 2 control, 4 alt).</summary>
		protected static int ShiftCode(Keys aModifiers)
		{
			return ((aModifiers & Keys.Shift) != 0 ? 1 : 0) | ((aModifiers & Keys.Control) != 0 ? 2 : 0)
				| ((aModifiers & Keys.Alt) != 0 ? 4 : 0);
		}
		#endregion
	}
}
