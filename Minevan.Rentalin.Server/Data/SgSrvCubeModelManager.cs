/*
 * Reconciles the stored cube records with the compressed cube files on disk when the manager is
 * created, and serves cube queries, search results, datamart lookups and folder paths. The
 * constructor makes three passes over the cube list, fetching it again before each one. A cube
 * keeps its built state only if its file at CubesDir\ID\Name.dxc opens with a password derived
 * from its ID and name and holds a matching .cub entry whose CRC becomes the stored CRC. Every
 * other cube is reset to an empty CRC, the Unbuilded state and a Created local state, and the
 * change is saved with UpdateModel.
 */
using System;
using System.IO;
using System.Data;
using System.Xml;
using System.Collections;

using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Server.App;

using ICSharpCode.SharpZipLib.Zip;

namespace Minevan.Rentalin.Server.Data
{
	/// <summary>
	/// Server-side manager for cube models stored in the "cube" table, with events that report when
	/// a cube is built or its info changes.
	/// </summary>
	public class SgSrvCubeModelManager : SgSrvModelManager, ISgCubeModelManager
	{
		public event DxModelUpdateEventHandler CubeBuilded;
		public event DxModelUpdateEventHandler CubeInfoModified;

		/// <summary>
		/// Raises CubeBuilded with the given arguments, and only when there are subscribers.
		/// </summary>
		public void OnCubeBuilded(DxModelUpdatedEventArgs aEvent)
		{
			if (CubeBuilded != null)
			{
				CubeBuilded(this, aEvent);
			}
		}

		/// <summary>
		/// Wraps the cube in arguments of type Default before raising CubeBuilded.
		/// </summary>
		public void OnCubeBuilded(SgCubeModel aCubeModel)
		{
			if (CubeBuilded != null)
			{
				CubeBuilded(this, new DxModelUpdatedEventArgs(aCubeModel,DxModelUpdateType.Default));
			}
		}

		public void OnCubeInfoModified(DxModelUpdatedEventArgs aEvent)
		{
			if (CubeInfoModified != null)
			{
				CubeInfoModified(this, aEvent);
			}
		}

		/// <summary>
		/// Wraps the cube in arguments of type CubeInfo, so subscribers can tell an info change
		/// from a build.
		/// </summary>
		public void OnCubeInfoModified(SgCubeModel aCubeModel)
		{
			if (CubeInfoModified != null)
			{
				CubeInfoModified(this, new DxModelUpdatedEventArgs(aCubeModel,DxModelUpdateType.CubeInfo));
			}
		}

        

