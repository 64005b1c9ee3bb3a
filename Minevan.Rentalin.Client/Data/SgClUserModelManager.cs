/*
 * Client-side manager for user records. It names their XML elements, builds SgUserModel instances
 * from XML and filters loaded users by state. It also supplies the icon, path, search type and
 * display name used when users are listed or searched.
 */
using System;
using System.Xml;
using System.Collections;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.Data
{
    public class SgClUserModelManager : SgClModelManager, ISgUserModelManager
    {
        #region ISgClModelManager Members

        public SgClUserModelManager()
		{}

		public override string ModelManagerSerializableName
		{
			get{return "Users"; }
		}

		public override string ModelSerializableName
		{
			get{return "User"; }
		}

        public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
            return new SgUserModel(aElement, null);
		}
		#endregion
		#region ISgUserModelManager Members
        /// <summary>
        /// Walks GetModels() by index and returns a new list of the users whose UserState equals
        /// aUserState; the list is empty when none match.
        /// </summary>
        public virtual IList GetModelsByUserState(SgUserState aUserState)
        {
            ArrayList Response = new ArrayList();
            IList aList = GetModels();
            int Count = aList.Count;
            SgUserModel User;
            for (int i = 0; i < Count; i++)
            {
                User = (SgUserModel)aList[i];
                if (User.UserState.Equals(aUserState))
                    Response.Add(User);
            }
            return Response;        
        }
        #endregion
        /// <summary>
        /// Every ID gets the same path: the ImagesPath configuration value with each backslash
        /// doubled, followed by the user icon file name.
        /// </summary>
        public override string GetIconPath(int aID)
        {
            return SgClApplication.Application.ConfigurationReader["ImagesPath"].Replace(@"\",@"\\") + @"\Usuario 16.ico";
        }
        public override string GetObjectPath(int aID)
        {
            return "";
        }

        protected override string SearchType
        {
            get { return SgSearchItemType.Users_System.ToString(); }
        }
        public override string ShowedName
        {
            get { return "Usuario"; }
        }
    }
}
