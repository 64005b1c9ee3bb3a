/*
 * Builds license expiration details for clients from the application's license model and from the
 * values SgRegisterRentalin returns for the first two dot-separated parts of the application name.
 * Two methods pack these details into an unsaved SgUserModel whose fields carry them as text, and
 * FillExpirationInformation writes them into a session model instead. GetSessionModel resolves a
 * session by id, and EvaluationLicenseHasExpired compares today with the expiration date. All
 * state is read from the SgSrvApplication.Application singleton; the class keeps none of its own.
 */
using System;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Remote;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Server.App;
using Minevan.Core.Data;
using Minevan.XTral.DataBase;
using Minevan.Core.App;

namespace Minevan.Rentalin.Server.Helpers
{
    public class SgSrvRegistrationHelper
    {

        public SgSrvRegistrationHelper()
        {
        }

        /// <summary>
        /// Get session model from sourceID
        /// </summary>
        /// <param name="sourceID">Id of the session.</param>
        /// <returns>Session model, or null if it cannot be obtained.</returns>
        public static SgSessionModel GetSessionModel(object sourceID)
        {
            // Any exception, from a null id, a non-numeric id or the lookup itself, is swallowed,
            // so callers only ever see a model or null.
            SgSessionModel sessionModel = null;
            int sourceIDInt = -1;
            try
            {
                // The id is parsed from its text form, so an int 42 and the string "42" both
                // resolve to session 42.
                sourceIDInt = int.Parse(sourceID.ToString());
                sessionModel = (SgSessionModel)(SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModelByID(sourceIDInt));
            }
            catch (Exception)
            {
                //no passa res    
            }
            return sessionModel;
        }

        /// <summary>
        /// Retorna la informaci n de expiraci  de subscripci  per tal de mostrar-la al client
        /// </summary>
        /// <param name="registerState">Register state.</param>
        /// <returns>Model holding the expiration information.</returns>
        public static SgModel GetSuscriptionExpirationModel(SgRegisterRentalin.RegisterState registerState)
        {

            string licenseString = SgSrvApplication.Application.Name;
            // The application name must contain at least one dot; otherwise licenseSplit[1] throws
            // IndexOutOfRangeException.
            string[] licenseSplit = licenseString.Split('.');
            string userLastName = "";
            int licenseExpirationDate = SgSrvApplication.Application.LicenseManager.LicenseModel.LicenseExpirationDate;
            int todayDate = SgDateTimeTools.ToIntDate(DateTime.Now);
            int days = SgRegisterRentalin.ExpiredRegister(licenseSplit[0].ToUpper(), licenseSplit[1].ToUpper());
            string hhmmss = SgRegisterRentalin.ExpiredRegisterHHMMSS(licenseSplit[0].ToUpper(), licenseSplit[1].ToUpper());
            // LastName is built as "expiration;today;third", where the third part is "NULL" or an
            // int date.
            userLastName += licenseExpirationDate.ToString() + ";";
            userLastName += todayDate + ";";
            // "NULL" is used only when days is 0 and hhmmss is empty; otherwise the third part is
            // today moved forward by days, so days 10 gives today plus ten days.
            if ((days == 0) && (hhmmss == ""))
                userLastName += "NULL";
            else
                userLastName += SgDateTimeTools.ToIntDate(SgDateTimeTools.ToDateTime(todayDate,0).AddDays(days));

            // The model has id 0 and the fixed name "MinevanUserUpdate"; FirstName carries the
            // license type and Email carries the register state.
            SgUserModel user = new SgUserModel(0);
            user.Name = "MinevanUserUpdate";
            user.FirstName = SgLicenseType.Secure.ToString();
            user.LastName = userLastName;
            user.Email = registerState.ToString();
            user.Description = days.ToString();
            // Description holds the day count, and when that count is 0 it is replaced by the
            // hhmmss string.
            if (Convert.ToInt64(user.Description) == 0)
                user.Description = hhmmss;
            return user;
        }

