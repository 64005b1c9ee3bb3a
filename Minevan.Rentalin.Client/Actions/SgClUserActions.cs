/*
 * Client-side user actions: creating, deleting and editing users, logging in, validating a login
 * and changing a password. Each method shows a form or prompt, builds or reads a user model,
 * checks local rules against the users in the main model, and sends the model to the server
 * through the communication manager under an action name. Server replies are XML documents, and
 * the name of the root element signals the outcome. A root named NULL means a refusal, a root
 * named User on session creation carries license expiry details, and any other root is parsed into
 * a model. Login has two steps. ExecuteLogin shows the login form, or opens a session directly in
 * non-Principal editions. ExecuteLoginValidate expects the form's OK button as its source; it
 * checks the password and stores the session on the application.
 */
using System;
using System.Xml;
using System.Windows.Forms;

using Minevan.Core.Actions;
using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Core.UI;

using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Client.Managers;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Client.Helpers;

namespace Minevan.Rentalin.Client.Actions
{
    public class SgClUserAction : SgUserAction
    {
        #region Constructors

        /// <summary>
        /// The action name is passed straight to the base class.
        /// </summary>
        public SgClUserAction(SgActionName aActionName) : base(aActionName) { }

        #endregion

        #region Protected methods

        /// <summary>
        /// Returns the model exactly as sent, which still has ID 0 and an empty Name, because the
        /// server's reply to NewUser is not read back. Returns null if the edition is not
        /// Principal, the wizard is cancelled or a validation fails.
        /// </summary>
        protected override object ExecuteNew(object aSource, object aData)
        {
            // Only the Principal edition can create users. Other editions return null without
            // showing anything.
            if (SgClApplication.Application.Edition != SgEdition.Principal) return null;

            //creamos el dialogo del wizard
            SgClUserWizardForm form = new SgClUserWizardForm();
            form.ShowDialog();

            // If OkPressed is false, the wizard was cancelled and nothing is built or sent.
            if (!form.OkPressed) return null;

            //Create user
            SgUserModel newUserModel = new SgUserModel(0);
            DateTime actual = DateTime.Now;

            newUserModel.Name = ""; // It is necessary to occupy the complete name in the server.

            // Both stamp pairs come from a single DateTime.Now reading, so a new user's creation
            // and last-change stamps are equal.
            newUserModel.CreationDate = actual.ToIntDate();
            newUserModel.CreationTime = actual.ToIntTime();

            newUserModel.LastChangeDate = actual.ToIntDate();
            newUserModel.LastChangeTime = actual.ToIntTime();
            newUserModel.CreationUserID = SgClApplication.Application.SessionModel.UserID;

            newUserModel.FirstName = form.WizardControl.ParametersPage.FirstNameTextBox.Text.Trim();
            newUserModel.LastName = form.WizardControl.ParametersPage.LastNameTextBox.Text.Trim();
            // Unlike the name and email fields, the password is not trimmed, so leading or
            // trailing spaces become part of it.
            newUserModel.Password = form.WizardControl.ParametersPage.PasswordTextBox.Text;

            // The plain text is replaced at once by its SgMD5Encrypter digest.
            // ExecuteLoginValidate encodes the typed password the same way, so the two digests can
            // be compared as strings.
            newUserModel.Password = SgMD5Encrypter.Encode(newUserModel.Password);

            newUserModel.Email = form.WizardControl.ParametersPage.EmailTextBox.Text.Trim();
            // The role combo holds role models and only the role's ID is stored. The state combo
            // holds boxed SgUserState values.
            newUserModel.UserRoleID = ((SgUserRoleModel)form.WizardControl.ParametersPage.RoleComboBox.SelectedItem).ID;
            newUserModel.UserState = (SgUserState)form.WizardControl.ParametersPage.UserStateComboBox.SelectedItem;
            #region validations
            //verificar si existe un usuario con el mismo nombre Primero y Apellido.
            foreach (SgUserModel user in SgMainModel.MainModel.UserModelManager.GetModels())
            {
                // The trimmed first and last names are compared exactly and case-sensitively with
                // every user that is not Deleted. For example, a Deleted user with the same two
                // names does not block creation, but an Inactive one does.
                if (newUserModel.FirstName.Equals(user.FirstName) && newUserModel.LastName.Equals(user.LastName) && !user.UserState.Equals(SgUserState.Deleted))
                {
                    MessageBox.Show("No se puede crear el usuario con el nombre de " + user.Name + ".\nYa existe un usuario registrado con ese nombre", "Error al crear el usuario", MessageBoxButtons.OK);
                    return null;
                }
            }
            // Only a new Active user needs a license seat, so the server is asked first. A NULL
            // root means the limit would be exceeded and the user is not created. A new Inactive
            // user skips this check.
            if (newUserModel.UserState.Equals(SgUserState.Active))
            {
                XmlDocument userCountXMLDocument = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.IsTheNewUserDisponible, newUserModel, true);
                if (userCountXMLDocument.DocumentElement.Name == "NULL")
                {
                    MessageBox.Show("No se puede crear usuario con estado activo porque se estaria excediendo del número permitido por su licencia de uso", "Advertencia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return null;
                }
            }
            #endregion
            //Send the new user to server
            SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.NewUser, newUserModel, true);

