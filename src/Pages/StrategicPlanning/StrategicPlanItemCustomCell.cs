/*
 * Builds a list row for one strategic-plan item: a header with a type icon, the item name and two
 * action icons, then a spacer, then a grid of progress, budget, risk and KPI figures. The
 * constructor builds the whole view tree once. When DataManager.IsArabic is set, it mirrors the
 * column order and the child order. OnBindingContextChanged later fills the label fields and the
 * type icon from the bound StrategicPlanItemDetail. The two tap handlers climb from the tapped
 * image up to the cell, read that same bound item, and push either a dashboard page or a
 * child-item page onto App.Navigation.
 */
using System;
using Xamarin.Forms;
using calronor.Pages.StrategicPlanning;
using calronor.Models;

namespace calronor.Pages.StrategicPlanning
{
   
    class StrategicPlanItemCustomCell : ViewCell
    {
        /// <summary>
        /// These labels and images are fields so that OnBindingContextChanged can refill them each
        /// time the cell is bound; every other view is a local that only the constructor touches.
        /// </summary>
        Label itemName = new Label();
        Label lblActualProgress = new Label();
        Label lblPlannedProgress = new Label();
        Label lblSpentBudget = new Label();
        Label lblTotalBudget = new Label();
        Label lblRiskScore = new Label();
        Label lblKPIScore = new Label();
        Image itemImage = new Image();
        Image imgKPI = new Image();
        Image showChildItemsImage = new Image();

