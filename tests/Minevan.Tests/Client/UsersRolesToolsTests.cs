using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Crownwood.Magic.Collections;
using Crownwood.Magic.Menus;
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Tests.Server;
using Xunit;

namespace Minevan.Tests.Client
{
	/// <summary>
	/// Users, roles, permissions and tools through the client's own trees, menus, actions
	/// and forms: the client runs in its own AppDomain against the test server, logs in through its login form in
	/// the full edition (the edition the user and role actions are gated on, set by the test's own client class),
	/// and a job clicks a context menu and fills the dialog it opens, as a user would.
	/// </summary>
	[Collection(TestServer.Collection)]
	public class UsersRolesToolsTests
	{
		private readonly TestServer mServer;
		private readonly SgSessionModel mSession;
		/// <summary>
		/// Tick-based suffixes keep the names created here unique in the database the test
		/// collection shares. Rows made by earlier tests stay there.
		/// </summary>
		private readonly string mSuffix = DateTime.Now.Ticks.ToString();

		public UsersRolesToolsTests(TestServer aServer)
		{
			mServer = aServer;
			mSession = aServer.Login();
			TestApplication.EnsureCurrent();
		}

		#region Users

		[Fact]
		public void NewUser()
		{
			string[] lLog = RunJob("NewUser", "Ana" + mSuffix, "Pérez", "clave1", "ana@minevan.test", "Inactivo");

			DataRow lRow = Row("\"user\"", "firstname='Ana" + mSuffix + "'", lLog);
			Assert.Equal("Pérez", lRow["lastname"]);
			Assert.Equal(SgMD5Encrypter.Encode("clave1"), lRow["password"]);
			Assert.Equal("ana@minevan.test", lRow["email"]);
			Assert.Equal(SgUserState.Inactivo, Parse<SgUserState>(lRow["userstate"]));
			// Role 1 is the one the job picks in the wizard.
			Assert.Equal(1, (int)lRow["userroleid"]);
		}

		/// <summary>The minimum licence allows one active user (admin): the server refuses a second one.</summary>
		[Fact]
		public void SecondActiveUserIsRefused()
		{
			string[] lLog = RunJob("NewUser", "Beto" + mSuffix, "Ruiz", "clave1", "", "Activo");

			// The text must match the server's message exactly.
			Assert.Contains("msg|No se puede crear usuario con estado activo porque se estaria excediendo del número permitido por su licencia de uso", lLog);
			Assert.Equal(0, mServer.Query("SELECT id FROM \"user\" WHERE firstname='Beto" + mSuffix + "'").Rows.Count);
		}

		[Fact]
		public void UserProperties()
		{
			SgUserModel lUser = StoredInactiveUser("Carla" + mSuffix, "clave1");
			string[] lLog = RunJob("UserProperties", lUser.ID.ToString(), "Gómez", "carla@minevan.test");

			DataRow lRow = Row("\"user\"", "id=" + lUser.ID, lLog);
			Assert.Equal("Gómez", lRow["lastname"]);
			Assert.Equal("carla@minevan.test", lRow["email"]);
			Assert.Equal(SgMD5Encrypter.Encode("clave1"), lRow["password"]);
		}

		[Fact]
		public void DeleteUser()
		{
			SgUserModel lUser = StoredInactiveUser("Dario" + mSuffix, "clave1");
			string[] lLog = RunJob("DeleteUser", lUser.ID.ToString());

			Assert.Contains("msg|¿Está seguro de que desea eliminar el usuario?", lLog);
			Assert.Equal(SgUserState.Deleted, Parse<SgUserState>(Row("\"user\"", "id=" + lUser.ID, lLog)["userstate"]));
		}

		[Fact]
		public void ChangePassword()
		{
			SgUserModel lUser = StoredInactiveUser("Elena" + mSuffix, "clave1");
			string[] lLog = RunJob("ChangePassword", lUser.ID.ToString(), "clave1", "clave22");

			Assert.Contains("msg|¿Esta seguro de cambiar su contraseña?", lLog);
			Assert.Equal(SgMD5Encrypter.Encode("clave22"), Row("\"user\"", "id=" + lUser.ID, lLog)["password"]);
		}

		[Fact]
		public void ChangePasswordRefusesAWrongOldPassword()
		{
			SgUserModel lUser = StoredInactiveUser("Fabio" + mSuffix, "clave1");
			string[] lLog = RunJob("ChangePassword", lUser.ID.ToString(), "otra", "clave22");

			Assert.Contains("msg|Debe escribir su contraseña actual correctamente", lLog);
			Assert.Contains("change password form still open", lLog);
			Assert.Equal(SgMD5Encrypter.Encode("clave1"), Row("\"user\"", "id=" + lUser.ID, lLog)["password"]);
		}

		/// <summary>The Parámetros tab shows its whole page: Correo, Estado, Rol and Cambiar contraseña lie within it.</summary>
		[Fact]
		public void UserPropertiesShowTheWholeParametersPage()
		{
			SgUserModel lUser = StoredInactiveUser("Gema" + mSuffix, "clave1");
			string[] lLog = RunJob("UserParametersShown", lUser.ID.ToString());

			Assert.Contains("page fills the tab|True", lLog);
			foreach (string lField in new string[] { "Correo", "Estado", "Rol", "Cambiar contraseña" })
				Assert.Contains("shown|" + lField + "|True", lLog);
		}

		#endregion

		#region Roles and permissions

		[Fact]
		public void NewRoleWithItsPermissions()
		{
			string[] lLog = RunJob("NewRole", "Analista" + mSuffix, "Lee y publica", "Abrir archivo", "Publicar archivo");

			DataRow lRole = Row("userrole", "name='Analista" + mSuffix + "'", lLog);
			Assert.Equal("Lee y publica", lRole["description"]);
			// Ids come back sorted by PermissionsOf. "Abrir archivo" is 24 and "Publicar archivo"
			// is 26, as RoleProperties' 24/25/26 mapping also shows.
			Assert.Equal(new int[] { 24, 26 }, PermissionsOf((int)lRole["id"]));
		}

		[Fact]
		public void RoleProperties()
		{
			SgUserRoleModel lRole = StoredRole("Lector" + mSuffix, 24, 25);
			string[] lLog = RunJob("RoleProperties", lRole.ID.ToString(), "Editor" + mSuffix, "Apropiar archivo", "Publicar archivo");

			Assert.Equal("Editor" + mSuffix, Row("userrole", "id=" + lRole.ID, lLog)["name"]);
			// Check unchecks every permission not named, so 24 is dropped and 26 added.
			Assert.Equal(new int[] { 25, 26 }, PermissionsOf(lRole.ID));
		}

		[Fact]
		public void DeleteRole()
		{
			SgUserRoleModel lRole = StoredRole("Temporal" + mSuffix, 24);
			string[] lLog = RunJob("DeleteRole", lRole.ID.ToString());

			Assert.Contains("msg|¿Está seguro de que desea eliminar el rol seleccionado?", lLog);
			Assert.Equal(0, mServer.Query("SELECT id FROM userrole WHERE id=" + lRole.ID).Rows.Count);
		}

		/// <summary>
		/// The tree's last role (a new one), right-clicked and deleted: the tree still takes the mouse moving over it
		/// (Mono's tree kept the right button's press, then read the highlighted node the removal had emptied).
		/// </summary>
		[Fact]
		public void TreeTakesTheMouseAfterItsLastRoleIsDeleted()
		{
			string[] lLog = RunJob("DeleteLastRole", "Ultimo" + mSuffix);

			Assert.Contains("removed|True", lLog);
			Assert.Equal(0, mServer.Query("SELECT id FROM userrole WHERE name='Ultimo" + mSuffix + "'").Rows.Count);
		}

