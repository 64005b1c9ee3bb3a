/*
 * Keeps a trial-licence record in HKEY_LOCAL_MACHINE, under a subkey built from the key template
 * with upper-cased company and product names, and judges that record on later runs. The
 * regKeyMinevan overloads write four encrypted values: the limit as an en-US short date, the limit
 * as a UTC file time, and the time of the write, plus a Success flag. ViewRegister reads these
 * back through readKeyMinevan and compares them with the clock; when they pass, it moves the
 * stored Date forward through UpdateDateReg. CheckCube and RegisterCube keep a separate pair of
 * encrypted times for each key under a keys subkey. Several overloads overwrite the static company
 * and product names, and the parameterless overloads then use those names, so set them before
 * calling those overloads.
 */
using System.Collections;
using Microsoft.Win32;
using Minevan.Core.App;
using System;
using System.Globalization;
using System.Threading;

// Windows: modify/create registers to licensed date.
// Server: Read licensed's date from windows registers to valid in console.
//		   Update register's date with actual date to avoid change by user.

namespace Minevan.Rentalin.Common.Tools
{
	public class SgRegisterRentalin
	{

		/// <summary>
		/// ViewRegister returns one of the three base values. The aliases share these numbers, so
		/// an alias compares equal to its base name, and a switch can't list both as case labels.
		/// </summary>
		public enum RegisterState {
			DateModified = 0,
			SpimExpired = 1,
			SpimOK = 2,

			// Other spellings used by the callers (the server refuses a login in the first two; a refusal
			// while the SPIM date is fine comes from the expired evaluation date)
			BACKGROUND_PROCESS = DateModified,
			regIsOk = DateModified,
			SPIMDATE_EXPIRED = SpimExpired,
			regWithOutRegister = SpimExpired,
			EXPIRATION_DATE_EXPIRED = SpimOK
		}
		/// <summary>
		/// Every method replaces $company and $product with the upper-cased names, so names that
		/// differ only in case share one record.
		/// </summary>
		private static string key = "Software\\$company\\$product\\ServerConsole";
		/// <summary>
		/// Days added to the current time by the two-name regKeyMinevan overload.
		/// </summary>
		private static int dayLicense = 60;
		/// <summary>
		/// The parameterless overloads use these until an overload that takes names overwrites
		/// them; they are static, so the last names given apply to the whole process.
		/// </summary>
		private static string mCompanyName = "MINEVAN", mProductName = "RENTALIN";

		public SgRegisterRentalin()
		{
		}

		/// <summary>
		/// Writes a fresh record for the shared names with the dayLicense limit, through the
		/// two-name overload.
		/// </summary>
		public static bool regKeyMinevan() {
			return regKeyMinevan(mCompanyName,mProductName);
		}
		
		/// <summary>
		/// Writes a record whose limit is the given instant, then reads Success back to confirm the
		/// write reached the registry. The thread culture is en-US only while dates are formatted,
		/// so the short date parses with the en-US culture that ViewRegister and ExpiredRegister
		/// use; the caller's culture is put back before returning.
		/// </summary>
		public static bool regKeyMinevan(string aCompanyName, string aProductName, DateTime aTimeLicense){
			CultureInfo ci		= System.Threading.Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture					= new CultureInfo("en-Us");
			mCompanyName = aCompanyName;mProductName = aProductName;
			DateTime dtActual	= aTimeLicense;
			// Only the date part is kept here, and it reads back as midnight of that day; the next
			// value keeps the full instant.
			string cLicense		= dtActual.ToShortDateString();
			string cLicUTC		= dtActual.ToFileTimeUtc().ToString();
			RegistryKey rk		= Registry.LocalMachine;			

			// CreateSubKey opens a subkey that already exists, so calling this again replaces
			// every value of an earlier record.
			rk = rk.CreateSubKey(key.Replace("$company", aCompanyName.ToUpper()).Replace("$product", aProductName.ToUpper()));			
			rk.SetValue("AttemptNumber", 1);
			rk.SetValue("InstallConsole", SgCryptographyTools.EncryptText(cLicense));
			rk.SetValue("InstallServer", SgCryptographyTools.EncryptText(cLicUTC));
			// Date holds the time of this write; ViewRegister returns DateModified when a stored
			// Date is later than the current clock.
			rk.SetValue("Date", SgCryptographyTools.EncryptText(DateTime.Now.ToFileTimeUtc().ToString()));
			rk.SetValue("Success", "TRUE");
			rk.Close();

			rk				= Registry.LocalMachine;
			rk				= rk.OpenSubKey(key.Replace("$company", aCompanyName.ToUpper()).Replace("$product", aProductName.ToUpper()));
			// Any value other than the string TRUE, including a missing value, gives false.
			object oReturn	= rk.GetValue("Success");
			rk.Close();
			Thread.CurrentThread.CurrentCulture					= ci;
			if((string)oReturn == "TRUE"){
				return true;
			}
			return false;
		}

