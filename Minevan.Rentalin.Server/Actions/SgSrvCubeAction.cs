/*
 * Handles the server side of cube actions: deleting, registering and updating cubes, building the
 * physical cube file, packaging it as a password-protected zip and sending it to clients as a
 * block. Each handler casts aData to an XmlDocument, rebuilds an SgCubeModel from its root
 * element, works against the main model's managers and then reports the change through
 * UpdateManager. Related task and data-source changes go back through ActionController as separate
 * actions. Cube files sit under the CubesDir setting at {CubesDir}\{ID}\{Name}.cub, and the zipped
 * copy uses the .dxc extension. CreateZipCubeFile and GetCrcFromZip both use a zip password made
 * by passing the ID followed by the Name through SgMD5Encrypter.Encode. ExecuteNewLogicalPhysical
 * registers a cube and then builds it on a background call after a ten-second delay.
 */
namespace Minevan.Rentalin.Server.Actions
{
	using System;
	using System.IO;
	using System.Threading;
	using System.Text.RegularExpressions;
	using System.Collections;
	using System.Runtime.Remoting.Messaging;
	using System.Xml;

	using Minevan.Core.Db;
	using Minevan.Core.App;
	using Minevan.Core.Data;

	using Minevan.Rentalin.Common.Actions;
	using Minevan.Rentalin.Common.Data;
	using Minevan.Rentalin.Common.Tools;
	using Minevan.Rentalin.Server.App;
	using Minevan.Rentalin.Server.Data;
    using ICSharpCode.SharpZipLib.Zip;
    using Minevan.Rentalin.Server.ViewsCriptography;

    /// <summary>
	/// Clase <c>SgSrvCubeAction</c>
	/// </summary>
	/// <remarks>
	/// Job:  Este es la clase que se encarga de manejar todas las acciones del cubo
	/// Fecha creación: Miercoles 27 de Febrero del 2008
	/// Fecha última modificación: Miercoles 27 de Febrero del 2008
	/// </remarks>
	public class SgSrvCubeAction : SgCubeAction
	{

		//Constructor

		public SgSrvCubeAction(SgActionName aActionName)
			: base(aActionName){ }

		/// <summary>
		/// Método <c>ExecuteDelete</c>
		/// </summary>
		/// <param name="aSource">
		/// Objeto fuente que envía la acción.
		/// </param>
		/// <param name="aData">
		/// Datos que se envían en la acción
		/// </param>
		/// <returns>
		/// Al realizar la operación, retorna el objeto de tipo SgCubeModel que
		/// fué borrado.
		/// </returns>
		protected override object ExecuteDelete(object aSource, object aData) 
		{
			// aData must be an XmlDocument, or this cast throws InvalidCastException. Below, only
			// the parsed model's ID, DataMartID, DataSourceID and Name are used.
			XmlDocument lXmlDocument = (XmlDocument)aData;
			SgCubeModel lCubeModel = new SgCubeModel(lXmlDocument.DocumentElement, null);

			// Se comprueba que exista el modelo
			if (SgSrvMainModel.MainModel.CubeModelManager.GetModelByID(lCubeModel.ID) == null)
				return null;

            // If the data mart is not found, this is null and reading its ID inside the try
            // throws. That exception is logged as a warning, and the cube deletion goes on without
            // removing any tasks.
            SgDataMartModel lDataMartModel = (SgDataMartModel)(SgSrvMainModel.MainModel.DataMartModelManager.GetModelByID(lCubeModel.DataMartID));

            // Task cleanup is wrapped so that any failure while finding or deleting dependent
            // tasks is only logged and does not stop the rest of the deletion.
            try
		    {
                IList lTaskList = SgSrvMainModel.MainModel.TaskModelManager.GetModelsByDataMartID(lDataMartModel.ID);

                if (lTaskList.Count > 0)
                {
                    // Matching tasks are gathered first and deleted in a second loop, so the
                    // DELETE_TASK actions run only after the scan over lTaskList has finished.
                    ArrayList lCubeTaskToRemoveList = new ArrayList();

                    foreach (SgTaskModel lTaskModel in lTaskList)
                    {
                        // Only cube tasks have a CubeID, so the cast to SgCubeTaskModel is done
                        // only after this type check.
                        if (lTaskModel.Type.Equals(SgTaskType.Cube)) 
                        {
                            SgCubeTaskModel lCubeTaskModel = (SgCubeTaskModel)lTaskModel;

                            if (lCubeTaskModel.CubeID == lCubeModel.ID)
                            {
                                lCubeTaskToRemoveList.Add(lTaskModel);
                            }
                        }
                    }

                    foreach (SgTaskModel lTaskModel in lCubeTaskToRemoveList)
                    { 
                        // Each task is deleted through the action controller with its serialized
                        // XML, so the DELETE_TASK handler does its own storage removal and
                        // notification.
                        SgSrvApplication.Application.ActionController.ExecuteAction(aSource, SgActionName.DELETE_TASK, lTaskModel.Serialize().OuterXml);
                    }
                }
		    }
		    catch (Exception e)
		    {
                SgSrvApplication.Application.Log.Write(this, "Exception: " + e, DxLogLevel.WARN);
		    }

			// Se borra el Asociado en la Fuente de Datos de la DataMart
            SgDataSourceModel lDataSourceModel = (SgDataSourceModel)(SgSrvApplication.Application.SrvMainModel.DataSourceModelManager.GetModelByID(lCubeModel.DataSourceID));

            // This line serializes the data source for the log. If the lookup returned null it
            // throws here, before the data source, the cube model or any files are removed.
            SgSrvApplication.Application.Log.Write(this, lDataSourceModel.Serialize().OuterXml, DxLogLevel.INFO);

            // Se borra la fuente de datos asociada al cubo
            SgSrvApplication.Application.ActionController.ExecuteAction(aSource, SgActionName.DELETE_DATA_SOURCE, lDataSourceModel.Serialize().OuterXml);

            // The log entries before and after RemoveModel mark in the log whether the manager
            // call finished.
            SgSrvApplication.Application.Log.Write(this, "Before removing cube model from manager ID: " + lCubeModel.ID + " Name: " + lCubeModel.Name, DxLogLevel.INFO);

            //Borrar del repositorio maestro
            SgSrvApplication.Application.SrvMainModel.CubeModelManager.RemoveModel(lCubeModel.ID);

            SgSrvApplication.Application.Log.Write(this, "After removing cube model from manager ID: " + lCubeModel.ID + " Name: " + lCubeModel.Name, DxLogLevel.INFO);

            // Se borra el cubo físico
			string lCubesDir = string.Format("{0}\\{1}", SgSrvApplication.Application.ConfigurationReader["CubesDir"], lCubeModel.ID);

			// The whole directory {CubesDir}\{ID} is removed recursively, for example
			// {CubesDir}\42 for cube 42, including the .cub and .dxc files in it. A directory that
			// does not exist is skipped.
			if (Directory.Exists(lCubesDir))
				Directory.Delete(lCubesDir, true);

			// Clients are told about the deletion only after the tasks, data source, stored model
			// and files have been handled.
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.DELETE_CUBE, lCubeModel);

			// Returns the model parsed from the request, not the instance that was held by the
			// manager.
			return lCubeModel;
		}
		
