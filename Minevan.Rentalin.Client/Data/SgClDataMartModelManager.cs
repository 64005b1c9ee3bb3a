/*
 * Keeps the client's data mart models. It creates SgDataMartModel instances from XML, lists the
 * data marts held in a given folder and builds the folder path shown for a data mart.
 */
using System;
using System.Xml;
using System.Collections;
using System.Net;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.Data
{
	/// <summary>
	/// Summary description for SgClDataMartModelManager.
	/// </summary>
	public class SgClDataMartModelManager : SgClModelManager, ISgDataMartModelManager
	{
		#region Constructors and Destructor
		/// <summary>
		/// Constructor
		/// </summary>
		public SgClDataMartModelManager() : base()
		{
		}
		#endregion

		#region Properties

		public override string ModelManagerSerializableName
		{
			get{return "DataMarts";}
		}

		/// <summary>
		/// Scans GetModels and returns a new list of the data marts whose FolderID equals aID; the
		/// list is empty when none match.
		/// </summary>
		public IList GetModelsByFolderID(int aID)
		{
			ArrayList returnedModels = new ArrayList();
			IList models = GetModels();
			SgDataMartModel model;
			for(int i=0;i<models.Count;i++)
			{
				model = (SgDataMartModel)(models[i]);
				if(model.FolderID == aID)
				{
					returnedModels.Add(model);
				}
			}
			return returnedModels;
		}

		public override string ModelSerializableName
		{
			get{return "DataMart";}
		}


		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgDataMartModel(aElement, null);
		}
		
		public override string GetIconPath(int aID)
		{
			return SgClApplication.Application.ConfigurationReader["ImagesPath"].Replace("\\","\\\\") + "\\DataMart.ico";
		}

		
		/// <summary>
		/// Unlike the cube path, this uses only folder names, not the data mart's own name. A data
		/// mart in Q1 under the top-level folder Reports gives Reports\Q1\ with a trailing
		/// backslash, and one with FolderID 0 returns an empty string without markup.
		/// </summary>
		public override string GetObjectPath(int aID)
		{
			string path = "";
			SgDataMartModel dataMartModel = (SgDataMartModel)(SgMainModel.MainModel.DataMartModelManager.GetModelByID(aID));
			int folderId = dataMartModel.FolderID;
			while(folderId!=0)
			{
				SgFolderModel folderModel = (SgFolderModel)(SgMainModel.MainModel.FolderModelManager.GetModelByID(folderId));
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

		protected override string SearchType{get{return SgSearchItemType.DATAMART.ToString();}}

		public override string ShowedName
		{
			get{return "Módulo de información";}
		}

		#endregion

	}
}
