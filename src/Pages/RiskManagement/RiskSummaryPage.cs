/*
 * Shows a read-only summary of one risk, and lets the user approve or reject it when the page is
 * opened for a pending approval. The constructor requests the risk details, and
 * HandleResponseDelegate turns the returned JSON into labeled rows across several panels, using
 * the Arabic or English value for each field as DataManager.IsArabic selects. The
 * ConfigureAndSetLabel and ConfigureAndSetGridLabels helpers build every row, and three
 * collapsible containers show the initial response, contingency and fallback plans. Approve and
 * reject taps send the remarks together with the stored approval request ID, and
 * HandleApproveRejectResponseDelegate closes the page when the call succeeds.
 */
using System;
using System.Globalization;
using calronor.Models;
using calronor.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfGauge.XForms;
using Newtonsoft.Json;

namespace calronor.Pages.RiskManagement
{
    public partial class RiskSummaryPage : ContentPage
    {
        /// <summary>
        /// True only when the constructor gets an approval request ID. Even then, the approval
        /// panel appears only if the current user is the one named as approver.
        /// </summary>
        bool ShowRiskApproval;
        /// <summary>
        /// Set together with ShowRiskApproval and sent in the approve and reject payloads. It keeps
        /// its default of zero when no approval request ID is given.
        /// </summary>
        int RiskAppRequestID;
        /// <summary>
        /// When riskApprovalRequestID is null, the page is view-only and the approval controls stay
        /// hidden.
        /// </summary>
        public RiskSummaryPage(int riskId, int? riskApprovalRequestID = null)
        {
            InitializeComponent();
            Title = AppResources.risk_summary;
            if (riskApprovalRequestID != null)
            {
                ShowRiskApproval = true;
                RiskAppRequestID = riskApprovalRequestID.Value;
            }
            // The busy indicator stays on until HandleResponseDelegate clears it, whether the
            // request succeeds or fails.
            IsBusy = true;
            Webservices.getRiskDetails(riskId, HandleResponseDelegate);
        }

