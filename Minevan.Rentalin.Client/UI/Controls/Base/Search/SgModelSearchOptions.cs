/*
 * Builds the model search UI: a descriptor supplies the option tab pages, gathers search
 * parameters from them, and turns search results into a result panel that shows the found models
 * in a grid. GetSearchOptionsTabPages must run before GetSearchParameters, because only the first
 * creates the page list that the second iterates. Each tab page turns its combo box selections
 * into fields and enum values on the shared parameters object. The result panel resolves the ids
 * in the results through the model manager and appends the models to its grid.
 */
using System;
using System.Windows.Forms;
using System.Collections;

using Minevan.Core;
using Minevan.Core.App;
using Minevan.Rentalin.Common;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Core.Data;
using Minevan.Rentalin.Client.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Controls.Base.Search
{
/// <summary>
/// Base for per-model search descriptors, holding the model manager, name, search item type and
/// model type that subclasses use to build pages, parameters and result panels.
/// </summary>
public abstract class SgModelSearchUIDescriptor
{
	protected SgClModelManager mModelManager;
	protected SgSearchItemType mSearchItemType;
	protected string mName;
	protected bool mNeedsOfflineSearch;
	protected string mModelType;

	public SgModelSearchUIDescriptor(SgClModelManager aModelManager, string aModelName,
		SgSearchItemType aSearchItemType, string aModelType)
	{
		mName = aModelName;
		mSearchItemType = aSearchItemType;
		mModelManager = aModelManager;
		mModelType = aModelType;
		// The constructor always starts this at false, and no code in this class changes it.
		mNeedsOfflineSearch = false;
	}

	public string ModelType
	{
		get
		{
			return mModelType;
		}
	}

	public string ModelName
	{
		get
		{
			return mName;
		}
	}

	public SgClModelManager ModelManager
	{
		get
		{
			return mModelManager;
		}
	}

	public bool NeedsOfflineSearch
	{
		get
		{
			return mNeedsOfflineSearch;
		}
	}

	public SgSearchItemType SearchItemType
	{
		get
		{
			return mSearchItemType;
		}
	}

	public abstract ArrayList GetSearchOptionsTabPages(DxIDETabControl aTabControl);
	public abstract IDxControl GetAdvancedSearchOptionsControl(DxForm aContainerForm);
	public abstract SgSearchParameters GetSearchParameters();
	public abstract void AddSearchParameters(SgSearchParameters aParameters);


	/// <summary>
	/// Receives the parameters that were searched with and the results, and returns the control
	/// that displays them.
	/// </summary>
	public abstract SgClSearchResultControl ProcessSearchResults(DxForm aContainerForm, SgSearchParameters aParameters,
		SgSearchResults aResults);

	/// <summary>
	/// A reference cast, so it throws InvalidCastException if the application's main model is not
	/// an SgClMainModel.
	/// </summary>
	protected SgClMainModel MainModel
	{
		get
		{
			return (SgClMainModel) App.SgClApplication.Application.MainModel;
		}
	}
}

/// <summary>
/// Standard descriptor: a single tab page titled with the model name, no advanced options control,
/// and a grid panel for results.
/// </summary>
public class SgModelStandardSearchUIDescriptor : SgModelSearchUIDescriptor
{
	protected ArrayList mSearchTabPages;

	public SgModelStandardSearchUIDescriptor(SgClModelManager aModelManager, string aModelName,
		SgSearchItemType aSearchItemType, string aModelType) : 
		base(aModelManager, aModelName, aSearchItemType, aModelType) {}

	public override ArrayList GetSearchOptionsTabPages(DxIDETabControl aTabControl)
	{
		// Each call replaces the list, so GetSearchParameters reads only the page created by the
		// latest call.
		mSearchTabPages = new ArrayList();

		mSearchTabPages.Add(new SgModelSearchTabPage(this, mName, aTabControl));

		return mSearchTabPages;
	}

	public override SgSearchParameters GetSearchParameters()
	{
		SgSearchParameters lSearchParameters;

		// Parameters start from the current session's user ID; each page then writes its own
		// fields, so on shared fields a later page overwrites an earlier one.
		lSearchParameters = new SgSearchParameters(SgClApplication.Application.SessionModel.UserID);
		lSearchParameters.SearchItemType = SearchItemType;

		foreach (DxAbstractModelSearchTabPage lSearchTabPage in mSearchTabPages)
			lSearchTabPage.AddParameters(lSearchParameters);
	
		return lSearchParameters;
	}

	public override SgClSearchResultControl ProcessSearchResults(DxForm aContainerForm, SgSearchParameters aParameters,
		SgSearchResults aResults)
	{
		SgModelSearchResultPanel lResultPanel;
        
		// The panel gets this descriptor's model manager so that the ids in the results resolve to
		// models of the same kind.
		lResultPanel = new SgModelSearchResultPanel(aContainerForm, mModelManager);
		lResultPanel.PopulateSearchResults(aResults);

		return lResultPanel;
	}

	public override IDxControl GetAdvancedSearchOptionsControl(DxForm aContainerForm)
	{
		// Returning null means there is no advanced options control for this descriptor.
		return null;
	}

    /// <summary>
    /// Adds nothing, because all standard parameters come from the tab pages in
    /// GetSearchParameters.
    /// </summary>
    public override void AddSearchParameters(SgSearchParameters aParameters)
    {
    }
}

public class SgModelSearchResultPanel : SgClSearchResultControl
{
	protected SgClModelDataGrid mGrid;
	/// <summary>
	/// Holds the results' TotalResultsCount, not the number of rows added to the grid.
	/// </summary>
	protected int mResultsCount;
	protected SgClModelManager mModelManager;

	public SgModelSearchResultPanel(DxForm aContainerForm, SgClModelManager aModelManager) : base(aContainerForm)
	{
		mModelManager = aModelManager;

		Initialize();
	}

	/// <summary>
	/// Called from the base-chained constructor, so an override runs before the body of a derived
	/// class constructor.
	/// </summary>
	protected virtual void Initialize()
	{
		this.Dock = DockStyle.Fill;

		mGrid = new SgClModelDataGrid(ContainerForm);
		// Only an initial size, because the fill docking on the next line sizes the grid to the
		// panel.
		mGrid.Size = new System.Drawing.Size(300, 200);
		mGrid.Dock = DockStyle.Fill;

		this.Controls.Add(mGrid);
		mGrid.BringToFront();
	}

	public override void PopulateSearchResults(SgSearchResults aSearchResults)
	{
		// A null result set leaves both the grid and the stored count unchanged.
		if (aSearchResults == null)
			return;

		mResultsCount = aSearchResults.TotalResultsCount;

		// For each model type key, that type's ids are turned into models and appended to the
		// grid; the grid is not cleared first, and Populate applies once per key.
		foreach(string lModelTypeName in aSearchResults.GetModelTypeKeys())
		{
			IList lModelList;

			lModelList = mModelManager.GetModels(aSearchResults.GetModelIdsByModelKey(lModelTypeName));

			mGrid.Populate(lModelList);
		}
	}

	public SgClModelManager ModelManager
	{
		get
		{
			return mModelManager;
		}
	}

	public override string ResultsDescritpion
	{
		get
		{
			// For example, a total of 12 gives "12 items encontrados".
			return string.Format("{0} items encontrados", mResultsCount);
		}
	}
}

/// <summary>
/// Option page for the standard search: search scope, creating user, and a time filter made of an
/// event kind plus a range.
/// </summary>
public class SgModelSearchTabPage :   DxAbstractModelSearchTabPage
{
	protected SgModelSearchUIDescriptor mSearchUIDescriptor;
   	protected DxPanel mDefaultOptionsPanel;
	protected DxLabel mSearchWordsLabel;
	protected DxTextBox mSearchWordsTextBox;
	protected DxLabel mSearchInLabel;
	protected DxComboBox mSearchInComboBox;

	protected DxLabel mUserLabel;
	protected DxComboBox mUserComboBox;

	protected DxLabel mTimeLabel;
	protected DxComboBox mTimeComboBox;
	protected DxComboBox mTimeKindComboBox;

    public SgModelSearchTabPage(SgModelSearchUIDescriptor aSearchUIDescriptor, string aTitle,
            DxIDETabControl aTabControl)
        : base(aTabControl)
    {
        mSearchUIDescriptor = aSearchUIDescriptor;
        this.Title = aTitle;

        InitControl();
    }

	/// <summary>
	/// Rows are laid out top to bottom, with labels at x 8 and combos at x 115; each label sits 12
	/// px below the previous combo, and each combo sits 2 px above its label so their text lines
	/// up.
	/// </summary>
	protected virtual void InitControl()
	{
		this.Height = 130;
		this.Dock = DockStyle.Fill;

		mDefaultOptionsPanel = new DxPanel(ContainerForm);
		mDefaultOptionsPanel.Dock = DockStyle.Fill;

        // label
        mSearchInLabel = new DxLabel(ContainerForm);
        mSearchInLabel.AutoSize = true;
        mSearchInLabel.Left = 8;
        mSearchInLabel.Top = 12;
        mSearchInLabel.Text = "Buscar en:";
        mDefaultOptionsPanel.Controls.Add(mSearchInLabel);

        // combo box
        mSearchInComboBox = new DxComboBox(ContainerForm);
        mSearchInComboBox.Left = 115; 
        mSearchInComboBox.Width = 330;
        mSearchInComboBox.Top = mSearchInLabel.Top - 2;
        mSearchInComboBox.Items.Add("Nombre");
        mSearchInComboBox.Items.Add("Nombre y descripción");
        mSearchInComboBox.Items.Add("Nombre, descripción y carpeta");
        // Index 1 is "Nombre y descripción", the initial scope.
        mSearchInComboBox.SelectedIndex = 1;
        mDefaultOptionsPanel.Controls.Add(mSearchInComboBox);

        // label
        mUserLabel = new DxLabel(ContainerForm);
        mUserLabel.AutoSize = true;
        mUserLabel.Left = 8;
        mUserLabel.Top = mSearchInComboBox.Top + mSearchInComboBox.Height + 12;
        mUserLabel.Text = "Creado por:";
        mDefaultOptionsPanel.Controls.Add(mUserLabel);

        // combo box
        mUserComboBox = new DxComboBox(ContainerForm);
        mUserComboBox.Left = 115;
        mUserComboBox.Width = 330;
        mUserComboBox.Top = mUserLabel.Top - 2;
        mDefaultOptionsPanel.Controls.Add(mUserComboBox);

        // Must run after mUserComboBox exists, since it fills and selects items in it.
        PopulateUsers();

        // label
        mTimeLabel = new DxLabel(ContainerForm);
        mTimeLabel.Left = 8;
        mTimeLabel.Top = mUserComboBox.Top + mUserComboBox.Height + 12;
        mTimeLabel.Text = "Tiempo:";
        mDefaultOptionsPanel.Controls.Add(mTimeLabel);

        // combo box
        mTimeKindComboBox = new DxComboBox(ContainerForm);
        mTimeKindComboBox.Left = 115;
        mTimeKindComboBox.Width = 100;
        mTimeKindComboBox.Top = mTimeLabel.Top - 2;
        mTimeKindComboBox.Items.Add("Ignorar");
        mTimeKindComboBox.Items.Add("Creación");
        mTimeKindComboBox.Items.Add("Modificación");
        mTimeKindComboBox.SelectedIndex = 0;
        // The handler keeps the range combo disabled and at "Cualquier tiempo" while the kind is
        // "Ignorar".
        mTimeKindComboBox.SelectedIndexChanged += new EventHandler(ProcesTimeKindComboBox_SelectedIndexChanged);
        mDefaultOptionsPanel.Controls.Add(mTimeKindComboBox);

        // combo box
        mTimeComboBox = new DxComboBox(ContainerForm);
        // Placed 10 px right of the kind combo: 115 + 100 + 10 = 225.
        mTimeComboBox.Left = mTimeKindComboBox.Left + mTimeKindComboBox.Width + 10;
        mTimeComboBox.Top = mTimeKindComboBox.Top;
        // Starts disabled because the kind starts at "Ignorar".
        mTimeComboBox.Enabled = false;
        mTimeComboBox.Items.Add("Cualquier tiempo");
        mTimeComboBox.Items.Add("Hoy");
        mTimeComboBox.Items.Add("Ayer");
        mTimeComboBox.Items.Add("Los ultimos 7 dias");
        mTimeComboBox.Items.Add("Este mes");
        mTimeComboBox.Items.Add("El mes pasado");
        mTimeComboBox.SelectedIndex = 0;
        mTimeComboBox.Width = 220;
        mDefaultOptionsPanel.Controls.Add(mTimeComboBox);

        this.Controls.Add(mDefaultOptionsPanel);
	}

	/// <summary>
	/// Selections are mapped by their exact display text, so any item text changed in InitControl
	/// must be changed in these cases too, or the selection falls to the default branch.
	/// </summary>
	public override void AddParameters(DxSearchParameters aSearchParameters)
	{
		// palabras, en que campos, etc
        aSearchParameters.SearchWords = "";

        // The scope is sent as the displayed text itself, not as an index or enum.
        aSearchParameters.SearchCriteria = (string)mSearchInComboBox.SelectedItem;

        // usuario de creacion/modificacion/ignore
        SgUserModel lUserModel;
        lUserModel = (SgUserModel)mUserComboBox.SelectedItem;        
        // When "Ignorar" is selected, this sends the placeholder user's ID, 0.
        aSearchParameters.UserId = lUserModel.ID;

        // tiempo de creacion/modificacion/ignore
        switch ((string)mTimeKindComboBox.SelectedItem)
        {
            case "Creación":
                aSearchParameters.UpdateType = DxSearchParameters.DxSearchItemUpdateType.Creation;
                break;
            case "Modificación":
                aSearchParameters.UpdateType = DxSearchParameters.DxSearchItemUpdateType.LastUpdate;
                break;
            default:
                aSearchParameters.UpdateType = DxSearchParameters.DxSearchItemUpdateType.Ignore;
                break;
        }

        // opciones de tiempo
        switch ((string)mTimeComboBox.SelectedItem)
        {
            case "Hoy":
                aSearchParameters.UpdateTimeOptions = DxSearchParameters.DxSearchItemUpdateTimeOptions.Today;
                break;
            case "Ayer":
                aSearchParameters.UpdateTimeOptions = DxSearchParameters.DxSearchItemUpdateTimeOptions.Yesterday;
                break;
            case "Los ultimos 7 dias":
                aSearchParameters.UpdateTimeOptions = DxSearchParameters.DxSearchItemUpdateTimeOptions.Last7Days;
                break;
            case "Este mes":
                aSearchParameters.UpdateTimeOptions = DxSearchParameters.DxSearchItemUpdateTimeOptions.ThisMonth;
                break;
            case "El mes pasado":
                aSearchParameters.UpdateTimeOptions = DxSearchParameters.DxSearchItemUpdateTimeOptions.LastMonth;
                break;
            default:
                aSearchParameters.UpdateTimeOptions = DxSearchParameters.DxSearchItemUpdateTimeOptions.AnyTime;
                break;
        }
	}

    /// <summary>
    /// Puts a placeholder user with ID 0 and the name "Ignorar" first, then adds real users, and
    /// selects the placeholder.
    /// </summary>
    protected void PopulateUsers()
    {
        SgUserModel lIgnoreUser = new SgUserModel(0);

        lIgnoreUser.FirstName = "Ignorar";
        lIgnoreUser.LastName = "";
        lIgnoreUser.UserRoleID = 1;
        lIgnoreUser.Password = "";
        lIgnoreUser.UserState = SgUserState.ACTIVE;

        mUserComboBox.Items.Add(lIgnoreUser);

        IList lUsers = MainModel.UserModelManager.GetModels();

        foreach (SgUserModel lUser in lUsers)
        {
            // Only INACTIVE users are left out; users in any other state are listed.
            if (lUser.UserState != SgUserState.INACTIVE)
                mUserComboBox.Items.Add(lUser);
        }

        mUserComboBox.SelectedIndex = 0;
    }

    /// <summary>
    /// Returns the scope, kind and user combos to their first items; when the kind index changes,
    /// its handler also resets and disables the range combo.
    /// </summary>
    public override void Reset()
    {
        mSearchInComboBox.SelectedIndex = 0;
        mTimeKindComboBox.SelectedIndex = 0;
        mUserComboBox.SelectedIndex = 0;
    }

    /// <summary>
    /// Casts to SgMainModel, unlike the descriptor's MainModel, which casts to SgClMainModel.
    /// </summary>
    protected SgMainModel MainModel
    {
        get
        {
            return (SgMainModel) SgClApplication.Application.MainModel;
        }
    }

    private void ProcesTimeKindComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Index 0 is "Ignorar": the range is reset to "Cualquier tiempo" and locked; any other
        // kind enables it.
        if (mTimeKindComboBox.SelectedIndex == 0)
        {
            mTimeComboBox.SelectedIndex = 0;
            mTimeComboBox.Enabled = false;
        }
        else
            mTimeComboBox.Enabled = true;
    }

    #region Load/Save

    /// <summary>
    /// Nothing is saved or loaded; the settings manager is not used.
    /// </summary>
    public override void SaveParameters(DxSettingsManager aSettingsManager)
    {
    }

    public override void LoadParameters(DxSettingsManager aSettingsManager)
    {
    }

    #endregion
}
}
