/*
 * A bottom-docked strip of dialog buttons. Each standard or custom button has its own field, which
 * stays null until its Create method runs. AddButtonsToPanel then lays out the non-null fields
 * inside a right-docked subpanel. The full constructor creates the requested buttons and lays them
 * out at once. The first constructor creates and lays out nothing, so buttons made afterwards
 * appear only once AddButtonsToPanel runs. OK and Yes become the form's AcceptButton, and No and
 * Cancel its CancelButton; SetDefaultButton can reassign AcceptButton later.
 */
using System.Windows.Forms;
using System.Collections;


namespace Minevan.Core.UI
{
	/// <summary>
	/// Summary description for DxButtonPanel.
	/// </summary>
	public class DxButtonPanel : DxPanel
	{
		/// <summary>
		/// Count, Buttons and SetDefaultButton all skip fields that are still null.
		/// </summary>
		protected DxButton mOkButton;
		protected DxButton mYesButton;
		protected DxButton mNoButton;
		protected DxButton mCancelButton;
		protected DxButton mBackButton;
		protected DxButton mNextButton;
		protected DxButton mFinishButton;
		/// <summary>
		/// Button1 to Button4 are free slots whose caption comes from the caller at creation time.
		/// </summary>
		protected DxButton mButton1;
		protected DxButton mButton2;
		protected DxButton mButton3;
		protected DxButton mButton4;

		public DxButtonPanel(DxForm aContainerForm):base(aContainerForm)
		{
		}
		/// <summary>
		/// Shortcut with back, next, finish and the four custom buttons all turned off, so only OK,
		/// Yes, No and Cancel can appear.
		/// </summary>
		public DxButtonPanel(DxForm aContainerForm, bool aOKButton, bool aYesButton, bool aNoButton, bool aCancelButton):this(aContainerForm, aOKButton, aYesButton, aNoButton, aCancelButton, false, false, false, false, null, false, null, false, null, false, null)
		{
		}
		/// <summary>
		/// Creation order here does not set display order, which comes from Buttons. It does decide
		/// the form keys: if both OK and Yes are requested, Yes is created later and ends up as
		/// AcceptButton, and Cancel likewise wins over No for CancelButton.
		/// </summary>
		public DxButtonPanel(DxForm aContainerForm, bool aOKButton, bool aYesButton, bool aNoButton, bool aCancelButton, bool aBackButton, bool aNextButton, bool aFinishButton, bool button1, string button1Text, bool button2, string button2Text, bool button3, string button3Text, bool button4, string button4Text):base(aContainerForm)
		{
			if (button1)
				CreateButton1(button1Text);
			if (button2)
				CreateButton2(button2Text);
			if (button3)
				CreateButton3(button3Text);
			if (button4)
				CreateButton4(button4Text);
			if (aOKButton)
				CreateOKButton();
			if (aYesButton)
				CreateYesButton();
			if (aNoButton)
				CreateNoButton();
			if (aCancelButton)
				CreateCancelButton();
			if (aBackButton)
				CreateBackButton();
			if (aNextButton)
				CreateNextButton();
			if (aFinishButton)
				CreateFinishButton();
			
			//now all buttons are created we can position them on the panel
			AddButtonsToPanel();
		}
	
		/// <summary>
		/// Custom buttons made through this overload get an empty caption, because "" is not null
		/// and so overwrites the default text.
		/// </summary>
		public void CreateButton(ButtonType type)
		{
			CreateButton(type, "");
		}
		/// <summary>
		/// text is used only for Button1 to Button4; the standard buttons ignore it and keep their
		/// fixed captions.
		/// </summary>
		public void CreateButton(ButtonType type, string text)
		{
			switch (type)
			{
				case ButtonType.Yes:
					CreateYesButton();
					break;
				case ButtonType.No:
					CreateNoButton();
					break;
				case ButtonType.OK:
					CreateOKButton();
					break;
				case ButtonType.Cancel:
					CreateCancelButton();
					break;
				case ButtonType.Next:
					CreateNextButton();
					break;
				case ButtonType.Back:
					CreateBackButton();
					break;
				case ButtonType.Finish:
					CreateFinishButton();
					break;
				case ButtonType.Button1:
					CreateButton1(text);
					break;
				case ButtonType.Button2:
					CreateButton2(text);
					break;
				case ButtonType.Button3:
					CreateButton3(text);
					break;
				case ButtonType.Button4:
					CreateButton4(text);
					break;
			}
		}


