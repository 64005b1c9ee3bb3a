// Stand-in for the Office Web Components 11 PivotTable object model (COM, Windows only; not served by any
// registry): the view, fonts, axes, field sets and totals that Minevan reads and formats. Without an OLAP
// engine the view holds no fields and the data no members.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace OWC11
{
	/// <summary>
	/// The PivotTable component behind AxPivotTable (its GetOcx()); it can feed a chart (msdatasrc.DataSource).
	/// </summary>
	public class PivotTableClass : OwcComponent, msdatasrc.DataSource
	{
		#region Members
		private readonly PivotView mActiveView;
		private readonly PivotData mActiveData = new PivotData();
		private ADODB.Connection mConnection;
		#endregion

		public PivotTableClass()
		{
			mActiveView = new PivotView(this);
			DisplayToolbar = true;
		}

		#region Properties
		public override string ComponentName { get { return "PivotTable"; } }
		public PivotView ActiveView { get { return mActiveView; } }
		public PivotData ActiveData { get { return mActiveData; } }
		public msdatasrc.DataSource DataSource { get; set; }
		public bool DisplayToolbar { get; set; }
		public bool DisplayOfficeLogo { get; set; }
		public bool DisplayBranding { get; set; }
		public bool DisplayPropertyToolbox { get; set; }
		public bool AllowPropertyToolbox { get; set; }
		public bool AllowDetails { get; set; }
		public bool AllowCustomOrdering { get; set; }
		public bool AutoFit { get; set; }

		/// <summary>
		/// The ADO connection of the component (carrying its ConnectionString; opened by whoever queries it).
		/// </summary>
		public ADODB.Connection Connection
		{
			get
			{
				if (mConnection == null || mConnection.ConnectionString != ConnectionString)
				{
					mConnection = new ADODB.Connection();
					mConnection.ConnectionString = ConnectionString;
				}
				return mConnection;
			}
		}

		/// <summary>The kind of provider named by the connection string.</summary>
		public ProviderType ProviderType
		{
			get
			{
				if (ConnectionString.Length == 0)
					return ProviderType.plProviderTypeUnknown;
				return IsOlapConnection ? ProviderType.plProviderTypeOLAP : ProviderType.plProviderTypeRelational;
			}
		}

		protected override string PlaceholderTitle
		{
			get { return mActiveView.TitleBar.Visible ? mActiveView.TitleBar.Caption : null; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// The view as tab-separated text (what Copy puts on the clipboard): title, then row and column fields.
		/// </summary>
		public string ViewText()
		{
			StringBuilder lText = new StringBuilder();
			if (mActiveView.TitleBar.Visible)
				lText.AppendLine(mActiveView.TitleBar.Caption);
			foreach (PivotAxis lAxis in new PivotAxis[] { mActiveView.ColumnAxis, mActiveView.RowAxis })
			{
				List<string> lNames = new List<string>();
				foreach (PivotFieldSet lSet in lAxis.FieldSets)
					foreach (PivotField lField in lSet.Fields)
						lNames.Add(lField.Name);
				if (lNames.Count > 0)
					lText.AppendLine(string.Join("\t", lNames.ToArray()));
			}
			return lText.ToString();
		}

		protected override void ReadXml(XmlDocument aDocument)
		{
			XmlElement lTitle = FindElement(aDocument, "TitleBar");
			mActiveView.TitleBar.Caption = GetValue(lTitle, "Caption", "");
			mActiveView.TitleBar.Visible = GetValue(lTitle, "Visible", "1") == "1";
		}

		protected override void WriteXml(XmlDocument aDocument, XmlElement aRoot)
		{
			XmlElement lTitle = FindElement(aDocument, "TitleBar");
			if (lTitle == null)
				lTitle = SetValue(aDocument, aRoot, "TitleBar", "");
			SetValue(lTitle, lTitle, "Caption", mActiveView.TitleBar.Caption);
			SetValue(lTitle, lTitle, "Visible", mActiveView.TitleBar.Visible ? "1" : "0");
		}
		#endregion
	}

	#region View
	/// <summary>The active view of a PivotTable: title bar, fonts, axes, field sets and totals.</summary>
	public class PivotView
	{
		private readonly PivotLabel mTitleBar;
		private readonly PivotFont mFieldLabelFont = new PivotFont();
		private readonly PivotFont mTotalFont = new PivotFont();
		private readonly PivotFont mHeaderFont = new PivotFont();
		private readonly PivotFont mPropertyCaptionFont = new PivotFont();
		private readonly PivotFont mPropertyValueFont = new PivotFont();
		private readonly PivotAxis mColumnAxis = new PivotAxis(null);
		private readonly PivotAxis mRowAxis = new PivotAxis(null);
		private readonly PivotFieldSets mFieldSets = new PivotFieldSets();
		private readonly PivotTotals mTotals = new PivotTotals();

		internal PivotView(OwcComponent aOwner)
		{
			mTitleBar = new PivotLabel(aOwner);
		}

		public PivotLabel TitleBar { get { return mTitleBar; } }
		public PivotFont FieldLabelFont { get { return mFieldLabelFont; } }
		public PivotFont TotalFont { get { return mTotalFont; } }
		public PivotFont HeaderFont { get { return mHeaderFont; } }
		public PivotFont PropertyCaptionFont { get { return mPropertyCaptionFont; } }
		public PivotFont PropertyValueFont { get { return mPropertyValueFont; } }
		public PivotAxis ColumnAxis { get { return mColumnAxis; } }
		public PivotAxis RowAxis { get { return mRowAxis; } }
		/// <summary>All the field sets of the data source.</summary>
		public PivotFieldSets FieldSets { get { return mFieldSets; } }
		public PivotTotals Totals { get { return mTotals; } }
	}

	/// <summary>A caption (title bar, axis label).</summary>
	public class PivotLabel
	{
		private readonly OwcComponent mOwner;
		private readonly PivotFont mFont = new PivotFont();
		private string mCaption = "";
		private bool mVisible = true;

		internal PivotLabel(OwcComponent aOwner)
		{
			mOwner = aOwner;
		}

		public PivotFont Font { get { return mFont; } }

		public string Caption
		{
			get { return mCaption; }
			set { mCaption = value ?? ""; if (mOwner != null) mOwner.NotifyChanged(); }
		}

		public bool Visible
		{
			get { return mVisible; }
			set { mVisible = value; if (mOwner != null) mOwner.NotifyChanged(); }
		}
	}

	/// <summary>A font of the view (size in points).</summary>
	public class PivotFont
	{
		public PivotFont()
		{
			Size = 10;
			Name = "Arial";
		}

		public int Size { get; set; }
		public bool Bold { get; set; }
		public string Name { get; set; }
	}

	/// <summary>A row or column axis.</summary>
	public class PivotAxis
	{
		private readonly PivotFieldSets mFieldSets = new PivotFieldSets();
		private readonly PivotLabel mLabel;

		internal PivotAxis(OwcComponent aOwner)
		{
			mLabel = new PivotLabel(aOwner);
		}

		public PivotFieldSets FieldSets { get { return mFieldSets; } }
		public PivotLabel Label { get { return mLabel; } }
	}
	#endregion

	#region Fields, totals and members
	/// <summary>Base of the named objects of the view.</summary>
	public abstract class PivotObject
	{
		public string Name { get; set; }
	}

	/// <summary>A collection of the view, indexed by position or by name.</summary>
	public abstract class PivotCollection<T> : IEnumerable<T> where T : PivotObject
	{
		private readonly List<T> mItems = new List<T>();

		public int Count { get { return mItems.Count; } }

		public T this[object aIndex]
		{
			get
			{
				if (aIndex is string)
				{
					T lItem = mItems.Find(delegate (T aItem) { return aItem.Name == (string)aIndex; });
					if (lItem == null)
						throw new ArgumentException("No item named " + aIndex);
					return lItem;
				}
				return mItems[Convert.ToInt32(aIndex)];
			}
		}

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

	public class PivotFieldSets : PivotCollection<PivotFieldSet> { }
	public class PivotFields : PivotCollection<PivotField> { }
	public class PivotTotals : PivotCollection<PivotTotal> { }
	public class PivotMembers : PivotCollection<PivotMember> { }
	public class PivotRowMembers : PivotCollection<PivotMember> { }
	public class PivotColumnMembers : PivotCollection<PivotMember> { }

	/// <summary>A field set (a dimension or hierarchy) and its fields (levels).</summary>
	public class PivotFieldSet : PivotObject
	{
		private readonly PivotFields mFields = new PivotFields();
		public PivotFields Fields { get { return mFields; } }
	}

	/// <summary>A field (level) with its fonts and number format.</summary>
	public class PivotField : PivotObject
	{
		private readonly PivotFont mDetailFont = new PivotFont();
		private readonly PivotFont mSubtotalFont = new PivotFont();
		private readonly PivotFont mSubtotalLabelFont = new PivotFont();
		private readonly PivotFont mGroupedFont = new PivotFont();

		public PivotFont DetailFont { get { return mDetailFont; } }
		public PivotFont SubtotalFont { get { return mSubtotalFont; } }
		public PivotFont SubtotalLabelFont { get { return mSubtotalLabelFont; } }
		public PivotFont GroupedFont { get { return mGroupedFont; } }
		public string NumberFormat { get; set; }
		/// <summary>Whether the field is shown on its axis.</summary>
		public bool IsIncluded { get; set; }
	}

	/// <summary>A total (measure) of the view.</summary>
	public class PivotTotal : PivotObject
	{
		public bool IsActive { get; set; }
		public string NumberFormat { get; set; }
		public string UniqueName { get; set; }
	}

	/// <summary>A member shown on an axis.</summary>
	public class PivotMember : PivotObject
	{
		private readonly PivotMembers mChildMembers = new PivotMembers();
		public PivotField Field { get; set; }
		public PivotMembers ChildMembers { get { return mChildMembers; } }
	}

	/// <summary>The data shown: the members on the row and column axes.</summary>
	public class PivotData
	{
		private readonly PivotRowMembers mRowMembers = new PivotRowMembers();
		private readonly PivotColumnMembers mColumnMembers = new PivotColumnMembers();
		public PivotRowMembers RowMembers { get { return mRowMembers; } }
		public PivotColumnMembers ColumnMembers { get { return mColumnMembers; } }
	}
	#endregion
}
