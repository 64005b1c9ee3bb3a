using System;
using System.Windows.Forms;
using System.Collections;
using Minevan.Core.Actions;
using System.Drawing;

namespace Minevan.Core.UI {
	/// <summary>
	/// Summary description for DxTreeView.
	/// </summary>
	public class DxTreeView : TreeView, IDxControl {
		/// <summary>
		/// A tree that can require a selection, runs its action on leaf double clicks, and marshals
		/// node edits to its own thread.
		/// </summary>
		protected Minevan.Core.UI.DxForm mContainerForm;
		protected Minevan.Core.Actions.IDxAction mAction;
		private Minevan.Core.UI.DxControlValidateEventHandler ControlValidatingEvent=null;
		private System.EventHandler ControlValidatedEvent=null;
		protected bool mMandatory;
		protected bool mAllowControlValidation;

		public DxTreeView(Minevan.Core.UI.DxForm aContainerForm):base()
		{			
			mContainerForm=aContainerForm;
			mAction=null;
			BorderStyle = BorderStyle.FixedSingle;
			Height = 300;
			mMandatory=false;
			mAllowControlValidation=true;	
			// Keeps the selection visible when focus leaves, for example after a toolbar button
			// click.
			HideSelection = false;

			SetStyle(ControlStyles.DoubleBuffer,true);
			SetStyle(ControlStyles.EnableNotifyMessage,true);
			SetStyle(ControlStyles.ResizeRedraw,true);
			this.UpdateStyles();

		}

		/// <summary>
		/// Returns the form that own the control
		/// </summary>
		public DxForm ContainerForm {
			get {
				return mContainerForm;
			}
		}
		/// <summary>
		/// Returns the action relate with the control (null if nothing action is available)
		/// </summary>
		public Minevan.Core.Actions.IDxAction Action {
			get {
				return mAction;
			}
			set {
				mAction = value;
			}
		}

		/// <summary>
		/// Populates the form controls from a data object
		/// </summary>
		public virtual void Populate() {
		}
		public bool AllowControlValidation {
			get {return mAllowControlValidation;}
			set {mAllowControlValidation=value;}
		}
		
		public event DxControlValidateEventHandler ControlValidating {
			add {
				ControlValidatingEvent+=value;
			}
			remove {
				ControlValidatingEvent-=value;
			}
		}

		public event System.EventHandler ControlValidated {
			add {
				ControlValidatedEvent+=value;
			}
			remove {
				ControlValidatedEvent-=value;
			}
		}

		public virtual void OnControlValidating(Minevan.Core.UI.DxControlValidateEventArgs aEvent) {
			if (ControlValidatingEvent != null) {
				ControlValidatingEvent(this,aEvent);
			}
		}
		public virtual void OnControlValidated(System.EventArgs aEvent) {
			if (ControlValidatedEvent != null) {
				ControlValidatedEvent(this,aEvent);
			}
		}
		public  virtual void ValidateControl(ArrayList aErrorControls) {
			if (mMandatory) {
				// Nothing selected, or only the first top-level node selected, counts as no
				// choice. Any other top-level node counts as a selection.
				if (this.RootNode == this.SelectedNode || this.SelectedNode == null)
					aErrorControls.Add(new DxControlValidateErrorDescriptor(this, "{0} es obligatorio", Name));

			}
		}

		public TreeNode RootNode{
			get{
				// Only the first top-level node is used. GetNodeByTag ignores its siblings.
				if (Nodes.Count == 0) return null;
				return Nodes[0];
			}
		}
		public bool Mandatory
		{
			get{return mMandatory;}
			set{mMandatory=value;}
		}


		protected override void OnDoubleClick(EventArgs aEvent)
		{
			base.OnDoubleClick (aEvent);

			// Solo lanza eventos de doble clic en las hojas
			// Solo lanza eventos si hay una accion.
			if (this.SelectedNode!=null && this.SelectedNode.Nodes.Count == 0 && mAction != null) {
				mAction.Execute(SelectedNode, SelectedNode.Tag);
			}
		}

		protected override void OnMouseUp(MouseEventArgs aEvent) {
			// Mono's tree ends the press it began, right button too (left pending, a move after a removal read a null node)
			base.OnMouseUp(aEvent);
			// Right-clicking empty space selects null. The menu appears only when a subclass
			// returns one from GetContextMenu.
			if (aEvent.Button == MouseButtons.Right) { 
				SelectedNode = GetNodeAt(aEvent.X, aEvent.Y);
				DxContextMenu aContextMenu = GetContextMenu();
				if (aContextMenu != null) 
					aContextMenu.Show(this, new Point(aEvent.X, aEvent.Y));
			}
		}