		/// <summary>
		/// Calling a Create method again replaces the field with a new button. A button already
		/// laid out stays on its subpanel, and the new one shows only after another
		/// AddButtonsToPanel.
		/// </summary>
		public void CreateOKButton()
		{
			mOkButton = new DxButton(mContainerForm);
			this.mOkButton.Text = "Aceptar";
			// Being the AcceptButton lets the Enter key press it.
			mContainerForm.AcceptButton = mOkButton;
		}
		public void CreateYesButton()
		{
			mYesButton = new DxButton(this.mContainerForm);
			this.mYesButton.Text = "Sí";
			this.mContainerForm.AcceptButton = this.mYesButton;
		}
		public void CreateNoButton()
		{
			mNoButton = new DxButton(this.mContainerForm);
			this.mNoButton.Text = "No";
			// Being the CancelButton lets the Escape key press it.
			this.mContainerForm.CancelButton = this.mNoButton;
		}
		public void CreateCancelButton()
		{
			mCancelButton = new DxButton(this.mContainerForm);
			this.mCancelButton.Text = "Cancelar";
			this.mContainerForm.CancelButton = this.mCancelButton;
		}

		/// <summary>
		/// Back, Next and Finish are bound to no form key; SetDefaultButton can make one of them
		/// the AcceptButton.
		/// </summary>
		public void CreateBackButton()
		{
			this.mBackButton = new DxButton(this.mContainerForm);
			this.mBackButton.Text = "< Atrás";
		}
		public void CreateNextButton()
		{
			this.mNextButton = new DxButton(this.mContainerForm);
			this.mNextButton.Text = "Siguiente >";
		}
		public void CreateFinishButton()
		{
			this.mFinishButton = new DxButton(this.mContainerForm);
			this.mFinishButton.Text = "Terminar";
		}
		public void CreateButton1(string text)
		{
			mButton1 = new DxButton(mContainerForm);
			// A null text keeps the button's default caption, while an empty string clears it.
			if (text != null)
				mButton1.Text = text;
		}
		public void CreateButton2(string text)
		{
			mButton2 = new DxButton(mContainerForm);
			if (text != null)
				mButton2.Text = text;
		}
		public void CreateButton3(string text)
		{
			mButton3 = new DxButton(mContainerForm);
			if (text != null)
				mButton3.Text = text;
		}
		public void CreateButton4(string text)
		{
			mButton4 = new DxButton(mContainerForm);
			if (text != null)
				mButton4.Text = text;
		}

