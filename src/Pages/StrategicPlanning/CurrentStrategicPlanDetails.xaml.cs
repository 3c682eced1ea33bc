/*
 * Shows one node of a strategic plan hierarchy (plan, theme, aim, category or goal) as a header of
 * summary figures, with its child items listed below. BindData looks at ParentItem's type and
 * starts one web-service request. The matching Handle… callback turns the JSON response into
 * StrategicPlanItemDetail rows for the list. Tapping a row that is not a project opens a new
 * instance of this page with that row as its parent, so the user can drill down level by level.
 * The page is created busy and disabled, and the response handlers turn it back on.
 */
using Syncfusion.SfGauge.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using calronor.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace calronor.Pages.StrategicPlanning
{
    public partial class CurrentStrategicPlanDetails : ContentPage
    {
        /// <summary>
        /// The node whose details fill the header and whose children fill the list. It must be set
        /// before BindData runs, because BindData switches on its ItemType straight away.
        /// </summary>
        public StrategicPlanItemDetail ParentItem { get; set; }
        /// <summary>
        /// Read only by the plan-details handler, so it matters only when ParentItem is a Plan.
        /// Pages opened by tapping a row leave it at its default value.
        /// </summary>
        public StrategicPlanDisplayTypeEnum CurrentDisplayType { get; set; }
        /// <summary>
        /// These header views are created in code by InitializeUI, not declared in XAML, so they
        /// are null until the constructor has run.
        /// </summary>
        Image imgParentItemProgress;
        Label lblParentItemActualProgress;
        Image imgParentItemToProgress;
        Label lblParentItemPlannedProgress;
        Image imgParentItemRiskScore;
        Label lblParentItemRiskScore;
        Image imgParentItemBudget;
        Label lblParentItemSpentBudget;
        Image imgParentItemToBudget;
        Label lblParentItemTotalBudget;
        Image imgParentItemKPIScore;
        Label lblParentItemKPIScore;
        public CurrentStrategicPlanDetails()
        {
            // InitializeComponent must come first, because it creates listView,
            // grdParentItemDetails and the name labels that the next lines and InitializeUI use.
            InitializeComponent();
            // The page stays busy and disabled until a response handler ends the loading, so the
            // user cannot tap rows before data arrives.
            IsBusy = true;
            IsEnabled = false;
            listView.ItemTapped += ListView_ItemTapped;
            InitializeUI();
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = ((ListView)sender).SelectedItem as StrategicPlanItemDetail;
            // a project has no child items to show
            if (item != null && item.ItemType != StrategicPlanItemTypeEnum.Project)
            {
                // The child page gets its own ParentItem and starts its request before it is
                // pushed. Its busy state therefore covers the wait once it appears.
                var planItemDetail = new CurrentStrategicPlanDetails();
                planItemDetail.ParentItem = item;
                planItemDetail.BindData();
                App.Navigation.PushAsync(planItemDetail);
                // Only rows that opened a page are deselected here, and project rows stay
                // selected.
                listView.SelectedItem = null;
            }
        }

        /// <summary>
        /// Fills the header from ParentItem, which is already in memory, so no request is needed. A
        /// Plan gets its header from HandleGetStrategicPlanDetailsResponse instead.
        /// </summary>
        private void BindParentItem()
        {
            if (ParentItem != null)
            {
                // Scores and progress are rounded to two places before display, for example 45.678
                // shows as 45.68. Budgets use the shared zero-decimal number format.
                lblParentItemActualProgress.Text = (StrategicPlanItemCustomCell.DefaultText(Math.Round(ParentItem.ActualProgress, 2).ToString()));
                lblParentItemPlannedProgress.Text = (StrategicPlanItemCustomCell.DefaultText(Math.Round(ParentItem.PlannedProgress, 2).ToString()));
                lblParentItemSpentBudget.Text = (StrategicPlanItemCustomCell.DefaultText(ParentItem.SpentBudget.ToString(Constants.NumberWithZeroDecimalsFormat)));
                lblParentItemTotalBudget.Text = (StrategicPlanItemCustomCell.DefaultText(ParentItem.TotalBudget.ToString(Constants.NumberWithZeroDecimalsFormat)));
                lblParentItemRiskScore.Text = (StrategicPlanItemCustomCell.DefaultText(Math.Round(ParentItem.RiskScore, 2).ToString()));
                lblParentItemKPIScore.Text = (StrategicPlanItemCustomCell.DefaultText(Math.Round(ParentItem.KPIScore, 2).ToString()));
                // Sets the header title to the item's kind and name, and the list caption to the
                // kind of children the list will hold. Plan and Project fall to default and leave
                // both labels unchanged.
                switch (ParentItem.ItemType)
                {
                    case StrategicPlanItemTypeEnum.Theme:
                        lblChildItemName.Text = calronor.Resx.AppResources.Aims;
                        lblParentItemName.Text = calronor.Resx.AppResources.Theme + " : " + ParentItem.ItemName;
                        break;
                    case StrategicPlanItemTypeEnum.Aim:
                        lblChildItemName.Text = calronor.Resx.AppResources.goals;
                        lblParentItemName.Text = calronor.Resx.AppResources.Aim + " : " + ParentItem.ItemName;
                        break;
                    case StrategicPlanItemTypeEnum.Goal:
                        lblParentItemName.Text = calronor.Resx.AppResources.Goal + " : " + ParentItem.ItemName;
                        lblChildItemName.Text = calronor.Resx.AppResources.projects;
                        break;
                    case StrategicPlanItemTypeEnum.Category:
                        lblParentItemName.Text = calronor.Resx.AppResources.GoalsCategory + " : " + ParentItem.ItemName;
                        lblChildItemName.Text = calronor.Resx.AppResources.goals;
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Picks the request that loads ParentItem's children. Theme loads the level instances
        /// under that theme, Aim loads goals filtered by level instance, Category loads goals
        /// filtered by category, Goal loads projects, and Plan loads the plan summary for the
        /// current year. ItemID is stored as the string form of an int by the handlers below, so
        /// int.Parse reverses that, and a non-numeric ID would throw FormatException. For Project
        /// or any other type no request starts.
        /// </summary>
        public void BindData()
        {
            switch (ParentItem.ItemType)
            {
                case StrategicPlanItemTypeEnum.Plan:
                    // The plan is looked up by the device's current calendar year, so the page
                    // always shows this year's plan.
                    GetStrategicPlan(DateTime.Now.Year);
                    break;
                case StrategicPlanItemTypeEnum.Theme:
                    BindParentItem();
                    GetStrategicPlanLevelInstances(ParentItem.SWOTAnalysisID, int.Parse(ParentItem.ItemID));
                    break;
                case StrategicPlanItemTypeEnum.Aim:
                    BindParentItem();
                    GetStrategicGoals(ParentItem.SWOTAnalysisID, null, int.Parse(ParentItem.ItemID));
                    break;
                case StrategicPlanItemTypeEnum.Goal:
                    BindParentItem();
                    GetStrategicProjects(int.Parse(ParentItem.ItemID));
                    break;
                case StrategicPlanItemTypeEnum.Category:
                    BindParentItem();
                    GetStrategicGoals(ParentItem.SWOTAnalysisID, int.Parse(ParentItem.ItemID));
                    break;
                default:
                    break;
            }
        }
       
        private void GetStrategicPlan(int planYear)
        {
            Webservices.GetStrategicPlanDetails(planYear, HandleGetStrategicPlanDetailsResponse);
        }

        /// <summary>
        /// On success, fills the header from the plan summary and then requests the first level of
        /// children. On failure, or if the response parses to null, it skips straight to ending the
        /// loading.
        /// </summary>
        private void HandleGetStrategicPlanDetailsResponse(bool isSuccess, bool isCachedData, string response)
        {
            if (isSuccess)
            {
                var parentData = AppUtils.fromJson<EStrategicPlanSummary>(response);
                if (parentData != null)
                {
                    lblParentItemActualProgress.Text = (StrategicPlanItemCustomCell.DefaultText(Math.Round(parentData.ActualProgress, 2).ToString()));
                    lblParentItemPlannedProgress.Text = (StrategicPlanItemCustomCell.DefaultText(Math.Round(parentData.PlannedProgress, 2).ToString()));
                    lblParentItemSpentBudget.Text = (StrategicPlanItemCustomCell.DefaultText(parentData.SpentBudget.ToString(Constants.NumberWithZeroDecimalsFormat)));
                    // The plan summary's ApprovedBudget is shown as the total, the same way the
                    // child handlers map ApprovedBudget to TotalBudget.
                    lblParentItemTotalBudget.Text = (StrategicPlanItemCustomCell.DefaultText(parentData.ApprovedBudget.ToString(Constants.NumberWithZeroDecimalsFormat)));
                    lblParentItemRiskScore.Text = (StrategicPlanItemCustomCell.DefaultText(Math.Round(parentData.RiskScore, 2).ToString()));
                    lblParentItemKPIScore.Text = (StrategicPlanItemCustomCell.DefaultText(Math.Round(parentData.KPIScore, 2).ToString()));
                    lblParentItemName.Text = calronor.Resx.AppResources.strategic_plan + " : " + parentData.Name;

                    // A positive LevelConfiguration means the plan is built from levels. Levels
                    // view then lists the top-level instances (no parent id), which become themes.
                    // With no levels configured, Levels view lists the plan's goals directly. BSC
                    // view lists goal categories in both cases.
                    if (parentData.LevelConfiguration > 0)
                    {
                        if (CurrentDisplayType == StrategicPlanDisplayTypeEnum.Levels)
                        {
                            GetStrategicPlanLevelInstances(parentData.SWOTAnalysisID);
                            lblChildItemName.Text = calronor.Resx.AppResources.Themes;
                        }
                        else if (CurrentDisplayType == StrategicPlanDisplayTypeEnum.BSC)
                        {
                            GetStrategicGoalCategories(parentData.SWOTAnalysisID);
                            lblChildItemName.Text = calronor.Resx.AppResources.categories;
                        }
                    }
                    else
                    {
                        if (CurrentDisplayType == StrategicPlanDisplayTypeEnum.Levels)
                        {
                            GetStrategicGoals(parentData.SWOTAnalysisID);
                            lblChildItemName.Text = calronor.Resx.AppResources.goals;
                        }
                        else if (CurrentDisplayType == StrategicPlanDisplayTypeEnum.BSC)
                        {
                            GetStrategicGoalCategories(parentData.SWOTAnalysisID);
                            lblChildItemName.Text = calronor.Resx.AppResources.categories;
                        }
                    }
                    // the child items' answer ends the loading
                    return;
                }
            }
            // Reached on failure or unparsable data, because in that case no child request has
            // been started to end the loading.
            IsEnabled = true;
            IsBusy = false;
        }

        /// <summary>
        /// goalCategoryId and levelInstanceId are optional filters. The plan shows all goals, a
        /// Category passes only the category id, and an Aim passes only the level instance id as a
        /// named argument.
        /// </summary>
        private void GetStrategicGoals(int strategicPlanID, int? goalCategoryId = null, int? levelInstanceId = null)
        {
            Webservices.GetStrategicGoalsDetails(strategicPlanID, goalCategoryId, levelInstanceId, HandleGetStrategicGoalsDetailsResponse);
        }

        /// <summary>
        /// Turns the goal list into rows typed Goal, so tapping one reaches the Goal case of
        /// BindData and loads its projects. ItemID holds SWOTAnalysisGoalId as text for that later
        /// int.Parse.
        /// </summary>
        private void HandleGetStrategicGoalsDetailsResponse(bool isSuccess, bool isCachedData, string response)
        {
            if (isSuccess)
            {
                var data = AppUtils.fromJson<List<EStrategicPlanGoalSummary>>(response);
                var datas = new ObservableCollection<StrategicPlanItemDetail>();
                foreach (var item in data)
                {
                    datas.Add(new StrategicPlanItemDetail()
                    {
                        ActualProgress = item.ActualProgress,
                        PlannedProgress = item.PlannedProgress,
                        KPIScore = item.KPIScore,
                        RiskScore = item.RiskScore,
                        SpentBudget = item.SpentBudget,
                        TotalBudget = item.ApprovedBudget,
                        ItemName = item.Name,
                        ItemID = item.SWOTAnalysisGoalId.ToString(),
                        SWOTAnalysisID = item.SWOTAnalysisId,
                        ItemType = StrategicPlanItemTypeEnum.Goal,
                    });
                }
                listView.ItemsSource = datas;
                // Each row is drawn by StrategicPlanItemCustomCell, the same cell type used by
                // every handler in this page.
                listView.ItemTemplate = new DataTemplate(() => { return new StrategicPlanItemCustomCell(); });
            }
            // The page is re-enabled on both success and failure, so a failed request leaves an
            // empty but usable page.
            IsEnabled = true;
            IsBusy = false;
        }

        private void GetStrategicGoalCategories(int strategicPlanID)
        {
            Webservices.GetStrategicGoalCategoryDetails(strategicPlanID, HandleGetStrategicGoalCategoriesDetailsResponse);
        }

        /// <summary>
        /// Builds Category rows from the category list. The name comes from NameAr or NameEn
        /// depending on DataManager.IsArabic, and ItemID carries SWOTAnalysisGoalCategoryId for the
        /// later goal lookup by category.
        /// </summary>
        private void HandleGetStrategicGoalCategoriesDetailsResponse(bool isSuccess, bool isCachedData, string response)
        {
            if (isSuccess)
            {
                var data = AppUtils.fromJson<List<EStrategicPlanCategorySummary>>(response);
                var datas = new ObservableCollection<StrategicPlanItemDetail>();
                foreach (var item in data)
                {
                    datas.Add(new StrategicPlanItemDetail()
                    {
                        ActualProgress = item.ActualProgress,
                        PlannedProgress = item.PlannedProgress,
                        KPIScore = item.KPIScore,
                        RiskScore = item.RiskScore,
                        SpentBudget = item.SpentBudget,
                        TotalBudget = item.ApprovedBudget,
                        ItemName = DataManager.IsArabic ? item.NameAr : item.NameEn,
                        ItemID = item.SWOTAnalysisGoalCategoryId.ToString(),
                        SWOTAnalysisID = item.SWOTAnalysisId,
                        ItemType = StrategicPlanItemTypeEnum.Category,
                    });
                }
                listView.ItemsSource = datas;
                listView.ItemTemplate = new DataTemplate(() => { return new StrategicPlanItemCustomCell(); });
            }
            IsEnabled = true;
            IsBusy = false;
        }

        private void GetStrategicProjects(int goalId)
        {
            Webservices.GetStrategicProjectDetails(goalId, HandleGetStrategicProjectsResponse);
        }
        /// <summary>
        /// Project rows get no KPIScore or SWOTAnalysisID, so those keep their default values.
        /// Their type is Project, so ListView_ItemTapped does not drill into them.
        /// </summary>
        private void HandleGetStrategicProjectsResponse(bool isSuccess, bool isCachedData, string response)
        {
            if (isSuccess)
            {
                var data = AppUtils.fromJson<List<EstrategicPlanProjectSummary>>(response);
                var datas = new ObservableCollection<StrategicPlanItemDetail>();
                foreach (var item in data)
                {
                    datas.Add(new StrategicPlanItemDetail()
                    {
                        ActualProgress = item.ActualProgress,
                        PlannedProgress = item.PlannedProgress,
                        RiskScore = item.RiskScore,
                        SpentBudget = item.SpentBudget,
                        TotalBudget = item.ApprovedBudget,
                        ItemName = DataManager.IsArabic ? item.NameAr : item.NameEn,
                        ItemID = item.ProjectId.ToString(),
                        ItemType = StrategicPlanItemTypeEnum.Project,
                    });
                }
                listView.ItemsSource = datas;
                listView.ItemTemplate = new DataTemplate(() => { return new StrategicPlanItemCustomCell(); });
            }
            IsEnabled = true;
            IsBusy = false;
        }
        /// <summary>
        /// parentLevelInstanceId is null for the plan's top level, and it is a theme's ItemID when
        /// a Theme page lists the level below it.
        /// </summary>
        private void GetStrategicPlanLevelInstances(int strategicPlanID, int? parentLevelInstanceId = null)
        {
            Webservices.GetStrategicLevelInstanceDetails(strategicPlanID, parentLevelInstanceId, HandleGetStrategicPlanLevelInstancesResponse);
        }

        /// <summary>
        /// Each level instance becomes a row. LevelOrder 1 makes it a Theme, whose tap loads the
        /// next level instances. Any other order, such as 2, makes it an Aim, whose tap loads goals
        /// filtered by that instance. ItemID holds SWOTAnalysisLastLevelInstanceID, the id both of
        /// those requests use.
        /// </summary>
        private void HandleGetStrategicPlanLevelInstancesResponse(bool isSuccess, bool isCachedData, string response)
        {
            if (isSuccess)
            {
                var data = AppUtils.fromJson<List<EStrategicPlanLevelInstanceSummary>>(response);
                var datas = new ObservableCollection<StrategicPlanItemDetail>();
                foreach (var item in data)
                {
                    datas.Add(new StrategicPlanItemDetail()
                    {
                        ActualProgress = item.ActualProgress,
                        PlannedProgress = item.PlannedProgress,
                        KPIScore = item.KPIScore,
                        RiskScore = item.RiskScore,
                        SpentBudget = item.SpentBudget,
                        TotalBudget = item.ApprovedBudget,
                        ItemName = item.Name,
                        ItemID = item.SWOTAnalysisLastLevelInstanceID.ToString(),
                        LevelInstanceOrder = item.LevelOrder,
                        SWOTAnalysisID = item.SWOTAnalysisId,
                        ItemType = item.LevelOrder == 1 ? StrategicPlanItemTypeEnum.Theme : StrategicPlanItemTypeEnum.Aim,
                    });
                }
                listView.ItemsSource = datas;
                listView.ItemTemplate = new DataTemplate(() => { return new StrategicPlanItemCustomCell(); });
            }
            IsEnabled = true;
            IsBusy = false;
        }

        /// <summary>
        /// Builds the header's four groups (progress, risk, budget, KPI) in code and places them in
        /// the 2 by 2 grid grdParentItemDetails. The labels must exist before any Bind or Handle
        /// method writes to them, which is why the constructor calls this method.
        /// </summary>
        void InitializeUI()
        {
            var imageList = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.FillAndExpand };
            var imageBudget = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.FillAndExpand };
            var imageScore = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.FillAndExpand };
            var imageKPI = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.FillAndExpand };
            // Main icons are 32 units and the arrows between two figures are 16, so an
            // actual-to-planned pair reads as icon, value, small arrow, value.
            imgParentItemProgress = new Image { WidthRequest = 32, HeightRequest = 32, Aspect = Aspect.AspectFit };
            imgParentItemRiskScore = new Image { WidthRequest = 32, HeightRequest = 32, Aspect = Aspect.AspectFit };
            imgParentItemBudget = new Image { WidthRequest = 32, HeightRequest = 32, Aspect = Aspect.AspectFit };
            imgParentItemKPIScore = new Image { WidthRequest = 32, HeightRequest = 32, Aspect = Aspect.AspectFit };
            imgParentItemToProgress = new Image { WidthRequest = 16, HeightRequest = 16, Aspect = Aspect.AspectFit };
            imgParentItemToBudget = new Image { WidthRequest = 16, HeightRequest = 16, Aspect = Aspect.AspectFit };

            imgParentItemProgress.Source = ImageSource.FromResource("calronor.Resources.Percentage-48.png");
            imgParentItemToProgress.Source = ImageSource.FromResource(calronor.Resx.AppResources.ArrowImage);
            imgParentItemBudget.Source = ImageSource.FromResource("calronor.Resources.Budget.png");
            imgParentItemToBudget.Source = ImageSource.FromResource(calronor.Resx.AppResources.ArrowImage);
            imgParentItemRiskScore.Source = ImageSource.FromResource("calronor.Resources.ic_risks.png");
            imgParentItemKPIScore.Source = ImageSource.FromResource("calronor.Resources.ic_gauge_48.png");
            lblParentItemActualProgress = new Label(); lblParentItemPlannedProgress = new Label();
            lblParentItemRiskScore = new Label();
            lblParentItemSpentBudget = new Label(); lblParentItemTotalBudget = new Label();
            lblParentItemKPIScore = new Label();
            // For Arabic the layout is mirrored for right-to-left reading. Each group's children
            // are added in reverse order, the groups swap grid columns (progress moves from column
            // 0 to column 1), they are pushed to the end of their cells, and the columns are
            // resized to 0.4 and 0.6 star.
            if (DataManager.IsArabic)
            {
                grdParentItemDetails.ColumnDefinitions[0].Width = new GridLength(0.4, GridUnitType.Star);
                grdParentItemDetails.ColumnDefinitions[1].Width = new GridLength(0.6, GridUnitType.Star);
                imageList.Children.Add(lblParentItemPlannedProgress); imageList.Children.Add(imgParentItemToProgress); imageList.Children.Add(lblParentItemActualProgress); imageList.Children.Add(imgParentItemProgress);
                // Grid.Children.Add takes column then row, so (1, 0) is the right-hand cell of the
                // first row.
                grdParentItemDetails.Children.Add(imageList, 1, 0); imageList.HorizontalOptions = LayoutOptions.EndAndExpand;

                imageScore.Children.Add(lblParentItemRiskScore); imageScore.Children.Add(imgParentItemRiskScore);
                grdParentItemDetails.Children.Add(imageScore, 0, 0); imageScore.HorizontalOptions = LayoutOptions.EndAndExpand;

                imageBudget.Children.Add(lblParentItemTotalBudget); imageBudget.Children.Add(imgParentItemToBudget); imageBudget.Children.Add(lblParentItemSpentBudget); imageBudget.Children.Add(imgParentItemBudget);
                grdParentItemDetails.Children.Add(imageBudget, 1, 1); imageBudget.HorizontalOptions = LayoutOptions.EndAndExpand;

                imageKPI.Children.Add(lblParentItemKPIScore); imageKPI.Children.Add(imgParentItemKPIScore);
                grdParentItemDetails.Children.Add(imageKPI, 0, 1); imageKPI.HorizontalOptions = LayoutOptions.EndAndExpand;
            }
            else
            {
                imageList.Children.Add(imgParentItemProgress); imageList.Children.Add(lblParentItemActualProgress); imageList.Children.Add(imgParentItemToProgress); imageList.Children.Add(lblParentItemPlannedProgress);
                grdParentItemDetails.Children.Add(imageList, 0, 0);

                imageScore.Children.Add(imgParentItemRiskScore); imageScore.Children.Add(lblParentItemRiskScore);
                grdParentItemDetails.Children.Add(imageScore, 1, 0);

                imageBudget.Children.Add(imgParentItemBudget); imageBudget.Children.Add(lblParentItemSpentBudget); imageBudget.Children.Add(imgParentItemToBudget); imageBudget.Children.Add(lblParentItemTotalBudget);
                grdParentItemDetails.Children.Add(imageBudget, 0, 1);


                imageKPI.Children.Add(imgParentItemKPIScore); imageKPI.Children.Add(lblParentItemKPIScore);
                grdParentItemDetails.Children.Add(imageKPI, 1, 1);
            }

            // Only the four 32-unit icons are passed to AdjustImage, and the two arrows keep their
            // set size.
            StrategicPlanItemCustomCell.AdjustImage(imgParentItemProgress);
            StrategicPlanItemCustomCell.AdjustImage(imgParentItemBudget);
            StrategicPlanItemCustomCell.AdjustImage(imgParentItemRiskScore);
            StrategicPlanItemCustomCell.AdjustImage(imgParentItemKPIScore);
            // All header figures share the system's small font size. The title and list caption
            // below use the medium size.
            lblParentItemActualProgress.FontSize = lblParentItemPlannedProgress.FontSize = lblParentItemSpentBudget.FontSize = lblParentItemTotalBudget.FontSize = lblParentItemRiskScore.FontSize = lblParentItemKPIScore.FontSize = AppUtils.GetSystemFontSize(NamedSize.Small);
            lblParentItemName.FontSize = AppUtils.GetSystemFontSize(NamedSize.Medium);
            lblChildItemName.FontSize = AppUtils.GetSystemFontSize(NamedSize.Medium);
        }
    }
}