		/// <summary>
		/// Método <c>ExecuteNew</c>
		/// </summary>
		/// <param name="aSource">
		/// Objeto fuente que envía la acción.
		/// </param>
		/// <param name="aData">
		/// Datos que se envían en la acción
		/// </param>
		/// <returns>
		/// Al realizar la operación, retorna el objeto de tipo SgCubeModel que
		/// fué creado.
		/// </returns>
		protected override object ExecuteNew(object aSource, object aData) 
		{
			// The request's model is parsed the same way as in ExecuteDelete; its ID is replaced
			// further down.
			XmlDocument lXmlDocument = (XmlDocument)aData;
            SgCubeModel lCubeModel = new SgCubeModel(lXmlDocument.DocumentElement, null);

            // Stays empty only until the try below assigns either the decrypted code or a fallback
            // code.
            string lDecryptedCode = "";

            try
            {
                // The stored Code is expected to decrypt to text whose prefix decides two things:
                // whether the cube is registered, and whether it is marked for building.
                lDecryptedCode = SgCryptographyTools.DecryptText(lCubeModel.Code);

            }
            catch (Exception)
            {
                // When decryption throws, a fallback code is built from the data mart's FolderID,
                // the DataMartID and the current file time, and it starts with the same fixed
                // prefix that the checks below accept. If the data mart is missing, this lookup
                // yields null, and reading FolderID throws out of the handler.
                SgDataMartModel lDataMart = (SgDataMartModel)SgMainModel.MainModel.DataMartModelManager.GetModelByID(lCubeModel.DataMartID);

                lDecryptedCode = "RENTALIN||" + lDataMart.FolderID + "||" + lCubeModel.DataMartID + "||" + DateTime.Now.ToFileTimeUtc() + "||contraseñaCubo";
            }
            
            // Codes that start with neither the fixed prefix nor "code" are registered. The
            // application Name is split on '.', and its first two parts are upper-cased, so a Name
            // of "abc.xyz.srv" gives "ABC" and "XYZ". A Name with no dot makes the second index
            // throw IndexOutOfRangeException.
            if(!lDecryptedCode.StartsWith("RENTALIN") && !lDecryptedCode.StartsWith("code"))
            {
                String[] lLicenseData = SgSrvApplication.Application.Name.Split('.');
                String lNOC = lLicenseData[0].ToUpper();
                String lSID = lLicenseData[1].ToUpper();
                // The serial passed to registration is the encoded raw Code, not the decrypted
                // text.
                String lNumSerie = SgMD5Encrypter.Encode(lCubeModel.Code);
                String lTime = DateTime.Now.ToFileTimeUtc().ToString();

                SgRegisterRentalin.RegisterCube(lNOC, lSID, lNumSerie, lTime, null);
            }

			SgDataMartModel lDataMartModel = (SgDataMartModel)(SgSrvApplication.Application.SrvMainModel.DataMartModelManager.GetModelByID(lCubeModel.DataMartID));

            // A new cube ID is taken from the "cube" table counter, and any ID sent in the request
            // is overwritten.
            int lNewId = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("cube");

			lCubeModel.ID = lNewId;

            // This test is stricter than the registration test above: it needs the prefix followed
            // by two bars, or exactly "code". A code such as "codeX" therefore skips registration
            // and also keeps the states that came in the XML instead of getting ToBuild/OK.
            if (lDecryptedCode.StartsWith("RENTALIN||") || lDecryptedCode.Equals("code"))
            {
                lCubeModel.CubeState = SgCubeState.ToBuild;
                lCubeModel.CubeLocalState = SgCubeState.OK;
            }

            string lCubesDir = SgSrvApplication.Application.ConfigurationReader["CubesDir"];
		    lCubesDir = lCubesDir + "\\" + lNewId;
            
            // Location is stored relative to CubesDir. For ID 42 and Name "Sales" it is
            // "\42\Sales.cub", and other handlers put the CubesDir value in front of it.
            string lFileName = string.Format("\\{0}\\{1}.cub", lNewId, lCubeModel.Name);

            // CreateDirectory does nothing if the directory already exists.
            Directory.CreateDirectory(lCubesDir);

            lCubeModel.Location = lFileName;

            // Se crea la fuente de datos asociada al cubo
			SgDataSourceModel lDataSource = new SgDataSourceModel(0);

            // lNewId is reused for the data-source ID from the "datasource" counter. The cube's
            // own ID has already been saved in lCubeModel.ID.
            lNewId = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("datasource");

            lDataSource.ID = lNewId;
            lDataSource.FolderID = 0;
            lCubeModel.DataSourceID = lNewId;

            // The cube is added to the manager only after DataSourceID is set, so the stored model
            // already points to the data source that NEW_DATA_SOURCE creates below.
            SgSrvApplication.Application.SrvMainModel.CubeModelManager.AddModel(lCubeModel);

			lDataSource.DbType = SgDataSourceDbType.Cube;
			lDataSource.DbDbms = SgDataSourceDbDbms.SgDataSource_DATABASE_MSOLAP;
			lDataSource.Name = lCubeModel.Name + "_DS";
			lDataSource.Description = "Fuente de datos del cubo: "+ lCubeModel.Name + " del Datamart: " + lDataMartModel.Name;
			lDataSource.DbName = "";
			lDataSource.DbCatalog = "";
			lDataSource.DbUserName = "";
			lDataSource.DbUserPassword = "";
			lDataSource.DbPassword = "";
			// DbIPAddress holds the relative cube file path rather than a network address. The
			// connection string below puts the same path after the [[CUBESDIR]] token, for example
			// "Data Source=[[CUBESDIR]]\42\Sales.cub;Initial Catalog=[SalesCube]".
			lDataSource.DbIPAddress = lFileName;
			lDataSource.DbPort = -1;
			lDataSource.CsCommandText = "";
			lDataSource.CsDataMember = lCubeModel.CubeName; 
			lDataSource.CsConnectionString = "Provider=MSOLAP;Location=;Data Source=[[CUBESDIR]]" + lDataSource.DbIPAddress + ";Initial Catalog=[" + lCubeModel.CubeName + "]";
			lDataSource.CsProvider = "MSOLAP.2";
			lDataSource.CsIsUseConnectionString = 0;
			lDataSource.CsIsWinAuth = 0;
			lDataSource.CreationDate = lCubeModel.CreationDate;
			lDataSource.CreationTime = lCubeModel.CreationTime;
			lDataSource.LastChangeDate = lCubeModel.LastChangeDate;
			lDataSource.LastChangeTime = lCubeModel.LastChangeTime;
			lDataSource.CreationUserID = lCubeModel.CreationUserID;
			// CubeID links the data source back to the cube, the reverse of the DataSourceID set
			// on the cube above.
			lDataSource.CubeID = lCubeModel.ID;

			// The data source is created through its own action, so that handler stores and
			// announces it. The NEW_CUBE update is queued after it.
			SgSrvApplication.Application.ActionController.ExecuteAction(aSource, SgActionName.NEW_DATA_SOURCE, lDataSource.Serialize().OuterXml);

			SgSrvApplication.Application.UpdateManager.Add(SgActionName.NEW_CUBE, lCubeModel);

			// Returns the model carrying its new cube ID, DataSourceID and Location.
			return lCubeModel;
		}
		
