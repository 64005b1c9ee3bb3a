// Stand-in for the Office Web Components 11 controls (COM/ActiveX, Windows only; not served by any registry):
// the state an OWC component keeps (data binding, the XMLData definition) and a drawn placeholder, since no
// OLAP engine or OWC rendering exists here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;

namespace OWC11
{
	/// <summary>
	/// Common state of the stand-in OWC components: ConnectionString, DataMember, CommandText and the XMLData
	/// definition they are saved in (elements x:ConnectionString, x:DataMember, x:CommandText).
	/// </summary>
	public abstract class OwcComponent
	{
		#region Constants
		/// <summary>Namespace of the x: elements of XMLData.</summary>
		public const string XmlNamespace = "urn:schemas-microsoft-com:office:excel";
		#endregion

		#region Members
		private XmlDocument mDocument;
		private string mConnectionString = "";
		private string mDataMember = "";
		private string mCommandText = "";
		#endregion

		#region Events
		/// <summary>Raised when something shown by the placeholder changes.</summary>
		public event EventHandler Changed;
		#endregion

		#region Properties
		/// <summary>Name of the component element in XMLData ("PivotTable", "ChartSpace"...).</summary>
		public abstract string ComponentName { get; }

		/// <summary>Major version of the components (OWC11).</summary>
		public int MajorVersion { get { return 11; } }

		public string ConnectionString
		{
			get { return mConnectionString; }
			set { mConnectionString = value ?? ""; NotifyChanged(); }
		}

		public string DataMember
		{
			get { return mDataMember; }
			set { mDataMember = value ?? ""; NotifyChanged(); }
		}

		public string CommandText
		{
			get { return mCommandText; }
			set { mCommandText = value ?? ""; NotifyChanged(); }
		}

		/// <summary>
		/// The XML definition: the last one set, patched with the current binding and component state.
		/// </summary>
		public string XMLData
		{
			get
			{
				if (mDocument == null)
				{
					mDocument = new XmlDocument();
					mDocument.LoadXml("<xml xmlns:x=\"" + XmlNamespace + "\"><x:" + ComponentName + "/></xml>");
				}
				XmlElement lRoot = FindElement(mDocument, ComponentName) ?? mDocument.DocumentElement;
				SetValue(mDocument, lRoot, "ConnectionString", mConnectionString);
				SetValue(mDocument, lRoot, "DataMember", mDataMember);
				SetValue(mDocument, lRoot, "CommandText", mCommandText);
				WriteXml(mDocument, lRoot);
				return mDocument.OuterXml;
			}
			set
			{
				XmlDocument lDocument = null;
				if (!string.IsNullOrEmpty(value))
				{
					lDocument = new XmlDocument();
					lDocument.XmlResolver = null;
					try
					{
						lDocument.LoadXml(value);
					}
					catch (XmlException e)
					{
						throw new ArgumentException("XMLData is not well-formed XML: " + e.Message, "value", e);
					}
				}
				mDocument = lDocument;
				mConnectionString = GetValue(lDocument, "ConnectionString", "");
				mDataMember = GetValue(lDocument, "DataMember", "");
				mCommandText = GetValue(lDocument, "CommandText", "");
				ReadXml(lDocument);
				NotifyChanged();
			}
		}
		#endregion

		#region Protected Methods
		/// <summary>Reads the component's own state from a definition (null: back to defaults).</summary>
		protected virtual void ReadXml(XmlDocument aDocument)
		{
		}

		/// <summary>Writes the component's own state into the definition.</summary>
		protected virtual void WriteXml(XmlDocument aDocument, XmlElement aRoot)
		{
		}

		/// <summary>Title shown by the placeholder (null: none).</summary>
		protected virtual string PlaceholderTitle { get { return null; } }

		/// <summary>Whether the placeholder draws its border.</summary>
		protected virtual bool PlaceholderBorder { get { return true; } }

		/// <summary>Raises Changed.</summary>
		protected internal void NotifyChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}

		/// <summary>First x:aName element under aScope (a document or an element), or null.</summary>
		protected static XmlElement FindElement(XmlNode aScope, string aName)
		{
			if (aScope == null)
				return null;
			XmlNodeList lList = aScope is XmlDocument
				? ((XmlDocument)aScope).GetElementsByTagName(aName, XmlNamespace)
				: ((XmlElement)aScope).GetElementsByTagName(aName, XmlNamespace);
			return lList.Count > 0 ? (XmlElement)lList[0] : null;
		}

		/// <summary>Text of the first x:aName element under aScope, or aDefault.</summary>
		protected static string GetValue(XmlNode aScope, string aName, string aDefault)
		{
			XmlElement lElement = FindElement(aScope, aName);
			return lElement == null ? aDefault : lElement.InnerText;
		}

