/*
 * Builds the General tab for a model: a mandatory name field, a description area, an access-level
 * combo box and read-only labels for creator, creation time and last change. Initialize places
 * every control at an absolute position. Each row below the description is offset by the
 * description area's height plus 5 pixels. The ShowDescription and ShowAccessLevel setters add or
 * remove controls and shift the rows beneath them by matching amounts, so the layout stays
 * consistent whichever way they are toggled. The Name, Description and AccessLevel getters read
 * the edited values back from the controls.
 */
using System;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;


namespace Minevan.Rentalin.Client.UI.Controls
{
	public class SgClGeneralTabPage : DxIDETabPage
	{
		#region Class Attributes

		protected DxLabel               mNameLabel;
		protected DxTextBox             mNameTextBox;

		protected DxLabel				mDescriptionLabel;
		protected DxTextArea			mDescriptionTextArea;

		protected DxSeparator           mNameSeparator;

		/// <summary>
		/// Initialize reads this model to fill the controls; edited values are exposed through the
		/// properties rather than written to it.
		/// </summary>
		protected SgModel               mModel;

		protected DxLabel               mAccessLevelCaptionLabel;
		protected DxComboBox            mAccessLevelComboBox;

		protected DxLabel               mCreationUserCaptionLabel;
		protected DxLabel               mCreationUserLabel;

		protected DxLabel               mCreationDateTimeCaptionLabel;
		protected DxLabel               mCreationDateTimeLabel;

		protected DxLabel               mLastChangeDateTimeCaptionLabel;
		protected DxLabel               mLastChangeDateTimeLabel;

		/// <summary>
		/// Current visibility of the description row; ShowDescription compares against it so a
		/// repeated set does not shift the layout twice.
		/// </summary>
		protected bool                  mShowDescription;
		/// <summary>
		/// Height given to the description area and, plus 5 pixels, the vertical offset of every
		/// row below it.
		/// </summary>
		protected int					mDescriptionHeight;

		/// <summary>
		/// Current visibility of the access-level row, used the same way by ShowAccessLevel.
		/// </summary>
		protected bool                  mShowAccessLevel;


		#endregion Class Attributes

		public SgClGeneralTabPage(DxIDETabControl aTabControl, SgModel aModel) : base(aTabControl)
		{
			Title   = "General";

			// The model must be stored before Initialize runs, because Initialize reads its name,
			// description, access level, creator and dates.
			mModel  = aModel;

			Initialize();
		}


		#region Public methods

