using System.Collections;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.UI.Controls.CubeWizard.CubeInformationPanels;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.CubeProperties
{
	/// <summary>
	/// Summary description for SgClCubeInformationTabPage.
	/// </summary>
	public class SgClCubeInformationTabPage : DxIDETabPage
	{
		#region Atributos
		/// <summary>
		/// El cubo que se está modificando
		/// </summary>
		protected SgCubeModel mCubeModel;

		/// <summary>
		/// Panel de las dimensiones
		/// </summary>
		protected SgClCubeDimensionsPanel mDimensionsPanel;

		/// <summary>
		/// Panel de los hechos
		/// </summary>
		protected SgClCubeFactsPanel mFactsPanel;

		/// <summary>
		/// Panel de los informes origen
		/// </summary>
		protected SgClCubeSourceReportsPanel mSourceReportsPanel;

		/// <summary>
		/// Complemento de dentro
		/// </summary>
		protected DxIDETabControl mInformationTabControl;
		#endregion

		#region Constructores
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aTabControl">Su contenedor</param>
		/// <param name="aModel">El modelo donde añadir los hechos</param>
		public SgClCubeInformationTabPage( DxIDETabControl aTabControl, SgCubeModel aModel ) : base( aTabControl )
		{
			// The model has to be stored before InitControl runs, because all three panels are
			// built from mCubeModel.
			mCubeModel = aModel;
			InitControl();
		}
		#endregion

		#region Inicialización
		/// <summary>
		/// Crea de inicializa los objetos de esta pestaña
		/// </summary>
		private void InitControl()
		{
			Title = "Información";

			// The inner tab control is built on the ContainerForm of this page, and each of its
			// pages contains one panel.
			mInformationTabControl = new DxIDETabControl( ContainerForm );
			mInformationTabControl.PositionTop = true;
			mInformationTabControl.Dock = DockStyle.Fill;

			DxIDETabPage dimensionsTabPage = new DxIDETabPage( mInformationTabControl );
			dimensionsTabPage.Dock = DockStyle.Fill;
			dimensionsTabPage.Title = "Dimensiones";
			// The dimensions, facts and source report panels all get the same model and the
			// CubePropertiesPanel type, so the three tabs work on one cube.
			mDimensionsPanel = new SgClCubeDimensionsPanel( ContainerForm, mCubeModel, DxPanelType.CubePropertiesPanel );
			dimensionsTabPage.Controls.Add( mDimensionsPanel );
			// Pages are added in the order dimensions, facts, source reports, and that order sets
			// the order of the tabs.
			mInformationTabControl.TabPages.Add( dimensionsTabPage );

			DxIDETabPage factsTabPage = new DxIDETabPage( mInformationTabControl );
			factsTabPage.Dock = DockStyle.Fill;
			factsTabPage.Title = "Hechos";
			mFactsPanel = new SgClCubeFactsPanel( ContainerForm, mCubeModel, DxPanelType.CubePropertiesPanel );
			factsTabPage.Controls.Add( mFactsPanel );
			mInformationTabControl.TabPages.Add( factsTabPage );

			DxIDETabPage sourceReportTabPage = new DxIDETabPage( mInformationTabControl );
			sourceReportTabPage.Dock = DockStyle.Fill;
			sourceReportTabPage.Title = "Reportes fuente";
			mSourceReportsPanel = new SgClCubeSourceReportsPanel( ContainerForm, mCubeModel, DxPanelType.CubePropertiesPanel );
			sourceReportTabPage.Controls.Add( mSourceReportsPanel );
			mInformationTabControl.TabPages.Add( sourceReportTabPage );

			// The inner tab control is added to this page only after its three pages are filled
			// in.
			Controls.Add( mInformationTabControl );
		}
		#endregion

		#region Propiedades
		/// <summary>
		/// Obtiene el control de dimensiones
		/// </summary>
		public SgClCubeDimensionsPanel DimensionsPanel
		{
			get { return mDimensionsPanel; }
		}

		/// <summary>
		/// Obtiene las dimensiones que está seleccionando el programador
		/// </summary>
		public ArrayList Dimensions
		{
			// This is read straight from the panel each time, so it shows the panel's current
			// selection. The panel is created in the constructor, so it is never null after
			// construction.
			get { return mDimensionsPanel.Dimensions; }
		}



		/// <summary>
		/// Obtiene el control de hechos
		/// </summary>
		public SgClCubeFactsPanel FactsPanel
		{
			get { return mFactsPanel; }
		}

		/// <summary>
		/// Obtiene los hechos que está seleccionando el programador
		/// </summary>
		public ArrayList Facts
		{
			get
			{
				return mFactsPanel.Facts;
			}
		}



		/// <summary>
		/// Obtiene el control de los reportes fuente
		/// </summary>
		public SgClCubeSourceReportsPanel SourceReportsPanel
		{
			get { return mSourceReportsPanel; }
		}

		/// <summary>
		/// Obtiene los reportes fuente que está seleccionando el programador
		/// </summary>
		public ArrayList SourceReports
		{
			get
			{
				return mSourceReportsPanel.SourceReports;
			}
		}
		#endregion
	}
}
