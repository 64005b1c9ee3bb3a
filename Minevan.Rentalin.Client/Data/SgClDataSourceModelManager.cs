/*
 * Keeps the client's data source models. It creates SgDataSourceModel instances from XML, lists
 * data sources by folder and builds their folder path for display. It also narrows the base search
 * results to data sources that sit inside a folder.
 */
using System;
using System.Xml;
using System.Collections;
using System.Net;
using Minevan.Core.Data;
using Minevan.Core.App;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.Data
{
	/// <summary>
	/// Summary description for SgClDataSourceModelManager.
	/// </summary>
	public class SgClDataSourceModelManager : SgClModelManager, ISgDataSourceModelManager
	{
		public SgClDataSourceModelManager() : base()
		{

		}

		#region Properties

		public override string ModelManagerSerializableName{get{return "DataSources";}}

		public override string ModelSerializableName
		{
			get{return "DataSource";}
		}
		#endregion

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgDataSourceModel(aElement, null);
		}

		public override void RemoveModel(int aID)
		{
			SgClApplication.Application.Log.Write(this, "Removing DataSource Model with ID = {0}", DxLogLevel.INFORMATION, aID);
			SgDataSourceModel datasourceModel = (SgDataSourceModel)(this.GetModelByID(aID));
			base.RemoveModel(aID);
		}

		/// <summary>
		/// Scans GetModels and returns a new list of the data sources whose FolderID equals aID;
		/// the list is empty when none match.
		/// </summary>
		public IList GetModelsByFolderID(int aID)
		{
			ArrayList returnedModels = new ArrayList();
			IList models = GetModels();
			SgDataSourceModel model;
			for(int i=0;i<models.Count;i++)
			{
				model = (SgDataSourceModel)(models[i]);
				if(model.FolderID == aID)
				{
					returnedModels.Add(model);
				}
			}
			return returnedModels;
		}

		public override string GetIconPath(int aID)
		{
			return SgClApplication.Application.ConfigurationReader["ImagesPath"].Replace("\\","\\\\") + "\\Fuentes de Datos.ico";
		}

		
		public override string GetObjectPath(int aID)
		{
			string path = "";
			SgDataSourceModel datasourceModel = (SgDataSourceModel)(SgMainModel.MainModel.DataSourceModelManager.GetModelByID(aID));
			int folderId = datasourceModel.FolderID;
			while(folderId!=0)
			{
				SgFolderModel folderModel = (SgFolderModel)(SgMainModel.MainModel.FolderModelManager.GetModelByID(folderId));
				// If a folder ID is not found, the path built so far is returned at once, without
				// the SPAN markup or separator added below.
				if(folderModel==null)
				{
					return path;
				}
				// Each step prepends one folder name and a backslash, so Q1 under the top-level
				// folder Reports yields Reports\Q1\.
				path = folderModel.Name + "\\"	+ path;
				if(folderModel.ParentFolderID==0)
					break;
				folderId = folderModel.ParentFolderID;
			}
			if(path.Length > 0)
			{
				path = "<SPAN class=\"a\">" + WebUtility.HtmlEncode(path) + "</SPAN>" + this.FillActionSeparator();
			}
			return path;
		}

		protected override string SearchType{get{return SgSearchItemType.DATASOURCE.ToString();}}


		/// <summary>
		/// Takes the base results and drops every data source result whose model has FolderID 0;
		/// results are looked up and removed by the model's full type name.
		/// </summary>
		public override DxSearchResults2 SearchModels(SgSearchParameters aSearchParameters,DxSearchResults2 aSearchResults)
		{
			DxSearchResults2 results = base.SearchModels(aSearchParameters,aSearchResults);
			DxXmlSerializableArrayList myResults = results.GetResultsListByModelKey((typeof(SgDataSourceModel)).ToString());

			if(myResults != null)
			{
				// Matches are collected first and removed in a second loop, so the foreach over
				// myResults is not running while results are being removed.
				ArrayList removed = new ArrayList();
				if(myResults.Count>0)
				{
					foreach(DxSearchResult result in myResults)
					{
						SgDataSourceModel model = (SgDataSourceModel)(SgMainModel.MainModel.DataSourceModelManager.GetModelByID(result.ID));
						if(model.FolderID==0)
						{
							removed.Add(result);						
						}
					}
				}
				if(removed.Count>0)
				{
					foreach(DxSearchResult result in removed)
					{
						results.RemoveResult((typeof(SgDataSourceModel)).ToString(), result);				
					}
				}
			}
			return results;		
		}

		public override string ShowedName
		{
			get{return "Fuente de datos";}
		}
	}
}
