/*
 * User manager contract that adds a lookup of users by SgUserState.
 */
using System.Collections;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	public interface ISgUserModelManager : IDxModelManager, IDxXmlSerializable
	{
		IList GetModelsByUserState(SgUserState aUserState);
	}
}