		/// <summary>
		/// Same as the instant overload, with the limit set to now plus aDayLicense days. For
		/// example, called at 15:00 with 30, InstallServer holds 15:00 thirty days later, while
		/// InstallConsole holds only that day's date. A negative count writes a limit that has
		/// already passed.
		/// </summary>
		public static bool regKeyMinevan(string aCompanyName, string aProductName, int aDayLicense) {
			CultureInfo ci		= System.Threading.Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture					= new CultureInfo("en-Us");
			mCompanyName = aCompanyName;mProductName = aProductName;
			DateTime dtActual	= DateTime.Now.AddDays(aDayLicense);
			string cLicense		= dtActual.ToShortDateString();
			string cLicUTC		= dtActual.ToFileTimeUtc().ToString();
			RegistryKey rk		= Registry.LocalMachine;			

			rk = rk.CreateSubKey(key.Replace("$company", aCompanyName.ToUpper()).Replace("$product", aProductName.ToUpper()));			
			rk.SetValue("AttemptNumber", 1);
			rk.SetValue("InstallConsole", SgCryptographyTools.EncryptText(cLicense));
			rk.SetValue("InstallServer", SgCryptographyTools.EncryptText(cLicUTC));
			rk.SetValue("Date", SgCryptographyTools.EncryptText(DateTime.Now.ToFileTimeUtc().ToString()));
			rk.SetValue("Success", "TRUE");
			rk.Close();

			rk				= Registry.LocalMachine;
			rk				= rk.OpenSubKey(key.Replace("$company", aCompanyName.ToUpper()).Replace("$product", aProductName.ToUpper()));
			object oReturn	= rk.GetValue("Success");
			rk.Close();
			Thread.CurrentThread.CurrentCulture					= ci;
			if((string)oReturn == "TRUE"){
				return true;
			}
			return false;
		}