		public SgSrvCubeModelManager() : base()
		{
			string cubesDir,filePath;
		    IList cubes = GetModels();
            // Root folder of the cube files, read from configuration, under which each cube has a
            // subfolder named by its ID.
            cubesDir = SgSrvApplication.Application.ConfigurationReader["CubesDir"] ;
			string crc;
			filePath = "";
            string cubePass;
            
		   //primero se actualizan si se puede los cubos que están listos pero que no tiene crc calculado.
			foreach (SgCubeModel cube in cubes)
			{
                // For example, CubesDir "C:\cubes", ID 7 and Name "Sales" give
                // "C:\cubes\7\Sales.dxc".
                filePath = String.Format("{0}\\{1}\\{2}.dxc", cubesDir, cube.ID, cube.Name);
					

				// The first pass only fills in a missing CRC for cubes marked Created whose file
				// exists.
				if(cube.Crc == "" && cube.CubeState==SgCubeState.Created && File.Exists(filePath))
				{
				    try
				    {
				        // The zip password is the ID followed by the name, e.g. "7Sales", passed
				        // through SgMD5Encrypter. The entry looked for has the file's name with
				        // .dxc replaced by .cub, e.g. "Sales.cub".
				        cubePass = cube.ID + cube.Name;
				        cubePass = SgMD5Encrypter.Encode(cubePass);
                        crc = GetCrcFromZip(filePath,
                                            Path.GetFileName(filePath.Replace(".dxc", ".cub")), cubePass);

				        cube.Crc = crc;
				    }
				    catch (Exception e)
				    {
				        SgSrvApplication.Application.Log.Write(this, "Cube CRC is \"\" and state is Created",DxLogLevel.warning);
				        SgSrvApplication.Application.Log.Write(this, "CubeFile is being used, we'll wait 10 seconds to retry", DxLogLevel.warning);
                        SgSrvApplication.Application.Log.Write(this, "Error:\n"+e, DxLogLevel.warning);
                        SgSrvApplication.Application.Log.Write(this, "File: "+ filePath, DxLogLevel.warning);
                        SgSrvApplication.Application.Log.Write(this, "ModelName: " + cube.Name, DxLogLevel.warning);
                        SgSrvApplication.Application.Log.Write(this, "ModelID: " + cube.ID, DxLogLevel.warning);
                        SgSrvApplication.Application.Log.Write(this, "ModelCode: " + cube.Code, DxLogLevel.warning);
				        // A null CRC marks the cube as unreadable, as does a null returned when no
				        // matching entry is found. Both cases lead to the reset below.
				        cube.Crc = null;
				    }

				    if (cube.Crc == null)
				    {
				        SgSrvApplication.Application.Log.Write(this, "CubeFile name didn't coincide. With the file inside the zip file.",
				                                               DxLogLevel.info);
                        SgSrvApplication.Application.Log.Write(this, "We will delete the file and update the model.",
				                                               DxLogLevel.info);
                        

                        try
                        {
                            File.Delete(filePath);
                        }
                        catch (Exception e)
                        {
                            SgSrvApplication.Application.Log.Write(this, "Error:\n" + e, DxLogLevel.warning);
                            SgSrvApplication.Application.Log.Write(this, "filePath: " + filePath, DxLogLevel.warning);
                        }

				        // The reset state that the later passes also use: no CRC, not built, local
				        // state Created. The file is deleted first, so the cube is not trusted
				        // again on the next start.
				        cube.Crc = "";
				        cube.CubeState = SgCubeState.Unbuilded;
				        cube.CubeLocalState = SgCubeState.Created;
				        UpdateModel(cube);
				    }
				    else
				    {
				        UpdateModel(cube);
				    }
				}
			}

            //Recalculamos los cubos y actualizamos su estado.
            cubes = GetModels();
            // The second pass checks every cube against its file. A Created cube with a readable
            // file gets its CRC refreshed. A cube with an unreadable file, or with no file at all,
            // is reset.
            foreach (SgCubeModel cube in cubes)
            {
                filePath = String.Format("{0}\\{1}\\{2}.dxc", cubesDir, cube.ID, cube.Name);

                if (File.Exists(filePath))
                {
                    if(cube.CubeState== SgCubeState.Created)
                    {
                        // Stays null when reading the zip throws or when no entry matches. Either
                        // way the file is deleted and the cube is reset.
                        string realCrc = null;
						
                        try
				        {
                            cubePass = cube.ID + cube.Name;
                            cubePass = SgMD5Encrypter.Encode(cubePass);
                            realCrc = GetCrcFromZip(filePath,
                                                    Path.GetFileName(filePath.Replace(".dxc", ".cub")), cubePass);
				        }
                        catch (Exception e)
                        {
                            SgSrvApplication.Application.Log.Write(this, "Cube state is Created, checking CRC", DxLogLevel.warning);
                            SgSrvApplication.Application.Log.Write(this, "CubeFile is being used, we'll wait 10 seconds to retry", DxLogLevel.warning);
                            SgSrvApplication.Application.Log.Write(this, "Error:\n" + e, DxLogLevel.warning);
                            SgSrvApplication.Application.Log.Write(this, "File: " + filePath, DxLogLevel.warning);
                            SgSrvApplication.Application.Log.Write(this, "ModelName: " + cube.Name, DxLogLevel.warning);
                            SgSrvApplication.Application.Log.Write(this, "ModelID: " + cube.ID, DxLogLevel.warning);
                            SgSrvApplication.Application.Log.Write(this, "ModelCode: " + cube.Code, DxLogLevel.warning);
                            cube.Crc = null;
                        }

                        if (realCrc == null)
                        {
                            SgSrvApplication.Application.Log.Write(this, "CubeFile name didn't coincide. With the file inside the zip file.",
                                                                   DxLogLevel.info);
                            SgSrvApplication.Application.Log.Write(this, "We will delete the file and update the model.",
                                                                   DxLogLevel.info);


                            try
                            {
                                File.Delete(filePath);
                            }
                            catch (Exception e)
                            {
                                SgSrvApplication.Application.Log.Write(this, "Error:\n" + e, DxLogLevel.warning);
                                SgSrvApplication.Application.Log.Write(this, "filePath: " + filePath, DxLogLevel.warning);
                            }
                            
                            cube.Crc = "";
                            cube.CubeState = SgCubeState.Unbuilded;
                            cube.CubeLocalState = SgCubeState.Created;
                            UpdateModel(cube);
                        }
                        else if (realCrc != cube.Crc)
                        {
                            // The model is saved only when the CRC read from the file differs from
                            // the stored one.
                            cube.Crc = realCrc;
						    UpdateModel(cube);
                        }
                    }
                    else
                    {
                        // A cube whose file exists but whose state is not Created is reset.
                        // UpdateModel runs only if one of the three fields differs from the reset
                        // values.
                        if (!cube.CubeState.Equals(SgCubeState.Unbuilded) || !cube.Crc.Equals("")||!cube.CubeLocalState.Equals(SgCubeState.Created))
                        {
						cube.Crc = "";
						cube.CubeState = SgCubeState.Unbuilded;
                           cube.CubeLocalState = SgCubeState.Created;
                        UpdateModel(cube);
					}
                }
                }
                else
                {
                    // With no file on disk, the cube is reset in the same way unless it already
                    // holds the reset values.
                    if (!cube.CubeState.Equals(SgCubeState.Unbuilded) || !cube.Crc.Equals("") || !cube.CubeLocalState.Equals(SgCubeState.Created))
                    {
                        cube.Crc = "";
                        cube.CubeState = SgCubeState.Unbuilded;
                    cube.CubeLocalState = SgCubeState.Created;
                        UpdateModel(cube);
                    }
                }
            }

		    //Recalculamos los cubos y actualizamos su estado.
            cubes = GetModels();
            // The third pass normalises states. A Created cube needs both a CRC and a file.
            // Unbuilded and Error cubes must have no CRC. A Deleted cube goes back to Unbuilded.
            // UpdateModel may run twice for one cube when the local state also has to change.
            foreach (SgCubeModel cube in cubes)
            {
                switch (cube.CubeState)
                {
					case SgCubeState.Created:
                        filePath = String.Format("{0}\\{1}\\{2}.dxc", cubesDir, cube.ID, cube.Name);

                        if (cube.Crc.Equals("") ||
                            !File.Exists(filePath))
				{
					cube.Crc = "";
							cube.CubeState = SgCubeState.Unbuilded;
					UpdateModel(cube);
				}
						
                        break;
                    case SgCubeState.Unbuilded:
						case SgCubeState.Error:
                        if (!cube.Crc.Equals(""))
                        {
                            cube.Crc = "";
                            UpdateModel(cube);
                        }

                        break;
                    case SgCubeState.Deleted:
                        cube.Crc = "";
					cube.CubeState = SgCubeState.Unbuilded;
					UpdateModel(cube);
						break;
                }

                // Every cube ends this pass with local state Created.
                SgCubeState cubeLocalState = cube.CubeLocalState;
                if (cubeLocalState != SgCubeState.Created)
                {
                    cube.CubeLocalState = SgCubeState.Created;
                        UpdateModel(cube);
                    }               
            }
		}

