// Stand-in for the Crownwood Magic library (not served by any registry): only the members Minevan calls.
// Menus are shown with WinForms MenuStrip / ContextMenuStrip items built from the MenuCommand tree.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.Magic.Collections;
using Crownwood.Magic.Common;
using Crownwood.Magic.Menus;

namespace Crownwood.Magic.Collections
{
	/// <summary>Ordered list of menu commands; tells its owner when it changes.</summary>
	public class MenuCommandCollection : CollectionBase
	{
		/// <summary>Raised after an insert, a removal or a clear.</summary>
		internal event EventHandler Changed;

		public MenuCommand this[int aIndex] { get { return (MenuCommand)List[aIndex]; } }

		/// <summary>The command with the given text (null when none has it).</summary>
		public MenuCommand this[string aText]
		{
			get
			{
				foreach (MenuCommand lCommand in List)
				{
					if (lCommand.Text == aText)
						return lCommand;
				}
				return null;
			}
		}

		public MenuCommand Add(MenuCommand aCommand)
		{
			List.Add(aCommand);
			return aCommand;
		}

		public void Remove(MenuCommand aCommand)
		{
			if (List.Contains(aCommand))
				List.Remove(aCommand);
		}

		#region CollectionBase hooks
		protected override void OnValidate(object aValue)
		{
			if (!(aValue is MenuCommand))
				throw new ArgumentException("MenuCommand expected");
		}

		protected override void OnInsertComplete(int aIndex, object aValue) { RaiseChanged(); }
		protected override void OnRemoveComplete(int aIndex, object aValue) { RaiseChanged(); }
		protected override void OnClearComplete() { RaiseChanged(); }

		private void RaiseChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
		#endregion
	}
}

namespace Crownwood.Magic.Menus
{
	/// <summary>One menu entry (a text of "-" is a separator), possibly with child commands.</summary>
	public class MenuCommand : Component
	{
		#region Fields
		private string mText;
		private bool mEnabled;
		private bool mChecked;
		private object mTag;
		private MenuCommandCollection mMenuCommands;
		#endregion

		/// <summary>Raised when the command is chosen.</summary>
		public event EventHandler Click;
		/// <summary>Raised just before the child commands are shown.</summary>
		public event EventHandler PopupStart;
		/// <summary>Raised when a displayed property changes (menus refresh their items).</summary>
		internal event EventHandler Changed;

		public MenuCommand()
		{
			mText = "";
			mEnabled = true;
			mMenuCommands = new MenuCommandCollection();
		}

		#region Properties
		public string Text { get { return mText; } set { mText = value ?? ""; RaiseChanged(); } }
		public bool Enabled { get { return mEnabled; } set { mEnabled = value; RaiseChanged(); } }
		public bool Checked { get { return mChecked; } set { mChecked = value; RaiseChanged(); } }


		public object Tag { get { return mTag; } set { mTag = value; } }

		/// <summary>Child commands (a submenu when not empty).</summary>
		public MenuCommandCollection MenuCommands { get { return mMenuCommands; } }
		#endregion

		#region Events
		public virtual void OnClick(EventArgs aEvent)
		{
			if (Click != null)
				Click(this, aEvent);
		}

		public virtual void OnPopupStart()
		{
			if (PopupStart != null)
				PopupStart(this, EventArgs.Empty);
		}

		private void RaiseChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
		#endregion
	}

	/// <summary>Builds WinForms menu items from MenuCommands.</summary>
	internal static class MenuItemFactory
	{
		/// <summary>Creates the item for a command; aChosen is called with the leaf command the user picks.</summary>
		public static ToolStripItem CreateItem(MenuCommand aCommand, bool aTopLevel, Action<MenuCommand> aChosen)
		{
			if (aCommand.Text == "-")
			{
				ToolStripSeparator lSeparator = new ToolStripSeparator();
				lSeparator.Tag = aCommand;
				return lSeparator;
			}

			ToolStripMenuItem lItem = new ToolStripMenuItem();
			lItem.Tag = aCommand;
			Apply(lItem, aCommand);
			FillDropDown(lItem, aCommand, aChosen);

			lItem.DropDownOpening += delegate(object aSender, EventArgs aArgs)
			{
				aCommand.OnPopupStart();
				Apply(lItem, aCommand);
				FillDropDown(lItem, aCommand, aChosen);
			};
			lItem.Click += delegate(object aSender, EventArgs aArgs)
			{
				// a top-level command may fill its submenu in its popup handler
				if (aTopLevel && aCommand.MenuCommands.Count == 0)
					aCommand.OnPopupStart();
				if (aCommand.MenuCommands.Count == 0)
					aChosen(aCommand);
				else if (lItem.DropDownItems.Count == 0)
				{
					// children added after the item was built
					FillDropDown(lItem, aCommand, aChosen);
					lItem.ShowDropDown();
				}
			};
			return lItem;
		}