        /// <summary>
        /// On failure, the page shows a generic error and keeps only its static layout. On success,
        /// every panel is filled in one pass, and the approval and discussion taps are wired.
        /// isCachedData is not read here.
        /// </summary>
        void HandleResponseDelegate(bool isSuccess, bool isCachedData, string response)
        {
            IsBusy = false;
            if (!isSuccess)
            {
                DisplayAlert(AppResources.error, AppResources.generic_error, AppResources.okay);
                return;
            }

            // All fields come back as strings, so the numeric ones (score, user ID, risk ID) are
            // parsed where they are used.
            EVW_PROJECT_360 r = AppUtils.fromJson<EVW_PROJECT_360>(response);
            // Each row goes through ConfigureAndSetLabel, so a null or empty value shows as "-"
            // and never as a blank row.
            RiskDetailsPanel.Children.Add(ConfigureAndSetLabel(AppResources.risk_name, r.RiskName));
            // Status and type share one two-column row. In Arabic the columns are swapped, so the
            // first label sits on the right.
            RiskDetailsPanel.Children.Add(ConfigureAndSetGridLabels(ConfigureAndSetLabel(AppResources.risk_status, DataManager.IsArabic ? r.ArabicRiskStatus : r.EnglishRiskStatus), ConfigureAndSetLabel(AppResources.risk_type, DataManager.IsArabic ? r.ArabicRiskTypeName : r.EnglishRiskTypeName)));

            RiskDetailsPanel.Children.Add(ConfigureAndSetGridLabels(ConfigureAndSetLabel(AppResources.risk_source, DataManager.IsArabic ? r.ArabicRiskSource : r.EnglishRiskSource), ConfigureAndSetLabel(AppResources.risk_category, DataManager.IsArabic ? r.ArabicRiskCategoryName : r.EnglishRiskCategoryName)));// Categroy

            RiskDetailsPanel.Children.Add(ConfigureAndSetLabel(AppResources.management_strategy, DataManager.IsArabic ? r.ArabicRiskManagementName : r.EnglishRiskManagementName));  // Managment type
            RiskDetailsPanel.Children.Add(ConfigureAndSetLabel(AppResources.strategic_goal, r.GoalName));
            RiskDetailsPanel.Children.Add(ConfigureAndSetLabel(AppResources.project_name, DataManager.IsArabic ? r.ArabicProjectName : r.EnglishProjectName));
            RiskDetailsPanel.Children.Add(ConfigureAndSetLabel(AppResources.sector, DataManager.IsArabic ? r.ArabicSectorName : r.EnglishSectorName));
            RiskDetailsPanel.Children.Add(ConfigureAndSetLabel(AppResources.department, DataManager.IsArabic ? r.ArabicDepartmentName : r.EnglishDepartmentName));
            RiskDetailsPanel.Children.Add(ConfigureAndSetLabel(AppResources.risk_description, r.RiskDescription));
            // The gauge is added only when a score is present. Double.Parse reads the string with
            // the current culture's number format.
            if (!String.IsNullOrEmpty(r.RiskScore))
            {
                RiskDetailsPanel.Children.Add(AppUtils.LoadLinearGauge(Double.Parse(r.RiskScore)));
            }
            ProbAndImpDetailsPanel.Children.Add(ConfigureAndSetGridLabels(ConfigureAndSetLabel(AppResources.risk_probability, DataManager.IsArabic ? r.ArabicRiskPropRate : r.EnglishRiskPropRate), ConfigureAndSetLabel(AppResources.risk_impact, DataManager.IsArabic ? r.ArabicRiskImpactRate : r.EnglishRiskImpactRate)));
            ProbAndImpDetailsPanel.Children.Add(ConfigureAndSetLabel(AppResources.risk_priority, DataManager.IsArabic ? r.ArabicRiskRank : r.EnglishRiskRank));

            ExecutionDetailsPanel.Children.Add(ConfigureAndSetLabel(AppResources.risk_owner, r.RiskOwner));
            ExecutionDetailsPanel.Children.Add(ConfigureAndSetLabel(AppResources.risk_action_owner, r.RiskActionOwner));
            ExecutionDetailsPanel.Children.Add(ConfigureAndSetLabel(AppResources.triggers, r.RiskTrigger));
            ExecutionDetailsPanel.Children.Add(ConfigureAndSetLabel(AppResources.consequences, r.RiskConsequences));
            ExecutionDetailsPanel.Children.Add(ConfigureAndSetLabel(AppResources.target_closing_date, r.TargetDate));
            // A plan container is added only when its plan text is non-empty. Whether a file link
            // appears inside the container is checked separately, from the plan's path field.
            if (!String.IsNullOrEmpty(r.InitialResponsePlan))
            {
                ExecutionDetailsPanel.Children.Add(GetInitialResponsePlanContainer(r));
            }
            if (!String.IsNullOrEmpty(r.ContingencyPlan))
            {
                ExecutionDetailsPanel.Children.Add(GetContingencyPlanContainer(r));
            }
            if (!String.IsNullOrEmpty(r.FallBackPlan))
            {
                ExecutionDetailsPanel.Children.Add(GetFallbackPlanContainer(r));
            }



            //RiskClosingDetailsPanel
            if (String.Compare(r.EnglishRiskStatus, "Open") != 0)
            {
                (RiskClosingDetailsPanel.Parent.Parent as View).IsVisible = true;
                // Reached when EnglishRiskStatus is not exactly "Open". The compare is
                // case-sensitive, and a null status also lands here, because null compares as less
                // than any string. The grandparent of the panel was just made visible to reveal
                // this section.
                RiskClosingDetailsPanel.Children.Add(ConfigureAndSetLabel(AppResources.closing_reason, DataManager.IsArabic ? r.ArabicClosingReason : r.EnglishClosingReason));
                RiskClosingDetailsPanel.Children.Add(ConfigureAndSetLabel(AppResources.risk_closed_at, r.RiskClosedAt));
                RiskClosingDetailsPanel.Children.Add(ConfigureAndSetLabel(AppResources.closing_details, r.RiskClosingRemarks));
            }

            // The checks run left to right and stop at the first false one. The approver ID is
            // parsed only when approval mode is on and the ID is non-empty, and the panel appears
            // only when that ID matches the logged-in account.
            if (ShowRiskApproval && !String.IsNullOrEmpty(r.ToBeApprovedByUserID) && Int32.Parse(r.ToBeApprovedByUserID) == DataManager.CurrentUserAccount.UserAccountId)
            {
                RiskRemarksDetailsPanel.IsVisible = true;

                // Both handlers confirm first. Declining the prompt sends nothing and leaves the
                // busy state unchanged.
                ApproveLabel.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        bool answer = await DisplayAlert(AppResources.info, AppResources.are_you_sure, AppResources.yes, AppResources.no);
                        if (answer)
                        {
                            // Approve and reject build the same payload and differ only in the
                            // service call. The remarks text is sent as entered, even when it is
                            // null or empty.
                            ERiskRequestApprovalRemarks input = new ERiskRequestApprovalRemarks();
                            input.Remarks = RiskRemarksEntry.Text;
                            input.CurrentUserAccountID = DataManager.CurrentUserAccount.UserAccountId;
                            input.RiskApprovalRequestID = RiskAppRequestID;

                            // IsBusy is cleared in HandleApproveRejectResponseDelegate, which is
                            // shared by both approve and reject.
                            IsBusy = true;
                            Webservices.approveRiskRequest(input, HandleApproveRejectResponseDelegate);
                        }
                    })
                });
                RejectLabel.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () =>
                    {
                        bool answer = await DisplayAlert(AppResources.info, AppResources.are_you_sure, AppResources.yes, AppResources.no);
                        if (answer)
                        {
                            ERiskRequestApprovalRemarks input = new ERiskRequestApprovalRemarks();
                            input.Remarks = RiskRemarksEntry.Text;
                            input.CurrentUserAccountID = DataManager.CurrentUserAccount.UserAccountId;
                            input.RiskApprovalRequestID = RiskAppRequestID;

                            IsBusy = true;
                            Webservices.rejectRiskRequest(input, HandleApproveRejectResponseDelegate);
                        }
                    })
                });
            }


            // The count is shown exactly as the string from the response, with no parsing or
            // formatting.
            DiscussionsCountLabel.Text = r.OpenDiscussionsCount;
            NewDiscussionLabel.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // The lambda captures r, so RiskID is parsed each time the label is tapped,
                    // not when the handler is wired.
                    Navigation.PushAsync(new NewDiscussionPage(null, Int32.Parse(r.RiskID)));
                })
            });

            DiscussionsLabel.GestureRecognizers.Add(new TapGestureRecognizer
            {
               Command = new Command(() =>
               {
                   // Uses the same captured RiskID as the new-discussion tap.
                   Navigation.PushAsync(new SearchDiscussionBoardPage(false, true, Int32.Parse(r.RiskID) ));
               })
            });
        }

        /// <summary>
        /// It is async void because it must match the web service callback signature. On success,
        /// the page is popped only after the user dismisses the success alert. On failure it stays
        /// open, so the user can try again.
        /// </summary>
        async void HandleApproveRejectResponseDelegate(bool isSuccess, bool isCachedData, string response)
        {
            IsBusy = false;
            if (isSuccess)
            {
                await DisplayAlert(AppResources.info, AppResources.operation_successful, AppResources.okay);
                await Navigation.PopAsync(true);
            }
            else
            {
                await DisplayAlert(AppResources.error, AppResources.generic_error, AppResources.okay);
            }
        }

        /// <summary>
        /// Builds one auto-height row with two equal star columns (0.5 each), so each view gets
        /// half the width. Without a position, Children.Add puts a view at column 0, row 0. In
        /// Arabic, second goes to column 0 and first to column 1, so a right-to-left reader still
        /// meets first before second.
        /// </summary>
        static Grid ConfigureAndSetGridLabels(View first, View second)
        {
            Grid grid = new Grid();
            grid.RowSpacing = 0;
            grid.ColumnSpacing = 0;

            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });

            if (DataManager.IsArabic)
            {
                grid.Children.Add(second);
                grid.Children.Add(first, 1, 0);
            }
            else
            {
                grid.Children.Add(first);
                grid.Children.Add(second, 1, 0);

            }

            return grid;
        }

        /// <summary>
        /// Returns a single label: a bold, colored "title: " span followed by the content span.
        /// Null or empty content becomes "-". For example, a title of Owner with a null value
        /// renders as "Owner: -".
        /// </summary>
        static Label ConfigureAndSetLabel(string title, string content)
        {
            if (String.IsNullOrEmpty(content))
            {
                content = "-";
            }
            Label label = new Label();
            label.FontSize = AppUtils.GetSystemFontSize(NamedSize.Medium);
            label.HorizontalOptions = LayoutOptions.FillAndExpand;
            // The text is right-aligned for Arabic and left-aligned otherwise, so rows line up
            // with the reading direction.
            label.HorizontalTextAlignment = DataManager.IsArabic ? TextAlignment.End : TextAlignment.Start;
            FormattedString formattedString = new FormattedString();

            Span titleSpan = new Span();
            titleSpan.Text = title + ": ";
            titleSpan.FontAttributes = FontAttributes.Bold;
            titleSpan.ForegroundColor = Color.FromHex("#2367a9");

            Span contentSpan = new Span();
            contentSpan.Text = content;

            formattedString.Spans.Add(titleSpan);
            formattedString.Spans.Add(contentSpan);
            label.FormattedText = formattedString;
            return label;
        }

        /// <summary>
        /// A null or empty input returns "-", matching the placeholder in ConfigureAndSetLabel.
        /// </summary>
        public static String FormatDateWithTime(String date)
        {
            if (String.IsNullOrEmpty(date))
            {
                return "-";
            }
            // The input must match month/day/year with 12-hour time and an AM/PM designator, read
            // with the invariant culture. Otherwise ParseExact throws FormatException. The output
            // keeps only day/month/year and drops the time.
            return DateTime.ParseExact(date, "MM/dd/yyyy hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture).ToString("dd/MM/yyyy", new CultureInfo("en-US"));
        }

        /// <summary>
        /// Builds a collapsible block: a blue panel holding a white centered header and a white
        /// content container. The container starts hidden, and tapping the panel toggles it. Rows
        /// are added in this order: an optional file link, the plan details, the execution date and
        /// percentage side by side, the execution details, and then the result rows.
        /// </summary>
        View GetInitialResponsePlanContainer(EVW_PROJECT_360 r)
        {
            // The panel's background shows through the one-unit padding of the wrapper added at
            // the end, so it frames the white content.
            StackLayout panel = new StackLayout { BackgroundColor = Color.FromHex("#00b0ea"), HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0 };

            StackLayout panelContentContainer = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White, Padding = 5, IsVisible = false };

            if (!String.IsNullOrEmpty(r.InitialResponsePlanPath))
            {
                Label l = new Label { HorizontalOptions = LayoutOptions.FillAndExpand, TextColor = Color.Blue, Text = AppResources.current_initial_response_plan_file, FontAttributes = FontAttributes.Italic };
                // Resolving "/" against the service address drops any path it has, leaving the
                // scheme, host and port with a trailing slash. The stored path loses its first
                // character, and its backslashes become forward slashes before it is appended to
                // that root.
                String filePath = new Uri(new Uri(Settings.WebServiceAddress), "/") + r.InitialResponsePlanPath.Substring(1).Replace('\\', '/');
                l.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        AppUtils.OpenUrl(filePath);
                    })
                });
                panelContentContainer.Children.Add(l);
            }

            panelContentContainer.Children.Add(ConfigureAndSetLabel(AppResources.initial_response_plan_details, r.InitialResponsePlan));
            panelContentContainer.Children.Add(ConfigureAndSetGridLabels(ConfigureAndSetLabel(AppResources.plan_executed_at, r.InitialResponsePlanExecutedAt), ConfigureAndSetLabel(AppResources.execution_percentage, r.InitialResponsePlanProgress)));
            panelContentContainer.Children.Add(ConfigureAndSetLabel(AppResources.plan_execution_details, r.InitialResponsePlanProgressDetails));

            //Execution Result Stiuf
            if (!String.IsNullOrEmpty(r.EnglishInitialResponsePlanResult))
            {
                // The result section is controlled by the English result field alone, even in
                // Arabic mode, where the Arabic result and priority are the ones shown. The
                // failure reason row always appears here, as "-" if it is empty.
                panelContentContainer.Children.Add(ConfigureAndSetLabel(AppResources.plan_execution_result, DataManager.IsArabic ? r.ArabicInitialResponsePlanResult : r.EnglishInitialResponsePlanResult));
                panelContentContainer.Children.Add(ConfigureAndSetLabel(AppResources.achieved_risk_priority_after_execution, DataManager.IsArabic ? r.ArabicAchievedInitialResponseRiskPriority : r.EnglishAchievedInitialResponseRiskPriority));
                panelContentContainer.Children.Add(ConfigureAndSetLabel(AppResources.plan_execution_failure_reason, r.InitialResponsePlanFailureReason));
            }



            // filePath and panelContentContainer are locals captured by the lambdas, so each
            // container toggles only its own content and opens only its own file.
            panel.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    panelContentContainer.IsVisible = !panelContentContainer.IsVisible;
                })
            });

            panel.Children.Add(new Label { Text = AppResources.initial_response_plan, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.White, HorizontalOptions = LayoutOptions.FillAndExpand });
            // The wrapper's padding of 1 leaves a thin band of the panel's blue around the white
            // content container.
            panel.Children.Add(new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0, Padding = 1, Children = { panelContentContainer } });
            return panel;
        }

        /// <summary>
        /// Same structure and toggle behavior as GetInitialResponsePlanContainer, but filled from
        /// the contingency plan fields and headed by the contingency plan title.
        /// </summary>
        View GetContingencyPlanContainer(EVW_PROJECT_360 r)
        {
            StackLayout panel = new StackLayout { BackgroundColor = Color.FromHex("#00b0ea"), HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0 };

            StackLayout panelContentContainer = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White, Padding = 5, IsVisible = false };

            if (!String.IsNullOrEmpty(r.ContingencyPlanPath))
            {
                Label l = new Label { HorizontalOptions = LayoutOptions.FillAndExpand, Text = AppResources.current_contingency_response_plan_file, TextColor = Color.Blue, FontAttributes = FontAttributes.Italic };
                // Built the same way as the initial response plan link: the site root plus the
                // stored path, minus its first character, with slashes normalized.
                String filePath = new Uri(new Uri(Settings.WebServiceAddress), "/") + r.ContingencyPlanPath.Substring(1).Replace('\\', '/');
                l.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        AppUtils.OpenUrl(filePath);
                    })
                });
                panelContentContainer.Children.Add(l);
            }

            panelContentContainer.Children.Add(ConfigureAndSetLabel(AppResources.contingency_response_plan_details, r.ContingencyPlan));
            panelContentContainer.Children.Add(ConfigureAndSetGridLabels(ConfigureAndSetLabel(AppResources.plan_executed_at, r.ContingencyPlanExecutedAt), ConfigureAndSetLabel(AppResources.execution_percentage, r.ContingencyPlanProgress)));
            panelContentContainer.Children.Add(ConfigureAndSetLabel(AppResources.plan_execution_details, r.ContingencyPlanProgressDetails));

            //Execution Result Stiuf
            if (!String.IsNullOrEmpty(r.EnglishContingencyPlanResult))
            {
                panelContentContainer.Children.Add(ConfigureAndSetLabel(AppResources.plan_execution_result, DataManager.IsArabic ? r.ArabicContingencyPlanResult : r.EnglishContingencyPlanResult));
                panelContentContainer.Children.Add(ConfigureAndSetLabel(AppResources.achieved_risk_priority_after_execution, DataManager.IsArabic ? r.ArabicAchievedContingencyRiskPriority : r.EnglishAchievedContingencyRiskPriority));
                panelContentContainer.Children.Add(ConfigureAndSetLabel(AppResources.plan_execution_failure_reason, r.ContingencyPlanFailureReason));
            }

            panel.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    panelContentContainer.IsVisible = !panelContentContainer.IsVisible;
                })
            });

            panel.Children.Add(new Label { Text = AppResources.contingency_plan, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.White, HorizontalOptions = LayoutOptions.FillAndExpand });
            panel.Children.Add(new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0, Padding = 1, Children = { panelContentContainer } });
            return panel;
        }

        /// <summary>
        /// Same structure and toggle behavior as the other two plan containers, filled from the
        /// fallback plan fields.
        /// </summary>
        View GetFallbackPlanContainer(EVW_PROJECT_360 r)
        {
            StackLayout panel = new StackLayout { BackgroundColor = Color.FromHex("#00b0ea"), HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0 };

            StackLayout panelContentContainer = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White, Padding = 5, IsVisible = false };
            if (!String.IsNullOrEmpty(r.FallBackPlanPath))
            {
                Label l = new Label { HorizontalOptions = LayoutOptions.FillAndExpand, Text = AppResources.current_fallback_response_plan_file, TextColor = Color.Blue, FontAttributes = FontAttributes.Italic };
                // Built the same way as the other plan links: the site root plus the stored path,
                // minus its first character, with backslashes turned into forward slashes.
                String filePath = new Uri(new Uri(Settings.WebServiceAddress), "/") + r.FallBackPlanPath.Substring(1).Replace('\\', '/');
                l.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        AppUtils.OpenUrl(filePath);
                    })
                });
                panelContentContainer.Children.Add(l);
            }
            panelContentContainer.Children.Add(ConfigureAndSetLabel(AppResources.fallback_response_plan_details, r.FallBackPlan));
            panelContentContainer.Children.Add(ConfigureAndSetGridLabels(ConfigureAndSetLabel(AppResources.plan_executed_at, r.FallBackPlanExecutedAt), ConfigureAndSetLabel(AppResources.execution_percentage, r.FallBackPlanProgress)));
            panelContentContainer.Children.Add(ConfigureAndSetLabel(AppResources.plan_execution_details, r.FallBackPlanProgressDetails));
            //Execution Result Stiuf
            if (!String.IsNullOrEmpty(r.EnglishFallBackPlanResult))
            {
                panelContentContainer.Children.Add(ConfigureAndSetLabel(AppResources.plan_execution_result, DataManager.IsArabic ? r.ArabicFallBackPlanResult : r.EnglishFallBackPlanResult));
                panelContentContainer.Children.Add(ConfigureAndSetLabel(AppResources.achieved_risk_priority_after_execution, DataManager.IsArabic ? r.ArabicAchievedFallBackRiskPriority : r.EnglishAchievedFallBackRiskPriority));
                panelContentContainer.Children.Add(ConfigureAndSetLabel(AppResources.plan_execution_failure_reason, r.FallBackPlanFailureReason));
            }
            panel.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // The tap toggles this container's own hidden content. It starts hidden, so
                    // the first tap shows it.
                    panelContentContainer.IsVisible = !panelContentContainer.IsVisible;
                })
            });

            panel.Children.Add(new Label { Text = AppResources.fallback_plan, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.White, HorizontalOptions = LayoutOptions.FillAndExpand });
            panel.Children.Add(new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0, Padding = 1, Children = { panelContentContainer } });
            return panel;
        }
    }
}
