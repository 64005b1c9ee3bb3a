/*
 * Keeps an in-memory table of models keyed by ID, raises Added, Edited and Removed events as that
 * table changes, and turns the models into HTML result blocks for a search panel. Search runs two
 * ways: one overload filters the in-memory models directly, and another hands the same criteria to
 * the application's model searcher, which queries the Lucene documents that AddToIndex writes with
 * matching field names. Rendering starts from a fixed HTML template full of placeholder tokens,
 * appends action links and closing tags, then replaces the tokens with icon, name, previews and
 * folder path. Subclasses steer all of this through SearchType, ShowedName, RelatedFields and
 * PreviewElementsHashtable. SearchType must parse as an SgSearchItemType for indexing and action
 * links to work.
 */
using System;
using System.Collections;
using System.Net;
using System.Xml;
using Minevan.Rentalin.Client.App;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Client.UI;
using Minevan.Rentalin.Client.UI.Controls.Base.Search;
using Minevan.Rentalin.Client.UI.Controls.Search;
using Lucene.Net.Index;
using Lucene.Net.Documents;

namespace Minevan.Rentalin.Client.Data
{
    /// <summary>
    /// Base for client-side model managers. The model table belongs to each instance, while the
    /// preview label table is static and so is shared by every subclass.
    /// </summary>
    public abstract class SgClModelManager : SgModelManager
    {
        /// <summary>
        /// Maps model ID to DxModel. Every lookup, search and render in this class reads from it.
        /// </summary>
        protected Hashtable mModelHashTable;
        /// <summary>
        /// Maps field name to display label for previews. It is static, so it is shared by all
        /// managers and filled once through PreviewElementsHashtable.
        /// </summary>
        protected static Hashtable mPreviewElementsHashtable;
        public static Hashtable mRelatedFields;

        public SgClModelManager()
        {
            mModelHashTable = new Hashtable();
        }

        public override void AddModel(DxModel aModel)
        {
            // A model whose ID is already present is ignored and no Added event fires, so the
            // first instance stays in the table.
            if (mModelHashTable.ContainsKey(aModel.ID))
                return;

            mModelHashTable.Add(aModel.ID, aModel);
            OnModelAdded(new DxModelUpdatedEventArgs(aModel, DxModelUpdateType.Added));
        }

        public override void UpdateModel(DxModel aModel)
        {
            // Only replaces an existing entry. An unknown ID is dropped without an Edited event,
            // so callers must AddModel first.
            if (!mModelHashTable.ContainsKey(aModel.ID))
                return;

            mModelHashTable[aModel.ID] = aModel;

            OnModelEdited(new DxModelUpdatedEventArgs(aModel, DxModelUpdateType.Edited));
        }

        public override DxModel GetModelByID(int aID)
        {
            // The Hashtable indexer yields null for a missing key, so an unknown ID returns null
            // rather than throwing. RemoveModel and GetModels(IList) rely on this.
            return (DxModel)(mModelHashTable[aID]);
        }

        public override IList GetModels()
        {
            // Copies the values into a new list, so callers can change the list without touching
            // the table. Order follows Hashtable enumeration, not insertion order.
            ArrayList list = new ArrayList();

            foreach (DxModel xModel in mModelHashTable.Values)
            {
                list.Add(xModel);
            }

            return list;
        }

        public override void RemoveModel(int aID)
        {
            DxModel xModel = GetModelByID(aID);

            // Unknown IDs are a no-op. Otherwise the event carries the model that was looked up
            // before removal.
            if (xModel == null)
                return;
            mModelHashTable.Remove(aID);
            OnModelRemoved(new DxModelUpdatedEventArgs(xModel, DxModelUpdateType.Removed));
        }

        public override bool ContainsModelByID(int aID)
        {
            if (mModelHashTable.ContainsKey(aID))
                return true;

            return false;
        }

