/*
 * Tool file manager contract that lists the file models belonging to one tool ID.
 */
using System.Collections;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	public interface ISgToolFileModelManager : IDxModelManager, IDxXmlSerializable
	{
		IList GetToolFileModelByToolID(int aID);
	}
}
