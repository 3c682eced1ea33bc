/*
 * Work actions, risk register, approval requests, risk summary and risk discussions, then
 * the approval list's filter mapping and sector / department pickers, and the risk summary's
 * branches.
 */
using calronor.Pages.RiskManagement;
using calronor.Resx;
using Xunit;

namespace calronor.Tests
{
    /// <summary>
    /// The expected names and counts depend on the data the test server holds for each account.
    /// Tests that change that data, by approving a request, posting a discussion or calling the API
    /// directly, check the effect within the same test.
    /// </summary>
    public class RiskTests : AppTest
    {
        /// <summary>
        /// Builds the label that both the approval list rows and the summary page show for a risk,
        /// so the same text is used with Shows and to tap a row.
        /// </summary>
        static string RiskName(string name) => $"label \"{AppResources.risk_name}: {name}\"";

        /// <summary>
        /// Taps the search label on the approval list and returns the new screen. Asserting that no
        /// alert is open keeps a failed call from passing as a list that merely came back empty.
        /// </summary>
        string SearchRequests()
        {
            var screen = Tap($"label \"{AppResources.search}\"");
            Assert.Null(Phone.Alert);
            return screen;
        }

        /// <summary>
        /// The menu shows two counts filled into their formats: 2 approval requests and 1 risk to
        /// close. Each label then opens a list whose row count matches its number.
        /// </summary>
        [Fact]
        public void WorkActions_ListTheUsersActions_AndOpenTheirLists()
        {
            var screen = Open(AppResources.RiskWorkActionMenuItem);
            var approvals = string.Format(Risk("RiskApprovalRequestNotifications"), 2);
            var toClose = string.Format(Risk("RiskToBeClosedNotifications"), 1);
            Shows(screen, $"label \"{approvals}\"", $"label \"{toClose}\"");

            // The tap uses the formatted text, with the count already in it, so the label only
            // matches while the count is right.
            screen = Tap(approvals);
            Assert.IsType<RiskApprovalRequestListPage>(Phone.CurrentPage);
            Shows(screen, "list (2 rows)", RiskName("Cyber attack on the portal"), RiskName("Portal vendor delivers late"));

            // Going back returns to the work actions screen so that the second label can be
            // tapped.
            Run("back");
            screen = Tap(toClose);
            Assert.IsType<RiskList>(Phone.CurrentPage);
            Shows(screen, "list (1 row)", "label \"Portal vendor delivers late\"");
        }

        [Fact]
        public void RiskRegister_ListsTheUsersRisks_AndOpensTheirSummaries()
        {
            // The admin may see every risk.
            var screen = Open(AppResources.risk_register);
            Shows(screen, "list (12 rows)");
            // The pattern requires, in order, the priority circle image, the risk name and its
            // "sector / department" label. Anything numbered may lie between them. The red circle
            // is on the risk whose summary later shows priority Extreme.
            Matches(screen, "image calronor.Resources.ic_red_circle.png\\s+\\d+\\.\\s+label \"Portal vendor delivers late\"\\s+"
                + "\\d+\\.\\s+label \"Planning and Development / Strategy Office\"");
            Matches(screen, "ic_green_circle.png\\s+\\d+\\.\\s+label \"App store rejection\"\\s+\\d+\\.\\s+label \"Operations / Infrastructure\"");

            screen = Tap("label \"Complaint backlog\"");
            Assert.IsType<RiskSummaryPage>(Phone.CurrentPage);
            Shows(screen, RiskName("Complaint backlog"));

            // Another user sees only the risks they own, act on or whose project they manage.
            Run("back");
            // Two backs leave the summary and then the register, so that the logout label is on
            // screen.
            Run("back");
            Tap($"label \"{AppResources.logout}\"");
            SignIn("user");
            screen = Tap($"label \"{AppResources.risk_register}\"");
            // The other user gets 5 rows against the admin's 12.
            Shows(screen, "list (5 rows)");
            Hides(screen, "Portal vendor delivers late");
            Shows(screen, "label \"Cyber attack on the portal\"");
        }

