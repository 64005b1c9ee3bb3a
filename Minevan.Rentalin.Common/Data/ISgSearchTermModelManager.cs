/*
 * Search term manager contract: checks whether a term string exists, or fetches the model for it.
 */
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	public interface ISgSearchTermModelManager : IDxModelManager, IDxXmlSerializable
	{
		bool ExistsSearchTermModelFromTerm(string aTerm);
		SgSearchTermModel GetModelByTerm(string aTerm);
	}
}
