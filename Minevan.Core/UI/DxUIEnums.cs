using System;

namespace Minevan.Core.UI
{
	/// <summary>
	/// Side of a form where a banner is drawn.
	/// </summary>
	public enum DxBannerPosition
	{
		Left,
		Top
	}

	/// <summary>
	/// Buttons of a DxButtonPanel.
	/// </summary>
	public enum ButtonType
	{
		OK,
		Yes,
		No,
		Cancel,
		Back,
		Next,
		Finish,
		Button1,
		Button2,
		Button3,
		Button4
	}

	/// <summary>
	/// Text alignment of a DxGLabel.
	/// </summary>
	public enum TextAlignStyle
	{
		TAlignLeftTop,
		TAlignLeftMiddle,
		TAlignLeftBottom,
		TAlignMiddleTop,
		TAlignMiddleMiddle,
		TAlignMiddleBottom
	}

	/// <summary>
	/// Gradient colour schemes of a DxGLabel.
	/// </summary>
	public enum BackColorSchemeType
	{
		Office2003Blue,
		Office2003Orange,
		Office2003Silver,
		Office2003Green,
		DarkBlueTinge,
		OSXLightGray,
		LightGreenVikings,
		Azure
	}

	/// <summary>
	/// Where a dockable pane is docked (same order as the docking manager's states).
	/// </summary>
	public enum DxDockablePosition
	{
		/// <summary>
		/// Keep this order; the summary ties it to the docking manager's states.
		/// </summary>
		Left,
		Right,
		Top,
		Bottom,
		Floating
	}

	/// <summary>
	/// How a panel is shown: full, in a wizard (insertion), or compact, in a properties dialog (edition).
	/// </summary>
	public enum DxPanelType
	{
		/// <summary>
		/// Only two distinct values exist. Every alias below equals Insert (0) or Edit (1), so a
		/// switch on this enum can hold just one case label per value; adding Insert and Wizard
		/// together does not compile.
		/// </summary>
		Insert = 0,
		Edit = 1,

		// Other spellings used by the callers
		Wizard = Insert,
		WIZARD = Insert,
		Large = Insert,
		Normal = Insert,
		NORMAL = Insert,
		jcPanelTypeNormal = Insert,
		Primary = Insert,
		DETAIL = Insert,
		INFORMATION = Insert,
		Ide = Edit,
		Property = Edit,
		CubePropertiesPanel = Edit,
		Small = Edit,
		Dialog = Edit,
		MASTER = Edit,
		PANEL_CONTROL = Edit,
		PlainBorder = Edit,
		jcPanelTypeNone = Edit
	}
}
