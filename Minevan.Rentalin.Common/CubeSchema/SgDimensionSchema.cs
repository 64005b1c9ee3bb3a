/*
 * Describes one cube dimension as a named list of SgLevelSchema objects tied to its parent
 * SgCubeSchema. The list is filled either from stored search-term models or from an ADOMD
 * dimension.
 */
using System;
using System.Collections;
using Minevan.Rentalin.Common.Data;
using Microsoft.AnalysisServices.AdomdClient;

namespace Minevan.Rentalin.Common.CubeSchema
{
    public class SgDimensionSchema
    {
        protected String mName;
        protected SgCubeSchema mCube;
        protected ArrayList mLevels;


        public SgDimensionSchema(String aName, SgCubeSchema aCube)
        {
            mName = aName;
            mCube = aCube;
            mLevels = new ArrayList();
        }

        public SgDimensionSchema()
        {
            mName = "";
            mCube = null;
            mLevels = new ArrayList();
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

        public ArrayList Levels
        {
            get { return mLevels; }
        }

        public String UniqueName
        {
            // Depends on mCube, so a dimension made with the parameterless constructor throws
            // NullReferenceException here until Cube is set. For example, "[Sales]" plus "Time"
            // gives "[Sales].[Time]".
            get { return mCube.UniqueName + ".[" + mName + "]"; }
        }


        /// <summary>
        /// Looks up levels by cube ID and this dimension's name, so mName must already be set. Each
        /// level gets this dimension and its cube as parents and then fills its own values.
        /// </summary>
        public void FillFromModelManager(int aCubeID,
                                          ISgCubeSearchTermModelManager aCubeSearchTermModelManager,
                                          ISgSearchTermModelManager aSearchTermModelManager)
        {
            IList levels = aCubeSearchTermModelManager.GetLevelsForCubeDimension(aCubeID, mName);
            String levelName;
            SgLevelSchema level;

            foreach (String o in levels)
            {
                levelName = o;
                level = new SgLevelSchema(levelName, mCube, this);
                level.FillFromModelManager(aCubeID, aCubeSearchTermModelManager, aSearchTermModelManager);

                mLevels.Add(level);
            }
        }

        public void FillFromCubeFileSchema(Dimension aDimension)
        {
            mName = aDimension.Name;
            // Flattens the levels of every hierarchy into one list in hierarchy order, leaving out
            // the "All" level of each hierarchy.
            foreach (Microsoft.AnalysisServices.AdomdClient.Hierarchy hierarchy in aDimension.Hierarchies)
            {
                foreach (Level level in hierarchy.Levels)
                {
                    if(!level.LevelType.Equals(LevelTypeEnum.All))
                    {
                        SgLevelSchema schemaLevel = new SgLevelSchema("", mCube, this);
                        schemaLevel.FillFromCubeFileSchema(level);
                        mLevels.Add(schemaLevel);
                    }
                }
            }
        }
    }
}
