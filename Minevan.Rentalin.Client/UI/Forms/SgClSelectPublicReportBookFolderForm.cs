using System;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Picks the public folder where a report book is published, its name and, for a private book, whether the
	/// private copy is kept.
	/// </summary>
	public class SgClSelectPublicReportBookFolderForm : SgClSelectReportBookFolderForm
	{
		#region Attributes
		protected DxCheckBox mConserveCopyCheckBox;
		protected bool mViewConserveCopy;
		#endregion

		#region Constructor
		/// <summary>
		/// The name box starts with aReportBookName; the "keep a copy" box shows when ViewConserveCopy is set.
		/// </summary>
		public SgClSelectPublicReportBookFolderForm(string aReportBookName) : base(SgAccessLevel.Public, false, aReportBookName)
		{
			Text = "Publicar libro de reportes";

			mConserveCopyCheckBox = new DxCheckBox(this);
			// Top 36 places the box below the name row; the bottom panel is 36 high until
			// ViewConserveCopy makes it 64.
			mConserveCopyCheckBox.Top = 36;
			mConserveCopyCheckBox.Left = 120;
			mConserveCopyCheckBox.Width = 250;
			mConserveCopyCheckBox.Text = "Conservar la copia privada";
			// Hidden until ViewConserveCopy is set, because the panel has no room for it before.
			mConserveCopyCheckBox.Visible = false;
			mBottomPanel.Controls.Add(mConserveCopyCheckBox);
		}
		#endregion

		#region Properties
		/// <summary>The tree of public folders (same as ReportBookFolderTreeView).</summary>
		public DxTreeView ReportFolderTreeView { get { return mReportBookFolderTreeView; } }

		/// <summary>Shows or hides the "keep the private copy" box.</summary>
		public bool ViewConserveCopy
		{
			get { return mViewConserveCopy; }
			set
			{
				mViewConserveCopy = value;
				mConserveCopyCheckBox.Visible = value;
				// 64 fits the name row and the check box; 36 fits the name row alone, as the base
				// sets it.
				mBottomPanel.Height = value ? 64 : 36;
			}
		}

		public DxCheckBox ConserveCopyCheckBox { get { return mConserveCopyCheckBox; } }

		/// <summary>Whether the private book is kept and a public copy made (only when the box is shown).</summary>
		public bool ConserveCopy { get { return mViewConserveCopy && mConserveCopyCheckBox.Checked; } }
		#endregion
	}
}
