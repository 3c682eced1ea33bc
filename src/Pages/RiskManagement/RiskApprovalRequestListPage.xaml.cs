/*
 * Shows a filterable list of risk approval requests and opens a risk summary page when a row is
 * tapped. The constructor builds the filter pickers and the list, then starts web service calls
 * whose response handlers fill the pickers; the sector and filter-type handlers also attach the
 * change handlers that depend on the lists they just loaded. The filter-type response must arrive
 * before any search, because OnClickSearch turns the picker position into a filter type through
 * typeListMappings. When the page is created with sentForMe true, only filter types are loaded,
 * the other filters stay disabled, and a search runs as soon as the types arrive. Results go into
 * an observable collection bound to the list view, and a nested cell type draws each row.
 */
using Syncfusion.SfChart.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using calronor.Pages.RiskManagement;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Net.Http;


namespace calronor.Pages.RiskManagement
{
    /// <summary>
    /// Risk Approval Request ListPage
    /// </summary>
    public partial class RiskApprovalRequestListPage : ContentPage
    {
        /// <summary>
        /// Sector and department pickers start hidden and are only shown when the selected filter
        /// type is All.
        /// </summary>
        private Picker FilterTypePicker, RequestTypePicker, SectorPicker, DepartmentPicker;
        /// <summary>
        /// Filled by the approval-type response; position k in this list matches position k+1 in
        /// RequestTypePicker, because picker position 0 holds a placeholder.
        /// </summary>
        private List<ERiskApprovalRequestType> riskApprovalRequestTypes;
        /// <summary>
        /// Same placeholder offset as the request types: SectorPicker position 2 maps to
        /// sectorList[1].
        /// </summary>
        private List<Sector> sectorList;
        /// <summary>
        /// Replaced on each department response, so it always matches the sector that was last
        /// chosen.
        /// </summary>
        private List<Department> departmentList;
        /// <summary>
        /// Bound once as the list view's ItemsSource; search results are cleared and re-added here
        /// rather than replacing the collection, so the binding keeps working.
        /// </summary>
        private ObservableCollection<EVW_RISK_APPROVAL_REQUESTS_LIST> approvalRequestList;
        /// <summary>
        /// Maps FilterTypePicker position to the filter type number sent to the server, e.g. a
        /// response of [3, 1] makes position 1 send "1"; stays null until the filter-type response
        /// succeeds.
        /// </summary>
        private int[] typeListMappings;
        /// <summary>
        /// When true, the request-type, sector and department filters are never loaded or enabled,
        /// and the first filter type is searched automatically.
        /// </summary>
        private bool SentForMe;