		/// <summary>
		/// Método <c>ExecuteProperties</c>
		/// </summary>
		/// <param name="aSource">
		/// Objeto fuente que envía la acción.
		/// </param>
		/// <param name="aData">
		/// Datos que se envían en la acción
		/// </param>
		/// <returns>
		/// Al realizar la operación, retorna el objeto de tipo SgCubeModel que
		/// fué actualizado.
		/// </returns>
		protected override object ExecuteProperties(object aSource, object aData) 
		{
			XmlDocument lXmlDocument = (XmlDocument)aData;
			SgCubeModel lCubeModel = new SgCubeModel(lXmlDocument.DocumentElement, null);

			// Se comprueba que exista el modelo
			if (SgSrvMainModel.MainModel.CubeModelManager.GetModelByID(lCubeModel.ID) == null)
				return null;

            // Decryption, the fallback and registration work exactly as in ExecuteNew. The prefix
            // test further down then picks one of two branches.
            string lDecryptedCode = "";

            try
            {
                lDecryptedCode = SgCryptographyTools.DecryptText(lCubeModel.Code);
            }
            catch (Exception)
            {
                // A missing data mart makes FolderID throw here, and the exception leaves the
                // handler.
                SgDataMartModel lDataMart = (SgDataMartModel)SgMainModel.MainModel.DataMartModelManager.GetModelByID(lCubeModel.DataMartID);

                lDecryptedCode = "RENTALIN||" + lDataMart.FolderID + "||" + lCubeModel.DataMartID + "||" + DateTime.Now.ToFileTimeUtc() + "||contraseñaCubo";
            }
            
            // The registration uses the same Name split as in ExecuteNew, so it has the same need
            // for at least one '.' in the application Name.
            if (!lDecryptedCode.StartsWith("RENTALIN") && !lDecryptedCode.StartsWith("code"))
            {
                String[] lLicenseData = SgSrvApplication.Application.Name.Split('.');
                String lNOC = lLicenseData[0].ToUpper();
                String lSID = lLicenseData[1].ToUpper();
                String lNumSerie = SgMD5Encrypter.Encode(lCubeModel.Code);
                String lTime = DateTime.Now.ToFileTimeUtc().ToString();

                SgRegisterRentalin.RegisterCube(lNOC, lSID, lNumSerie, lTime, null);
            }

            // For the accepted prefix or "code", the old zip is deleted and the cube is marked
            // ToBuild. In the other branch the existing zip is kept, and its entry CRC is stored
            // on the model.
            if (lDecryptedCode.StartsWith("RENTALIN||") || lDecryptedCode.Equals("code"))
            {
                // The path of the existing file comes from the stored model's Location, not from
                // the request's.
                SgCubeModel lQueryCubeModel = (SgCubeModel)(SgSrvMainModel.MainModel.CubeModelManager.GetModelByID(lCubeModel.ID));

                string lFileName = string.Format("{0}{1}", SgSrvApplication.Application.ConfigurationReader["CubesDir"], lQueryCubeModel.Location);
                // The whole path is lower-cased before ".cub" is swapped for ".dxc", so an
                // extension written ".CUB" is still replaced.
                lFileName = lFileName.ToLower().Replace(".cub", ".dxc");

                if (File.Exists(lFileName))
                {
                    // The delete is tried up to 10 times with a 10-second wait after each failure,
                    // so a locked file can hold this handler for about 100 seconds. After the
                    // tenth failure the loop ends and the old file stays.
                    int lCountDelete = 0;

                    while (lCountDelete < 10)
                    {
                        try
                        {
                            System.IO.File.Delete(lFileName);

                            break;
                        }
                        catch (Exception e)
                        {
                            lCountDelete++;

                            SgSrvApplication.Application.Log.Write(this, "The previous file couldn't be deleted\n" + lFileName + "\n" + e, DxLogLevel.WARN);
                            
                            SgSrvApplication.Application.Log.Write(this, "Waiting 10 seconds to retry" + e, DxLogLevel.WARN);

                            System.Threading.Thread.Sleep(10000);
                        }
                    }
                }

                // Location is rebuilt from the request's ID and Name, so a cube that has been
                // renamed now points at a file named after its new Name.
                lCubeModel.CubeState = SgCubeState.ToBuild;
                lCubeModel.Location = "\\" + lCubeModel.ID + "\\" + lCubeModel.Name + ".cub";

                // The change is stored first, and then OnCubeInfoModified is raised. The cast
                // requires CubeModelManager to be an SgSrvCubeModelManager and throws
                // InvalidCastException otherwise.
                SgSrvApplication.Application.SrvMainModel.CubeModelManager.UpdateModel(lCubeModel);
                ((SgSrvCubeModelManager)SgSrvMainModel.MainModel.CubeModelManager).OnCubeInfoModified(lCubeModel);

                // The existing data source is refreshed with the cube's name and new location. If
                // either lookup returns null, the assignments below throw.
                SgDataSourceModel lDataSource = (SgDataSourceModel)(SgSrvApplication.Application.SrvMainModel.DataSourceModelManager.GetModelByID(lCubeModel.DataSourceID));
                SgDataMartModel lDataMartModel = (SgDataMartModel)(SgSrvApplication.Application.SrvMainModel.DataMartModelManager.GetModelByID(lCubeModel.DataMartID));

                lDataSource.Name = lCubeModel.Name + "_DS";
                lDataSource.Description = "Fuente de datos del cubo: " + lCubeModel.Name + " del Datamart: " + lDataMartModel.Name;
                lDataSource.DbName = "";
                lDataSource.DbCatalog = "";
                lDataSource.DbUserName = "";
                lDataSource.DbUserPassword = "";
                lDataSource.DbPassword = "";
                lDataSource.DbIPAddress = lCubeModel.Location;
                lDataSource.DbPort = -1;
                lDataSource.CsCommandText = "";
                lDataSource.CsDataMember = lCubeModel.CubeName;
                // Uses the same connection-string layout as ExecuteNew, built from the updated
                // Location.
                lDataSource.CsConnectionString = "Provider=MSOLAP;Location=;Data Source=[[CUBESDIR]]" + lCubeModel.Location + ";Initial Catalog=[" + lCubeModel.CubeName + "]";
                lDataSource.CsProvider = "MSOLAP.2";
                lDataSource.CsIsUseConnectionString = 0;
                lDataSource.CsIsWinAuth = 0;
                lDataSource.LastChangeDate = lCubeModel.LastChangeDate;
                lDataSource.LastChangeTime = lCubeModel.LastChangeTime;

                // The data source update runs through UPDATE_DATA_SOURCE before clients receive
                // CUBE_PROPERTIES.
                SgSrvApplication.Application.ActionController.ExecuteAction(aSource, SgActionName.UPDATE_DATA_SOURCE, lDataSource.Serialize().OuterXml);

                SgSrvApplication.Application.UpdateManager.Add(SgActionName.CUBE_PROPERTIES, lCubeModel);
            }
            else
            {
                // Defaults to false. Any setting value that bool.Parse rejects, including null,
                // also leaves it false, because the exception is caught.
                bool lIsDataxbuilt = false;
                try
                {
                    string lAccesibilityToMinevan = SgSrvApplication.Application.ConfigurationReader["Minevan"];
                    // bool.Parse accepts "true" or "false" in any letter case, with surrounding
                    // whitespace.
                    lIsDataxbuilt = bool.Parse(lAccesibilityToMinevan);
                }
                catch (Exception)
                {
                   lIsDataxbuilt = false;
                }

                
                SgCubeModel lQueryCubeModel = (SgCubeModel)(SgSrvMainModel.MainModel.CubeModelManager.GetModelByID(lCubeModel.ID));
                // When the setting is false the cube is set to OK and no build is requested. When
                // it is true the cube is marked ToBuild. The log line shows which branch ran.
                if (!lIsDataxbuilt)
                {
                    lCubeModel.CubeState = SgCubeState.OK;
                    SgSrvApplication.Application.Log.Write(this, "NO ES MINEVAN " + lCubeModel.CubeState.ToString(), DxLogLevel.INFO);

                }
                else {
                    lCubeModel.CubeState = SgCubeState.ToBuild;
                    SgSrvApplication.Application.Log.Write(this, "ES MINEVAN " + lCubeModel.CubeState.ToString(), DxLogLevel.INFO);

                }
                
                // For a stored Location of "\42\Sales.cub", the zip is "{CubesDir}\42\Sales.dxc"
                // and the entry being looked for is "Sales.cub". Unlike the first branch, this
                // path is not lower-cased, so only a lower-case ".cub" is replaced.
                string lFileName = string.Format("{0}{1}", SgSrvApplication.Application.ConfigurationReader["CubesDir"], lQueryCubeModel.Location);
                string lFileNameToTest = System.IO.Path.GetFileName(lFileName);
                lFileName = lFileName.Replace(".cub", ".dxc");

                // The password is built the same way CreateZipCubeFile is given it: for ID 42 and
                // Name "Sales", the string "42Sales" is passed to SgMD5Encrypter.Encode.
                String lPassword = lCubeModel.ID + lCubeModel.Name;
                lPassword = SgMD5Encrypter.Encode(lPassword);

                // Crc becomes null when no entry name matches. A missing zip file makes
                // File.OpenRead throw, and the exception leaves the handler.
                lCubeModel.Crc = GetCrcFromZip(lFileName, lFileNameToTest, lPassword);
                lCubeModel.Location = "\\" + lCubeModel.ID + "\\" + lCubeModel.Name + ".cub";
                
                
                // This branch raises OnCubeBuilded with the model instead of OnCubeInfoModified,
                // after the update has been stored.
                SgSrvApplication.Application.SrvMainModel.CubeModelManager.UpdateModel(lCubeModel);
                ((SgSrvCubeModelManager)SgSrvMainModel.MainModel.CubeModelManager).OnCubeBuilded(lCubeModel);

                // The data source refresh is the same as in the first branch and uses the rebuilt
                // Location.
                SgDataSourceModel lDataSource = (SgDataSourceModel)(SgSrvApplication.Application.SrvMainModel.DataSourceModelManager.GetModelByID(lCubeModel.DataSourceID));
                SgDataMartModel lDataMartModel = (SgDataMartModel)(SgSrvApplication.Application.SrvMainModel.DataMartModelManager.GetModelByID(lCubeModel.DataMartID));

                lDataSource.Name = lCubeModel.Name + "_DS";
                lDataSource.Description = "Fuente de datos del cubo: " + lCubeModel.Name + " del Datamart: " + lDataMartModel.Name;
                lDataSource.DbName = "";
                lDataSource.DbCatalog = "";
                lDataSource.DbUserName = "";
                lDataSource.DbUserPassword = "";
                lDataSource.DbPassword = "";
                lDataSource.DbIPAddress = lCubeModel.Location;
                lDataSource.DbPort = -1;
                lDataSource.CsCommandText = "";
                lDataSource.CsDataMember = lCubeModel.CubeName;
                lDataSource.CsConnectionString = "Provider=MSOLAP;Location=;Data Source=[[CUBESDIR]]" + lCubeModel.Location + ";Initial Catalog=[" + lCubeModel.CubeName + "]";
                lDataSource.CsProvider = "MSOLAP.2";
                lDataSource.CsIsUseConnectionString = 0;
                lDataSource.CsIsWinAuth = 0;
                lDataSource.LastChangeDate = lCubeModel.LastChangeDate;
                lDataSource.LastChangeTime = lCubeModel.LastChangeTime;

                SgSrvApplication.Application.ActionController.ExecuteAction(aSource, SgActionName.UPDATE_DATA_SOURCE, lDataSource.Serialize().OuterXml);

                // Clients are notified only after the data source update action has run.
                SgSrvApplication.Application.UpdateManager.Add(SgActionName.CUBE_PROPERTIES, lCubeModel);
            }

			// Returns the request model with its updated state, Location and, in the second
			// branch, Crc. An unknown ID has already returned null before any of this ran.
			return lCubeModel;
		}

