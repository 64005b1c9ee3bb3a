/*
 * Describes one dimension level as two parallel lists: Values holds member names, and SafeToDelete
 * holds one bool for the value at the same index. The lists are filled either from stored
 * search-term models, where the flag is computed, or from an ADOMD level, where the flag is always
 * false.
 */
using System;
using System.Collections;
using Minevan.Rentalin.Common.Data;
using Microsoft.AnalysisServices.AdomdClient;

namespace Minevan.Rentalin.Common.CubeSchema
{
    public class SgLevelSchema
    {
        protected String mName;
        protected SgCubeSchema mCube;
        protected SgDimensionSchema mDimension;
        protected ArrayList mValues;
        protected ArrayList mSafeToDelete;


        public SgLevelSchema(String aName, SgCubeSchema aCube, SgDimensionSchema aDimension)
        {
            mName = aName;
            mCube = aCube;
            mDimension = aDimension;
            mValues = new ArrayList();
            mSafeToDelete = new ArrayList();
        }

        public SgLevelSchema()
        {
            mName = "";
            mCube = null;
            mDimension = null;
            mValues = new ArrayList();
            mSafeToDelete = new ArrayList();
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

        public SgDimensionSchema Dimension
        {
            get { return mDimension; }
            set { mDimension = value; }
        }

        public ArrayList Values
        {
            get { return mValues; }
        }

        public ArrayList SafeToDelete
        {
            get { return mSafeToDelete; }
        }

        public String UniqueName
        {
            // Extends the dimension's unique name, so "[Sales].[Time]" and level "Year" give
            // "[Sales].[Time].[Year]". Both mDimension and its cube must be set.
            get { return mDimension.UniqueName + ".[" + mName + "]"; }
        }


        public void FillFromModelManager(int aCubeID,
                                         ISgCubeSearchTermModelManager aCubeSearchTermModelManager,
                                         ISgSearchTermModelManager aSearchTermModelManager)
        {
            // Reads Dimension.Name, so the dimension must be set before this call. The returned
            // models link this cube, dimension and level to search terms.
            IList cubeSearchTermModels = aCubeSearchTermModelManager.GetModelsByCubeIDDimensionLevel(aCubeID, Dimension.Name, mName);
            SgSearchTermModel searchTerm;

            foreach (SgCubeSearchTermModel cubeSearchTermModel in cubeSearchTermModels)
            {
                searchTerm = (SgSearchTermModel)aSearchTermModelManager.GetModelByID(cubeSearchTermModel.SearchTermID);
                mValues.Add(searchTerm.Term);
                // The flag is true only when CountByTermID returns exactly 1 for the term; any
                // other count, including 0 or 2, gives false.
                mSafeToDelete.Add(aCubeSearchTermModelManager.CountByTermID(searchTerm.ID) == 1);
            }
        }

        public void FillFromCubeFileSchema(Level aLevel)
        {
            mName = aLevel.Name;
            MemberCollection memberCollection = aLevel.GetMembers();
            foreach (Member member in memberCollection)
            {
                mValues.Add(member.Name);
                mSafeToDelete.Add(false);
            }
        }
    }
}
