/*
 * Manages license records in the license table, maps rows and XML elements to SgLicenseModel, and
 * picks the license with the latest creation date and time.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;

using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Server.App;

namespace Minevan.Rentalin.Server.Data
{
	public class SgSrvLicenseModelManager : SgSrvModelManager, ISgLicenseModelManager
	{
		#region Constructors
		//--------------------------------------------------------------------------------------------------
		// Constructor
		//--------------------------------------------------------------------------------------------------	
		public SgSrvLicenseModelManager()
		{
		}
		#endregion

		#region Identity
		//------------------------------------------------------------
		// Identity
		//------------------------------------------------------------
		public override string ModelManagerSerializableName
		{
			get	{return "Licenses";}
		}
		public override string ModelSerializableName
		{
			get	{return "License";}
		}
		public override string DbTableName
		{
			get	{return "license";}
		}
		#endregion
		
		#region Serialization
		//------------------------------------------------------------
		// Serialization
		//------------------------------------------------------------
		public override DxModel GetModelFromDataRow(DataRow aRow)
		{
			return new SgLicenseModel(aRow);
		}

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgLicenseModel(aElement,null);
		}
		#endregion		
		
		#region ISgLicenseModelManager
		//------------------------------------------------------------
		// ISgLicenseModelManager
		//------------------------------------------------------------		
		public SgLicenseModel GetLastLicenseModel()
		{
			IList zModels = GetModels();
			// Returns null when there are no models; an empty list also gives null, because no
			// license is chosen from it.
			if(zModels == null)
				return null;

			// Starts at the earliest DateTime, so any license created after the first moment of
			// year 1 can win. The comparison is strict, so when two licenses share the latest
			// moment, the first one in the list is kept.
			DateTime zMaxDateTime = new DateTime(1,1,1);
			SgLicenseModel zLastLicenseModel = null;
			foreach(SgLicenseModel zModel in zModels)
			{
				// Creation date and time are stored separately and are combined before comparing.
				DateTime zDateTime = SgDateTimeTools.ToDateTime(zModel.CreationDate,zModel.CreationTime);
				if(zDateTime > zMaxDateTime)
				{
					zMaxDateTime = zDateTime;
					zLastLicenseModel = zModel;
				}
			}

			return zLastLicenseModel;			
		}
		#endregion
	}
}