        [Fact]
        public void ApprovalRequests_FilterByTypeAndRequestType()
        {
            var screen = Open(Risk("RiskApprovalListMenuItem"));
            // The type picker lists items 0 to 8 and preselects "PendingAtMe". Because of that,
            // the first search, with nothing picked, returns the admin's 2 pending requests.
            Shows(screen, $"items: [0] {Risk("PendingAtMe")}, [1] {Risk("PendingAtMyTeam")}");
            Shows(screen, $"[7] {Risk("All")}, [8] {Risk("ManagedProjects")}; selected: \"{Risk("PendingAtMe")}\"");

            screen = SearchRequests();
            Shows(screen, "list (2 rows)");

            // A search that fails shows the error and leaves the list and the page as they were.
            Settings.WebServiceAddress = Address + "/down";
            // This tap uses Tap rather than SearchRequests because an alert is expected here.
            Tap($"label \"{AppResources.search}\"");
            Answer(AppResources.wrong_endpoint);
            // The address is restored before anything else runs. Screen is read because the result
            // of the failed tap was not kept.
            Settings.WebServiceAddress = Address + "/api";
            Shows(Screen, "list (2 rows)");

            // The request type narrows the 2 pending requests to the single editing request.
            Do("pick", $"picker \"{Risk("RequestType")}\"", "Editing request");
            screen = SearchRequests();
            Shows(screen, "list (1 row)", RiskName("Portal vendor delivers late"));

            // The admin sent one request, an editing request.
            Do("pick", $"picker \"{Risk("ApprovalRequestType")}\"", Risk("SentFromMe"));
            Do("pick", $"picker \"{Risk("RequestType")}\"", "Adding request");
            screen = SearchRequests();
            // When nothing matches, no list is drawn at all and the no-items label takes its
            // place.
            Hides(screen, "list (");
            Shows(screen, $"label \"{AppResources.no_items_found}\"");
        }

        [Fact]
        public void RiskSummary_ShowsTheRiskAndItsPlanFile_AndApprovesTheRequest()
        {
            Open(Risk("RiskApprovalListMenuItem"));
            SearchRequests();
            var screen = Tap(RiskName("Portal vendor delivers late"));
            Assert.IsType<RiskSummaryPage>(Phone.CurrentPage);
            Shows(screen, $"label \"{AppResources.risk_status}: Open\"", $"label \"{AppResources.risk_priority}: Extreme\"");
            Shows(screen, "bar pointer 8 (scale 0..10)");
            // An open risk has no closing reason. The plan file link does not appear until the
            // plan's tab is tapped.
            Hides(screen, AppResources.closing_reason, AppResources.current_initial_response_plan_file);

            screen = Tap($"label \"{AppResources.initial_response_plan}\"");
            Shows(screen, $"label \"{AppResources.plan_executed_at}: ");
            Tap(AppResources.current_initial_response_plan_file);
            // The link opens the file's URL on the test server. Fetching that URL directly
            // confirms the file is really served there with the expected content.
            var file = Address + "/PlanFiles/risk1_initial.txt";
            Assert.Equal(new[] { file }, Phone.UrlsOpened);
            Assert.StartsWith("Initial response plan for risk 1", Call("GET", "/PlanFiles/risk1_initial.txt"));

            // The entry with empty text takes the approval note.
            Do("type", "entry \"\"", "Agreed");
            Tap("label \"Approve\"");
            // Approving asks for confirmation, with the yes and no buttons in that order.
            Assert.Equal(new[] { AppResources.yes, AppResources.no }, Phone.Alert.Buttons);
            Answer(AppResources.are_you_sure, AppResources.yes);
            Answer(AppResources.operation_successful);
            // After the success message, the app returns to the request list.
            Assert.IsType<RiskApprovalRequestListPage>(Phone.CurrentPage);

            // Searching again shows 1 of the earlier 2 rows, and the approved risk is gone.
            screen = SearchRequests();
            Shows(screen, "list (1 row)");
            Hides(screen, "Portal vendor delivers late");
        }

