/*
 * Loads cube parameter records from the "cubeparameter" table and turns rows or XML elements into
 * SgCubeParameterModel objects. GetCubeParameters gathers all parameters of one cube into a
 * Hashtable keyed by parameter name.
 */
using System;
using System.Xml;
using System.Data;
using System.Collections;

using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;

namespace Minevan.Rentalin.Server.Data
{
	/// <summary>
	/// El manager de mds parameters del servidor.
	/// </summary>
	public class SgSrvCubeParameterModelManager : SgSrvModelManager, ISgCubeParameterModelManager
	{
		/// <summary>
		/// Constructor por defecto.
		/// </summary>
		public SgSrvCubeParameterModelManager():base()
		{

		}

		public override string ModelManagerSerializableName { get { return "CubeParameters"; } }
        public override String ModelSerializableName { get { return "CubeParameter"; } }
		public override DxModel GetModelFromDataRow(DataRow aRow)
		{
			return new SgCubeParameterModel(aRow);
		}

		public override String DbTableName
		{
			get { return "cubeparameter"; }
		}

		/// <summary>
		/// Devuelve la tabla hash con los parámetros de una vista.
		/// </summary>
		/// <param name="aID">Identificador de la vista.</param>
		/// <returns>Parámetros.</returns>
		public virtual Hashtable GetCubeParameters(int aID)
		{
			SgCubeParameterModel lCubeParameterModel;
            // Selects the rows whose cubeid equals aID. The table name is wrapped in the
            // connector's enclosing character, and the integer ID is appended as text.
            string sql = "SELECT * FROM " +
                         SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar +
                         "cubeparameter" +
                         SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + 
                         " WHERE cubeid = " + aID;
            
			DataSet models = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(sql);
			// Unlike the cube list queries, this returns null, not an empty collection, when there
			// is no table or no row.
			if(models.Tables.Count==0) return null;
			int ind= 0;
			if(models.Tables.Count>1) ind++;
			int n = models.Tables[ind].Rows.Count;
			if(n==0) return null;

			Hashtable CubeParameter = new Hashtable();
			for(int i= 0; i<n; i++)
			{
				DataRow row = models.Tables[ind].Rows[i];	
				lCubeParameterModel = (SgCubeParameterModel) GetModelFromDataRow(row);
				// Hashtable.Add throws an ArgumentException if two rows of the same cube share a
				// parameter name.
				CubeParameter.Add(lCubeParameterModel.Name,lCubeParameterModel); 
			}
			return CubeParameter;
		}
		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgCubeParameterModel(aElement, null);
		}
	}
}
