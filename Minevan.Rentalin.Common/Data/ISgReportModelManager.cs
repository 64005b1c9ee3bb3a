/*
 * Report manager contract: lists the reports of one report book, and report IDs looked up by cube
 * ID.
 */
using System.Collections;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	public interface ISgReportModelManager : IDxModelManager, IDxXmlSerializable
	{
		IList GetReportsByReportBookID(int aReportBookID);
		IList GetReportIDsByCubeID(int aCubeId);
	}
}