        public virtual DxSearchResults2 SearchModels(SgSearchParameters aSearchParameters, DxSearchResults2 aSearchResults)
        {
            // Rebuilds a fresh parameter object from the serialized XML so the search reads a
            // copy. The original object is still used below for the item type and the minimum
            // date.
            XmlDocument xSearchParametersDocument = aSearchParameters == null ? null : aSearchParameters.Serialize();
            SgSearchParameters xSearchParameters = new SgSearchParameters(xSearchParametersDocument.DocumentElement);

            // When the caller supplies a results object, it is passed to the searcher as the one
            // to fill, and whatever the searcher returns replaces it.
            DxSearchResults2 toReturn = new DxSearchResults2();
            if (aSearchResults != null)
            {
                toReturn = aSearchResults;
            }

            String xSearchedItemType = aSearchParameters.SearchItemType.ToString();

            // The field names used here (id, creationuserid, creationdate, modificationdate) are
            // the ones AddToIndex writes, so renaming either side breaks the match.
            String xResultFieldName = "id";
            String xSearchWords = xSearchParameters.SearchWords;
            ArrayList xSearchFields = new ArrayList();
            // Each search attribute key becomes a field searched for the words; for example, keys
            // name and description search both indexed fields.
            Hashtable xSearchAttributes = xSearchParameters.GetSearchAttributes();
            foreach (Object xKey in xSearchAttributes.Keys)
            {
                xSearchFields.Add((String)xKey);
            }

            String xFilterFieldName1 = null;
            String xFilterFieldValue1 = null;
            // A creator filter is added only for positive user IDs. Zero or negative means no
            // restriction by creator.
            if (xSearchParameters.UserId > 0)
            {
                xFilterFieldName1 = "creationuserid";
                xFilterFieldValue1 = xSearchParameters.UserId.ToString();
            }
            String xFilterFieldName2 = null;
            String xFilterFieldValue2Gte = null;
            String xFilterFieldValue2Lt = null;
            String xFilterFieldName3 = null;
            String xFilterFieldValue3Gte = null;
            String xFilterFieldValue3Lt = null;
            // At most one date range is set, on creation or on modification, from the minimum date
            // up to now. Both ends are converted by SgDateTimeTools.ToIntDate to match the integer
            // dates written to the index. Other update types leave both ranges null.
            switch (xSearchParameters.UpdateType)
            {
                case DxSearchParameters.DxSearchItemUpdateType.Creation:
                    xFilterFieldName2 = "creationdate";
                    xFilterFieldValue2Gte   = SgDateTimeTools.ToIntDate(((DxSearchParameters)aSearchParameters).GetModificationMinDate()).ToString();
                    xFilterFieldValue2Lt = SgDateTimeTools.ToIntDate(System.DateTime.Now).ToString();
                    break;
                case DxSearchParameters.DxSearchItemUpdateType.LastModification:
                    xFilterFieldName3 = "modificationdate";
                    xFilterFieldValue3Gte = SgDateTimeTools.ToIntDate(((DxSearchParameters)aSearchParameters).GetModificationMinDate()).ToString();
                    xFilterFieldValue3Lt = SgDateTimeTools.ToIntDate(System.DateTime.Now).ToString();
                    break;
            }

            // The two nulls fill searcher parameters this manager does not use. Filter name and
            // value arguments stay null when the branches above did not set them.
            toReturn = SgClApplication.Application.ModelSearcher.SearchModels(xSearchedItemType, xResultFieldName, xSearchWords, xSearchFields,
                null, null, xFilterFieldName1, xFilterFieldValue1, xFilterFieldName2, xFilterFieldValue2Gte, xFilterFieldValue2Lt,
                xFilterFieldName3, xFilterFieldValue3Gte, xFilterFieldValue3Lt,
                toReturn);

            return toReturn;
        }