		/// <summary>
		/// The admin's role changed (through the user's properties) to one that may only open tool files: the
		/// menus and the tool tree take away what the role lacks (ApplyUserRoleRights).
		/// </summary>
		[Fact]
		public void MenusAndTreesFollowTheUsersRolePermissions()
		{
			SgUserRoleModel lRole = StoredRole("SoloLectura" + mSuffix, 24);
			SgToolProjectFileModel lFile = StoredProjectFile("Permisos" + mSuffix);
			// This is a copy of the admin as stored before the job changes its role. The finally
			// block writes it back so later tests log in as an unrestricted admin.
			SgUserModel lAdmin = new SgUserModel(mServer.GetModel(mSession.ID, "User", TestServer.AdminID), null);
			try
			{
				string[] lLog = RunJob("RightsFollowRole", lRole.ID.ToString(), lFile.ID.ToString());

				// "Abrir" keeps True after the change because the new role holds permission 24.
				// Creating users and "Apropiar" lose theirs.
				Assert.Contains("before|Nuevo usuario|True", lLog);
				Assert.Contains("before|Apropiar|True", lLog);
				Assert.Contains("after|Nuevo usuario|False", lLog);
				Assert.Contains("after|Abrir|True", lLog);
				Assert.Contains("after|Apropiar|False", lLog);
			}
			finally
			{
				// Writing back the saved copy restores the admin's original role.
				mServer.Execute(mSession.ID, SgActionName.ModifyUser, lAdmin);
				// the updates moved the admin's row to the end of the table, and the login form offers the
				// users in the table's order: put the rows back in id order, as the schema ships them
				mServer.Query("CLUSTER \"user\" USING user_pkey");
			}
		}

		#endregion

		#region Tools

		[Fact]
		public void NewTool()
		{
			string lFile = TempFile("calculo" + mSuffix + ".xls", "hoja de cálculo");
			string[] lLog = RunJob("NewTool", "Calculo" + mSuffix, "Herramienta de prueba", lFile);

			DataRow lTool = Row("tool", "name='Calculo" + mSuffix + "'", lLog);
			Assert.Equal("Herramienta de prueba", lTool["description"]);
			DataRow lToolFile = Row("toolfile", "toolid=" + lTool["id"], lLog);
			Assert.Equal(Path.GetFileName(lFile), lToolFile["filepath"]);
			Assert.Equal("hoja de cálculo", File.ReadAllText(Path.Combine(mServer.DataFolder, "tools", lTool["id"].ToString(), Path.GetFileName(lFile))));
		}

		[Fact]
		public void NewProjectGetsTheToolsFile()
		{
			SgToolModel lTool = StoredTool("Proyectos" + mSuffix, "base" + mSuffix + ".xls", "contenido base");
			string[] lLog = RunJob("NewProject", lTool.ID.ToString(), "Proyecto" + mSuffix);

			DataRow lProject = Row("toolproject", "name='Proyecto" + mSuffix + "'", lLog);
			Assert.Equal(lTool.ID, (int)lProject["toolid"]);
			DataRow lFile = Row("toolprojectfile", "toolprojectid=" + lProject["id"], lLog);
			Assert.Equal("base" + mSuffix + ".xls", lFile["filepath"]);
			Assert.Equal("contenido base", File.ReadAllText(Path.Combine(mServer.DataFolder, "toolswork", lFile["id"].ToString(), (string)lFile["filepath"])));
		}

		[Fact]
		public void OpenFileDownloadsALocalCopy()
		{
			SgToolProjectFileModel lFile = StoredProjectFile("Abrir" + mSuffix);
			string[] lLog = RunJob("OpenFile", lFile.ID.ToString());

			Assert.Contains("local|contenido Abrir" + mSuffix, lLog);
		}

		[Fact]
		public void CheckOutFile()
		{
			SgToolProjectFileModel lFile = StoredProjectFile("Apropiar" + mSuffix);
			string[] lLog = RunJob("CheckOutFile", lFile.ID.ToString());

			Assert.Equal(TestServer.AdminID, (int)Row("toolprojectfile", "id=" + lFile.ID, lLog)["currentuserid"]);
			Assert.Contains("node image|" + (int)SgClImageIndexName.TOOL_PROJECT_FILE_CHECKED_OUT, lLog);
		}

		[Fact]
		public void CheckInFileWithItsChange()
		{
			SgToolProjectFileModel lFile = StoredProjectFile("Publicar" + mSuffix);
			// The file must already be checked out by the admin, or "Publicar" would have nothing
			// to check in.
			lFile.CurrentUserID = TestServer.AdminID;
			mServer.Execute(mSession.ID, SgActionName.ToolProjectFileCheckout, lFile);
			string[] lLog = RunJob("CheckInFile", lFile.ID.ToString(), "contenido nuevo", "Totales corregidos");

			DataRow lRow = Row("toolprojectfile", "id=" + lFile.ID, lLog);
			// A currentuserid of 0 means no user holds the file.
			Assert.Equal(0, (int)lRow["currentuserid"]);
			Assert.Equal("contenido nuevo", File.ReadAllText(Path.Combine(mServer.DataFolder, "toolswork", lFile.ID.ToString(), lFile.FilePath)));
			DataRow lChange = Row("toolprojectfilemodification", "toolprojectfileid=" + lFile.ID, lLog);
			Assert.Equal("Totales corregidos", lChange["description"]);
			Assert.Equal(TestServer.AdminID, (int)lChange["userid"]);
		}

		[Fact]
		public void FileChangeHistory()
		{
			SgToolProjectFileModel lFile = StoredProjectFile("Historia" + mSuffix);
			StoredModification(lFile, "Primera versión");
			StoredModification(lFile, "Segunda versión");
			string[] lLog = RunJob("FileHistory", lFile.ID.ToString());

			Assert.Contains("owner|Ninguno", lLog);
			Assert.Contains("change|Primera versión", lLog);
			Assert.Contains("change|Segunda versión", lLog);
		}

		#endregion

		#region Helpers

		/// <summary>The one row of aTable matching aWhere (the job's log in the failure message).</summary>
		private DataRow Row(string aTable, string aWhere, string[] aLog)
		{
			DataTable lRows = mServer.Query("SELECT * FROM " + aTable + " WHERE " + aWhere + " ORDER BY id");
			// At least one row is required. When several match, ORDER BY id makes this return the
			// oldest.
			Assert.True(lRows.Rows.Count >= 1, aTable + " " + aWhere + " not stored; client log:\n" + string.Join("\n", aLog));
			return lRows.Rows[0];
		}

		/// <summary>The permission ids granted to a role, in order.</summary>
		private int[] PermissionsOf(int aRoleID)
		{
			DataTable lRows = mServer.Query("SELECT permissionid FROM userrolepermission WHERE userroleid=" + aRoleID + " ORDER BY permissionid");
			List<int> lIDs = new List<int>();
			foreach (DataRow lRow in lRows.Rows)
				lIDs.Add((int)lRow[0]);
			return lIDs.ToArray();
		}

		private static T Parse<T>(object aValue)
		{
			// The enum columns hold the member's name as text, e.g. "Inactivo".
			return (T)Enum.Parse(typeof(T), (string)aValue);
		}

