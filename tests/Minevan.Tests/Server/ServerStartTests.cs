using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Microsoft.CSharp;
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

			// The XPath goes through the root's Users element; the shipped user 1 is expected to
			// have role 1.
			XmlElement lUser = (XmlElement)lModel.SelectSingleNode("/*/Users/User[@id='1']");
			Assert.Equal(TestServer.AdminName, lUser.GetAttribute("name"));
			Assert.Equal("1", lUser.GetAttribute("userRoleID"));
			Assert.NotNull(lModel.SelectSingleNode("/*/UserRoles/UserRole[@id='1']"));
		}

		[Fact]
		public void CallWithAnUnknownSessionIsRefused()
		{
			// The call must throw, and the error message must contain "SESSION EXPIRED".
			Exception lError = Assert.ThrowsAny<Exception>(() => mServer.GetMainModel(int.MaxValue - 7));

			Assert.Contains("SESSION EXPIRED", lError.Message);
		}

		/// <summary>A server with an edition module in its program's folder answers that module's edition (as the client reads it).</summary>
		[Fact]
		public void EditionModuleInTheProgramsFolderIsLoaded()
		{
			// The call uses session 0 and no parameters, and the root element's name of the answer
			// is parsed as an SgEdition; the using block disposes the extra server.
			using (EditionServer lServer = new EditionServer())
				Assert.Equal(SgEdition.Professional, Enum.Parse(typeof(SgEdition), lServer.Execute(0, SgActionName.ApplicationGetEdition, (string)null).DocumentElement.Name));
		}

		/// <summary>A server with the test's own throwaway Minevan.Edition.dll (its DxEdition answers Professional).</summary>
		private class EditionServer : TestServer
		{
			public EditionServer() : base(null, BuildModule())
			{
			}

			private static string BuildModule()
			{
				// The folder name includes the process id, so separate test runs write to separate
				// folders.
				string lFolder = Path.Combine(Path.GetTempPath(), "minevan-edition-" + Process.GetCurrentProcess().Id);
				Directory.CreateDirectory(lFolder);
				// The build references only SgEdition's assembly, which is enough for the source
				// to name that type.
				CompilerParameters lParameters = new CompilerParameters(new string[] { typeof(SgEdition).Assembly.Location });
				lParameters.OutputAssembly = Path.Combine(lFolder, "Minevan.Edition.dll");
				CompilerResults lResults = new CSharpCodeProvider().CompileAssemblyFromSource(lParameters, "namespace Minevan { public class DxEdition { "
					+ "public static Minevan.Rentalin.Common.Data.SgEdition GetEdition() { return Minevan.Rentalin.Common.Data.SgEdition.Professional; } } }");
				// If compilation fails, the test fails with the text of the first compiler error.
				Assert.False(lResults.Errors.HasErrors, lResults.Errors.Count > 0 ? lResults.Errors[0].ToString() : "");
				return lParameters.OutputAssembly;
			}
		}
	}
}
