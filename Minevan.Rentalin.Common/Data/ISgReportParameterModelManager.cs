/*
 * Manager contract that returns one report's parameters, looked up by report ID, as a Hashtable.
 */
using System.Collections;

using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	public interface ISgReportParameterModelManager: IDxModelManager, IDxXmlSerializable
	{
		Hashtable GetReportParameters(int aReportID);
	}
}
