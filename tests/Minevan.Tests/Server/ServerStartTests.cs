using System;
using System.Xml;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Xunit;

namespace Minevan.Tests.Server
{
	/// <summary>
	/// The service host (AApplication) started on a database made from the shipped schema, called over TCP.
	/// </summary>
	[Collection(TestServer.Collection)]
	public class ServerStartTests
	{
		private readonly TestServer mServer;

		public ServerStartTests(TestServer aServer)
		{
			mServer = aServer;
		}

		[Fact]
		public void LoginGivesASessionOfTheUser()
		{
			SgSessionModel lSession = mServer.Login();

			Assert.NotEqual(0, lSession.ID);
			Assert.Equal(TestServer.AdminID, lSession.UserID);
			Assert.Equal("127.0.0.1", lSession.IPAddress);
		}

		[Fact]
		public void MainModelHoldsTheShippedUserAndRole()
		{
			XmlDocument lModel = mServer.GetMainModel(mServer.Login().ID);

			XmlElement lUser = (XmlElement)lModel.SelectSingleNode("/*/Users/User[@id='1']");
			Assert.Equal(TestServer.AdminName, lUser.GetAttribute("name"));
			Assert.Equal("1", lUser.GetAttribute("userRoleID"));
			Assert.NotNull(lModel.SelectSingleNode("/*/UserRoles/UserRole[@id='1']"));
		}

		[Fact]
		public void CallWithAnUnknownSessionIsRefused()
		{
			Exception lError = Assert.ThrowsAny<Exception>(() => mServer.GetMainModel(int.MaxValue - 7));

			Assert.Contains("SESSION EXPIRED", lError.Message);
		}
	}
}
