/*
 * Adds three behaviours to the base tree view: tooltips from model-tagged nodes under the mouse,
 * the context menu on the Apps key, and saving and restoring node expansion as XML. Saving nests
 * one TreeNode element per node and writes children only under expanded nodes. Restoring walks the
 * live tree and matches each node to a saved sibling by model type and ID, or by text when the
 * node has no model tag. It then toggles the node to the saved state and recurses. A node with no
 * matching sibling keeps its state, but a node whose saved level is empty collapses.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using Minevan.Core.UI;
using Minevan.Core.Actions;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;

using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Actions;
using Minevan.Rentalin.Client.Managers;


namespace Minevan.Rentalin.Client.UI.Controls
{
	/// <summary>
	/// Summary description for SgClTreeView.
	/// </summary>
	public class SgClTreeView : DxTreeView
	{
		#region Constructor home made

		public SgClTreeView(DxForm aContainerForm) : base(aContainerForm)
		{
			this.MouseMove				+= new MouseEventHandler(this.ProccessMouseMoveAction);
			this.KeyDown += new KeyEventHandler(this.TreeViewKeyDown);
		}

		#endregion

		#region Methods home made

		/// <summary>
		/// A model-tagged node shows its model's tooltip, an untagged node or empty space clears
		/// it, and any other tag leaves it as is; the text is only reassigned when it changes.
		/// </summary>
		private void ProccessMouseMoveAction(object sender, MouseEventArgs e)
		{

			DxTreeNode lTreeNode = (DxTreeNode) this.GetNodeAt(e.X, e.Y);
			if (lTreeNode != null)
			{
				if (lTreeNode.Tag != null)
				{
					if (lTreeNode.Tag.ToString() != mContainerForm.ToolTip.GetToolTip(this) && lTreeNode.Tag is DxModel)
					{
						string tip = "";
						tip += ((DxModel)lTreeNode.Tag).GetToolTip();

						if (mContainerForm.ToolTip.GetToolTip(this) != tip)
						{
							mContainerForm.ToolTip.SetToolTip(this, tip);

						}
					}
				}
				else
				{
					mContainerForm.ToolTip.SetToolTip(this, "");
				}
			}
			else
			{
				mContainerForm.ToolTip.SetToolTip(this, "");
			}
		}

		/// <summary>
		/// Appends the root's element under aXmlNode; LoadSerializedState must be given that
		/// appended element, since it reads IsExpanded from the node passed in.
		/// </summary>
		public void SerializeState(XmlNode aXmlNode)
		{
			this.SerializeState(aXmlNode, this.RootNode);
		}

		private void SerializeState(XmlNode aXmlNode, TreeNode aTreeNode)
		{
			XmlDocument lDocument;
			XmlElement TreeNodeIdentityNode;

			// A document has no owner document, so an XmlDocument passed in directly is itself
			// used to create elements.
			lDocument					  = aXmlNode.OwnerDocument == null ? (XmlDocument)aXmlNode : aXmlNode.OwnerDocument;
			TreeNodeIdentityNode		  = lDocument.CreateElement("TreeNode");
			TreeNodeIdentityNode.SetAttribute("Text", aTreeNode.Text);

			// A bool concatenates to True or False, which bool.Parse reads back on load.
			TreeNodeIdentityNode.SetAttribute("TagIsModel" , "" + (aTreeNode.Tag is DxModel));
			if (aTreeNode.Tag is DxModel)
			{
				TreeNodeIdentityNode.SetAttribute("ModelID"    , "" + ((DxModel)aTreeNode.Tag).ID.ToString());
				TreeNodeIdentityNode.SetAttribute("ModelType"    , aTreeNode.Tag.GetType().ToString());
			}
			TreeNodeIdentityNode.SetAttribute("IsExpanded" , "" + aTreeNode.IsExpanded.ToString());

			aXmlNode.AppendChild(TreeNodeIdentityNode);

			// Children of a collapsed node are not written; a collapsed root, for example, saves
			// as a single element.
			if (!aTreeNode.IsExpanded)
			{
				return;
			}
			
			if (aTreeNode.Nodes.Count > 0)
			{
				foreach (TreeNode lCurrTreeNode in aTreeNode.Nodes)
				{
					this.SerializeState(TreeNodeIdentityNode, lCurrTreeNode);
				}
			}
		}

		public void LoadSerializedState(XmlNode aXmlNode)
		{
			XmlElement RootNodeIdentityNode;

			RootNodeIdentityNode		  = (XmlElement)aXmlNode;

			bool ExpandState			  = bool.Parse(RootNodeIdentityNode.GetAttribute("IsExpanded"));

			// Toggle flips rather than sets the state, so it runs only when the live and saved
			// states differ.
			if (((this.RootNode.IsExpanded) && (!ExpandState)) || ((!this.RootNode.IsExpanded) && (ExpandState)))
			{
				this.RootNode.Toggle();	
			}

			if (this.RootNode.Nodes.Count > 0)
			{
				foreach (TreeNode lCurrTreeNode in this.RootNode.Nodes)
				{
					this.LoadSerializedState(lCurrTreeNode, aXmlNode);
				}
			}
		}

		/// <summary>
		/// Tries the saved siblings in turn and stops at the first match; that node's children are
		/// matched against the matching element's children only when it was saved expanded.
		/// </summary>
		private void LoadSerializedState(TreeNode aTreeNode, XmlNode aParentXmlNode)
		{
			
			// With no saved elements at this level, because the parent was saved collapsed or
			// childless, the node and all its descendants collapse.
			if (aParentXmlNode.ChildNodes.Count > 0)
			{
				XmlElement lNodeIdentityNode  = null;
				bool	   lExpandState		  = false;
				string	   lText			  = "";
				bool	   lTagIsModel		  = false;
				string	   lModelType		  = "";
				int			lModelID		  = 0;

				foreach (XmlNode lCurrXmlNode in aParentXmlNode)
				{
					lNodeIdentityNode = (XmlElement)lCurrXmlNode;
				
					lExpandState	  = bool.Parse(lNodeIdentityNode.GetAttribute("IsExpanded"));
					lText			  = lNodeIdentityNode.GetAttribute("Text");
					lTagIsModel		  = bool.Parse(lNodeIdentityNode.GetAttribute("TagIsModel"));
					
					
					if (aTreeNode.Tag != null)
					{
						if (aTreeNode.Tag is DxModel)
						{
							if (lTagIsModel)
							{
								lModelType		  = lNodeIdentityNode.GetAttribute("ModelType");
								lModelID		  = int.Parse(lNodeIdentityNode.GetAttribute("ModelID"));

								// An ID of zero alone cannot tell models of one type apart, so the
								// name must also equal the saved text: two such models with ID 0
								// each match only the element whose Text is their own name.
								if (lModelID == 0)
								{
									//Si lModelID es cero, se controla además el nombre de los modelos.
									if ((aTreeNode.Tag.GetType().ToString() == lModelType) && (((DxModel)aTreeNode.Tag).ID == lModelID) && (((DxModel)aTreeNode.Tag).Name == lText))
									{
										if (lExpandState != aTreeNode.IsExpanded)
										{
											aTreeNode.Toggle();
										}

										if ((aTreeNode.Nodes.Count > 0) && lExpandState)
										{
											foreach (TreeNode lCurrSubTreeNode in aTreeNode.Nodes)
											{
												this.LoadSerializedState(lCurrSubTreeNode, lCurrXmlNode);
											}
										}

										break;
									}
								}
								else
								{
									//Si lModelID es distinto de cero, se controlan los ID de los modelos.
									if ((aTreeNode.Tag.GetType().ToString() == lModelType) && (((DxModel)aTreeNode.Tag).ID == lModelID))
									{
										if (lExpandState != aTreeNode.IsExpanded)
										{
											aTreeNode.Toggle();
										}

										if ((aTreeNode.Nodes.Count > 0) && lExpandState)
										{
											foreach (TreeNode lCurrSubTreeNode in aTreeNode.Nodes)
											{
												this.LoadSerializedState(lCurrSubTreeNode, lCurrXmlNode);
											}
										}

										break;
									}
								}
							}
						}
						else if (!lTagIsModel)
						{
							// A node with a non-model tag, like an untagged node below, matches
							// only a saved non-model element with the same text.
							if (lText == aTreeNode.Text)
							{
								if (lExpandState != aTreeNode.IsExpanded)
								{
									aTreeNode.Toggle();
								}
					
								if ((aTreeNode.Nodes.Count > 0) && lExpandState)
								{
									foreach (TreeNode lCurrSubTreeNode in aTreeNode.Nodes)
									{
										this.LoadSerializedState(lCurrSubTreeNode, lCurrXmlNode);
									}
								}

								break;
							}
						}
					}
					else if (!lTagIsModel)
					{
						if (lText == aTreeNode.Text)
						{
							if (lExpandState != aTreeNode.IsExpanded)
							{
								aTreeNode.Toggle();
							}
					
							if ((aTreeNode.Nodes.Count > 0) && lExpandState)
							{
								foreach (TreeNode lCurrSubTreeNode in aTreeNode.Nodes)
								{
									this.LoadSerializedState(lCurrSubTreeNode, lCurrXmlNode);
								}
							}

							break;
						}
					}
				}
			}
			else
			{
				//Si ya no tiene hijos se debe colapsar.
				this.SetExpandedState(aTreeNode, false);
			}
		}

		/// <summary>
		/// Collapsing recurses through every descendant; expanding changes only the given node.
		/// </summary>
		private void SetExpandedState(TreeNode aTreeNode, bool aExpanded)
		{
			if (aTreeNode == null)
			{
				return;
			}

			if (aTreeNode.IsExpanded != aExpanded)
			{
				aTreeNode.Toggle();
			}

			if ((aTreeNode.Nodes.Count == 0) || (aExpanded))
			{
				return;
			}

			foreach (TreeNode lCurrSubTreeNode in aTreeNode.Nodes)
			{
				this.SetExpandedState(lCurrSubTreeNode, aExpanded);
			}
		}
		
		#endregion

		#region IKeyReceiver Miembros

		/// <summary>
		/// Opens the context menu at the selected node's top-left corner, if a menu is available.
		/// </summary>
		private void TreeViewKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Apps)
			{
				DxContextMenu lContextMenu = GetContextMenu();

				if (lContextMenu != null)
				{
					lContextMenu.Show(this, new Point(this.SelectedNode.Bounds.X, this.SelectedNode.Bounds.Y));
				}
			}
		}

		#endregion
	}
}
