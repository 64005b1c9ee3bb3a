/*
 * Task manager contract: tasks by job or data mart, and a new execution ID for a job.
 */
using System.Collections;

using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	public interface ISgTaskModelManager: IDxModelManager, IDxXmlSerializable
	{
		IList GetModelsByJobID(int aJobID);
		IList GetModelsByDataMartID(int aTaskID);
		int NewExecutionID(int aJobID);
	}
}
