/*
 * Base class for the project's models. It adds the creating user's ID and the creation and
 * last-change stamps to DxModel, and carries them through every persistence path: the XML
 * constructor and Serialize use the same attribute names, the DataRow constructor reads columns
 * with those names, and GetAttributes exposes the stamps under them. Dates and times are packed
 * integers in the layouts given on the properties. Subclasses extend these paths by calling the
 * base first, as SgBlockInfoModel does.
 */
using System;
using System.Collections;
using Minevan.Core.Data;
using System.Data;
using System.Xml;

namespace Minevan.Rentalin.Common.Data
{
    /// <summary>
    /// Clase base para los modelos usados por el proyecto
    /// </summary>
    public abstract class SgModel : DxModel, ICloneable
    {
        #region Member Variables

        protected int mCreationUserID;
        protected int mCreationDate;
        protected int mCreationTime;
        protected int mLastChangeDate;
        protected int mLastChangeTime;

        #endregion

        #region Contructors

        /// <summary>
        /// Leaves the five stamp fields at 0, unlike the ID constructor, which sets fixed default
        /// stamps.
        /// </summary>
        public SgModel()
            : base()
        {
        }

        public SgModel(int aID)
            : base(aID)
        {
            mCreationUserID = 0;
            // The date is an eight-digit year-month-day number and the time is a six-digit
            // hour-minute-second number.
            mCreationDate = 20000101;
            mCreationTime = 120101;
            mLastChangeDate = 20000101;
            mLastChangeTime = 120101;
        }

        public SgModel(XmlElement aElement, SgXmlInstantiator aInstantiator)
            : base(aElement, aInstantiator)
        {
            // GetAttribute returns an empty string for a missing attribute, so int.Parse throws if
            // any of these attributes is absent.
            mCreationUserID = int.Parse(aElement.GetAttribute("creationUserID"));
            mCreationDate = int.Parse(aElement.GetAttribute("creationDate"));
            mCreationTime = int.Parse(aElement.GetAttribute("creationTime"));
            mLastChangeDate = int.Parse(aElement.GetAttribute("lastChangeDate"));
            mLastChangeTime = int.Parse(aElement.GetAttribute("lastChangeTime"));

        }

        public SgModel(DataRow aRow)
            : base(aRow)
        {
            // Each column must hold a boxed int; a DBNull or a value of another numeric type
            // throws InvalidCastException on unboxing.
            mCreationUserID = (int)aRow["creationUserID"];
            mCreationDate = (int)aRow["creationDate"];
            mCreationTime = (int)aRow["creationTime"];
            mLastChangeDate = (int)aRow["lastChangeDate"];
            mLastChangeTime = (int)aRow["lastChangeTime"];
        }

        #endregion

        public override XmlElement Serialize(XmlNode aNode)
        {
            XmlElement e = base.Serialize(aNode);

            e.SetAttribute("creationUserID", mCreationUserID.ToString());
            e.SetAttribute("creationDate", mCreationDate.ToString());
            e.SetAttribute("creationTime", mCreationTime.ToString());
            e.SetAttribute("lastChangeDate", mLastChangeDate.ToString());
            e.SetAttribute("lastChangeTime", mLastChangeTime.ToString());

            return e;
        }
        /// <summary>
        /// Adds the stamps to the base table as boxed ints, whereas Serialize writes them as
        /// strings.
        /// </summary>
        public override Hashtable GetAttributes()
        {
            Hashtable ht = base.GetAttributes();
            ht.Add("creationUserID", mCreationUserID);
            ht.Add("creationDate", mCreationDate);
            ht.Add("creationTime", mCreationTime);
            ht.Add("lastChangeDate", mLastChangeDate);
            ht.Add("lastChangeTime", mLastChangeTime);
            return ht;
        }
        #region Properties
        /// <summary>
        /// Id del usuario que crea el modelo
        /// </summary>
        public int CreationUserID
        {
            get { return mCreationUserID; }
            set { mCreationUserID = value; }
        }
       
        /// <summary>
        /// Fecha de creación del modelo en formato AAAAMMDD
        /// </summary>
        public int CreationDate
        {
            get { return mCreationDate; }
            set { mCreationDate = value; }
        }

        /// <summary>
        /// Horas de creación del modelo en formato HHMMSS
        /// </summary>
        public int CreationTime
        {
            get { return mCreationTime; }
            set { mCreationTime = value; }
        }
        
        /// <summary>
        /// Fecha del último cambio del modelo en formato AAAAMMDD
        /// </summary>
        public int LastChangeDate
        {
            get { return mLastChangeDate; }
            set { mLastChangeDate = value; }
        }

        /// <summary>
        /// Hora del último cambio del objeto en formato HHMMSS
        /// </summary>
        public int LastChangeTime
        {
            get { return mLastChangeTime; }
            set { mLastChangeTime = value; }
        }
        #endregion

        #region ICloneable
        /// <summary>
        /// Clona el modelo
        /// </summary>
        /// <returns>Objeto que representa la copia</returns>
        public virtual Object Clone()
        {
            // The base returns null; models that support copying, such as SgBlockInfoModel,
            // override Clone.
            return null;
        }
		
        #endregion
    }
}
