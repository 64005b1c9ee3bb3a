using System;
using System.Windows.Forms;
using Minevan.Core.Actions;
using System.Reflection;
using System.Collections;

namespace Minevan.Core.UI {
	/// <summary>
	/// Summary description for DxTreeNode
	/// </summary>
	public class DxTreeNode : TreeNode, IDxControl {
		/// <summary>
		/// A tree node whose Expand, ExpandAll, Collapse and Text setter run on the owning
		/// control's thread when called from another thread.
		/// </summary>
		protected DxForm mContainerForm;
		protected Minevan.Core.Actions.IDxAction mAction;
		private DxControlValidateEventHandler ControlValidatingEvent=null;
		private System.EventHandler ControlValidatedEvent=null;

		/// <summary>
		/// This node has no container form, so GetParentForm falls back to the tree view or the
		/// ancestors.
		/// </summary>
		public DxTreeNode() : base("") {
		}

		public DxTreeNode(DxForm containerForm, string name) : base(name) {
			mContainerForm=containerForm;
		}

		public DxTreeNode(DxForm containerForm, string name,int imageIndex, int selectedImageIndex) : base(name,imageIndex,selectedImageIndex) {
			mContainerForm=containerForm;
		}

		/// <summary>
		/// Returns the form that own the control
		/// </summary>
		public DxForm ContainerForm {
			get {
				return mContainerForm;
			}
			set {
				mContainerForm=value;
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
		public void Populate() {
			
		}
		public void ValidateControl(ArrayList aErrorControls) {
		}
	/// <summary>
	/// Events
	/// </summary>
		public event DxControlValidateEventHandler ControlValidating {
			add {
				ControlValidatingEvent+=value;
			}
			remove {
				ControlValidatingEvent-=value;
			}
		}

		public event EventHandler ControlValidated {
			add {
				ControlValidatedEvent+=value;
			}
			remove {
				ControlValidatedEvent-=value;
			}
		}
		public bool AllowControlValidation {
			get {return false;}
		}
		
		public void OnControlValidating(DxControlValidateEventArgs aEvent)
		{
		}
		public void OnControlValidated(System.EventArgs aEvent)
		{
		}
		/// <summary>
		/// Lookup order: the container form, then this root node's TreeView, then up through the
		/// parents. The result is null for a detached node.
		/// </summary>
		protected Control GetParentForm() {
			if (mContainerForm != null) return mContainerForm;
			if (Parent == null) return TreeView;
			// The container can be Treeview or a DxTreeNode
			if (Parent is DxTreeNode) {
				DxTreeNode aNode = (DxTreeNode) Parent;
				return aNode.GetParentForm();
			} else {
				return GetParentForm(Parent);
			}			
		}
		
		/// <summary>
		/// Look for the first container/form
		/// </summary>
		/// <param name="node">Father node</param>
		/// <returns>Container/Form where node exists</returns>
		protected Control GetParentForm(TreeNode node) {
			// Recursion stops at null, at a DxTreeNode, or at a top-level node.
			if (node == null) return null;
			if (node is DxTreeNode) {
				DxTreeNode aNode = (DxTreeNode) node;
				return aNode.GetParentForm();
			}
			// The container can be Treeview or a DxTreeNode
			// When it is a Treeview then the Treeview is returned
			if (node.Parent == null) return node.TreeView;
			return GetParentForm(node.Parent);
			
		}

		/// <summary>
		/// These members hide the base ones, so calls through a plain TreeNode reference skip the
		/// marshalling. Invoke blocks until the UI thread has run the call. Without a handle, the
		/// call runs on the calling thread.
		/// </summary>
		public new void Expand() {
			Control aParent = GetParentForm();
			if (aParent != null) {
				if (aParent.InvokeRequired && aParent.IsHandleCreated) {
					aParent.Invoke(new MethodInvoker(Expand));
					return;
				}
			}
			base.Expand();
		}
		public new void ExpandAll() {
			Control aParent = GetParentForm();
			if (aParent != null) {
				if (aParent.InvokeRequired && aParent.IsHandleCreated) {
					aParent.Invoke(new MethodInvoker(ExpandAll));
					return;
				}
			}
			base.ExpandAll ();
		}
		public new void Collapse() {
			Control aParent = GetParentForm();
			if (aParent != null) {
				if (aParent.InvokeRequired && aParent.IsHandleCreated) {
					aParent.Invoke(new MethodInvoker(Collapse));
					return;
				}
			}
			base.Collapse ();
		}
		
		// Delegate for SetText
		delegate void SetTextDelegate(string text);
		
		public new string Text {
			get {
				return base.Text;
			}
			set {
				SetText(value);
			}
		}
		public void SetText(string text) {
			Control aParent = GetParentForm();
			if (aParent != null) {
				if (aParent.InvokeRequired && aParent.IsHandleCreated) {
					// On the UI thread InvokeRequired is false, so the re-entered SetText sets
					// base.Text instead of invoking again.
					aParent.Invoke(new SetTextDelegate(SetText), new object[]{text});
					return;
				}
			}
			base.Text = text;
		}
	}
}
