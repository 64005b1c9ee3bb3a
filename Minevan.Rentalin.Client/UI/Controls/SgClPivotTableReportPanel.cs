/*
 * Shows a report as a pivot table inside a report-book tab and connects the inherited toolbar to
 * it. Zoom changes go straight to the pivot table. Print and print-preview clicks start a thread
 * that marshals back to the UI thread before printing. UpdateModel swaps in a new report model and
 * data source and rebuilds the child controls on the UI thread. Close takes effect once: it shuts
 * the pivot table's connection, then, if a .bak file sits beside the configured cube path,
 * replaces the per-user local cube copy by extracting it again from the matching
 * password-protected zip.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Xml;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Minevan.Core.App;
using Minevan.Core.UI;
using Minevan.Core.ReportComponents;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Controls
{
	/// <summary>
	/// This class provides displaying of the pivot table report panel.
	/// </summary>
	public partial class SgClPivotTableReportPanel : SgClReportPanel
	{
		#region 'Atributes'

		protected DxAPivotTable mPivotTable;
		protected DxPanel			mPanel;
		/// <summary>
		/// Set when Close finishes, including the early return for a missing data source, so later
		/// calls to Close return at once.
		/// </summary>
		protected bool mClosed = false;
        /// <summary>
        /// Per-user working folder under local application data; Close and ExtractZipCubeFile place
        /// cube copies in a subfolder named after the cube ID.
        /// </summary>
        private string mPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\SAGEF";

		#endregion

		#region 'Constructor'

		public SgClPivotTableReportPanel(SgClReportBookIDETabPage aReportBookTabPage, SgReportModel aReportModel)
			: base(aReportBookTabPage, aReportModel)
		{
			Initialize();
			// mToolBar is inherited; its zoom and print buttons are routed to this panel only
			// after Initialize has built it.
			mToolBar.Zoom.ZoomValueChanged += new EventHandler(ProcessZoomValueChanged);
			mToolBar.ShowCreateChartButton = true;
			mToolBar.PrintButton.Click += new EventHandler(ProcessPrint);
			mToolBar.PreviewPrintButton.Click += new EventHandler(ProcessPrintPreview);
		}

		#endregion

		#region 'Properties'

		public DxAPivotTable PivotTable
		{
			get { return mPivotTable; }
		}

		public override string GetIconName()
		{
			return "TableView16";
		}

		public override string OwcXmlData
		{
			get
			{
				return mPivotTable.XMLData;
			}
		}

		#endregion

		#region 'Protected'

		protected void ProcessZoomValueChanged(object aSource, EventArgs aEvent)
		{
			// The toolbar's current zoom value is passed unchanged to the pivot table.
			int zoom = mToolBar.Zoom.ZoomValue;
			mPivotTable.Zoom(zoom);
		}


		#endregion
		
		#region 'Public'

		/// <summary>
		/// Updates the model associated with this control.
		/// </summary>
		/// <param name="aReportModel"></param>
		public override void UpdateModel(SgReportModel aReportModel)
		{
			mReportModel = aReportModel;
			// Model and data source are replaced on the calling thread; only the control rebuild
			// below is marshalled.
			mDataSourceModel = (SgDataSourceModel)SgMainModel.MainModel.DataSourceModelManager.GetModelByID(aReportModel.DataSourceID);

			if(this.InvokeRequired == true)
			{
				// Invoke blocks until ProcessUpdateModel has run on the UI thread, so the rebuild
				// is finished when UpdateModel returns.
				this.Invoke
					(
                    new MethodInvoker(this.ProcessUpdateModel)
					);
			}
			else 
			{
				this.ProcessUpdateModel();
			}
		}
		
		/// <summary>
		/// This function processes the actions to update model. 
		/// </summary>
		public void ProcessUpdateModel()
		{
			// Existing child controls are removed first so the rebuild does not add a second set
			// next to the old ones.
			this.Controls.Clear();
			this.InitializeControl();
			this.Initialize();
		}
		
		/// <summary>
		/// This function closes the owner panel.
		/// </summary>
		public override void Close()
		{
			if (mClosed)
			{
				return;
			}
			PostCloseProcessing();
			
			// Errors from the pivot table control are only logged as warnings, so the cube file
			// handling below still runs.
			try
			{
				PivotTable.ClickEventEnable(false);
				PivotTable.CloseConnection();
			}
			catch (Exception e)
			{
				SgClApplication.Application.Log.Write(this,"When closing the report there was an exception, due to wrong data on the ActiveX\n" + e, DxLogLevel.Warning);
			}
							
			SgDataSourceModel dataSource = (SgDataSourceModel)SgMainModel.MainModel.DataSourceModelManager.GetModelByID(mReportModel.DataSourceID);
			// Without a data source there is no cube to restore, but the panel is still marked
			// closed.
			if (dataSource == null)
			{
				mClosed = true;
				return;
			}

			// The cube path is the configured cubes directory followed by the data source's
			// DbIPAddress value; the zip and backup names come from swapping .cub, e.g.
			// ...\sales.cub gives ...\sales.dxc and ...\sales.bak.
			string cubeDir = SgClApplication.Application.ConfigurationReader["CubesDir"] + dataSource.DbIPAddress;
			try
			{
				SgCubeModel cubeModel = (SgCubeModel)SgMainModel.MainModel.CubeModelManager.GetModelByID(dataSource.CubeID);
				// The zip password is the MD5 encoding of the cube ID and name joined as text.
				string cubepassword = "" + cubeModel.ID + cubeModel.Name;
				cubepassword = SgMD5Encrypter.Encode(cubepassword);
				
				string zipFile = cubeDir.Replace(".cub", ".dxc");
				string backupFile = cubeDir.Replace(".cub", ".bak");
				string cubeFile = cubeDir;
				string cubeFileOnTemp = Path.GetFileName(cubeFile);
				string backupFileOnTemp = Path.GetFileName(backupFile);
				string zipFileOnTemp = Path.GetFileName(zipFile);
                // The local copy lives at mPath\<cube ID>\<cube file name>, e.g. cube ID 42 and
                // sales.cub give mPath\42\sales.cub.
                cubeFile = mPath + @"\" + cubeModel.ID + @"\" + cubeFileOnTemp; 

				// Only when a .bak file exists is the local cube deleted, re-extracted from the
				// zip and the .bak removed; if a step throws, the rest are skipped and a warning
				// is logged.
				if (File.Exists(backupFile))
				{
					try
					{
						File.Delete(cubeFile);
						ExtractZipCubeFile(zipFile, cubeModel.ID.ToString() ,cubeFileOnTemp, cubepassword);
						File.Delete(backupFile);
					}
					catch (Exception ex)
					{
                        SgClApplication.Application.Log.Write(this, "Cube file cannot be accessed, it is being used", DxLogLevel.Warning);
					}
				}
			}
			catch(Exception ex)
			{
                // Any other failure, such as a cube model that is not found, is only logged, and
                // the panel is still marked closed.
                SgClApplication.Application.Log.Write(this, "File cannot be accessed", DxLogLevel.Warning);
			}
			mClosed = true;
		}

		#endregion
		
		#region 'Private'

		/// <summary>
		/// This function adds the correct connection string to the received xml.
		/// </summary>
		/// <param name="aOwcXmlData">The xml to modify.</param>
		/// <param name="aDataSource">The ncessary data.</param>
		/// <returns>The owc to pass to the pivot table.</returns>
		private string FixOwcXmlData(string aOwcXmlData, SgDataSourceModel aDataSource)
		{
			// Replaces the text of the first x:ConnectionString, x:DataMember and x:CommandText
			// elements with values from aDataSource. The first x:PivotListXML is rewritten by
			// running its text through this same method, since that text is itself XML. Absent
			// tags are skipped, and only the first match of each tag changes.
			const string connectionStringTag = "x:ConnectionString";
			const string dataMemberTag = "x:DataMember";
			const string commandTextTag = "x:CommandText";
			const string pivotListTag = "x:PivotListXML";
			string connString;
			XmlDocument xmlDocument = new XmlDocument();
			// No external resources are resolved while the XML loads.
			xmlDocument.XmlResolver = null;
			xmlDocument.LoadXml(aOwcXmlData);
			XmlText nodeText;
			XmlNode node;
			XmlNodeList nodeList;

			// Connection String ////////
			nodeList = xmlDocument.GetElementsByTagName(connectionStringTag); 

			if(nodeList.Count > 0)
			{
				node = nodeList.Item(0);
				connString = FixConnectionString(aDataSource);
				nodeText = xmlDocument.CreateTextNode(connString);
				// RemoveAll drops the element's existing children and attributes before the new
				// text is appended.
				node.RemoveAll();
				node.AppendChild(nodeText);
			}

			///////// Data Member /////////
			nodeList = xmlDocument.GetElementsByTagName(dataMemberTag);

			if(nodeList.Count > 0)
			{
				node = nodeList.Item(0);
				connString = aDataSource.CsDataMember;
				nodeText = xmlDocument.CreateTextNode(connString);
				node.RemoveAll();
				node.AppendChild(nodeText);
			}
			
			///////// Command Text /////////
			nodeList = xmlDocument.GetElementsByTagName(commandTextTag);

			if(nodeList.Count > 0)
			{
				node = nodeList.Item(0);
				connString = aDataSource.CsCommandText;
				nodeText = xmlDocument.CreateTextNode(connString);
				node.RemoveAll();
				node.AppendChild(nodeText);
			}

			///////// Pivot List XML (MDX expressions) /////////
			nodeList = xmlDocument.GetElementsByTagName(pivotListTag);

			if(nodeList.Count > 0)
			{
				node = nodeList.Item(0);
				// The nested XML is fixed the same way and then stored back as escaped text.
				connString = FixOwcXmlData(node.InnerText, aDataSource);
				nodeText = xmlDocument.CreateTextNode(connString);
				node.RemoveAll();
				node.AppendChild(nodeText);
			}

			return xmlDocument.OuterXml;
		}


		/// <summary>
		/// This function decompress the received cube file on the specific directory for the temporal files
		/// </summary>
		/// <param name="aZipFilePath">The zip file to decompress.</param>
		/// <param name="aDirectory">The directory where to decompress the file.</param>
		/// <param name="aPassword">The password of the zip file.</param>
		private void ExtractZipCubeFile(string aZipFilePath, string aDirectory, string aFilename, string aPassword)
		{
			// Extracts every entry of the password-protected zip into mPath\aDirectory,
			// overwriting files that already exist.
			string filePath = aZipFilePath;
			// Sets the code page used to decode entry names; this is a static, process-wide
			// SharpZipLib setting.
			ZipStrings.CodePage = 850;
			ZipInputStream zipStream = new ZipInputStream(File.OpenRead(filePath));
			zipStream.Password = aPassword;
			ZipEntry zipEntry;
			string pathfilename;
			// Full target path with exactly one trailing separator, e.g. mPath\42\, so the prefix
			// check below cannot match a sibling folder such as mPath\421.
			string targetDirectory = Path.GetFullPath(mPath + @"\" + aDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

			while((zipEntry = zipStream.GetNextEntry()) != null)
			{
				pathfilename = Path.GetFullPath(Path.Combine(targetDirectory, zipEntry.Name));
				// Entries whose resolved path falls outside the target directory, such as names
				// containing ..\, are skipped.
				if (!pathfilename.StartsWith(targetDirectory, StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				
				FileStream fw;
				if(File.Exists(pathfilename))
				{
					// File.Create truncates an existing file, so the entry replaces its contents.
					fw = File.Create(pathfilename);
				}
				else
				{
					//Create the directory in case it does not exists
					try
					{
						// Creates the working folder and subfolder; errors here are ignored, and
						// File.Create below throws if the folder is still unusable.
						Directory.CreateDirectory(mPath);
						Directory.CreateDirectory(mPath + "\\" + aDirectory);
					}
					catch(Exception e)
					{
						//Directory exists

					}
					fw = File.Create(pathfilename);
				}
			

				byte[] data = new byte[2048];
				int count;			
				// Copies the entry in 2048-byte chunks until Read returns 0 at the end of the
				// entry.
				while((count = zipStream.Read(data, 0, data.Length)) > 0)
				{
					fw.Write(data, 0, count);
				}
				fw.Close();
			}
			zipStream.Close();
			
		}


		#endregion

		#region 'PrintFunctionality'
		/// <summary>
		/// This function handles the click on the print button
		/// </summary>
		protected void ProcessPrint(object sender, System.EventArgs e)
		{
			// The new thread only calls PrintPage, which marshals itself back to the UI thread
			// with Invoke, so printing runs there while this thread waits.
			Thread displayThread = new Thread(new ThreadStart(this.PrintPage));
			displayThread.Start();
		}

		/// <summary>
		/// This function sends the pivot table to be printed
		/// </summary>
		private void PrintPage()
		{
			if(this.InvokeRequired == true)
			{
				this.Invoke
					(
                    new MethodInvoker(this.PrintPage)
					);
			}
			else 
			{
				// The report's creation date and time are combined and passed as text to the print
				// call.
				string sDate = Minevan.Rentalin.Common.Tools.SgDateTimeTools.ToDateTime(mReportModel.CreationDate, mReportModel.CreationTime).ToString();
				mPivotTable.printPivot(true, false, sDate);
			}
		}

		/// <summary>
		/// This function handles the click on the print preview button
		/// </summary>
		protected void ProcessPrintPreview(object sender, System.EventArgs e)
		{
			Thread displayThread = new Thread(new ThreadStart(this.PrintPreview));
			displayThread.Start();
		}

		/// <summary>
		/// This function shows the print preview of the pivot table
		/// </summary>
		protected void PrintPreview()
		{
			if (this.InvokeRequired == true)
			{
				this.Invoke
					(
                    new MethodInvoker(this.PrintPreview)
					);
			}
			else
			{
				string sDate = Minevan.Rentalin.Common.Tools.SgDateTimeTools.ToDateTime(mReportModel.CreationDate, mReportModel.CreationTime).ToString();
				// Same as PrintPage except that the second printPivot argument is true.
				mPivotTable.printPivot(true, true, sDate);
			}
		}
		#endregion

	}
}
