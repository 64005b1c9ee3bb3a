/*
 * Mirrors the cube parameter manager for data mart parameters. The lookups scan every model from
 * GetModels, cast each to SgDataMartParameterModel and keep those whose DataMartID equals the
 * argument, returning either a list or a table keyed by name.
 */
using System.Xml;
using System.Collections;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.Data
{
	/// <summary>
	/// Summary description for SgClDataMartParameterModelManager.
	/// </summary>
	public class SgClDataMartParameterModelManager : SgClModelManager, ISgDataMartParameterModelManager
	{
		public SgClDataMartParameterModelManager() : base()
		{

		}

		#region Properties

		public override string ModelManagerSerializableName
		{
			get{return "DataMartParameters";}
		}

		public override string ModelSerializableName
		{
			get{return "DataMartParameter";}
		}
		#endregion

		public virtual IList GetModelsByDataMartID(int aID)
		{
			ArrayList dataMartParameters = new ArrayList();
			
			IList models = GetModels();
			SgDataMartParameterModel model;
			for(int i=0;i<models.Count;i++)
			{
				// The cast throws InvalidCastException if GetModels holds a model of any other
				// type.
				model = (SgDataMartParameterModel)(models[i]);
				if(model.DataMartID == aID)
				{
					dataMartParameters.Add(model);
				}
			}
			// With no match the result is null rather than an empty list.
			if(dataMartParameters.Count>0)
				return dataMartParameters;
			else
				return null;
		}

		public virtual Hashtable GetDataMartParameters(int aDataMartID)
		{
			Hashtable dataMartParameters = new Hashtable();
			
			IList models = GetModels();
			SgDataMartParameterModel model;
			for(int i=0;i<models.Count;i++)
			{
				model = (SgDataMartParameterModel)(models[i]);
				if(model.DataMartID == aDataMartID)
				{
					// A duplicate or null Name makes Hashtable.Add throw, which ends the lookup.
					dataMartParameters.Add(model.Name,model);
				}
			}
			if(dataMartParameters.Count>0)
				return dataMartParameters;
			else
				return null;
		}

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgDataMartParameterModel(aElement, null);
		}
		/// <summary>
		/// Unlike the cube parameter manager, which returns null here, this reports the DATAMART
		/// search item type as text.
		/// </summary>
		protected override string SearchType{get{return SgSearchItemType.DATAMART.ToString();}}
	}
}