		/// <summary>
		/// Same as the day-count overload, using dayLicense (60) days.
		/// </summary>
		public static bool regKeyMinevan(string aCompanyName, string aProductName) {
			CultureInfo ci		= System.Threading.Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture					= new CultureInfo("en-Us");
			mCompanyName = aCompanyName;mProductName = aProductName;
			DateTime dtActual	= DateTime.Now.AddDays(dayLicense);
			string cLicense		= dtActual.ToShortDateString();
			string cLicUTC		= dtActual.ToFileTimeUtc().ToString();
			RegistryKey rk		= Registry.LocalMachine;			

			rk = rk.CreateSubKey(key.Replace("$company", aCompanyName.ToUpper()).Replace("$product", aProductName.ToUpper()));			
			rk.SetValue("AttemptNumber", 1);
			rk.SetValue("InstallConsole", SgCryptographyTools.EncryptText(cLicense));
			rk.SetValue("InstallServer", SgCryptographyTools.EncryptText(cLicUTC));
			rk.SetValue("Date", SgCryptographyTools.EncryptText(DateTime.Now.ToFileTimeUtc().ToString()));
			rk.SetValue("Success", "TRUE");
			rk.Close();

			rk				= Registry.LocalMachine;
			rk				= rk.OpenSubKey(key.Replace("$company", aCompanyName.ToUpper()).Replace("$product", aProductName.ToUpper()));
			object oReturn	= rk.GetValue("Success");
			rk.Close();
			Thread.CurrentThread.CurrentCulture					= ci;
			if((string)oReturn == "TRUE"){
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reads the record named by the shared static names.
		/// </summary>
		public static Hashtable readKeyMinevan() {
			return readKeyMinevan(mCompanyName,mProductName);
		}

		/// <summary>
		/// Returns the five raw values, still encrypted, keyed by their value names; a missing
		/// value is stored as null. If the subkey can't be opened, rk is null, and the resulting
		/// exception makes the method return null instead of a table, so callers must handle null.
		/// </summary>
		public static Hashtable readKeyMinevan(string aCompanyName, string aProductName) {
			Hashtable oReturn = new Hashtable();
			try{
				RegistryKey rk 	= Microsoft.Win32.Registry.LocalMachine;				
				rk				= rk.OpenSubKey(key.Replace("$company", aCompanyName.ToUpper()).Replace("$product", aProductName.ToUpper()));
				object oSucces	= rk.GetValue("Success");
				object oAtt		= rk.GetValue("AttemptNumber");
				object oIClient	= rk.GetValue("InstallConsole");
				object oIServer	= rk.GetValue("InstallServer");
				object oDate	= rk.GetValue("Date");
				oReturn.Add("Success",oSucces);
				oReturn.Add("AttemptNumber",oAtt);
				oReturn.Add("InstallConsole",oIClient);
				oReturn.Add("InstallServer",oIServer);
				oReturn.Add("Date",oDate);
			}catch(Exception){
				return null;
			}

			return oReturn;
		}
		/// <summary>
		/// Check if expired machine has registered with full version
		/// </summary>
		/// <param name="aCompanyName"></param>
		/// <param name="aProductName"></param>
		/// <param name="cKey">identifierMachine + cube's path</param>
		/// <returns></returns>
		public static bool CheckCube(string aCompanyName, string aProductName, string cKey) {
			// Returns true only when three things hold: the keys subkey has both cKey (an
			// encrypted file time) and cKey+"now" (the last check time); the last check is no
			// later than 30 days after the file time; and the clock is past the last check. For
			// example, with the file time at day 0, the last check at day 25 and now at day 26, it
			// returns true and day 26 becomes the check time. A check at day 31 still passes (26 ≤
			// 30) and stores 31, after which every check fails.
			try{
				RegistryKey rk 	= Registry.LocalMachine;
				String cTmp		= key.Replace("$company", aCompanyName.ToUpper()).Replace("$product", aProductName.ToUpper());
				String cFullKey =  cTmp + "\\keys";
				rk				= rk.OpenSubKey(cFullKey);
				if(rk != null){
					// A missing value makes ToString throw; that, like any decrypt or parse error,
					// ends in the catch below and returns false.
					object oFileDate = rk.GetValue(cKey);// datetime encripted
					oFileDate		= SgCryptographyTools.DecryptText(oFileDate.ToString());
					oFileDate		= long.Parse(oFileDate.ToString());
					DateTime dtFile	= DateTime.FromFileTimeUtc((long)oFileDate);
					object oPrevDate = rk.GetValue(cKey + "now");
					oPrevDate		= SgCryptographyTools.DecryptText(oPrevDate.ToString());
					oPrevDate		= long.Parse(oPrevDate.ToString());
					long nNowUTC	= (DateTime.Now).ToFileTimeUtc();
					// Requiring now to be later than the stored check time gives false when the
					// clock has been set back before the last check.
					if((long)oPrevDate <= dtFile.AddDays(30).ToFileTimeUtc() && nNowUTC > (long)oPrevDate){
						// The values are passed decrypted; RegisterCube encrypts them again and
						// replaces the check time with now, since the previous time is earlier.
						RegisterCube(aCompanyName, aProductName, cKey, oFileDate.ToString(),oPrevDate.ToString());
						return true;
					}
					return false;
				}
			}catch(Exception){}
			return false;
		}

		/// <summary>
		/// Stores an encrypted file time under cKey and an encrypted current time under cKey+"now"
		/// in the keys subkey. The now value only moves forward: it is written when no previous
		/// time is given or when the given time is earlier than now, and left alone otherwise.
		/// Every error is swallowed, so the caller gets no sign of failure.
		/// </summary>
		public static void RegisterCube(string aCompanyName, string aProductName, string cKey, string cFileUtc, string cPrevNowUtc) {
			try{
				RegistryKey rk 	= Microsoft.Win32.Registry.LocalMachine;
				RegistryKey rkSub = Microsoft.Win32.Registry.LocalMachine;
				String cTmp		= key.Replace("$company", aCompanyName.ToUpper()).Replace("$product", aProductName.ToUpper());
				String cFullKey =  cTmp + "\\keys";
				// The keys subkey is first looked up beneath the base subkey, using the full path
				// relative to it. When that finds nothing, the subkey is created, or opened if
				// present, directly under LocalMachine at the full path.
				rk				= rk.OpenSubKey(cTmp);
				rkSub			= rk.OpenSubKey(cFullKey);
				if(rkSub == null){
					rk = Microsoft.Win32.Registry.LocalMachine;
					rkSub = rk.CreateSubKey(cFullKey);
				}
				if(rkSub == null) return;
				rkSub.SetValue(cKey, SgCryptographyTools.EncryptText(cFileUtc));
				long nNowUTC = (DateTime.Now).ToFileTimeUtc();
				// When cPrevNowUtc is not empty it must be a decimal file time; text that
				// long.Parse rejects throws, and nothing more is written, although cKey was
				// already stored above.
				if(cPrevNowUtc == null || cPrevNowUtc == ""){
					rkSub.SetValue(cKey+"now", SgCryptographyTools.EncryptText(nNowUTC.ToString()));	
				}else{
					long nPrevNowUTC		= long.Parse(cPrevNowUtc);
					if(nPrevNowUTC < nNowUTC){
						rkSub.SetValue(cKey+"now", SgCryptographyTools.EncryptText(nNowUTC.ToString()));	
					}
				}
			}catch(Exception){}
		}

		/// <summary>
		/// Starts from SpimExpired, which is also the result when the record is missing or
		/// unreadable: readKeyMinevan returns null, and indexing it throws into the logging catch.
		/// The stored Date is checked only when the limit has not passed. A Date not after now is
		/// advanced to now and gives SpimOK; a Date in the future gives DateModified.
		/// </summary>
		public static RegisterState ViewRegister(){
			RegisterState oReturn = RegisterState.SpimExpired;
			CultureInfo ci		= System.Threading.Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture					= new CultureInfo("en-Us");
			try{
				Hashtable htReadReg	= readKeyMinevan();
				// The decrypted InstallConsole is the en-US short date written by regKeyMinevan,
				// so it is parsed with the same culture.
				string dateLimit	= SgCryptographyTools.DecryptText(htReadReg["InstallConsole"].ToString());
				DateTime dtLimit	= DateTime.Parse(dateLimit, new CultureInfo("en-Us"));
				string dateServer	= SgCryptographyTools.DecryptText(htReadReg["InstallServer"].ToString());
				long lDateServer	= long.Parse(dateServer);
				long nowdate		= (DateTime.Now).ToFileTimeUtc();
				// Today's date at midnight, formatted and parsed again like the stored limit, so
				// the two compare at day precision.
				DateTime nowDateStr	= DateTime.Parse(DateTime.Now.ToShortDateString(), new CultureInfo("en-Us"));

				// The record is expired when either the full instant has passed or today is after
				// the limit day. For example, with a limit written at 15:00, the first test
				// expires it at 15:01 on the limit day even though the second test still passes.
				// The empty branch keeps the SpimExpired default.
				if(nowdate > lDateServer || nowDateStr > dtLimit){
				}else{

					string datewin	= SgCryptographyTools.DecryptText(htReadReg["Date"].ToString());
					long lastdate	= long.Parse(datewin);
				
					// Equal times count as valid. Storing now through UpdateDateReg means a later
					// run whose clock is earlier than this one gets DateModified.
					if(lastdate <= nowdate){
						UpdateDateReg();
						oReturn = RegisterState.SpimOK;
					}else{
						oReturn = RegisterState.DateModified;
					}
				}
			}catch(Exception e){
				DxApplication.Application.Log.Write(DxApplication.Application, "Exception ocurred on view register\n" + e, DxLogLevel.Error);
				oReturn = RegisterState.SpimExpired;
			}
			Thread.CurrentThread.CurrentCulture					= ci;
			return oReturn;
		}

		/// <summary>
		/// Overwrites the shared names, then judges the record for them.
		/// </summary>
		public static RegisterState ViewRegister(string aCompanyName, string aProductName){	

			mCompanyName		= aCompanyName;mProductName = aProductName;
			return ViewRegister();
		}

		
		
		/// <summary>
		/// Writes the current time as Date for the shared names.
		/// </summary>
		public static void UpdateDateReg() {
			UpdateDateReg(mCompanyName,mProductName);
		}

		
		/// <summary>
		/// Also overwrites the shared names; if the record is missing, CreateSubKey creates the
		/// subkey holding only Date.
		/// </summary>
		public static void UpdateDateReg(string aCompanyName, string aProductName) {
			mCompanyName		= aCompanyName;mProductName = aProductName;
			RegistryKey rk 		= Microsoft.Win32.Registry.LocalMachine;
			rk					= rk.CreateSubKey(key.Replace("$company", aCompanyName.ToUpper()).Replace("$product", aProductName.ToUpper()));
			rk.SetValue("Date", SgCryptographyTools.EncryptText(DateTime.Now.ToFileTimeUtc().ToString()));
			rk.Close();
		}

		/// <summary>
		/// Returns whole days from now until midnight of the stored limit day. TimeSpan.Days drops
		/// the remainder toward zero, so 1 day 6 hours gives 1 and 6 hours gives 0, and after the
		/// limit the result is negative. Any error is logged and also gives 0.
		/// </summary>
		public static int ExpiredRegister(string aCompanyName, string aProductName){		
			mCompanyName		= aCompanyName;mProductName = aProductName;
			int nDaysExpired = 0;
			CultureInfo ci		= System.Threading.Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture					= new CultureInfo("en-Us");
			try{
				Hashtable htReadReg	= readKeyMinevan();
				string dateLimit	= SgCryptographyTools.DecryptText(htReadReg["InstallConsole"].ToString());
				DateTime dtLimit	= DateTime.Parse(dateLimit, new CultureInfo("en-Us"));
				TimeSpan ts			= dtLimit - DateTime.Now;
				nDaysExpired=ts.Days;
			}catch(Exception e){
				DxApplication.Application.Log.Write(DxApplication.Application, "Exception ocurred on view date register expired\n" + e, DxLogLevel.Error);			
			}
			Thread.CurrentThread.CurrentCulture					= ci;
			return nDaysExpired;
		}

		/// <summary>
		/// Formats the hours, minutes and seconds left before midnight of the limit day, dropping
		/// whole days and with no zero padding. For example, 1 day 6:05:03 left gives "6:5:3";
		/// after the limit the parts are negative. Returns an empty string on error.
		/// </summary>
		public static String ExpiredRegisterHHMMSS(string aCompanyName, string aProductName){		
			mCompanyName		= aCompanyName;mProductName = aProductName;
			string hoursMinSeg	= "" ;
			CultureInfo ci		= System.Threading.Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture					= new CultureInfo("en-Us");
			try{
				Hashtable htReadReg	= readKeyMinevan();
				string dateLimit	= SgCryptographyTools.DecryptText(htReadReg["InstallConsole"].ToString());
				DateTime dtLimit	= DateTime.Parse(dateLimit, new CultureInfo("en-Us"));

				TimeSpan ts			= dtLimit - DateTime.Now;
				hoursMinSeg		=ts.Hours + ":" + ts.Minutes + ":" + ts.Seconds;
			}catch(Exception e){
				DxApplication.Application.Log.Write(DxApplication.Application, "Exception ocurred on view date register expired\n" + e, DxLogLevel.Error);			
			}
			Thread.CurrentThread.CurrentCulture					= ci;
			return hoursMinSeg;
		}

	}
}
