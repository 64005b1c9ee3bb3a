/*
 * Serves report-book models to the client. It reads books from XML and filters the loaded books by
 * folder and, optionally, by access level. It also lists books published in the last 15 days,
 * sorted by date. It builds an HTML location path from the folder chain, topped by a root label
 * chosen from the book's access level and, for private books, from the application edition.
 */
using System;
using System.Collections;
using System.Net;
using System.Windows.Forms;

using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.Data {
	/// <summary>
	/// Summary description for ReportBookModelManager.
	/// </summary>
	public class SgClReportBookModelManager: SgClModelManager, ISgReportBookModelManager {

		public SgClReportBookModelManager() {
		}

		#region Overrige de metodos de IDxModelManager

		public override string ModelManagerSerializableName {
			get { return "ReportBooks"; }
		}

		public override string ModelSerializableName {
			get { return "ReportBook"; }
		}

		#endregion

		#region ISgReportBookModelManager

		public virtual IList GetReportBooksByFolderID(int aID) {
			ArrayList lList = new ArrayList();
			IList lReportBooks = GetModels();
			int lCount = lReportBooks.Count;
			for (int i = 0; i < lCount; i++) {
				SgReportBookModel lReportBook = (SgReportBookModel) lReportBooks[i];
				if (lReportBook.FolderID == aID) {
					lList.Add(lReportBook);
				}
			}
			// Returns an empty list, never null, when nothing matches.
			return lList;
		}

		public virtual IList GetReportBooksByFolderID(int aID, SgAccessLevel level) {
			ArrayList lList = new ArrayList();
			IList lReportBooks = GetModels();
			int lCount = lReportBooks.Count;
			for (int i = 0; i < lCount; i++) {
				SgReportBookModel lReportBook = (SgReportBookModel) lReportBooks[i];
				if (lReportBook.FolderID == aID && lReportBook.AccessLevel == level) {
					lList.Add(lReportBook);
				}
			}
			return lList;
		}


		public override Minevan.Rentalin.Common.Data.SgModel GetModelFromXmlElement(System.Xml.XmlElement aElement) {
			return new SgReportBookModel(aElement, null);
		}

		public virtual void UpdateReportBookReportStyle(int aReportBookID,
			SgReportStyle aReportStyle) {
		}

		public ArrayList GetLastPublishedReportBooks() {
			ArrayList lArray = new ArrayList();
			IList lPublicReports = GetModels();
			int lCount = lPublicReports.Count;
			DateTime lNow = DateTime.Now;
			// The window is 15 days measured from local now. A publication date in the future
			// gives a negative span, so that book is included too.
			TimeSpan lLast = new TimeSpan(15, 0, 0, 0, 0);
			for (int i = 0; i < lCount; i++) {
				SgReportBookModel lReportBookModel =
					(SgReportBookModel) lPublicReports[i];
				if ((lNow.Subtract(lReportBookModel.PublicationDate) < lLast))
				{
					lArray.Add(lReportBookModel);
				}
			}
			// The comparer orders books oldest first, so the most recent book ends up last.
			lArray.Sort(new SgClLastPublishedReportBooksComparer());
			return lArray;
		}

		/// <summary>
		/// Compares two report books by publication date, ascending. Both arguments must be
		/// report-book models or the casts throw.
		/// </summary>
		internal class SgClLastPublishedReportBooksComparer: IComparer {

			int IComparer.Compare(object x, object y) {
				SgReportBookModel lReportBook1 = (SgReportBookModel) x;
				SgReportBookModel lReportBook2 = (SgReportBookModel) y;
				return DateTime.Compare(lReportBook1.PublicationDate, lReportBook2.PublicationDate);
			}
		}
		#endregion

		public override string GetIconPath(int aID) {
			return SgClApplication.Application.ConfigurationReader["ImagesPath"].Replace("\\", "\\\\") + "\\LibroReportes.ico";
		}

		/// <summary>
		/// The book's own name is not part of the path. Each folder adds its name plus a backslash,
		/// so folders "A" then "B" give "A\B\" with a trailing separator.
		/// </summary>
		public override string GetObjectPath(int aID) {
			string lPath = "";
			SgReportBookModel lReportsBook = (SgReportBookModel)SgMainModel.MainModel.ReportBookModelManager.GetModelByID(aID);
			int lFolderID = lReportsBook.FolderID;
			while (lFolderID != 0) {
				SgFolderModel lFolderModel = (SgFolderModel)SgMainModel.MainModel.FolderModelManager.GetModelByID(lFolderID);
				lPath = lFolderModel.Name + "\\" + lPath;
				if (lFolderModel.ParentFolderID == 0) {
					break;
				}
				lFolderID = lFolderModel.ParentFolderID;
			}
			// An access level with no case here gets no root label. A book at the root (folder 0)
			// with such a level ends with an empty path, and an empty string is returned with no
			// span.
			switch ( lReportsBook.AccessLevel )
			{
				case SgAccessLevel.Public:
					lPath = "Reportes públicos\\" + lPath;				
					break;
				case SgAccessLevel.Private:
					// Private books are labelled differently in the professional edition than in
					// other editions.
					if ( SgClApplication.Application.Edition==SgEdition.SgPro ) {
						lPath = "Reportes privados\\" + lPath;				
					} else {
						lPath = "Reportes guardados\\" + lPath;										
					}
					break;
				case SgAccessLevel.External:
					lPath = "Reportes ZENNORA\\" + lPath;				
					break;
				case SgAccessLevel.ExternalWrite:
					lPath = "Reportes\\" + lPath;				
					break;
			}
			if (lPath.Length > 0) {
				// The label and folder names are encoded together, then wrapped and followed by
				// the action separator.
				lPath = "<SPAN class=\"a\">" + WebUtility.HtmlEncode(lPath) + "</SPAN>" + FillActionSeparator();
			}
			return lPath;
		}

		protected override string SearchType {
			get {
				return SgSearchItemType.ReportBook.ToString();
			}
		}

		public override String ShowedName {
			get {
				return "Libro de reportes";
			}
		}
	}
}