            return newUserModel;
        }

        /// <summary>
        /// There is no edition check here, unlike creation and editing. A No answer returns null
        /// without contacting the server. aData must be an SgUserModel; that same object is
        /// returned, and the server's reply is not read.
        /// </summary>
        protected override object ExecuteDelete(object aSource, object aData)
        {
            DialogResult res = MessageBox.Show(SgClApplication.Application.MainForm, "¿Está seguro de que desea eliminar el usuario?", "Pregunta", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (res != DialogResult.Yes) return null;
            SgUserModel theModelToDelete = (SgUserModel)aData;
            SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.DeleteUser, theModelToDelete, true);
            return theModelToDelete;


        }

        /// <summary>
        /// Builds an edited copy of the user from the original's ID, creation stamps, creator and
        /// password plus the form's fields. Returns null if nothing changed or a check fails.
        /// Otherwise it sends ModifyUser and returns the model parsed from the server's reply.
        /// </summary>
        protected override object ExecuteProperties(object aSource, object aData)
        {
            if (SgClApplication.Application.Edition != SgEdition.Principal) return null;
            SgClUserPropertiesForm form = new SgClUserPropertiesForm((SgUserModel)aData);
            form.ShowDialog();
            if (!form.OkPressed) return null;

            //Create user
            SgUserModel aModel = new SgUserModel(0);
            DateTime actual = DateTime.Now;

            aModel.ID = ((SgUserModel)aData).ID;
            aModel.Name = ((SgUserModel)aData).Name;
            aModel.CreationDate = ((SgUserModel)aData).CreationDate;
            aModel.CreationTime = ((SgUserModel)aData).CreationTime;

            aModel.LastChangeDate = actual.ToIntDate();
            aModel.LastChangeTime = actual.ToIntTime();
            aModel.CreationUserID = ((SgUserModel)aData).CreationUserID;

            aModel.FirstName = form.UserParametersTabPage.ParametersPage.FirstNameTextBox.Text.Trim();
            aModel.LastName = form.UserParametersTabPage.ParametersPage.LastNameTextBox.Text.Trim();

            // The password is carried over unchanged; this dialog does not change it,
            // ExecuteChangePassword does.
            aModel.Password = ((SgUserModel)aData).Password;

            aModel.Email = form.UserParametersTabPage.ParametersPage.EmailTextBox.Text.Trim();
            aModel.UserRoleID = ((SgUserRoleModel)form.UserParametersTabPage.ParametersPage.RoleComboBox.SelectedItem).ID;
            aModel.UserState = (SgUserState)form.UserParametersTabPage.ParametersPage.UserStateComboBox.SelectedItem;
            aModel.Name = ""; // It is necessary to occupy the complete name in the server.
            // If the edited model equals the original, nothing is sent and null is returned. What
            // counts as equal is decided by SgUserModel.Equals.
            if (((SgUserModel)aData).Equals(aModel)) return null;
            #region validations
            //verificar si existe un usuario con el mismo nombre Primero y Apellido.
            foreach (SgUserModel user in SgMainModel.MainModel.UserModelManager.GetModels())
            {
                // The duplicate-name rule is the same as for creation, but the user being edited
                // is excluded by ID, so saving with an unchanged name passes.
                if (aModel.FirstName.Equals(user.FirstName) && aModel.LastName.Equals(user.LastName) && !user.UserState.Equals(SgUserState.Deleted) && aModel.ID != user.ID)
                {
                    MessageBox.Show("No se puede cambiar el nombre a " + user.Name + ". Ya existe un usuario con el mismo\nnombre. Especifique otro nombre de usuario", "Error al cambiar el nombre de usuario", MessageBoxButtons.OK);
                    return null;
                }
            }
            // A license seat is requested only when the state changes from Inactive to Active. A
            // user who was already Active, or who was in any other previous state, is not checked.
            if (aModel.UserState.Equals(SgUserState.Active) && ((SgUserModel)aData).UserState.Equals(SgUserState.Inactive))
            {
                XmlDocument userCountXMLDocument = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.IsTheNewUserDisponible, aModel, true);
                if (userCountXMLDocument.DocumentElement.Name == "NULL")
                {
                    MessageBox.Show("No puede cambiar el estado de inactivo a activo por sobrepasarse a las licencias permitidas", "Advertencia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return null;
                }
            }
            #endregion
            XmlDocument updatedUserXmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.ModifyUser, aModel, true);
            // The returned model is rebuilt from the server's reply rather than being the locally
            // built one.
            aModel = new SgUserModel(updatedUserXmlDocument.DocumentElement);

