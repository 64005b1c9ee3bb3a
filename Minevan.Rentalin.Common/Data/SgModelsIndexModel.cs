/*
 * Model that carries only an ID; its table name and element name are both empty strings.
 */
namespace Minevan.Rentalin.Common.Data
{
	public class SgModelsIndexModel : SgModel
	{
		#region Constructores
		public SgModelsIndexModel(int aID) : base(aID)
		{
		}
		#endregion

		public override string DbTableName
		{
			get
			{
				return "";
			}
		}

		public override string XmlElementName
		{
			get
			{
				return "";
			}
		}
	}
}