		protected void Initialize()
		{
			// Both optional rows start visible, matching the controls added below; the Show
			// setters rely on this starting state.
			mShowDescription    = true;
			mDescriptionHeight  = 50;

			mShowAccessLevel    = true;


			mNameLabel                  = new DxLabel(this.ContainerForm);
			mNameLabel.Top              = 18;
			mNameLabel.Left             = 8;
			mNameLabel.Text             = "Nombre:";
			Controls.Add(mNameLabel);

			mNameTextBox              	= new DxTextBox(this.ContainerForm);
			mNameTextBox.Top          	= 18;
			mNameTextBox.Left         	= 125;
			mNameTextBox.Anchor       	= AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
			// The width leaves the left edge at 125 plus a 12 pixel right margin; with a page
			// width of 400 the box is 263 wide and ends at 388. Right anchoring keeps that margin
			// on resize.
			mNameTextBox.Width        	= this.Width - 137;
			mNameTextBox.Mandatory		= true;
			mNameTextBox.Name         	= "Nombre";
			mNameTextBox.MaxLength    	= 125;
			mNameTextBox.Multiline    	= false;
			mNameTextBox.Text         	= mModel.Name;
			mNameTextBox.AllowCertainChars  = false;

			this.Controls.Add(mNameTextBox);

			mDescriptionLabel           = new DxLabel(this.ContainerForm);
			// Starts 5 pixels under the name box, so its position follows the box's default
			// height.
			mDescriptionLabel.Top       = mNameTextBox.Top + mNameTextBox.Height + 5;
			mDescriptionLabel.Left      = 8;
			mDescriptionLabel.Text      = "Descripción:";
			Controls.Add(mDescriptionLabel);

			mDescriptionTextArea        = new DxTextArea(this.ContainerForm);
			mDescriptionTextArea.Top    = mDescriptionLabel.Top;
			mDescriptionTextArea.Left   = 125;
			mDescriptionTextArea.Width  = this.Width - 137;
			mDescriptionTextArea.Height = mDescriptionHeight;
			mDescriptionTextArea.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
			mDescriptionTextArea.Text   = mModel.Description;
			this.Controls.Add(mDescriptionTextArea);

			this.mNameSeparator       = new DxSeparator(this.ContainerForm);
			// Rows below the description use a fixed base plus the area height plus 5. With the
			// default height of 50, the separator sits at 109 and the access row at 141 to 143.
			// The creator, creation and last-change rows sit at 173, 203 and 233, 30 pixels apart.
			this.mNameSeparator.Top   = 54 + mDescriptionTextArea.Height + 5;
			this.mNameSeparator.Left  = 8;
			this.mNameSeparator.Width = this.Width - 22;
			this.mNameSeparator.Anchor= AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
			this.Controls.Add(mNameSeparator);

			this.mAccessLevelCaptionLabel               = new DxLabel(this.ContainerForm);
			this.mAccessLevelCaptionLabel.Top           = 88 + mDescriptionTextArea.Height + 5;
			this.mAccessLevelCaptionLabel.Left          = 8;
			this.mAccessLevelCaptionLabel.Text          = "Nivel de acceso:";
			this.Controls.Add(mAccessLevelCaptionLabel);

			this.mAccessLevelComboBox                   = new DxComboBox(this.ContainerForm);
			this.mAccessLevelComboBox.Top               = 86 + mDescriptionTextArea.Height + 5;
			this.mAccessLevelComboBox.Left              = 125;
			this.mAccessLevelComboBox.Anchor            = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;;
			this.mAccessLevelComboBox.Width             = this.Width - 137;
			// The item order fixes the indices used by the switch below and the strings compared
			// in AccessLevel.
			this.mAccessLevelComboBox.Items.Add("Público");
			this.mAccessLevelComboBox.Items.Add("Protegido");
			this.mAccessLevelComboBox.Items.Add("Privado");
			this.mAccessLevelComboBox.Items.Add("SPIM");
			this.Controls.Add(mAccessLevelComboBox);



			// Only models that implement ISgAccessible preselect an item; for others nothing is
			// selected and AccessLevel reports Private.
			if (mModel is ISgAccessible)
			{
				ISgAccessible lAccessible = (ISgAccessible) mModel;

				// Public, Protected and Private map to items 0 to 2; any other level, such as
				// Spim, selects item 3.
				switch(lAccessible.AccessLevel)
				{
					case 	SgAccessLevel.Public    	: mAccessLevelComboBox.SelectedIndex = 0; break;
					case 	SgAccessLevel.Protected 	: mAccessLevelComboBox.SelectedIndex = 1; break;
					case 	SgAccessLevel.Private   	: mAccessLevelComboBox.SelectedIndex = 2; break;
					default: 							  mAccessLevelComboBox.SelectedIndex = 3; break;
				}
			}

			mCreationUserCaptionLabel             = new DxLabel(this.ContainerForm);
			mCreationUserCaptionLabel.Top         = 118 + mDescriptionTextArea.Height + 5;
			mCreationUserCaptionLabel.Left        = 8;
			mCreationUserCaptionLabel.Text        = "Creado por:";
			this.Controls.Add(mCreationUserCaptionLabel);

			mCreationUserLabel                    = new DxLabel(this.ContainerForm);
			mCreationUserLabel.AutoSize           = false;
			mCreationUserLabel.Top                = 118 + mDescriptionTextArea.Height + 5;
			mCreationUserLabel.Left               = 125;
			mCreationUserLabel.Width              = this.Width - 137;
			mCreationUserLabel.Anchor             = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;;
			// Shows the creator by looking up the user model with CreationUserID and taking its
			// string form.
			mCreationUserLabel.Text               = SgMainModel.MainModel.UserModelManager.GetModelByID(mModel.CreationUserID).ToString();
			this.Controls.Add(mCreationUserLabel);

			mCreationDateTimeCaptionLabel         = new DxLabel(this.ContainerForm);
			mCreationDateTimeCaptionLabel.Top     = 148 + mDescriptionTextArea.Height + 5;
			mCreationDateTimeCaptionLabel.Left    = 8;
			mCreationDateTimeCaptionLabel.Text    = "Fecha de creación:";
			this.Controls.Add(mCreationDateTimeCaptionLabel);

			mCreationDateTimeLabel                = new DxLabel(this.ContainerForm);
			mCreationDateTimeLabel.Top            = 148 + mDescriptionTextArea.Height + 5;
			mCreationDateTimeLabel.Left           = 125;
			mCreationDateTimeLabel.Width          = this.Width - 137;
			mCreationDateTimeLabel.AutoSize       = false;
			mCreationDateTimeLabel.Anchor         = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;;
			// Combines the separate date and time fields into one DateTime and formats it with the
			// "F" pattern, the full long date and long time of the current culture.
			mCreationDateTimeLabel.Text           = SgDateTimeTools.ToDateTime(mModel.CreationDate, mModel.CreationTime).ToString("F");
			mCreationDateTimeLabel.Height        += 5;
			this.Controls.Add(mCreationDateTimeLabel);

			mLastChangeDateTimeCaptionLabel       = new DxLabel(this.ContainerForm);
			mLastChangeDateTimeCaptionLabel.Top   = 178 + mDescriptionTextArea.Height + 5;
			mLastChangeDateTimeCaptionLabel.Left  = 8;
			mLastChangeDateTimeCaptionLabel.Text  = "Último cambio:";
			this.Controls.Add(mLastChangeDateTimeCaptionLabel);

			mLastChangeDateTimeLabel              = new DxLabel(this.ContainerForm);
			mLastChangeDateTimeLabel.Top          = 178 + mDescriptionTextArea.Height + 5;
			mLastChangeDateTimeLabel.Left         = 125;
			mLastChangeDateTimeLabel.Width        = this.Width - 137;
			mLastChangeDateTimeLabel.Anchor       = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;;
			mLastChangeDateTimeLabel.Text         = SgDateTimeTools.ToDateTime(mModel.LastChangeDate, mModel.LastChangeTime).ToString("F");
			mLastChangeDateTimeLabel.Height      += 5;

			this.Controls.Add(mLastChangeDateTimeLabel);
		}