        /// <summary>
        /// Registers a new cube as ExecuteNew does, but with no code decryption or registration and
        /// always in ToBuild state. It then starts the physical build through BeginInvoke on a
        /// separate thread and returns without waiting for it.
        /// </summary>
        protected override object ExecuteNewLogicalPhysical(object aSource, object aData)
        {
            SgSrvApplication.Application.Log.Write(this, "Executing Logical Physical", DxLogLevel.INFO);

            XmlDocument lXmlDocument = (XmlDocument)aData;
            SgCubeModel lCubeModel = new SgCubeModel(lXmlDocument.DocumentElement, null);

            // ToBuild is carried into the serialized model handed to the build, and
            // ExecuteNewPhysical turns away only Error and OnCreation states.
            lCubeModel.CubeState = SgCubeState.ToBuild;

            // The data mart is used only for the data source Description. If it is null, that line
            // throws after the cube has already been added to the manager.
            SgDataMartModel lDataMartModel = (SgDataMartModel)(SgSrvApplication.Application.SrvMainModel.DataMartModelManager.GetModelByID(lCubeModel.DataMartID));

            // Cube and data-source IDs come from their table counters in the same order as in
            // ExecuteNew.
            int lNewId = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("cube");

            lCubeModel.ID = lNewId;

            string lCubesDir = SgSrvApplication.Application.ConfigurationReader["CubesDir"];
            lCubesDir = lCubesDir + "\\" + lNewId;
            
            // Gives the relative path "\{ID}\{Name}.cub", which the background build later joins
            // to CubesDir.
            string lFileName = string.Format("\\{0}\\{1}.cub", lNewId, lCubeModel.Name);

            Directory.CreateDirectory(lCubesDir);

            lCubeModel.Location = lFileName;
            
            // Se crea la fuente de datos asociada al cubo
            SgDataSourceModel lDataSource = new SgDataSourceModel(0);

            lNewId = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("datasource");

            lDataSource.ID = lNewId;
            lDataSource.FolderID = 0;
            lCubeModel.DataSourceID = lNewId;

            // The cube is stored before the data source action runs, and before the background
            // build reads it again from its serialized copy.
            SgSrvApplication.Application.SrvMainModel.CubeModelManager.AddModel(lCubeModel);

            lDataSource.DbType = SgDataSourceDbType.Cube;
            lDataSource.DbDbms = SgDataSourceDbDbms.SgDataSource_DATABASE_MSOLAP;
            lDataSource.Name = lCubeModel.Name + "_DS";
            lDataSource.Description = "Fuente de datos del cubo: " + lCubeModel.Name + " del Datamart: " + lDataMartModel.Name;
            lDataSource.DbName = "";
            lDataSource.DbCatalog = "";
            lDataSource.DbUserName = "";
            lDataSource.DbUserPassword = "";
            lDataSource.DbPassword = "";
            lDataSource.DbIPAddress = lFileName;
            lDataSource.DbPort = -1;
            lDataSource.CsCommandText = "";
            lDataSource.CsDataMember = lCubeModel.CubeName;
            // Uses the same connection-string layout as ExecuteNew, pointing at the relative cube
            // path.
            lDataSource.CsConnectionString = "Provider=MSOLAP;Location=;Data Source=[[CUBESDIR]]" + lDataSource.DbIPAddress + ";Initial Catalog=[" + lCubeModel.CubeName + "]";
            lDataSource.CsProvider = "MSOLAP.2";
            lDataSource.CsIsUseConnectionString = 0;
            lDataSource.CsIsWinAuth = 0;
            lDataSource.CreationDate = lCubeModel.CreationDate;
            lDataSource.CreationTime = lCubeModel.CreationTime;
            lDataSource.LastChangeDate = lCubeModel.LastChangeDate;
            lDataSource.LastChangeTime = lCubeModel.LastChangeTime;
            lDataSource.CreationUserID = lCubeModel.CreationUserID;
            lDataSource.CubeID = lCubeModel.ID;

            SgSrvApplication.Application.ActionController.ExecuteAction(aSource, SgActionName.NEW_DATA_SOURCE, lDataSource.Serialize().OuterXml);

            // NEW_CUBE is announced before the build starts, so clients see the cube in ToBuild
            // state first.
            SgSrvApplication.Application.UpdateManager.Add(SgActionName.NEW_CUBE, lCubeModel);

            SgSrvApplication.Application.Log.Write(this, "Finishing the execution of Logical Physical", DxLogLevel.INFO);

            SgSrvApplication.Application.Log.Write(this, "Before invoking the execution CubeCreatePhysical", DxLogLevel.INFO);

            // The delegate wraps StartCubeCreation. The model is serialized again here so that the
            // build receives the assigned IDs and Location.
            CreateCubePhysicalExecute lDelegate = new CreateCubePhysicalExecute(this.StartCubeCreation);
            // FinishCubeCreation is the completion callback and its body is empty. The build's
            // return value, and any exception it throws, are therefore never collected through
            // EndInvoke.
            AsyncResult lAsync = (AsyncResult)lDelegate.BeginInvoke(aSource, lCubeModel.Serialize(), new AsyncCallback(this.FinishCubeCreation), null);
            
            SgSrvApplication.Application.Log.Write(this, "After invoking the execution CubeCreatePhysical", DxLogLevel.INFO);

            // Returns right away while the build is still waiting or running.
            return lCubeModel;
        }

        /// <summary>
        /// Runs on the asynchronous call's thread. It sleeps 10 seconds and then runs
        /// ExecuteNewPhysical with the same source and serialized model, returning its result to
        /// the asynchronous call.
        /// </summary>
        private Object StartCubeCreation(object aSource, object aData)
        {
            Thread.Sleep(10000);

            return this.ExecuteNewPhysical(aSource, aData);
        }

        /// <summary>
        /// Completion callback passed to BeginInvoke; it receives the IAsyncResult and does nothing
        /// with it.
        /// </summary>
        private void FinishCubeCreation(IAsyncResult result)
        {
        }
        
