/*
 * Report book manager contract: lists the books in a folder, optionally filtered by SgAccessLevel,
 * and sets one book's SgReportStyle by ID.
 */
using System.Collections;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	public interface ISgReportBookModelManager: IDxModelManager, IDxXmlSerializable
	{
		IList GetReportBooksByFolderID(int aFolderID);
		IList GetReportBooksByFolderID(int aFolderID, SgAccessLevel aAccessLevel);
		void UpdateReportBookReportStyle(int aReportBookID, SgReportStyle aReportStyle);
	}
}