		#endregion Public methods

		
		#region Properties
		
		public string Name
		{
			// Returned trimmed, so surrounding spaces typed by the user are dropped.
			get {return mNameTextBox.Text.Trim();}
		}

		public string Description
		{
			get {return mDescriptionTextArea.Text.Trim();}
		}

		public SgAccessLevel AccessLevel
		{
			// Maps the selected item text back to a level; "Privado", no selection or any other
			// text falls through to Private.
			get 
			{
				if ("Público" == (string) mAccessLevelComboBox.SelectedItem)
					return SgAccessLevel.Public;
			
				if ("Protegido" == (string) mAccessLevelComboBox.SelectedItem)
					return SgAccessLevel.Protected;
			
				if("SPIM" == (string) mAccessLevelComboBox.SelectedItem)
					return SgAccessLevel.Spim;
				
				return SgAccessLevel.Private;
			}
		}

		public bool AccessLevelEnabled
		{
			get {return mAccessLevelComboBox.Enabled;}
			set {mAccessLevelComboBox.Enabled = value;}
		}

		public DxTextArea DescriptionTextArea
		{
			get {return mDescriptionTextArea;}
		}

        public DxTextBox NameTextBox
        {
            get { return mNameTextBox; }
        }

		public virtual   bool ShowAccessLevel
		{
			get {return mShowAccessLevel;}
			set 
			{
				// Setting the current value does nothing, so the 30 pixel shifts below are applied
				// once per real change.
				if (value == this.mShowAccessLevel)
					return;

				if (value)
				{
					this.Controls.Add(mAccessLevelCaptionLabel);
					this.Controls.Add(mAccessLevelComboBox);

					// Moves the four rows below down by one 30 pixel row pitch to make room for
					// the re-added access row.
					mCreationUserCaptionLabel.Top           += 30;
					mCreationUserLabel.Top                  += 30;
					mCreationDateTimeCaptionLabel.Top       += 30;
					mCreationDateTimeLabel.Top              += 30;
					mLastChangeDateTimeCaptionLabel.Top     += 30;
					mLastChangeDateTimeLabel.Top            += 30;

				}
				else
				{
					this.Controls.Remove(mAccessLevelCaptionLabel);
					this.Controls.Remove(mAccessLevelComboBox);

					// Pulls the same rows up by 30 pixels, closing the gap left by the removed
					// row.
					mCreationUserCaptionLabel.Top           -= 30;
					mCreationUserLabel.Top                  -= 30;
					mCreationDateTimeCaptionLabel.Top       -= 30;
					mCreationDateTimeLabel.Top              -= 30;
					mLastChangeDateTimeCaptionLabel.Top     -= 30;
					mLastChangeDateTimeLabel.Top            -= 30;

				}

				this.mShowAccessLevel = value;
			}
		}

