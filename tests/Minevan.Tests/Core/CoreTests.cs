/*
 * Checks the Minevan.Core basics: a file log that filters by level, XML round trips of models and
 * parameter collections, and the PostgreSQL and SQLite connectors running statements. Tests that
 * touch disk or a database create their own GUID-named directory, file or table, so they share no
 * state. The nested Item model is the type registered with the XML instantiator, which lets a
 * serialized list be rebuilt into concrete objects. The PostgreSQL test needs a server reachable
 * at 127.0.0.1.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Core.Db;
using Xunit;

namespace Minevan.Tests.Core
{
	public class CoreTests
	{
		/// <summary>
		/// Smallest concrete DxModel. It has one constructor for the test and one for the
		/// instantiator, and its element name "Item" matches the key it is registered under in the
		/// round-trip test.
		/// </summary>
		class Item : DxModel
		{
			public Item(int aID, string aName) : base(aID) { mName = aName; }
			/// <summary>
			/// The instantiator calls this constructor when it meets an "Item" element while
			/// rebuilding a list.
			/// </summary>
			public Item(XmlElement aElement, DxXmlInstantiator aInstantiator) : base(aElement, aInstantiator) {}
			public override string XmlElementName { get { return "Item"; } }
			public override string DbTableName { get { return "item"; } }
			public override object Clone() { return MemberwiseClone(); }
		}

		[Fact]
		public void FileLogWritesUpToItsLevelOnly()
		{
			// The directory is new and GUID-named, so any file found in it below was written by
			// this log.
			string lPath = Path.Combine(Path.GetTempPath(), "minevan-log-" + Guid.NewGuid());
			Directory.CreateDirectory(lPath);
			DxFileLog lLog = new DxFileLog(lPath, "Unit", DxLogLevel.Warning);
			// The log threshold is Warning. An ERRORS entry passes it, and its {0} is formatted
			// with 1, giving "kept 1".
			lLog.Write(this, "kept {0}", DxLogLevel.ERRORS, 1);
			// DebugMessage falls below the Warning threshold, so this text must not reach the
			// file.
			lLog.Write(this, "dropped", DxLogLevel.DebugMessage);
			string lText = File.ReadAllText(Directory.GetFiles(lPath)[0]);
			Assert.Contains("kept 1", lText);
			Assert.DoesNotContain("dropped", lText);
		}

		[Fact]
		public void ModelsAndParametersRoundTripThroughXml()
		{
			DxXmlInstantiator lInstantiator = new DxXmlInstantiator();
			lInstantiator.Add("Item", typeof(Item));
			lInstantiator.Add("DxXmlSerializableArrayList", typeof(DxXmlSerializableArrayList));
			DxXmlSerializableArrayList lList = new DxXmlSerializableArrayList();
			lList.Add(new Item(7, "siete"));
			lList.Add(new Item(8, "ocho"));

			// Serialize produces the list's XML. GetInstance picks the list type from the root
			// element name and each child's type from "Item", so both registrations above are
			// needed.
			DxXmlSerializableArrayList lBack = (DxXmlSerializableArrayList)lInstantiator.GetInstance(lList.Serialize());
			Assert.Equal(2, lBack.Count);
			// Order is kept, so index 1 is the item made with ID 8.
			Assert.Equal(8, ((Item)lBack[1]).ID);
			Assert.Equal("siete", ((Item)lBack[0]).Name);

			DxParameterCollection lParameters = new DxParameterCollection();
			lParameters.Add("count", 3);
			lParameters.Add("name", "cubo");
			// The parameters are rebuilt from the root element of their serialized document.
			// Assert.Equal with 3 only passes if the value comes back as an int, not as the string
			// "3".
			DxParameterCollection lParametersBack = new DxParameterCollection(lParameters.Serialize().DocumentElement);
			Assert.Equal(3, lParametersBack.GetValue("count"));
			Assert.Equal("cubo", lParametersBack.GetValue("name"));
		}

		[Fact]
		public void PostgreSqlConnectorRunsQueries()
		{
			TestApplication.EnsureCurrent();
			DxPostgreSqlDbConnector lConnector = new DxPostgreSqlDbConnector("127.0.0.1", "postgres", "minevan", "minevan", 15, false);
			Assert.Equal(DxDbConnectorState.Connected, lConnector.State);
			// The "t" prefix makes the identifier start with a letter, and the N format gives 32
			// hex digits without hyphens. A TEMP table lasts only for the session.
			string lTable = "t" + Guid.NewGuid().ToString("N");
			lConnector.ExecuteNonQuery("CREATE TEMP TABLE " + lTable + " (id int, name varchar(20))");
			// ExecuteNonQuery returns the affected row count, so one multi-row INSERT gives 2.
			Assert.Equal(2, lConnector.ExecuteNonQuery("INSERT INTO " + lTable + " VALUES (1, 'uno'), (2, 'dos')"));
			// ORDER BY id DESC puts id 2 first, so row 0 holds "dos".
			DataSet lData = lConnector.ExecuteQuery("SELECT name FROM " + lTable + " ORDER BY id DESC");
			Assert.Equal("dos", lData.Tables[0].Rows[0]["name"]);
			lConnector.Close();
			Assert.Equal(DxDbConnectorState.Closed, lConnector.State);
		}

		[Fact]
		public void SQLiteConnectorRunsQueriesOnAFile()
		{
			TestApplication.EnsureCurrent();
			string lFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
			// The file does not exist yet; the connection is expected to create it at this path.
			DxSQLiteDbConnector lConnector = new DxSQLiteDbConnector(DxSQLiteDbConnector.GetConnectionString(lFile));
			Assert.Equal(DxDbConnectorState.Connected, lConnector.State);
			lConnector.ExecuteNonQuery("CREATE TABLE item (id integer, name varchar(20))");
			Assert.Equal(1, lConnector.ExecuteNonQuery("INSERT INTO item VALUES (1, 'uno')"));
			Assert.Equal("uno", lConnector.ExecuteQuery("SELECT name FROM item").Tables[0].Rows[0]["name"]);
			// an ordinary SQL error keeps the connection
			Assert.ThrowsAny<Exception>(() => lConnector.ExecuteNonQuery("INSERT INTO nothing VALUES (1)"));
			// A query naming an unknown column fails too, and the check below shows the connection
			// survives both failures.
			Assert.ThrowsAny<Exception>(() => lConnector.ExecuteQuery("SELECT nothing FROM item"));
			Assert.Equal(DxDbConnectorState.Connected, lConnector.State);
			// A later successful insert shows the connection still works, not just that it reports
			// Connected.
			Assert.Equal(1, lConnector.ExecuteNonQuery("INSERT INTO item VALUES (2, 'dos')"));
			lConnector.Close();
			// Closing leaves the database file on disk.
			Assert.True(File.Exists(lFile));
		}
	}
}
