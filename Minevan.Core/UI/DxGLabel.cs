/*
 * Paints a label as a vertical two-color gradient with its text placed at one of six anchor
 * points, an optional offset copy of the text, and a black border. Colors come from a named
 * scheme: changing BackColorScheme resets BackColor and both gradient ends. Every property change
 * invalidates the control so that OnPaint redraws it. Text assignment is marshalled to the
 * control's thread, while the IDxControl members only hold the form and action and raise
 * validation events on request.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Minevan.Core.Actions;
using Magic = Crownwood.Magic;

namespace Minevan.Core.UI
{
	[ToolboxBitmap(@"d:\gradlabel.bmp")]
	public class DxGLabel : System.Windows.Forms.Control, IDxControl
	{
		protected DxForm				mContainerForm;
		protected IDxAction				mAction;

		public DxGLabel(DxForm aContainerForm)
		{
			mContainerForm = aContainerForm;
			mAction = null;

			// Name must be set before the Text line below copies it, so a new label shows
			// "DxGLabel".
			InitializeComponent();

			// Double buffering with all painting in WM_PAINT avoids flicker, and ResizeRedraw
			// repaints the whole gradient on every resize.
			this.SetStyle(ControlStyles.DoubleBuffer,true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint,true);
			this.SetStyle(ControlStyles.ResizeRedraw,true);
			
			this.Text = this.Name;
			this.BackColor = System.Drawing.Color.FromArgb(159,191,236);

			// With the default Office2003Blue scheme this reapplies the same colors as the field
			// initializers.
			ChangeColorScheme();

		}

		private void InitializeComponent()
		{
			this.Name = "DxGLabel";
		}
        
		#region Public Properties
		private System.Drawing.Color mBackColor1=System.Drawing.Color.FromArgb(159,191,236);
		[
		Category("Gradient Colors"),
		Description("Starting color of Gradient")
		]
		public System.Drawing.Color BackColor1 
		{
			get {return mBackColor1;}
			set 
			{
				if(mBackColor1!=value)
				{
					mBackColor1=value;
					this.Invalidate();
				}
			}
		}

		private System.Drawing.Color mBackColor2=System.Drawing.Color.FromArgb(54,102,187);
		[
		Category("Gradient Colors"),
		Description("Ending color of Gradient")
		]
		public System.Drawing.Color	BackColor2 
		{
			get {return mBackColor2;}
			set 
			{
				if(mBackColor2!=value)
				{
					mBackColor2=value;
					this.Invalidate();
				}
			}
		}

		private bool _shadow=false;
		[
		Description("Show Shadow for the text")
		]

		public bool ShowShadow 
		{
			get {return _shadow;}
			set 
			{
				// Unlike the other setters, this one repaints even when the value is unchanged.
				_shadow=value;
				this.Invalidate();
			}
		}

		private BackColorSchemeType _bkgColorScheme=BackColorSchemeType.Office2003Blue;
		[
		Description("Color scheme to be used")
		]
		public BackColorSchemeType BackColorScheme 
		{
			get {return _bkgColorScheme;}
			set 
			{
				if(_bkgColorScheme!=value)
				{
					_bkgColorScheme = value;
					// The scheme overwrites BackColor1 and BackColor2, so custom gradient colors
					// must be set after the scheme, not before.
					ChangeColorScheme();
					this.Invalidate();
				}
			}
		}

		private TextAlignStyle _taStyle = TextAlignStyle.TAlignMiddleMiddle;
		[
		Description("Sets the alignment of the text")
		]
		public TextAlignStyle TextAlign 
		{
			get {return _taStyle;}
			set 
			{ 
				if(_taStyle != value) 
				{ 
					_taStyle = value; 
					this.Invalidate(); 
				} 
			}
		}

		#endregion

		#region OnPaint

		protected override void OnPaint(PaintEventArgs e)
		{   
			base.OnPaint (e);
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

			//Draw the gradient
			LinearGradientBrush br=new LinearGradientBrush(new Rectangle(0,0,this.Width,this.Height),BackColor1,BackColor2, 90, false);
			// The 90-degree brush spans the whole control, with BackColor1 at the top edge and
			// BackColor2 at the bottom.
			e.Graphics.FillRectangle(br,0,0, this.Width,this.Height);br.Dispose();

			//Draw the text
			SolidBrush sb = new SolidBrush(this.ForeColor);
            
			// The position is computed once and reused for the shadow copy.
			PointF pt = CalculateTextLocation(e);
            
			e.Graphics.DrawString(Text, Font  , sb,pt);sb.Dispose();

			//If true display shadow
			if(ShowShadow==true)
			{
				SolidBrush sb1=new SolidBrush(this.ForeColor);
                
				SizeF sf = e.Graphics.MeasureString(Text, Font, Width);
                
				// The second copy is drawn half a pixel right and down, in the same fore color.
				e.Graphics.DrawString(Text,Font,sb1,pt.X+.5f,pt.Y+.5f);sb1.Dispose();
			}

			// Draw a border.
			Rectangle rect = ClientRectangle;
			rect.X += 1;
			rect.Y += 1;
			rect.Width -= 3;
			rect.Height -= 3;
			using (Pen pen=new Pen(Color.Black,2))
			{
				// The black 2-pixel border is drawn around the control's outer edge rectangle.
				e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
			}
		}
		#endregion

		#region protected methods
		protected override void OnBackgroundImageChanged(EventArgs e)
		{
			// Any background image is discarded so that only the gradient shows. The base handler
			// is not called, so BackgroundImageChanged subscribers are not notified.
			this.BackgroundImage=null;
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			// A text change needs a repaint because OnPaint, not the base control, draws the text.
			this.Invalidate();
		}

		#endregion

		private void ChangeColorScheme()
		{
			// Each case sets BackColor and both gradient ends; a value with no case leaves all
			// three as they were.
			switch(BackColorScheme)
			{
				case BackColorSchemeType.Office2003Blue:
				{
					this.BackColor = Color.FromArgb(159,191,236);
					this.BackColor1=Color.FromArgb(159,191,236);
					this.BackColor2=Color.FromArgb(54,102,187);
				}
					break;

				case BackColorSchemeType.Office2003Orange:
				{
					this.BackColor = Color.FromArgb(251,230,148);
					this.BackColor1=Color.FromArgb(251,230,148);
					this.BackColor2=Color.FromArgb(239,150,21);
				}
					break;

				case BackColorSchemeType.DarkBlueTinge:
				{
					this.BackColor = Color.FromArgb(89,135,214);
					this.BackColor1=Color.FromArgb(89,135,214);
					this.BackColor2=Color.FromArgb(4,57,148);
				}
					break;

				case BackColorSchemeType.OSXLightGray:
				{
					this.BackColor = Color.FromArgb(242,242,242);
					this.BackColor1=Color.FromArgb(242,242,242);
					this.BackColor2=Color.FromArgb(200,200,200);
				}
					break;

				case BackColorSchemeType.LightGreenVikings:
				{
					this.BackColor = Color.FromArgb(235,245,214);
					this.BackColor1=Color.FromArgb(235,245,214);
					this.BackColor2=Color.FromArgb(195,224,133);
				}
					break;

				case BackColorSchemeType.Office2003Silver:
				{
					this.BackColor = Color.FromArgb(225,226,236);
					this.BackColor1=Color.FromArgb(225,226,236);
					this.BackColor2=Color.FromArgb(150,148,178);
				}
					break;

				case BackColorSchemeType.Office2003Green:
				{
					this.BackColor = Color.FromArgb(234,240,207);
					this.BackColor1=Color.FromArgb(234,240,207);
					this.BackColor2=Color.FromArgb(178,193,140);
				}
					break;

				case BackColorSchemeType.Azure:
				{
					this.BackColor = Color.FromArgb(222,218,202);
					this.BackColor1=Color.FromArgb(222,218,202);
					this.BackColor2=Color.FromArgb(192,185,154);
				}
					break;
					
			}
		}

		private PointF CalculateTextLocation(PaintEventArgs e)
		{
			// Measurement wraps at Width, and Width/2 and Height/2 are integer divisions. Example:
			// Width 100, Height 25 and text 40 by 14 give MiddleMiddle X = 50 - 20 = 30 and Y = 12
			// - 7 = 5.
			SizeF sf = e.Graphics.MeasureString(Text, Font, Width);
			PointF pt = new PointF();
			switch (TextAlign)
			{
				case TextAlignStyle.TAlignLeftTop:
					// Left and top anchors use a fixed 2-pixel margin; bottom anchors subtract the
					// text height plus 2.
					pt.X = 2;
					pt.Y = 2; 
					break;
				case TextAlignStyle.TAlignLeftBottom:
					pt.X = 2;
					pt.Y = Height - sf.Height - 2; 
					break;
				case TextAlignStyle.TAlignLeftMiddle:
					pt.X = 2;
					pt.Y = Height/2 - sf.Height/2; 
					break;
				case TextAlignStyle.TAlignMiddleTop:
					pt.X = Width/2 - sf.Width/2;
					pt.Y = 2; 
					break;
				case TextAlignStyle.TAlignMiddleMiddle:
					pt.X = Width/2 - sf.Width/2;
					pt.Y = Height/2 - sf.Height/2; 
					break;
				case TextAlignStyle.TAlignMiddleBottom:
					pt.X = Width/2 - sf.Width/2;
					pt.Y = Height - sf.Height - 2; 
					break;
				default:
					// Any value outside these six cases throws, and because this runs inside
					// OnPaint, the exception surfaces during painting.
					throw new InvalidEnumArgumentException("Invalid Argument for Text Alignment");
			}
			return pt;
		}

		#region IDxControl

		#region Declarations
		public event DxControlValidateEventHandler	ControlValidating;
		public event EventHandler					ControlValidated;
		#endregion

		#region Properties
		public DxForm ContainerForm
		{
			get { return mContainerForm; } 
		}

		public IDxAction Action
		{
			get { return mAction; }
			set { mAction = value; }
		}
		#endregion

		public virtual void Populate()
		{

		}

		public bool AllowControlValidation
		{
			// This is always false, and ValidateControl adds nothing, so the label contributes no
			// validation errors.
			get { return false; }
		}

		public virtual void OnControlValidating(DxControlValidateEventArgs aEvent)
		{ 
			if (ControlValidating != null) ControlValidating(this, aEvent);
		}

		public virtual void OnControlValidated(EventArgs aEvent)
		{ 
			if (ControlValidated != null) ControlValidated(this, aEvent);
		}

		public virtual void ValidateControl(ArrayList aErrorControls)
		{
		}

		#endregion


		#region Form-safe Text control

		public override string Text 
		{
			get 
			{
				return base.Text;
			}
			set 
			{
				SetText(value);
			}
		}

		protected delegate void ProcessSetTextInvoker(string aText); 
		protected void SetText(string aText)
		{
			// A set from another thread runs on the control's thread through a blocking Invoke,
			// and base.Text is written only in ProcessSetText.
			if (InvokeRequired)
				Invoke(new ProcessSetTextInvoker(ProcessSetText), new object[] { aText });
			else
				ProcessSetText(aText);
		}
		protected void ProcessSetText(string aText)
		{
			base.Text = aText;
		}

		#endregion



	}
}