        public override SgSearchResults SearchModels(SgSearchParameters aSearchParameters)
        {
            XmlDocument xSearchParametersDocument = aSearchParameters == null ? null : aSearchParameters.Serialize();
            SgSearchParameters xSearchParameters = new SgSearchParameters(xSearchParametersDocument.DocumentElement);

            // Scans only the models loaded into this manager's table; no index is involved.
            SgSearchResults xResult = new SgSearchResults();

            foreach(SgModel xModel in mModelHashTable.Values)
            {
                // Re-read for every model. A model matches when any listed attribute contains the
                // search words.
                Hashtable xSearchAttributes = xSearchParameters.GetSearchAttributes();
                
                bool xMatch=false;
                int xModelId=0;

                // Keys other than name and description are ignored, and the first hit stops the
                // key loop.
                foreach(Object xKey in xSearchAttributes.Keys)
                {
                    string xSearchAttribute = (string)xKey;
                    if(xMatch==true)
                        break;

                    switch(xSearchAttribute)
                    {
                        case "name":
                            // This is a case-insensitive substring test: the words "sal" match the
                            // name "Sales Q1" because "sales q1".IndexOf("sal") is 0. On a miss,
                            // continue moves on to the next key.
                            if(xModel.Name.ToLower().IndexOf(aSearchParameters.SearchWords.ToLower()) < 0)
                                continue;
                            else {
                                xMatch=true;
                                xModelId=xModel.ID;
                            }
                            break;

                        case "description":
                            if(xModel.Description.ToLower().IndexOf(aSearchParameters.SearchWords.ToLower()) >= 0) {
                                xMatch=true;
                                xModelId=xModel.ID;
                            }
                            break;
                    }
                }

                // The user and date filters run only after a text match, and they can only turn
                // that match off.
                if(xMatch==true)
                {
                    if (xSearchParameters.UserId > 0 && ((SgModel)xModel).CreationUserID != xSearchParameters.UserId)
                        xMatch = false;

                    if (xMatch == true)
                    {
                        // Models created or changed before the minimum date, compared as integer
                        // dates, are dropped. Other update types skip the date test.
                        switch(xSearchParameters.UpdateType)
                        {
                            case DxSearchParameters.DxSearchItemUpdateType.Creation:
                                if (((SgModel)xModel).CreationDate 
                                    < SgDateTimeTools.ToIntDate(((DxSearchParameters)aSearchParameters).GetModificationMinDate()))
                                    xMatch = false;
                                break;
                            case DxSearchParameters.DxSearchItemUpdateType.LastModification:
                                if (((SgModel)xModel).LastChangeDate
                                    < SgDateTimeTools.ToIntDate(((DxSearchParameters)aSearchParameters).GetModificationMinDate()))
                                    xMatch = false;
                                break;
                        }
                    }
                }

                // Each hit is recorded with the item type string and the ID captured at match
                // time.
                if (xMatch == true)
                    xResult.AddResult(xSearchParameters.SearchItemType.ToString(), xModelId);
            }

            return xResult;
        }

        public override SgSearchResults SearchModels(XmlDocument aSearchParametersDocument)
        {
            // Rebuilds the parameters from the XML root element and runs the in-memory search, not
            // the index search.
            SgSearchParameters xSearchParameters = new SgSearchParameters(aSearchParametersDocument.DocumentElement);
            return SearchModels(xSearchParameters);
        }

        public override IList GetModels(IList aIDs)
        {
            ArrayList xModels = new ArrayList();
            DxModel xModel;

            // Each ID is resolved in order, and a model already in the list is not added again, so
            // duplicate IDs give one entry. An unknown ID resolves to null, which is added at most
            // once.
            foreach (int xModelId in aIDs)
            {
                xModel = GetModelByID(xModelId);

                if (!xModels.Contains(xModel))
                    xModels.Add(GetModelByID(xModelId));
            }

            return xModels;
        }

        public virtual void AddToIndex(IndexWriter aWriter)
        {
            // SearchType is parsed case-insensitively into SgSearchItemType. A subclass that keeps
            // the base null SearchType makes Enum.Parse throw before anything is indexed.
            SgModelSearchUIDescriptor xSearchUIDescriptor = UI.SgClModelUITools.ModelUITools.GetSearchUIDescriptorBySearchItemType(
                (SgSearchItemType)Enum.Parse(typeof(SgSearchItemType), this.SearchType, true));

            Document xDocument = null;
            IList xModels = GetModels();

            // Writes one Lucene document per model. Every field is stored and tokenized, with
            // numeric values written as their ToString text.
            foreach (SgModel xModel in xModels)
            {
                xDocument = new Document();

                xDocument.Add(new Field("id", xModel.ID.ToString(), Field.Store.YES, Field.Index.TOKENIZED));
                xDocument.Add(new Field("type", xSearchUIDescriptor.SearchItemType.ToString(), Field.Store.YES, Field.Index.TOKENIZED));
                xDocument.Add(new Field("name", xModel.Name, Field.Store.YES, Field.Index.TOKENIZED));
                xDocument.Add(new Field("description", xModel.Description, Field.Store.YES, Field.Index.TOKENIZED));
                xDocument.Add(new Field("creationuserid", xModel.CreationUserID.ToString(), Field.Store.YES, Field.Index.TOKENIZED));
                xDocument.Add(new Field("creationdate", xModel.CreationDate.ToString(), Field.Store.YES, Field.Index.TOKENIZED));
                xDocument.Add(new Field("modificationdate", xModel.LastChangeDate.ToString(), Field.Store.YES, Field.Index.TOKENIZED));

                // The writer is not closed here; the caller keeps ownership of it.
                aWriter.AddDocument(xDocument);
            }
        }

