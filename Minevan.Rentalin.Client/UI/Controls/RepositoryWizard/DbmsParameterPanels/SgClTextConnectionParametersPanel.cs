using System;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.RepositoryWizard.DbmsParameterPanels
{
	/// <summary>
	/// Connection parameters of a text-file repository: the delimited file, the delimiter and whether the
	/// first line holds the column names. Stored as the model reads them back (SgRepositoryModel.ModelParameters):
	/// DbName = "folder;file", DbUserName = "delimiter type;delimiter;TRUE|FALSE".
	/// </summary>
	public class SgClTextConnectionParametersPanel : DxPanel, ISgClRepositoryConnectionParameters
	{
		#region Constants

		/// <summary>
		/// Delimiter type of comma separated files
		/// </summary>
		protected const string CsvDelimited = "CSV delimitado";

		/// <summary>
		/// Delimiter type of tab separated files
		/// </summary>
		protected const string TabDelimited = "TAB delimitado";

		/// <summary>
		/// Delimiter type with a delimiter of the user's
		/// </summary>
		protected const string CustomDelimited = "Propio";

		#endregion

		#region Attributes

		protected SgClRepositoryWizardControl mParentWizardControl;
		protected DxLabel mFileLabel;
		protected DxTextBox mFileTextBox;
		protected DxButton mFileButton;
		protected DxLabel mDelimiterTypeLabel;
		protected DxComboBox mDelimiterTypeComboBox;
		protected DxLabel mDelimiterLabel;
		protected DxTextBox mDelimiterTextBox;
		protected DxCheckBox mHasHeaderCheckBox;
		private bool mMandatory = true;
		private DxPanelType mPanelType = DxPanelType.Normal;

		#endregion

		#region Constructors and initialization methods

		/// <summary>
		/// Creates the panel (aControl is null when the panel is shown in the repository properties).
		/// </summary>
		public SgClTextConnectionParametersPanel(SgClRepositoryWizardControl aControl, DxForm aContainerForm) : base(aContainerForm)
		{
			mParentWizardControl = aControl;
			InitControl();
		}

		/// <summary>
		/// Builds the controls of the panel.
		/// </summary>
		private void InitControl()
		{
			mFileLabel = new DxLabel(mContainerForm);
			mFileLabel.Text = "Archivo de texto:";
			mFileLabel.Left = 8;
			mFileLabel.Top = 18;
			mFileLabel.Width = 110;
			Controls.Add(mFileLabel);

			mFileTextBox = new DxTextBox(mContainerForm);
			mFileTextBox.Top = mFileLabel.Top;
			mFileTextBox.Left = 128;
			mFileTextBox.Width = 300;
			mFileTextBox.Multiline = false;
			mFileTextBox.Name = "Archivo de texto";
			mFileTextBox.Mandatory = true;
			Controls.Add(mFileTextBox);

			mFileButton = new DxButton(mContainerForm);
			mFileButton.Text = "Buscar";
			mFileButton.Top = mFileTextBox.Top + mFileTextBox.Height + 5;
			mFileButton.Left = mFileTextBox.Left + mFileTextBox.Width - mFileButton.Width;
			mFileButton.Click += new EventHandler(ProcessSearchFile);
			Controls.Add(mFileButton);

			mDelimiterTypeLabel = new DxLabel(mContainerForm);
			mDelimiterTypeLabel.Text = "Tipo de delimitador:";
			mDelimiterTypeLabel.Left = 8;
			mDelimiterTypeLabel.Top = mFileButton.Top + mFileButton.Height + 10;
			mDelimiterTypeLabel.Width = 110;
			Controls.Add(mDelimiterTypeLabel);

			mDelimiterTypeComboBox = new DxComboBox(mContainerForm);
			mDelimiterTypeComboBox.Left = 128;
			mDelimiterTypeComboBox.Top = mDelimiterTypeLabel.Top;
			mDelimiterTypeComboBox.Width = 300;
			mDelimiterTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			mDelimiterTypeComboBox.Items.Add(CsvDelimited);
			mDelimiterTypeComboBox.Items.Add(TabDelimited);
			mDelimiterTypeComboBox.Items.Add(CustomDelimited);
			mDelimiterTypeComboBox.SelectedIndexChanged += new EventHandler(ProcessDelimiterTypeChanged);
			Controls.Add(mDelimiterTypeComboBox);

			mDelimiterLabel = new DxLabel(mContainerForm);
			mDelimiterLabel.Text = "Delimitador:";
			mDelimiterLabel.Left = 8;
			mDelimiterLabel.Top = mDelimiterTypeLabel.Top + mDelimiterTypeLabel.Height + 10;
			mDelimiterLabel.Width = 110;
			Controls.Add(mDelimiterLabel);

			mDelimiterTextBox = new DxTextBox(mContainerForm);
			mDelimiterTextBox.Left = 128;
			mDelimiterTextBox.Top = mDelimiterLabel.Top;
			mDelimiterTextBox.Width = 25;
			mDelimiterTextBox.MaxLength = 1;
			mDelimiterTextBox.Name = "Delimitador";
			Controls.Add(mDelimiterTextBox);

			mHasHeaderCheckBox = new DxCheckBox(mContainerForm);
			mHasHeaderCheckBox.Text = "Tiene Cabecera";
			mHasHeaderCheckBox.Left = 128;
			mHasHeaderCheckBox.Top = mDelimiterLabel.Top + mDelimiterLabel.Height + 10;
			mHasHeaderCheckBox.Width = 300;
			Controls.Add(mHasHeaderCheckBox);

			// Selecting the first type runs ProcessDelimiterTypeChanged, which uses
			// mDelimiterTextBox. That is why this comes after the delimiter box is built. It also
			// starts the panel with CSV selected and the delimiter box disabled.
			mDelimiterTypeComboBox.SelectedIndex = 0;

			Width = 450;
			Height = 400;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Clears the file chosen.
		/// </summary>
		public void Reboot()
		{
			mFileTextBox.Text = "";
		}

		/// <summary>
		/// Shows the parameters of a text repository.
		/// </summary>
		public void LoadInfo(SgRepositoryModel aModel)
		{
			if (aModel.Type != SgDataSourceDbDbms.Texto)
				return;

			// DbName is "folder;file". A value without ';' is taken whole as the path, and a null
			// DbName gives an empty path. Example: "C:\data\;rent.csv" gives "C:\data\rent.csv".
			string[] lFile = (aModel.DbName ?? "").Split(';');
			mFileTextBox.Text = lFile.Length > 1 ? JoinPath(lFile[0], lFile[1]) : lFile[0];

			string[] lFormat = (aModel.UserName ?? "").Split(';');
			// An unknown or empty delimiter type falls back to the first entry (CSV). Setting the
			// type fires the change handler, which clears the delimiter for non-custom types, so
			// the delimiter text is set only afterwards.
			int lIndex = mDelimiterTypeComboBox.Items.IndexOf(lFormat[0]);
			mDelimiterTypeComboBox.SelectedIndex = lIndex < 0 ? 0 : lIndex;
			mDelimiterTextBox.Text = lFormat.Length > 1 ? lFormat[1] : "";
			// A missing third field means no header. The comparison ignores case, so "true" also
			// counts.
			mHasHeaderCheckBox.Checked = lFormat.Length > 2 && lFormat[2].ToUpper() == "TRUE";
		}

		/// <summary>
		/// Besides the mandatory fields, a custom delimiter type needs its delimiter.
		/// </summary>
		public override void ValidateControl(System.Collections.ArrayList aErrorControls)
		{
			base.ValidateControl(aErrorControls);
			// Checked only while this panel is the one chosen. Only the custom type needs a typed
			// delimiter.
			if (mMandatory && (string)mDelimiterTypeComboBox.SelectedItem == CustomDelimited && mDelimiterTextBox.Text == "")
				aErrorControls.Add(new DxControlValidateErrorDescriptor(mDelimiterTextBox, "Tiene que ingresar un delimitador"));
		}

		/// <summary>
		/// Index of the last path separator of aPath ('\' or '/'), or -1.
		/// </summary>
		protected static int LastSeparator(string aPath)
		{
			// Both separators are accepted, so folders written either way split correctly.
			return aPath.LastIndexOfAny(new char[] { '\\', '/' });
		}

		/// <summary>
		/// Joins a folder and a file name with the folder's own separator.
		/// </summary>
		protected static string JoinPath(string aFolder, string aFile)
		{
			// An empty folder (from ";file") gives the bare file name with no leading separator.
			if (aFolder == "")
				return aFile;
			char lLast = aFolder[aFolder.Length - 1];
			if (lLast == '\\' || lLast == '/')
				return aFolder + aFile;
			// The added separator follows the folder's style. "/data" + "rent.csv" gives
			// "/data/rent.csv", and "C:\data" gives "C:\data\rent.csv".
			return aFolder + (aFolder.IndexOf('/') >= 0 ? "/" : "\\") + aFile;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Whether the file is mandatory (false while the panel is not the one chosen).
		/// </summary>
		public bool Mandatary
		{
			get { return mMandatory; }
			set
			{
				mMandatory = value;
				// Mirrored onto the file box so the base validation only demands the file while
				// this panel is the one chosen.
				mFileTextBox.Mandatory = value;
			}
		}

		/// <summary>
		/// Kind of host (wizard page or properties tab page): the width of the fields.
		/// </summary>
		public DxPanelType PanelType
		{
			get { return mPanelType; }
			set
			{
				mPanelType = value;
				// Ide hosts get 250 px fields, others 300 px.
				int lWidth = value == DxPanelType.Ide ? 250 : 300;
				mFileTextBox.Width = lWidth;
				mDelimiterTypeComboBox.Width = lWidth;
				// Keeps the button's right edge aligned with the file box after its width changes.
				// Example: 128 + 250 - button width.
				mFileButton.Left = mFileTextBox.Left + mFileTextBox.Width - mFileButton.Width;
			}
		}

		#endregion

		#region ISgClRepositoryConnectionParameters Members

		/// <summary>
		/// "folder;file" of the text file.
		/// </summary>
		public string DbName
		{
			get
			{
				string lPath = mFileTextBox.Text.Trim();
				int lIndex = LastSeparator(lPath);
				// The separator stays with the folder part. "C:\data\rent.csv" gives
				// "C:\data\;rent.csv", and "rent.csv" (index -1) gives ";rent.csv". LoadInfo
				// rebuilds both through JoinPath.
				return lPath.Substring(0, lIndex + 1) + ";" + lPath.Substring(lIndex + 1);
			}
		}

		/// <summary>
		/// The file name.
		/// </summary>
		public string DbCatalog
		{
			get
			{
				string lPath = mFileTextBox.Text.Trim();
				// With no separator the whole trimmed text is the file name.
				return lPath.Substring(LastSeparator(lPath) + 1);
			}
		}

		/// <summary>
		/// "delimiter type;delimiter;TRUE|FALSE" (has header).
		/// </summary>
		public string DbUserName
		{
			get
			{
				// The delimiter is written only for the custom type, but the field stays so there
				// are always three fields. Examples: "Propio;|;TRUE" and "CSV delimitado;;FALSE".
				string lDelimiter = mDelimiterTextBox.Enabled ? mDelimiterTextBox.Text : "";
				return (string)mDelimiterTypeComboBox.SelectedItem + ";" + lDelimiter + ";" + (mHasHeaderCheckBox.Checked ? "TRUE" : "FALSE");
			}
		}

		public string DbUserPassword
		{
			get { return ""; }
		}

		public string DbPassword
		{
			get { return ""; }
		}

		public string DbIPAddress
		{
			get { return ""; }
		}

		public string DbPort
		{
			get { return ""; }
		}

		public int DbTimeout
		{
			get { return 0; }
		}

		public SgDataSourceDbType DbType
		{
			get { return SgDataSourceDbType.Relational; }
		}

		public SgDataSourceDbDbms DbDbms
		{
			get { return SgDataSourceDbDbms.Texto; }
		}

		#endregion

		#region Event handling methods

		/// <summary>
		/// "Buscar": picks the text file.
		/// </summary>
		private void ProcessSearchFile(object aSender, EventArgs aEvent)
		{
			OpenFileDialog lDialog = new OpenFileDialog();
			lDialog.Filter = "Archivo de texto(*.txt)|*.txt|Archivos CSV (*.csv)|*.csv|Todos los archivos (*.*)|*.*";
			lDialog.Multiselect = false;
			lDialog.RestoreDirectory = true;
			lDialog.Title = "Seleccione un archivo de texto";
			lDialog.CheckFileExists = true;
			// CheckFileExists limits the choice to existing files. A cancelled dialog leaves the
			// typed path unchanged.
			if (lDialog.ShowDialog(mContainerForm) == DialogResult.OK)
				mFileTextBox.Text = lDialog.FileName;
		}

		/// <summary>
		/// The delimiter is typed only for the custom delimiter type.
		/// </summary>
		private void ProcessDelimiterTypeChanged(object aSender, EventArgs aEvent)
		{
			// Leaving the custom type empties the delimiter, so an earlier custom delimiter does
			// not come back when the custom type is chosen again.
			bool lCustom = (string)mDelimiterTypeComboBox.SelectedItem == CustomDelimited;
			mDelimiterTextBox.Enabled = lCustom;
			if (!lCustom)
				mDelimiterTextBox.Text = "";
		}

		#endregion
	}
}
