using System;
using System.IO;
using System.Text;
using System.Collections;
using Lucene.Net.Index;
using Lucene.Net.Analysis;
using Lucene.Net.Documents;
using Lucene.Common.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.CubeSchema;

namespace Lucene.Common.Tools
{
    /// <summary>
    /// Summary description for SgIndexingTools.
    /// </summary>
    public class SgIndexingTools
    {
        #region Public Static Properties
        /// <summary>
        /// Allow store frequencies description by Frecuency ID
        /// </summary>
        public static Hashtable Frequencies = new Hashtable(10);
        #endregion

        /// <summary>
        /// -1 means not set. The getter replaces it with defaultTermsLimit (9000) on the first
        /// read.
        /// </summary>
        static private int termsLimit = -1;
        static private int defaultTermsLimit = 9000;

        static private string defaultField = "terminos";

        #region public properties
        public static int TermsLimit
        {
            get
            {
                if (termsLimit == -1)
                {
                    termsLimit = defaultTermsLimit;
                }
                return termsLimit;
            }
            set
            {
                // Zero or negative values fall back to the default, so TermsLimit is always
                // positive when GetStringArrayListSplited divides by it.
                if (value > 0)
                {
                    termsLimit = value;
                }
                else
                {
                    termsLimit = defaultTermsLimit;
                }
            }
        }
        #endregion

        #region Contructor
        static SgIndexingTools()
        {
            // Keys are the frequency descriptions and values are their ID strings. The empty
            // description maps to "9". The table is filled once, in the static constructor.
            if (Frequencies.Count <= 0)
            {
                Frequencies.Add("Diaria", "0");
                Frequencies.Add("Semanal", "1");
                Frequencies.Add("Quincenal", "2");
                Frequencies.Add("Mensual", "3");
                Frequencies.Add("Bimestral", "4");
                Frequencies.Add("Trimestral", "5");
                Frequencies.Add("Semestral", "6");
                Frequencies.Add("Anual", "7");
                Frequencies.Add("Desconocida", "8");
                Frequencies.Add("", "9");
            }
        }
        #endregion Constructor

        #region Obtain cube properties functions
        /// <summary>
        /// Get the cube schema terms split by the terms limit.
        /// </summary>
        public static ArrayList GetCubeSchemaTerms(SgCubeSchema schema, string cubeCode, Analyzer analyzer)
        {
            StringBuilder builder = new StringBuilder(8192);
            cubeCode = cubeCode == null ? "" : cubeCode;
            string campo = defaultField;
            // Only this cube code indexes just the company names. Every other code, including a
            // null one turned into an empty string, indexes all level values.
            if (cubeCode != "S_BOFUNDE_00_000363")
            {
                FillStringBuilderCubeSchema(schema, builder);
            }
            else
            {
                FillStringBuilderCubeSchemaEvvera(schema, builder);
            }
            ArrayList lines = new ArrayList();

            // Split cube schema property values
            TextReader reader = new StringReader(builder.ToString());
            // Token offsets index straight back into the builder text. This holds only because the
            // reader is built from that same text and the builder is not changed before the split.
            TokenStream stream = analyzer.TokenStream(campo, reader);
            lines = GetStringArrayListSplited(builder, stream);
            return lines;

        }
        #endregion Obtain cube properties functions

        #region Static Methods
        /// <summary>
        /// Add a lucene field on document reading cube model property
        /// </summary>
        /// <param name="document">Lucene Document</param>
        /// <param name="cube">Cube SyGIS Object</param>
        /// <param name="propertyName">Cube property key to read</param>
        /// <param name="fieldName">Field Name to add</param>
        /// <param name="store">Store Type</param>
        /// <param name="index">Index type</param>
        public static void AddFieldFromProperty(Document document, SgCubeModel cube, string propertyName, string fieldName,
                            Field.Store store, Field.Index index)
        {
            AddFieldFromProperty(document, cube, propertyName, fieldName, store, index, IndexValuePreprocessing.None);
        }

        /// <summary>
        /// Add a lucene field on document reading cube model property
        /// </summary>
        /// <param name="document">Lucene Document</param>
        /// <param name="cube">Cube SyGIS Object</param>
        /// <param name="propertyName">Cube property key to read</param>
        /// <param name="fieldName">Field Name to add</param>
        /// <param name="store">Store Type</param>
        /// <param name="index">Index type</param>
        public static void AddFieldFromProperty(Document document, SgCubeModel cube, string propertyName, string fieldName,
                            Field.Store store, Field.Index index, StringBuilder builder, bool addToBuilder)
        {
            AddFieldFromProperty(document, cube, propertyName, fieldName, store, index, IndexValuePreprocessing.None, builder, addToBuilder);

        }

