namespace Minevan.Rentalin.Client.UI.Controls
{
	using System.Windows.Forms;
	using Minevan.Core.UI;

	/// <summary>
	/// <para>Clase base de SigClient encargada de representar una casilla de verificación</para>
	/// <para>Modela todas las características y comportamiento generales de las casillas de verificación de Minevan</para>
	/// </summary>
	public class SgClCheckBox : DxCheckBox
	{

		#region Constructores
		/// <summary>
		/// Adds no behaviour to DxCheckBox and only forwards the container form.
		/// </summary>
		public SgClCheckBox(DxForm aContainerForm) : 
			base(aContainerForm)
		{
		}

    #endregion
  }
}
