/*
 * Builds an in-memory tree that describes one OLAP cube: the cube holds lists of dimensions and
 * measures, each dimension holds levels, and each level holds member values. The tree is filled in
 * one of two ways, either from stored search-term models through the model manager interfaces or
 * by reading a cube file with ADOMD.NET. Every child keeps a reference to its parent, so
 * UniqueName can chain bracketed names: cube "Sales", dimension "Time" and level "Year" give
 * "[Sales].[Time].[Year]". The fill methods only append, so filling the same instance twice
 * repeats its children.
 */
using System;
using System.Collections;
using Minevan.Rentalin.Common.Data;
using Microsoft.AnalysisServices.AdomdClient;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.CubeSchema
{
    public class SgCubeSchema
    {
        protected String mName;
        /// <summary>
        /// Holds SgDimensionSchema items, while mMeasures holds SgMeasureSchema items; only the
        /// cube-file path adds measures.
        /// </summary>
        protected ArrayList mDimensions;
        protected ArrayList mMeasures;

        public SgCubeSchema(String aName)
            : this()
        {
            mName = aName;
        }

        public SgCubeSchema()
        {
            mName = "";
            mDimensions = new ArrayList();
            mMeasures = new ArrayList();
        }

        public String Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public ArrayList Dimensions
        {
            get { return mDimensions; }
        }

        public ArrayList Measures
        {
            get { return mMeasures; }
        }

        /// <summary>
        /// Wraps the name in brackets, so "Sales" becomes "[Sales]"; the unique names of
        /// dimensions, levels and measures are built on top of this one.
        /// </summary>
        public String UniqueName
        {
            get { return "[" + mName + "]"; }
        }



        /// <summary>
        /// Does nothing when the cube search-term manager reports no data for the ID, leaving the
        /// name and lists as they were. Otherwise it takes the name from the cube model and creates
        /// one dimension per returned name, and each dimension then fills its own levels.
        /// </summary>
        public void FillFromModelManager(int aCubeID,
                                  ISgCubeSearchTermModelManager aCubeSearchTermModelManager,
                                  ISgSearchTermModelManager aSearchTermModelManager,
                                  ISgCubeModelManager aCubeModelManager)
        {
            if (aCubeSearchTermModelManager.ExistDataForCubeID(aCubeID))
            {
                IList dimensions = aCubeSearchTermModelManager.GetDimensionsForCubeID(aCubeID);
                SgCubeModel cubeModel = (SgCubeModel)aCubeModelManager.GetModelByID(aCubeID);

                mName = cubeModel.CubeName;
                String dimensionName;
                SgDimensionSchema dimension;

                // Each element is cast to String, so an entry that is not a string throws
                // InvalidCastException.
                foreach (String o in dimensions)
                {
                    dimensionName = o;
                    dimension = new SgDimensionSchema(dimensionName, this);
                    dimension.FillFromModelManager(aCubeID, aCubeSearchTermModelManager, aSearchTermModelManager);

                    mDimensions.Add(dimension);
                }
            }
        }


        /// <summary>
        /// Works like the ID overload but takes the name and ID from a cube model that is already
        /// loaded, so it makes no lookup through the cube model manager.
        /// </summary>
        public void FillFromModelManager(SgCubeModel aCubeModel,
                                           ISgCubeSearchTermModelManager aCubeSearchTermModelManager,
                                           ISgSearchTermModelManager aSearchTermModelManager,
                                           ISgCubeModelManager aCubeModelManager)
        {
            if (aCubeSearchTermModelManager.ExistDataForCubeID(aCubeModel.ID))
            {
                IList dimensions = aCubeSearchTermModelManager.GetDimensionsForCubeID(aCubeModel.ID);

                mName = aCubeModel.CubeName;
                String dimensionName;
                SgDimensionSchema dimension;

                foreach (String o in dimensions)
                {
                    dimensionName = o;
                    dimension = new SgDimensionSchema(dimensionName, this);
                    dimension.FillFromModelManager(aCubeModel.ID, aCubeSearchTermModelManager, aSearchTermModelManager);

                    mDimensions.Add(dimension);
                }
            }
        }

        public void FillFromCubeFileSchema(int aCubeID, String aCubePath)
        {
            // Opens the path as a data source through the MSOLAP.2 provider; only the first cube
            // the connection exposes is read.
            AdomdConnection connection = new AdomdConnection("Provider=MSOLAP.2;Data Source=" + aCubePath + "");
            try
            {
                //get cube
                connection.Open();

                if (connection.Cubes.Count > 0)
                {
                    CubeDef cube = connection.Cubes[0];

                    mName = cube.Name;

                    foreach (Dimension dimension in cube.Dimensions)
                    {
                        // Skips the measures dimension here because measures are collected
                        // separately in the loop below.
                        if (!dimension.DimensionType.Equals(DimensionTypeEnum.Measure))
                        {
                            // Created with an empty name because FillFromCubeFileSchema sets the
                            // name from the ADOMD dimension.
                            SgDimensionSchema schemaDimension = new SgDimensionSchema("", this);
                            schemaDimension.FillFromCubeFileSchema(dimension);
                            mDimensions.Add(schemaDimension);
                        }
                    }
                    foreach (Measure measure in cube.Measures)
                    {
                        SgMeasureSchema schemaMeasure = new SgMeasureSchema(measure.Name, this);
                        mMeasures.Add(schemaMeasure);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception goes back to the caller, and the finally block closes the
                // connection on both the normal and the failing path.
                connection.Close();
                throw ex;
            }
            finally
            {
                //close the connection
                connection.Close();
            }
        }
    }
}