        /// <summary>
        /// Add a lucene field on document reading cube model property
        /// </summary>
        /// <param name="document">Lucene Document</param>
        /// <param name="cube">Cube SyGIS Object</param>
        /// <param name="propertyName">Cube property key to read</param>
        /// <param name="fieldName">Field Name to add</param>
        /// <param name="store">Store Type</param>
        /// <param name="index">Index type</param>
        /// <param name="operation">Enum operation code to do</param>
        public static void AddFieldFromProperty(Document document, SgCubeModel cube, string propertyName, string fieldName,
                            Field.Store store, Field.Index index, IndexValuePreprocessing operation)
        {
            AddFieldFromProperty(document, cube, propertyName, fieldName, store, index, operation, null, false);
        }

        /// <summary>
        /// Add a lucene field on document reading cube model property
        /// </summary>
        /// <param name="document">Lucene Document</param>
        /// <param name="cube">Cube SyGIS Object</param>
        /// <param name="propertyName">Cube property key to read</param>
        /// <param name="fieldName">Field Name to add</param>
        /// <param name="store">Store Type</param>
        /// <param name="index">Index type</param>
        /// <param name="operation">Enum operation code to do</param>
        public static void AddFieldFromProperty(Document document, SgCubeModel cube, string propertyName, string fieldName,
                            Field.Store store, Field.Index index, IndexValuePreprocessing operation, StringBuilder builder, bool addToBuilder)
        {
            // A missing property gives an empty value, and the field is still added. Trim with an
            // empty array removes surrounding white space.
            string fieldValue = cube.Parameters.ContainsKey(propertyName) ? cube.Parameters[propertyName].ToString().Trim(new char[] { }) : "";
            AddFieldValue(document, fieldName, fieldValue, store, index, operation, builder, addToBuilder);
        }

        /// <summary>
        /// Add a lucene value on document Fields
        /// </summary>
        /// <param name="document">Lucene Document</param>
        /// <param name="fieldName">Field Name to add</param>
        /// <param name="fieldValue">Case/cube value on Field Name</param>
        /// <param name="store">Store Type</param>
        /// <param name="index">Index type</param>
        public static void AddFieldValue(Document document, string fieldName, string fieldValue, Field.Store store, Field.Index index)
        {
            AddFieldValue(document, fieldName, fieldValue, store, index, IndexValuePreprocessing.None);
        }

        /// <summary>
        /// Add a lucene value on document Fields
        /// </summary>
        /// <param name="document">Lucene Document</param>
        /// <param name="fieldName">Field Name to add</param>
        /// <param name="fieldValue">Case/cube value on Field Name</param>
        /// <param name="store">Store Type</param>
        /// <param name="index">Index type</param>
        public static void AddFieldValue(Document document, string fieldName, string fieldValue, Field.Store store, Field.Index index,
            StringBuilder builder, bool addToBuilder)
        {
            AddFieldValue(document, fieldName, fieldValue, store, index, IndexValuePreprocessing.None, builder, addToBuilder);
        }

        /// <summary>
        /// Add a lucene value on document Fields
        /// </summary>
        /// <param name="document">Lucene Document</param>
        /// <param name="fieldName">Field Name to add</param>
        /// <param name="fieldValue">Case/cube value on Field Name</param>
        /// <param name="store">Store Type</param>
        /// <param name="index">Index type</param>
        /// <param name="operation">Enum operation code to do</param>
        public static void AddFieldValue(Document document, string fieldName, string fieldValue, Field.Store store, Field.Index index, IndexValuePreprocessing operation)
        {
            AddFieldValue(document, fieldName, fieldValue, store, index, operation, null, false);
        }

