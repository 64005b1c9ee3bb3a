namespace Minevan.Rentalin.Client.UI.Controls
{
	using System.Windows.Forms;
	using Minevan.Core.UI;

	/// <summary>
	/// <para>Clase base de SigClient encargada de representar un botón</para>
	/// <para>Modela todas las características y comportamiento generales de los botones de Minevan</para>
	/// </summary>
	public class SgClButton : DxButton
	{   
        #region Constructores
		/// <summary>
		/// Adds no behaviour to DxButton and passes the container form straight through.
		/// </summary>
		public SgClButton(DxForm aContainerForm) : 
			base(aContainerForm)
		{
		}
		#endregion
	}
}