        public StrategicPlanItemCustomCell()
        {
            //let's create the parts we will need
            var rootLayout = new StackLayout {Orientation = StackOrientation.Vertical}; // It's a vertical StackLayout
            rootLayout.Padding = 2;

            // Define the row and column definitions

            var topGrid = new Grid();
            topGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Star widths split the header 80/20 between the title and the action icons; for
            // Arabic the narrow column comes first, and the title goes in column 1 and the menu in
            // column 0, so the row reads right to left.
            if (DataManager.IsArabic)
            {
                topGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
                topGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) });
            }
            else
            {
                topGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) });
                topGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            }


            StackLayout topItemLayout = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.FillAndExpand };

            //Top item content
            itemImage.Source = ImageSource.FromResource("calronor.Resources.Percentage-48.png");
            // The source set just above is a placeholder; OnBindingContextChanged replaces it with
            // the icon for the bound item's type.
            itemImage.Aspect = Aspect.AspectFit;
            itemImage.HeightRequest = 32;
            itemImage.WidthRequest = 32;

            // For Arabic the name is pushed to the right end and its text is right-aligned;
            // otherwise it starts at the left and expands rightward.
            itemName.HorizontalOptions = DataManager.IsArabic ? LayoutOptions.EndAndExpand : LayoutOptions.StartAndExpand;
            itemName.FontSize = AppUtils.GetSystemFontSize(NamedSize.Large);
            itemName.FontAttributes = FontAttributes.Bold;
            itemName.VerticalOptions = LayoutOptions.CenterAndExpand;

            if (DataManager.IsArabic)
            {
                itemName.HorizontalTextAlignment = TextAlignment.End;
            }

            // In a horizontal StackLayout the order of adding is the visual order, so Arabic adds
            // the name before the icon to put the icon on the right.
            if (DataManager.IsArabic)
            {
                topItemLayout.Children.Add(itemName);
                topItemLayout.Children.Add(itemImage);
            }
            else
            {
                topItemLayout.Children.Add(itemImage);
                topItemLayout.Children.Add(itemName);
            }

            if (DataManager.IsArabic)
            {
                topGrid.Children.Add(topItemLayout, 1, 0);
            }
            else
            {
                topGrid.Children.Add(topItemLayout, 0, 0);
            }

            StackLayout topMenuLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = DataManager.IsArabic ? LayoutOptions.StartAndExpand :LayoutOptions.EndAndExpand };
            showChildItemsImage.Source = ImageSource.FromResource("calronor.Resources.ic_list_128.png");
            showChildItemsImage.Aspect = Aspect.AspectFit;
            showChildItemsImage.HeightRequest = 32;
            showChildItemsImage.WidthRequest = 32;

            //Menu Options Image
            var showChildItemsTapGesture = new TapGestureRecognizer();
            showChildItemsTapGesture.NumberOfTapsRequired = 1;
            showChildItemsTapGesture.Tapped += ShowChildItemsImageTap_Tapped;
            // The tap handlers expect this image to sit exactly four Parent levels below the cell
            // (image, topMenuLayout, topGrid, rootLayout, cell); wrapping it in another container
            // changes that count.
            showChildItemsImage.GestureRecognizers.Add(showChildItemsTapGesture);

            var showDashboardImage = new Image();
            showDashboardImage.Source = ImageSource.FromResource("calronor.Resources.ic_dashboard.png");
            showDashboardImage.Aspect = Aspect.AspectFit;
            showDashboardImage.HeightRequest = 32;
            showDashboardImage.WidthRequest = 32;

            //Menu Options Image
            var showDashboardTapGesture = new TapGestureRecognizer();
            showDashboardTapGesture.NumberOfTapsRequired = 1;
            showDashboardTapGesture.Tapped += ShowDashboardImageTap_Tapped;
            showDashboardImage.GestureRecognizers.Add(showDashboardTapGesture);

            // Left to right the order is dashboard then child list, and Arabic reverses it, so the
            // child-list icon stays on the outer edge of the row in both directions.
            if (DataManager.IsArabic)
            {
                topMenuLayout.Children.Add(showChildItemsImage);
                topMenuLayout.Children.Add(showDashboardImage);
            }
            else
            {
                topMenuLayout.Children.Add(showDashboardImage);
                topMenuLayout.Children.Add(showChildItemsImage);
            }


            if (DataManager.IsArabic)
            {
                topGrid.Children.Add(topMenuLayout, 0, 0);
            }
            else
            {
                topGrid.Children.Add(topMenuLayout, 1, 0);
            }

            // A transparent, 20-unit-tall spacer that separates the header grid from the figures
            // grid.
            StackLayout spacerStackLayout = new StackLayout();
            spacerStackLayout.BackgroundColor = Color.Transparent;
            spacerStackLayout.HeightRequest = 20;

            //end top item content
            //start bottom stack contents 

            Grid bottomGrid = new Grid();
            bottomGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });


            // The figures grid is split 60/40: the wide column holds progress (row 0) and budget
            // (row 1), and the narrow one holds risk and KPI; Arabic swaps the column widths and
            // the placements. Only row 0 is declared, and the grid adds row 1 implicitly when
            // children are placed there.
            if (DataManager.IsArabic)
            {
                bottomGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.4, GridUnitType.Star) });
                bottomGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.6, GridUnitType.Star) });
            }
            else
            {
                bottomGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.6, GridUnitType.Star) });
                bottomGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.4, GridUnitType.Star) });
            }

            //actual planned progress
            StackLayout actualPlannedProgressStackLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

            Image actualPlannedProgressImage = new Image();
            actualPlannedProgressImage.Source = ImageSource.FromResource("calronor.Resources.Percentage-48.png");
            AdjustImage(actualPlannedProgressImage);
            lblActualProgress.FontSize = AppUtils.GetSystemFontSize(NamedSize.Medium);
            lblActualProgress.VerticalOptions = LayoutOptions.Center;
            

            Image arrowImageForPlanned = new Image();
            arrowImageForPlanned.Source = ImageSource.FromResource(calronor.Resx.AppResources.ArrowImage);

            lblPlannedProgress.FontSize = AppUtils.GetSystemFontSize(NamedSize.Medium);
            lblPlannedProgress.VerticalOptions = LayoutOptions.Center;
            

            // Each figure reads icon, actual value, arrow, planned value from left to right;
            // Arabic adds the same children in reverse and uses EndAndExpand so the group hugs the
            // right edge.
            if (DataManager.IsArabic)
            {
                actualPlannedProgressStackLayout.Children.Add(lblPlannedProgress);
                actualPlannedProgressStackLayout.Children.Add(arrowImageForPlanned);
                actualPlannedProgressStackLayout.Children.Add(lblActualProgress);
                actualPlannedProgressStackLayout.Children.Add(actualPlannedProgressImage);
                actualPlannedProgressStackLayout.HorizontalOptions = LayoutOptions.EndAndExpand;
                bottomGrid.Children.Add(actualPlannedProgressStackLayout, 1, 0);
            }
            else
            {
                actualPlannedProgressStackLayout.Children.Add(actualPlannedProgressImage);
                actualPlannedProgressStackLayout.Children.Add(lblActualProgress);
                actualPlannedProgressStackLayout.Children.Add(arrowImageForPlanned);
                actualPlannedProgressStackLayout.Children.Add(lblPlannedProgress);
                bottomGrid.Children.Add(actualPlannedProgressStackLayout, 0, 0);

            }


            //budget
            StackLayout budgetStackLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

            Image budgetImage = new Image();
            budgetImage.Source = ImageSource.FromResource("calronor.Resources.Budget.png");
            AdjustImage(budgetImage);
            lblSpentBudget.FontSize = AppUtils.GetSystemFontSize(NamedSize.Medium);
            lblSpentBudget.VerticalOptions = LayoutOptions.Center;

            Image arrowImageForBudget = new Image();
            arrowImageForBudget.Source = ImageSource.FromResource(calronor.Resx.AppResources.ArrowImage);

            lblTotalBudget.FontSize = AppUtils.GetSystemFontSize(NamedSize.Medium);
            lblTotalBudget.VerticalOptions = LayoutOptions.Center;
            

            // Same pattern as progress: spent then total, reversed and right-aligned for Arabic,
            // placed in row 1.
            if (DataManager.IsArabic)
            {
                budgetStackLayout.Children.Add(lblTotalBudget);
                budgetStackLayout.Children.Add(arrowImageForBudget);
                budgetStackLayout.Children.Add(lblSpentBudget);
                budgetStackLayout.Children.Add(budgetImage);
                budgetStackLayout.HorizontalOptions = LayoutOptions.EndAndExpand;
                bottomGrid.Children.Add(budgetStackLayout, 1, 1);
            }
            else
            {
                budgetStackLayout.Children.Add(budgetImage);
                budgetStackLayout.Children.Add(lblSpentBudget);
                budgetStackLayout.Children.Add(arrowImageForBudget);
                budgetStackLayout.Children.Add(lblTotalBudget);
                bottomGrid.Children.Add(budgetStackLayout, 0, 1);
            }

            
            //Risk
            StackLayout riskImageWithName = new StackLayout { Orientation = StackOrientation.Horizontal };

            Image imgRisk = new Image();
            imgRisk.Source = ImageSource.FromResource("calronor.Resources.ic_risks.png");
            AdjustImage(imgRisk);

            

            lblRiskScore.FontSize = AppUtils.GetSystemFontSize(NamedSize.Medium);
            lblRiskScore.VerticalOptions = LayoutOptions.Center;
            

            // Risk has only an icon and one score; it sits in row 0 of the narrow column, which is
            // column 0 for Arabic and column 1 otherwise.
            if (DataManager.IsArabic)
            {
                //label
                riskImageWithName.Children.Add(lblRiskScore);
                riskImageWithName.Children.Add(imgRisk);
                riskImageWithName.HorizontalOptions = LayoutOptions.EndAndExpand;
                bottomGrid.Children.Add(riskImageWithName, 0, 0);
            }
            else
            {
                riskImageWithName.Children.Add(imgRisk);
                riskImageWithName.Children.Add(lblRiskScore);
                bottomGrid.Children.Add(riskImageWithName, 1, 0);
            }                        

            //KPI
            StackLayout kpiWithImage = new StackLayout { Orientation = StackOrientation.Horizontal };

            imgKPI.Source = ImageSource.FromResource("calronor.Resources.ic_gauge_48.png");
            AdjustImage(imgKPI);

            lblKPIScore.FontSize = AppUtils.GetSystemFontSize(NamedSize.Medium);
            lblKPIScore.VerticalOptions = LayoutOptions.Center;
            

            // KPI sits under risk in row 1 of the narrow column; OnBindingContextChanged hides it
            // for projects.
            if (DataManager.IsArabic)
            {
                //label
                kpiWithImage.Children.Add(lblKPIScore);
                kpiWithImage.Children.Add(imgKPI);
                kpiWithImage.HorizontalOptions = LayoutOptions.EndAndExpand;
                bottomGrid.Children.Add(kpiWithImage, 0, 1);
            }
            else
            {
                kpiWithImage.Children.Add(imgKPI);
                kpiWithImage.Children.Add(lblKPIScore);               
                bottomGrid.Children.Add(kpiWithImage,1, 1);
            }

            // Add the contents to the root
            rootLayout.Children.Add(topGrid);
            // The order of these three adds is the vertical order: header, spacer, then figures.
            rootLayout.Children.Add(spacerStackLayout);
            rootLayout.Children.Add(bottomGrid);

            // Assigning View makes rootLayout the cell's content, so the rootLayout's parent is
            // this cell, which is the last hop in the tap handlers' Parent chain.
            this.View = rootLayout;
        }

        void ShowDashboardImageTap_Tapped(object sender, EventArgs e)
        {
            // Four Parent hops lead from the image through topMenuLayout, topGrid and rootLayout
            // to this cell, and that cell's BindingContext is the bound item.
            StrategicPlanItemDetail itemDetail = ((Image)sender).Parent.Parent.Parent.Parent.BindingContext as StrategicPlanItemDetail;
            var dashboard = new StrategicItemDashboard360();
            
            // Only categories pass their SWOTAnalysisID, and other types pass 0. ItemID is stored
            // as a string and parsed here, so it must hold an integer or Int32.Parse throws a
            // FormatException.
            if(itemDetail.ItemType == StrategicPlanItemTypeEnum.Category)
                dashboard.LoadDashboard(itemDetail.ItemType, Int32.Parse(itemDetail.ItemID), itemDetail.SWOTAnalysisID);
            else
                dashboard.LoadDashboard(itemDetail.ItemType, Int32.Parse(itemDetail.ItemID),0);
            // PushAsync is not awaited, so the handler returns as soon as the navigation starts.
            App.Navigation.PushAsync(dashboard); 
        }

        void ShowChildItemsImageTap_Tapped(object sender, EventArgs e)
        {
            // Uses the same four-hop Parent chain as the dashboard handler to reach the cell's
            // bound item.
            StrategicPlanItemDetail itemDetail = ((Image)sender).Parent.Parent.Parent.Parent.BindingContext as StrategicPlanItemDetail;
            
            // If the context is not a StrategicPlanItemDetail, the cast yields null and the tap
            // does nothing.
            if (itemDetail != null)
            {
                var currentPlanDetails = new CurrentStrategicPlanDetails();
                // The tapped item is set as ParentItem before BindData runs, so the data binding
                // happens with that item already in place.
                currentPlanDetails.ParentItem = itemDetail;
                currentPlanDetails.BindData();
                App.Navigation.PushAsync(currentPlanDetails);
            }
        }

        protected override void OnBindingContextChanged()
        {
            // The base call runs first so that this.BindingContext already holds the newly bound
            // item when it is read below.
            base.OnBindingContextChanged();
            
            StrategicPlanItemDetail itemDetail = this.BindingContext as StrategicPlanItemDetail;

            // A null context or a context of another type leaves every label and image as it was.
            if (itemDetail != null)
            {
                itemName.Text = DefaultText(itemDetail.ItemName);
                // Math.Round on a decimal to 2 digits uses round-half-to-even: 45.678 becomes
                // "45.68" and 12.345 becomes "12.34". ToString uses the current culture's decimal
                // separator.
                lblActualProgress.Text = DefaultText(Math.Round(itemDetail.ActualProgress, 2).ToString());
                lblPlannedProgress.Text = DefaultText(Math.Round(itemDetail.PlannedProgress, 2).ToString());
                // Budgets are not rounded here; they go through the
                // Constants.NumberWithZeroDecimalsFormat format string instead.
                lblSpentBudget.Text = DefaultText(itemDetail.SpentBudget.ToString(Constants.NumberWithZeroDecimalsFormat));
                lblTotalBudget.Text = DefaultText(itemDetail.TotalBudget.ToString(Constants.NumberWithZeroDecimalsFormat));
                lblRiskScore.Text = DefaultText(Math.Round(itemDetail.RiskScore, 2).ToString());
                lblKPIScore.Text = DefaultText(Math.Round(itemDetail.KPIScore, 2).ToString());

                itemImage.Source = ImageSource.FromResource(GetItemTypeImageResource(itemDetail.ItemType));
                // For projects, the KPI label, the KPI icon and the child-list icon are hidden,
                // which leaves only the dashboard action in the header.
                if (itemDetail.ItemType == StrategicPlanItemTypeEnum.Project)
                {
                    lblKPIScore.IsVisible = imgKPI.IsVisible = showChildItemsImage.IsVisible = false;
                }
            }
            
        }

        /// <summary>
        /// Returns "-" when the input is null or empty and the input unchanged otherwise; for
        /// example, a null ItemName is shown as "-".
        /// </summary>
        public static string DefaultText(string content)
        {
            if (String.IsNullOrEmpty(content))
            {
                content = "-";
            }
            return content;
        }

        /// <summary>
        /// Gives an image the same 32x32 aspect-fit size that the header icons get inline in the
        /// constructor.
        /// </summary>
        public static void AdjustImage(Image img)
        {
            img.Aspect = Aspect.AspectFit;
            img.WidthRequest = 32;
            img.HeightRequest = 32;
        }

        /// <summary>
        /// Maps each item type to an embedded resource name for the header icon in
        /// OnBindingContextChanged; any type not listed falls to the default branch.
        /// </summary>
        public static string GetItemTypeImageResource(StrategicPlanItemTypeEnum itemType)
        {
            switch (itemType)
            {
                case StrategicPlanItemTypeEnum.Plan:
                    return "calronor.Resources.ic_strategic_plan.png";
                case StrategicPlanItemTypeEnum.Category:
                    return "calronor.Resources.squareshape-128.png";
                case StrategicPlanItemTypeEnum.Theme:
                    return "calronor.Resources.flow_chart-48.png";
                case StrategicPlanItemTypeEnum.Aim:
                    return "calronor.Resources.flow_chart-48-Level-2.png";
                case StrategicPlanItemTypeEnum.Goal:
                    return "calronor.Resources.ic_goal_32.png";
                case StrategicPlanItemTypeEnum.Project:
                    return "calronor.Resources.ic_project_32.png";
                default:
                    return "";
            }
        }
    }
}