		/// <summary>Copies the displayed state of the command to the item.</summary>
		public static void Apply(ToolStripItem aItem, MenuCommand aCommand)
		{
			if (aItem is ToolStripMenuItem)
			{
				aItem.Text = aCommand.Text;
				aItem.Enabled = aCommand.Enabled;
				((ToolStripMenuItem)aItem).Checked = aCommand.Checked;
			}
		}

		private static void FillDropDown(ToolStripMenuItem aItem, MenuCommand aCommand, Action<MenuCommand> aChosen)
		{
			aItem.DropDownItems.Clear();
			foreach (MenuCommand lChild in aCommand.MenuCommands)
				aItem.DropDownItems.Add(CreateItem(lChild, false, aChosen));
		}
	}

	/// <summary>Main menu bar: a ContainerControl docked at the top holding a MenuStrip.</summary>
	public class MenuControl : ContainerControl
	{
		#region Fields
		private MenuStrip mMenuStrip;
		private MenuCommandCollection mMenuCommands;
		private VisualStyle mStyle;
		private ArrayList mWatched;
		#endregion

		public MenuControl()
		{
			mStyle = VisualStyle.IDE;
			mWatched = new ArrayList();
			mMenuCommands = new MenuCommandCollection();
			mMenuCommands.Changed += new EventHandler(ProcessCommandsChanged);

			mMenuStrip = new MenuStrip();
			mMenuStrip.Dock = DockStyle.Fill;
			Controls.Add(mMenuStrip);

			Dock = DockStyle.Top;
			Height = mMenuStrip.PreferredSize.Height;
		}

		#region Properties
		public VisualStyle Style { get { return mStyle; } set { mStyle = value; } }
		public MenuCommandCollection MenuCommands { get { return mMenuCommands; } }
		#endregion

		#region Building
		private void ProcessCommandsChanged(object aSender, EventArgs aEvent)
		{
			foreach (MenuCommand lCommand in mWatched)
				lCommand.Changed -= new EventHandler(ProcessCommandChanged);
			mWatched.Clear();

			mMenuStrip.Items.Clear();
			foreach (MenuCommand lCommand in mMenuCommands)
			{
				mMenuStrip.Items.Add(MenuItemFactory.CreateItem(lCommand, true, new Action<MenuCommand>(ProcessChosen)));
				lCommand.Changed += new EventHandler(ProcessCommandChanged);
				mWatched.Add(lCommand);
			}
		}

		private void ProcessCommandChanged(object aSender, EventArgs aEvent)
		{
			foreach (ToolStripItem lItem in mMenuStrip.Items)
				if (lItem.Tag == aSender)
					MenuItemFactory.Apply(lItem, (MenuCommand)aSender);
		}

		private void ProcessChosen(MenuCommand aCommand)
		{
			aCommand.OnClick(EventArgs.Empty);
		}
		#endregion

		protected override void OnParentChanged(EventArgs aEvent)
		{
			base.OnParentChanged(aEvent);
			Form lForm = Parent as Form;
			if (lForm != null && lForm.MainMenuStrip == null)
				lForm.MainMenuStrip = mMenuStrip;
		}
	}

	/// <summary>Context menu shown at a screen position.</summary>
	public class PopupMenu
	{
		#region Fields
		private MenuCommandCollection mMenuCommands;
		private VisualStyle mStyle;
		private ContextMenuStrip mStrip;
		#endregion

		public PopupMenu()
		{
			mMenuCommands = new MenuCommandCollection();
			mStyle = VisualStyle.IDE;
		}

		public VisualStyle Style { get { return mStyle; } set { mStyle = value; } }
		public MenuCommandCollection MenuCommands { get { return mMenuCommands; } }

		/// <summary>Shows the menu at aScreenPos; the command the user picks gets its OnClick.
		/// Returns at once with null (the choice is not known yet): a nested message loop
		/// inside a mouse handler leaves the menu dead under Mono.</summary>
		public MenuCommand TrackPopup(Point aScreenPos)
		{
			if (mStrip != null)
				mStrip.Dispose();
			mStrip = new ContextMenuStrip();
			foreach (MenuCommand lCommand in mMenuCommands)
				mStrip.Items.Add(MenuItemFactory.CreateItem(lCommand, false, new Action<MenuCommand>(ProcessChosen)));
			if (mStrip.Items.Count > 0)
				mStrip.Show(aScreenPos);
			return null;
		}

		private void ProcessChosen(MenuCommand aCommand)
		{
			aCommand.OnClick(EventArgs.Empty);
		}
	}
}
