/*
 * Keeps the client's list of cube models and brings the cube files on disk in line with it.
 * SynchronizePhysicalCubes walks every model and looks for a .dxc zip under the configured
 * CubesDir. For a READY cube it compares the CRC of the .cub entry inside that zip with the
 * model's Crc. When the file is missing or the CRCs differ, it opens the download window on the UI
 * thread once and asks the communication manager to fetch the cube. The ChangeCube* methods update
 * the server and local states on the stored instances in mModelHashTable and raise the matching
 * events. The remaining members filter models, build display paths from the folder tree and supply
 * labels for the base manager.
 */
using System;
using System.Xml;
using System.Collections;
using System.Net;
using Minevan.Core.Data;
using Minevan.Core.App;
using Minevan.Rentalin.Common;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Forms;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Minevan.Rentalin.Client.Data
{
	/// <summary>
	/// Summary description for SgClCubeModelManager.
	/// </summary>
	public class SgClCubeModelManager : SgClModelManager, ISgCubeModelManager
	{
		#region Members where server notification arrives
		/// <summary>
		/// Backing delegate for ModelStateChanged, raised by ChangeCubeState through
		/// OnModelStateChanged.
		/// </summary>
		private DxModelUpdateEventHandler mModelStateChangedEvent;
		/// <summary>
		/// Backing delegate for ModelLocalStateChanged; both ChangeCubeLocalStateTo* methods invoke
		/// it directly rather than through OnModelLocalStateChanged.
		/// </summary>
		private DxModelUpdateEventHandler mModelLocalStateChangedEvent;
		/// <summary>
		/// Event triggered when the state of the Model has changed
		/// </summary>
		public event DxModelUpdateEventHandler ModelStateChanged
		{
			add
			{
				mModelStateChangedEvent+=value;
			}
			remove
			{
				mModelStateChangedEvent-=value;
			}
		}
		/// <summary>
		/// Event triggered when the local state of the Model has changed
		/// </summary>
		public event DxModelUpdateEventHandler ModelLocalStateChanged
		{
			add
			{
				mModelLocalStateChangedEvent+=value;
			}
			remove
			{
				mModelLocalStateChangedEvent-=value;
			}
		}
		#endregion
		#region Members where events are raised
		/// <summary>
		/// Method used to trigger the OnModelSateChanged Method
		/// raised trhough notification.
		/// </summary>
		/// <param name="aEvent">event argument with the model changed</param>
		public virtual void OnModelStateChanged(DxModelUpdatedEventArgs aEvent)
		{
			// The delegate field is null while no handler is subscribed, so raising is skipped
			// then.
			if (mModelStateChangedEvent != null)
				mModelStateChangedEvent.Invoke (this, aEvent);
		}
		/// <summary>
		/// Method used to trigger the OnModelLocalStateChanged Method
		/// raised trhough notification.
		/// </summary>
		/// <param name="aEvent">event argument with the model changed</param>
		public virtual void OnModelLocalStateChanged(DxModelUpdatedEventArgs aEvent)
		{
			if (mModelLocalStateChangedEvent != null)
				mModelLocalStateChangedEvent.Invoke (this, aEvent);
		}
		#endregion


		#region Constructors and Destructor
		/// <summary>
		/// Constructor
		/// </summary>
		public SgClCubeModelManager() : base()
		{

		}
		#endregion
		#region Methods
		/// <summary>
		/// Scans GetModels and casts each entry to SgCubeModel, then returns a new list of the
		/// cubes whose DataSourceID equals aID; the list is empty when none match.
		/// </summary>
		public IList GetModelsByDataSource(int aID)
		{
			ArrayList returnedModels = new ArrayList();
			IList models = GetModels();
			SgCubeModel model;
			for(int i=0;i<models.Count;i++)
			{
				model = (SgCubeModel)(models[i]);
				if(model.DataSourceID == aID)
				{
					returnedModels.Add(model);
				}
			}
			return returnedModels;
		}

		/// <summary>
		/// Same scan as GetModelsByDataSource, but matches on DataMartID.
		/// </summary>
		public IList GetModelsByDataMartID(int aID)
		{
			ArrayList returnedModels = new ArrayList();
			IList models = GetModels();
			SgCubeModel model;
			for(int i=0;i<models.Count;i++)
			{
				model = (SgCubeModel)(models[i]);
				if(model.DataMartID == aID)
				{
					returnedModels.Add(model);
				}
			}
			return returnedModels;
		}

		public void SynchronizePhysicalCubes()
		{
			SgClApplication.Application.Log.Write(this, "SynchronizePhysicalCubes:IN", DxLogLevel.INFORMATION);
			try
			{
				// firstDownload opens the download window at most once per call, for whichever
				// cube first needs a download.
				bool firstDownload = false;
				IList cubeModels;
				cubeModels = GetModels();
				string cubeDir;
				cubeDir = SgClApplication.Application.ConfigurationReader["CubesDir"];
				bool showWindow = false;
				SgClApplication.Application.Log.Write(this, "" + cubeModels.Count + " cubes in list", DxLogLevel.INFORMATION);
				foreach(SgCubeModel model in cubeModels)
				{
					SgClApplication.Application.Log.Write(this, "Cube ID: " + model.ID, DxLogLevel.INFORMATION);
					SgClApplication.Application.Log.Write(this, "Cube Name: " + model.Name, DxLogLevel.INFORMATION);
					string cubeFinalPath;
					// With ID 7, Name Sales and CubesDir C:\Cubes, this gives
					// C:\Cubes\7\Sales.cub, so fileName is Sales.cub (the entry looked for inside
					// the zip) and emptyCubePath is C:\Cubes\7\Sales.dxc (the file actually
					// checked on disk).
					cubeFinalPath = String.Format("{0}\\{1}\\{2}.cub", cubeDir, model.ID, model.Name);
					string fileName = Path.GetFileName(cubeFinalPath);
					string emptyCubePath = cubeFinalPath.Replace(".cub",".dxc");
					bool changed = false;
					SgClApplication.Application.Log.Write(this, "Cube path to check: " + emptyCubePath, DxLogLevel.INFORMATION);
					//First we check if the file exists
					if(File.Exists(emptyCubePath) == false)
					{
						SgClApplication.Application.Log.Write(this, "Cube file doesn't exist", DxLogLevel.INFORMATION);
						// A missing file counts as a change only for a READY cube; cubes in any
						// other state are left alone on this pass.
						if(model.CubeState.Equals(SgCubeState.READY))
						{
							changed = true;
							if(!firstDownload)
							{
								CreateCubeDownloadWindow();
								firstDownload = true;
							}
						}
					}
					else
					{
						SgClApplication.Application.Log.Write(this, "Cube file exists", DxLogLevel.INFORMATION);
						//We don't need to check if the cube state is building,updating or error
						switch(model.CubeState)
						{
							case SgCubeState.BUILDING:
							case SgCubeState.ERROR:
							case SgCubeState.UPDATING:
								break;
							case SgCubeState.READY:
								//If the file exists we get the crc from the zip and compare it to the
								// one given in xml to see if they are the same and in the correct state
								// for downloading it
								string password = model.ID.ToString() + model.Name;
								// The zip password is SgMD5Encrypter's encoding of the ID followed
								// by the Name, so ID 7 with Name Sales encodes "7Sales".
								password = SgMD5Encrypter.Encode(password);
								string crc;
								crc = GetCrcFromZip(emptyCubePath,fileName,password);
								// A null CRC means the zip could not be read or holds no entry
								// named fileName; it is treated as a change, the same as a
								// mismatch.
								if(crc!=null)
								{
									// String.Equals compares ordinally and case-sensitively, so
									// model.Crc must be in the same eight-digit uppercase hex form
									// that GetCrcFromZip produces.
									if(!crc.Equals(model.Crc))
									{
										changed = true;
										if(!firstDownload)
										{
											CreateCubeDownloadWindow();
											firstDownload = true;
										}
									}
								}
								else
								{
									changed = true;
									if(!firstDownload)
									{
										CreateCubeDownloadWindow();
										firstDownload = true;
									}
								}
								break;
						}
					}
					SgClApplication.Application.Log.Write(this, "Finishing cube: " + model.Name + " ID: " + model.ID , DxLogLevel.INFORMATION);
					if(changed)
					{
						showWindow = true;
						if(!firstDownload)
						{
							CreateCubeDownloadWindow();
							firstDownload = true;
						}
						SgClApplication.Application.Log.Write(this, "Get physical cube: " + model.Name + " ID: " + model.ID , DxLogLevel.INFORMATION);
						// Each download request is preceded by a 200 ms pause on the calling
						// thread.
						Thread.Sleep(200);
						// The fetch itself is left to the communication manager's
						// GET_PHYSICAL_CUBE_ACTION, called with the model and false.
						SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.GET_PHYSICAL_CUBE_ACTION,model,false);
					}
				}
				if(showWindow && !firstDownload)
				{
					CreateCubeDownloadWindow();
					firstDownload = true;
				}
			}
			catch(Exception e)
			{
				// Any exception ends the loop, so cubes after the failing one are not checked on
				// this call; the error is logged and not rethrown.
				SgClApplication.Application.Log.Write(this,"Error on cubes synchronization:\n" + e,DxLogLevel.ERROR);
			}
			SgClApplication.Application.Log.Write(this, "SynchronizePhysicalCubes:OUT", DxLogLevel.INFORMATION);
		}

		/// <summary>
		/// Ensures the window is set up on the UI thread: from any other thread it marshals through
		/// MainForm.Invoke, which blocks until ProcessCreateCubeDownloadWindow has run.
		/// </summary>
		protected void CreateCubeDownloadWindow()
		{
			if(SgClApplication.Application.MainForm.InvokeRequired == true)
			{
				SgClApplication.Application.MainForm.Invoke(new CreateCubeDownloadWindowInvoker(ProcessCreateCubeDownloadWindow));
			}
			else
			{
				ProcessCreateCubeDownloadWindow();
			}
		}

		/// <summary>
		/// Makes CubeDownloadForm an owned form of MainForm and starts its monitoring; it touches
		/// forms, so it must run on the UI thread, which CreateCubeDownloadWindow arranges.
		/// </summary>
		protected void ProcessCreateCubeDownloadWindow()
		{
			SgClApplication.Application.MainForm.AddOwnedForm(SgClApplication.Application.MainForm.CubeDownloadForm);
			SgClApplication.Application.MainForm.CubeDownloadForm.StartMonitoring();
		}

		/// <summary>
		/// Change the CubeState
		/// </summary>
		/// <param name="aCubeModel">The cube model containing the modification</param>
		/// <returns>True if the cube model has been edited</returns>
		public bool ChangeCubeState(SgCubeModel aCubeModel)
		{
			// Only CubeState is copied from aCubeModel onto the stored instance found by ID; an
			// unknown ID returns false and raises no event.
			if(this.mModelHashTable.ContainsKey(aCubeModel.ID))
			{
				SgCubeModel model = (SgCubeModel)mModelHashTable[aCubeModel.ID];
				model.CubeState = aCubeModel.CubeState;
				this.OnModelStateChanged(new DxModelUpdatedEventArgs(model,DxModelUpdateType.UPDATE));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Changes the local state of the cube to INITIATING_DOWNLOAD
		/// </summary>
		/// <param name="aCubeModel">model of the cube to change</param>
		/// <returns>Truw if the cube has been changed</returns>
		public bool ChangeCubeLocalStateToDownloading(SgCubeModel aCubeModel)
		{
			if(this.mModelHashTable.ContainsKey(aCubeModel.ID))
			{
				SgCubeModel model = (SgCubeModel)mModelHashTable[aCubeModel.ID];
				// A cube already in INITIATING_DOWNLOAD returns false, so a repeated request for
				// the same cube changes nothing and raises nothing.
				if(model.CubeLocalState.Equals(SgCubeState.INITIATING_DOWNLOAD))
				{
					return false;
				}	
				// Only a cube whose server state is READY can start a download; any other state
				// falls through to false.
				if(model.CubeState.Equals(SgCubeState.READY))
				{
					model.CubeLocalState = SgCubeState.INITIATING_DOWNLOAD;
					this.mModelLocalStateChangedEvent.Invoke(this,new DxModelUpdatedEventArgs(model,DxModelUpdateType.UPDATE));
					return true;
				}
			}
			return false;
		}
		
		
		/// <summary>
		/// Changes the local state of the cube to NOT_DOWNLOADING
		/// </summary>
		/// <param name="aCubeModel">model of the cube to change</param>
		/// <returns>Truw if the cube has been changed</returns>
		public bool ChangeCubeLocalStateToNotDownloading(SgCubeModel aCubeModel)
		{
			if(this.mModelHashTable.ContainsKey(aCubeModel.ID))
			{
				SgCubeModel model = (SgCubeModel)mModelHashTable[aCubeModel.ID];
				// Reverts only a cube that is INITIATING_DOWNLOAD, setting its local state back to
				// its current server state; otherwise nothing changes and false is returned.
				if(model.CubeLocalState.Equals(SgCubeState.INITIATING_DOWNLOAD))
				{
					model.CubeLocalState = model.CubeState;
					this.mModelLocalStateChangedEvent.Invoke(this,new DxModelUpdatedEventArgs(model,DxModelUpdateType.UPDATE));
					return true;
				}
			}
			return false;
		}

		public override string ModelManagerSerializableName
		{
			get{return "Cubes";}
		}

		public override string ModelSerializableName
		{
			get{return "Cube";}
		}


		/// <summary>
		/// Builds the cube model from its XML element, passing null as the constructor's second
		/// argument.
		/// </summary>
		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgCubeModel(aElement, null);
		}

		/// <summary>
		/// Logs the ID, then leaves the actual removal to the base manager.
		/// </summary>
		public override void RemoveModel(int aID)
		{
			SgClApplication.Application.Log.Write(this, "Removing Cube Model with ID = {0}", DxLogLevel.INFORMATION, aID);
			SgCubeModel cubeModel = (SgCubeModel)(this.GetModelByID(aID));
			base.RemoveModel(aID);
		}

		/// <summary>
		/// Opens the file as a password-protected zip and returns the CRC of the first entry whose
		/// file name, ignoring any folder part, equals aCompressFileName. The CRC is formatted as
		/// eight uppercase hex digits, so 0x1A2B gives 00001A2B. Returns null when no entry matches
		/// or when any exception occurs; exceptions are logged first.
		/// </summary>
		private string GetCrcFromZip(string aZipPath,string aCompressFileName,string aPassword)
		{
			string aPath = aZipPath;
			string fileCrc = null;
			// ZipStrings.CodePage is a static SharpZipLib setting for entry-name encoding, so
			// setting it to 850 here applies to all later zip handling in the process.
			ZipStrings.CodePage = 850;
			try
			{
				using (ZipInputStream zipInput = new ZipInputStream(File.OpenRead(aPath)))
				{
					// The password is set before the first GetNextEntry, so every entry is read
					// with it.
					zipInput.Password = aPassword;
					ZipEntry entry;
					while((entry = zipInput.GetNextEntry()) != null)
					{
						if(Path.GetFileName(entry.Name).Equals(aCompressFileName))
						{
							fileCrc =  entry.Crc.ToString("X8");
							// Returning from inside the using block still disposes the stream
							// after this Close.
							zipInput.Close();
							return fileCrc;
						}
					}
				}
			}
			catch(Exception e)
			{
				SgClApplication.Application.Log.Write(this, "Error when getting the CRC of the file: " + aZipPath, DxLogLevel.ERROR);
				SgClApplication.Application.Log.Write(this, "Error:\n" + e, DxLogLevel.ERROR);;
			}
			return null;
		}

		public override DxSearchResults2 SearchModels(SgSearchParameters aSearchParameters, DxSearchResults2 aSearchResults)
		{
			XmlDocument doc = aSearchParameters==null ?  null : aSearchParameters.Serialize(); 
			SgSearchParameters p = doc == null ? null : new SgSearchParameters(doc.DocumentElement);
			DxSearchResults2 results = new DxSearchResults2();
			return results;
		}

		public override string GetIconPath(int aID)
		{
			// Only the backslashes in the configured folder are doubled before \Cubo.ico is
			// appended, so an ImagesPath of C:\img gives C:\\img\Cubo.ico.
			return SgClApplication.Application.ConfigurationReader["ImagesPath"].Replace("\\","\\\\") + "\\Cubo.ico";
		}

		public override string GetObjectPath(int aID)
		{

			string path = "";
			// Looks the cube up through SgMainModel's cube manager rather than this instance, then
			// starts the path with the name of its data mart.
			SgCubeModel cubeModel = (SgCubeModel)(SgMainModel.MainModel.CubeModelManager.GetModelByID(aID));
			SgDataMartModel dataMartModel = (SgDataMartModel)(SgMainModel.MainModel.DataMartModelManager.GetModelByID(cubeModel.DataMartID));
			path = dataMartModel.Name;
			int folderId = dataMartModel.FolderID;
			// Prepends folder names up to the one whose ParentFolderID is 0: a data mart Sales in
			// folder Q1, whose parent Reports is top-level, yields Reports\Q1\Sales.
			while(folderId!=0)
			{
				SgFolderModel folderModel = (SgFolderModel)(SgMainModel.MainModel.FolderModelManager.GetModelByID(folderId));
				path = folderModel.Name + "\\"	+ path;
				if(folderModel.ParentFolderID==0)
					break;
				folderId = folderModel.ParentFolderID;
			}
			// A non-empty path is HTML-encoded, wrapped in a SPAN of class a and followed by
			// FillActionSeparator's text.
			if(path.Length > 0)
			{
				path = "<SPAN class=\"a\">" + WebUtility.HtmlEncode(path) + "</SPAN>" + this.FillActionSeparator();
			}
			return path;
		}

		protected override string SearchType{get{return SgSearchItemType.CUBE.ToString();}}

		#endregion

		#region Properties

		public override Hashtable PreviewElementsHashtable
		{
			get
			{
				Hashtable previewElements = base.PreviewElementsHashtable;
				// The three dimension-related labels are added to mPreviewElementsHashtable only
				// when the base table holds exactly one entry.
				if(previewElements.Count==1)
				{
					mPreviewElementsHashtable.Add("term","Dato de dimensión");
					mPreviewElementsHashtable.Add("level","Nivel de dimensión");
					mPreviewElementsHashtable.Add("dimension","Nombre de dimensión");
				}
				return mPreviewElementsHashtable;
			}
		}

		public override string ShowedName
		{
			get{return "Base de datos";}
		}

		public override Hashtable RelatedFields
		{
			get
			{
				// Built on first access and reused afterwards, so every caller gets this same
				// Hashtable.
				if(mRelatedFields==null)
				{
					mRelatedFields = new Hashtable();
					mRelatedFields.Add("dimension","Dimensión");
					mRelatedFields.Add("level","Nivel");
				}
				return mRelatedFields;
			}
		}
		#endregion

		/// <summary>
		/// Parameterless delegate matching ProcessCreateCubeDownloadWindow, so MainForm.Invoke can
		/// call it.
		/// </summary>
		private delegate void CreateCubeDownloadWindowInvoker();
	}
}