        #region SearchResults

        /// <summary>
        /// Names the SgSearchItemType this manager serves. It is null in the base, so subclasses
        /// must override it before parsing code such as GetModelUIInfo and AddToIndex is used.
        /// </summary>
        protected virtual string SearchType
        {
            get
            {
                return null;
            }
        }

        public string GetSearchType()
        {
            return this.SearchType;
        }

        /// <summary>
        /// Builds a plain result block: the non-related template, the action links and the closing
        /// tags, then token replacement. Name and description are HTML-encoded. The ID must exist
        /// in the table, since the model's Name and Description are read.
        /// </summary>
        public virtual string GetResult(int aID)
        {
            DxModel xModel = (DxModel)mModelHashTable[aID];

            //Cabecera
            string xResult = FillPreElement();

            //Accion	
            xResult += FillAction(aID).Replace(SgClSearchResultsPanel.ActionNameReplaceString, "Propiedades");

            //Fin elemento
            xResult += FillPosElement();

            //Reemplazo elementos
            xResult = xResult.Replace(SgClSearchResultsPanel.IconPathReplaceString, this.GetIconPath(aID));
            xResult = xResult.Replace(SgClSearchResultsPanel.NameReplaceString, WebUtility.HtmlEncode(xModel.Name));
            xResult = xResult.Replace(SgClSearchResultsPanel.DescriptionReplaceString, WebUtility.HtmlEncode(xModel.Description));
            xResult = xResult.Replace(SgClSearchResultsPanel.PathReplaceString, this.GetObjectPath(aID));

           return xResult;
        }

        public virtual Hashtable PreviewElementsHashtable
        {
            get
            {
                // The table is created lazily and seeded with the description label only while it
                // is empty. A subclass that fills the shared table first therefore keeps its own
                // entries, and the seed is skipped.
                if(mPreviewElementsHashtable== null) 
                {
                    mPreviewElementsHashtable= new Hashtable();
                }

                if(mPreviewElementsHashtable.Count==0) 
                {
                    mPreviewElementsHashtable.Add("description", "Descripción");
                }

                return mPreviewElementsHashtable;
            }
        }

        /// <summary>
        /// Returns the first preview whose field is name, or null when there is none; GetResult
        /// then falls back to the model's own name.
        /// </summary>
        protected  string GetResultPreviewNameValue(DxSearchResult aResult) {
            if(aResult==null) return null;
            if(aResult.PreviewsList==null || aResult.PreviewsList.Count<1)  return null;

            foreach(DxPreview xPreview in aResult.PreviewsList)
            {
                if(xPreview.FieldName=="name")  return xPreview.PreviewString;
            }
            return null;
        }

        /// <summary>
        /// Same lookup for the folder field. Null makes GetResult build the path from the model ID
        /// instead.
        /// </summary>
        protected  string GetResultPreviewFolderValue(DxSearchResult aResult) {
            if(aResult==null) return null;
            if(aResult.PreviewsList==null || aResult.PreviewsList.Count<1)  return null;

            foreach(DxPreview xPreview in aResult.PreviewsList)
            {
                if(xPreview.FieldName=="folder")  return xPreview.PreviewString;
            }

            return null;
        }

