/*
 * Holds one cube measure's name and its parent cube, and builds the measure's unique name under
 * the cube's Measures member.
 */
using System;
using Minevan.Rentalin.Common.Data;
using Microsoft.AnalysisServices.AdomdClient;
namespace Minevan.Rentalin.Common.CubeSchema
{
    public class SgMeasureSchema
    {
        protected String mName;
        protected SgCubeSchema mCube;

        public SgMeasureSchema(String aName, SgCubeSchema aCube)
        {
            mName = aName;
            mCube = aCube;
        }

        public SgMeasureSchema()
        {
            mName = "";
            mCube = null;
        }

        public String Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public SgCubeSchema Cube
        {
            get { return mCube; }
            set { mCube = value; }
        }

        public String UniqueName
        {
            // For example, cube "Sales" and measure "Amount" give "[Sales].[Measures].[Amount]". A
            // null mCube throws NullReferenceException.
            get { return mCube.UniqueName + ".[Measures].[" + mName+"]"; }
        }


        public void FillFromCubeFileSchema(Measure aMeasure)
        {
            mName = aMeasure.Name;
        }
    }
}
