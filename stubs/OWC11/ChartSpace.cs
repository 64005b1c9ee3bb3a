// Stand-in for the Office Web Components 11 ChartSpace object model (COM, Windows only; not served by any
// registry): title, legend, layout, border and picture export that Minevan uses. The pictures are the
// drawn placeholder, since no charting engine exists here.
using System;
using System.IO;
using System.Xml;

namespace OWC11
{
	/// <summary>
	/// The ChartSpace component behind AxChartSpace (its GetOcx()).
	/// </summary>
	public class ChartSpaceClass : OwcComponent
	{
		#region Members
		private readonly ChTitle mTitle;
		private readonly ChLegend mLegend = new ChLegend();
		private readonly ChBorder mBorder = new ChBorder();
		private readonly ChCharts mCharts;
		private msdatasrc.DataSource mDataSource;
		private bool mHasTitle;
		#endregion

		public ChartSpaceClass()
		{
			mTitle = new ChTitle(this);
			mCharts = new ChCharts(this);
			EnableEvents = true;
			DisplayToolbar = true;
			DisplayFieldButtons = true;
			ChartWrapCount = 1;
		}

		#region Properties
		public override string ComponentName { get { return "ChartSpace"; } }
		public bool EnableEvents { get; set; }
		public bool DisplayToolbar { get; set; }
		public bool DisplayOfficeLogo { get; set; }
		public bool DisplayBranding { get; set; }
		public bool DisplayPropertyToolbox { get; set; }
		public bool AllowPropertyToolbox { get; set; }
		public bool DisplayFieldButtons { get; set; }
		public bool HasChartSpaceLegend { get; set; }
		public bool HasUnifiedScales { get; set; }
		public int ChartWrapCount { get; set; }
		public ChartChartLayoutEnum ChartLayout { get; set; }
		public ChLegend ChartSpaceLegend { get { return mLegend; } }
		public ChBorder Border { get { return mBorder; } }
		public ChCharts Charts { get { return mCharts; } }
		public bool HasMultipleCharts { get { return mCharts.Count > 1; } }

		/// <summary>The component feeding the chart (a PivotTableClass), or null.</summary>
		public msdatasrc.DataSource DataSource
		{
			get { return mDataSource; }
			set { mDataSource = value; NotifyChanged(); }
		}

		public bool HasChartSpaceTitle
		{
			get { return mHasTitle; }
			set { mHasTitle = value; NotifyChanged(); }
		}

		/// <summary>The title; like the real component, it fails while the chart space has no title.</summary>
		public ChTitle ChartSpaceTitle
		{
			get
			{
				if (!mHasTitle)
					throw new InvalidOperationException("The chart space has no title (HasChartSpaceTitle is false).");
				return mTitle;
			}
		}

		/// <summary>The kind of data the chart is bound to.</summary>
		public ChartDataSourceTypeEnum DataSourceType
		{
			get
			{
				if (mDataSource is PivotTableClass)
					return ChartDataSourceTypeEnum.chDataSourcePivotTable;
				return IsOlapConnection ? ChartDataSourceTypeEnum.chDataSourceMultidimensional : ChartDataSourceTypeEnum.chDataSourceRelational;
			}
		}

		/// <summary>Whether the chart space is bound to some data.</summary>
		internal bool IsBound
		{
			get { return mDataSource != null || ConnectionString.Length > 0 || DataMember.Length > 0; }
		}

		protected override string PlaceholderTitle { get { return mHasTitle ? mTitle.Caption : null; } }

		protected override bool PlaceholderBorder
		{
			get { return !(mBorder.Color is ChartColorIndexEnum) || (ChartColorIndexEnum)mBorder.Color != ChartColorIndexEnum.chColorNone; }
		}
		#endregion

		#region Methods
		/// <summary>The chart as the bytes of an image file of the given format ("png", "gif", "jpg").</summary>
		public object GetPicture(string aFilter, int aWidth, int aHeight)
		{
			return RenderPicture(aFilter, aWidth, aHeight);
		}

		/// <summary>Writes the chart as an image file.</summary>
		public void ExportPicture(string aFileName, string aFilter, int aWidth, int aHeight)
		{
			File.WriteAllBytes(LocalPath(aFileName), RenderPicture(aFilter, aWidth, aHeight));
		}

		protected override void ReadXml(XmlDocument aDocument)
		{
			XmlElement lTitle = FindElement(aDocument, "ChartSpaceTitle");
			mTitle.Caption = GetValue(lTitle, "Caption", "");
			mHasTitle = GetValue(lTitle, "Visible", "0") == "1";
		}

		protected override void WriteXml(XmlDocument aDocument, XmlElement aRoot)
		{
			XmlElement lTitle = FindElement(aDocument, "ChartSpaceTitle");
			if (lTitle == null)
				lTitle = SetValue(aDocument, aRoot, "ChartSpaceTitle", "");
			SetValue(lTitle, lTitle, "Caption", mTitle.Caption);
			SetValue(lTitle, lTitle, "Visible", mHasTitle ? "1" : "0");
			// A chart fed by a PivotTable keeps that table's definition (as text) with its own.
			PivotTableClass lPivot = mDataSource as PivotTableClass;
			if (lPivot != null)
				SetValue(aDocument, aRoot, "PivotListXML", lPivot.XMLData);
		}
		#endregion
	}

	/// <summary>The chart space title.</summary>
	public class ChTitle
	{
		private readonly OwcComponent mOwner;
		private readonly ChFont mFont = new ChFont();
		private string mCaption = "";

		internal ChTitle(OwcComponent aOwner)
		{
			mOwner = aOwner;
		}

		public ChFont Font { get { return mFont; } }

		public string Caption
		{
			get { return mCaption; }
			set { mCaption = value ?? ""; mOwner.NotifyChanged(); }
		}
	}

	/// <summary>A chart font.</summary>
	public class ChFont
	{
		public ChFont()
		{
			Size = 10;
			Name = "Arial";
		}

		public int Size { get; set; }
		public bool Bold { get; set; }
		public string Name { get; set; }
	}

	/// <summary>The chart space legend.</summary>
	public class ChLegend
	{
		public ChartLegendPositionEnum Position { get; set; }
	}

	/// <summary>The chart space border (Color: a ChartColorIndexEnum or a colour value).</summary>
	public class ChBorder
	{
		public ChBorder()
		{
			Color = ChartColorIndexEnum.chColorAutomatic;
		}

		public object Color { get; set; }
	}

	/// <summary>The charts of the chart space: the placeholder draws one chart once the space is bound.</summary>
	public class ChCharts
	{
		private readonly ChartSpaceClass mOwner;

		internal ChCharts(ChartSpaceClass aOwner)
		{
			mOwner = aOwner;
		}

		public int Count { get { return mOwner.IsBound ? 1 : 0; } }
	}
}
