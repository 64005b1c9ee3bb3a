/*
 * Handles the six client view actions, each of which shows or hides one dockable tree pane on the
 * main form when its menu item is clicked. Execute selects a handler by the action name the
 * instance was built with. Each handler acts only in the Ejecutivo edition; in any other edition
 * it returns null and leaves the pane alone. ToggleVisibility sets the pane's visibility from the
 * clicking menu item's Checked state.
 */
using System;

using Crownwood.Magic.Menus;

using Minevan.Core.UI;
using Minevan.Core.Actions;
using Minevan.Core.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;

namespace Minevan.Rentalin.Client.Actions
{
	/// <summary>
	/// Summary description for SgClClientViewAction.
	/// </summary>
	public class SgClClientViewAction: SgAction
	{
		#region Constructors

		public SgClClientViewAction(SgActionName aActionName): base(aActionName)
		{
		}

		#endregion
		/// <summary>
		/// mActionName is the name passed to the constructor; any name outside the six cases throws
		/// NotImplementedException naming it.
		/// </summary>
		public override object Execute(object aSource, object aData)
		{
			switch(mActionName)
			{
				case SgActionName.ClientViewReports:
					return ExecuteReports(aSource, aData);

				case SgActionName.ClientViewDataSources:
					return ExecuteDataSources(aSource, aData);

				case SgActionName.ClientViewRepositories:
					return ExecuteRepositories(aSource, aData);

				case SgActionName.ClientViewDataMarts:
					return ExecuteDataMarts(aSource, aData);

				case SgActionName.ClientViewTools:
					return ExecuteTools(aSource, aData);

				case SgActionName.ClientViewAdministration:
					return ExecuteAdministration(aSource, aData);

				default:
					throw new NotImplementedException(mActionName + " is not implemented");
			}
		}

		protected object ExecuteReports(object aSource, object aData)
		{	

			// The edition check is the only gate; when it fails, the pane is left unchanged and
			// null is returned.
			if (SgClApplication.Application.Edition == SgEdition.Ejecutivo)
			{
				// Menu is toggled for Reports Window Tree
				ToggleVisibility(aSource, SgClApplication.Application.MainForm.ReportDockablePane);
			}

			return null;
		}

		protected object ExecuteDataSources(object aSource, object aData)
		{	
			if (SgClApplication.Application.Edition == SgEdition.Ejecutivo)
			{
				// Menu is toggled for DataSources Window Tree
				ToggleVisibility(aSource, SgClApplication.Application.MainForm.DataSourceDockablePane);
			}

			return null;
		}

		protected object ExecuteRepositories(object aSource, object aData)
		{
			if (SgClApplication.Application.Edition == SgEdition.Ejecutivo)
			{
				// Menu is toggled for Repositories Window Tree
				ToggleVisibility(aSource, SgClApplication.Application.MainForm.RepositoryDockablePane);
			}

			return null;
		}

		protected object ExecuteDataMarts(object aSource, object aData)
		{
			if (SgClApplication.Application.Edition == SgEdition.Ejecutivo)
			{
				// Menu is toggled for Data Marts Window Tree
				ToggleVisibility(aSource, SgClApplication.Application.MainForm.DataMartDockablePane);
			}

			return null;
		}

		protected object ExecuteTools(object aSource, object aData)
		{
			if (SgClApplication.Application.Edition == SgEdition.Ejecutivo)
			{
				// Menu is toggled for Tools Window Tree
				ToggleVisibility(aSource, SgClApplication.Application.MainForm.ToolDockablePane);
			}

			return null;
		}

		protected object ExecuteAdministration(object aSource, object aData)
		{
			if (SgClApplication.Application.Edition == SgEdition.Ejecutivo)
			{
				// Menu is toggled for Administration Window Tree
				ToggleVisibility(aSource, SgClApplication.Application.MainForm.AdministrationDockablePane);
			}

			return null;
		}

		#region Private Methods

		/// <summary>
		/// aMenuItemObject must be a DxMenuItem, or the cast throws InvalidCastException. Checked
		/// is read before anything changes here: an unchecked item shows the pane, and a checked
		/// item hides it.
		/// </summary>
		private void ToggleVisibility(object aMenuItemObject, DxDockablePane aDockablePane)
		{
			DxMenuItem pMenuItem = (DxMenuItem)aMenuItemObject;
			
			aDockablePane.Visible = !pMenuItem.Checked;

			// If its not checked will be when bringing to front
			if (!pMenuItem.Checked)
			{
				// Bringing the pane to the front happens only on the show branch, so it is not
				// raised above other panes while being hidden.
				aDockablePane.BringToFront();
			}
		}

		#endregion
	}
}