        /// <summary>
        /// Builds the cube file. It substitutes views for dim_ tables in the stored SELECT, has the
        /// OLAP provider write the cube to a temp file while the connection opens, then copies it
        /// into place, zips it, records the update time and CRC, deletes the unzipped file, sends
        /// the zip to clients and drops the views.
        /// </summary>
        protected override object ExecuteNewPhysical(object aSource, object aData)
        {
            XmlDocument lXmlDocument = (XmlDocument)aData;
            SgCubeModel lCubeModel = new SgCubeModel(lXmlDocument.DocumentElement, null);

            // The state checked here comes from the XML passed in, not from the stored model. A
            // cube in Error or already OnCreation is turned away with null.
            if (lCubeModel.CubeState.Equals(SgCubeState.Error))
            {
                return null;
            }

            if (lCubeModel.CubeState.Equals(SgCubeState.OnCreation))
            {
                return null;
            }

            // OnCreation is only set on this copy here. It is stored and announced later, just
            // before the connection is opened.
            lCubeModel.CubeState = SgCubeState.OnCreation;

            SgDataMartModel lDataMartModel = (SgDataMartModel)(SgSrvApplication.Application.SrvMainModel.DataMartModelManager.GetModelByID(lCubeModel.DataMartID));
            // The repository is the data mart's target repository. A missing data mart makes
            // TargetRepositoryID throw before anything else is done.
            object lRepositoryModelObj = SgSrvApplication.Application.SrvMainModel.RepositoryModelManager.GetModelByID(lDataMartModel.TargetRepositoryID);

            SgRepositoryModel lRepositoryModel = (SgRepositoryModel)lRepositoryModelObj;

            // A connector is created only for Postgres repositories. For any other type it stays
            // null, and the view step below throws inside its try, is logged, and is skipped.
            IDxDbConnector lDbConnector = null;

            if (lRepositoryModel.Type == SgDataSourceDbDbms.Postgres)
            {
                lDbConnector = new DxPostgreSqlDbConnector(lRepositoryModel.Server, int.Parse(lRepositoryModel.Port), lRepositoryModel.DbName, lRepositoryModel.UserName, lRepositoryModel.UserPassword, lRepositoryModel.Timeout, true);
            }
            // Holds every dim_ table name found in the SELECT, and the matching "_view" names are
            // dropped at the end of the build.
            ArrayList lViewListToDelete = new ArrayList();
            // rawPreviousSelect keeps the original SELECT. It is put back on the model at both
            // error exits and before the final save, so the stored statement never keeps the view
            // names.
            String rawPreviousSelect = lCubeModel.SelectFromStatement;


            try
            {
                // A fixed helper view is created at the start of this step and dropped at its end,
                // within the same try.
                lDbConnector.ExecuteNonQuery("CREATE OR REPLACE VIEW dim_calificacion_view2 AS SELECT encode(decrypt(nombre, 'llave'::bytea, 'bf-cbc'::text), 'escape'::text) AS nombre FROM  dim_calificacion; ", false);


                // To find table names, the lower-cased SELECT has the substrings select, from and
                // where turned into commas and is then split on commas, newlines and spaces. For
                // example, "select r.n from dim_region r, fact f" gives tokens that include
                // "dim_region".
                String selectFrom = lCubeModel.SelectFromStatement.ToLower();
                selectFrom = selectFrom.Replace("select", ",");
                selectFrom = selectFrom.Replace("from", ",");
                selectFrom = selectFrom.Replace("where", ",");


                char[] delimiterChars = { ',', '\n', ' ' };

                string[] words = selectFrom .Split(delimiterChars);

                foreach (String word in words)
                {

                    // Words starting with "dim_" after trimming are kept once each. The names are
                    // lower-case because the text was lower-cased first.
                    if(word.Trim().StartsWith("dim_") && !lViewListToDelete.Contains(word)){
                        lViewListToDelete.Add(word);
                    }
                    
                }

                foreach(String oldTable in lViewListToDelete){

                    // Dim returns either a statement to run for that table or the value "NOT".
                    // With "NOT" nothing is run, and the table name stays unchanged in the SELECT.
                    String viewQuery  = SgSrvViewsCriptograhy.Dim(oldTable);

                    if (!viewQuery.Equals("NOT")){
                        lDbConnector.ExecuteNonQuery(viewQuery, false);
                        // The word-boundary pattern replaces only whole occurrences, so
                        // "dim_region" becomes "dim_region_view" while "dim_region_old" is left
                        // alone. The match is case-sensitive against the original-case SELECT, so
                        // only lower-case occurrences are changed.
                        lCubeModel.SelectFromStatement = Regex.Replace(lCubeModel.SelectFromStatement, @"\b" + Regex.Escape(oldTable) + @"\b", oldTable + "_view");
                    }
                }

                lDbConnector.ExecuteNonQuery("DROP VIEW dim_calificacion_view2", false);
               
            }
            catch (Exception)
            {
                // Any failure in this step is logged, and the build goes on with whatever
                // substitutions were already made.
                SgSrvApplication.Application.Log.Write(this, "No decrypt", DxLogLevel.WARN);
            }

            //Importar datos
            string lConnectionString = null;
            string lCubePath = null;
            string lPhysicalCubeElementsXML = null;
            string lInsertIntoXML = null;

            ADODB.Connection lAdoConnection = null;
            
            // Define el Provider que se usa para conectarse al cubo de Analysis Services
            string lConnectionProvider = "MSOLAP.2";

            // Full final path, for example "{CubesDir}\42\Sales.cub". The provider first writes
            // the cube to the temp copy at "{CubesDir}\42\temp\Sales.cub".
            string lFilename = string.Format("{0}{1}", SgSrvApplication.Application.ConfigurationReader["CubesDir"], lCubeModel.Location);

            string lFileNameToTest = System.IO.Path.GetFileName(lFilename);

            string lCubeDirectory = System.IO.Path.GetDirectoryName(lFilename);

            if (!Directory.Exists(lCubeDirectory)) 
            {
                Directory.CreateDirectory(lCubeDirectory);
            }

            string lLocationUrlTemp = lCubeDirectory + "\\temp\\" + lFileNameToTest;
            
            int lCountDelete = 0;
            
            // A leftover temp file is deleted with up to 10 attempts, 5 seconds apart. After the
            // tenth failure the counter check breaks out of the loop even though the file is still
            // there.
            while (System.IO.File.Exists(lLocationUrlTemp))
            {
                try
                {
                    if (lCountDelete == 10)
                        break;

                    System.IO.File.Delete(lLocationUrlTemp);
                    break;
                }
                catch (Exception e)
                {
                    SgSrvApplication.Application.Log.Write(this, "File in used:\n" + e, DxLogLevel.WARN);

                    Thread.Sleep(5000);

                    lCountDelete++;
                }
            }
            
            // The temp folder is created only after the leftover file check, because the file
            // check does not need the folder to exist.
            if (!Directory.Exists(lCubeDirectory + "\\temp"))
            {
                Directory.CreateDirectory(lCubeDirectory + "\\temp");
            }

            // LOCATION names the temp file the provider writes. SOURCE_DSN quotes the repository's
            // ADO connection string, which the provider reads data from.
            lCubePath = "LOCATION=" + lLocationUrlTemp;
			lConnectionString = "SOURCE_DSN=\"" + SgSrvApplication.Application.SrvMainModel.RepositoryModelManager.GetADOConnectionString(lRepositoryModel.ID) + "\"";
            // The CREATE CUBE body is wrapped in parentheses, and <cubename> is filled in below.
            lPhysicalCubeElementsXML = "CREATECUBE=CREATE CUBE <cubename>\n";
			lPhysicalCubeElementsXML = lPhysicalCubeElementsXML + "  (\n";
         

            // A trailing comma on the body is removed by deleting its last comma, so "DIMENSION
            // a,\n MEASURE m," becomes "DIMENSION a,\n MEASURE m". Because the test trims
            // whitespace, LastIndexOf still finds that same final comma.
            if (lCubeModel.CreateCubeStatement.Trim().EndsWith(","))
            {
                
                string trim = lCubeModel.CreateCubeStatement.Remove(lCubeModel.CreateCubeStatement.LastIndexOf(","), 1);
                
                lPhysicalCubeElementsXML = lPhysicalCubeElementsXML + trim + "\n";
            
            }else{
                lPhysicalCubeElementsXML = lPhysicalCubeElementsXML + lCubeModel.CreateCubeStatement + "\n";
            }

			lPhysicalCubeElementsXML = lPhysicalCubeElementsXML + "  )\n";

			// In CREATE CUBE the name is trimmed and its spaces become underscores, so " Sales
			// Cube " gives "Sales_Cube". An empty "<>" placeholder is filled the same way.
			lPhysicalCubeElementsXML = lPhysicalCubeElementsXML.Replace("<cubename>", lCubeModel.CubeName.Trim().Replace(" ", "_"));
			lPhysicalCubeElementsXML = lPhysicalCubeElementsXML.Replace("<>", lCubeModel.CubeName.Trim().Replace(" ", "_"));
		
			lInsertIntoXML = "INSERTINTO=INSERT INTO <cubename>\n";
			lInsertIntoXML = lInsertIntoXML + "  ( \n";

            // This decision reuses the CREATE CUBE test. The INSERT INTO list then loses its own
            // last comma only if it has one, and is used unchanged when it has none.
            if (lCubeModel.CreateCubeStatement.Trim().EndsWith(","))
            {
                int lLastComma = lCubeModel.InsertIntoStatement.LastIndexOf(",");
                string trim = lLastComma >= 0 ? lCubeModel.InsertIntoStatement.Remove(lLastComma, 1) : lCubeModel.InsertIntoStatement;

				lInsertIntoXML = lInsertIntoXML + trim + "\n";

            }else{
                lInsertIntoXML = lInsertIntoXML + lCubeModel.InsertIntoStatement + "\n";
            }
			lInsertIntoXML = lInsertIntoXML + "  ) \n";
           
            // INSERT INTO names the cube in brackets with its spaces kept, for example "[Sales
            // Cube]", unlike the underscored name in CREATE CUBE.
            lInsertIntoXML = lInsertIntoXML.Replace("<cubename>", "[" + lCubeModel.CubeName.Trim() + "]" );
			lInsertIntoXML = lInsertIntoXML.Replace("<>", "[" + lCubeModel.CubeName.Trim() + "]");


			// OPTIONS PASSTHROUGH is followed by the SELECT, which now names the "_view" views
			// wherever a substitution was made.
			lInsertIntoXML = lInsertIntoXML + "OPTIONS PASSTHROUGH " + lCubeModel.SelectFromStatement;
          
            // The parts are joined with ";\n" in this order: LOCATION, SOURCE_DSN, CREATECUBE,
            // INSERTINTO.
            lConnectionString = lCubePath + ";\n" + lConnectionString + ";\n" + lPhysicalCubeElementsXML + ";\n" + lInsertIntoXML;

			lAdoConnection = new ADODB.ConnectionClass();

			lAdoConnection.ConnectionString = lConnectionString;
			// The provider is set as a property here. It is not written inside the connection
			// string.
			lAdoConnection.Provider = lConnectionProvider;

            SgSrvApplication.Application.Log.Write(this, "Connection String for the Creation of the CUBE", DxLogLevel.INFO);
            // The log leaves out the SOURCE_DSN part, so the repository connection string is not
            // written to the log.
            SgSrvApplication.Application.Log.Write(this, lCubePath + ";\n" + lPhysicalCubeElementsXML + ";\n" + lInsertIntoXML, DxLogLevel.INFO);

            // The OnCreation state is stored and announced before the build starts, so a second
            // request for the same cube sees OnCreation and is turned away.
            SgSrvApplication.Application.SrvMainModel.CubeModelManager.UpdateModel(lCubeModel);
            SgSrvApplication.Application.UpdateManager.Add(SgActionName.CUBE_CREATE_PHYSICAL_STARTED, lCubeModel);

			try
			{
                // Opening the connection with the CREATECUBE and INSERTINTO settings is the step
                // that builds the cube file. On failure the model gets Error state and the
                // original SELECT, is stored and announced, and the exception is thrown again to
                // the caller.
                lAdoConnection.Open(lConnectionString, "", "", 0);
			}
			catch (Exception e)
			{
                SgSrvApplication.Application.Log.Write(this, "Exception:\n" + e, DxLogLevel.WARN);

				lCubeModel.CubeState = SgCubeState.Error;
                lCubeModel.SelectFromStatement = rawPreviousSelect;
				SgSrvApplication.Application.SrvMainModel.CubeModelManager.UpdateModel(lCubeModel);
                SgSrvApplication.Application.UpdateManager.Add(SgActionName.CUBE_CREATE_PHYSICAL_STARTED, lCubeModel);

				throw e;
			}
			 
			// The connection is closed right after Open because it is only needed for building the
			// file.
			lAdoConnection.Close();

			// OnCubeBuilded is raised as an Add update. A failure here is handled in the same way
			// as a failed Open.
			try
			{
				((SgSrvCubeModelManager)(SgSrvApplication.Application.SrvMainModel.CubeModelManager)).OnCubeBuilded(new DxModelUpdatedEventArgs(lCubeModel, DxModelUpdateType.Add));
			}
			catch (Exception e)
			{
                SgSrvApplication.Application.Log.Write(this, "Exception:\n" + e, DxLogLevel.WARN);

				lCubeModel.CubeState = SgCubeState.Error;
                lCubeModel.SelectFromStatement = rawPreviousSelect;
				SgSrvApplication.Application.SrvMainModel.CubeModelManager.UpdateModel(lCubeModel);
                SgSrvApplication.Application.UpdateManager.Add(SgActionName.CUBE_CREATE_PHYSICAL_STARTED, lCubeModel);

				throw e;
			}

            // Se borra el archivo de cubo original generado

            lCountDelete = 0;

            // Any existing final .cub is deleted, with up to 10 attempts 10 seconds apart.
            // File.Delete does not throw when the file does not exist, so a first build passes on
            // the first attempt.
            while (true)
            {
                try
                {

                    if (lCountDelete == 10)
                        break;

                    System.IO.File.Delete(lFilename);
                    break;
                }
                catch (Exception e)
                {
                    lCountDelete++;

                    SgSrvApplication.Application.Log.Write(this, "Exception:\n" + e, DxLogLevel.WARN);

                    SgSrvApplication.Application.Log.Write(this, "The outdated cube file couldn't be removed because is being used by another process, we will wait for 10 seconds to retry", DxLogLevel.WARN);

                    Thread.Sleep(10000);
                }
            }

            // File.Copy does not overwrite. If all ten deletions failed it throws IOException,
            // which leaves this method with the model still stored as OnCreation.
            System.IO.File.Copy(lLocationUrlTemp, lFilename);

            string lCubesDir = SgSrvApplication.Application.ConfigurationReader["CubesDir"];
            
            // Rebuilds the final .cub path from ID and Name. This matches lFilename when Location
            // has the "\{ID}\{Name}.cub" form.
            string lSecondLocation = string.Format("{0}\\{1}\\{2}.cub", lCubesDir, lCubeModel.ID, lCubeModel.Name);

            String lPassword = lCubeModel.ID + lCubeModel.Name;
            lPassword = SgMD5Encrypter.Encode(lPassword);
            lCountDelete = 0;

            // Zipping is tried up to 10 times. Each failure stores and announces Error, but a
            // later success goes on to the OK state set below. After ten failures the loop ends,
            // and the CRC read below opens whatever .dxc is there.
            while (true)
            {
                try
                {
                    if (lCountDelete == 10)
                        break;

                    CreateZipCubeFile(lCubesDir, lCubeModel.ID, lCubeModel.Name, lPassword);

                    break;
                }
                catch (Exception e)
                {
                    lCountDelete++;

                    SgSrvApplication.Application.Log.Write(this, "Exception:\n" + e, DxLogLevel.WARN);

                    lCubeModel.CubeState = SgCubeState.Error;
                    SgSrvApplication.Application.SrvMainModel.CubeModelManager.UpdateModel(lCubeModel);
                    SgSrvApplication.Application.UpdateManager.Add(SgActionName.CUBE_CREATE_PHYSICAL_STARTED, lCubeModel);

                    SgSrvApplication.Application.Log.Write(this, "The zip file couldn't be created because is being used by another process, it will wait for 10 seconds to retry", DxLogLevel.WARN);

                    System.Threading.Thread.Sleep(10000);
                }
            }

            // Guardar la fecha y hora en el cubo

            DateTime lCreationDate = DateTime.Now;

            // The update date and time go into Parameters as the integer forms from
            // SgDateTimeTools. Existing entries are overwritten and missing ones are added, so the
            // keys stay unique.
            if (lCubeModel.Parameters.ContainsKey("Fecha de actualizacion"))
            {
                lCubeModel.Parameters["Fecha de actualizacion"] = SgDateTimeTools.ToIntDate(lCreationDate).ToString();
            }
            else
            {
                lCubeModel.Parameters.Add("Fecha de actualizacion", SgDateTimeTools.ToIntDate(lCreationDate).ToString());
            }

            if (lCubeModel.Parameters.ContainsKey("Hora de actualizacion"))
            {
                lCubeModel.Parameters["Hora de actualizacion"] = SgDateTimeTools.ToIntTime(lCreationDate).ToString();
            }
            else
            {
                lCubeModel.Parameters.Add("Hora de actualizacion", SgDateTimeTools.ToIntTime(lCreationDate).ToString());
            }

            lCubeModel.CubeState = SgCubeState.OK;

            // For "{CubesDir}\42\Sales.cub" this gives the zip "{CubesDir}\42\Sales.dxc", and the
            // entry looked for is "Sales.cub".
            string lFilenameZip = lSecondLocation.Replace(".cub", ".dxc");

            String lFileNameToTestZip = System.IO.Path.GetFileName(lSecondLocation);

            String lPasswordZip = lCubeModel.ID + lCubeModel.Name;
            lPasswordZip = SgMD5Encrypter.Encode(lPasswordZip);

            lCubeModel.Crc = GetCrcFromZip(lFilenameZip, lFileNameToTestZip, lPasswordZip);
            // The original SELECT is put back before the final save, so the stored model never
            // keeps the "_view" names.
            lCubeModel.SelectFromStatement = rawPreviousSelect;
            SgSrvApplication.Application.SrvMainModel.CubeModelManager.UpdateModel(lCubeModel);
            // CUBE_PROPERTIES and then CUBE_CREATE_PHYSICAL_STARTED are queued, both carrying the
            // model now in OK state.
            SgSrvApplication.Application.UpdateManager.Add(SgActionName.CUBE_PROPERTIES, lCubeModel);
            SgSrvApplication.Application.UpdateManager.Add(SgActionName.CUBE_CREATE_PHYSICAL_STARTED, lCubeModel);

            // Se borra el archivo de cubo original generado para mantener un orden administrativo en el server

            lCountDelete = 0;

            // The unzipped .cub is removed once the zip exists, with the same 10-attempt,
            // 10-second loop. The temp copy is left until the next build clears it.
            while (true)
            {
                try
                {
                    if (lCountDelete == 10)
                        break;

                    System.IO.File.Delete(lSecondLocation);
                    break;
                }
                catch (Exception e)
                {
                    lCountDelete++;

                    SgSrvApplication.Application.Log.Write(this, "Exception:\n" + e, DxLogLevel.WARN);

                    SgSrvApplication.Application.Log.Write(this, "The cube file couldn't be removed because is being used by another process, we will wait for 5 seconds to retry", DxLogLevel.WARN);

                    Thread.Sleep(10000);
                }
            }
            
            // A source of 0 parses to 0 in ExecuteGetPhysicalCube, so the new zip goes out by the
            // default route, the global update manager.
            ExecuteGetPhysicalCube(0, lCubeModel.Serialize());
            
            try
            {
                // Each collected table's "_view" is dropped. The first failing DROP, or a null
                // connector, ends the loop and is only logged, so any later views stay.
                foreach (String table in lViewListToDelete)
                {
                    lDbConnector.ExecuteNonQuery("DROP VIEW " + table + "_view", false);
                }
            }
            catch (Exception)
            {
                SgSrvApplication.Application.Log.Write(this, "Drop view null", DxLogLevel.WARN);
            }
            
            // Returns the built model in OK state, with its Crc and restored SELECT.
            return lCubeModel;
        }

