/*
 * Keeps per-user settings in memory, as a table from user ID to a per-user table of named values,
 * and mirrors that table to an XML file. LoadConfigFile merges the file's User elements into the
 * table, or writes a new file when none exists. LoadUserSettings copies the current user's stored
 * search options into the settings manager. SaveConfigFile rebuilds the whole file from the table,
 * preferring the settings manager's values for the current user. Each user also has a report
 * access history, a list from report book ID to last access time limited by a size. Registering or
 * removing an access saves the file immediately, and registering also raises
 * ReportBookAccessHistoryModified.
 */
using	System;
using	System.IO;
using	System.Text;
using	System.Runtime.CompilerServices;
using	System.Xml;
using	System.Collections;
using	System.Globalization;
using	Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.Managers
{

/// <summary>
/// Summary description for SgClUserConfigurationManager.
/// </summary>
public class SgClUserConfigurationManager
	{
	protected static string REPORT_ACCESS_HISTORY_KEY_NAME = "ReportHistory";
	protected static string REPORT_ACCESS_HISTORY_SIZE_KEY_NAME = "ReportHistorySize";
	/// <summary>
	/// Every new user entry starts with this size. Under the eviction rule in
	/// RegisterReportBookAccess, a size of 10 lets registration grow the history to at most 9
	/// entries.
	/// </summary>
	protected static int DEFAULT_REPORT_ACCESS_HISTORY_SIZE = 10;

	protected string mUserConfigFilePath;
	/// <summary>
	/// Keys are int user IDs. Each value is a Hashtable of parameter name to value: search options
	/// stored as strings, the history size as an int and the history as a SortedList.
	/// </summary>
	protected Hashtable mUserConfigHashtable;

	public event SgClReportBookAccessHistoryModifiedEventHandler ReportBookAccessHistoryModified;

	public SgClUserConfigurationManager( string aUserConfigFilePath )
		{
		// The file name is joined to the given directory with a backslash, so the argument should
		// not already end in one.
		mUserConfigFilePath = aUserConfigFilePath + "\\MinevanRentalinUserConfig.xml";
		mUserConfigHashtable = new Hashtable();
		}

	/// <summary>
	/// Existing entries are not cleared first, so loading merges the file into the table.
	/// Attributes and histories read from the file overwrite the values already held for that user.
	/// </summary>
	public void LoadConfigFile()
		{
		if( File.Exists( mUserConfigFilePath ) )
			{
			XmlDocument loXmlDocument = new XmlDocument();
			loXmlDocument.Load( mUserConfigFilePath );

			XmlNode loNode;
			XmlElement loElement;
			int loChildCount = loXmlDocument.DocumentElement.ChildNodes.Count;
			// Only User elements directly under the root are read, and any other child nodes are
			// ignored.
			for( int i = 0; i < loChildCount; ++i )
				{
				loNode = loXmlDocument.DocumentElement.ChildNodes[ i ];

				if( loNode.NodeType == XmlNodeType.Element )
					{
					loElement = ( XmlElement )loNode;

					if( loElement.Name == "User" )
						this.LoadUserConfig( loElement );
					}
				}
			}
		else
			this.SaveConfigFile();
		}

	protected void LoadUserConfig( XmlElement aElement )
		{
		int loChildCount = aElement.ChildNodes.Count;

		XmlNode loNode;
		XmlElement loElement;
		// A missing or non-numeric id makes int.Parse throw, which aborts the rest of the load.
		int loUserID = int.Parse( aElement.GetAttribute( "id" ) );

		// The entry is created before the children are read, so a user with no ReportHistory
		// element still gets the default size and an empty history.
		this.CreateUserConfigEntry( loUserID );

		for( int i = 0; i < loChildCount; ++i )
			{
			loNode = aElement.ChildNodes[ i ];

			if( loNode.NodeType == XmlNodeType.Element )
				{
				loElement = ( XmlElement )loNode;

				if( loElement.Name == "ReportHistory" )
					this.LoadReportHistory( loUserID, loElement );
				}
			}

		// Only attributes that are present get stored, so an absent attribute leaves any value
		// already held for that user unchanged.
		string loSearchResultsNumber = aElement.HasAttribute( "SearchResultsNumber" ) ? aElement.GetAttribute( "SearchResultsNumber" ) : null;
		string loSearchObjects = aElement.HasAttribute( "SearchObjects" ) ? aElement.GetAttribute( "SearchObjects" ) : null;
		string loSearchIn = aElement.HasAttribute( "SearchIn" ) ? aElement.GetAttribute( "SearchIn" ) : null;
		string loSearchCreatedBy = aElement.HasAttribute( "SearchCreatedBy" ) ? aElement.GetAttribute( "SearchCreatedBy" ) : null;
		string loSearchTimeType = aElement.HasAttribute( "SearchTimeType" ) ? aElement.GetAttribute( "SearchTimeType" ) : null;
		string loSearchTimeValue = aElement.HasAttribute( "SearchTimeValue" ) ? aElement.GetAttribute( "SearchTimeValue" ) : null;
		string loSearchAdvancedOptions = aElement.HasAttribute( "SearchAdvancedOptions" ) ? aElement.GetAttribute( "SearchAdvancedOptions" ) : null;
		string loSearchSortBy = aElement.HasAttribute( "SearchSortBy" ) ? aElement.GetAttribute( "SearchSortBy" ) : null;
		if( loSearchResultsNumber != null ) this.SetUserConfigParameter( loUserID, "SearchResultsNumber", loSearchResultsNumber );
		if( loSearchObjects != null ) this.SetUserConfigParameter( loUserID, "SearchObjects", loSearchObjects );
		if( loSearchIn != null ) this.SetUserConfigParameter( loUserID, "SearchIn", loSearchIn );
		if( loSearchCreatedBy != null ) this.SetUserConfigParameter( loUserID, "SearchCreatedBy", loSearchCreatedBy );
		if( loSearchTimeType != null ) this.SetUserConfigParameter( loUserID, "SearchTimeType", loSearchTimeType );
		if( loSearchTimeValue != null ) this.SetUserConfigParameter( loUserID, "SearchTimeValue", loSearchTimeValue );
		if( loSearchAdvancedOptions != null ) this.SetUserConfigParameter( loUserID, "SearchAdvancedOptions", loSearchAdvancedOptions );
		if( loSearchSortBy != null ) this.SetUserConfigParameter( loUserID, "SearchSortBy", loSearchSortBy );
		}

	protected void LoadReportHistory( int aUserID, XmlElement aElement )
		{
		SortedList loReportHistory = new SortedList();
		// The size attribute is required. A missing or non-numeric value throws, just as for the
		// user id.
		int loReportHistorySize = int.Parse( aElement.GetAttribute( "size" ) );
		// The size is stored as a boxed int, because SerializeReportHistory and
		// RegisterReportBookAccess unbox it with an (int) cast.
		this.SetUserConfigParameter( aUserID, REPORT_ACCESS_HISTORY_SIZE_KEY_NAME, loReportHistorySize );

		int loChildCount = aElement.ChildNodes.Count;

		XmlNode loNode;
		XmlElement loElement;
		for( int i = 0; i < loChildCount; ++i )
			{
			loNode = aElement.ChildNodes[ i ];

			if( loNode.NodeType == XmlNodeType.Element )
				{
				loElement = ( XmlElement )loNode;

				if( loElement.Name == "Report" )
					{
					int loReportBookID = int.Parse( loElement.GetAttribute( "id" ) );
					// The date is parsed with the invariant culture so that it reads back the
					// format written by SerializeReportHistory on any machine locale.
					DateTime loLastAccessDate = DateTime.Parse( loElement.GetAttribute( "lastAccessDate" ), CultureInfo.InvariantCulture );
					// SortedList.Add throws on a duplicate key, so a file that lists the same
					// report twice fails to load.
					loReportHistory.Add( loReportBookID, loLastAccessDate );
					}
				}
			}

		// The parsed list replaces the user's whole history rather than merging with it.
		this.SetUserConfigParameter( aUserID, REPORT_ACCESS_HISTORY_KEY_NAME, loReportHistory );
		}

	/// <summary>
	/// HasUserConfigParameter creates an entry for the current user when none exists, so calling
	/// this also adds that user to the table and therefore to the next saved file. Concatenating
	/// with an empty string turns each stored object into a string.
	/// </summary>
	public void LoadUserSettings()
		{
		int loUserID = SgClApplication.Application.CurrentUser.ID;
		string loSearchResultsNumber = this.HasUserConfigParameter( loUserID, "SearchResultsNumber" ) ? "" + this.GetUserConfigParameter( loUserID, "SearchResultsNumber" ) : null;
		string loSearchObjects = this.HasUserConfigParameter( loUserID, "SearchObjects" ) ? "" + this.GetUserConfigParameter( loUserID, "SearchObjects" ) : null;
		string loSearchIn = this.HasUserConfigParameter( loUserID, "SearchIn" ) ? "" + this.GetUserConfigParameter( loUserID, "SearchIn" ) : null;
		string loSearchCreatedBy = this.HasUserConfigParameter( loUserID, "SearchCreatedBy" ) ? "" + this.GetUserConfigParameter( loUserID, "SearchCreatedBy" ) : null;
		string loSearchTimeType = this.HasUserConfigParameter( loUserID, "SearchTimeType" ) ? "" + this.GetUserConfigParameter( loUserID, "SearchTimeType" ) : null;
		string loSearchTimeValue = this.HasUserConfigParameter( loUserID, "SearchTimeValue" ) ? "" + this.GetUserConfigParameter( loUserID, "SearchTimeValue" ) : null;
		string loSearchAdvancedOptions = this.HasUserConfigParameter( loUserID, "SearchAdvancedOptions" ) ? "" + this.GetUserConfigParameter( loUserID, "SearchAdvancedOptions" ) : null;
		string loSearchSortBy = this.HasUserConfigParameter( loUserID, "SearchSortBy" ) ? "" + this.GetUserConfigParameter( loUserID, "SearchSortBy" ) : null;
		if( loSearchResultsNumber != null ) SgClApplication.Application.SettingsManager[ "SearchResultsNumber" ] = loSearchResultsNumber;
		if( loSearchObjects != null ) SgClApplication.Application.SettingsManager[ "SearchObjects" ] = loSearchObjects;
		if( loSearchIn != null ) SgClApplication.Application.SettingsManager[ "SearchIn" ] = loSearchIn;
		if( loSearchCreatedBy != null ) SgClApplication.Application.SettingsManager[ "SearchCreatedBy" ] = loSearchCreatedBy;
		if( loSearchTimeType != null ) SgClApplication.Application.SettingsManager[ "SearchTimeType" ] = loSearchTimeType;
		if( loSearchTimeValue != null ) SgClApplication.Application.SettingsManager[ "SearchTimeValue" ] = loSearchTimeValue;
		if( loSearchAdvancedOptions != null ) SgClApplication.Application.SettingsManager[ "SearchAdvancedOptions" ] = loSearchAdvancedOptions;
		if( loSearchSortBy != null ) SgClApplication.Application.SettingsManager[ "SearchSortBy" ] = loSearchSortBy;
		}

	/// <summary>
	/// The whole file is rewritten from the in-memory table each time. WriteStartDocument(true)
	/// writes the XML declaration with standalone set to yes.
	/// </summary>
	public void SaveConfigFile()
		{
		XmlDocument loXmlDocument = new XmlDocument();
		loXmlDocument.LoadXml( "<MinevanSageUserConfig/>" );

		this.SerializeUsersConfig( loXmlDocument.DocumentElement );

		XmlTextWriter loXmlWriter = new XmlTextWriter( mUserConfigFilePath, Encoding.UTF8 );
		loXmlWriter.Formatting = Formatting.Indented;
		loXmlWriter.WriteStartDocument( true );
		loXmlDocument.WriteTo( loXmlWriter );
		loXmlWriter.Close();
		}

	protected void SerializeUsersConfig( XmlNode aNode )
		{
		// An XmlDocument has no owner document, so this accepts either the document itself or a
		// node inside it as the parent.
		XmlDocument loDocument = aNode.OwnerDocument == null ? ( XmlDocument )aNode : aNode.OwnerDocument;

		// The order of Hashtable keys is not defined, so users may be written in a different order
		// from the one they were loaded in.
		foreach( int loUserID in mUserConfigHashtable.Keys )
			{
			XmlElement loElUser = loDocument.CreateElement( "User" );
			loElUser.SetAttribute( "id", loUserID.ToString() );
			aNode.AppendChild( loElUser );

			this.SerializeReportHistory( loUserID, loElUser );

			// para o utilizador actual prevalece a informacao do Setting Manager
			if( loUserID == SgClApplication.Application.CurrentUser.ID )
				{
				if( SgClApplication.Application.SettingsManager.ContainsKey( "SearchResultsNumber" ) )
					loElUser.SetAttribute( "SearchResultsNumber", SgClApplication.Application.SettingsManager[ "SearchResultsNumber" ] );
				else if( this.HasUserConfigParameter( loUserID, "SearchResultsNumber" ) )
					loElUser.SetAttribute( "SearchResultsNumber", "" + this.GetUserConfigParameter( loUserID, "SearchResultsNumber" ) );

				if( SgClApplication.Application.SettingsManager.ContainsKey( "SearchObjects" ) )
					loElUser.SetAttribute( "SearchObjects", SgClApplication.Application.SettingsManager[ "SearchObjects" ] );
				else if( this.HasUserConfigParameter( loUserID, "SearchObjects" ) )
					loElUser.SetAttribute( "SearchObjects", "" + this.GetUserConfigParameter( loUserID, "SearchObjects" ) );

				if( SgClApplication.Application.SettingsManager.ContainsKey( "SearchIn" ) )
					loElUser.SetAttribute( "SearchIn", SgClApplication.Application.SettingsManager[ "SearchIn" ] );
				else if( this.HasUserConfigParameter( loUserID, "SearchIn" ) )
					loElUser.SetAttribute( "SearchIn", "" + this.GetUserConfigParameter( loUserID, "SearchIn" ) );

				if( SgClApplication.Application.SettingsManager.ContainsKey( "SearchCreatedBy" ) )
					loElUser.SetAttribute( "SearchCreatedBy", SgClApplication.Application.SettingsManager[ "SearchCreatedBy" ] );
				else if( this.HasUserConfigParameter( loUserID, "SearchCreatedBy" ) )
					loElUser.SetAttribute( "SearchCreatedBy", "" + this.GetUserConfigParameter( loUserID, "SearchCreatedBy" ) );

				if( SgClApplication.Application.SettingsManager.ContainsKey( "SearchTimeType" ) )
					loElUser.SetAttribute( "SearchTimeType", SgClApplication.Application.SettingsManager[ "SearchTimeType" ] );
				else if( this.HasUserConfigParameter( loUserID, "SearchTimeType" ) )
					loElUser.SetAttribute( "SearchTimeType", "" + this.GetUserConfigParameter( loUserID, "SearchTimeType" ) );

				if( SgClApplication.Application.SettingsManager.ContainsKey( "SearchTimeValue" ) )
					loElUser.SetAttribute( "SearchTimeValue", SgClApplication.Application.SettingsManager[ "SearchTimeValue" ] );
				else if( this.HasUserConfigParameter( loUserID, "SearchTimeValue" ) )
					loElUser.SetAttribute( "SearchTimeValue", "" + this.GetUserConfigParameter( loUserID, "SearchTimeValue" ) );

				if( SgClApplication.Application.SettingsManager.ContainsKey( "SearchAdvancedOptions" ) )
					loElUser.SetAttribute( "SearchAdvancedOptions", SgClApplication.Application.SettingsManager[ "SearchAdvancedOptions" ] );
				else if( this.HasUserConfigParameter( loUserID, "SearchAdvancedOptions" ) )
					loElUser.SetAttribute( "SearchAdvancedOptions", "" + this.GetUserConfigParameter( loUserID, "SearchAdvancedOptions" ) );

				if( SgClApplication.Application.SettingsManager.ContainsKey( "SearchSortBy" ) )
					loElUser.SetAttribute( "SearchSortBy", SgClApplication.Application.SettingsManager[ "SearchSortBy" ] );
				else if( this.HasUserConfigParameter( loUserID, "SearchSortBy" ) )
					loElUser.SetAttribute( "SearchSortBy", "" + this.GetUserConfigParameter( loUserID, "SearchSortBy" ) );
				}
			else
				{
				if( this.HasUserConfigParameter( loUserID, "SearchResultsNumber" ) )
					loElUser.SetAttribute( "SearchResultsNumber", "" + this.GetUserConfigParameter( loUserID, "SearchResultsNumber" ) );
				if( this.HasUserConfigParameter( loUserID, "SearchObjects" ) )
					loElUser.SetAttribute( "SearchObjects", "" + this.GetUserConfigParameter( loUserID, "SearchObjects" ) );
				if( this.HasUserConfigParameter( loUserID, "SearchIn" ) )
					loElUser.SetAttribute( "SearchIn", "" + this.GetUserConfigParameter( loUserID, "SearchIn" ) );
				if( this.HasUserConfigParameter( loUserID, "SearchCreatedBy" ) )
					loElUser.SetAttribute( "SearchCreatedBy", "" + this.GetUserConfigParameter( loUserID, "SearchCreatedBy" ) );
				if( this.HasUserConfigParameter( loUserID, "SearchTimeType" ) )
					loElUser.SetAttribute( "SearchTimeType", "" + this.GetUserConfigParameter( loUserID, "SearchTimeType" ) );
				if( this.HasUserConfigParameter( loUserID, "SearchTimeValue" ) )
					loElUser.SetAttribute( "SearchTimeValue", "" + this.GetUserConfigParameter( loUserID, "SearchTimeValue" ) );
				if( this.HasUserConfigParameter( loUserID, "SearchAdvancedOptions" ) )
					loElUser.SetAttribute( "SearchAdvancedOptions", "" + this.GetUserConfigParameter( loUserID, "SearchAdvancedOptions" ) );
				if( this.HasUserConfigParameter( loUserID, "SearchSortBy" ) )
					loElUser.SetAttribute( "SearchSortBy", "" + this.GetUserConfigParameter( loUserID, "SearchSortBy" ) );
				}
			}
		}

	protected void SerializeReportHistory( int aUserID, XmlNode aNode )
		{
		XmlDocument loDocument = aNode.OwnerDocument == null ? ( XmlDocument )aNode : aNode.OwnerDocument;

		// Both casts depend on the defaults set by CreateUserConfigEntry or by LoadReportHistory.
		// GetUserConfigParameter creates the entry first if it is missing.
		int loReportHistorySize = ( int )this.GetUserConfigParameter( aUserID, REPORT_ACCESS_HISTORY_SIZE_KEY_NAME );
		SortedList loReportHistory = ( SortedList )this.GetUserConfigParameter( aUserID, REPORT_ACCESS_HISTORY_KEY_NAME );
		int loReportHistoryCount = loReportHistory.Count;

		XmlElement loElement = loDocument.CreateElement( "ReportHistory" );
		loElement.SetAttribute( "size", loReportHistorySize.ToString() );
		aNode.AppendChild( loElement );

		int loReportBookID;
		DateTime loLastAccessDate;
		XmlElement loElReport;
		// SortedList keeps its keys in ascending order, so reports are written by ascending report
		// book ID and not by date.
		for( int i = 0; i < loReportHistoryCount; ++i )
			{
			loReportBookID = ( int )loReportHistory.GetKey( i );
			loLastAccessDate = ( DateTime )loReportHistory[ loReportBookID ];

			loElReport = loDocument.CreateElement( "Report" );
			loElReport.SetAttribute( "id", loReportBookID.ToString() );
			// The invariant culture is used so that DateTime.Parse in LoadReportHistory reads the
			// value back on any locale.
			loElReport.SetAttribute( "lastAccessDate", loLastAccessDate.ToString( CultureInfo.InvariantCulture ) );
			loElement.AppendChild( loElReport );
			}
		}

	/// <summary>
	/// This does nothing for a user who already has an entry, so a later load or lookup never
	/// resets that user's history.
	/// </summary>
	protected void CreateUserConfigEntry( int aUserID )
		{
		if( mUserConfigHashtable.ContainsKey( aUserID ) )
			return;

		Hashtable loUserConfigEntryHashtable = new Hashtable();
		loUserConfigEntryHashtable.Add( REPORT_ACCESS_HISTORY_KEY_NAME, new SortedList() );
		loUserConfigEntryHashtable.Add( REPORT_ACCESS_HISTORY_SIZE_KEY_NAME, DEFAULT_REPORT_ACCESS_HISTORY_SIZE );

		mUserConfigHashtable.Add( aUserID, loUserConfigEntryHashtable );
		}

	/// <summary>
	/// A missing user entry is created with its defaults first. The indexer then adds the key or
	/// overwrites its value.
	/// </summary>
	protected void SetUserConfigParameter( int aUserID, string aKey, object aValue )
		{
		if( !mUserConfigHashtable.ContainsKey( aUserID ) )
			this.CreateUserConfigEntry( aUserID );

		Hashtable loUserConfigEntryHashtable = ( Hashtable )mUserConfigHashtable[ aUserID ];
		loUserConfigEntryHashtable[ aKey ] = aValue;
		}

	/// <summary>
	/// The Hashtable indexer returns null for a key that is not stored. Calling this for an unknown
	/// user also creates that user's entry as a side effect.
	/// </summary>
	protected object GetUserConfigParameter( int aUserID, string aKey )
		{
		if( !mUserConfigHashtable.ContainsKey( aUserID ) )
			this.CreateUserConfigEntry( aUserID );

		Hashtable loUserConfigEntryHashtable = ( Hashtable )mUserConfigHashtable[ aUserID ];
		return loUserConfigEntryHashtable[ aKey ];
		}

	/// <summary>
	/// Like the getter, this adds a default entry for an unknown user before checking for the key.
	/// </summary>
	protected bool HasUserConfigParameter( int aUserID, string aKey )
		{
		if( !mUserConfigHashtable.Contains( aUserID ) )
			this.CreateUserConfigEntry( aUserID );

		Hashtable loUserConfigEntryHashtable = ( Hashtable )mUserConfigHashtable[ aUserID ];
		return loUserConfigEntryHashtable.ContainsKey( aKey );
		}

	/// <summary>
	/// The ForCurrentUser methods take the user ID from the session model.
	/// </summary>
	protected int GetCurrentUserID()
		{
		return SgClApplication.Application.SessionModel.UserID;
		}

	public void RegisterReportBookAccessForCurrentUser( int aReportBookID )
		{
		this.RegisterReportBookAccess( this.GetCurrentUserID(), aReportBookID );
		}

	/// <summary>
	/// A report that is already listed only gets its timestamp refreshed. A new report first evicts
	/// the oldest entry when the list is near its size, and is then added with the current time. In
	/// both cases the file is saved and the event is raised.
	/// </summary>
	public void RegisterReportBookAccess( int aUserID, int aReportBookID )
		{
		SortedList loReportHistory = ( SortedList )this.GetUserConfigParameter( aUserID, REPORT_ACCESS_HISTORY_KEY_NAME );
		int loReportHistorySize = ( int )this.GetUserConfigParameter( aUserID, REPORT_ACCESS_HISTORY_SIZE_KEY_NAME );

		if( loReportHistory.ContainsKey( aReportBookID ) )
			loReportHistory[ aReportBookID ] = DateTime.Now;
		else
			{
			// Example with size 10: when 9 entries are held, 9 >= 9 is true, so the oldest is
			// removed and the new report brings the count back to 9.
			if( loReportHistory.Count >= ( loReportHistorySize - 1 ) )
				{
				int loAccessReportBookID = this.GetFirstAccessedReportBookID( aUserID );
				loReportHistory.Remove( loAccessReportBookID );
				}

			loReportHistory.Add( aReportBookID, DateTime.Now );
			}
		// The whole file is rewritten on every access, even when only a timestamp changed.
		this.SaveConfigFile();
		
		// Handlers run after the file is saved, and they run even when the access only refreshed
		// an existing entry.
		this.OnReportBookAccessHistoryModified( new SgClReportBookAccessHistoryModifiedEventArgs( aUserID, aReportBookID ) );
		}

	public void RemoveReportBookFromReportBookAccessHistoryForCurrentUser( int aReportBookID )
		{
		this.RemoveReportBookFromReportBookAccessHistory( this.GetCurrentUserID(), aReportBookID );
		}

	/// <summary>
	/// The file is saved only when the report was actually in the list. No modification event is
	/// raised here.
	/// </summary>
	public void RemoveReportBookFromReportBookAccessHistory( int aUserID, int aReportBookID )
		{
		SortedList loReportHistory = ( SortedList )this.GetUserConfigParameter( aUserID, REPORT_ACCESS_HISTORY_KEY_NAME );

		if( loReportHistory.ContainsKey( aReportBookID ) )
			{
			loReportHistory.Remove( aReportBookID );
			this.SaveConfigFile();
			}
		}

	public SortedList GetReportBookAccessHistorySortedByDateForCurrentUser()
		{
		return this.GetReportBookAccessHistorySortedByDate( this.GetCurrentUserID() );
		}

	/// <summary>
	/// Builds a new list keyed by access time and holding report book IDs, so it iterates oldest
	/// first. Two equal times are kept apart by moving the later one forward, for example a second
	/// report at time T is stored at T plus one tick.
	/// </summary>
	public SortedList GetReportBookAccessHistorySortedByDate( int aUserID )
		{
		SortedList loReportHistory = new SortedList();

		SortedList loReportHistoryBook = ( SortedList )this.GetUserConfigParameter( aUserID, REPORT_ACCESS_HISTORY_KEY_NAME );

		DateTime loLastAccessDate;
		foreach( int loReportBookTempID in loReportHistoryBook.Keys )
			{
			loLastAccessDate = ( DateTime )loReportHistoryBook[ loReportBookTempID ];
			while( loReportHistory.ContainsKey( loLastAccessDate ) )
				loLastAccessDate = loLastAccessDate.AddTicks( 1 );
			loReportHistory.Add( loLastAccessDate, loReportBookTempID );
			}
		return loReportHistory;
		}

	/// <summary>
	/// Scans the history for the earliest access time and returns 0 when the history is empty.
	/// Because keys are visited in ascending order and the comparison is strict, a tie goes to the
	/// smaller report book ID.
	/// </summary>
	public int GetFirstAccessedReportBookID( int aUserID )
		{
		int loReportBookID = 0;
		DateTime loMinDate = DateTime.MaxValue;

		SortedList loReportHistoryBook = ( SortedList )this.GetUserConfigParameter( aUserID, REPORT_ACCESS_HISTORY_KEY_NAME );

		DateTime loLastAccessDate;
		foreach( int loReportBookTempID in loReportHistoryBook.Keys )
			{
			loLastAccessDate = ( DateTime )loReportHistoryBook[ loReportBookTempID ];
			if( loLastAccessDate < loMinDate )
				{
				loMinDate = loLastAccessDate;
				loReportBookID = loReportBookTempID;
				}
			}
		return loReportBookID;
		}

	/// <summary>
	/// Handlers are invoked synchronously on the thread that registered the access.
	/// </summary>
	public virtual void OnReportBookAccessHistoryModified( SgClReportBookAccessHistoryModifiedEventArgs aEvent )
		{
		if( ReportBookAccessHistoryModified != null )
			ReportBookAccessHistoryModified ( this, aEvent );
		}	
	}
}