        /// <summary>
        /// Add a lucene value on document Fields
        /// </summary>
        /// <param name="document">Lucene Document</param>
        /// <param name="fieldName">Field Name to add</param>
        /// <param name="fieldValue">Case/cube value on Field Name</param>
        /// <param name="store">Store Type</param>
        /// <param name="index">Index type</param>
        /// <param name="operation">Enum operation code to do</param>
        public static void AddFieldValue(Document document, string fieldName, string fieldValue, Field.Store store, Field.Index index, IndexValuePreprocessing operation,
            StringBuilder builder, bool addToBuilder)
        {
            // The preprocessed value is what goes to both the field and the builder. None and any
            // unlisted operation leave the value as given.
            string fieldValueTMP = fieldValue;
            switch (operation)
            {
                case IndexValuePreprocessing.Date:
                    fieldValueTMP = PreprocessingDate(fieldValueTMP);
                    break;
                case IndexValuePreprocessing.Zero2Filled:
                    fieldValueTMP = PreprocessingZeroFilled(fieldValueTMP, 2);
                    break;
                case IndexValuePreprocessing.Zero3Filled:
                    fieldValueTMP = PreprocessingZeroFilled(fieldValueTMP, 3);
                    break;
                case IndexValuePreprocessing.Zero4Filled:
                    fieldValueTMP = PreprocessingZeroFilled(fieldValueTMP, 4);
                    break;
                case IndexValuePreprocessing.Zero8Filled:
                    fieldValueTMP = PreprocessingZeroFilled(fieldValueTMP, 8);
                    break;
                case IndexValuePreprocessing.Zero9Filled:
                    fieldValueTMP = PreprocessingZeroFilled(fieldValueTMP, 9);
                    break;
                case IndexValuePreprocessing.None:
                default:
                    break;
            }
            AddField(document, fieldName, fieldValueTMP, store, index, builder, addToBuilder);
        }

        /// <summary>
        /// Add a lucene field on document Fields
        /// </summary>
        /// <param name="document">Lucene Document</param>
        /// <param name="fieldName">Field Name to add</param>
        /// <param name="fieldValue">Case/cube value on Field Name</param>
        /// <param name="store">Store Type</param>
        /// <param name="index">Index type</param>
        public static void AddField(Document document, string fieldName, string fieldValue, Field.Store store, Field.Index index)
        {
            AddField(document, fieldName, fieldValue, store, index, null, false);
        }

        /// <summary>
        /// Add a lucene field on document Fields
        /// </summary>
        /// <param name="document">Lucene Document</param>
        /// <param name="fieldName">Field Name to add</param>
        /// <param name="fieldValue">Case/cube value on Field Name</param>
        /// <param name="store">Store Type</param>
        /// <param name="index">Index type</param>
        public static void AddField(Document document, string fieldName, string fieldValue, Field.Store store, Field.Index index, StringBuilder builder, bool addToBuilder)
        {
            // builder may be null only when addToBuilder is false. Each value is appended as its
            // own line.
            if (addToBuilder)
            {
                builder.Append(fieldValue);
                builder.Append("\n");
            }
            document.Add(new Field(fieldName, fieldValue, store, index));
        }
        #endregion static methods

        #region Helper Functions
        /// <summary>
        /// Replace "-" chars on date format predocesing the preprocesing action
        /// </summary>
        /// <param name="tmp">Original date to replace chars</param>
        /// <returns>Without scores dates</returns>
        static private String PreprocessingDate(String tmp)
        {
            // For example, "2005-05-31" becomes "20050531". Year-first dates then sort as text in
            // date order.
            return tmp.Replace("-", "");
        }

        /// <summary>
        /// Preprocessing to fill zero to before up to count places
        /// </summary>
        /// <param name="tmp">Value to test, we try to parse to integer to ensure a valid number</param>
        /// <param name="count"></param>
        /// <returns></returns>
        static private String PreprocessingZeroFilled(String tmp, int count)
        {
            // Input that does not parse, including an empty string, becomes 0, so with count 4 it
            // is indexed as "0000".
            int tmp_int = 0;
            try { tmp_int = int.Parse(tmp); }
            catch (Exception) { tmp_int = 0; }
            tmp = "" + tmp_int;
            // Only pads and never cuts. "7" with count 3 becomes "007", and 12345 with count 4
            // stays "12345".
            for (int i = 0, t = tmp.Length; i < count - t; i++)
            {
                tmp = "0" + tmp;
            }
            return tmp;
        }

        /// <summary>
        /// Get a principal or measure dimensions count
        /// </summary>
        /// <param name="schema">Schema</param>
        /// <returns>Count</returns>
        static public int GetDimensionsCount(SgCubeSchema schema)
        {
            int dimensionsCount = schema.Dimensions.Count;
            return dimensionsCount;
        }