        /// <summary>
        /// Works out the path of the unzipped .cub from ID and Name, without checking whether the
        /// file exists.
        /// </summary>
        protected override object ExecuteGetPhysicalInformation(object aSource, object aData)
        {
            XmlDocument lXmlDocument = (XmlDocument)aData;
            SgCubeModel lCubeModel = new SgCubeModel(lXmlDocument.DocumentElement, null);

            string lCubesDir = SgSrvApplication.Application.ConfigurationReader["CubesDir"];
			string lCubeLocated = string.Format("{0}\\{1}\\{2}.cub", lCubesDir, lCubeModel.ID, lCubeModel.Name);

            return new SgPhysicalCubeInfoModel(lCubeModel.ID, lCubeLocated);
        }

        /// <summary>
        /// Sends a cube to clients as a block. It uses the existing .dxc, or zips the .cub first,
        /// then queues the block either for everyone or for the one session named by aSource.
        /// </summary>
        protected override object ExecuteGetPhysicalCube(object aSource, object aData)
        {
            XmlDocument lXmlDocument = (XmlDocument)aData;
            SgCubeModel lCubeModel = new SgCubeModel(lXmlDocument.DocumentElement, null);

            SgDataBufferModel lDataBuffer = new SgDataBufferModel((int)DateTime.Now.Ticks);

            string lCubesDir = SgSrvApplication.Application.ConfigurationReader["CubesDir"];
            string lCubeLocated = string.Format("{0}\\{1}\\{2}.cub", lCubesDir, lCubeModel.ID, lCubeModel.Name);

            String lPassword = lCubeModel.ID + lCubeModel.Name;
            lPassword = SgMD5Encrypter.Encode(lPassword);

            // An existing zip is preferred. If there is none, CreateZipCubeFile needs the .cub to
            // be present and throws when it is not.
            if (System.IO.File.Exists(lCubeLocated.Replace(".cub", ".dxc")))
            {
                lCubeLocated = lCubeLocated.Replace(".cub", ".dxc");
            }
            else
            {
                lCubeLocated = this.CreateZipCubeFile(lCubesDir, lCubeModel.ID, lCubeModel.Name, lPassword);
            }
          
			// The block is built from the local zip path, the model's relative Location and the
			// file name "{Name}.cub". Its Description carries the cube ID as text.
			SgBlockInfoModel lBlockInfo = SgBlockInfoModel.CreateInstance(lCubeLocated, lCubeModel.Location, lCubeModel.Name + ".cub", lCubeModel);
			lBlockInfo.Description = lCubeModel.ID.ToString();

			// Se agrega el Bloque a la lista de espera de actualizaciones en el
			// hilo de actualización
			bool lIsDefault = true;
			// A source of 0, or a source whose text is not an integer, keeps lIsDefault true, so
			// the block is broadcast. A parse failure is only logged.
			int lClientIden = 0;

			try
			{
				lClientIden = int.Parse(aSource.ToString());

				if (lClientIden != 0)
					lIsDefault = false;
			}
			catch (Exception e)
			{	
                SgSrvApplication.Application.Log.Write(this, "Exception:\n" + e, DxLogLevel.WARN);
			}

			if (lIsDefault)
			{
				// Default route: the block is registered with the global update manager and a
				// SEND_BLOCK update is queued there.
				SgSrvApplication.Application.UpdateManager.AddBlock(lBlockInfo);
				SgSrvApplication.Application.UpdateManager.Add(SgActionName.SEND_BLOCK, lBlockInfo);
			}
			else
			{
				// This unboxes aSource as int, so the per-session route expects the source to be a
				// boxed int holding the session ID.
				SgSessionModel lSessionModel = (SgSessionModel)SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModelByID(((int)aSource));

				// A known session gets the block in its own list and its own queued update. An
				// unknown session ID falls back to the global broadcast.
				if (lSessionModel != null)
				{
					lSessionModel.AddIntoBlockList(lBlockInfo);
					lSessionModel.EnqueueUpdate(SgActionName.SEND_BLOCK, lBlockInfo);
				}
				else
				{
					SgSrvApplication.Application.UpdateManager.AddBlock(lBlockInfo);
					SgSrvApplication.Application.UpdateManager.Add(SgActionName.SEND_BLOCK, lBlockInfo);
				}
			}

            return lBlockInfo;
        }