		/// <summary>
		/// Only AcceptButton is changed, even for No and Cancel. A type whose button was never
		/// created leaves the current AcceptButton as it was.
		/// </summary>
		public void SetDefaultButton(ButtonType type)
		{
			switch (type)
			{
				case (ButtonType.Yes):
					if (mYesButton != null)
						mContainerForm.AcceptButton = mYesButton;
					break;
				case (ButtonType.No):
					if (mNoButton != null)
						mContainerForm.AcceptButton = mNoButton;
					break;
				case (ButtonType.OK):
					if (mOkButton != null)
						mContainerForm.AcceptButton = mOkButton;
					break;
				case (ButtonType.Cancel):
					if (mCancelButton != null)
						mContainerForm.AcceptButton = mCancelButton;
					break;
				case (ButtonType.Next):
					if (mNextButton != null)
						mContainerForm.AcceptButton = mNextButton;
					break;
				case (ButtonType.Back):
					if (mBackButton != null)
						mContainerForm.AcceptButton = mBackButton;
					break;
				case (ButtonType.Finish):
					if (mFinishButton != null)
						mContainerForm.AcceptButton = mFinishButton;
					break;
				case (ButtonType.Button1):
					if (mButton1 != null)
						mContainerForm.AcceptButton = mButton1;
					break;
				case (ButtonType.Button2):
					if (mButton2 != null)
						mContainerForm.AcceptButton = mButton2;
					break;
				case (ButtonType.Button3):
					if (mButton3 != null)
						mContainerForm.AcceptButton = mButton3;
					break;
				case (ButtonType.Button4):
					if (mButton4 != null)
						mContainerForm.AcceptButton = mButton4;
					break;
			}
		}
		/// <summary>
		/// Docks this panel at the bottom, 35 high, and puts the buttons in a right-docked subpanel
		/// sized to fit them exactly. Example: three buttons give a width of 3 * 80 + 8 = 248, with
		/// lefts at 8, 88 and 168. Each button is 75 wide by DxButton default, so the last one ends
		/// at 243, leaving 5 on the right. Each call adds another subpanel.
		/// </summary>
		public void AddButtonsToPanel()
		{
			this.Dock = DockStyle.Bottom;
			this.Height = 35;
			IList xButtonsList = this.Buttons;
			int xButtonsCount = xButtonsList.Count;
			
			//we make a subpanel to accomodate all buttons
			DxPanel xBunchOfButtons = new DxPanel(this.mContainerForm);
			xBunchOfButtons.Dock = DockStyle.Right;
			xBunchOfButtons.Width = xButtonsCount * 80 + 8;

			//padding of 8 at the left side of the control
			int xNextButtonLeft = 8;

			DxButton xCurrentButton;
			for (int i = 0; i < xButtonsCount; i++)
			{
				xCurrentButton = (DxButton) xButtonsList[i];
				// Top 5 in a 35-high strip centers a 25-high button, leaving 5 above and 5 below.
				xCurrentButton.Top = 5;
				xCurrentButton.Left = xNextButtonLeft;

				xBunchOfButtons.Controls.Add(xCurrentButton);
				//only set the left property, top is always the same ever
				//80 is 75 + 5, button width + padding
				xNextButtonLeft += 80;
			}
			// With zero buttons, an empty 8-wide subpanel is still added.
			this.Controls.Add(xBunchOfButtons);
		}
		/// <summary>
		/// Counts the non-null fields; the result always equals Buttons.Count, although the fields
		/// are checked in a different order.
		/// </summary>
		public int Count
		{
			get
			{
				int i = 0;
				if (this.mOkButton != null)
					i++;
				if (this.mYesButton != null)
					i++;
				if (this.mNoButton != null)
					i++;
				if (this.mBackButton != null)
					i++;
				if (this.mNextButton != null)
					i++;
				if (this.mFinishButton != null)
					i++;
				if (this.mCancelButton != null)
					i++;
				if (this.mButton1 != null)
					i++;
				if (this.mButton2 != null)
					i++;
				if (this.mButton3 != null)
					i++;
				if (this.mButton4 != null)
					i++;
				return i;
			}
		}
		/// <summary>
		/// Builds a new list on every read, in display order from left to right. Custom buttons
		/// come first, then OK, Yes, No, Back, Next and Finish, with Cancel last, whatever order
		/// they were created in.
		/// </summary>
		public IList Buttons
		{
			get
			{
				ArrayList xButtonsArray = new ArrayList();

				if (this.mButton1 != null)
					xButtonsArray.Add(this.mButton1);
				if (this.mButton2 != null)
					xButtonsArray.Add(this.mButton2);
				if (this.mButton3 != null)
					xButtonsArray.Add(this.mButton3);
				if (this.mButton4 != null)
					xButtonsArray.Add(this.mButton4);
				if (this.mOkButton != null)
					xButtonsArray.Add(this.mOkButton);
				if (this.mYesButton != null)
					xButtonsArray.Add(this.mYesButton);
				if (this.mNoButton != null)
					xButtonsArray.Add(this.mNoButton);
				if (this.mBackButton != null)
					xButtonsArray.Add(this.mBackButton);
				if (this.mNextButton != null)
					xButtonsArray.Add(this.mNextButton);
				if (this.mFinishButton != null)
					xButtonsArray.Add(this.mFinishButton);
				if (this.mCancelButton != null)
					xButtonsArray.Add(this.mCancelButton);

				return xButtonsArray;
			}
		}
		/// <summary>
		/// Each of these accessors returns null if that button was never created.
		/// </summary>
		public DxButton OkButton
		{
			get {return mOkButton;}
		}
		public DxButton YesButton
		{
			get {return mYesButton;}
		}
		public DxButton NoButton
		{
			get {return mNoButton;}
		}
		public DxButton CancelButton
		{
			get {return mCancelButton;}
		}
		public DxButton BackButton
		{
			get {return mBackButton;}
		}
		public DxButton NextButton
		{
			get {return mNextButton;}
		}
		public DxButton FinishButton
		{
			get {return mFinishButton;}
		}
		public DxButton Button1
		{
			get {return mButton1;}
		}
		public DxButton Button2
		{
			get {return mButton2;}
		}
		public DxButton Button3
		{
			get {return mButton3;}
		}
		public DxButton Button4
		{
			get {return mButton4;}
		}
	}
}
