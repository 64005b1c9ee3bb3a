namespace Minevan.Rentalin.Client.UI.Controls
{
	using System.Windows.Forms;
	using Minevan.Core.UI;

	/// <summary>
	/// <para>Clase base de SigClient encargada de representar un ToolBarButton</para>
	/// <para>Modela todas las características y comportamiento generales de los tol-bar de Minevan</para>
	/// </summary>
	public class SgClToolBarButton : DxToolBarButton
	{
		#region ClassConstructor

		/// <summary>
		/// Clase Constructora.
		/// </summary>
		/// <param name="aContainerForm">
		/// Formulario que contendrá el botón a crear. Todos los componentes Minevan necesitan ser colocados en un formulario.
		/// </param>
		public SgClToolBarButton(DxForm aContainerForm) : 
			base(aContainerForm)
		{
		}
		#endregion
	}
}
