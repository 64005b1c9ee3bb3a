/*
 * Client-side counterpart of SgMainModelCopy, with the same manager wiring and loading logic as
 * SgClMainModel. Its GetInstance returns an SgClMainModel rather than a copy. GetEmptyMainModel,
 * by contrast, returns a new SgClMainModelCopy whose managers are created by InitManagers.
 */
using System;
using System.Xml;
using System.Windows.Forms;

using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.Data {
	/// <summary>
	/// Summary description for SgClMainModelCopy.
	/// </summary>
	public class SgClMainModelCopy: SgMainModelCopy {

		public SgClMainModelCopy() {
		}

		public SgClMainModelCopy(XmlElement aElement): base(aElement) {
		}

        /// <summary>
        /// Public, unlike the protected override in SgClMainModel, so
        /// SgClMainModel.GetEmptyMainModel can call it on a new instance. It creates the same
        /// client managers as SgClMainModel.InitManagers except the update-files manager.
        /// </summary>
        public override void InitManagers()
        {
			mDataMartModelManager = new SgClDataMartModelManager();
			mDataSourceModelManager = new SgClDataSourceModelManager();
			mFolderModelManager = new SgClFolderModelManager();
			mReportBookModelManager = new SgClReportBookModelManager();
			mReportModelManager = new SgClReportModelManager();
			mUserModelManager = new SgClUserModelManager();
            // UR
			mUserRoleModelManager = new SgClUserRoleModelManager();
            mJobModelManager = new SgClJobModelManager();
            mTaskModelManager = new SgClTaskModelManager();
            mCubeModelManager = new SgClCubeModelManager();
            mRepositoryModelManager = new SgClRepositoryModelManager();
            mToolModelManager = new SgClToolModelManager();
            mToolProjectModelManager = new SgClToolProjectModelManager();
            mToolProjectFileModelManager = new SgClToolProjectFileModelManager();
            mToolFileModelManager = new SgClToolFileModelManager();
            mToolProjectFileModificationModelManager = new SgClToolProjectFileModificationModelManager();
            
            mUserRolePermissionModelManager = new SgClUserRolePermissionModelManager();
			mUserRolePermissionGroupModelManager = new SgClUserRolePermissionGroupModelManager();
			mPermissionModelManager = new SgClPermissionModelManager();
		}

		public override string DbTableName {
			get { return "MainModel"; }
		}

		public static new SgClMainModel GetInstance() {
			// Offline mode is chosen only when the WorkingOffline setting is exactly "True", and
			// the flag is stored on the application before any loading starts.
			bool bOffline = (SgClApplication.Application.ConfigurationReader["WorkingOffline"] == "True");
			SgClApplication.Application.WorkingOffline = bOffline;
			if (bOffline) {
				XmlDocument lDoc = new XmlDocument();
				lDoc.Load(
					SgClApplication.Application.ConfigurationReader["DataPath"] + "\\MinevanRentalin.xml");
				return new SgClMainModel(lDoc.DocumentElement);
			}
			XmlDocument lXmlDoc = null;
			SgClApplication lApp = SgClApplication.Application;
			try {
				// A failed server request of any exception type shows a Yes/No prompt. Yes marks
				// the application offline and loads DataPath\MinevanRentalin.xml; No rethrows.
				lXmlDoc = lApp.CommunicationManager.ExecuteAction(SgActionName.GetMainModel, null, false);
			}
			catch (Exception e) {
				DialogResult lResult;
				lResult = MessageBox.Show("Parece no tener conexión con el servidor.\nVerifique que el servidor se encuentra ejecutándose.\nVerifique sus datos de conexión.\n¿Desea trabajar fuera de linea?",
					"Conexión", 
					MessageBoxButtons.YesNo,MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				if (lResult==DialogResult.Yes) {
					SgClApplication.Application.WorkingOffline = true;
					XmlDocument lDoc = new XmlDocument();
					lDoc.Load(
						SgClApplication.Application.ConfigurationReader["DataPath"] + "\\MinevanRentalin.xml");
					return new SgClMainModel(lDoc.DocumentElement);
				}
				else {
					throw e;
				}
			}

			// Reached only when the server call returned; the model is built from the root element
			// of the returned document.
			return new SgClMainModel(lXmlDoc.DocumentElement);
		}



		/// <summary>
		/// Creates another empty copy with new client managers; nothing from the instance it is
		/// called on is read.
		/// </summary>
		public SgClMainModelCopy GetEmptyMainModel()
		{
			SgClMainModelCopy lEmptyMainModel = new SgClMainModelCopy();
			lEmptyMainModel.InitManagers();
			return lEmptyMainModel;
		}
	}
}
