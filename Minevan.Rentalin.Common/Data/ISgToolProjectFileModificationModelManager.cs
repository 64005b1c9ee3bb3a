/*
 * Manager contract that lists the modification models recorded for one project file, looked up by
 * that file's ID.
 */
using System.Collections;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	public interface ISgToolProjectFileModificationModelManager : IDxModelManager, IDxXmlSerializable
	{
		IList GetProjectFileModificationModelsByProjectFileID(int aProjectFileID);
	}
}