		public virtual   bool ShowDescription
		{
			get {return mShowDescription;}
			set 
			{
				// Ignoring an unchanged value keeps the shifts balanced across repeated sets.
				if(value == this.mShowDescription)
					return;

				if (value)
				{
					this.Controls.Add(mDescriptionLabel);
					this.Controls.Add(mDescriptionTextArea);

					// Resetting the height to mDescriptionHeight makes the area match the offset
					// applied below, so hiding and then showing returns every row to its original
					// Top.
					mDescriptionTextArea.Height = mDescriptionHeight;

					// Each row below moves by the height plus 5, 55 pixels by default, the same
					// spacing Initialize used. The access row moves even while ShowAccessLevel has
					// removed it, so its position is right if it is shown again.
					mNameSeparator.Top                              += mDescriptionHeight + 5;
					mAccessLevelCaptionLabel.Top                    += mDescriptionHeight + 5;
					mAccessLevelComboBox.Top                        += mDescriptionHeight + 5;
					mCreationUserCaptionLabel.Top                   += mDescriptionHeight + 5;
					mCreationUserLabel.Top                          += mDescriptionHeight + 5;
					mCreationDateTimeCaptionLabel.Top               += mDescriptionHeight + 5;
					mCreationDateTimeLabel.Top                      += mDescriptionHeight + 5;
					mLastChangeDateTimeCaptionLabel.Top             += mDescriptionHeight + 5;
					mLastChangeDateTimeLabel.Top                    += mDescriptionHeight + 5;

				}
				else
				{
					this.Controls.Remove(mDescriptionLabel);
					this.Controls.Remove(mDescriptionTextArea);

					mNameSeparator.Top                              -= mDescriptionHeight + 5;
					mAccessLevelCaptionLabel.Top                    -= mDescriptionHeight + 5;
					mAccessLevelComboBox.Top                        -= mDescriptionHeight + 5;
					mCreationUserCaptionLabel.Top                   -= mDescriptionHeight + 5;
					mCreationUserLabel.Top                          -= mDescriptionHeight + 5;
					mCreationDateTimeCaptionLabel.Top               -= mDescriptionHeight + 5;
					mCreationDateTimeLabel.Top                      -= mDescriptionHeight + 5;
					mLastChangeDateTimeCaptionLabel.Top             -= mDescriptionHeight + 5;
					mLastChangeDateTimeLabel.Top                    -= mDescriptionHeight + 5;
				}

				this.mShowDescription = value;
			}
		}
		
		#endregion Properties
	}
}
