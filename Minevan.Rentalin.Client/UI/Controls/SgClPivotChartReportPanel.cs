/*
 * Report panel that hosts a pivot chart, wires the toolbar's print, preview, export-image and
 * copy-image buttons, and restores local cube files when the report closes. Each toolbar handler
 * starts a new thread whose method at once marshals itself back onto the panel's UI thread with
 * Invoke, so the chart work runs on that thread. Close may ask to save through PostCloseProcessing
 * and shuts the chart's connection. When a .bak marker sits beside the cube file, Close
 * re-extracts the cube from its password-protected zip into a per-cube folder under the user's
 * application data. FixOwcXmlData rewrites the connection details stored in the chart's XML with
 * the current data source's values.
 */
using System;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Core.App;
using System.Xml;
using Minevan.Core.ReportComponents;
using ADODB;

using System.IO; 
using System.Security.Cryptography; 

using Minevan.Rentalin.Common.Tools;

namespace Minevan.Rentalin.Client.UI.Controls
{
	public partial class SgClPivotChartReportPanel: SgClReportPanel
	{
		protected DxAPivotChart mPivotChart;
		protected DxPanel mPanel;
		/// <summary>
		/// Set once Close has run, so later Close calls do nothing.
		/// </summary>
		protected Boolean mClosed = false;
		/// <summary>
		/// Root for extracted cubes; each cube goes into a subfolder named after its ID.
		/// </summary>
		private String mPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)+@"\SAGEF";

		public SgClPivotChartReportPanel(SgClReportBookIDETabPage aReportBookTabPage, SgReportModel aReportModel) : base(aReportBookTabPage, aReportModel)
		{
			Initialize();
			// On a chart panel the create-chart button is shown but disabled.
			mToolBar.ShowCreateChartButton = true;
			mToolBar.EnableCreateChartButton = false;
			mToolBar.ExportImageButton.Enabled = true;
			mToolBar.ExportImageButton.Click += new EventHandler(ProcessExportImage);
			mToolBar.CopyImageButton.Enabled = true;
			mToolBar.CopyImageButton.Click += new EventHandler(ProcessCopyImage);
			mToolBar.PrintButton.Click +=new EventHandler(ProcessPrint);
			mToolBar.PreviewPrintButton.Click += new EventHandler(ProcessPrintPreview);
			this.mToolBar.BringToFront();
		}
		public DxAPivotChart PivotChart {get{return mPivotChart;}}

		public override string GetIconName()
		{
			return "ChartView16";
		}

		public override string OwcXmlData
		{
			get 
			{
				return mPivotChart.XMLData;
			}
		}

		public override void UpdateModel(SgReportModel aReportModel)
		{
			this.mReportModel = aReportModel;
			this.mDataSourceModel = (SgDataSourceModel)SgMainModel.MainModel.DataSourceModelManager.GetModelByID(aReportModel.DataSourceID);
			// The fields are set on the calling thread before the rebuild is marshalled, so
			// ProcessUpdateModel sees the new model.
			if (base.InvokeRequired) 
			{
				// Invoke ProccessUdateModel in the report panel thread
				base.Invoke(new System.Windows.Forms.MethodInvoker(ProcessUpdateModel));
				return;
			}
			ProcessUpdateModel();
		}

		public void ProcessUpdateModel()
		{
			// Clearing drops every child, toolbar included; InitializeControl adds a new toolbar
			// before Initialize runs.
			this.Controls.Clear();
			this.InitializeControl();
			this.Initialize();
			
		}