        /// <summary>
        /// Get a principal or measure levels count
        /// </summary>
        /// <param name="schema">Schema</param>
        /// <returns>Count</returns>
        static public int GetLevelsCount(SgCubeSchema schema)
        {
            int levelsCount = 0;
            foreach (SgDimensionSchema dimension in schema.Dimensions)
            {
                // Counts the levels of all dimensions together.
                levelsCount += dimension.Levels.Count;
            }
            return levelsCount;
        }

        /// <summary>
        /// Get a principal or measure measures count
        /// </summary>
        /// <param name="schema">Schema</param>
        /// <returns>Count</returns>
        static public int GetMeasuresCount(SgCubeSchema schema)
        {
            int measureCount = schema.Measures.Count;
            return measureCount;
        }

        /// <summary>
        /// Get a report measures count
        /// </summary>
        /// <param name="cube">Cube</param>
        /// <returns>Count</returns>
        static public int GetReportsCount(SgCubeModel cube)
        {
            int reportsCount = cube.SourceReports.Count;
            return reportsCount;
        }

        /// <summary>
        /// Get a complete measures description string
        /// </summary>
        /// <param name="schema">Schema to get information</param>
        /// <returns>String with founded information</returns>
        static public string GetMeasures(SgCubeSchema schema)
        {
            string measures = "";
            bool first = true;
            // Gives one name per line with no trailing newline. A schema with no measures gives an
            // empty string.
            foreach (SgMeasureSchema ms in schema.Measures)
            {
                measures += first ? "" : "\n";
                measures += ms.Name;
                first = false;
            }
            return measures;
        }

        /// <summary>
        /// Get a complete dimensions description string
        /// </summary>
        /// <param name="schema">Schema to get information</param>
        /// <returns>String with founded information</returns>
        static public string GetDimensions(SgCubeSchema schema)
        {
            string dimensions = "";
            bool first = true;
            foreach (SgDimensionSchema d in schema.Dimensions)
            {
                dimensions += first ? "" : "\n";
                dimensions += d.Name;
                first = false;
            }
            return dimensions;
        }

        /// <summary>
        /// Get a complete dimensions levels description string
        /// </summary>
        /// <param name="schema">Schema to get information</param>
        /// <returns>String with founded information</returns>
        static public string GetLevels(SgCubeSchema schema)
        {
            string levels = "";
            bool first = true;
            // Lists the levels of every dimension in dimension order, one per line.
            foreach (SgDimensionSchema d in schema.Dimensions)
            {
                foreach (SgLevelSchema l in d.Levels)
                {
                    levels += first ? "" : "\n";
                    levels += l.Name;
                    first = false;
                }
            }
            return levels;
        }

