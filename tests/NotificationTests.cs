/*
 * The background notifications, then the rules by which App counts unseen items: counts
 * that changed, the open board, unchanged saved data, and IDs under another type or code.
 */
using System;
using System.Linq;
using calronor.Pages.RiskManagement;
using calronor.Resx;
using Xunit;

namespace calronor.Tests
{
    public class NotificationTests : AppTest
    {
        /// <summary>Lets one tick of the app's ten-second timer pass; returns the messages of the notifications it raised.</summary>
        string[] Tick()
        {
            int before = Phone.Notifications.Count;
            Phone.AdvanceTime(TimeSpan.FromSeconds(10));
            return Phone.Notifications.Skip(before).Select(n => n.Message).ToArray();
        }

        static string Discussions(int count) => $"Hi, you have {count} new discussion notifications";

        static string Risks(int count) => $"Hi, you have {count} new risk notifications";

        void OpenComments(string subject)
        {
            Open(AppResources.search_discussion_page_title);
            Do("type", "search bar", subject);
            Do("search", "search bar");
            Tap("ic_list.png [tap]", $"label \"{subject}\"");
            Assert.IsType<ParticipantListPage>(Phone.CurrentPage);
        }

        [Fact]
        public void BackgroundNotifications_OneForEachKind_AndTappingThemOpensTheirLists()
        {
            SignIn();
            // The admin has three unread board alerts, two requests to decide and one risk to close.
            Assert.Equal(new[] { Discussions(3), Risks(3) }, Tick().OrderBy(m => m));
            var board = Phone.Notifications.Single(n => n.ExtraInfo == App.EXTRA_IS_DISCUSSION_BOARD_NOTIFICATION);
            Assert.Equal((AppResources.discussion_board_notification_title, App.DISCUSSION_BOARD_NOTIFICATION_ID), (board.Title, board.Id));
            var risk = Phone.Notifications.Single(n => n.ExtraInfo == App.EXTRA_IS_RISK_APPROVAL_NOTIFICATION);
            Assert.Equal((AppResources.risk_approval_notification_title, App.APPROVAL_RISK_NOTIFICATION_ID), (risk.Title, risk.Id));

            // Nothing new: nothing raised.
            Assert.Empty(Tick());

            // A tick whose calls fail raises nothing and keeps the stored answers to compare with.
            var stored = (Settings.LastSendNotification, Settings.LastRiskApprovalNotification);
            Settings.WebServiceAddress = Address + "/down";
            Assert.Empty(Tick());
            Assert.Equal(stored, (Settings.LastSendNotification, Settings.LastRiskApprovalNotification));
            Settings.WebServiceAddress = Address + "/api";
            Assert.Empty(Tick());

            var screen = Run("open " + App.EXTRA_IS_DISCUSSION_BOARD_NOTIFICATION);
            Assert.IsType<SearchDiscussionBoardPage>(Phone.CurrentPage);
            Shows(screen, "switch on", "list (3 rows)", "label \"Portal launch readiness\"", "label \"Vendor delay on the portal\"", "label \"Telecom backup link\"");

            Run("back");
            screen = Run("open " + App.EXTRA_IS_RISK_APPROVAL_NOTIFICATION);
            Assert.IsType<RiskApprovalRequestListPage>(Phone.CurrentPage);
            Shows(screen, "list (2 rows)", $"{Risk("PendingAtMe")}\"", "(disabled)");
        }

        [Fact]
        public void BoardAlerts_SavedEntriesMatchByTypeBoardAndCount_AGrownCountCountsWhole_FewerRaiseNothing()
        {
            SignIn();
            // Saved: board 2's alert as it is now, and board 1's count under another type.
            Settings.LastSendNotification = "[{\"DiscussionBoardNotificationTypeID\":1,\"EntityID\":2,\"NotificationsCount\":1}," +
                "{\"DiscussionBoardNotificationTypeID\":1,\"EntityID\":1,\"NotificationsCount\":1}]";
            Assert.Contains(Discussions(2), Tick());

            // Two more comments on board 1: its count goes from 1 to 3, and all 3 count as new.
            Comment(1, 3, "First");
            Comment(1, 4, "Second");
            Assert.Equal(new[] { Discussions(3) }, Tick());

            // Reading board 10 drops its alert: what is left was seen before.
            OpenComments("Telecom backup link");
            Run("back");
            Assert.Empty(Tick());
        }

        [Fact]
        public void BoardAlerts_NewCommentsOnTheOpenBoardDoNotCount_ItsOtherAlertsDo()
        {
            SignIn();
            OpenComments("Telecom backup link");
            // While the admin reads board 10, the manager comments twice and closes it.
            Comment(10, 3, "Offer A is cheaper");
            Comment(10, 3, "Going with offer A");
            Call("POST", "/api/DiscussionBoards/Conclusion", "{\"DiscussionBoardId\":10,\"ResultSummary\":\"Offer A\",\"UserAccountId\":3}");

            // Boards 1 and 2 (one each) and the closing of board 10 (one); not the two comments.
            Assert.Contains(Discussions(3), Tick());
        }

        [Fact]
        public void WorkActions_IDsCountOnlyUnderTheirOwnCode_AndFewerRaiseNothing()
        {
            SignIn();
            // Saved: risk 1 to close (seen), and request IDs 1 and 2 but under the other code.
            Settings.LastRiskApprovalNotification = "[{\"WorkActionCode\":\"RISK_TO_BE_CLOSED_IN_NEXT_MONTH\",\"WorkActionItemIDs\":[\"1\",\"2\"]}]";
            Assert.Contains(Risks(2), Tick());

            // A request decided elsewhere leaves the list: nothing new.
            Call("POST", "/api/RiskApprovals/Approve", "{\"RiskApprovalRequestID\":2,\"CurrentUserAccountID\":1}");
            Assert.DoesNotContain(Tick(), m => m.Contains("risk"));
            Assert.Contains("\"1\"", Settings.LastRiskApprovalNotification);
            Assert.DoesNotContain("\"2\"", Settings.LastRiskApprovalNotification);
        }
    }
}