		/// <summary>
		/// The selected node outlives the handle (a closed dialog's tree is read after ShowDialog): Mono keeps the
		/// selection of a tree without handle apart, so it is handed over when the handle goes.
		/// </summary>
		protected override void WndProc(ref Message aMessage) {
			// The selection is captured only for message 0x0002 and restored only if the handle is
			// gone afterwards. Other messages pass straight through.
			TreeNode lSelectedNode = aMessage.Msg == 0x0002 ? SelectedNode : null;
			base.WndProc(ref aMessage);
			if (lSelectedNode != null && !IsHandleCreated)
				SelectedNode = lSelectedNode;
		}

		/// <summary>
		/// A hook for subclasses. Null means no context menu.
		/// </summary>
		protected virtual DxContextMenu GetContextMenu() {
			return null;
		}

		public TreeNode GetNodeByTag(object aTag) {
			return GetNodeByTag(aTag, RootNode);
		}
		
		protected TreeNode GetNodeByTag(object aTag, TreeNode aNode) {
			if (aNode == null) return null;
			// Tags are compared with Equals, so a null tag never matches. The search is
			// depth-first, and the first match wins.
			if (aTag != null && aNode.Tag != null && aTag.Equals(aNode.Tag))
				return aNode;
			
			foreach (TreeNode aItNode in aNode.Nodes) { 
				TreeNode aFoundNode = GetNodeByTag(aTag, aItNode);
				if (aFoundNode != null) return aFoundNode;
			}
				
			return null;
		}
		
		public void SetSelectedNode(TreeNode node) {
			// Invoke blocks until the UI thread has set the node. Without a handle, the node is
			// set directly on the calling thread.
			if (InvokeRequired && IsHandleCreated) {
				
				object[] args = new object[1];
				args[0] = node;
				this.Invoke(new SetSelectedNodeDelegate(SetSelectedNode),args);
				return;
			}
			this.SelectedNode = node;
		}
		#region Thread functions pertained to InvokeRequired concept
		/// <summary>
		/// Adds a TreeNode in synch mode
		/// </summary>
		/// <param name="aParentNode">Parent node where node is goign to be added</param>
		/// <param name="aNode">New node</param>
		public void AddTreeNode(TreeNode aParentNode, TreeNode aNode) {
			// aParentNode must not be null, so top-level nodes cannot be added here.
			if (this.InvokeRequired && this.IsHandleCreated) {
				AddNodeInvoker invoker = new AddNodeInvoker(this.ProcessAddNode);
				object[] param = new object[2];
				param[0] = aParentNode;
				param[1] = aNode;
				this.Invoke(invoker, param);
				return;
			}
			ProcessAddNode(aParentNode, aNode);
		}
		
		protected void ProcessAddNode(TreeNode aParentNode, TreeNode aNode) {
			aParentNode.Nodes.Add(aNode);
		}
		
		/// <summary>
		/// Removes node in syncronized mode
		/// </summary>
		/// <param name="aNode">Node to be removed</param>
		public void RemoveTreeNode(TreeNode aNode) {
			if (this.InvokeRequired && this.IsHandleCreated) {
				RemoveNodeInvoker invoker = new RemoveNodeInvoker(this.ProcessRemoveNode);
				object[] param = new object[1];
				param[0] = aNode;
				this.Invoke(invoker, param);
				return;
			}
			ProcessRemoveNode(aNode);
		}
		
		protected void ProcessRemoveNode(TreeNode aNode) {
			aNode.Remove();
		}
		
		/// <summary>
		/// Inserts a new node in a position attached to a valid parent
		/// </summary>
		/// <param name="aIndex">Index where new node is appended</param>
		/// <param name="aParentNode">Parent node for the new one</param>
		/// <param name="aNode">New node</param>
		protected void InsertTreeNode(int aIndex, TreeNode aParentNode, TreeNode aNode) {
			// aIndex must lie between 0 and the parent's node count.
			if (this.InvokeRequired && this.IsHandleCreated) {
				InsertNodeInvoker invoker = new InsertNodeInvoker(this.ProcessInsertNode);
				object[] param = new object[3];
				param[0] = aIndex;
				param[1] = aParentNode;
				param[2] = aNode;
				this.Invoke(invoker, param);
				return;
			}
			ProcessInsertNode(aIndex, aParentNode, aNode);
		}

		protected void ProcessInsertNode(int aIndex, TreeNode aParentNode, TreeNode aNode) {
			aParentNode.Nodes.Insert(aIndex, aNode);
		}

		/// <summary>
		/// The Invoke argument arrays above must follow these parameter orders.
		/// </summary>
		private delegate void AddNodeInvoker(TreeNode aParentNode, TreeNode aNode);
		private delegate void InsertNodeInvoker(int aIndex, TreeNode aParentNode, TreeNode aNode);
		private delegate void RemoveNodeInvoker(TreeNode aNode);
		private delegate void SetSelectedNodeDelegate(TreeNode node);
		#endregion
	}
}