		/// <summary>An inactive user of the admin's role, stored as the user wizard stores one.</summary>
		private SgUserModel StoredInactiveUser(string aFirstName, string aPassword)
		{
			SgUserModel lUser = new SgUserModel(0);
			ClientModels.Stamp(lUser, mSession);
			lUser.Name = "";
			lUser.FirstName = aFirstName;
			lUser.LastName = "Prueba";
			lUser.Password = SgMD5Encrypter.Encode(aPassword);
			lUser.Email = "";
			lUser.UserRoleID = 1;
			lUser.UserState = SgUserState.Inactivo;
			// The server answers with the stored model as XML; building the model from it gives
			// the ID the server assigned.
			return new SgUserModel(mServer.Execute(mSession.ID, SgActionName.NewUser, lUser).DocumentElement, null);
		}

		/// <summary>A role with the given permissions, stored as the role wizard stores one.</summary>
		private SgUserRoleModel StoredRole(string aName, params int[] aPermissionIDs)
		{
			SgUserRoleModel lRole = new SgUserRoleModel(0);
			ClientModels.Stamp(lRole, mSession);
			lRole.Name = aName;
			lRole.Description = "";
			lRole = new SgUserRoleModel(mServer.Execute(mSession.ID, SgActionName.SG_NEW_USER_ROLE, lRole).DocumentElement, null);
			foreach (int lID in aPermissionIDs)
			{
				SgUserRolePermissionModel lGrant = new SgUserRolePermissionModel(0);
				ClientModels.Stamp(lGrant, mSession);
				lGrant.Name = "";
				lGrant.Description = "";
				lGrant.UserRoleId = lRole.ID;
				lGrant.PermissionId = lID;
				// Ids 48 to 53 go to group 4 and every other id to group 3. For example, 24 gives
				// 3 and 50 gives 4.
				lGrant.UserRolePermissionGroupId = lID < 48 || lID > 53 ? 3 : 4;
				lGrant.Allowed = 1;
				mServer.Execute(mSession.ID, SgActionName.SG_NEW_USER_ROLE_PERMISSION, lGrant);
			}
			return lRole;
		}

		/// <summary>A tool with one file, sent as the tool wizard sends it.</summary>
		private SgToolModel StoredTool(string aName, string aFileName, string aContent)
		{
			SgToolModel lTool = new SgToolModel(0);
			ClientModels.Stamp(lTool, mSession);
			lTool.Name = aName;
			lTool.Description = "";
			lTool.Type = SgToolType.ExcelFile;
			DxXmlSerializableArrayList lData = new DxXmlSerializableArrayList();
			lData.Add(lTool);
			lData.Add(new SgToolFileContent(TempFile(aFileName, aContent)));
			return new SgToolModel(mServer.Execute(mSession.ID, SgActionName.ToolNew, lData).DocumentElement, null);
		}

		/// <summary>The file of a new project of a new tool (its content: "contenido " + aName).</summary>
		private SgToolProjectFileModel StoredProjectFile(string aName)
		{
			SgToolModel lTool = StoredTool("Herramienta" + aName, aName + ".xls", "contenido " + aName);
			SgToolProjectModel lProject = new SgToolProjectModel(0);
			ClientModels.Stamp(lProject, mSession);
			lProject.Name = "Proyecto" + aName;
			lProject.Description = "";
			lProject.ToolID = lTool.ID;
			lProject = new SgToolProjectModel(mServer.Execute(mSession.ID, SgActionName.ToolProjectNew, lProject).DocumentElement, null);
			DataTable lRows = mServer.Query("SELECT id FROM toolprojectfile WHERE toolprojectid=" + lProject.ID);
			// A new project of a one-file tool gets exactly one project file, copied from the
			// tool, so the first row is that file.
			return new SgToolProjectFileModel(mServer.GetModel(mSession.ID, "ToolProjectFile", (int)lRows.Rows[0][0]), null);
		}

		/// <summary>A change of a project file, recorded as the check-in records it.</summary>
		private void StoredModification(SgToolProjectFileModel aFile, string aDescription)
		{
			SgToolProjectFileModificationModel lChange = new SgToolProjectFileModificationModel(0);
			ClientModels.Stamp(lChange, mSession);
			lChange.Name = aFile.FilePath;
			lChange.Description = aDescription;
			lChange.Status = "";
			lChange.ToolProjectID = aFile.ToolProjectID;
			lChange.ToolProjectFileID = aFile.ID;
			lChange.UserID = TestServer.AdminID;
			mServer.Execute(mSession.ID, SgActionName.ToolProjectFileModificationNew, lChange);
		}

		private static string TempFile(string aName, string aContent)
		{
			// All temporary files share one folder, and a file of the same name is overwritten.
			// The names passed in carry the suffix.
			string lDir = Path.Combine(Path.GetTempPath(), "minevan-tools");
			Directory.CreateDirectory(lDir);
			string lPath = Path.Combine(lDir, aName);
			File.WriteAllText(lPath, aContent);
			return lPath;
		}

		/// <summary>
		/// Starts the client against the test server in its own AppDomain and runs one job of UsersRolesToolsJobs
		/// in it once the main form is shown; returns the job's log.
		/// </summary>
		private string[] RunJob(string aJob, params string[] aArgs)
		{
			// Each job gets its own client folder, named by the job and this instance's suffix, so
			// clients of different tests never share data files.
			string lFolder = Path.Combine(Path.GetTempPath(), "minevan-client-" + aJob + mSuffix);
			AppDomainSetup lSetup = new AppDomainSetup();
			// CodeBase is a URI; LocalPath turns it into a file path, so the new domain loads this
			// test assembly and the client's assemblies from the same folder.
			lSetup.ApplicationBase = Path.GetDirectoryName(new Uri(typeof(UsersRolesToolsTests).Assembly.CodeBase).LocalPath);
			lSetup.ConfigurationFile = WriteConfig(lFolder);
			AppDomain lDomain = AppDomain.CreateDomain("client-" + aJob, null, lSetup);
			// The domain stays loaded: Mono aborts the run when a client's domain is unloaded.
			UsersRolesToolsRunner lRunner = (UsersRolesToolsRunner)lDomain.CreateInstanceAndUnwrap(
				typeof(UsersRolesToolsRunner).Assembly.FullName, typeof(UsersRolesToolsRunner).FullName);
			string[] lLog = null;
			// WinForms needs an STA thread. A background thread keeps a hung client from holding
			// the test process open after the Join below times out.
			Thread lThread = new Thread(delegate() { lLog = lRunner.Run(aJob, aArgs); });
			lThread.SetApartmentState(ApartmentState.STA);
			lThread.IsBackground = true;
			lThread.Start();
			Assert.True(lThread.Join(TimeSpan.FromMinutes(3)), "the job " + aJob + " did not end");
			// Run returns null when the client never set Log, meaning the main form's Shown
			// handler never ran (for example, the login did not go through).
			Assert.True(lLog != null, "the client stopped before its main form");
			// Error lines come from a job's exception, a failing dialog handler, a dialog left
			// open by Confirm, and expected dialogs that never showed.
			Assert.DoesNotContain(lLog, delegate(string aLine) { return aLine.StartsWith("error|"); });
			return lLog;
		}

