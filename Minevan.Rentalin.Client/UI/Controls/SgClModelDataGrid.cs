/*
 * Shows models in a grid with an icon, id, name, creation date-time and creator name for each row,
 * and keeps the model object as each row's data. The context menu and double-click take their menu
 * and action from SgClModelUITools, using the first selected model. When FullRowSelection is on,
 * releasing the mouse over a cell selects that cell's whole row.
 */
#region

using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;

using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Data;
using Minevan.Core.App;
using Minevan.Rentalin.Client.UI.Forms;
using System.Drawing;
using Minevan.Rentalin.Common.Tools;
using Minevan.Core.Actions;
using Minevan.Rentalin.Client.Data;

#endregion

namespace Minevan.Rentalin.Client.UI.Controls
{
	public class SgClModelDataGrid : DxDataGrid
	{
		protected bool mFullRowSelection;

	public bool FullRowSelection
	{
		get
		{
			return mFullRowSelection;
		}

		set
		{
			mFullRowSelection = value;
		}
	}

	public SgClModelDataGrid(DxForm aContainerForm) :
			base(aContainerForm)
		{
			// Set before Initialize and the MouseUp subscription, so full-row selection is on from
			// the first click.
			mFullRowSelection = true;

			Initialize();

			MouseUp += MouseUpEvent;
		}

		protected virtual void Initialize()
		{
			Width = 300;
			Height = 200;

			// Columns
			AddColumn("Image", typeof(Image), 20);
			AddColumn("Id", typeof(int),35);
			AddColumn("Nombre", typeof(string),280);
			// Given a width of 0, unlike the other columns.
			AddColumn("Fecha creacion", typeof(DateTime), 0);
			AddColumn("Creado por", typeof(string),100);
		}

		public virtual void Populate(ICollection aModelCollection)
		{
			foreach(SgModel lModel in aModelCollection)
			{
				// The creator is looked up by CreationUserID for every row, through the main
				// model's user manager.
				SgUserModel lUserModel =
					(SgUserModel) SgMainModel.MainModel.UserModelManager.GetModelByID(lModel.CreationUserID);

				string lUserName = lUserModel.Name;
				// The separate creation date and time fields are combined into one DateTime for
				// the date column.
				DateTime lCreationDateTime = SgDateTimeTools.ToDateTime(lModel.CreationDate, lModel.CreationTime);

				Image lImage;

				lImage = GetModelImage(lModel);

				// The model itself is passed as the row data, which the context menu and
				// double-click code cast back to SgModel.
				AddRow(lModel, new object[] { lImage, lModel.ID, lModel.Name, lCreationDateTime, lUserName });
			}

			// Apply runs once, after all rows of the collection are added.
			Apply();
		}

		protected SgClApplication Application
		{
			get
			{
				return SgClApplication.Application;
			}
		}

		protected Image GetModelImage(SgModel aModel)
		{
			// A new resource manager is created for each row.
			DxResourceManager lResources = new DxResourceManager(typeof(SgClMainForm));
			string lResourceName = "ChartView16";

			lResourceName = SgClModelUITools.ModelUITools.GetModelSmallImageResourceName(aModel);
            
			return lResources.GetImage(lResourceName);
		}
        
		protected override DxContextMenu GetContextMenu()
		{
			ArrayList lSelectedData = GetSelectedData();
			// With nothing selected, the base menu is used; otherwise only the first selected
			// model decides the menu.
			if (lSelectedData == null || lSelectedData.Count == 0)
				return base.GetContextMenu();

			return SgClModelUITools.ModelUITools.GetContextMenuForModel(this.ContainerForm, (SgModel) lSelectedData[0]);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			ArrayList lSelectedData = GetSelectedData();
			// Action is assigned before base.OnDoubleClick runs; with no selection it keeps its
			// previous value.
			if (lSelectedData != null && lSelectedData.Count > 0)
				Action = SgClModelUITools.ModelUITools.GetModelDefaultAction((SgModel) lSelectedData[0]);

			base.OnDoubleClick(e);
		}

		protected SgClMainModel MainModel
		{
			get
			{
				return (SgClMainModel) SgClApplication.Application.MainModel;
			}
		}

		private void MouseUpEvent(object sender, MouseEventArgs e)
		{
			if (!FullRowSelection)
				return;
				
			DataGrid.HitTestInfo lHitPoint = HitTest(e.X, e.Y);

			// Only hits on a cell select the row; clicks on headers or empty space are ignored.
			if (lHitPoint.Type == HitTestType.Cell)
				Select(lHitPoint.Row);
		}
	}
}