		/// <summary>Sets the text of the first x:aName element under aScope, creating it under aParent.</summary>
		protected static XmlElement SetValue(XmlNode aScope, XmlElement aParent, string aName, string aValue)
		{
			XmlElement lElement = FindElement(aScope, aName);
			if (lElement == null)
			{
				lElement = aParent.OwnerDocument.CreateElement("x", aName, XmlNamespace);
				aParent.AppendChild(lElement);
			}
			lElement.InnerText = aValue ?? "";
			return lElement;
		}

		/// <summary>Value of a key of the connection string ("Provider", "Data Source"...), or "".</summary>
		protected string ConnectionValue(string aKey)
		{
			foreach (string lPart in mConnectionString.Split(';'))
			{
				int lEqual = lPart.IndexOf('=');
				if (lEqual > 0 && string.Equals(lPart.Substring(0, lEqual).Trim(), aKey, StringComparison.OrdinalIgnoreCase))
					return lPart.Substring(lEqual + 1).Trim();
			}
			return "";
		}

		/// <summary>Whether the connection string names an OLAP provider (MSOLAP).</summary>
		protected bool IsOlapConnection
		{
			get { return ConnectionValue("Provider").StartsWith("MSOLAP", StringComparison.OrdinalIgnoreCase); }
		}

		/// <summary>A Windows path as a path of this system.</summary>
		protected static string LocalPath(string aPath)
		{
			return Path.DirectorySeparatorChar == '/' ? aPath.Replace('\\', '/') : aPath;
		}
		#endregion

		#region Drawing
		/// <summary>
		/// Draws the placeholder: a border, the kind of component, its title and what it is bound to.
		/// </summary>
		public void Draw(Graphics aGraphics, Rectangle aBounds)
		{
			aGraphics.FillRectangle(Brushes.White, aBounds);
			if (PlaceholderBorder)
				aGraphics.DrawRectangle(Pens.Gray, aBounds.X, aBounds.Y, aBounds.Width - 1, aBounds.Height - 1);
			List<string> lLines = new List<string>();
			lLines.Add(ComponentName + " (Office Web Components 11)");
			if (mDataMember.Length > 0)
				lLines.Add("Cubo: " + mDataMember);
			string lSource = ConnectionValue("Data Source");
			if (lSource.Length == 0)
				lSource = ConnectionValue("Location");
			if (lSource.Length > 0)
				lLines.Add("Origen: " + lSource);
			lLines.Add("Vista no disponible: no hay motor OLAP ni Office Web Components en este sistema.");
			using (Font lFont = new Font(FontFamily.GenericSansSerif, 8.25f))
			using (Font lTitleFont = new Font(FontFamily.GenericSansSerif, 10f, FontStyle.Bold))
			{
				float lY = aBounds.Y + 8;
				string lTitle = PlaceholderTitle;
				if (!string.IsNullOrEmpty(lTitle))
				{
					aGraphics.DrawString(lTitle, lTitleFont, Brushes.Black, aBounds.X + 8, lY);
					lY += lTitleFont.GetHeight(aGraphics) + 6;
				}
				foreach (string lLine in lLines)
				{
					RectangleF lRect = new RectangleF(aBounds.X + 8, lY, Math.Max(1, aBounds.Width - 16), Math.Max(1, aBounds.Bottom - lY));
					aGraphics.DrawString(lLine, lFont, Brushes.DimGray, lRect);
					lY += aGraphics.MeasureString(lLine, lFont, (int)lRect.Width).Height + 2;
				}
			}
		}

		/// <summary>
		/// The placeholder as an image file's bytes; aFilter names the format ("png", "gif", "jpg", "bmp").
		/// </summary>
		protected byte[] RenderPicture(string aFilter, int aWidth, int aHeight)
		{
			ImageFormat lFormat;
			switch ((aFilter ?? "").Trim().TrimStart('.').ToLowerInvariant())
			{
				case "png": lFormat = ImageFormat.Png; break;
				case "gif": lFormat = ImageFormat.Gif; break;
				case "jpg":
				case "jpeg": lFormat = ImageFormat.Jpeg; break;
				case "bmp": lFormat = ImageFormat.Bmp; break;
				default: throw new ArgumentException("Unknown picture filter: " + aFilter, "aFilter");
			}
			using (Bitmap lBitmap = new Bitmap(Math.Max(1, aWidth), Math.Max(1, aHeight)))
			using (MemoryStream lStream = new MemoryStream())
			{
				using (Graphics lGraphics = Graphics.FromImage(lBitmap))
					Draw(lGraphics, new Rectangle(0, 0, lBitmap.Width, lBitmap.Height));
				lBitmap.Save(lStream, lFormat);
				return lStream.ToArray();
			}
		}
		#endregion
	}

	/// <summary>
	/// The DataSourceControl component (no data access here: binding and definition only).
	/// </summary>
	public class DataSourceControlClass : OwcComponent
	{
		public override string ComponentName { get { return "DataSourceControl"; } }
	}

	/// <summary>
	/// The Spreadsheet component (no calculation engine here: binding and definition only).
	/// </summary>
	public class SpreadsheetClass : OwcComponent
	{
		public override string ComponentName { get { return "Spreadsheet"; } }
	}
}