		public override String ModelManagerSerializableName { get { return "Cubes"; } } 
		/// <summary>
		/// Adds, for each cube in the base results, one Report result per report of that cube,
		/// keyed by the cube ID as a string.
		/// </summary>
		public override SgSearchResults SearchModels(SgSearchParameters aSearchParameters)
		{
			SgSearchResults searchResults = base.SearchModels(aSearchParameters);
			int i;
			int j;
			int cubeID;

			// The "mGetReports" parameter must hold a bool, because the cast fails otherwise. When
			// it is false, the base results are returned unchanged.
			if(!((bool)aSearchParameters.GetValue("mGetReports")))
				return searchResults;

			ArrayList cubeIDs = searchResults.GetModelIdsByModelKey((SgSearchItemType.Cube).ToString());
			IList reportIDs;
			for(i=0;i<cubeIDs.Count;i++)
			{
				reportIDs=
					SgSrvApplication.Application.SrvMainModel.ReportModelManager.GetReportIDsByCubeID((int)cubeIDs[i]);
				for(j=0;j<reportIDs.Count;j++)
				{
					cubeID = (int)cubeIDs[i];
					searchResults.AddResult(
						(SgSearchItemType.Report).ToString(),
						cubeID.ToString(),
						reportIDs[j]
						);
				}
			}

			return searchResults;
		}

        public override String ModelSerializableName { get { return "Cube"; } }
        public override String DbTableName { get { return "cube"; } }

        public override DxModel GetModelFromDataRow(DataRow aRow)
        {
            return new SgCubeModel(aRow);
        }

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgCubeModel(aElement, null);
		}

		/// <summary>
		/// Returns the cubes whose datamartid equals aID. The result is an empty list rather than
		/// null when the query yields no table or no rows.
		/// </summary>
		public virtual IList GetModelsByDataMartID(int aID)
		{
			ArrayList lModels= new ArrayList();

            // The table name is wrapped in the connector's enclosing character, and the integer ID
            // is appended directly to the text.
            string sql = "SELECT * FROM " +
                         SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar +
                         "cube" +
                         SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar +
                         " WHERE datamartid = " + aID;

			DataSet models = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(sql);
			if(models.Tables.Count==0) return lModels;
			int ind= 0;
			// When the query returns more than one table, the rows are read from the second one.
			if(models.Tables.Count>1) ind++;
			int n = models.Tables[ind].Rows.Count;
			if(n==0) return lModels;
			
			for(int i= 0; i<n; i++)
			{
				DataRow row = models.Tables[ind].Rows[i];	
				lModels.Add(GetModelFromDataRow(row));
			}
			return lModels;
		}

