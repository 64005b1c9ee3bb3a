/*
 * Manager contract that lists the project file models belonging to one project ID.
 */
using System.Collections;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	public interface ISgToolProjectFileModelManager : IDxModelManager, IDxXmlSerializable
	{
		IList GetProjectFileModelsByProjectID(int aProjectID);
	}
}