		/// <summary>The client's appSettings (as its App.config) with the server's port and folders under aFolder.</summary>
		private string WriteConfig(string aFolder)
		{
			// The folders are created up front because the settings below point the client at
			// them.
			foreach (string lName in new string[] { "log", "cubes", "cubesdata", "index", "images" })
				Directory.CreateDirectory(Path.Combine(aFolder, lName));
			string[,] lSettings = {
				{ "LogPath", Path.Combine(aFolder, "log") }, { "LogLevel", "4" }, { "DataPath", aFolder }, { "Protocol", "TCP" },
				{ "IPAddress", "127.0.0.1" }, { "Port", mServer.TcpPort.ToString() }, { "WorkingOffline", "False" },
				{ "UpdateInterval", "10" }, { "MaximumFileDownloads", "2" }, { "CubesDir", Path.Combine(aFolder, "cubes") },
				{ "CubesDataDir", Path.Combine(aFolder, "cubesdata") }, { "IndexDir", Path.Combine(aFolder, "index") },
				{ "ImagesPath", Path.Combine(aFolder, "images") }, { "Minevan", "false" }, { "FirstTimeExecuted", "false" } };
			XmlDocument lDocument = new XmlDocument();
			lDocument.LoadXml("<configuration><appSettings/></configuration>");
			for (int i = 0; i < lSettings.GetLength(0); i++)
			{
				XmlElement lAdd = lDocument.CreateElement("add");
				lAdd.SetAttribute("key", lSettings[i, 0]);
				lAdd.SetAttribute("value", lSettings[i, 1]);
				lDocument.DocumentElement.FirstChild.AppendChild(lAdd);
			}
			string lPath = Path.Combine(aFolder, "Minevan.Rentalin.Client.exe.config");
			lDocument.Save(lPath);
			return lPath;
		}

		#endregion
	}

	/// <summary>Runs the client and one job in the AppDomain it is created in.</summary>
	public class UsersRolesToolsRunner : MarshalByRefObject
	{
		public string[] Run(string aJob, string[] aArgs)
		{
			// Job and Args are static because the client builds its main form itself. They must be
			// set before the constructor below. Statics belong to one AppDomain, so separate runs
			// never see each other's values.
			UsersRolesToolsClient.Job = aJob;
			UsersRolesToolsClient.Args = aArgs;
			new UsersRolesToolsClient();
			// Log is assigned only at the end of the Shown handler, so it stays null when the job
			// never started.
			return UsersRolesToolsClient.Log == null ? null : UsersRolesToolsClient.Log.ToArray();
		}
	}

	/// <summary>
	/// The client in the full edition (the test's own setting): it logs in as admin through the login form, and
	/// its main form, once shown, runs the job and closes.
	/// </summary>
	public class UsersRolesToolsClient : SgClApplication
	{
		public static string Job;
		public static string[] Args;
		public static List<string> Log;

		public override string Name
		{
			get { return "Minevan.Rentalin.Client.Tests"; }
		}

		public override SgClSplashForm GetSplashForm()
		{
			return new SgClSplashForm();
		}

		protected override SgClMainForm GetMainForm()
		{
			// The edition is set before the form is built; the user and role actions are gated on
			// it.
			mEdition = SgEdition.Professional;
			SgClMainForm lForm = new SgClMainForm();
			List<string> lLog = new List<string>();
			// The dialog timer must run before the login form opens, and the login handler must be
			// registered before it shows.
			UsersRolesToolsDialogs.Start(lForm, lLog);
			UsersRolesToolsDialogs.Expect<SgClUserLoginForm>(delegate(SgClUserLoginForm aLogin)
			{
				// The admin is picked by ID rather than by position, because the login form lists
				// users in the table's order.
				foreach (SgUserModel lUser in aLogin.UserComboBox.Items)
					if (lUser.ID == TestServer.AdminID)
						aLogin.UserComboBox.SelectedItem = lUser;
				aLogin.PasswordTextBox.Text = "admin";
				UsersRolesToolsDialogs.Confirm(aLogin, (Button)aLogin.AcceptButton);
			});
			lForm.Shown += delegate(object aSender, EventArgs aEvent)
			{
				try
				{
					// The job is looked up by name. Invoke wraps the job's exceptions in a
					// TargetInvocationException, so the log records the inner one.
					typeof(UsersRolesToolsJobs).GetMethod(Job).Invoke(null, new object[] { lForm, Args, lLog });
				}
				catch (Exception lException)
				{
					lLog.Add("error|" + (lException.InnerException ?? lException));
				}
				finally
				{
					// Stop sits in the finally block so the timer stops and expected dialogs that
					// never showed are logged even when the job throws.
					lLog.AddRange(UsersRolesToolsDialogs.Stop());
				}
				Log = lLog;
				// Log is set first, because closing the main form ends the client and Run then
				// reads Log.
				lForm.Close();
			};
			return lForm;
		}
	}

	/// <summary>The jobs, run on the client's UI thread: each clicks what a user clicks and fills the dialogs.</summary>
	public static class UsersRolesToolsJobs
	{
		#region Users

		/// <summary>Administración ▸ Usuarios ▸ Nuevo: the wizard with names, password, e-mail and state.</summary>
		public static void NewUser(SgClMainForm aForm, string[] aArgs, List<string> aLog)
		{
			SgClAdministrationTreeView lTree = aForm.AdministrationDockablePane.AdministrationTreeView;
			// The handler is registered before the menu click, because the click opens the wizard
			// modally and returns only once it closes. A handler registered afterwards would never
			// see it.
			UsersRolesToolsDialogs.Expect<SgClUserWizardForm>(delegate(SgClUserWizardForm aWizard)
			{
				// The wizard opens on a page before the parameters, so Next comes first.
				UsersRolesToolsDialogs.Click(aWizard.ButtonPanel.NextButton);
				Minevan.Rentalin.Client.UI.Controls.UserWizard.SgClUserParametersWizardPage lPage = aWizard.WizardControl.ParametersPage;
				lPage.FirstNameTextBox.Text = aArgs[0];
				lPage.LastNameTextBox.Text = aArgs[1];
				lPage.PasswordTextBox.Text = aArgs[2];
				// "Confirmar:" is reached through its label because the page exposes no member for
				// it.
				UsersRolesToolsDialogs.Field<TextBox>(lPage, "Confirmar:").Text = aArgs[2];
				lPage.EmailTextBox.Text = aArgs[3];
				lPage.UserStateComboBox.SelectedItem = Enum.Parse(typeof(SgUserState), aArgs[4]);
				foreach (SgUserRoleModel lRole in lPage.RoleComboBox.Items)
					if (lRole.ID == 1)
						lPage.RoleComboBox.SelectedItem = lRole;
				UsersRolesToolsDialogs.Confirm(aWizard, aWizard.ButtonPanel.FinishButton);
			});
			UsersRolesToolsDialogs.ClickMenu(lTree, UsersRolesToolsDialogs.Node(lTree, delegate(object aTag) { return aTag is ISgUserModelManager; }), "Nuevo");
		}

		/// <summary>A user's Propiedades: last name and e-mail.</summary>
		public static void UserProperties(SgClMainForm aForm, string[] aArgs, List<string> aLog)
		{
			UsersRolesToolsDialogs.Expect<SgClUserPropertiesForm>(delegate(SgClUserPropertiesForm aProperties)
			{
				aProperties.UserParametersTabPage.ParametersPage.LastNameTextBox.Text = aArgs[1];
				aProperties.UserParametersTabPage.ParametersPage.EmailTextBox.Text = aArgs[2];
				UsersRolesToolsDialogs.Confirm(aProperties, (Button)aProperties.AcceptButton);
			});
			ClickUser(aForm, int.Parse(aArgs[0]), "Propiedades");
		}

