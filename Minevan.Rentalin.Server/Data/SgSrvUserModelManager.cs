using System;
using System.Data;
using System.Xml;
using System.Collections;
using Minevan.Rentalin.Server.App;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Remote;
using Minevan.Rentalin.Server.Data;
using Minevan.Rentalin.Common.Tools;
using System.Collections.Generic;
using Minevan.Core.Data;
using Minevan.Core.App;
using Lucene.Net.Index;
using Lucene.Net.Documents;

namespace Minevan.Rentalin.Server.Data
{
    /// <summary>
    /// Implements the ISgUserModelManager interface for the user model on the server-side.
    /// Methods implemented in this class offer the following advantages:
    /// When using .NET remoting, the methods are invoked by the
    /// client system on the server (this class is instanced and works on the server)
    /// </summary>
    public class SgSrvUserModelManager :
        SgSrvModelManager,
        ISgUserModelManager
    {

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SgSrvUserModelManager() 
            : base() 
        {
        }

        #region Methods
        /// <summary>
        /// Property that indicates the name to use when serializing a list of models.
        /// 
        /// </summary>
        public override string ModelManagerSerializableName
        {
            get
            {
                return "Users";
            }
        }
        /// <summary>
        /// Name
        /// </summary>
        public override string ModelSerializableName
        {
            get
            {
                return "User";
            }
        }

        /// <summary>
        /// Property that indicates the name of the table that stores data for this model on the data base.
        /// </summary>
        public override string DbTableName
        {
            get { return "user"; }
        }

        /// <summary>
        /// Constructs and returns a model from data in a data row.
        /// </summary>
        /// <param name="aRow">Datarow holding model data.</param>
        /// <returns>Requested model.</returns>
        public override DxModel GetModelFromDataRow(DataRow aRow)
        {
            return new SgUserModel(aRow);
        }

        /// <summary>
        /// Constructs and returns a model from data in a XML element.
        /// </summary>
        /// <param name="aElement">XML element holding model data.</param>
        /// <returns>Requested model.</returns>
        public override SgModel GetModelFromXmlElement(XmlElement aElement)
        {
            // No es necesari  instanciar  amb la StubClass
            return new SgUserModel(aElement, null);

        }


        /// <summary>
        /// Gets the users in the user manager that have the specified user state.
        /// </summary>
        /// <param name="aUserState">User state of the requested users.</param>
        /// <returns>List of users with the indicated user state.</returns>
        public virtual IList GetModelsByUserState(SgUserState aUserState)
        {
            // Filters the full list from GetModels. Every model must be an SgUserModel or the cast
            // throws InvalidCastException. An empty manager gives an empty list.
            ArrayList userList = new ArrayList();
            IList mods = GetModels();
            int num = mods.Count;
            for (int i = 0; i < num; ++i)
            {
                SgUserModel user = (SgUserModel) mods[i];
                if (user.UserState.Equals(aUserState)) 
                {
                    userList.Add(user);
                }
            }
            return userList;
        }

        /// <summary>
        /// Retrieves the models in the model manager that match a string of words with the models name, folder and/or description.
        /// If a search items name, folder or description contains any of the words in the string, they are considered a match.
        /// </summary>
        /// <param name="aSearchParametersDocument">XML document that represents a search parameters object.</param>
        /// <returns>Search results object containing the requested search items and search parameters used to request them.</returns>
        public override SgSearchResults SearchModels(XmlDocument aSearchParametersDocument)
        {
            // Only the document element is read. It becomes user-specific search parameters, which
            // are passed to the overload taking a parameters object.
            SgUserSearchParameters aSearchParameters 
                = new SgUserSearchParameters(aSearchParametersDocument.DocumentElement);

            return this.SearchModels(aSearchParameters);                

        }

        /// <summary>
        /// Contructs the SQL query to search model data from database tables.
        /// </summary>
        /// <param name="aSearchParameters">Search parameters that determine the results.</param>
        /// <returns>String containing the SQL query used to search the models.</returns>
        protected override string GetSQLSearchQueryForSearchParameters(SgSearchParameters aSearchParameters)
        {
            // The table name is wrapped in the connector's enclosing character. With text
            // attributes name and description the clause is shaped as WHERE (UPPER(name) LIKE
            // UPPER('%words%') OR UPPER(description) LIKE UPPER('%words%') ), using the
            // connector's own upper function, quote and wildcard.
            string sqlSearchClause = "SELECT id FROM " +
                                      DbConnector.ParameterEnclosingChar + DbTableName + DbConnector.ParameterEnclosingChar + " WHERE (";

            // String search fields in model 
            Hashtable searchAttributes = aSearchParameters.GetSearchAttributes();

            ICollection searchAttributeNames = searchAttributes.Keys;
            int tot = 0;
            foreach (string attToSearch in searchAttributeNames)
            {
                System.Type valueType = (System.Type)searchAttributes[attToSearch];
                // Boolean attributes get no condition. Every other attribute gets a
                // case-insensitive contains-match on the normalized search words.
                if (!(valueType.Equals(typeof(bool))))
                {
                    // tot counts the conditions already written, so OR goes only between
                    // conditions and never before the first.
                    if (tot > 0)
                    {
                        sqlSearchClause += " OR ";
                    }
                    sqlSearchClause += DbConnector.UpperWord + "(" + attToSearch + ") LIKE " + DbConnector.UpperWord + "(" + DbConnector.StringEnclosingChar + DbConnector.WildcardChar + DbConnector.Normalize(aSearchParameters.SearchWords) + DbConnector.WildcardChar + DbConnector.StringEnclosingChar + ")";
                    tot++;
                }
            }

            sqlSearchClause += " ) ";

            // user id in model 
            if (aSearchParameters.UserId > 0) 
            {
                sqlSearchClause += " AND creationuserid = " + aSearchParameters.UserId;
            }
            // Last change date in model
            SgSrvApplication.Application.Log.Write(this, "Update type:{0}", DxLogLevel.DEBUG, aSearchParameters.UpdateType);
            // The minimum date is compared in its ToIntDate integer form against either
            // creationdate or lastchangedate. Any other update type adds no date condition.
            switch (aSearchParameters.UpdateType)
            {
                case DxSearchParameters.DxSearchItemUpdateType.CreationDate:
                    sqlSearchClause += " AND creationdate >= " +
                                            SgDateTimeTools.ToIntDate(aSearchParameters.GetModificationMinDate());
                    break;
                case DxSearchParameters.DxSearchItemUpdateType.LastChangeDate:
                    sqlSearchClause += " AND lastchangedate >= " +
                                            SgDateTimeTools.ToIntDate(aSearchParameters.GetModificationMinDate());
                    break;
                default:
                    break;
            }
            //Excluimos los usuario borrados
            sqlSearchClause += " AND userstate <> " + DbConnector.StringEnclosingChar +
                                    SgUserState.Deleted.ToString() + DbConnector.StringEnclosingChar;
            return sqlSearchClause;
        }

        /// <summary>
        /// Property that indicates the implemented type of search item.
        /// </summary>
        public override SgSearchItemType SearchItemType
        {
            get { return SgSearchItemType.User; }
        }

        /// <summary>
        /// Alta indexado
        /// </summary>
        public override void  AddModelToIndex(DxModel aModel, IndexWriter aWriter)
        {
            SgSrvApplication.Application.Log.Write(this, "AddModelToIndex:IN", DxLogLevel.INFORMATION);
            //Si es usuario borrado no lo indexamos
            SgUserModel user = (SgUserModel)aModel;
            // The cast throws if the model is not an SgUserModel. Deleted users get no document,
            // but the IndexModelAdded line is still logged for them.
            if (user.UserState != SgUserState.Deleted)
            {
                Document doc = null;
                doc = new Document();

                // Every field is stored and tokenized. The id and type fields identify which model
                // and which search item type a hit belongs to.
                doc.Add(new Field("id", aModel.ID.ToString(), Field.Store.YES, Field.Index.TOKENIZED));
                doc.Add(new Field("type", SearchItemType.ToString(), Field.Store.YES, Field.Index.TOKENIZED));
                doc.Add(new Field("name", aModel.Name, Field.Store.YES, Field.Index.TOKENIZED));
                // The folder field holds the path from GetObjectPath for this model's ID.
                doc.Add(new Field("folder", GetObjectPath(aModel.ID), Field.Store.YES, Field.Index.TOKENIZED));
                doc.Add(new Field("description", aModel.Description, Field.Store.YES, Field.Index.TOKENIZED));
                doc.Add(new Field("creationuserid", user.CreationUserID.ToString(), Field.Store.YES, Field.Index.TOKENIZED));
                doc.Add(new Field("creationdate", user.CreationDate.ToString(), Field.Store.YES, Field.Index.TOKENIZED));
                doc.Add(new Field("modificationdate", user.LastChangeDate.ToString(), Field.Store.YES, Field.Index.TOKENIZED));

                SgSrvApplication.Application.Log.Write(this, "IndexModelAdding id:" + aModel.ID + " type:" + SearchItemType, DxLogLevel.INFORMATION);
                aWriter.AddDocument(doc);
            }
            SgSrvApplication.Application.Log.Write(this, "IndexModelAdded id:" + aModel.ID + " type:" + SearchItemType, DxLogLevel.INFORMATION);
            SgSrvApplication.Application.Log.Write(this, "AddModelToIndex:OUT", DxLogLevel.INFORMATION);

        }

        #endregion
    }
}