        /// <summary>
        /// Builds the one-line preview text. Name and folder previews are skipped, fields without a
        /// label are dropped, and each label is printed once. A later preview with an already used
        /// label sets the see-more flag instead of printing; for example, two description previews
        /// give one line plus a "Ver más" link tagged with the panel ID.
        /// </summary>
        public string GetShortResultPreviews(DxSearchResult aResult, int aResultPanelUniqueID)
        {
            if(aResult==null) return null;
            if(aResult.PreviewsList==null || aResult.PreviewsList.Count<1)  return null;

            string sResult="";
            ArrayList xUsedShowedNames = new ArrayList();

            bool xIsFirst=true;
            bool xShowSeeMore=false;

            foreach(DxPreview xPreview in aResult.PreviewsList)
            {
                if(xPreview.FieldName=="name") continue;
                if(xPreview.FieldName=="folder") continue;
                if(PreviewElementsHashtable.ContainsKey(xPreview.FieldName))
                {
                    if(xUsedShowedNames.Contains((string)PreviewElementsHashtable[xPreview.FieldName]))
                    {
                        xShowSeeMore=true;
                        continue;
                    }

                    if(xIsFirst==true)	
                        xIsFirst=false;
                    else
                        sResult += "<BR>";

                    xUsedShowedNames.Add((string)PreviewElementsHashtable[xPreview.FieldName]);
                    // Line breaks become non-breaking spaces so each preview stays on one line.
                    // The location suffix comes from GetPreviewLocation.
                    sResult +=   
                        "<SPAN class=\"lim\">" + 
                        (string)PreviewElementsHashtable[xPreview.FieldName] +
                        "</SPAN>: " +
                        xPreview.PreviewString.Replace("\r\n", "&nbsp;").Replace("\n", "&nbsp;") +
                        "..." +
                        this.GetPreviewLocation(xPreview);
                }
            }

            // Returns null, not an empty string, when nothing had a label; GetResult uses this to
            // drop the end-line break.
            if(sResult=="")  return null;

            if(xShowSeeMore==true) {
                sResult += "<A resultpaneluniqueid=\"";
                sResult += aResultPanelUniqueID.ToString();
                sResult += "\" style=\"font-style:italic; text-decoration: underline; cursor: hand\" class=\"fl\">Ver más...</A>";
            }

            return sResult;
        }

        /// <summary>
        /// Full version of the preview text: no de-duplication, no see-more link, and line breaks
        /// are kept as br tags.
        /// </summary>
        public string GetCompleteResultPreviews(DxSearchResult aResult)
        {
            if(aResult==null) return null;
            if(aResult.PreviewsList==null || aResult.PreviewsList.Count<1)  return null;

            string sResult="";

            bool xIsFirst=true;
            foreach(DxPreview xPreview in aResult.PreviewsList)
            {
                if(xPreview.FieldName=="name") continue;
                if(xPreview.FieldName=="folder") continue;
                if(PreviewElementsHashtable.ContainsKey(xPreview.FieldName))
                {
                    if(xIsFirst==true)	
                        xIsFirst=false;
                    else
                        sResult += "<BR>";

                    sResult +=   
                        "<SPAN class=\"lim\">" + 
                        (string)PreviewElementsHashtable[xPreview.FieldName] +
                        "</SPAN>: " +
                        xPreview.PreviewString.Replace("\r\n", "<br>").Replace("\n", "<br>") +
                        "..." +
                        this.GetPreviewLocation(xPreview);
                }
            }

            if(sResult=="")  return null;
            return sResult;
        }

        /// <summary>
        /// Reads the first SORT and the first DATE preview and shows each as a dash-prefixed suffix
        /// inside an f span.
        /// </summary>
        public virtual string GetSort(DxSearchResult aResult)
        {
            string xSort=null;
            string xDate=null;
            foreach(DxPreview xPreview in aResult.PreviewsList)
            {
                if(xPreview.FieldName=="SORT") {
                    xSort=xPreview.PreviewString;
                    break;
                }
            }
            foreach(DxPreview xPreview in aResult.PreviewsList)
            {
                if(xPreview.FieldName=="DATE") {
                    xDate=xPreview.PreviewString;
                    break;
                }
            }

            string xDateAndSortString="";
            // Substring(0,4) is the year, (4,2) the month and (6,2) the day, so YYYYMMDD becomes
            // DD/MM/YYYY. Values shorter than eight characters are skipped.
            if(xDate!=null && xDate.Length>=8) {
                xDateAndSortString+="-&nbsp;"+xDate.Substring(6,2)+"/"+xDate.Substring(4,2)+"/"+xDate.Substring(0,4);
            }
            if(xSort!=null) {
                // A SORT value is treated as a date only when it starts with 19 or 20 and has at
                // least eight characters. Anything else is HTML-encoded and shown as text.
                if((xSort.StartsWith("19") || xSort.StartsWith("20")) && xSort.Length>=8) {
                    xDateAndSortString+="-&nbsp;"+xSort.Substring(6,2)+"/"+xSort.Substring(4,2)+"/"+xSort.Substring(0,4);
                    } else {
                    xDateAndSortString+="-&nbsp;"+WebUtility.HtmlEncode(xSort);
                }
            }
            // With no date and no sort the result is an empty string, so the sort token in the
            // template is simply removed.
            if(xDateAndSortString.Length <= 0)  return "";
            return "<SPAN class=\"f\">"+xDateAndSortString+"</SPAN>";
        }

