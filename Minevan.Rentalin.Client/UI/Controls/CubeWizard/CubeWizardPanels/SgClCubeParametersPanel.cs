/*
 * Provides a panel for entering the statements that define a cube and for naming it. It holds
 * three tabbed text areas: the cube definition, the data-insertion mapping and the data-selection
 * statement. Below them a bottom strip holds the internal cube name and a checkbox for physical
 * creation. The constructor stores the wizard control and then calls InitControl, which creates
 * and places every child control, so the fields and properties hold nothing until construction
 * finishes. ValidateControl checks the entered text and appends error descriptors to a list the
 * caller owns. The read-only properties give callers the entered values and the controls
 * themselves.
 */
using System;
using System.Windows.Forms;
using System.Collections;

using Minevan.Core.UI;

namespace Minevan.Rentalin.Client.UI.Controls.CubeWizard.CubeWizardPanels
{
    /// <summary>
    /// This is the cube parameters panel.
    /// </summary>
    public class SgClCubeParametersPanel : DxPanel
    {

        #region Fields

        /// <summary>
        /// Tab control holding the creation, insertion and selection pages; it is created and sized
        /// in InitControl.
        /// </summary>
        protected DxIDETabControl mCubeCreationIDETabControl;

        /// <summary>
        /// Wizard control received by the constructor and kept for the life of the panel.
        /// </summary>
        protected SgClCubeWizardControl mParentWizardControl;
        //Create cube
        protected DxLabel mCreateCubeLabel;

        /// <summary>
        /// Multiline area for the cube definition; CreateCubeStatement returns its raw text, and
        /// ValidateControl rejects it when blank or when it starts with CREATE.
        /// </summary>
        protected DxTextArea mCreateCubeTextArea;

        /// <summary>
        /// Hint about the number format of facts; InitControl places it so its bottom edge lines up
        /// with the bottom of the creation text area.
        /// </summary>
        protected DxLabel mFormatInformationLabel;

        //Insert into
        protected DxLabel mInsertIntoLabel;

        /// <summary>
        /// Multiline area for the insertion mapping; ValidateControl rejects it when blank or when
        /// it starts with INSERT.
        /// </summary>
        protected DxTextArea mInsertIntoTextArea;

        //Select
        protected DxLabel mSelectFromLabel;

        /// <summary>
        /// Multiline area for the selection statement; ValidateControl rejects it when blank or
        /// when it starts with DROP, CREATE, DELETE or ALTER.
        /// </summary>
        protected DxTextArea mSelectFromTextArea;

        protected DxLabel mCubeNameLabel;

        /// <summary>
        /// Internal cube name; the only check on it is that it is not blank.
        /// </summary>
        protected DxTextBox mCubeNameTextBox;

        /// <summary>
        /// Physical-creation flag, read through CreatePhysicalActivated; it starts unchecked.
        /// </summary>
        protected DxCheckBox mPhysicalCubeCheckBox;

        #endregion

        #region Builders

