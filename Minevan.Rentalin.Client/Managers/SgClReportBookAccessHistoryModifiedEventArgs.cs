/*
 * Holds the user ID and report book ID sent with the access-history-modified event. Both are set
 * once in the constructor and can only be read afterwards.
 */
namespace Minevan.Rentalin.Client.Managers
{
/// <summary>
/// Summary description for SgClReportBookAccessHistoryModifiedEventArgs.
/// </summary>
public class SgClReportBookAccessHistoryModifiedEventArgs
	{
	protected int mUserID;
	protected int mReportBookID;

	public SgClReportBookAccessHistoryModifiedEventArgs( int aUserID, int aReportBookID )
		{
		mUserID = aUserID;
		mReportBookID = aReportBookID;
		}

	public int UserID
		{
		get
			{
			return mUserID;
			}
		}

	public int ReportBookID
		{
		get
			{
			return mReportBookID;
			}
		}

	}
}