        /// <summary>
        /// Retorna la informaci n de expiraci  d'evaluaci  per tal de mostrar-la al client
        /// </summary>
        /// <param name="registerState">Register state.</param>
        /// <returns>Model holding the expiration information.</returns>
        public static SgModel GetEvaluationExpirationModel(SgRegisterRentalin.RegisterState registerState)
        {

            string licenseString = SgSrvApplication.Application.Name;
            string[] licenseSplit = licenseString.Split('.');
            string userLastName = "";
            int licenseExpirationDate = SgSrvApplication.Application.LicenseManager.LicenseModel.LicenseExpirationDate;
            int todayDate = SgDateTimeTools.ToIntDate(DateTime.Now);
            int days = SgRegisterRentalin.ExpiredRegister(licenseSplit[0].ToUpper(), licenseSplit[1].ToUpper());
            string hhmmss = SgRegisterRentalin.ExpiredRegisterHHMMSS(licenseSplit[0].ToUpper(), licenseSplit[1].ToUpper());
            userLastName += licenseExpirationDate.ToString() + ";";
            userLastName += todayDate + ";";
            if ((days == 0) && (hhmmss == ""))
                userLastName += "NULL";
            else
                userLastName += SgDateTimeTools.ToIntDate(SgDateTimeTools.ToDateTime(todayDate,0).AddDays(-days));
            
            SgUserModel user = new SgUserModel(0);
            user.Name = "MinevanUserUpdate";
            user.FirstName = SgLicenseType.Evaluation.ToString();
            user.LastName = userLastName;
            user.Email = registerState.ToString();
            // Both operands are whole int dates converted back to DateTime, so the difference
            // counts calendar days: today five days after the expiration date gives "5", and a
            // date before expiration gives a negative count.
            System.TimeSpan dateDiff =
                SgDateTimeTools.ToDateTime(SgDateTimeTools.ToIntDate(DateTime.Now),0) -
                SgDateTimeTools.ToDateTime(SgSrvApplication.Application.LicenseManager.LicenseModel.LicenseExpirationDate,0);
            user.Description = dateDiff.Days.ToString() ;
            // On the expiration day itself the difference is 0, so Description carries hhmmss
            // instead.
            if (dateDiff.Days == 0)
            user.Description = hhmmss;
            return user;
        }
        /// <summary>
        /// Fills the session model with the license expiration information.
        /// </summary>
        /// <param name="sessionModel">Session model to fill.</param>
        public static void  FillExpirationInformation(SgSessionModel sessionModel)
        {
            string licenseString = SgSrvApplication.Application.Name;
            string[] licenseSplit = licenseString.Split('.');
            int licenseExpirationDate = SgSrvApplication.Application.LicenseManager.LicenseModel.LicenseExpirationDate;
            int todayDate = SgDateTimeTools.ToIntDate(DateTime.Now);
            // spimDate stays at MinDate when days is 0 and hhmmss is empty.
            int spimDate = SgDateTimeTools.MinDate;
            int days = SgRegisterRentalin.ExpiredRegister(licenseSplit[0].ToUpper(), licenseSplit[1].ToUpper());
            string hhmmss = SgRegisterRentalin.ExpiredRegisterHHMMSS(licenseSplit[0].ToUpper(), licenseSplit[1].ToUpper());
            // Requests SPIM
            if ((days != 0) || (hhmmss != ""))
            {
                // Positive days are added, while zero or negative days are negated before adding,
                // so days -3 also yields today plus three days.
                if (days > 0)
                    spimDate = (SgDateTimeTools.ToIntDate(SgDateTimeTools.ToDateTime(todayDate,0).AddDays(days)));
                else
                    spimDate = (SgDateTimeTools.ToIntDate(SgDateTimeTools.ToDateTime(todayDate,0).AddDays(-days)));
            }
            // All four session fields are set on every call, so a reused session model never keeps
            // values from an earlier call.
            sessionModel.ExpirationDate = licenseExpirationDate;
            sessionModel.TodayDate = todayDate;
            sessionModel.SpimDate = spimDate;
            sessionModel.LicenseType = SgSrvApplication.Application.LicenseManager.LicenseModel.LicenseType;
        }
        
        /// <summary>
        /// Check if evaluation license has expired
        /// </summary>
        /// <returns>True if the license expiration date has passed.</returns>
        public static bool EvaluationLicenseHasExpired()
        {
            int licenseExpirationDate = SgSrvApplication.Application.LicenseManager.LicenseModel.LicenseExpirationDate;
            int todayDate = SgDateTimeTools.ToIntDate(DateTime.Now);
            // The comparison is strict, so on the expiration day itself the license still counts
            // as not expired.
            return (todayDate > licenseExpirationDate);
        }
    
    }
}