        public RiskApprovalRequestListPage (bool sentForMe = false)
		{
			InitializeComponent();
            // set page title, without a back button
            AppUtils.AddPageTitle(pageTitleStackLayout, calronor.Resx.RiskResources.RiskApprovalListMenuItem, this, false);

            // Stored before any web call starts, because the response handlers read it to decide
            // whether to enable filters and whether to auto-search.
            this.SentForMe = sentForMe;
            // enable busy indicator
            IsBusy = true;
            // The page stays disabled until the filter-type response arrives and turns it back on.
            IsEnabled = false;

            // All pickers start disabled; which ones get enabled depends on SentForMe and on the
            // selected filter type.
            FilterTypePicker = new Picker { HorizontalOptions = LayoutOptions.FillAndExpand, Title = calronor.Resx.RiskResources.ApprovalRequestType , IsEnabled = false };
            RequestTypePicker = new Picker { HorizontalOptions = LayoutOptions.FillAndExpand, Title = calronor.Resx.RiskResources.RequestType, IsEnabled = false };
            SectorPicker = new Picker { HorizontalOptions = LayoutOptions.FillAndExpand, Title = Resx.AppResources.select_sector, IsEnabled = false };
            DepartmentPicker = new Picker { HorizontalOptions = LayoutOptions.FillAndExpand, Title = Resx.AppResources.select_department, IsEnabled = false };

            // dont show sector and department
            SectorPicker.IsVisible = DepartmentPicker.IsVisible = false;
            
            // This label works as the search button: the tap gesture below runs OnClickSearch.
            var filterLbl = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                Text = Resx.AppResources.search,
                BackgroundColor = Color.FromHex("00b0ea"),
                HeightRequest = 30
            };
            filterLbl.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => OnClickSearch())
            });

            // Phones stack the four pickers vertically; other idioms place them two per row in
            // horizontal grids.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                FiltersContainer.Children.Add(FilterTypePicker);
                FiltersContainer.Children.Add(RequestTypePicker);
                FiltersContainer.Children.Add(SectorPicker);
                FiltersContainer.Children.Add(DepartmentPicker);
            }
            else
            {
                FiltersContainer.Children.Add(AppUtils.AddIntoHorizontalGrid(FilterTypePicker, RequestTypePicker));
                FiltersContainer.Children.Add(AppUtils.AddIntoHorizontalGrid(SectorPicker, DepartmentPicker));
            }
            
            FiltersContainer.Children.Add(filterLbl);

            approvalRequestList = new ObservableCollection<EVW_RISK_APPROVAL_REQUESTS_LIST>();
            ApprovalsListView.ItemsSource = approvalRequestList;
            // The factory builds a fresh cell; each cell then fills its text from its binding
            // context.
            ApprovalsListView.ItemTemplate = new DataTemplate(() =>
            {
                return new RiskApprovalRequestCustomCell();
            });

            if (!SentForMe) // not coming from approval request details
            {
                // enable filters
                FilterTypePicker.IsEnabled = RequestTypePicker.IsEnabled = SectorPicker.IsEnabled = true;
                // Request types and sectors are only requested when the filters can be used;
                // departments are fetched later, once a sector is chosen.
                Webservices.getRiskApprovalTypes(HandleRiskApprovalTypesResponseDelegate);
                Webservices.getSectors(HandleSectorsResponseDelegate);
            }
            // load list types
            Webservices.GetRiskApprovalFilterPrev(HandleRiskApprovalFilterPrevResponseDelegate);
        }
        /// <summary>
        /// Trigger on Search click
        /// </summary>
        private void OnClickSearch()
        {
            // A null mapping means the filter-type response has not succeeded yet, so no filter
            // type can be sent; the empty message is shown instead of searching.
            if (typeListMappings == null)
            {
                // to load list types first
                ToggleEmptyMessage(true);
                return;
            }

            // enable busy indicator
            IsBusy = true;
            IsEnabled = false;

            // Builds the search request from the current user's account plus whichever filters are
            // set.
            UserAccount currentUserAccount = DataManager.CurrentUserAccount;
            ERiskApprovalRequestListSearch searchAPI = new ERiskApprovalRequestListSearch();
            searchAPI.CurrentUserAccountID = currentUserAccount.UserAccountId.ToString();
            // The picker position is translated through the mapping, so the value sent is the
            // server's filter type number, not the position.
            int filterType = typeListMappings[FilterTypePicker.SelectedIndex];
            searchAPI.FilterType = filterType.ToString();

            // Department and sector IDs are only sent when the account has them.
            if (currentUserAccount.DepartmentID != null)
            {
                searchAPI.CurrentUserDepartmentID = currentUserAccount.DepartmentID.ToString();
            }
            if (currentUserAccount.SectorID != null)
            {
                searchAPI.CurrentUserSectorID = currentUserAccount.SectorID.ToString();
            }

            // When SentForMe is set, the optional filters are skipped entirely, so only the user
            // and filter type fields are sent.
            if (!SentForMe)
            {
                // Position 0 is the placeholder title, so only a position above 0 is a real
                // choice, and the list index is one less.
                if (RequestTypePicker.SelectedIndex > 0)
                {
                    string typeId = riskApprovalRequestTypes[RequestTypePicker.SelectedIndex - 1].RiskApprovalRequestTypeID;
                    searchAPI.RiskApprovalRequestTypeId = typeId;
                }
                if (SectorPicker.SelectedIndex > 0)
                {
                    int sectorId = sectorList[SectorPicker.SelectedIndex - 1].SectorID;
                    searchAPI.FilterBySectorId = sectorId.ToString();
                }
                // DepartmentPicker is reset to position 0 whenever the filter type is not All, so
                // department is sent only while the All filter is in use.
                if (DepartmentPicker.SelectedIndex > 0)
                {
                    string depId = departmentList[DepartmentPicker.SelectedIndex - 1].DepartmentID;
                    searchAPI.FilterByDepartmentId = depId;
                }
            }


            Webservices.getRiskApprovalList(searchAPI, HandleSearchResponseDelegate);
        }
        /// <summary>
        /// Trigger on api response for searching
        /// </summary>
        /// <param name="isSuccess"></param>
        /// <param name="isCachedData"></param>
        /// <param name="response"></param>
        private void HandleSearchResponseDelegate(bool isSuccess, bool isCachedData, string response)
        {
            // On success the previous results are replaced; on failure they are left as they were
            // and the response text is shown as the error message.
            if (isSuccess)
            {
                approvalRequestList.Clear();
                var res = AppUtils.fromJson<List<EVW_RISK_APPROVAL_REQUESTS_LIST>>(response);
                foreach (var item in res)
                {
                    approvalRequestList.Add(item);
                }
                // toggle empty message
                ToggleEmptyMessage(approvalRequestList.Count == 0);
            }
            else
            {
                DisplayAlert(Resx.AppResources.error, response, Resx.AppResources.okay);
            }

            // disable busy indicator
            IsBusy = false;
            IsEnabled = true;
        }
        /// <summary>
        /// Handle ListView Tap
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection keeps the row from staying highlighted and lets the same row
            // be tapped again.
            ApprovalsListView.SelectedItem = null;
            EVW_RISK_APPROVAL_REQUESTS_LIST tappedItem = e.Item as EVW_RISK_APPROVAL_REQUESTS_LIST;
            // The risk and request IDs come as strings on the item and are parsed to ints for the
            // summary page.
            Navigation.PushAsync(new RiskSummaryPage(int.Parse(tappedItem.RiskID), int.Parse(tappedItem.RiskApprovalRequestID)));
        }
        /// <summary>
        /// Handle api response for risk approval types
        /// </summary>
        /// <param name="isSuccess"></param>
        /// <param name="isCachedData"></param>
        /// <param name="response"></param>
        private void HandleRiskApprovalTypesResponseDelegate(bool isSuccess, bool isCachedData, string response)
        {
            if (isSuccess)
            {
                riskApprovalRequestTypes = AppUtils.fromJson<List<ERiskApprovalRequestType>>(response);
                // The placeholder goes in first so real types start at picker position 1, matching
                // the offset used in OnClickSearch.
                RequestTypePicker.Items.Add(calronor.Resx.RiskResources.RequestType);
                foreach (var item in riskApprovalRequestTypes)
                {
                    // Names are shown in Arabic or English according to the app's language flag.
                    RequestTypePicker.Items.Add(DataManager.IsArabic ? item.NameAr : item.NameEn);
                }            
            }
        }
        /// <summary>
        /// Handle api response for sectors list
        /// </summary>
        /// <param name="isSuccess"></param>
        /// <param name="isCachedData"></param>
        /// <param name="response"></param>
        private void HandleSectorsResponseDelegate(bool isSuccess, bool isCachedData, string response)
        {
            if (isSuccess)
            {
                sectorList = AppUtils.fromJson<List<Sector>>(response);
                // Same placeholder-first layout as the request type picker.
                SectorPicker.Items.Add(Resx.AppResources.select_sector);
                foreach (var item in sectorList)
                {
                    SectorPicker.Items.Add(DataManager.IsArabic ? item.NameAr : item.NameEn);
                }

                // Attached only after sectorList is loaded, because the handler indexes into it.
                SectorPicker.SelectedIndexChanged += (sender, e) =>
                {
                    var pickerIndex = SectorPicker.SelectedIndex - 1;
                    if (pickerIndex >= 0)
                    {
                        // Each sector choice requests that sector's departments; the response
                        // rebuilds DepartmentPicker.
                        Webservices.getDepartments(sectorList[pickerIndex].SectorID, HandleDepartmentsResponseDelegate);
                    }
                    else
                    {
                        // Choosing the sector placeholder clears any department selection, so no
                        // stale department is sent with the search.
                        DepartmentPicker.SelectedIndex = -1;
                    }
                };
            }
        }

        /// <summary>
        /// Handle api response for department list
        /// </summary>
        /// <param name="isSuccess"></param>
        /// <param name="isCachedData"></param>
        /// <param name="response"></param>
        private void HandleDepartmentsResponseDelegate(bool isSuccess, bool isCachedData, string response)
        {
            if (isSuccess)
            {
                departmentList = AppUtils.fromJson<List<Department>>(response);
                // Items are cleared first so repeated sector changes replace the department list
                // instead of appending to it.
                DepartmentPicker.Items.Clear();
                DepartmentPicker.Items.Add(Resx.AppResources.select_department);
                foreach (var item in departmentList)
                {
                    DepartmentPicker.Items.Add(DataManager.IsArabic ? item.NameAr : item.NameEn);
                }

            }
            
        }
        /// <summary>
        /// Handle api response for risk approval filter
        /// </summary>
        /// <param name="isSuccess"></param>
        /// <param name="isCachedData"></param>
        /// <param name="response"></param>
        private void HandleRiskApprovalFilterPrevResponseDelegate(bool isSuccess, bool isCachedData, string response)
        {
            // disable busy indicator (the search below sets it again until its answer comes)
            IsBusy = false;
            IsEnabled = true;

            if (isSuccess)
            {
                // The response is a list of filter type numbers; its order sets the order of the
                // picker entries.
                var approvalFilterTypeItems = AppUtils.fromJson<List<int>>(response);
                typeListMappings = new int[approvalFilterTypeItems.Count];
                for(int i=0; i < approvalFilterTypeItems.Count; i++)
                {
                    var itemType = approvalFilterTypeItems[i]; 
                    // Each known type adds its localized caption to the picker, while the mapping
                    // keeps the raw number at the same position.
                    switch ((RiskApprovalRequestFilterTypeEnum)itemType)
                    {
                        case RiskApprovalRequestFilterTypeEnum.PendingAtMe:
                            FilterTypePicker.Items.Add(calronor.Resx.RiskResources.PendingAtMe);
                            break;
                        case RiskApprovalRequestFilterTypeEnum.PendingAtMyTeam:
                            FilterTypePicker.Items.Add(calronor.Resx.RiskResources.PendingAtMyTeam);
                            break;
                        case RiskApprovalRequestFilterTypeEnum.SentFromMe:
                            FilterTypePicker.Items.Add(calronor.Resx.RiskResources.SentFromMe);
                            break;
                        case RiskApprovalRequestFilterTypeEnum.SentFromMySector:
                            FilterTypePicker.Items.Add(calronor.Resx.RiskResources.SentFromMySector);
                            break;
                        case RiskApprovalRequestFilterTypeEnum.SentFromMyDepartment:
                            FilterTypePicker.Items.Add(calronor.Resx.RiskResources.SentFromMyDepartment);
                            break;
                        case RiskApprovalRequestFilterTypeEnum.WaitingForMySector:
                            FilterTypePicker.Items.Add(calronor.Resx.RiskResources.WaitingForMySector);
                            break;
                        case RiskApprovalRequestFilterTypeEnum.WaitingForMyDepartment:
                            FilterTypePicker.Items.Add(calronor.Resx.RiskResources.WaitingForMyDepartment);
                            break;
                        case RiskApprovalRequestFilterTypeEnum.ManagedProjects:
                            FilterTypePicker.Items.Add(calronor.Resx.RiskResources.ManagedProjects);
                            break;
                        case RiskApprovalRequestFilterTypeEnum.All:
                            FilterTypePicker.Items.Add(calronor.Resx.RiskResources.All);
                            break;
                    }
                    typeListMappings[i] =  itemType;
                }
                // Attached before the default selection below, so setting position 0 already runs
                // this handler and sets sector and department visibility for the first type.
                FilterTypePicker.SelectedIndexChanged += (sender, e) =>
                {
                    if (!SentForMe)
                    {
                        var selectedItemType = typeListMappings[FilterTypePicker.SelectedIndex];
                        // Sector and department filters are offered only for the All type; for
                        // example, if position 0 maps to PendingAtMe, both pickers are hidden and
                        // disabled.
                        SectorPicker.IsVisible = SectorPicker.IsEnabled = selectedItemType == (int)RiskApprovalRequestFilterTypeEnum.All;
                        DepartmentPicker.IsVisible = DepartmentPicker.IsEnabled = selectedItemType == (int)RiskApprovalRequestFilterTypeEnum.All;
                        if (!SectorPicker.IsVisible)
                        {
                            // Hidden pickers are reset to the placeholder so OnClickSearch, which
                            // only reads positions above 0, sends no sector or department filter.
                            SectorPicker.SelectedIndex = 0;
                            DepartmentPicker.SelectedIndex = 0;
                        }
                    }
                    
                };
                // default filter selection and click search
                if (SentForMe)
                {
                    // With SentForMe the user cannot pick filters, so the first type is selected
                    // and searched right away.
                    FilterTypePicker.SelectedIndex = 0;
                    OnClickSearch();
                }
                else
                {
                    // Without SentForMe only the default selection is made; the search waits for
                    // the user to tap the search label.
                    FilterTypePicker.SelectedIndex = 0;
                }
            }
        }
        /// <summary>
        /// Toggle no records message
        /// </summary>
        /// <param name="isEmpty"></param>
        private void ToggleEmptyMessage(bool isEmpty)
        {
            // The list and the message are shown one at a time, so exactly one of them is visible
            // after each call.
            ApprovalsListView.IsVisible = !isEmpty;
            ApprovalsTextMessage.IsVisible = isEmpty;
            ApprovalsTextMessage.Text = Resx.AppResources.no_items_found;
        }

        /// <summary>
        /// Row view for one approval request: nine label lines whose value parts are updated from
        /// the bound item.
        /// </summary>
        class RiskApprovalRequestCustomCell : ViewCell
        {
            /// <summary>
            /// Each span is the value part of a label built by AppUtils.GetFormattedLabel, kept so
            /// OnBindingContextChanged can change text without rebuilding the labels.
            /// </summary>
            Span RiskNameSpan, GoalAndProjectSpan, RiskSectorSpan, RiskDepartmentSpan, SentDepartmentSpan, SentSectorSpan, 
                AssignedDateSpan, PendingAtSpan, ApprovalTypeSpan;

            public RiskApprovalRequestCustomCell()
            {
                // root layout
                var root = new StackLayout() { Padding = 5, Spacing = 0 };
                // main layout
                var mainLayout = new StackLayout { BackgroundColor = Color.FromHex("ffffff"), Spacing=4, Padding = 5 };

                // Each label gets a caption and an empty value that is filled in later when an
                // item is bound.
                var riskNameLbl = AppUtils.GetFormattedLabel(Resx.AppResources.risk_name, "");
                var goalAndProjectLbl = AppUtils.GetFormattedLabel(Resx.AppResources.goal_project_name, "");
                var riskSectorLbl = AppUtils.GetFormattedLabel(Resx.AppResources.risk_sector, "");
                var riskDepartmentLbl = AppUtils.GetFormattedLabel(Resx.AppResources.risk_department, "");
                var assignedDateLbl = AppUtils.GetFormattedLabel(Resx.AppResources.assigned_date, "");
                var sentDepartmentLbl = AppUtils.GetFormattedLabel(Resx.AppResources.sent_department, "");
                var sentSectorLbl = AppUtils.GetFormattedLabel(Resx.AppResources.sent_sector, "");
                var pendingAtLbl = AppUtils.GetFormattedLabel(Resx.AppResources.pending_at, "");
                var approvalTypeLbl = AppUtils.GetFormattedLabel(Resx.AppResources.approval_type, "");

                // Span 1 of each formatted label is taken as its value part; span 0 holds the
                // caption.
                RiskNameSpan = riskNameLbl.FormattedText.Spans[1];
                GoalAndProjectSpan = goalAndProjectLbl.FormattedText.Spans[1];
                RiskSectorSpan = riskSectorLbl.FormattedText.Spans[1];
                RiskDepartmentSpan = riskDepartmentLbl.FormattedText.Spans[1];
                AssignedDateSpan = assignedDateLbl.FormattedText.Spans[1];
                SentDepartmentSpan = sentDepartmentLbl.FormattedText.Spans[1];
                SentSectorSpan = sentSectorLbl.FormattedText.Spans[1];
                PendingAtSpan = pendingAtLbl.FormattedText.Spans[1];
                ApprovalTypeSpan = approvalTypeLbl.FormattedText.Spans[1];

                // The order these labels are added sets the top-to-bottom order of fields in each
                // row.
                mainLayout.Children.Add(riskNameLbl);
                mainLayout.Children.Add(goalAndProjectLbl);
                mainLayout.Children.Add(riskSectorLbl);
                mainLayout.Children.Add(riskDepartmentLbl);
                mainLayout.Children.Add(assignedDateLbl);
                mainLayout.Children.Add(sentDepartmentLbl);
                mainLayout.Children.Add(sentSectorLbl);
                mainLayout.Children.Add(pendingAtLbl);
                mainLayout.Children.Add(approvalTypeLbl);
                
                root.Children.Add(mainLayout);
                View = root;
            }

            /// <summary>
            /// All nine spans are rewritten on every binding change, so a cell that is given a
            /// different item shows only that item's values.
            /// </summary>
            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();
                var item = BindingContext as EVW_RISK_APPROVAL_REQUESTS_LIST;
                // A context of another type or null leaves the spans unchanged.
                if (item != null)
                {
                    RiskNameSpan.Text = DefaultText(item.RiskName);
                    AssignedDateSpan.Text = DefaultText(item.AssignedOn);
                    PendingAtSpan.Text = DefaultText(item.PendingAt);
                    // Names with Arabic and English forms follow the app's language flag; risk
                    // name, assigned date and pending-at have a single form.
                    GoalAndProjectSpan.Text = DefaultText(DataManager.IsArabic ? item.ArabicProjectName : item.EnglishProjectName);
                    RiskSectorSpan.Text = DefaultText(DataManager.IsArabic ? item.ArabicRiskSectorName : item.EnglishRiskSectorName);
                    RiskDepartmentSpan.Text = DefaultText(DataManager.IsArabic ? item.ArabicRiskDepartmentName : item.EnglishRiskDepartmentName);
                    SentDepartmentSpan.Text = DefaultText(DataManager.IsArabic ? item.ArabicSentFromDepartment : item.EnglishSentFromDepartment);
                    SentSectorSpan.Text = DefaultText(DataManager.IsArabic ? item.ArabicSentFromSector : item.EnglishSentFromSector);
                    ApprovalTypeSpan.Text = DefaultText(DataManager.IsArabic ? item.ArabicApprovalTypeName : item.EnglishApprovalTypeName);
                }
            }

            /// <summary>
            /// Returns "-" for null or empty values so every row line shows something after its
            /// caption, e.g. a missing project name shows as "-".
            /// </summary>
            private static string DefaultText(string content)
            {
                if (string.IsNullOrEmpty(content))
                {
                content = "-";
                }
                return content;
            }
        }
    }


    
}
