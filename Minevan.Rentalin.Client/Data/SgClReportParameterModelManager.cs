/*
 * Keeps the client-side collection of report parameter models and looks them up by report. The XML
 * container element is named "ReportParameters" and each item "ReportParameter". Each item element
 * becomes a model through GetModelFromXmlElement. Both lookups scan every model from GetModels and
 * return null rather than an empty collection when nothing matches.
 */
using System;
using System.Xml;
using System.Collections;

using Minevan.Core.Data;

using Minevan.Rentalin.Common;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.Data
{
	public class SgClReportParameterModelManager : SgClModelManager, ISgReportParameterModelManager
	{
		public SgClReportParameterModelManager()
		{
		}

		#region Properties

		#region ModelManagerSerializableName

		public override String ModelManagerSerializableName
		{
			get
			{
				return "ReportParameters";
			}
		}

		#endregion

		#region ModelSerializableName

		public override String ModelSerializableName
		{
			get
			{
				return "ReportParameter";
			}
		}

		#endregion

		#endregion

		#region Methods

		/// <summary>
		/// Scans every model in order and keeps those whose ReportID equals aID. For example, with
		/// models for reports 3, 5 and 3, asking for 3 returns two models, and asking for 7 returns
		/// null. A model that is not an SgReportParameterModel makes the cast throw.
		/// </summary>
		public virtual IList GetModelsByReportID(int aID)
		{
			ArrayList lList = new ArrayList();
			IList lReportParameters = this.GetModels();
			int index = 0;
			int count = lReportParameters.Count;
			SgReportParameterModel lModel;

			for (; index < count; index++)
			{
				lModel = (SgReportParameterModel)lReportParameters[index];
				if (lModel.ReportID == aID)
				{
					lList.Add(lModel);
				}
			}
			if (lList.Count > 0)
			{
				return lList;
			}
			return null;
		}

		/// <summary>
		/// Keys each matching parameter by its Name. Hashtable.Add throws if two parameters of one
		/// report share a name, or if a name is null.
		/// </summary>
		public virtual Hashtable GetReportParameters(int aReportID)
		{
			Hashtable lList = new Hashtable();
			IList lReportParameters = GetModels();
			int index = 0;
			int count = lReportParameters.Count;
			SgReportParameterModel lModel;

			for (; index < count; index++)
			{
				lModel = (SgReportParameterModel)lReportParameters[index];
				if (lModel.ReportID == aReportID)
				{
					lList.Add(lModel.Name, lModel);
				}
			}
			if (lList.Count > 0)
			{
				return lList;
			}
			return null;
		}

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			// The model is built with a null second argument.
			return new SgReportParameterModel(aElement,null);
		}

		#endregion
	}
}
