/*
 * Builds the Spanish license warnings shown to the user. ShowExpirationMessage picks a text from
 * the license type and register state passed in, and shows it in a warning MessageBox over the
 * given form. GetExpirationMessage reads the license type and dates from the current session model
 * and returns a one-line summary. Neither keeps state between calls.
 */
using System;
using System.Windows.Forms;

using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Tools;
using Minevan.Core.App;


namespace Minevan.Rentalin.Client.Helpers
{
    public class SgClExpirationHelper
    {
        public SgClExpirationHelper()
        {}

        /// <summary>
        /// Only Sucribed and Trial licenses raise a box; any other type, Perpetual included, just
        /// writes a debug log entry through DxApplication with sender as the source.
        /// </summary>
        public static void ShowExpirationMessage(SgLicenseType licenseType, DateTime expirationDate, DateTime currentDate, DateTime spimDate, bool hasSpimDate, string overDaysOrTime, DxForm containerForm, SgRegisterRentalin.RegisterState registerState, object sender)
        {       
            // A colon marks the overdue amount as hours, otherwise as days: "05:30" becomes "05:30
            // horas" and "3" becomes "3 días".
            string strOverTime = overDaysOrTime + ((overDaysOrTime.IndexOf(':')>=0)?" horas" : " días");
            string strMessage = "";
            switch (licenseType)
            {
                case SgLicenseType.Sucribed:
                    {
                        // For subscription licenses only SPIMDATE_EXPIRED and BACKGROUND_PROCESS
                        // have a text; the expiration date is not checked in this branch.
                        if (registerState == SgRegisterRentalin.RegisterState.SPIMDATE_EXPIRED)
                        {
                            strMessage = string.Format("Su licencia es de suscripción.\nEl límite para la actualización fue el {0:dd/MM/yyyy}, no se actualizó en {1}.\nActualice lo más pronto posible.",spimDate, strOverTime);
                        }
                        else if (registerState == SgRegisterRentalin.RegisterState.BACKGROUND_PROCESS)
                        {
                            strMessage = string.Format("Su licencia es de suscripción.\nSe modificó la fecha en el servidor retrasándola.\nContáctese con su administrador.", spimDate);
                        }

                        MessageBox.Show(containerForm, strMessage, "Advertencia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                    }
                case SgLicenseType.Trial:
                    {
                        // Unlike the subscription branch, trial licenses also have a text for
                        // EXPIRATION_DATE_EXPIRED, which uses expirationDate rather than spimDate.
                        if (registerState == SgRegisterRentalin.RegisterState.SPIMDATE_EXPIRED)
                        {
                            strMessage = string.Format("Su licencia es de evaluación.\nEl límite para la actualización fue el {0:dd/MM/yyyy}, no se actualizó en {1}.\nActualice lo más pronto posible.", spimDate, strOverTime);
                        }
                        else if (registerState == SgRegisterRentalin.RegisterState.BACKGROUND_PROCESS)
                        {
                            strMessage = string.Format("Su licencia es de evaluación.\nSe modificó la fecha en el servidor retrasándola.\nContáctese con su administrador.", spimDate);
                        }
                        else if (registerState == SgRegisterRentalin.RegisterState.EXPIRATION_DATE_EXPIRED)
                        {
                            strMessage = string.Format("Su licencia de evaluación expiró el {0:dd/MM/yyyy}.\nContáctese con su administrador.", expirationDate);
                        }
                        
                        MessageBox.Show(containerForm, strMessage, "Advertencia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                    }
                    
                default:
                    {
                        //do not write warnings
                        DxApplication.Application.Log.Write(sender, "Using defualt license tyep", DxLogLevel.Debug);
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns an empty string when the license type is not Trial, Perpetual or Sucribed, or
        /// when reading the session throws; in that second case the exception is logged first.
        /// </summary>
        public static string GetExpirationMessage()
        {
            string expirationMessage = "";
         try
            {
               
                SgSessionModel sessionModel=SgClApplication.Application.SessionModel;
                switch (sessionModel.LicenseType)
                {
                            case SgLicenseType.Trial:
                            {
                                // Trial is the only type whose summary includes the expiration
                                // date as well as the data update limit.
                                expirationMessage = string.Format("La licencia es de Evaluación y expira el {0:dd/MM/yyyy}. El límite de actualización de datos es el {1:dd/MM/yyyy}",SgDateTimeTools.ToDateTime(sessionModel.ExpirationDate, 0),SgDateTimeTools.ToDateTime(sessionModel.SpimDate, 0));                       
                                break;
                            }
                    case SgLicenseType.Perpetual:
                            {
                                expirationMessage = string.Format("La licencia es Perpetua. El límite de actualización de datos es el {0:dd/MM/yyyy}",SgDateTimeTools.ToDateTime(sessionModel.SpimDate, 0));                      
                                break;
                            }

                    case SgLicenseType.Sucribed:
                            {
                                expirationMessage = string.Format("La licencia es de Subscripción. El límite de actualización de datos es el {0:dd/MM/yyyy}",SgDateTimeTools.ToDateTime(sessionModel.SpimDate, 0));         
                                break;
                            }
                }
            }
            catch(Exception ex)
            {
                // A null session model, or any other exception inside the switch, ends up here, so
                // callers receive a string instead of an exception.
                DxApplication.Application.Log.Write(DxApplication.Application, "Exception when getting the expiration message,\nException:\n" + ex, DxLogLevel.Exception);
                expirationMessage = "";
            }

            return expirationMessage;
                
        }
    }
}
