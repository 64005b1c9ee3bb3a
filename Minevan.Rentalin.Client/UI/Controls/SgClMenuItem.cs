namespace Minevan.Rentalin.Client.UI.Controls
{
	using System.Windows.Forms;
	using Minevan.Core.UI;


	/// <summary>
	/// <para>Clase base de SigClient encargada de representar un elemento de menú</para>
	/// <para>Modela todas las características y comportamiento generales de los elementos de menú de Minevan</para>
	/// </summary>
	public class SgClMenuItem : DxMenuItem
	{
		#region Constructors
		/// <summary>
		/// Both constructors only forward to DxMenuItem, including the optional tag.
		/// </summary>
		public SgClMenuItem(DxForm aContainerForm, object aTag) : 
			base(aContainerForm, aTag)
		{
		}

		public SgClMenuItem(DxForm aContainerForm) : 
			base(aContainerForm)
		{
        }

        #endregion
    }
}