        /// <summary>
        /// Builds a search-panel block for one result. Related results use the alternate template.
        /// The ID, type and sort tokens are filled before the action links and closing tags are
        /// appended.
        /// </summary>
        public virtual string GetResult(DxSearchResult aResult, int aResultPanelUniqueID)
        {
            // Read up front, but needed only when the result carries no name preview.
            DxModel xModel = (DxModel)mModelHashTable[aResult.ID];

            //Cabecera
            string xResult = "";

            if (!aResult.IsRelatedResult)
            {
                xResult = FillPreElement(false);
            }
            else
            {
                xResult = FillPreElement(true);
            }

            xResult = xResult.Replace(SgClSearchResultsPanel.SearchItemIdReplaceString, aResult.ID.ToString());
            xResult = xResult.Replace(SgClSearchResultsPanel.SearchItemTypeReplaceString, this.SearchType);
            xResult = xResult.Replace(SgClSearchResultsPanel.SortItemReplaceString, GetSort(aResult));

            //Accion	
            xResult += FillAction(aResult.ID).Replace(SgClSearchResultsPanel.ActionNameReplaceString, "Propiedades");

            //Fin elemento
            xResult += FillPosElement();

            //Reemplazo elementos
            xResult = xResult.Replace(SgClSearchResultsPanel.IconPathReplaceString, this.GetIconPath(aResult.ID));
            
            // Nombre
            string xResultPreviewNameValue=this.GetResultPreviewNameValue(aResult);
            // A name preview is inserted as given, while the fallback model name is HTML-encoded.
            // Both pass through FillDefaultAction, so they become a link when a default action
            // exists.
            if(xResultPreviewNameValue==null) 
            {
                xResult = xResult.Replace(SgClSearchResultsPanel.NameReplaceString, this.FillDefaultAction(aResult.ID, WebUtility.HtmlEncode(xModel.Name)));
            }
            else 
            {
                xResult = xResult.Replace(SgClSearchResultsPanel.NameReplaceString, this.FillDefaultAction(aResult.ID, xResultPreviewNameValue));
            }

            // Carpeta
            string xResultPreviewFolderValue = this.GetResultPreviewFolderValue(aResult);
            
            // Descripcion
            string xShortPreview = GetShortResultPreviews(aResult, aResultPanelUniqueID);
            
            // Tipo de objeto
            xResult = xResult.Replace(SgClSearchResultsPanel.ObjectTypeReplaceString, this.GetObjectType());

            // Descripcion
            xResult = xResult.Replace(SgClSearchResultsPanel.DescriptionReplaceString, xShortPreview);
            // String.Replace with a null value removes the token, so a null short preview leaves
            // no description. The end-line token becomes a break only when there is preview text
            // before it.
            if(xShortPreview!=null  && xShortPreview.Length>0) 
            {
                xResult = xResult.Replace(SgClSearchResultsPanel.DescriptionEndLineString, "<BR>");
            }
            else
            {
                xResult = xResult.Replace(SgClSearchResultsPanel.DescriptionEndLineString, "");
            }

            // Ruta
            if(xResultPreviewFolderValue==null) 
            {
                // When a folder preview is present, it wins over the path built from the model's
                // data mart and folders.
                xResult = xResult.Replace(SgClSearchResultsPanel.PathReplaceString, this.GetObjectPath(aResult.ID));
            }
            else
            {
                xResult = xResult.Replace(SgClSearchResultsPanel.PathReplaceString, this.GetObjectPath(xResultPreviewFolderValue));
            }

            return xResult;
        }

        public virtual string GetIconPath(int aID)
        {
            // Every backslash in the configured ImagesPath is doubled, then one backslash and
            // Package.ico are appended. Subclasses override this to supply their own icon.
            return SgClApplication.Application.ConfigurationReader["ImagesPath"].Replace("\\", "\\\\") + "\\Package.ico";
        }