		public override void Close()
		{
			// Keeps the save prompt and the cube handling from running twice.
			if (mClosed)
			{
				return;
			}
			PostCloseProcessing();
			//there was a problem, due to the data returned from the owc ActiveX
			try
			{
				// Failures here are logged and ignored, so the cube handling below still runs.
				this.PivotChart.ClickEventEnable(false);
				this.PivotChart.CloseConnection();
			}
			catch(Exception ex)
			{
				Minevan.Rentalin.Client.App.SgClApplication.Application.Log.Write(this, "When closing the report there was an exception, due to wrong data on the ActiveX\n" + ex, DxLogLevel.Error);
			}

			SgDataSourceModel lDataSourceModel=(SgDataSourceModel)SgMainModel.MainModel.DataSourceModelManager.GetModelByID(mReportModel.DataSourceID);
			// Without a data source there is no cube path, so Close just marks itself closed.
			if (lDataSourceModel == null)
			{
				this.mClosed = true;
				return;
			}

			// The path is the CubesDir setting directly followed by the data source's DbIPAddress
			// value, with no separator added.
			string lCubePath = Minevan.Rentalin.Client.App.SgClApplication.Application.ConfigurationReader["CubesDir"] + lDataSourceModel.DbIPAddress;
			
			try
			{
				//Delete the local copy of the cube file and extract it again from the ZIP file

				SgCubeModel tCube = (SgCubeModel)SgMainModel.MainModel.CubeModelManager.GetModelByID(lDataSourceModel.CubeID);
				// Zip password: cube ID followed by cube name, passed through
				// SgMD5Encrypter.Encode; ExtractZipCubeFile opens the .dxc with it.
				string tPass = tCube.ID + tCube.Name;
				tPass = SgMD5Encrypter.Encode(tPass);
				// Example: for C:\Cubes\sales.cub the zip is C:\Cubes\sales.dxc and the marker is
				// C:\Cubes\sales.bak. Replace changes every ".cub" in the path, not only the
				// extension.
				string lZipPath = lCubePath.Replace(".cub", ".dxc");
				string lBakPath = lCubePath.Replace(".cub", ".bak");
				string lLocalCubePath = lCubePath;

				string fileName =
					Path.GetFileName(lLocalCubePath);
				string baseName =
					Path.GetFileName(lBakPath);
				string zipName =
					Path.GetFileName(lZipPath);
				// The working copy is mPath\<cube ID>\sales.cub, kept apart from the copy under
				// CubesDir.
				lLocalCubePath = mPath +@"\"+ tCube.ID +@"\"+ fileName;


				//if the .bak exists, it means that the cube needs to
				//be restored from the .dxc file
				if (File.Exists(lBakPath))
				{
					try
					{
						//Delete the local .cub file in order to generate a new version of it
						File.Delete(lLocalCubePath);

						//Extract the .dxc file into a new .cub file
						ExtractZipCubeFile(lZipPath,tCube.ID.ToString(),fileName,tPass);

						// The marker is deleted only after the delete and the extraction succeed,
						// so a failed attempt is tried again on a later close.
						File.Delete(lBakPath);
					}
					catch
					{
						Minevan.Rentalin.Client.App.SgClApplication.Application.Log.Write(this, "Cube file cannot be accessed, it is being used", DxLogLevel.Error);
					}
					
				}

			}
			catch
			{
				Minevan.Rentalin.Client.App.SgClApplication.Application.Log.Write(this, "File cannot be accessed",DxLogLevel.Error);
			}
			
			this.mClosed = true;

		}
		/// <summary>
		/// Fix OWCXmlData because
		/// 1. on development the paths are different than on production
		/// 2. when saving, Discoverer changed the data source (ex chanegs the server name)
		/// 3. If the user changed the properties of the data source, the OwcXmlData isn't updated
		/// </summary>
		/// <param name="aOwcXmlData"></param>
		/// <param name="aDataSource"></param>
		private string FixOwcXmlData(String aOwcXmlData, SgDataSourceModel aDataSource)
		{
			String lNameLookUp;
            lNameLookUp = "x:ConnectionString";
            String lNameLookUp2;
            lNameLookUp2 = "x:DataMember";
            String lNameLookUp3;
            lNameLookUp3 = "x:CommandText";
            String lNameLookUp4;
            lNameLookUp4 = "x:PivotListXML";
            
			String tValue;
            System.Xml.XmlText lCData;
            System.Xml.XmlNode lNode;
            System.Xml.XmlNodeList lNodeList;
            System.Xml.XmlDocument lXmlDocument = new System.Xml.XmlDocument();
            // With no resolver, the document loads without fetching external DTDs or entities.
            lXmlDocument.XmlResolver = null;
            lXmlDocument.LoadXml(aOwcXmlData);
            #region Connection String

            // For each tag name only the first matching element is changed, and its children are
            // replaced by a single text node.
            lNodeList = lXmlDocument.GetElementsByTagName(lNameLookUp);
            if (lNodeList.Count > 0)
            {
                lNode = lNodeList.Item(0);
                // Replace cubesdir, because the developement environment path is different than the production
                // Really ugly, because this change will be lost after saving the report without querying, but for the moment the best approach
				tValue = FixConnectionString(aDataSource);


                lCData = lXmlDocument.CreateTextNode(tValue);
                lNode.RemoveAll();
                lNode.AppendChild(lCData);
            }
            #endregion

            #region DataMember
            lNodeList = lXmlDocument.GetElementsByTagName(lNameLookUp2);
            if (lNodeList.Count > 0)
            {
                lNode = lNodeList.Item(0);
                tValue = aDataSource.CsDataMember;
                lCData = lXmlDocument.CreateTextNode(tValue);
                lNode.RemoveAll();
                lNode.AppendChild(lCData);
            }
            #endregion

            #region CommandText
            lNodeList = lXmlDocument.GetElementsByTagName(lNameLookUp3);
            if (lNodeList.Count > 0)
            {
                lNode = lNodeList.Item(0);
                tValue = aDataSource.CsCommandText;
                lCData = lXmlDocument.CreateTextNode(tValue);
                lNode.RemoveAll();
                lNode.AppendChild(lCData);
            }
            #endregion

            #region PivotListXML
            lNodeList = lXmlDocument.GetElementsByTagName(lNameLookUp4);
            if (lNodeList.Count > 0)
            {
                lNode = lNodeList.Item(0);
                // PivotListXML holds a nested XML document as text, so the method calls itself on
                // that text; the inner text must parse as XML or LoadXml throws.
                tValue = FixOwcXmlData(lNode.InnerText, aDataSource);
                lCData = lXmlDocument.CreateTextNode(tValue);
                lNode.RemoveAll();
                lNode.AppendChild(lCData);
            }
            #endregion
            // Returns the whole rewritten document as a string; any tag that is absent stays as it
            // was.
            return lXmlDocument.OuterXml;
		}