		/// <summary>A user's Eliminar, confirmed.</summary>
		public static void DeleteUser(SgClMainForm aForm, string[] aArgs, List<string> aLog)
		{
			// The answer is queued before the click for the same reason: the confirmation box is
			// shown and answered inside the click.
			UsersRolesToolsDialogs.Answer(DialogResult.Yes);
			ClickUser(aForm, int.Parse(aArgs[0]), "Eliminar");
		}

		/// <summary>A user's Propiedades ▸ Cambiar contraseña: current password, new one twice, confirmed.</summary>
		public static void ChangePassword(SgClMainForm aForm, string[] aArgs, List<string> aLog)
		{
			UsersRolesToolsDialogs.Expect<SgClUserPropertiesForm>(delegate(SgClUserPropertiesForm aProperties)
			{
				UsersRolesToolsDialogs.Expect<SgClChangePasswordForm>(delegate(SgClChangePasswordForm aChange)
				{
					UsersRolesToolsDialogs.Field<TextBox>(aChange, "Contraseña actual:").Text = aArgs[1];
					aChange.NewPasswordTextBox.Text = aArgs[2];
					UsersRolesToolsDialogs.Field<TextBox>(aChange, "Confirmar:").Text = aArgs[2];
					// Yes answers the "are you sure" box. With a wrong current password, the box
					// that shows takes the Yes instead and the form stays open.
					UsersRolesToolsDialogs.Answer(DialogResult.Yes);
					UsersRolesToolsDialogs.Click((Button)aChange.AcceptButton);
					// A form still open after accepting means the change was refused. That is
					// logged for the test and the form closed, so the properties form can close
					// too.
					if (aChange.Visible)
					{
						aLog.Add("change password form still open");
						aChange.Close();
					}
				});
				UsersRolesToolsDialogs.Click(UsersRolesToolsDialogs.Button(aProperties, "Cambiar contraseña"));
				// The properties are closed without accepting, so only the password change is
				// stored.
				aProperties.Close();
			});
			ClickUser(aForm, int.Parse(aArgs[0]), "Propiedades");
		}

		/// <summary>A user's Propiedades: whether the Parámetros page fills its tab and shows each field within it.</summary>
		public static void UserParametersShown(SgClMainForm aForm, string[] aArgs, List<string> aLog)
		{
			UsersRolesToolsDialogs.Expect<SgClUserPropertiesForm>(delegate(SgClUserPropertiesForm aProperties)
			{
				Minevan.Rentalin.Client.UI.Controls.UserProperties.SgClUserParametersTabPage lTab = aProperties.UserParametersTabPage;
				Minevan.Rentalin.Client.UI.Controls.UserProperties.SgClUserParametersPage lPage = lTab.ParametersPage;
				// Width > 0 rules out a tab that was never laid out, where both rectangles are
				// empty and would compare equal.
				aLog.Add("page fills the tab|" + (lTab.Width > 0 && lPage.Bounds == lTab.ClientRectangle));
				string[] lNames = { "Correo", "Estado", "Rol", "Cambiar contraseña" };
				Control[] lFields = { lPage.EmailTextBox, lPage.UserStateComboBox, lPage.RoleComboBox,
					UsersRolesToolsDialogs.Button(lPage, "Cambiar contraseña") };
				for (int i = 0; i < lFields.Length; i++)
					aLog.Add("shown|" + lNames[i] + "|" + (lPage.ClientRectangle.Contains(lFields[i].Bounds)
						&& lTab.ClientRectangle.Contains(lTab.RectangleToClient(lPage.RectangleToScreen(lFields[i].Bounds)))));
				aProperties.Close();
			});
			ClickUser(aForm, int.Parse(aArgs[0]), "Propiedades");
		}

		private static void ClickUser(SgClMainForm aForm, int aUserID, string aItem)
		{
			SgClAdministrationTreeView lTree = aForm.AdministrationDockablePane.AdministrationTreeView;
			UsersRolesToolsDialogs.ClickMenu(lTree, UsersRolesToolsDialogs.Node(lTree, delegate(object aTag) { return aTag is SgUserModel && ((SgUserModel)aTag).ID == aUserID; }), aItem);
		}

		#endregion

		#region Roles

		/// <summary>Administración ▸ Roles ▸ Nuevo: name, description and the tool permissions named in the args.</summary>
		public static void NewRole(SgClMainForm aForm, string[] aArgs, List<string> aLog)
		{
			SgClAdministrationTreeView lTree = aForm.AdministrationDockablePane.AdministrationTreeView;
			UsersRolesToolsDialogs.Expect<SgClUserRoleWizardForm>(delegate(SgClUserRoleWizardForm aWizard)
			{
				UsersRolesToolsDialogs.Click(aWizard.ButtonPanel.NextButton);
				aWizard.WizardControl.ParametersPage.NameTextBox.Text = aArgs[0];
				aWizard.WizardControl.ParametersPage.DescriptionTextArea.Text = aArgs[1];
				UsersRolesToolsDialogs.Click(aWizard.ButtonPanel.NextButton);
				Check(aWizard.WizardControl.RolePermissionPage.ToolsCheckedListBox, aArgs, 2);
				UsersRolesToolsDialogs.Confirm(aWizard, aWizard.ButtonPanel.FinishButton);
			});
			UsersRolesToolsDialogs.ClickMenu(lTree, UsersRolesToolsDialogs.Node(lTree, delegate(object aTag) { return aTag is ISgUserRoleModelManager; }), "Nuevo");
		}

		/// <summary>A role's Propiedades: a new name and exactly the tool permissions named in the args.</summary>
		public static void RoleProperties(SgClMainForm aForm, string[] aArgs, List<string> aLog)
		{
			UsersRolesToolsDialogs.Expect<SgClUserRolePropertiesForm>(delegate(SgClUserRolePropertiesForm aProperties)
			{
				aProperties.GeneralTabPage.NameTextBox.Text = aArgs[1];
				Check(aProperties.UserRolePermissionsTabPage.PermissionsPage.ToolsCheckedListBox, aArgs, 2);
				UsersRolesToolsDialogs.Confirm(aProperties, aProperties.ButtonPanel.OkButton);
			});
			ClickRole(aForm, int.Parse(aArgs[0]), "Propiedades");
		}

		/// <summary>A role's Eliminar, confirmed.</summary>
		public static void DeleteRole(SgClMainForm aForm, string[] aArgs, List<string> aLog)
		{
			UsersRolesToolsDialogs.Answer(DialogResult.Yes);
			ClickRole(aForm, int.Parse(aArgs[0]), "Eliminar");
		}