        public virtual string GetObjectType()
        {
            // ShowedName is empty in the base, so the base returns an empty string and no type
            // label appears.
            string xTypeString = "<a style=\"\">&nbsp;" + ShowedName + ":</a>";

            if(ShowedName==null || ShowedName=="")
                return "";

            return xTypeString;
        }

        /// <summary>
        /// Maps field name to label for relation previews. It is null in the base, which makes
        /// GetPreviewLocation return an empty string.
        /// </summary>
        public virtual Hashtable RelatedFields
        {
            get
            {
                return null;
            }
        }

        public virtual string GetPreviewLocation(DxPreview aPreview)
        {
            string StartTag = "<SPAN class=\"ln2\">";
            string EndTag = "</SPAN>";
            // Lists the related fields of a preview as "en label: value" pairs separated by
            // commas. The list is wrapped in an ln2 span and ended with a period.
            if(aPreview.AdditionalInfo == null || aPreview.AdditionalInfo.Count == 0)
                return "";

            if(RelatedFields==null) return "";

            bool IsFirstField = true;
            string Relations = "&nbsp;en";
            foreach(DxPreview xRelationPreview in aPreview.AdditionalInfo)
            {
                if(RelatedFields.Contains(xRelationPreview.FieldName))
                {
                    if(IsFirstField == false)
                        Relations += ",";
                    else
                        IsFirstField = false;

                    Relations += "&nbsp;" + RelatedFields[xRelationPreview.FieldName] + ":&nbsp;<B>" + xRelationPreview.PreviewString + "</B>";
                }
            }
            // "&nbsp;en" is eight characters long, so a length above eight means at least one
            // related field was appended; otherwise nothing is shown.
            if(Relations.Length > 8)
            {
                Relations += ".";
                return StartTag + Relations + EndTag;
            }
            else
                return "";
        }
  
        public virtual string GetObjectPath(string aPath)
        {
            // Empty or null paths give an empty string. A folder preview is inserted unencoded,
            // unlike the path built from IDs.
            if(aPath==null || aPath.Length==0) return "";
            return "<SPAN class=\"a\">" + aPath + "</SPAN>" + this.FillActionSeparator();
        }

        public virtual string GetObjectPath(int aID)
        {
            string xPath="";

            // The ID is resolved through the main model's cube manager and then its data mart, so
            // the data mart name is the last path segment.
            SgCubeModel xModel = (SgCubeModel) SgMainModel.MainModel.CubeModelManager.GetModelByID(aID);
            SgDataMartModel xDataMart = (SgDataMartModel) SgMainModel.MainModel.DataMartModelManager.GetModelByID(xModel.DataMartID);
            xPath = xDataMart.Name;
            
            int xFolderID = xDataMart.FolderID;
            // Walks parent folders upward, prefixing each name. For example, data mart Sales in
            // folder B, whose parent A has parent 0, gives A\B\Sales.
            while(xFolderID != 0)
            {
                SgFolderModel xFolder = (SgFolderModel) SgMainModel.MainModel.FolderModelManager.GetModelByID(xFolderID);
                xPath = xFolder.Name + "\\" + xPath;
                
                if(xFolder.ParentFolderID == 0)
                    break;
                xFolderID = xFolder.ParentFolderID;
            }

            // A data mart with folder ID 0 leaves just its name. A non-empty path is HTML-encoded
            // and followed by the action separator.
            if(xPath.Length > 0)
                xPath = "<SPAN class=\"a\">" + WebUtility.HtmlEncode(xPath) + "</SPAN>" + this.FillActionSeparator();

            return xPath;
        }

        private string FillPreElement()
        {
            return this.FillPreElement(false);
        }

