/*
 * Unit checks for shared helpers that need no server or database: text encryption, integer date
 * and time conversion, schedule next-run computation, the static scheduler firing a trigger, XML
 * round trips of models, and the remote connector dispatching to an action controller. The nested
 * AnswerAction, Controller and ConnectorApplication classes serve only the last test, giving it an
 * application whose controller holds one known action.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Threading;
using Minevan.Core.Actions;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.EventScheduler;
using Minevan.Rentalin.Common.Remote;
using Minevan.Rentalin.Common.Tools;
using Xunit;

namespace Minevan.Tests.Common
{
	public class CommonTests
	{
		[Fact]
		public void EncryptionRoundTripsAndRefusesATamperedText()
		{
			string lSecret = SgCryptographyTools.EncryptText("contraseña 123");
			Assert.NotEqual("contraseña 123", lSecret);
			Assert.Equal("contraseña 123", SgCryptographyTools.DecryptText(lSecret));

			char[] lChars = lSecret.ToCharArray();
			// Changes one middle character to 'A', or to 'B' if it already was 'A', so the text
			// always differs from what was encrypted.
			lChars[lChars.Length / 2] = lChars[lChars.Length / 2] == 'A' ? 'B' : 'A';
			Assert.ThrowsAny<CryptographicException>(() => SgCryptographyTools.DecryptText(new string(lChars)));
		}

		[Fact]
		public void DateTimeConversionsHoldAtTheEdges()
		{
			DateTime lLast = new DateTime(2026, 12, 31, 23, 59, 59);
			// Dates pack as yyyymmdd and times as hhmmss integers: 2026-12-31 23:59:59 gives
			// 20261231 and 235959, and midnight gives 0.
			Assert.Equal(20261231, lLast.ToIntDate());
			Assert.Equal(235959, lLast.ToIntTime());
			Assert.Equal(0, lLast.Date.ToIntTime());
			Assert.Equal(lLast, SgDateTimeTools.ToDateTime(20261231, 235959));
			// With only a date integer the result is midnight of that day.
			Assert.Equal(new DateTime(2027, 1, 1), SgDateTimeTools.ToDateTime(20270101));
		}

		[Fact]
		public void SchedulesComputeTheirNextRun()
		{
			DateTime lStart = new DateTime(2030, 1, 1, 8, 30, 0); // a Tuesday
			Assert.Equal(lStart, new SgOnceSchedule("once", lStart).NextInvokeTime);

			SgDailySchedule lDaily = new SgDailySchedule("daily", lStart);
			// A frequency of 3 does not move the first run, which is still the start itself.
			lDaily.Frequency = 3;
			Assert.Equal(lStart, lDaily.NextInvokeTime);

			SgWeeklySchedule lWeekly = new SgWeeklySchedule("weekly", lStart, new ArrayList(new string[] { "Viernes" }));
			// The start is a Tuesday, so the first listed day falls three days later, on 4
			// January, at the start's time.
			Assert.Equal(new DateTime(2030, 1, 4, 8, 30, 0), lWeekly.NextInvokeTime);

			SgMonthlySchedule lMonthly = new SgMonthlySchedule("monthly", lStart, new ArrayList(new string[] { "Marzo" }), "15");
			// The month list and day text give 15 March, keeping the start's 08:30.
			Assert.Equal(new DateTime(2030, 3, 15, 8, 30, 0), lMonthly.NextInvokeTime);

			Assert.Throws<SgSchedulerException>(() => new SgWeeklySchedule("none", lStart, new ArrayList()));
		}

		[Fact]
		public void SchedulerFiresADueSchedule()
		{
			// SgScheduler is static and shared by every test in the process, so the name carries a
			// Guid to stay distinct.
			SgOnceSchedule lSchedule = new SgOnceSchedule("fires-" + Guid.NewGuid(), DateTime.Now.AddMilliseconds(300));
			ManualResetEvent lFired = new ManualResetEvent(false);
			lSchedule.OnTrigger += delegate(string aName) { lFired.Set(); };
			SgScheduler.AddSchedule(lSchedule);
			// WaitOne returns false after five seconds without a trigger, so the test fails
			// instead of hanging.
			Assert.True(lFired.WaitOne(5000));
		}

		[Fact]
		public void ModelRoundTripsThroughItsXmlConstructor()
		{
			SgRepositoryModel lModel = new SgRepositoryModel(5);
			lModel.Name = "ventas";
			lModel.Server = "127.0.0.1";
			lModel.DbName = "dw";
			lModel.Type = SgDataSourceDbDbms.PostgreSql;
			SgRepositoryModel lBack = new SgRepositoryModel(lModel.Serialize().DocumentElement);
			Assert.Equal(5, lBack.ID);
			Assert.Equal("ventas", lBack.Name);
			Assert.Equal("dw", lBack.DbName);
			Assert.Equal(SgDataSourceDbDbms.PostgreSql, lBack.Type);

			SgUserRolePermissionGroupModel lGroup = new SgUserRolePermissionGroupModel(3);
			lGroup.Name = "Reportes";
			lGroup.Description = "";
			lGroup.UserRolePermissionGroupId = 2;
			// SgXmlInstantiator builds the object from the XML alone, so the cast also checks that
			// it picked the right model type.
			SgUserRolePermissionGroupModel lGroupBack = (SgUserRolePermissionGroupModel)new SgXmlInstantiator().GetInstance(lGroup.Serialize());
			Assert.Equal(2, lGroupBack.UserRolePermissionGroupId);
		}

		class AnswerAction : IDxAction
		{
			public object GetName() { return SgActionName.ApplicationGetEdition; }
			/// <summary>
			/// Null data gives null, "si" gives true and any other string gives false.
			/// </summary>
			public object Execute(object aSource, object aData) { return aData == null ? null : (object)((string)aData == "si"); }
		}

		class Controller : DxActionController
		{
			public override object ExecuteAction(object aSource, object aActionName, object aData)
			{
				return GetActionByName(aActionName).Execute(aSource, aData);
			}
		}

		class ConnectorApplication : TestApplication
		{
			public Controller Actions = new Controller();
			public override DxActionController ActionController { get { return Actions; } }
		}

		[Fact]
		public void RemoteConnectorAnswersThroughTheActionController()
		{
			ConnectorApplication lApplication = new ConnectorApplication();
			lApplication.Actions.AddAction(new AnswerAction());
			SgRemoteConnector lConnector = new SgRemoteConnector();
			// The connector gets no reference to lApplication, so these results come back only if
			// it reaches the controller filled above; each value arrives as its own XML element.
			Assert.Equal("<True/>", lConnector.ExecuteAction(1, SgActionName.ApplicationGetEdition, "si"));
			Assert.Equal("<False/>", lConnector.ExecuteAction(1, SgActionName.ApplicationGetEdition, "no"));
			Assert.Equal("<NULL/>", lConnector.ExecuteAction(1, SgActionName.ApplicationGetEdition, null));
		}
	}
}
