/*
 * Drives user, role and permission actions through the test server and checks each outcome with
 * direct queries on the tables. Every test logs in for its own session, while the server itself is
 * shared through the xUnit collection. One test creates a user, changes the password and deletes
 * the user. Another creates a role with a permission, renames the role and deletes both. A third
 * shows that ModifyUser on an unknown id answers with a NULL element and writes nothing.
 */
using System;
using System.Data;
using System.Xml;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Xunit;

namespace Minevan.Tests.Server
{
	/// <summary>
	/// Users, roles and role permissions over TCP, with the XML the client sends (SgClUserAction, SgClUserRoleAction).
	/// </summary>
	[Collection(TestServer.Collection)]
	public class UserActionTests
	{
		private readonly TestServer mServer;

		public UserActionTests(TestServer aServer)
		{
			mServer = aServer;
		}

		[Fact]
		public void UserIsCreatedChangesPasswordAndIsDeleted()
		{
			SgSessionModel lSession = mServer.Login();
			SgUserModel lUser = new SgUserModel(0);
			ClientModels.Stamp(lUser, lSession);
			lUser.Name = "";
			lUser.FirstName = "Ana";
			lUser.LastName = "Pérez";
			// Passwords travel and are stored as the digest from SgMD5Encrypter, so the asserts
			// compare digests, never the plain text.
			lUser.Password = SgMD5Encrypter.Encode("uno");
			lUser.Email = "ana@example.com";
			lUser.UserRoleID = 1;
			lUser.UserState = SgUserState.Inactive;

			lUser = new SgUserModel(mServer.Execute(lSession.ID, SgActionName.NewUser, lUser).DocumentElement, null);
			// An id above the admin's shows the server assigned a new one instead of keeping 0.
			Assert.True(lUser.ID > TestServer.AdminID);
			// user is a reserved word in SQL, so the table name is quoted to be read as an
			// identifier.
			DataRow lRow = mServer.Query("SELECT * FROM \"user\" WHERE id=" + lUser.ID).Rows[0];
			Assert.Equal("Ana", lRow["firstname"]);
			// The userstate column holds the enum member's name, which is parsed back for
			// comparison.
			Assert.Equal(SgUserState.Inactive, (SgUserState)Enum.Parse(typeof(SgUserState), (string)lRow["userstate"]));

			// Change password: the client sends the user with the new digest as ModifyUser.
			lUser.Password = SgMD5Encrypter.Encode("dos");
			mServer.Execute(lSession.ID, SgActionName.ModifyUser, lUser);
			Assert.Equal(SgMD5Encrypter.Encode("dos"), mServer.Query("SELECT password FROM \"user\" WHERE id=" + lUser.ID).Rows[0][0]);

			mServer.Execute(lSession.ID, SgActionName.DeleteUser, lUser);
			// The user is still found after DeleteUser, with its state set to Deleted, so deletion
			// keeps the record.
			XmlElement lDeleted = mServer.GetModel(lSession.ID, "User", lUser.ID);
			Assert.Equal(SgUserState.Deleted, (SgUserState)Enum.Parse(typeof(SgUserState), lDeleted.GetAttribute("userState")));
		}

		[Fact]
		public void RoleWithPermissionIsCreatedRenamedAndDeleted()
		{
			SgSessionModel lSession = mServer.Login();
			SgUserRoleModel lRole = new SgUserRoleModel(0);
			lRole.Name = "Analistas";
			lRole.Description = "Ven informes";
			ClientModels.Stamp(lRole, lSession);
			lRole = new SgUserRoleModel(mServer.Execute(lSession.ID, SgActionName.SG_NEW_USER_ROLE, lRole).DocumentElement, null);
			// The new role's ID must be above 1, because 1 is the role id the user test gives its
			// user.
			Assert.True(lRole.ID > 1);

			SgUserRolePermissionModel lPermission = new SgUserRolePermissionModel(0);
			lPermission.UserRoleId = lRole.ID;
			lPermission.UserRolePermissionGroupId = 1;
			lPermission.PermissionId = 4;
			lPermission.Name = "Abrir libro";
			lPermission.Description = "";
			ClientModels.Stamp(lPermission, lSession);
			lPermission.Allowed = 1;
			lPermission = new SgUserRolePermissionModel(mServer.Execute(lSession.ID, SgActionName.SG_NEW_USER_ROLE_PERMISSION, lPermission).DocumentElement, null);
			Assert.Equal(1, mServer.Query("SELECT * FROM userrolepermission WHERE userroleid=" + lRole.ID + " AND permissionid=4").Rows.Count);

			lRole.Name = "Analistas senior";
			mServer.Execute(lSession.ID, SgActionName.SG_UPDATE_USER_ROLE, lRole);
			Assert.Equal("Analistas senior", mServer.Query("SELECT name FROM userrole WHERE id=" + lRole.ID).Rows[0][0]);

			// The permission is deleted before its role; both queries below confirm no rows
			// remain.
			mServer.Execute(lSession.ID, SgActionName.SG_DELETE_USER_ROLE_PERMISSION, lPermission);
			mServer.Execute(lSession.ID, SgActionName.SG_DELETE_USER_ROLE, lRole);
			Assert.Equal(0, mServer.Query("SELECT * FROM userrolepermission WHERE userroleid=" + lRole.ID).Rows.Count);
			Assert.Equal(0, mServer.Query("SELECT * FROM userrole WHERE id=" + lRole.ID).Rows.Count);
		}

		[Fact]
		public void UserOfAnUnknownIdIsNeitherChangedNorCreated()
		{
			SgSessionModel lSession = mServer.Login();
			// The admin's model is fetched so every field is filled in, and only the id is changed
			// to one that does not exist.
			SgUserModel lUser = new SgUserModel(mServer.GetModel(lSession.ID, "User", TestServer.AdminID), null);
			lUser.ID = 987654;
			lUser.FirstName = "Nadie";

			Assert.Equal("NULL", mServer.Execute(lSession.ID, SgActionName.ModifyUser, lUser).DocumentElement.Name);
			// Matching on firstname as well proves no row was inserted under some other id.
			Assert.Equal(0, mServer.Query("SELECT * FROM \"user\" WHERE id=987654 OR firstname='Nadie'").Rows.Count);
		}
	}
}