        /// <summary>
        /// Constructor for the parameters control.
        /// </summary>
        /// <param name="aControl"></param>
        public SgClCubeParametersPanel(SgClCubeWizardControl aControl, DxForm aContainerForm) : base(aContainerForm)
        {
            this.mParentWizardControl = aControl;
            // All child controls are built here, so the property getters would fail on null fields
            // if called before this returns.
            this.InitControl();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initialize graphical control.
        /// </summary>
        private void InitControl()
        {
            this.mCubeCreationIDETabControl = new DxIDETabControl(this.mContainerForm);
            this.mCubeCreationIDETabControl.PositionTop = true;

            DxIDETabPage lPage = new DxIDETabPage(this.mCubeCreationIDETabControl);
            lPage.Title = "Creación";
            lPage.Dock = DockStyle.Fill;

            this.mCreateCubeLabel = new DxLabel(this.mContainerForm);
            this.mCreateCubeLabel.Text = "Sentencia de\ncreación de cubo:";
            // The label's height is raised by 5 so its two-line text fits; the text area below
            // takes its Top from this label.
            this.mCreateCubeLabel.Top = 18;
            this.mCreateCubeLabel.Left = 8;
            this.mCreateCubeLabel.Width = 100;
            this.mCreateCubeLabel.Height += 5;
            lPage.Controls.Add(this.mCreateCubeLabel);

            this.mCreateCubeTextArea = new DxTextArea(this.mContainerForm);
            // The length cap is set as high as an int allows so long statements are not cut off.
            this.mCreateCubeTextArea.MaxLength = int.MaxValue;
            // Enter and Tab are typed into the statement, and with WordWrap off and both scroll
            // bars on, long lines scroll sideways instead of wrapping.
            this.mCreateCubeTextArea.AcceptsReturn = true;
            this.mCreateCubeTextArea.AcceptsTab = true;
            this.mCreateCubeTextArea.WordWrap = false;
            this.mCreateCubeTextArea.Left = 128;
            this.mCreateCubeTextArea.Top = this.mCreateCubeLabel.Top;
            this.mCreateCubeTextArea.Height = 155;
            this.mCreateCubeTextArea.Width = 300;
            this.mCreateCubeTextArea.ScrollBars = ScrollBars.Both;
            // The control name is the label text without its last character, which drops the
            // trailing colon: "Sentencia de\ncreación de cubo:" becomes "Sentencia de\ncreación de
            // cubo".
            this.mCreateCubeTextArea.Name = this.mCreateCubeLabel.Text.Substring(0, this.mCreateCubeLabel.Text.Length - 1);
            this.mCreateCubeTextArea.Mandatory = true;
            lPage.Controls.Add(this.mCreateCubeTextArea);

            this.mFormatInformationLabel = new DxLabel(this.mContainerForm);
            this.mFormatInformationLabel.Text = "El formato de hechos debe ser:\n(.) decimales\n(,) miles\n($) monedas\n";
            this.mFormatInformationLabel.Left = 8;
            // The height must be raised before Top is computed, because Top subtracts the final
            // height. Bottom of the text area is 18 + 155 = 173, so the label's top is 173 minus
            // its height and the two bottoms align.
            this.mFormatInformationLabel.Height += 50;
            this.mFormatInformationLabel.Top = this.mCreateCubeTextArea.Top + this.mCreateCubeTextArea.Height - this.mFormatInformationLabel.Height;
            this.mFormatInformationLabel.Width = 100;
            lPage.Controls.Add(this.mFormatInformationLabel);

            this.mCubeCreationIDETabControl.TabPages.Add(lPage);

            lPage = new DxIDETabPage(this.mCubeCreationIDETabControl);
            lPage.Title = "Inserción";
            lPage.Dock = DockStyle.Fill;

            this.mInsertIntoLabel = new DxLabel(this.mContainerForm);
            this.mInsertIntoLabel.Text = "Sentencia de\ninserción de datos\ndel cubo:";
            this.mInsertIntoLabel.Top = 18;
            this.mInsertIntoLabel.Left = 8;
            this.mInsertIntoLabel.Width = 100;
            // This label has three lines of text, so its height grows by 20 instead of 5.
            this.mInsertIntoLabel.Height += 20;
            lPage.Controls.Add(this.mInsertIntoLabel);

            this.mInsertIntoTextArea = new DxTextArea(this.mContainerForm);
            this.mInsertIntoTextArea.MaxLength = int.MaxValue;
            this.mInsertIntoTextArea.AcceptsReturn = true;
            this.mInsertIntoTextArea.AcceptsTab = true;
            this.mInsertIntoTextArea.WordWrap = false;
            this.mInsertIntoTextArea.Left = 128;
            this.mInsertIntoTextArea.Top = this.mInsertIntoLabel.Top;
            this.mInsertIntoTextArea.Height = 155;
            this.mInsertIntoTextArea.Width = 300;
            this.mInsertIntoTextArea.ScrollBars = ScrollBars.Both;
            // Name again drops the label's trailing colon, giving "Sentencia de\ninserción de
            // datos\ndel cubo".
            this.mInsertIntoTextArea.Name = this.mInsertIntoLabel.Text.Substring(0, this.mInsertIntoLabel.Text.Length - 1);
            this.mInsertIntoTextArea.Mandatory = true;
            lPage.Controls.Add(this.mInsertIntoTextArea);

            this.mCubeCreationIDETabControl.TabPages.Add(lPage);

            lPage = new DxIDETabPage(this.mCubeCreationIDETabControl);
            lPage.Title = "Selección";
            lPage.Dock = DockStyle.Fill;

            this.mSelectFromLabel = new DxLabel(this.mContainerForm);
            this.mSelectFromLabel.Text = "Sentencia de\nselección de datos:";
            this.mSelectFromLabel.Top = 18;
            this.mSelectFromLabel.Left = 8;
            this.mSelectFromLabel.Width = 100;
            this.mSelectFromLabel.Height += 20;
            lPage.Controls.Add(this.mSelectFromLabel);

            this.mSelectFromTextArea = new DxTextArea(this.mContainerForm);
            this.mSelectFromTextArea.MaxLength = int.MaxValue;
            this.mSelectFromTextArea.Left = 128;
            this.mSelectFromTextArea.AcceptsReturn = true;
            this.mSelectFromTextArea.AcceptsTab = true;
            this.mSelectFromTextArea.WordWrap = false;
            this.mSelectFromTextArea.Top = this.mSelectFromLabel.Top;
            this.mSelectFromTextArea.Height = 155;
            this.mSelectFromTextArea.Width = 300;
            this.mSelectFromTextArea.ScrollBars = ScrollBars.Both;
            // Name drops the trailing colon, giving "Sentencia de\nselección de datos".
            this.mSelectFromTextArea.Name = this.mSelectFromLabel.Text.Substring(0, this.mSelectFromLabel.Text.Length - 1);
            this.mSelectFromTextArea.Mandatory = true;
            lPage.Controls.Add(this.mSelectFromTextArea);

            this.mCubeCreationIDETabControl.TabPages.Add(lPage);

            this.mCubeCreationIDETabControl.Dock = DockStyle.Fill;
            this.Controls.Add(this.mCubeCreationIDETabControl);
            
            // The panel is docked first, then the tab control's size is taken from the panel's
            // size at this moment: height minus 220 and width minus 5.
            this.Dock = DockStyle.Fill;
            this.mCubeCreationIDETabControl.Height = this.Height;
            this.mCubeCreationIDETabControl.Height -= 220;
            this.mCubeCreationIDETabControl.Width = this.Width - 5;

            // Bottom strip that holds the cube name and the checkbox under the tabs.
            DxPanel lCubeIdentificationPanel = new DxPanel(this.mContainerForm);
            lCubeIdentificationPanel.Dock = DockStyle.Bottom;

            this.mCubeNameLabel = new DxLabel(this.mContainerForm);
            this.mCubeNameLabel.Text = "Nombre interno del cubo:";
            this.mCubeNameLabel.Top = 0;
            this.mCubeNameLabel.Left = 8;
            this.mCubeNameLabel.Width = 100;
            this.mCubeNameLabel.Height += 5;
            lCubeIdentificationPanel.Controls.Add(this.mCubeNameLabel);

            this.mCubeNameTextBox = new DxTextBox(this.mContainerForm);
            this.mCubeNameTextBox.Left = 128;
            this.mCubeNameTextBox.Top = mCubeNameLabel.Top;
            this.mCubeNameTextBox.Width = 300;
            // Name drops the trailing colon, giving "Nombre interno del cubo".
            this.mCubeNameTextBox.Name = this.mCubeNameLabel.Text.Substring(0, this.mCubeNameLabel.Text.Length - 1);
            this.mCubeNameTextBox.Mandatory = true;
            this.mCubeNameTextBox.AllowCertainChars = false;
            lCubeIdentificationPanel.Controls.Add(this.mCubeNameTextBox);

            this.mPhysicalCubeCheckBox = new DxCheckBox(this.mContainerForm);
            this.mPhysicalCubeCheckBox.Text = "Crear la base de datos físicamente, tiene que estar seguro que existen datos para su creación.";
            this.mPhysicalCubeCheckBox.Left = 8;
            // The checkbox sits 2 pixels below the bottom of the name label.
            this.mPhysicalCubeCheckBox.Top = this.mCubeNameLabel.Top + this.mCubeNameLabel.Height + 2;
            this.mPhysicalCubeCheckBox.Width = 450;
            this.mPhysicalCubeCheckBox.Checked = false;
            this.mPhysicalCubeCheckBox.Height = this.mPhysicalCubeCheckBox.Height + 2;

            // The strip is just tall enough for the label row and the checkbox with a 2-pixel gap
            // after each. With Top 0 this is the label height + 2 + the checkbox height + 2, so it
            // must run after the checkbox height is set above.
            lCubeIdentificationPanel.Height = this.mCubeNameLabel.Top + this.mCubeNameLabel.Height + 2 + this.mPhysicalCubeCheckBox.Height + 2;

            lCubeIdentificationPanel.Controls.Add(this.mPhysicalCubeCheckBox);

            this.Controls.Add(lCubeIdentificationPanel);
        }

        /// <summary>
        /// Validate control.
        /// </summary>
        public override void ValidateControl(ArrayList aErrorControls)
        {
            // The four checks are independent, so one call can add several errors, each naming
            // this panel. The list is only appended to, never cleared. The prefix test uppercases
            // the untrimmed text, so "create cube" is rejected but " CREATE" with a leading space
            // is not.
            if (this.mCreateCubeTextArea.Text.Trim() == "")
            {
                aErrorControls.Add(new DxControlValidateErrorDescriptor(this, "Tiene que existir la creación de cubo"));
            }
            else if (this.mCreateCubeTextArea.Text.ToUpper().StartsWith("CREATE"))
            {
                aErrorControls.Add(new DxControlValidateErrorDescriptor(this, "NO TIENE QUE PONER CREATECUBE como se hacia antes\nSimplemente defina las dimensiones con sus respectivos niveles, hechos y funciones. Si se referirá al cubo use \"<>\""));
            }
            // Blank insertion text gets one message; otherwise text starting with INSERT in any
            // case, such as "insert into t", gets another.
            if (this.mInsertIntoTextArea.Text.Trim() == "")
            {
                aErrorControls.Add(new DxControlValidateErrorDescriptor(this, "Tiene que existir la inserción de datos a la base de datos"));
            }
            else if (this.mInsertIntoTextArea.Text.ToUpper().StartsWith("INSERT"))
            {
                aErrorControls.Add(new DxControlValidateErrorDescriptor(this, "NO TIENE QUE PONER INSERT INTO como se hacia antes\nSimplemente defina El mapeo de datos de la fuente con el destino. Si se referirá al cubo use \"<>\""));
            }

            // Blank selection text is reported. Otherwise only these four prefixes are rejected,
            // and any other non-blank text passes this check.
            if (this.mSelectFromTextArea.Text.Trim() == "")
            {
                aErrorControls.Add(new DxControlValidateErrorDescriptor(this, "Tiene que existir la sentencia de selección de datos"));
            }
            else if (this.mSelectFromTextArea.Text.ToUpper().StartsWith("DROP") ||
                     this.mSelectFromTextArea.Text.ToUpper().StartsWith("CREATE") ||
                     this.mSelectFromTextArea.Text.ToUpper().StartsWith("DELETE") ||
                     this.mSelectFromTextArea.Text.ToUpper().StartsWith("ALTER"))
            {
                aErrorControls.Add(new DxControlValidateErrorDescriptor(this, "Tiene que ser una SENTENCIA DE SELECCION o que tenga un RETORNO DE INFORMACION"));
            }

            // Only blankness is checked here; whitespace-only names such as "   " count as blank
            // after Trim.
            if (this.mCubeNameTextBox.Text.Trim() == "")
            {
                aErrorControls.Add(new DxControlValidateErrorDescriptor(this, "Tiene que existir un nombre de base de datos"));
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Returns the text exactly as typed, without trimming.
        /// </summary>
        public string CreateCubeStatement
        {
            get { return this.mCreateCubeTextArea.Text; }
        }

        public string InsertIntoStatement
        {
            get { return this.mInsertIntoTextArea.Text; }
        }

        public string SelectFromStatement
        {
            get { return this.mSelectFromTextArea.Text; }
        }

        /// <summary>
        /// Returns the name untrimmed; SgClCubeParametersWizardPage.CubeName trims it.
        /// </summary>
        public string CubeName
        {
            get { return this.mCubeNameTextBox.Text; }
        }

        public bool CreatePhysicalActivated
        {
            get { return this.mPhysicalCubeCheckBox.Checked; }
        }

        /// <summary>
        /// These accessors hand out the controls themselves, so callers can read or change their
        /// state directly.
        /// </summary>
        public DxTextArea CreateCubeTextArea
        {
            get { return this.mCreateCubeTextArea; }
        }

        public DxTextArea InsertIntoTextArea
        {
            get { return this.mInsertIntoTextArea; }
        }

        public DxTextArea SelectFromTextArea
        {
            get { return this.mSelectFromTextArea; }
        }

        public DxTextBox CubeNameTextBox
        {
            get { return this.mCubeNameTextBox; }
        }

        public DxCheckBox PhysicalCubeCheckBox
        {
            get { return this.mPhysicalCubeCheckBox; }
        }

        public DxLabel CubeNameLabel
        {
            get { return this.mCubeNameLabel; }
        }

        public DxLabel FormatInformationLabel
        {
            get { return this.mFormatInformationLabel; }
        }

        #endregion
    }
}