        /// <summary>
        /// Zips {aCubePath}\{aCubeID}\{aCubeName}.cub into a .dxc beside it, with one
        /// password-protected entry named "{aCubeName}.cub", and returns the zip path. File.Create
        /// overwrites any existing zip.
        /// </summary>
        private string CreateZipCubeFile(string aCubePath, int aCubeID, string aCubeName, String aPassword)
        {
			string lCubesDir = string.Format("{0}\\{1}", aCubePath, aCubeID);
			string lFileName = string.Format("{0}.cub", aCubeName);
			string lZipFileName = string.Format("{0}\\{1}", lCubesDir, lFileName).Replace(".cub", ".dxc");

            // ZipStrings.CodePage is a static setting, so this affects how entry names are encoded
            // for every zip operation in the process. GetCrcFromZip sets the same value.
            ZipStrings.CodePage = 850;
            ZipOutputStream lZipStream = new ZipOutputStream(File.Create(lZipFileName));

            lZipStream.SetLevel(9); // 0 - store only to 9 - means best compression

            FileInfo lFileToCompress = new FileInfo(lCubesDir + "\\" + lFileName);

            ZipEntry lCompressedFile = new ZipEntry(lFileToCompress.Name);
        
            // The password is set before the entry is opened, so this entry is written encrypted
            // with it.
            lZipStream.Password = aPassword;

            lZipStream.PutNextEntry(lCompressedFile);

            byte[] lBuffer = new byte[4096];

            // The file is copied in 4096-byte chunks. The last pass writes zero bytes when Read
            // returns 0, which adds nothing to the entry.
            using (FileStream lSourceFile = File.OpenRead(lCubesDir + "\\" + lFileName))
            {
                int lBytesRead = 0;

                do
                {
                    lBytesRead = lSourceFile.Read(lBuffer, 0, lBuffer.Length);
                    lZipStream.Write(lBuffer, 0, lBytesRead);

                } while (lBytesRead > 0);

            }

            // Finish writes the end of the archive, and Close then closes the underlying file
            // stream.
            lZipStream.Finish();
            lZipStream.Close();

            return lZipFileName;
        }

		/// <summary>
		/// Método <c>ExecuteChangeState</c>
		/// </summary>
		/// <param name="aSource">
		/// Objeto fuente que envía la acción.
		/// </param>
		/// <param name="aData">
		/// Datos que se envían en la acción
		/// </param>
		/// <returns>
		/// Retorna null.
		/// </returns>
		protected override object ExecuteChangeState(object aSource, object aData) 
		{
			// Changing a cube's state has no server-side effect, and the handler returns null to
			// its caller.
			return null;
		}		

		/// <summary>
		/// Método <c>ExecuteChangeLocalState</c>
		/// </summary>
		/// <param name="aSource">
		/// Objeto fuente que envía la acción.
		/// </param>
		/// <param name="aData">
		/// Datos que se envían en la acción
		/// </param>
		/// <returns>
		/// Retorna null.
		/// </returns>
		protected override object ExecuteChangeLocalState(object aSource, object aData) 
		{
			// Changing the local state has no server-side effect either, and this returns null as
			// well.
			return null;
		}

		/// <summary>
		/// Método <c>ExecuteShowDownloadWindow</c>
		/// </summary>
		/// <param name="aSource">
		/// Objeto fuente que envía la acción.
		/// </param>
		/// <param name="aData">
		/// Datos que se envían en la acción
		/// </param>
		/// <returns>
		/// No retorna; solo se soporta en el cliente.
		/// </returns>
		protected override object ExecuteShowDownloadWindow(object aSource, object aData) 
		{
			// This action exists only on the client. Sending it to the server throws
			// NotSupportedException.
			throw new NotSupportedException("Just at the client");
		}

        /// <summary>
        /// Opens the zip with the given password and scans its entries, comparing the file-name
        /// part of each entry name with aCompressFileName using a case-sensitive Equals. It returns
        /// the first match's CRC as eight upper-case hex digits (a CRC of 48879 gives "0000BEEF"),
        /// or null if no entry matches.
        /// </summary>
        private String GetCrcFromZip(String aZipPath, String aCompressFileName, String aPassword)
        {

            String lArchivoZip = aZipPath;

            ZipStrings.CodePage = 850;

            using (ZipInputStream lZipStream = new ZipInputStream(File.OpenRead(lArchivoZip)))
            {

            // Logs the zip path and whether the stream can be read, before any entries are
            // scanned.
            SgSrvApplication.Application.Log.Write(this, "filename_ " + lArchivoZip + " ZipInputStream s " + lZipStream.CanRead, DxLogLevel.INFO);

            lZipStream.Password = aPassword;
            ZipEntry lArchivoCompression;

            while ((lArchivoCompression = lZipStream.GetNextEntry()) != null)
            {
                if (Path.GetFileName(lArchivoCompression.Name).Equals(aCompressFileName))
                {
                    SgSrvApplication.Application.Log.Write(this, "aCompressFileName "+ aCompressFileName+" ENCONTRADO", DxLogLevel.INFO);

                    String lCrc32 = lArchivoCompression.Crc.ToString("X8");
                    // The early return stops at the first matching entry. The using block disposes
                    // the stream again after this Close.
                    lZipStream.Close();
                    return lCrc32;
                }
            }

            lZipStream.Close();

            return null;
            }
        }