        /// <summary>
        /// Non-related results use the g DIV and a plain name, while related ones use g2 and wrap
        /// the name in an underlined anchor. Both templates leave the DIV, TABLE, cell and FONT
        /// open with dollar-delimited tokens inside.
        /// </summary>
        private string FillPreElement(bool aRelativeElement)
        {
            if(aRelativeElement==false)
            {
                return 	"\r\n<DIV class=\"g\" searchitemid=\"$searchitemid$\" searchitemtype=\"$searchitemtype$\">\r\n" +
                    "\t<H2 class=\"r\">\r\n" +
                    "\t\t<IMG alt=\"\" src=\"file:///$icofilepath$\">$objecttype$&nbsp;\r\n" +
                    "\t\t$objectname$ $objectsort$\r\n" +
                    "\t</H2>\r\n" +
                    "\t<TABLE cellSpacing=\"0\" cellPadding=\"0\" border=\"0\" ID=\"Table6\">\r\n" +
                    "\t<TBODY><TR><TD class=\"j\">\r\n" +
                    "\t\t<FONT size=\"-1\">\r\n" +
                    "\t\t\t$objectdescription$\r\n" +
                    "\t\t\t$descriptionendline$\r\n" +
                    "\t\t\t$objectpath$\r\n" +
                    " \t\t\t";
            }
            else
            {
                return 	"\r\n<DIV class=\"g2\" searchitemid=\"$searchitemid$\" searchitemtype=\"$searchitemtype$\">\r\n" +
                    "\t<H2 class=\"r\">\r\n" +
                    "\t\t<IMG alt=\"\" src=\"file:///$icofilepath$\">$objecttype$&nbsp;\r\n" +
                    "\t\t<A style=\"text-decoration: underline; cursor: hand\">$objectname$</A> $objectsort$\r\n" +
                    "\t</H2>\r\n" +
                    "\t<TABLE cellSpacing=\"0\" cellPadding=\"0\" border=\"0\" ID=\"Table6\">\r\n" +
                    "\t<TBODY><TR><TD class=\"j\">\r\n" +
                    "\t\t<FONT size=\"-1\">\r\n" +
                    "\t\t\t$objectdescription$\r\n" +
                    "\t\t\t$descriptionendline$\r\n" +
                    "\t\t\t$objectpath$\r\n" +
                    " \t\t\t";
            }
        }

        private string FillPosElement()
        {
            // Closes, in order, the FONT, cell, row, body, table and DIV left open by
            // FillPreElement.
            return 		"\r\n\t\t</FONT>\r\n\t</TD></TR></TBODY></TABLE>\r\n</DIV>\r\n\t\t\t";
        }

        protected string FillDefaultAction(int aID, string aName)
        {
            string xAction = "";

            SgModelUIInfo xModelUIInfo = GetModelUIInfo();
            string xAcionName = xModelUIInfo.DefaultActionName;

            // An empty DefaultActionName returns the name as is. Otherwise the name becomes an
            // anchor carrying the item type, ID and action name attributes.
            if (xAcionName == "")
            {
                xAction += aName;
            }
            else
            {
                xAction +=
                    "<A " +
                    "searchitemtype=\"" + SearchType + "\" " +
                    "searchitemid=\"" + aID + "\" " +
                    "searchitemactionname=\"" + xModelUIInfo.DefaultActionName + "\" " +
                    "style=\"text-decoration: underline; cursor: hand\">" +
                    aName +
                    "</A>";
            }

            return xAction;
        }

        protected string FillAction(int aID)
        {
            string xActions = "";
            
            SgModelUIInfo xModelUIInfo = GetModelUIInfo();

            // Emits one anchor per action name, joined by the separator; for example, two names
            // give " <A…>first</A>  -  <A…>second</A> ". No action names give an empty string.
            for (int i = 0; i < xModelUIInfo.ActionNames.Count; i++)
            {
                if (i != 0)
                    xActions += " " + this.FillActionSeparator();

                xActions +=
                    " <A " +

                    "searchitemtype=\"" + SearchType + "\" " +
                    "searchitemid=\"" + aID + "\" " +
                    "searchitemactionname=\"" + (string)xModelUIInfo.ActionNames[i] + "\" " +
                    "style=\"text-decoration: underline; cursor: hand\" class=\"fl\">" +
                    (string)xModelUIInfo.ActionNames[i] + "</A> ";
            }

            return xActions;
        }

        protected SgModelUIInfo GetModelUIInfo()
        {
            // Parses SearchType case-insensitively, so it needs the same subclass override as
            // AddToIndex.
            return UI.SgClModelUITools.ModelUITools.GetModelUIInfo((SgSearchItemType)Enum.Parse(typeof(SgSearchItemType), SearchType, true));
        }
        
        protected string FillActionSeparator()
        {
            // Used between action links and after the path, so the path and the actions read as
            // one dash-separated line.
            return " - ";
        }

        /// <summary>
        /// Label shown before the object name by GetObjectType. It is empty in the base.
        /// </summary>
        public virtual string ShowedName
        {
            get
            {
                return "";
            }
        }
        #endregion
    }
}
