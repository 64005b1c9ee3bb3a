// Stand-in for ADOMD.NET (Microsoft.AnalysisServices.AdomdClient): only the members Minevan's cube schema
// readers call. An AdomdConnection opens a local cube file ("Data Source=<file>.cub") as written by the
// ADODB stand-in's MSOLAP engine: <LocalCube><Cube Name><Dimension Name Type><Hierarchy Name><Level Name Type>
// <Member Name/>..., <Measure Name Function Format/>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Microsoft.AnalysisServices.AdomdClient
{
	#region Enumerations
	/// <summary>Kinds of dimension.</summary>
	public enum DimensionTypeEnum
	{
		Unknown,
		Time,
		Measure,
		Other
	}

	/// <summary>Kinds of level.</summary>
	public enum LevelTypeEnum
	{
		Regular,
		All,
		TimeYears,
		TimeHalfYears,
		TimeQuarters,
		TimeMonths,
		TimeWeeks,
		TimeDays
	}
	#endregion

	/// <summary>
	/// A connection to a local cube file.
	/// </summary>
	public class AdomdConnection : IDisposable
	{
		#region Members
		private string mConnectionString;
		private CubeCollection mCubes;
		#endregion

		public AdomdConnection(string aConnectionString)
		{
			mConnectionString = aConnectionString ?? "";
		}

		#region Properties
		public string ConnectionString
		{
			get { return mConnectionString; }
			set { mConnectionString = value ?? ""; }
		}

		/// <summary>The cubes of the open file.</summary>
		public CubeCollection Cubes
		{
			get
			{
				if (mCubes == null)
					throw new InvalidOperationException("The connection is not open.");
				return mCubes;
			}
		}
		#endregion

		#region Methods
		/// <summary>Reads the cube file named by Data Source (or Location).</summary>
		public void Open()
		{
			string lFile = Value("Data Source");
			if (lFile.Length == 0)
				lFile = Value("Location");
			lFile = lFile.Trim('"');
			if (Path.DirectorySeparatorChar == '/')
				lFile = lFile.Replace('\\', '/');
			// A missing file gives FileNotFoundException here, unlike ADOMD.NET, which reports a
			// failed connection as AdomdConnectionException.
			if (!File.Exists(lFile))
				throw new FileNotFoundException("AdomdConnection: no local cube file (no Analysis Services server can be reached from this system).", lFile);
			XmlDocument lDocument = new XmlDocument();
			try
			{
				// The cube file is parsed as an XML document here, unlike ADOMD.NET, which opens
				// local .cub files through the Analysis Services engine rather than reading them
				// as XML.
				lDocument.Load(lFile);
			}
			catch (XmlException e)
			{
				throw new NotSupportedException("AdomdConnection: " + lFile + " is not a local cube written on this system.", e);
			}
			if (lDocument.DocumentElement.Name != "LocalCube")
				throw new NotSupportedException("AdomdConnection: " + lFile + " is not a local cube written on this system.");
			CubeCollection lCubes = new CubeCollection();
			foreach (XmlElement lCube in lDocument.DocumentElement.SelectNodes("Cube"))
				lCubes.Add(new CubeDef(lCube));
			mCubes = lCubes;
		}

		public void Close()
		{
			mCubes = null;
		}

		public void Dispose()
		{
			Close();
		}

		private string Value(string aKey)
		{
			foreach (string lPart in mConnectionString.Split(';'))
			{
				int lEqual = lPart.IndexOf('=');
				if (lEqual > 0 && string.Equals(lPart.Substring(0, lEqual).Trim(), aKey, StringComparison.OrdinalIgnoreCase))
					return lPart.Substring(lEqual + 1).Trim();
			}
			return "";
		}
		#endregion
	}

	#region Collections
	/// <summary>A read-only collection of cube objects.</summary>
	public abstract class AdomdCollection<T> : IEnumerable<T>
	{
		private readonly List<T> mItems = new List<T>();

		public int Count { get { return mItems.Count; } }
		/// <summary>
		/// Items can be looked up only by position here, whereas the ADOMD.NET collections can also
		/// be indexed by name.
		/// </summary>
		public T this[int aIndex] { get { return mItems[aIndex]; } }

		internal void Add(T aItem)
		{
			mItems.Add(aItem);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return mItems.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return mItems.GetEnumerator();
		}
	}

	public sealed class CubeCollection : AdomdCollection<CubeDef> { }
	public sealed class DimensionCollection : AdomdCollection<Dimension> { }
	public sealed class HierarchyCollection : AdomdCollection<Hierarchy> { }
	public sealed class LevelCollection : AdomdCollection<Level> { }
	public sealed class MemberCollection : AdomdCollection<Member> { }
	public sealed class MeasureCollection : AdomdCollection<Measure> { }
	#endregion

	#region Cube objects
	/// <summary>A cube: its dimensions (the Measures dimension included) and measures.</summary>
	public sealed class CubeDef
	{
		private readonly string mName;
		private readonly DimensionCollection mDimensions = new DimensionCollection();
		private readonly MeasureCollection mMeasures = new MeasureCollection();

		internal CubeDef(XmlElement aCube)
		{
			mName = aCube.GetAttribute("Name");
			foreach (XmlElement lDimension in aCube.SelectNodes("Dimension"))
				mDimensions.Add(new Dimension(lDimension));
			Level lMeasuresLevel = new Level("MeasuresLevel", LevelTypeEnum.Regular);
			foreach (XmlElement lMeasure in aCube.SelectNodes("Measure"))
			{
				mMeasures.Add(new Measure(lMeasure.GetAttribute("Name")));
				lMeasuresLevel.Members.Add(new Member(lMeasure.GetAttribute("Name")));
			}
			Hierarchy lMeasuresHierarchy = new Hierarchy("Measures");
			lMeasuresHierarchy.Levels.Add(lMeasuresLevel);
			mDimensions.Add(new Dimension("Measures", DimensionTypeEnum.Measure, lMeasuresHierarchy));
		}

		public string Name { get { return mName; } }
		public DimensionCollection Dimensions { get { return mDimensions; } }
		public MeasureCollection Measures { get { return mMeasures; } }
	}

	/// <summary>A dimension and its hierarchies.</summary>
	public sealed class Dimension
	{
		private readonly string mName;
		private readonly DimensionTypeEnum mType;
		private readonly HierarchyCollection mHierarchies = new HierarchyCollection();

		internal Dimension(XmlElement aDimension)
		{
			mName = aDimension.GetAttribute("Name");
			mType = aDimension.GetAttribute("Type") == "TIME" ? DimensionTypeEnum.Time : DimensionTypeEnum.Other;
			foreach (XmlElement lHierarchy in aDimension.SelectNodes("Hierarchy"))
				mHierarchies.Add(new Hierarchy(lHierarchy));
		}

		internal Dimension(string aName, DimensionTypeEnum aType, Hierarchy aHierarchy)
		{
			mName = aName;
			mType = aType;
			mHierarchies.Add(aHierarchy);
		}

		public string Name { get { return mName; } }
		public DimensionTypeEnum DimensionType { get { return mType; } }
		public HierarchyCollection Hierarchies { get { return mHierarchies; } }
	}

	/// <summary>A hierarchy and its levels (top level first).</summary>
	public sealed class Hierarchy
	{
		private readonly string mName;
		private readonly LevelCollection mLevels = new LevelCollection();

		internal Hierarchy(string aName)
		{
			mName = aName;
		}

		internal Hierarchy(XmlElement aHierarchy) : this(aHierarchy.GetAttribute("Name"))
		{
			foreach (XmlElement lLevel in aHierarchy.SelectNodes("Level"))
				mLevels.Add(new Level(lLevel));
		}

		public string Name { get { return mName; } }
		public LevelCollection Levels { get { return mLevels; } }
	}

	/// <summary>A level and its members.</summary>
	public sealed class Level
	{
		private readonly string mName;
		private readonly LevelTypeEnum mType;
		private readonly MemberCollection mMembers = new MemberCollection();

		internal Level(string aName, LevelTypeEnum aType)
		{
			mName = aName;
			mType = aType;
		}

		internal Level(XmlElement aLevel) : this(aLevel.GetAttribute("Name"), TypeOf(aLevel.GetAttribute("Type")))
		{
			foreach (XmlElement lMember in aLevel.SelectNodes("Member"))
				mMembers.Add(new Member(lMember.GetAttribute("Name")));
		}

		public string Name { get { return mName; } }
		public LevelTypeEnum LevelType { get { return mType; } }
		internal MemberCollection Members { get { return mMembers; } }

		/// <summary>The members of the level.</summary>
		public MemberCollection GetMembers()
		{
			return mMembers;
		}

		/// <summary>The level type of a CREATE CUBE TYPE keyword.</summary>
		private static LevelTypeEnum TypeOf(string aType)
		{
			switch (aType)
			{
				case "ALL": return LevelTypeEnum.All;
				case "YEAR": return LevelTypeEnum.TimeYears;
				case "HALF_YEAR": return LevelTypeEnum.TimeHalfYears;
				case "QUARTER": return LevelTypeEnum.TimeQuarters;
				case "MONTH": return LevelTypeEnum.TimeMonths;
				case "WEEK": return LevelTypeEnum.TimeWeeks;
				case "DAY": return LevelTypeEnum.TimeDays;
				default: return LevelTypeEnum.Regular;
			}
		}
	}

	/// <summary>A member of a level.</summary>
	public sealed class Member
	{
		private readonly string mName;

		internal Member(string aName)
		{
			mName = aName;
		}

		public string Name { get { return mName; } }
	}

	/// <summary>A measure of a cube.</summary>
	public sealed class Measure
	{
		private readonly string mName;

		internal Measure(string aName)
		{
			mName = aName;
		}

		public string Name { get { return mName; } }
	}
	#endregion
}