		/// <summary>
		/// In the Administración pane, a new role (Nuevo: the tree's last node) right-clicked as the user does and its
		/// Eliminar confirmed; once its node is gone, the mouse moves over the tree.
		/// </summary>
		public static void DeleteLastRole(SgClMainForm aForm, string[] aArgs, List<string> aLog)
		{
			SgClAdministrationTreeView lTree = aForm.AdministrationDockablePane.AdministrationTreeView;
			// The pane is brought to front so the node's bounds are real when the mouse messages
			// are sent at them.
			aForm.AdministrationDockablePane.BringToFront();
			NewRole(aForm, new string[] { aArgs[0], "", "Abrir archivo" }, aLog);
			TreeNode lRoles = UsersRolesToolsDialogs.Node(lTree, delegate(object aTag) { return aTag is ISgUserRoleModelManager; });
			// The new role's node can appear after NewRole returns, so events are pumped for up to
			// 30 s until it is the last role.
			for (DateTime lUntil = DateTime.Now.AddSeconds(30); lRoles.LastNode.Text != aArgs[0] && DateTime.Now < lUntil; Thread.Sleep(50))
				Application.DoEvents();
			TreeNode lNode = lRoles.LastNode;
			// NextVisibleNode being null means the node is the last one in the whole tree, not
			// only under Roles.
			Assert.True(lNode.Text == aArgs[0] && lNode.NextVisibleNode == null, "the new role is not the tree's last node");
			lNode.EnsureVisible();
			System.Drawing.Rectangle lBounds = lNode.Bounds;
			// The middle of the node, plus a point two rows above it. For bounds (40, 100, 80, 16)
			// this gives (80, 108) and (80, 76).
			System.Drawing.Point lAt = new System.Drawing.Point(lBounds.Left + lBounds.Width / 2, lBounds.Top + lBounds.Height / 2);
			System.Drawing.Point lAbove = new System.Drawing.Point(lAt.X, lAt.Y - 2 * lBounds.Height);
			// Press and release at the node first, so the tree holds the state a user's right
			// click leaves before the menu item is chosen.
			UsersRolesToolsDialogs.Mouse(lTree, UsersRolesToolsDialogs.WM_RBUTTONDOWN, lAt);
			UsersRolesToolsDialogs.Mouse(lTree, UsersRolesToolsDialogs.WM_RBUTTONUP, lAt);
			UsersRolesToolsDialogs.Answer(DialogResult.Yes);
			UsersRolesToolsDialogs.ClickMenu(lTree, lNode, "Eliminar");
			// Removal is awaited the same way. A node taken out of its tree has a null TreeView.
			for (DateTime lUntil = DateTime.Now.AddSeconds(30); lNode.TreeView != null && DateTime.Now < lUntil; Thread.Sleep(50))
				Application.DoEvents();
			aLog.Add("removed|" + (lNode.TreeView == null));
			// Any exception from the tree here propagates to the Shown handler and is logged as an
			// error line.
			UsersRolesToolsDialogs.Mouse(lTree, UsersRolesToolsDialogs.WM_MOUSEMOVE, lAbove);
		}

		/// <summary>
		/// The state of "Archivo ▸ Nuevo ▸ Usuario" and of a tool file's menu before and after the admin's role
		/// becomes the role of the args (through the admin's Propiedades).
		/// </summary>
		public static void RightsFollowRole(SgClMainForm aForm, string[] aArgs, List<string> aLog)
		{
			int lRoleID = int.Parse(aArgs[0]);
			int lFileID = int.Parse(aArgs[1]);
			LogRights(aForm, lFileID, "before", aLog);
			UsersRolesToolsDialogs.Expect<SgClUserPropertiesForm>(delegate(SgClUserPropertiesForm aProperties)
			{
				DxComboBox lRoles = aProperties.UserParametersTabPage.ParametersPage.RoleComboBox;
				foreach (SgUserRoleModel lRole in lRoles.Items)
					if (lRole.ID == lRoleID)
						lRoles.SelectedItem = lRole;
				// the shipped admin has no last name, which the page asks for
				aProperties.UserParametersTabPage.ParametersPage.LastNameTextBox.Text = "Administrador";
				UsersRolesToolsDialogs.Confirm(aProperties, (Button)aProperties.AcceptButton);
			});
			ClickUser(aForm, TestServer.AdminID, "Propiedades");
			LogRights(aForm, lFileID, "after", aLog);
		}

		private static void LogRights(SgClMainForm aForm, int aFileID, string aWhen, List<string> aLog)
		{
			MenuCommand lNewUser = UsersRolesToolsDialogs.Item(UsersRolesToolsDialogs.Item(UsersRolesToolsDialogs.Item(aForm.Menu.MenuCommands, "Archivo").MenuCommands, "Nuevo").MenuCommands, "Usuario");
			aLog.Add(aWhen + "|Nuevo usuario|" + lNewUser.Enabled);
			SgClToolTreeView lTree = aForm.ToolDockablePane.ToolTreeView;
			// The context menu is built for the selected node, so the file node is selected before
			// its items are read.
			lTree.SelectedNode = UsersRolesToolsDialogs.Node(lTree, delegate(object aTag) { return aTag is SgToolProjectFileModel && ((SgToolProjectFileModel)aTag).ID == aFileID; });
			foreach (MenuCommand lItem in UsersRolesToolsDialogs.ContextMenu(lTree).MenuCommands)
				aLog.Add(aWhen + "|" + lItem.Text + "|" + lItem.Enabled);
		}

		private static void ClickRole(SgClMainForm aForm, int aRoleID, string aItem)
		{
			SgClAdministrationTreeView lTree = aForm.AdministrationDockablePane.AdministrationTreeView;
			UsersRolesToolsDialogs.ClickMenu(lTree, UsersRolesToolsDialogs.Node(lTree, delegate(object aTag) { return aTag is SgUserRoleModel && ((SgUserRoleModel)aTag).ID == aRoleID; }), aItem);
		}

		/// <summary>Checks exactly the items named from aArgs[aFrom] on.</summary>
		private static void Check(CheckedListBox aList, string[] aArgs, int aFrom)
		{
			// This takes the names from aFrom to the end. When aFrom equals the length, the list
			// is empty and every item ends unchecked.
			List<string> lNames = new List<string>(aArgs).GetRange(aFrom, aArgs.Length - aFrom);
			for (int i = 0; i < aList.Items.Count; i++)
				aList.SetItemChecked(i, lNames.Contains(((SgPermissionModel)aList.Items[i]).Name));
		}

		#endregion

		#region Tools

		/// <summary>Herramientas ▸ Nueva herramienta: name, description and the tool's file.</summary>
		public static void NewTool(SgClMainForm aForm, string[] aArgs, List<string> aLog)
		{
			SgClToolTreeView lTree = aForm.ToolDockablePane.ToolTreeView;
			UsersRolesToolsDialogs.Expect<SgClToolWizardForm>(delegate(SgClToolWizardForm aWizard)
			{
				UsersRolesToolsDialogs.Click(aWizard.ButtonPanel.NextButton);
				aWizard.WizardControl.NameWizardPage.NameTextBox.Text = aArgs[0];
				aWizard.WizardControl.NameWizardPage.DescriptionTextArea.Text = aArgs[1];
				UsersRolesToolsDialogs.Click(aWizard.ButtonPanel.NextButton);
				aWizard.WizardControl.ParameterWizardPage.ToolFileTextBox.Text = aArgs[2];
				UsersRolesToolsDialogs.Confirm(aWizard, aWizard.ButtonPanel.FinishButton);
			});
			UsersRolesToolsDialogs.ClickMenu(lTree, UsersRolesToolsDialogs.Node(lTree, delegate(object aTag) { return aTag is ISgToolModelManager; }), "Nueva herramienta");
		}

		/// <summary>A tool's Nuevo Proyecto: the project's name.</summary>
		public static void NewProject(SgClMainForm aForm, string[] aArgs, List<string> aLog)
		{
			int lToolID = int.Parse(aArgs[0]);
			SgClToolTreeView lTree = aForm.ToolDockablePane.ToolTreeView;
			UsersRolesToolsDialogs.Expect<SgClToolProjectPropertiesForm>(delegate(SgClToolProjectPropertiesForm aProperties)
			{
				aProperties.GeneralTabPage.NameTextBox.Text = aArgs[1];
				UsersRolesToolsDialogs.Confirm(aProperties, aProperties.ButtonPanel.OkButton);
			});
			UsersRolesToolsDialogs.ClickMenu(lTree, UsersRolesToolsDialogs.Node(lTree, delegate(object aTag) { return aTag is SgToolModel && ((SgToolModel)aTag).ID == lToolID; }), "Nuevo Proyecto");
		}

