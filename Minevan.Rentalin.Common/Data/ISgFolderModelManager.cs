/*
 * Folder manager contract that lists the child folders of a parent folder, either filtered by
 * SgFolderType or as report folders split into public, private (per user ID) and external.
 */
using System.Collections;

using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	public interface ISgFolderModelManager : IDxModelManager, IDxXmlSerializable
	{
		IList GetModelsByParentFolderID(int aParentFolderID, SgFolderType aType);
		IList GetPublicReportFoldersByParentFolderID(int aParentFolderID);
		IList GetPrivateReportFoldersByParentFolderID(int aParentFolderID, int aUserID);
		IList GetExternalReportFoldersByParentFolderID(int aParentFolderID);
	}
}
