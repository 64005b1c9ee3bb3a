namespace Minevan.Rentalin.Client.UI.Controls
{
	using System.Windows.Forms;
	using System.Drawing;
	using Minevan.Core.UI;

    /// <summary>
    /// <para>Clase base de Rentalin_Client encargada de representar un Panel Acoplable que se muestra en un determinado DockingManager</para>
    /// <para>Representa el panel que contiene un control que se muestra en (y se envía a) un DxSybarliner</para>
    /// </summary>
    public class SgClDockablePane : DxDockablePane
	{
		#region Attributes
		protected DxPanel mContentPanel;
		protected DxPanel mTopPanel;
		protected DxLabel mTopLabel;
		protected DxPanel mControlPanel;

		#endregion
		#region Constructors
		public SgClDockablePane(DxDockingManager aDockingManager) 
			: base (aDockingManager)
		{
			this.Initialize();
		}

		#endregion

		#region Other Methods
		/// <summary>
		/// Builds the pane's layout. mContentPanel becomes the pane's control, holding a 20 px
		/// title bar above mControlPanel, which fills the rest. WinForms docks the last-added
		/// control first, so adding mTopPanel after mControlPanel lets the title claim the top
		/// before Fill takes what remains.
		/// </summary>
		private void Initialize()
		{
			this.mContentPanel = new DxPanel(ContainerForm);
			// Uses base.Control because this class hides Control with a setter that adds into
			// mControlPanel instead.
			base.Control = mContentPanel;

			this.mControlPanel = new DxPanel(ContainerForm);
			mControlPanel.Dock = DockStyle.Fill;
			mContentPanel.Controls.Add(mControlPanel);

			this.mTopPanel = new DxPanel(ContainerForm);
			this.mTopPanel.Height = 20;
			this.mTopPanel.Dock = DockStyle.Top;
			this.mTopPanel.BorderStyle = BorderStyle.FixedSingle;
			this.mTopPanel.BackColor = Color.WhiteSmoke;
			this.mContentPanel.Controls.Add(mTopPanel);

			this.mTopLabel = new DxLabel(ContainerForm);
			this.mTopLabel.Dock = DockStyle.Fill;
			this.mTopLabel.TextAlign = ContentAlignment.MiddleCenter;
			this.mTopLabel.Font = new Font("Verdana", 9, FontStyle.Bold);
			this.mTopPanel.Controls.Add(mTopLabel);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Sobrecarga para añadir un contro al panel acoplable
		/// </summary>
		public Control Control
		{
			// Fills the area below the title bar with the given control. Each assignment adds
			// another control rather than replacing the previous one. A reference typed as
			// DxDockablePane reaches the base property instead.
			set
			{
				value.Dock = DockStyle.Fill;
				this.mControlPanel.Controls.Add(value);
			}
		}

		/// <summary>
		/// Keeps the header label in step with the title. Setting the title through a base-typed
		/// reference leaves the label untouched.
		/// </summary>
		public string FullTitle
		{
			set
			{
				base.FullTitle = value;
				mTopLabel.Text = value;
			}

			get
			{
				return base.FullTitle;
			}
		}
		#endregion
	}
}