        /// <summary>
        /// Runs the same query as GetModelsByDataMartID, filtering on the datamart ID column, and
        /// has the same empty-list behaviour.
        /// </summary>
        public virtual IList GetModelsByDataSource(int aID)
		{
			ArrayList lModels= new ArrayList();

            string sql = "SELECT * FROM " +
                         SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar +
                         "cube" +
                         SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar +
                         " WHERE dataMartID = " + aID;
			DataSet models = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(sql);
			if(models.Tables.Count==0) return lModels;
			int ind= 0;
			if(models.Tables.Count>1) ind++;
			int n = models.Tables[ind].Rows.Count;
			if(n==0) return lModels;
			
			for(int i= 0; i<n; i++)
			{
				DataRow row = models.Tables[ind].Rows[i];	
				lModels.Add(GetModelFromDataRow(row));
			}
			return lModels;
		}

		#region Description

		public void SynchronizePhysicalCubes()
		{
			throw new InvalidOperationException();
		}
		#endregion 

		#region Description

		public bool ChangeCubeState(SgCubeModel aCubeModel)
		{
			throw new InvalidOperationException();
		}
		#endregion

		#region Private methods


        /// <summary>
        /// Returns the CRC of the first entry whose file name, ignoring any folders inside the zip,
        /// equals aCompressFileName. Returns null when no entry matches. Errors from opening or
        /// reading the file reach the caller, which catches them in the constructor.
        /// </summary>
        private string GetCrcFromZip(string aZipPath, string aCompressFileName, string aPassword)
        {
            string lZipPath = aZipPath;
            // ZipStrings.CodePage is a static SharpZipLib setting, so it applies to every zip read
            // in the process, not only this one.
            ZipStrings.CodePage = 850;
            using (var z = new ZipInputStream(File.OpenRead(lZipPath)))
            {
            z.Password = aPassword;
            ZipEntry zipEntry;

            while ((zipEntry = z.GetNextEntry()) != null)
            {

                if (Path.GetFileName(zipEntry.Name).Equals(aCompressFileName))
                {
                    // The CRC is written as at least eight uppercase hex digits, e.g. 255 gives
                    // "000000FF". This is the format compared with the stored Crc.
                    var Crc = zipEntry.Crc.ToString("X8");
                    z.Close();
                    return Crc;
                }
            }
            z.Close();
            return null;
            }
        }

		#endregion

		public override SgSearchItemType SearchItemType { get { return SgSearchItemType.Cube; } }
		/// <summary>
		/// Builds the path of folder names leading to the cube's datamart, ending with the
		/// datamart's name, not the cube's. Returns "" when the cube or its datamart is not found.
		/// </summary>
		public override string GetObjectPath(int aID)
		{
			string lPath = "";
            SgCubeModel lCube = (SgCubeModel)GetModelByID(aID);
			if(lCube==null)
			{
				SgSrvApplication.Application.Log.Write(this,"Null cube model founded with ID:" + aID,DxLogLevel.info);
				return lPath;
			}
			SgDataMartModel lModel = (SgDataMartModel) SgSrvMainModel.MainModel.DataMartModelManager.GetModelByID(lCube.DataMartID);
			if(lModel==null)
			{
				SgSrvApplication.Application.Log.Write(this,"Null datamart model founded with ID:" + lCube.DataMartID,DxLogLevel.info);
				return lPath;
			}
			lPath = lModel.Name;
			int ilFolderID = lModel.FolderID;
			// Walks up through parent folders until a ParentFolderID of 0. For example, datamart
			// "Sales" in folder "Q1", whose parent is "Finance" with parent 0, gives
			// "Finance\Q1\Sales".
			while(ilFolderID!=0)
			{
				SgFolderModel lFolder = (SgFolderModel)SgSrvMainModel.MainModel.FolderModelManager.GetModelByID(ilFolderID);
				if(lFolder!=null)
				{
					lPath = lFolder.Name + @"\" + lPath;
					if(lFolder.ParentFolderID==0)
					{
						break;
					}
					ilFolderID = lFolder.ParentFolderID;
					continue;
				}
				else
				{
					// A missing folder stops the walk and returns the path built so far.
					SgSrvApplication.Application.Log.Write(this,"Null folder model founded with ID:" + ilFolderID,DxLogLevel.warning);
					break;
				}
			}
			return lPath;
		}
    }
}