        /// <summary>
        /// Stores property changes without rebuilding anything. The zip is never deleted and
        /// ToBuild is never set. There is no existence check, so an unknown ID leaves
        /// lQueryCubeModel null, and reading its Location throws.
        /// </summary>
        protected override object ExecuteCubePropertiesNoRecreate(object aSource, object aData)
        {
            XmlDocument lXmlDocument = (XmlDocument)aData;
            SgCubeModel lCubeModel = new SgCubeModel(lXmlDocument.DocumentElement, null);

            string lDecryptedCode = "";
            
            try
            {
                // Decryption, the fallback and registration match ExecuteProperties, including the
                // need for a '.' in the application Name.
                lDecryptedCode = SgCryptographyTools.DecryptText(lCubeModel.Code);
            }catch(Exception) {
                
                SgDataMartModel lDataMart = (SgDataMartModel)SgMainModel.MainModel.DataMartModelManager.GetModelByID(lCubeModel.DataMartID);
            
                lDecryptedCode = "RENTALIN||" + lDataMart.FolderID + "||" + lCubeModel.DataMartID + "||" + DateTime.Now.ToFileTimeUtc()  + "||contraseñaCubo";

            }

            if (!lDecryptedCode.StartsWith("RENTALIN") && !lDecryptedCode.StartsWith("code"))
            {
                String[] lLicenseData = SgSrvApplication.Application.Name.Split('.');
                String lNOC = lLicenseData[0].ToUpper();
                String lSID = lLicenseData[1].ToUpper();
                String lNumSerie = SgMD5Encrypter.Encode(lCubeModel.Code);
                String lTime = DateTime.Now.ToFileTimeUtc().ToString();

                SgRegisterRentalin.RegisterCube(lNOC, lSID, lNumSerie, lTime, null);
            }
            
            // For the accepted prefix or "code", only the rebuilt Location is stored, and the
            // request's state is kept. The data source is not refreshed in either branch.
            if (lDecryptedCode.StartsWith("RENTALIN||") || lDecryptedCode.Equals("code"))
            {   
                SgCubeModel lQueryCubeModel = (SgCubeModel)(SgSrvMainModel.MainModel.CubeModelManager.GetModelByID(lCubeModel.ID));

                string lFileName = string.Format("{0}{1}", SgSrvApplication.Application.ConfigurationReader["CubesDir"], lQueryCubeModel.Location);
                lFileName = lFileName.ToLower().Replace(".cub", ".dxc");

                lCubeModel.Location = "\\" + lCubeModel.ID + "\\" + lCubeModel.Name + ".cub";
                SgSrvApplication.Application.SrvMainModel.CubeModelManager.UpdateModel(lCubeModel);
                SgSrvApplication.Application.UpdateManager.Add(SgActionName.CUBE_PROPERTIES, lCubeModel);
            }else{
                SgCubeModel lQueryCubeModel = (SgCubeModel)(SgSrvMainModel.MainModel.CubeModelManager.GetModelByID(lCubeModel.ID));
                // Otherwise the cube is set to OK and its zip entry CRC is stored, as in
                // ExecuteProperties' second branch.
                lCubeModel.CubeState = SgCubeState.OK;
                string lFileName = string.Format("{0}{1}", SgSrvApplication.Application.ConfigurationReader["CubesDir"], lQueryCubeModel.Location);
                string lFileNameToTest = System.IO.Path.GetFileName(lFileName);
                lFileName = lFileName.Replace(".cub", ".dxc");
                String lPassword = lCubeModel.ID + lCubeModel.Name;
                lPassword = SgMD5Encrypter.Encode(lPassword);

                // A missing zip makes File.OpenRead throw. No matching entry gives a null Crc.
                lCubeModel.Crc = GetCrcFromZip(lFileName, lFileNameToTest, lPassword);
                lCubeModel.Location = "\\" + lCubeModel.ID + "\\" + lCubeModel.Name + ".cub";
                SgSrvApplication.Application.SrvMainModel.CubeModelManager.UpdateModel(lCubeModel);
                SgSrvApplication.Application.UpdateManager.Add(SgActionName.CUBE_PROPERTIES, lCubeModel);
            }
            
            return lCubeModel;
        }

        /// <summary>
        /// Sets the cube to OK, stores its zip entry CRC and rebuilt Location, and refreshes the
        /// data source. It does no code decryption or registration.
        /// </summary>
        protected override object ExecuteCreateCodes(object aSource, object aData)
        {
            XmlDocument lXmlDocument = (XmlDocument)aData;
            SgCubeModel lCubeModel = new SgCubeModel(lXmlDocument.DocumentElement, null);

            // The stored model supplies the current Location. An unknown ID makes the next reads
            // throw NullReferenceException.
            SgCubeModel lQueryCubeModel = (SgCubeModel)(SgSrvMainModel.MainModel.CubeModelManager.GetModelByID(lCubeModel.ID));
            lCubeModel.CubeState = SgCubeState.OK;
            string lFileName = string.Format("{0}{1}", SgSrvApplication.Application.ConfigurationReader["CubesDir"], lQueryCubeModel.Location);
            string lFileNameToTest = System.IO.Path.GetFileName(lFileName);
            lFileName = lFileName.Replace(".cub", ".dxc");
            String lPassword = lCubeModel.ID + lCubeModel.Name;
            lPassword = SgMD5Encrypter.Encode(lPassword);

            lCubeModel.Crc = GetCrcFromZip(lFileName, lFileNameToTest, lPassword);
            lCubeModel.Location = "\\" + lCubeModel.ID + "\\" + lCubeModel.Name + ".cub";
            SgSrvApplication.Application.SrvMainModel.CubeModelManager.UpdateModel(lCubeModel);

            SgDataSourceModel lDataSource = (SgDataSourceModel)(SgSrvApplication.Application.SrvMainModel.DataSourceModelManager.GetModelByID(lCubeModel.DataSourceID));
            SgDataMartModel lDataMartModel = (SgDataMartModel)(SgSrvApplication.Application.SrvMainModel.DataMartModelManager.GetModelByID(lCubeModel.DataMartID));

            lDataSource.Name = lCubeModel.Name + "_DS";
            lDataSource.Description = "Fuente de datos del cubo: " + lCubeModel.Name + " del Datamart: " + lDataMartModel.Name;
            lDataSource.DbName = "";
            lDataSource.DbCatalog = "";
            lDataSource.DbUserName = "";
            lDataSource.DbUserPassword = "";
            lDataSource.DbPassword = "";
            lDataSource.DbIPAddress = lCubeModel.Location;
            lDataSource.DbPort = -1;
            lDataSource.CsCommandText = "";
            lDataSource.CsDataMember = lCubeModel.CubeName;
            // Here Initial Catalog is written without brackets, for example "Initial Catalog=Sales
            // Cube", unlike the bracketed form in the other handlers.
            lDataSource.CsConnectionString = "Provider=MSOLAP;Location=;Data Source=[[CUBESDIR]]" + lCubeModel.Location + ";Initial Catalog=" + lCubeModel.CubeName + "";
            lDataSource.CsProvider = "MSOLAP.2";
            lDataSource.CsIsUseConnectionString = 0;
            lDataSource.CsIsWinAuth = 0;
            lDataSource.LastChangeDate = lCubeModel.LastChangeDate;
            lDataSource.LastChangeTime = lCubeModel.LastChangeTime;

            // The data source update runs before clients receive CUBE_PROPERTIES, the same order
            // as in ExecuteProperties.
            SgSrvApplication.Application.ActionController.ExecuteAction(aSource, SgActionName.UPDATE_DATA_SOURCE, lDataSource.Serialize().OuterXml);

            SgSrvApplication.Application.UpdateManager.Add(SgActionName.CUBE_PROPERTIES, lCubeModel);

            return lCubeModel;
        }

        /// <summary>
        /// Checks a cube's code. The request XML is parsed as a folder model, and its ID is used as
        /// the cube ID.
        /// </summary>
        protected override object ExecuteCubeVerify(object aSource, object aData)
        {
            XmlDocument lXmlDocument = (XmlDocument)aData;
            SgFolderModel lFolderModel = new SgFolderModel(lXmlDocument.DocumentElement, null);

            int lCubeID = lFolderModel.ID;
            SgCubeModel lCubeModel = (SgCubeModel)(SgSrvApplication.Application.SrvMainModel.CubeModelManager.GetModelByID(lCubeID));

            string lDecryptedCode = "";
            try
            {
                // If decryption throws, including when the ID is unknown and lCubeModel is null,
                // the fallback prefix is used and the method returns true.
                lDecryptedCode = SgCryptographyTools.DecryptText(lCubeModel.Code);
            }
            catch (Exception)
            {
                lDecryptedCode = "RENTALIN||";
            }

            // Only codes outside the accepted prefixes are checked externally, using the first two
            // upper-cased parts of the application Name and the encoded raw Code. Every other code
            // returns true.
            if (!lDecryptedCode.StartsWith("RENTALIN") && !lDecryptedCode.StartsWith("code"))
            {
                String[] lLicenseData = SgSrvApplication.Application.Name.Split('.');
               
                return  SgRegisterRentalin.CheckCube(lLicenseData[0].ToUpper(), lLicenseData[1].ToUpper(), SgMD5Encrypter.Encode(lCubeModel.Code));
            }
            return true;
        }

        /// <summary>
        /// Has the same signature as StartCubeCreation, so ExecuteNewLogicalPhysical can run that
        /// method through BeginInvoke.
        /// </summary>
        public delegate object CreateCubePhysicalExecute(Object aSource, Object aData);
	}
}