        /// <summary>
        /// Get a complete report names description string
        /// </summary>
        /// <param name="cubeModel">Cube to get information</param>
        /// <returns>String with founded information</returns>
        static public string GetReportNames(SgCubeModel cubeModel)
        {
            StringBuilder sb = new StringBuilder();
            var _idsList = SgMainModel.MainModel.ReportModelManager.GetReportIDsByCubeID(cubeModel.ID);
            SgModelManager fModelManager = (SgModelManager)SgMainModel.MainModel.ReportModelManager;

            // Joins the report names with single spaces, in the order the report manager returns
            // the IDs. A cube with no reports gives an empty string.
            for (int i = 0; i < _idsList.Count; i++)
            {
                var _report = (SgReportModel)fModelManager.GetModelByID((int)_idsList[i]);
                if (i != 0)
                {
                    sb.Append(" ");
                }
                sb.Append(_report.Name);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Get a complete report informational description string
        /// </summary>
        /// <param name="cubeModel">Cube to get information</param>
        /// <returns>String with founded information</returns>
        static public string GetReportDesc(SgCubeModel cubeModel)
        {
            StringBuilder sb = new StringBuilder();
            var _idsList = SgMainModel.MainModel.ReportModelManager.GetReportIDsByCubeID(cubeModel.ID);
            SgModelManager fModelManager = (SgModelManager)SgMainModel.MainModel.ReportModelManager;

            // Joins the descriptions the same way as GetReportNames: separated by spaces, and
            // empty when there are no reports.
            for (int i = 0; i < _idsList.Count; i++)
            {
                var _report = (SgReportModel)fModelManager.GetModelByID((int)_idsList[i]);
                if (i != 0)
                {
                    sb.Append(" ");
                }
                sb.Append(_report.Description);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Append the cube schema specific properties to a StringBuilder object
        /// </summary>
        /// <param name="schema">Cube Schema Object</param>
        /// <param name="builder">Texto llenado con los terminos</param>
        private static void FillStringBuilderCubeSchema(SgCubeSchema schema, StringBuilder builder)
        {
            // Values of time levels (the dimension "Tiempo" or one of the listed level names) are
            // written only once each. Values of other levels are written every time they appear.
            bool unique = false;
            bool first = true;
            Hashtable terms = new Hashtable();

            string[] timeDims = new string[] { "Tiempo" };
            string[] timeLevels = new string[] { "Año", "Semestre", "Trimestre", "Bimestre", "Mes", "Semana", "Día" };

            ArrayList timeDimsList = new ArrayList(timeDims);
            ArrayList timeLevelsList = new ArrayList(timeLevels);

            foreach (SgDimensionSchema d in schema.Dimensions)
            {
                foreach (SgLevelSchema l in d.Levels)
                {
                    unique = timeDimsList.Contains(d.Name) || timeLevelsList.Contains(l.Name);
                    foreach (string value in l.Values)
                    {
                        // terms holds only time-level values, so a value first written by another
                        // level can still be written again by a time level.
                        if (!unique || !terms.ContainsKey(value))
                        {
                            if (!first)
                            {
                                // Puts a newline between values, but none before the first or
                                // after the last. This gives one value per line for the split that
                                // follows.
                                builder.Append("\n");
                            }
                            builder.Append(value);
                            if (first)
                            {
                                first = false;
                            }
                            if (unique)
                            {
                                terms.Add(value, value);
                            }
                        }
                    }
                    unique = false;
                }
            }
        }

        /// <summary>
        /// Writes only the values of the level "Empresa" in the dimension "Nombre de la Empresa",
        /// one per line. Other dimensions and levels add nothing.
        /// </summary>
        private static void FillStringBuilderCubeSchemaEvvera(SgCubeSchema schema, StringBuilder builder)
        {
            bool first = true;
            foreach (SgDimensionSchema d in schema.Dimensions)
            {
                if (d.Name == "Nombre de la Empresa")
                {
                    foreach (SgLevelSchema l in d.Levels)
                    {
                        if (l.Name == "Empresa")
                        {
                            foreach (string value in l.Values)
                            {
                                if (!first)
                                {
                                    builder.Append("\n");
                                }
                                builder.Append(value);
                                if (first)
                                {
                                    first = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Split Cube Schema String by the terms limit (TermsLimit)
        /// </summary>
        /// <returns>Filter line previosly to be addded</returns>
        private static ArrayList GetStringArrayListSplited(StringBuilder builder, TokenStream stream)
        {
            // Cuts the builder text into chunks by token count. With a limit L, the first chunk
            // ends after token L-1 and each later chunk holds L tokens. For example, with L=3 and
            // 7 tokens, the cuts come after tokens 2 and 5, and the tail holds 6 and 7.
            ArrayList tokenizeList = new ArrayList();

            int offset_init = 0;
            int offset_final = 0;
            int cant = 1;
            try
            {
                Token lastToken = null;
                for (Token token = stream.Next(); token != null; token = stream.Next())
                {
                    // Each chunk runs from the previous cut to the end offset of its last token.
                    // So the separator after a cut starts the next chunk, and text after the last
                    // token returned is in no chunk.
                    if ((cant + 1) % TermsLimit == 0)
                    {
                        offset_final = token.EndOffset();
                        tokenizeList.Add(builder.ToString(offset_init, offset_final - offset_init));
                        offset_init = offset_final;
                    }
                    cant++;
                    lastToken = token;
                }
                // cant is now the token count plus one. When that is a multiple of TermsLimit, the
                // last token already closed a chunk, so no tail is added. With no tokens the list
                // stays empty.
                if (lastToken != null && cant % TermsLimit != 0)
                {
                    offset_final = lastToken.EndOffset();
                    tokenizeList.Add(builder.ToString(offset_init, offset_final - offset_init));
                    offset_init = offset_final;
                }
            }
            finally
            {
                // The stream is closed even when tokenizing throws.
                stream.Close();
            }
            return tokenizeList;
        }
        #endregion Helper Functions
    }
}