		/// <summary>A project file's Abrir; logs the local copy's content.</summary>
		public static void OpenFile(SgClMainForm aForm, string[] aArgs, List<string> aLog)
		{
			ClickFile(aForm, int.Parse(aArgs[0]), "Abrir");
			// LocalCopy needs the file's model in the client's main model to learn its file name.
			aLog.Add("local|" + File.ReadAllText(LocalCopy(int.Parse(aArgs[0]))));
		}

		/// <summary>A project file's Apropiar; logs the file node's image afterwards.</summary>
		public static void CheckOutFile(SgClMainForm aForm, string[] aArgs, List<string> aLog)
		{
			int lFileID = int.Parse(aArgs[0]);
			ClickFile(aForm, lFileID, "Apropiar");
			SgClToolTreeView lTree = aForm.ToolDockablePane.ToolTreeView;
			aLog.Add("node image|" + UsersRolesToolsDialogs.Node(lTree, delegate(object aTag) { return aTag is SgToolProjectFileModel && ((SgToolProjectFileModel)aTag).ID == lFileID; }).ImageIndex);
		}

		/// <summary>A checked-out file: Abrir, the local copy changed, then Publicar with the change's description.</summary>
		public static void CheckInFile(SgClMainForm aForm, string[] aArgs, List<string> aLog)
		{
			int lFileID = int.Parse(aArgs[0]);
			ClickFile(aForm, lFileID, "Abrir");
			// The local copy is written after Abrir has downloaded it, so "Publicar" sends the new
			// content.
			File.WriteAllText(LocalCopy(lFileID), aArgs[1]);
			UsersRolesToolsDialogs.Expect<SgClToolProjectFileCheckinForm>(delegate(SgClToolProjectFileCheckinForm aCheckin)
			{
				aCheckin.DescriptionTextArea.Text = aArgs[2];
				UsersRolesToolsDialogs.Confirm(aCheckin, aCheckin.ButtonPanel.OkButton);
			});
			ClickFile(aForm, lFileID, "Publicar");
		}

		/// <summary>A project file's Propiedades; logs the history tab's owner and changes.</summary>
		public static void FileHistory(SgClMainForm aForm, string[] aArgs, List<string> aLog)
		{
			UsersRolesToolsDialogs.Expect<SgClToolProjectFilePropertiesForm>(delegate(SgClToolProjectFilePropertiesForm aProperties)
			{
				SgClFileChangeHistoryTabPage lHistory = aProperties.FileChangeHistoryTabPage;
				aLog.Add("owner|" + UsersRolesToolsDialogs.Field<Label>(lHistory, "Propietario actual:").Text);
				// This takes the first grid found in the history tab.
				DataGrid lGrid = UsersRolesToolsDialogs.Find<DataGrid>(lHistory, delegate(DataGrid aGrid) { return true; });
				foreach (DataRow lRow in ((DataTable)lGrid.DataSource).Rows)
					aLog.Add("change|" + lRow["Descripcion"]);
				UsersRolesToolsDialogs.Confirm(aProperties, aProperties.ButtonPanel.OkButton);
			});
			ClickFile(aForm, int.Parse(aArgs[0]), "Propiedades");
		}

		private static void ClickFile(SgClMainForm aForm, int aFileID, string aItem)
		{
			SgClToolTreeView lTree = aForm.ToolDockablePane.ToolTreeView;
			UsersRolesToolsDialogs.ClickMenu(lTree, UsersRolesToolsDialogs.Node(lTree, delegate(object aTag) { return aTag is SgToolProjectFileModel && ((SgToolProjectFileModel)aTag).ID == aFileID; }), aItem);
		}

		/// <summary>Where the client keeps its copy of a project file (DataPath/Herramientas/id/).</summary>
		private static string LocalCopy(int aFileID)
		{
			SgToolProjectFileModel lFile = (SgToolProjectFileModel)SgMainModel.MainModel.ToolProjectFileModelManager.GetModelByID(aFileID);
			// For example, file 7 named a.xls gives DataPath/Herramientas/7/a.xls.
			return Path.Combine(Path.Combine(Path.Combine(SgClApplication.Application.ConfigurationReader["DataPath"], "Herramientas"), aFileID.ToString()), lFile.FilePath);
		}

		#endregion
	}

	/// <summary>
	/// Answers the dialogs a job opens, from a timer of the UI thread (it ticks inside their modal loops): each
	/// expected form is handed to its handler once shown (the handler runs from the form's message loop);
	/// message boxes are logged ("msg|text") and answered with the next queued answer (OK when none).
	/// </summary>
	public static class UsersRolesToolsDialogs
	{
		private static System.Windows.Forms.Timer mTimer;
		private static Form mMainForm;
		private static List<string> mLog;
		private static readonly List<KeyValuePair<Type, Action<Form>>> mHandlers = new List<KeyValuePair<Type, Action<Form>>>();
		private static readonly Queue<DialogResult> mAnswers = new Queue<DialogResult>();
		private static readonly List<Form> mSeen = new List<Form>();

		public static void Start(Form aMainForm, List<string> aLog)
		{
			mMainForm = aMainForm;
			mLog = aLog;
			mTimer = new System.Windows.Forms.Timer();
			mTimer.Interval = 100;
			mTimer.Tick += ProcessTick;
			mTimer.Start();
		}

		/// <summary>Stops answering; returns an error line for each expected dialog that never showed.</summary>
		public static List<string> Stop()
		{
			// Handlers still registered at this point belong to forms that never showed.
			mTimer.Stop();
			List<string> lMissed = new List<string>();
			foreach (KeyValuePair<Type, Action<Form>> lHandler in mHandlers)
				lMissed.Add("error|" + lHandler.Key.Name + " was not shown");
			mHandlers.Clear();
			// Unused answers are dropped so none carry over to a later message box.
			mAnswers.Clear();
			return lMissed;
		}

		/// <summary>Hands the next form of type T that shows to aHandler.</summary>
		public static void Expect<T>(Action<T> aHandler) where T : Form
		{
			mHandlers.Add(new KeyValuePair<Type, Action<Form>>(typeof(T), delegate(Form aForm) { aHandler((T)aForm); }));
		}

		/// <summary>Answers the next message box with aAnswer.</summary>
		public static void Answer(DialogResult aAnswer)
		{
			mAnswers.Enqueue(aAnswer);
		}

