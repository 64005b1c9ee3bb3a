/*
 * Task history manager contract that returns ordered history lists (all, non-archived, or by
 * SgTaskState) and one task's history entry.
 */
using System.Collections;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	public interface ISgTaskHistoryModelManager : IDxModelManager, IDxXmlSerializable
	{
		IList GetNonArchivedOrdenedList();
		IList GetAllOrdenedHistory();
		IList GetOrdenedListByState(SgTaskState aTaskState);
		SgTaskHistoryModel GetHistoryByTaskID(int aID);
	}
}