		private void ExtractZipCubeFile(string aZipFilePath, string aDirectory, string aFilename, string aPassword)
		{

			string zipPathAndFile=aZipFilePath;

			// Code page 850 is used to decode entry names.
			ICSharpCode.SharpZipLib.Zip.ZipStrings.CodePage=850;
			ICSharpCode.SharpZipLib.Zip.ZipInputStream s = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(zipPathAndFile));

			s.Password = aPassword; 


			ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry;
			// Ends in exactly one backslash, so the prefix test below matches whole folder names.
			// With cube ID 5, an entry that resolves into mPath\50\ does not start with mPath\5\
			// and is skipped.
			string targetDir = Path.GetFullPath(mPath + @"\" + aDirectory).TrimEnd('\\') + @"\";
		   
			while ((theEntry = s.GetNextEntry()) != null) 
			{

				string fileName = Path.GetFullPath(mPath+@"\"+ aDirectory+@"\"+ theEntry.Name);
				// Skips any entry whose name, once .. parts are resolved, would land outside the
				// cube's folder.
				if (!fileName.StartsWith(targetDir, StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}

				// create file
				FileStream streamWriter;

				// File.Create truncates an existing file, so an existing cube is overwritten.
				if(File.Exists(fileName))
				{
					streamWriter = File.Create(fileName);
				}
				else
				{
					try
					{
						// Failures to create the folders are swallowed; if a folder is still
						// missing, the File.Create below throws.
						Directory.CreateDirectory(mPath);
						Directory.CreateDirectory(mPath + @"\" + aDirectory);
					}
					catch
					{
					}
					streamWriter = File.Create(fileName);
				}



				int size = 2048; 
				byte[] data = new byte[2048]; 
				// Copies the current entry in 2048-byte chunks. Read returns 0 at the end of that
				// entry, and GetNextEntry then moves on to the next one.
				while ((size = s.Read(data, 0, data.Length)) > 0) 
				{ 
					streamWriter.Write(data, 0, size); 
				} 
				streamWriter.Close();  
			}
			s.Close();
		}

		#region PrintAndPrintPreviewProcessing

		protected void ProcessPrint(object sender, System.EventArgs e)
		{
			// The new thread does nothing but hand PrintPage back to the UI thread through Invoke.
			System.Threading.Thread lThread = new System.Threading.Thread(new System.Threading.ThreadStart(PrintPage));
			lThread.Start();
		}

		private void PrintPage()
		{
			if (this.InvokeRequired)
			{
				Invoke(new System.Windows.Forms.MethodInvoker(this.PrintPage));
				return;
			}

			string date = SgDateTimeTools.ToDateTime(mReportModel.CreationDate,mReportModel.CreationTime).ToString();
			// The report's creation date and time go to the print call as text.
			this.mPivotChart.PrintPivotChart(true,false,date);

		}

		protected void ProcessPrintPreview(object sender, System.EventArgs e)
		{
			System.Threading.Thread lThread = new System.Threading.Thread(new System.Threading.ThreadStart(PrintPreview));
			lThread.Start();
		}

		protected void PrintPreview()
		{
			if (this.InvokeRequired)
			{
				Invoke(new System.Windows.Forms.MethodInvoker(this.PrintPreview));
				return;
			}

			string date = SgDateTimeTools.ToDateTime(mReportModel.CreationDate,mReportModel.CreationTime).ToString();
			// Same call as PrintPage, except that the second flag is true.
			this.mPivotChart.PrintPivotChart(true,true,date);

		}

		#endregion
		#region ExportAndCopyImageProcessing

		private void ProcessExportImage(object sender, System.EventArgs e)
		{
			System.Threading.Thread lThread = new System.Threading.Thread(new System.Threading.ThreadStart(ExportImage));
			lThread.Start();
		}

		protected void ExportImage()
		{
			if (this.InvokeRequired)
			{
				Invoke(new System.Windows.Forms.MethodInvoker(this.ExportImage));
				return;
			}
			System.Windows.Forms.FolderBrowserDialog fb = new System.Windows.Forms.FolderBrowserDialog();
			fb.Description = "Guardar imagen en:";
			fb.RootFolder = System.Environment.SpecialFolder.MyComputer;
			// Nothing is exported if the dialog is cancelled; the image is named after the report.
			if (fb.ShowDialog() == System.Windows.Forms.DialogResult.OK && fb.SelectedPath!=null)
			{
				PivotChart.ExportImagePivotChart(fb.SelectedPath, this.mReportModel.Name);
			}

		}
		
		private void ProcessCopyImage(object sender, System.EventArgs e)
		{
			System.Threading.Thread lThread = new System.Threading.Thread(new System.Threading.ThreadStart(CopyImage));
			lThread.Start();
		}

		protected void CopyImage()
		{
			if (this.InvokeRequired)
			{
				Invoke(new System.Windows.Forms.MethodInvoker(this.CopyImage));
				return;
			}
			PivotChart.CopyImagePivotChart();

		}
		#endregion
	}
}