        [Fact]
        public void RiskDiscussions_ListTheRisksBoards_AndStartOneWithItsPeople()
        {
            Open(AppResources.risk_register);
            Tap("label \"Portal vendor delivers late\"");
            var screen = Tap("label \"Discussions\"");
            Assert.IsType<calronor.SearchDiscussionBoardPage>(Phone.CurrentPage);
            // Opened from a risk, the discussion search lists only that risk's boards. Its type
            // picker is fixed to Risk and disabled.
            Shows(screen, "list (1 row)", "label \"Vendor delay on the portal\"", "selected: \"Risk\" (disabled)");

            Run("back");
            // The first back leaves the board list, so New Discussion is tapped on the risk
            // summary.
            screen = Tap("label \"New Discussion\"");
            Assert.IsType<calronor.NewDiscussionPage>(Phone.CurrentPage);
            // The risk's owner and action owner (the owner also manages its project) are chosen.
            Shows(screen, "items: [0] Omar Khalid, [1] Lina Nasser; selected: none", "label \"Sara Haddad\"", "label \"Fahad Saleh\"");

            // The empty entry takes the title and the empty editor takes the question.
            Do("type", "entry \"\"", "Vendor penalties");
            Do("type", "editor \"\"", "Which penalty applies?");
            Tap($"button \"{AppResources.save}\"");
            Answer(AppResources.operation_successful);
            // Back on the summary, the risk's board list has grown from 1 to 2 rows and includes
            // the new title.
            Run("back");
            screen = Tap("label \"Discussions\"");
            Shows(screen, "list (2 rows)", "label \"Vendor penalties\"");
        }

        [Fact]
        public void ApprovalFilters_OnlyThoseTheUserMayUse_AndEachMapsToItsOwnType()
        {
            var screen = Open(Risk("RiskApprovalListMenuItem"), "user");
            // The other user is offered only two filter types, where the admin gets nine, indexed
            // 0 to 8.
            Shows(screen, $"items: [0] {Risk("PendingAtMe")}, [1] {Risk("SentFromMe")}; selected");

            Do("pick", $"picker \"{Risk("ApprovalRequestType")}\"", Risk("SentFromMe"));
            screen = SearchRequests();
            // Sent-from-me never brings up the sector picker.
            Hides(screen, AppResources.select_sector);
            Shows(screen, "list (2 rows)", RiskName("Cyber attack on the portal"), RiskName("Energy price increase"));
        }

        [Fact]
        public void ApprovalFilters_All_ShowsSectorAndDepartmentPickers_OtherTypesHideAndResetThem()
        {
            var screen = Open(Risk("RiskApprovalListMenuItem"));
            // With the default type, the sector picker is hidden.
            Hides(screen, AppResources.select_sector);

            screen = Do("pick", $"picker \"{Risk("ApprovalRequestType")}\"", Risk("All"));
            // Picking All shows the department picker, which stays empty until a sector is chosen.
            Shows(screen, $"picker \"{AppResources.select_department}\" items: ; selected: none");
            Do("pick", $"picker \"{AppResources.select_sector}\"", "Operations");
            screen = SearchRequests();
            // After Operations is chosen, the department picker holds its placeholder and two
            // departments. The search returns both Operations requests.
            Shows(screen, $"items: [0] {AppResources.select_department}, [1] Infrastructure, [2] Customer Services;", "list (2 rows)");
            Shows(screen, RiskName("App store rejection"), RiskName("Complaint backlog"));

            // Choosing Customer Services narrows the 2 requests to 1.
            Do("pick", $"picker \"{AppResources.select_department}\"", "Customer Services");
            screen = SearchRequests();
            Shows(screen, "list (1 row)", RiskName("Complaint backlog"));

            // Another sector replaces the departments.
            screen = Do("pick", $"picker \"{AppResources.select_sector}\"", "Planning and Development");
            // A new sector replaces the department items and clears the selection back to none.
            Shows(screen, $"items: [0] {AppResources.select_department}, [1] Strategy Office, [2] Projects Office; selected: none");

            // Leaving "All" hides the pickers and drops their choice: the admin's own request is in Operations.
            screen = Do("pick", $"picker \"{Risk("ApprovalRequestType")}\"", Risk("SentFromMe"));
            Hides(screen, AppResources.select_sector);
            screen = SearchRequests();
            Shows(screen, "list (1 row)", RiskName("Complaint backlog"));
        }