            return aModel;
        }

        protected override object ExecuteLogin(object aSource, object aData)
        {
            // Editions other than Principal skip the login form and the password. They open a
            // session directly for the user with ID 1.
            if (SgClApplication.Application.Edition != SgEdition.Principal)
            {
                SgUserModel currentUser = (SgUserModel)SgMainModel.MainModel.UserModelManager.GetModelByID(1);

                //Creo la nueva sesion
                XmlDocument xmlDoc = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.NewSession, currentUser, false);

                //validar si se conecta en otro equipo
                if (xmlDoc.DocumentElement.Name == "NULL")
                {
                    SgClApplication.Application.SplashForm.Hide();
                    MessageBox.Show("Todas las sesiones deben ser abiertas desde un mismo equipo", "Advertencia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return null;
                }

                //si el servidor esta validado
                if (xmlDoc.DocumentElement.Name == "User")
                {
                    SgClApplication.Application.SplashForm.Hide();
                    SgUserModel user = new SgUserModel(xmlDoc.DocumentElement);
                    // Description is shown as the time since the license expired, with minus signs
                    // removed. A value that contains a colon is reported in hours, otherwise in
                    // days. For example, -3 shows 3 days and -05:30 shows 05:30 hours.
                    string days = user.Description.Replace("-", "");
                    if (days.Split(':').Length > 1)
                    {
                        MessageBox.Show("La licencia del servidor a caducado hace " + days + " horas\n renueve la licencia del servidor.", "Advertencia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        MessageBox.Show("La licencia del servidor a caducado hace " + days + " dias\n renueve la licencia del servidor.", "Advertencia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    // No session is stored, so the login fails.
                    return null;
                }

                // Any other root is the new session. It is stored before the portal tab is
                // initialised.
                SgClApplication.Application.SessionModel = new SgSessionModel(xmlDoc.DocumentElement);

                SgClApplication.Application.MainForm.InitPortalTabPage();
                // When working offline, both search-index checks are skipped.
                if (!SgClApplication.Application.WorkingOffline)
                {
                    // A result that is IDxXmlSerializable is not inspected. Otherwise the root
                    // element name is parsed with bool.Parse, and False deletes the local cube
                    // dimension index.
                    object resultado = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.IndexFileCubeExits, null, true);
                    if (!(resultado is IDxXmlSerializable))
                    {
                        try
                        {
                            bool exits = bool.Parse(((XmlDocument)resultado).DocumentElement.Name);

                            if (!exits)
                            {
                                SgClApplication.Application.CubeDimensionSearcher.DeleteIndex();
                            }
                        }
                        catch (Exception exception)
                        {
                            // A root name that is not a boolean makes bool.Parse throw. The
                            // failure is logged as Fatal and thrown again, so the login is
                            // aborted.
                            SgClApplication.Application.Log.Write(this, "There was an exception when finding if the indexfile exits", DxLogLevel.Fatal);
                            throw exception;
                        }
                    }

                    // The same check is made for the customized index; False deletes the model
                    // searcher's index.
                    resultado = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.IndexFileCustomizedExits, null, true);
                    if (!(resultado is IDxXmlSerializable))
                    {
                        try
                        {
                            bool exits = bool.Parse(((XmlDocument)resultado).DocumentElement.Name);

                            if (!exits)
                            {
                                SgClApplication.Application.ModelSearcher.DeleteIndex();
                            }
                        }
                        catch (Exception exception)
                        {
                            SgClApplication.Application.Log.Write(this, "There was an exception when finding if the indexfile exits", DxLogLevel.Fatal);
                            throw exception;
                        }
                    }
                }

                // Returns the action itself as a non-null marker of success.
                return this;
            }

            // In the Principal edition, success is read from OKButtonClicked after the dialog
            // closes. The validate step resets it to false when the password is wrong.
            SgClUserLoginForm loginForm = new SgClUserLoginForm();
            loginForm.Populate();
            loginForm.ShowDialog();
            if (loginForm.OKButtonClicked == true) { return this; }
            return null;
        }

        /// <summary>
        /// Returns the session model on success and null otherwise. The splash form is shown at the
        /// start and hidden on every failure path, but it is left visible on success.
        /// </summary>
        protected override object ExecuteLoginValidate(object aSource, object aData)
        {
            SgClApplication.Application.SplashForm.Show();
            // aSource must be the OK button. Its ContainerForm is the login form that supplies the
            // selected user and the typed password.
            DxButton okButton = (DxButton)aSource;
            SgClUserLoginForm loginForm = ((SgClUserLoginForm)okButton.ContainerForm);
            
            SgUserModel user = (SgUserModel)loginForm.UserComboBox.SelectedItem;

            //Obtain the message digest and using it send the authentication message.
            String password = loginForm.PasswordTextBox.Text;
            password = SgMD5Encrypter.Encode(password);

            if (user.Password == password) //The comparison is not done in the server!?
            {
                // An Inactive user is refused even with the right password. No other state is
                // checked here.
                if (user.UserState.Equals(SgUserState.Inactive))
                {
                    SgClApplication.Application.SplashForm.Hide();
                    MessageBox.Show(okButton.ContainerForm, "No puede ingresar ya que usted es un usuario inactivo, consulte con su administrador", "Advertencia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return null;
                }

                if (SgClApplication.Application.WorkingOffline)
                {
                    // Offline, a local session is created without any server call. Its ID is the
                    // current tick count cast to int, which keeps only the low 32 bits, and only
                    // its UserID is set.
                    SgSessionModel session = new SgSessionModel((int)DateTime.Now.Ticks);
                    session.UserID = user.ID;
                    SgClApplication.Application.SessionModel = session;
                }
                else
                {
                    //Creo la nueva sesion
                    XmlDocument xmlDoc = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.NewSession, user, false);

                    //validar si se conecta en otro equipo
                    if (xmlDoc.DocumentElement.Name == "NULL")
                    {
                        SgClApplication.Application.SplashForm.Hide();
                        MessageBox.Show(okButton.ContainerForm, "Todas las sesiones deben ser abiertas desde un mismo equipo", "Advertencia", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return null;
                    }

                    //si el servidor esta validado
                    if (xmlDoc.DocumentElement.Name == "User")
                    {
                        SgClApplication.Application.SplashForm.Hide();
                        SgUserModel userModel = new SgUserModel(xmlDoc.DocumentElement);
                        // The User reply packs license details into user fields. FirstName holds
                        // the license type and Email the register state, both parsed ignoring
                        // case. LastName holds three integer dates separated by semicolons, and
                        // Description holds the time since expiry.
                        SgLicenseType type = (SgLicenseType)Enum.Parse(typeof(SgLicenseType), userModel.FirstName, true);
                        SgRegisterRentalin.RegisterState state = (SgRegisterRentalin.RegisterState)Enum.Parse(typeof(SgRegisterRentalin.RegisterState), userModel.Email, true);
                        // For example, a LastName of the form a;b;NULL gives installation date a
                        // and expiration date b, with no partial expiration. In that case
                        // finalExpiration stays at the current time and usePartialExpiration stays
                        // false.
                        String[] days = userModel.LastName.Split(';');
                        DateTime installationDate = SgDateTimeTools.ToDateTime(Int32.Parse(days[0]));
                        DateTime expirationDate = SgDateTimeTools.ToDateTime(Int32.Parse(days[1]));
                        DateTime finalExpiration = DateTime.Now;
                        bool usePartialExpiration = false;
                        if (days[2] != "NULL")
                        {
                            finalExpiration = SgDateTimeTools.ToDateTime(Int32.Parse(days[2]));
                            usePartialExpiration = true;
                        }
                        String res = userModel.Description.Replace("-", "");
                        // The helper also receives this action; the login still returns null
                        // afterwards.
                        SgClExpirationHelper.ShowExpirationMessage(type, installationDate, expirationDate, finalExpiration, usePartialExpiration, res, okButton.ContainerForm, state, this);
                        return null;
                    }

                    // Any other root is the new session.
                    SgClApplication.Application.SessionModel = new SgSessionModel(xmlDoc.DocumentElement);
                }

                return SgClApplication.Application.SessionModel;
            }
            else
            {
                // The password text is selected and focused so the user can retype it.
                // OKButtonClicked is cleared so that ExecuteLogin does not treat the closed dialog
                // as a success.
                SgClApplication.Application.SplashForm.Hide();
                MessageBox.Show(okButton.ContainerForm, "Palabra clave equivocada.\nAcceso denegado.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                loginForm.PasswordTextBox.SelectAll();
                loginForm.PasswordTextBox.Focus();
                loginForm.OKButtonClicked = false;
                return null;
            }
        }

        /// <summary>
        /// Targets the given user, or the session's user when aData is not an SgUserModel. The new
        /// password is encoded and sent with ModifyUser. Returns null in every case, including
        /// success.
        /// </summary>
        protected override object ExecuteChangePassword(object aSource, object aData)
        {
            SgClChangePasswordForm form = new SgClChangePasswordForm();
            if (aData is SgUserModel)
            {
                form.UserModel = (SgUserModel)aData;
            }
            else
            {
                form.UserModel = (SgUserModel)((SgMainModel)SgClApplication.Application.MainModel).UserModelManager.GetModelByID(SgClApplication.Application.SessionModel.UserID);
            }
            form.ShowDialog();
            if (!form.OkPressed)
            {
                return null;
            }
            DialogResult res = MessageBox.Show(SgClApplication.Application.MainForm, "¿Esta seguro de cambiar su contraseña?", "Pregunta", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (res == DialogResult.Yes)
            {
                // The digest is written into the model held by the form. When aData was not given,
                // that model is the instance kept by the user model manager, so the change is made
                // in place before it is sent.
                form.UserModel.Password = SgMD5Encrypter.Encode(form.NewPasswordTextBox.Text);
            }
            // Any answer other than Yes leaves the model unchanged and sends nothing.
            if (res != DialogResult.Yes)
            {
                return null;
            }
            SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.ModifyUser, form.UserModel, true);
            return null;
        }

        #endregion

    }
}
