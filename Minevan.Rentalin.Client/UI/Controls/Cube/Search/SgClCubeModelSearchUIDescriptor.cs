/*
 * Turns cube-model search input into a result panel. The constructor binds the descriptor to the
 * cube model manager. GetSearchOptionsTabPages fills mSearchTabPages, and GetSearchParameters
 * reads from it, so the tab pages must be built first or the parameters carry only the user and
 * item type. ProcessSearchResults reads flags from those parameters. When searching in cubes, it
 * adds cubes that the dimension searcher finds by term, keeping only those that pass the user and
 * date filter in setIdCubeAddResult. It then fills the cube result panel in plain, dimension or
 * level form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Core.App;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls.Cube;
using Minevan.Rentalin.Client.UI.Controls.Base.Search;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Tools;

namespace Minevan.Rentalin.Client.UI.Controls.Cube.Search
{
	/// <summary>
	/// This class represents a Descriptor for form that search cubes models
	/// </summary>
	public class SgClCubeModelSearchUIDescriptor: SgModelSearchUIDescriptor
	{
		/// <summary>
		/// Holds the tab pages that GetSearchParameters asks for values; it is empty until
		/// GetSearchOptionsTabPages runs.
		/// </summary>
		protected ArrayList mSearchTabPages;

		/// <summary>
		/// Default constructor
		/// </summary>
		public SgClCubeModelSearchUIDescriptor(): base((SgClCubeModelManager)((SgClMainModel)SgClApplication.Application.MainModel).CubeModelManager, "Bases de datos", SgSearchItemType.Cube, typeof(SgCubeModel).ToString())
		{
			mSearchTabPages = new ArrayList();
			mNeedsOfflineSearch = true;
		} 
		
		/// <summary>
		/// Get a list of the Tab pages of the Advanced Options group for the internal search Form
		/// </summary>
		/// <param name="&quot;aTabControl&quot;"></param>
		/// <returns>Array List of SgModelSearchTabPage</returns>
		/// <example>
		/// 	<code>
		/// 		public override ArrayList GetSearchOptionsTabPages(DxIDETabControl aTabControl)
		/// 		{
		/// 			mSearchTabPages.Clear();
		/// 			mSearchTabPages.Add(new SgClCubeModelSearchTabPage(this, aTabControl));
		/// 			return mSearchTabPages;
		/// 		}
		/// 	</code>
		/// </example>
		public override ArrayList GetSearchOptionsTabPages(DxIDETabControl aTabControl)
		{
			// Clearing first keeps repeated calls from piling up pages, so parameters come only
			// from the page built for the latest tab control.
			mSearchTabPages.Clear();
			mSearchTabPages.Add(new SgClCubeModelSearchTabPage(this, aTabControl));
			return mSearchTabPages;
		}

		/// <summary>
		/// Returns the control with the advanced search options for cube models
		/// </summary>
		/// <param name="aContainerForm"></param>
		/// <returns></returns>
		public override IDxControl GetAdvancedSearchOptionsControl(DxForm aContainerForm)
		{
			return new SgClCubeModelAdvancedOptionsGroupBox("Base de datos", aContainerForm);
		}

		/// <summary>
		/// Returns an object with the search parameters.
		/// </summary>
		/// <returns></returns>
		public override SgSearchParameters GetSearchParameters()
		{
			// Starts from the session user's id and the descriptor's item type; each tab page then
			// adds its own values on top.
			SgSearchParameters lSearchParameters = new SgSearchParameters(SgClApplication.Application.SessionModel.UserID);
			lSearchParameters.SearchItemType = this.SearchItemType;

			foreach(DxAbstractModelSearchTabPage lTabPage in mSearchTabPages)
			{
				lTabPage.AddParameters(lSearchParameters);
			}

			return lSearchParameters;
		}

		/// <summary>
		/// Process a result list of a SgSearchQuery that was executed using the parameters returned by GetSearchParameters() method
		/// </summary>
		/// <param name="aContainerForm"></param>
		/// <param name="aParameters"></param>
		/// <param name="aResults"></param>
		/// <returns></returns>
		public override SgClSearchResultControl ProcessSearchResults(DxForm aContainerForm, SgSearchParameters aParameters, SgSearchResults aResults)
		{
			// this process retrieve the information and stablishes how this info will be showed in a Master/Detail format

			// get the search result panel control	
			SgClSearchResultControl lSearchResultPanel = new SgClCubeModelSearchResultPanel(aContainerForm);

			SgClCubeModelSearchResultPanel lCubeSearchResultPanel = (SgClCubeModelSearchResultPanel)lSearchResultPanel;	
			
			// The unboxing casts here and below need the parameters to carry "mGetMoreInfo",
			// "mSearchInCubes" and "mGetReports" values of the matching types.
			SgClCubeModelSearchTabPage.MoreInfo lMoreInfoValue  = (SgClCubeModelSearchTabPage.MoreInfo)Enum.ToObject(typeof(SgClCubeModelSearchTabPage.MoreInfo), aParameters.GetValue( "mGetMoreInfo") );

			bool lIsResults = aResults.TotalResultsCount > 0;
			
			Hashtable lCubeDimensionHash = new Hashtable();
			Hashtable lCubeDimensionLevelHash = new Hashtable();
			ArrayList lCubeIdArraList;
			Hashtable lNewHash;
			SgClCubeModelSearchTabPage.MoreInfo lNewMoreInfoValue;
			// Only a cube search adds extra matches. The MoreInfo choice picks the lookup: plain
			// cube ids, a map of cube id to dimensions, or a map keyed by string cube id to
			// levels.
			if ( (bool)aParameters.GetValue("mSearchInCubes") ) 
			{
				lNewMoreInfoValue  = lMoreInfoValue;
				switch (lNewMoreInfoValue) 
				{
					case SgClCubeModelSearchTabPage.MoreInfo.Ignorar:
						// Ignorar turns off both the dimension and the level detail views of the
						// panel.
						lCubeSearchResultPanel.ShowDimensions = false;
						lCubeSearchResultPanel.ShowLevels = false;
						lCubeIdArraList = SgClApplication.Application.CubeDimensionSearcher.GetCubesByTerm(aParameters.SearchWords);
						if (lCubeIdArraList != null)
						{
							lIsResults = true;
							
							foreach (int lCubeId in lCubeIdArraList)
							{
								// Each found id is added only if it passes the user and date
								// filter, filed under the item type's name.
								if(setIdCubeAddResult(lCubeId, aParameters)) 
									aResults.AddResult(Enum.ToObject(typeof(SgSearchItemType), aParameters.SearchItemType).ToString(), lCubeId);
							}
						}
						break;
						
					case SgClCubeModelSearchTabPage.MoreInfo.Dimensiones:
						// With empty search words no lookup runs, yet the panel's dimension view
						// is still switched on.
						if (aParameters.SearchWords != "") 
						{
							lNewHash = SgClApplication.Application.CubeDimensionSearcher.GetCubesDimensionByTerm(aParameters.SearchWords);
							if (lNewHash != null)							
							{
								lIsResults = true;
							
								foreach (int lCubeId in lNewHash.Keys)
								{
									if(setIdCubeAddResult(lCubeId, aParameters)) 
									{
										// Keys come from one Hashtable's key set, so Add cannot
										// hit a duplicate within this loop.
										lCubeDimensionHash.Add(lCubeId, lNewHash[lCubeId]);
										aResults.AddResult(Enum.ToObject(typeof(SgSearchItemType), aParameters.SearchItemType).ToString(), lCubeId);
									}
								}
							}
						}
						lCubeSearchResultPanel.ShowDimensions = true;
						break;
						
					case SgClCubeModelSearchTabPage.MoreInfo.Niveles:
						if (aParameters.SearchWords != "") 
						{
							lNewHash = SgClApplication.Application.CubeDimensionSearcher.GetCubesDimensionLevelByTerm(aParameters.SearchWords, null);
							if (lNewHash != null)							
							{
								lIsResults = true;
							
								// Keys here are strings. For example, "42" is converted to 42 for
								// the filter and the result, but it is stored under "42" in the
								// level map. A non-numeric key would make Convert.ToInt32 throw.
								foreach (String lCubeId in lNewHash.Keys)
								{
									if(setIdCubeAddResult(Convert.ToInt32(lCubeId), aParameters)) 
									{
										lCubeDimensionLevelHash.Add(lCubeId, lNewHash[lCubeId]);
										aResults.AddResult(Enum.ToObject(typeof(SgSearchItemType), aParameters.SearchItemType).ToString(), Convert.ToInt32(lCubeId));
									}
								}
							}
						}
						lCubeSearchResultPanel.ShowLevels = true;
						break;
				}
			}
			
			lCubeSearchResultPanel.ShowReportsAssociated =(bool)aParameters.GetValue("mGetReports");
			
			// Recomputed from the final count, so cubes added above decide whether the panel gets
			// populated; with zero results the panel is returned empty.
			lIsResults = aResults.TotalResultsCount > 0;
			if (lIsResults)
			{
	
				if ( (bool)aParameters.GetValue("mSearchInCubes") ) 
				{
					lNewMoreInfoValue = lMoreInfoValue;
					switch (lNewMoreInfoValue) 
					{
						case SgClCubeModelSearchTabPage.MoreInfo.Ignorar:
							lSearchResultPanel.PopulateSearchResults(aResults);
							break;
						case SgClCubeModelSearchTabPage.MoreInfo.Dimensiones:
							if (lCubeDimensionHash != null)
								lCubeSearchResultPanel.PopulateDimensionResults(lCubeDimensionHash, aResults);
							else
								lSearchResultPanel.PopulateSearchResults(aResults);
							break;
						case SgClCubeModelSearchTabPage.MoreInfo.Niveles:
							if (lCubeDimensionLevelHash != null)
								lCubeSearchResultPanel.PopulateDimensionLevelResults(lCubeDimensionLevelHash, aResults);
							else
								lSearchResultPanel.PopulateSearchResults(aResults);
							break;
						// Covers any MoreInfo value other than the three handled cases.
						default:
							lSearchResultPanel.PopulateSearchResults(aResults);
							break;
					}
				} else
				{
					lSearchResultPanel.PopulateSearchResults(aResults);
				}
			}
	
			return lSearchResultPanel;
		}
		
		/// <summary>
		/// Returns true only when both the user check and the date check pass. A UserId of 0
		/// accepts any creator; a positive UserId must equal the cube's creator, and a negative one
		/// never matches. For example, UserId 7 with a cube created by user 5 returns false, while
		/// UserId 0 with Ignore returns true.
		/// </summary>
		private bool setIdCubeAddResult(int aCubeId, SgSearchParameters aParameters) 
		{
			// Fetches the cube by id from the main model, and the cast requires that model to be
			// an SgCubeModel.
			SgCubeModel lCubeModel = (SgCubeModel)SgMainModel.MainModel.CubeModelManager.GetModelByID(aCubeId);
			bool lControlUser = false;
			bool lControlDate = false;
			
			if(aParameters.UserId > 0 &&  lCubeModel.CreationUserID == aParameters.UserId )
			{
				lControlUser = true;
			}
			if(aParameters.UserId == 0)
			{
				lControlUser = true;
			}
			
			// An UpdateType not listed here leaves lControlDate false, so the cube is rejected.
			switch (aParameters.UpdateType) 
			{
				case DxSearchParameters.DxSearchItemUpdateType.CreatedAfter:
						// Dates compare as ToIntDate integers with >=, so a cube created on the
						// minimum date itself passes.
						if(lCubeModel.CreationDate >= SgDateTimeTools.ToIntDate(aParameters.GetModificationMinDate()))
					{
						lControlDate = true;
					} else 
					{
						lControlDate = false;
					}
					break;
				case DxSearchParameters.DxSearchItemUpdateType.ModifiedAfter:
						// Same test as above, but against the last change date rather than the
						// creation date.
						if(lCubeModel.LastChangeDate >= SgDateTimeTools.ToIntDate(aParameters.GetModificationMinDate()))
					{
						lControlDate = true;
					} else 
					{
						lControlDate = false;
					}
					break;
				case DxSearchParameters.DxSearchItemUpdateType.Ignore:
					lControlDate = true;
					break;
			}
			
			// Equivalent to lControlDate && lControlUser.
			if (lControlDate) 
			{
				if(lControlUser) 
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Set the parameters needed to do a search. Value of parameters must be added and sent to the search method
		/// </summary>
		public override void AddSearchParameters(SgSearchParameters aParameters) {}
	}
}