        [Fact]
        public void RiskSummary_ClosedRisk_ShowsClosingDetailsAndItsFallbackPlanFile_WithoutApproval()
        {
            Open(AppResources.risk_register);
            var screen = Tap("label \"Data migration errors\"");
            Shows(screen, $"label \"{AppResources.closing_reason}: Closed with success\"");
            Shows(screen, $"label \"{AppResources.closing_details}: All records verified after the third migration run\"");
            Shows(screen, $"label \"{AppResources.risk_closed_at}: ");
            // A closed risk offers no Approve button.
            Hides(screen, "label \"Approve\"");

            // Each plan shows its own failure reason.
            screen = Tap($"label \"{AppResources.contingency_plan}\"");
            // The contingency tab shows only its own failure reason, not the reason belonging to
            // another plan.
            Shows(screen, $"label \"{AppResources.plan_execution_failure_reason}: Not enough reviewers\"");
            Hides(screen, "Too many format variants");

            Tap($"label \"{AppResources.fallback_plan}\"");
            screen = Tap(AppResources.current_fallback_response_plan_file);
            // The screen text records the URL that the fallback plan file link opened.
            Shows(screen, $"-- URL opened: {Address}/PlanFiles/risk11_fallback.txt");
        }

        [Fact]
        public void RiskSummary_ApproveAndReject_OnlyForTheUserItWaitsOn_NoKeepsIt_AndADecidedRequestFails()
        {
            // Request 4 waits on the manager: the admin sees it under "All" but may not decide it.
            Open(Risk("RiskApprovalListMenuItem"));
            Do("pick", $"picker \"{Risk("ApprovalRequestType")}\"", Risk("All"));
            SearchRequests();
            var screen = Tap(RiskName("Complaint backlog"));
            Shows(screen, RiskName("Complaint backlog"));
            // Request 4 waits on the manager, so neither decision button is shown to the admin.
            Hides(screen, "label \"Approve\"", "label \"Reject\"");

            Run("back");
            Tap(RiskName("Cyber attack on the portal"));
            Tap("label \"Reject\"");
            // Answering no to the confirmation leaves the summary page open and the request
            // undecided.
            Answer(AppResources.are_you_sure, AppResources.no);
            Assert.IsType<RiskSummaryPage>(Phone.CurrentPage);

            // Meanwhile the request is decided elsewhere: the app's rejection fails.
            Call("POST", "/api/RiskApprovals/Approve", "{\"RiskApprovalRequestID\":2,\"CurrentUserAccountID\":1}");
            // The request was approved through the API in the meantime, so this rejection reaches
            // the service and fails.
            Tap("label \"Reject\"");
            Answer(AppResources.are_you_sure, AppResources.yes);
            // The failure appears as an alert titled with the error text and carrying the generic
            // message, and the summary page stays open.
            Assert.Equal(AppResources.error, Phone.Alert.Title);
            Answer(AppResources.generic_error);
            Assert.IsType<RiskSummaryPage>(Phone.CurrentPage);
        }
    }
}