		private static void ProcessTick(object aSender, EventArgs aEvent)
		{
			// OpenForms is copied before the loop, because answering a message box or closing a
			// dialog can change the collection while it is being walked.
			foreach (Form lForm in new List<Form>(ToList(Application.OpenForms)))
			{
				// The main form is never handled. A form that is not yet visible is left for a
				// later tick. mSeen keeps a form from being handed over twice, since it stays in
				// OpenForms for many ticks while its handler or modal loop runs.
				if (lForm == mMainForm || !lForm.Visible || mSeen.Contains(lForm))
					continue;
				if (lForm.GetType().Name == "MessageBoxForm")
				{
					mSeen.Add(lForm);
					// The message box form exposes its text only through this non-public field, so
					// the "msg|" lines depend on that field's name.
					mLog.Add("msg|" + lForm.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lForm));
					// Setting DialogResult ends the box's modal loop. Answers are used in the
					// order they were queued, and a box with no queued answer gets OK.
					lForm.DialogResult = mAnswers.Count > 0 ? mAnswers.Dequeue() : DialogResult.OK;
					continue;
				}
				// This takes the first registered handler whose type matches. Handlers of one type
				// are therefore used in the order Expect was called, and a subclass of T matches
				// too.
				int lIndex = mHandlers.FindIndex(delegate(KeyValuePair<Type, Action<Form>> aHandler) { return aHandler.Key.IsInstanceOfType(lForm); });
				if (lIndex < 0)
					continue;
				// The form is marked seen and its handler removed before the handler runs, so the
				// next tick neither hands it over again nor gives that handler to another form.
				mSeen.Add(lForm);
				Action<Form> lHandle = mHandlers[lIndex].Value;
				mHandlers.RemoveAt(lIndex);
				// run from the dialog's own loop, not inside the tick: a dialog the handler opens then gets ticks too
				Form lDialog = lForm;
				lDialog.BeginInvoke((MethodInvoker)delegate
				{
					try
					{
						lHandle(lDialog);
					}
					catch (Exception lException)
					{
						mLog.Add("error|" + lDialog.GetType().Name + ": " + lException);
						lDialog.Close();
					}
				});
			}
		}

		private static List<Form> ToList(FormCollection aForms)
		{
			List<Form> lForms = new List<Form>();
			foreach (Form lForm in aForms)
				lForms.Add(lForm);
			return lForms;
		}

		#region Form helpers

		public const int WM_MOUSEMOVE = 0x0200;
		public const int WM_RBUTTONDOWN = 0x0204;
		public const int WM_RBUTTONUP = 0x0205;

		/// <summary>Hands a mouse message at aAt to aControl's own message processing (its WndProc), as the system does.</summary>
		public static void Mouse(Control aControl, int aMessage, System.Drawing.Point aAt)
		{
			// The lParam packs the point as the system does, with y in the high word and x in the
			// low word. For example, (30, 12) gives (12 << 16) | 30 = 0x000C001E. Masking x with
			// 0xFFFF keeps a negative x from spilling into the y word.
			object[] lArgs = { Message.Create(aControl.Handle, aMessage, IntPtr.Zero, (IntPtr)((aAt.Y << 16) | (aAt.X & 0xFFFF))) };
			// WndProc is protected, so it is reached through reflection. Invoking the virtual
			// method dispatches to the control's own override, so the tree handles the message as
			// if the system had sent it.
			typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(aControl, lArgs);
		}

		/// <summary>Clicks an enabled button as the user does.</summary>
		public static void Click(Button aButton)
		{
			// The assert makes a disabled or hidden button fail the job instead of letting the
			// click have no effect.
			Assert.True(aButton.Enabled && aButton.Visible, "button '" + aButton.Text + "' cannot be clicked");
			aButton.PerformClick();
		}

		/// <summary>Clicks the button that should close aForm; logs an error and closes it when it stays open.</summary>
		public static void Confirm(Form aForm, Button aButton)
		{
			Click(aButton);
			// A form still visible after its closing button (e.g. refused by validation) is logged
			// and closed, so the modal loop ends and the job goes on.
			if (aForm.Visible)
			{
				mLog.Add("error|" + aForm.GetType().Name + " stayed open after '" + aButton.Text + "'");
				aForm.Close();
			}
		}

		/// <summary>The visible button with aText under aRoot.</summary>
		public static Button Button(Control aRoot, string aText)
		{
			Button lButton = Find<Button>(aRoot, delegate(Button aButton) { return aButton.Text == aText && aButton.Visible; });
			Assert.True(lButton != null, "no button '" + aText + "'");
			return lButton;
		}

		/// <summary>The control of type T to the right of the label aLabel.</summary>
		public static T Field<T>(Control aRoot, string aLabel) where T : Control
		{
			Label lLabel = Find<Label>(aRoot, delegate(Label aCandidate) { return aCandidate.Text == aLabel; });
			Assert.True(lLabel != null, "no label '" + aLabel + "'");
			T lField = null;
			// The field must share the label's parent, lie to its right and have a top within 6
			// pixels of it. The nearest one wins. With a label at (10, 20) and text boxes at (100,
			// 22) and (250, 20), the one at 100 is chosen.
			foreach (Control lControl in lLabel.Parent.Controls)
				if (lControl is T && lControl != lLabel && lControl.Left > lLabel.Left && Math.Abs(lControl.Top - lLabel.Top) <= 6
					&& (lField == null || lControl.Left < lField.Left))
					lField = (T)lControl;
			Assert.True(lField != null, "no field right of '" + aLabel + "'");
			return lField;
		}

		/// <summary>The first control of type T under aRoot that aMatch accepts.</summary>
		public static T Find<T>(Control aRoot, Predicate<T> aMatch) where T : Control
		{
			foreach (Control lChild in aRoot.Controls)
			{
				if (lChild is T && aMatch((T)lChild))
					return (T)lChild;
				T lFound = Find<T>(lChild, aMatch);
				if (lFound != null)
					return lFound;
			}
			return null;
		}

		/// <summary>The node of aTree whose tag aMatch accepts.</summary>
		public static TreeNode Node(TreeView aTree, Predicate<object> aMatch)
		{
			TreeNode lNode = Node(aTree.Nodes, aMatch);
			Assert.True(lNode != null, "no such node in " + aTree.GetType().Name);
			return lNode;
		}

		private static TreeNode Node(TreeNodeCollection aNodes, Predicate<object> aMatch)
		{
			foreach (TreeNode lNode in aNodes)
			{
				if (lNode.Tag != null && aMatch(lNode.Tag))
					return lNode;
				TreeNode lFound = Node(lNode.Nodes, aMatch);
				if (lFound != null)
					return lFound;
			}
			return null;
		}

		/// <summary>The context menu the tree shows for its selected node (as on a right click).</summary>
		public static DxContextMenu ContextMenu(TreeView aTree)
		{
			// This is the tree's non-public parameterless GetContextMenu, which builds the menu
			// for the selected node as a right click does.
			MethodInfo lMethod = aTree.GetType().GetMethod("GetContextMenu", BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
			DxContextMenu lMenu = (DxContextMenu)lMethod.Invoke(aTree, null);
			Assert.True(lMenu != null, "no context menu");
			return lMenu;
		}

		/// <summary>The menu item with aText ('&amp;' ignored).</summary>
		public static MenuCommand Item(MenuCommandCollection aItems, string aText)
		{
			foreach (MenuCommand lItem in aItems)
				if (lItem.Text.Replace("&", "") == aText)
					return lItem;
			// Assert.True(false) throws, so the null is never returned.
			Assert.True(false, "no menu item '" + aText + "'");
			return null;
		}

		/// <summary>Selects aNode, opens its context menu and clicks the enabled item aText.</summary>
		public static void ClickMenu(TreeView aTree, TreeNode aNode, string aText)
		{
			// The node is selected first because the menu depends on the selected node.
			aTree.SelectedNode = aNode;
			MenuCommand lItem = Item(ContextMenu(aTree).MenuCommands, aText);
			Assert.True(lItem.Enabled, "menu item '" + aText + "' is disabled");
			// The item's click is raised directly, without showing the menu.
			lItem.OnClick(EventArgs.Empty);
		}

		#endregion
	}
}
