/*
 * Records one entry in a task's history: the task ID, the state it reached and a message. An entry
 * can be built with defaults from an ID, from XML written by Serialize, or from a data row. Clone
 * copies an entry by round-tripping it through XML.
 */
using System;
using System.Xml;
using System.Data;
using System.Collections;

namespace Minevan.Rentalin.Common.Data
{
    public class SgTaskHistoryModel : SgModel
	{
        protected int mTaskID;

        protected SgTaskState mTaskState;

        protected string mMessage;

        public SgTaskHistoryModel( int aID )
			: base( aID )
		{
            mTaskID = 0;
            mTaskState = SgTaskState.Detenido;
            mMessage = "";
		}

        /// <summary>
        /// Neither parse has a fallback. A missing or non-numeric taskID throws FormatException.
        /// taskState must match an SgTaskState name exactly, because Enum.Parse is called
        /// case-sensitively; otherwise ArgumentException is thrown.
        /// </summary>
        public SgTaskHistoryModel( XmlElement aElement, SgXmlInstantiator aInstantiator )
			: base( aElement, aInstantiator )
        {
            mTaskID = int.Parse(aElement.GetAttribute("taskID"));
            mTaskState = ( SgTaskState ) Enum.Parse( typeof( SgTaskState ), aElement.GetAttribute("taskState"), false);
            mMessage = aElement.GetAttribute( "message" );
        }

        /// <summary>
        /// Reads lower-case column names. The casts require the columns to hold an int and strings,
        /// so a DBNull value throws InvalidCastException.
        /// </summary>
        public SgTaskHistoryModel( DataRow aRow )
            : base( aRow )
        {
            mTaskID = ( int )aRow[ "taskid" ];
            mTaskState = ( SgTaskState )Enum.Parse( typeof( SgTaskState ), ( string )aRow[ "taskstate" ], false );
            mMessage = ( string )aRow[ "message" ];
        }

		/// <summary>
		/// Stores the state as the enum value, whereas Serialize writes its name as text.
		/// </summary>
		public override Hashtable GetAttributes()
		{
			Hashtable arr = base.GetAttributes();
            arr.Add( "taskID", mTaskID );
            arr.Add( "taskState", mTaskState );
            arr.Add( "message", mMessage );
			return arr;
		}

		/// <summary>
		/// Any object that is not an SgTaskHistoryModel is unequal. Otherwise the base comparison
		/// must pass before the task ID, state and message are compared; the message comparison is
		/// ordinal and case-sensitive.
		/// </summary>
		public override bool Equals( object obj )
		{
            if( !( obj is SgTaskHistoryModel ) )
			{
				return false;
			}

            SgTaskHistoryModel taskHistory = ( SgTaskHistoryModel ) obj;

            if( !base.Equals( taskHistory ) )
			{
				return false;
			}
			
            if( this.mTaskID != taskHistory.mTaskID ) 
			{
				return false;
			}

            if( ! this.mTaskState.Equals( taskHistory.mTaskState ) )
            {
                return false;
            }

            if( ! this.mMessage.Equals( taskHistory.mMessage ) )
			{
				return false;
			}

			return true;
		}

		public override string DbTableName
		{
			get
			{
                return "taskhistory";
			}
		}

        public int TaskID
        {
            get
            {
                return mTaskID;
            }
            set
            {
                mTaskID = value;
            }
        }

        public SgTaskState TaskState
        {
            get
            {
                return mTaskState;
            }
            set
            {
                mTaskState = value;
            }
        }

        public string Message
        {
            get
            {
                return mMessage;
            }
            set
            {
                mMessage = value;
            }
        }

		public override XmlElement Serialize( XmlNode aNode )
		{
			XmlElement element = base.Serialize( aNode );
			element.SetAttribute( "taskID", mTaskID.ToString() );
            element.SetAttribute( "taskState", mTaskState.ToString() );
            element.SetAttribute( "message", mMessage );

            return element;
		}

		public override string XmlElementName
		{
			get
			{
                return "TaskHistory";
			}

        }

		/// <summary>
		/// Copies by parsing the XmlDocument from the base Serialize() through the XML constructor.
		/// That document must therefore carry taskID and taskState, which the constructor parses
		/// without fallback.
		/// </summary>
		public override object Clone()
		{
			XmlDocument doc = base.Serialize();
			SgTaskHistoryModel m = new SgTaskHistoryModel( doc.DocumentElement, null );
			return m;
		}
	}
}
