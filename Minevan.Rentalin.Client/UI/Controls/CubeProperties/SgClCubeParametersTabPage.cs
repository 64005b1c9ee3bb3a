using System;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.UI.Controls.CubeWizard.CubeWizardPanels;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.CubeProperties
{
	/// <summary>
	/// Summary description for SgClCubeParametersTabPage.
	/// </summary>
	public class SgClCubeParametersTabPage : DxIDETabPage
	{
		#region Atributos
		/// <summary>
		/// El cubo que se está modificando
		/// </summary>
		protected SgCubeModel mCubeModel;

		/// <summary>
		/// Almacena los parámetros del cubo
		/// </summary>
		protected SgClCubeParametersPanel mParameters;
		#endregion

		#region Constructores
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aTabControl">El control de pestañas donde se va a añadir</param>
		/// <param name="aModel">Modelo de cubo que se está modificando</param>
		public SgClCubeParametersTabPage( DxIDETabControl aTabControl, SgCubeModel aModel ) : base( aTabControl )
		{
			// The model has to be set before InitControl, which copies its statements and name
			// into the panel.
			mCubeModel = aModel;

			// The panel has to exist before InitControl, which resizes its fields and fills them
			// in.
			mParameters = new SgClCubeParametersPanel( null, ContainerForm );
			Controls.Add( mParameters );

			InitControl();
		}
		#endregion

		#region Inicialización
		/// <summary>
		/// Crea de inicializa los objetos de esta pestaña
		/// </summary>
		private void InitControl()
		{
			Title = "Propiedades";

			mParameters.CreateCubeTextArea.Width = 250;
			// Each text area grows by the same 155 pixels that are later added to the label offset
			// and the panel height.
			mParameters.CreateCubeTextArea.Height += 155;
			mParameters.CreateCubeTextArea.Text = mCubeModel.CreateCubeStatement;

			mParameters.InsertIntoTextArea.Width = 250;
			mParameters.InsertIntoTextArea.Height += 155;
			mParameters.InsertIntoTextArea.Text = mCubeModel.InsertIntoStatement;

			mParameters.SelectFromTextArea.Width = 250;
			mParameters.SelectFromTextArea.Height += 155;
			mParameters.SelectFromTextArea.Text = mCubeModel.SelectFromStatement;

			mParameters.CubeNameTextBox.Width = 250;
			mParameters.CubeNameTextBox.Text = mCubeModel.CubeName;

			// The label moves down 155 pixels so it stays below the enlarged text areas.
			mParameters.FormatInformationLabel.Top += 155;

			// Operation to avoid the possibility of remove a load, by default is executed
			mParameters.PhysicalCubeCheckBox.Visible = false;
			// The panel grows 155 pixels so the moved label still fits inside it.
			mParameters.Height += 155;
			// The check box is also removed from the panel's controls, so the user can't reach it.
			mParameters.Controls.Remove( mParameters.PhysicalCubeCheckBox );
		}
		#endregion

		#region Propiedades
		/// <summary>
		/// Obtiene la nueva sentencia de crear un cubo para este cubo
		/// </summary>
		public string CreateCubeStatement
		{
			get { return mParameters.CreateCubeStatement; }
		}

		/// <summary>
		/// Obtiene la nueva sentencia de insertar en un cubo para este cubo
		/// </summary>
		public string InsertIntoStatement
		{
			get { return mParameters.InsertIntoStatement; }
		}

		/// <summary>
		/// Obtiene la nueva sentencia de seleccionar de un cubo para este cubo
		/// </summary>
		public string SelectFromStatement
		{
			get { return mParameters.SelectFromStatement; }
		}

		/// <summary>
		/// Obtiene el nombre de cubo introducido por el programador
		/// </summary>
		public string CubeName
		{
			// The name is trimmed of leading and trailing spaces. The three statements are
			// returned as they were typed.
			get { return mParameters.CubeName.Trim(); }
		}
		#endregion
	}
	// public class SgClCubeParametersTabPage : DxIDETabPage
}
