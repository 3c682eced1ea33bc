/*
 * Search, new / edit, conclude and comments, then the search page's paging, pickers and
 * row icons, the new discussion page's refusals, and the comment list's placeholder, date formats
 * and polling.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using calronor.Resx;
using Xunit;

namespace calronor.Tests
{
    /// <summary>
    /// Exercises discussion boards through the search page, the new and edit page and the comment
    /// list page, against the boards and comments in the stub server's data. Search reuses or opens
    /// the search page, and TapIcon taps the first icon line after a row's subject. Comments reads
    /// comment rows from the screen by the date label that precedes each text. Other users'
    /// comments go straight to the server through Comment, and advancing device time lets the open
    /// comment page poll them in and play a sound. DataManager.CurrentlyOpenedDiscussionBoard holds
    /// the open board, and polling stops once it is cleared.
    /// </summary>
    public class DiscussionTests : AppTest
    {
        const string Next = "button \">\"", Prev = "button \"<\"";

        /// <summary>
        /// Opens the search page from home, signing in, only when it isn't current; fails if the
        /// search raises an alert, so failing searches use Do directly.
        /// </summary>
        string Search(string text = null)
        {
            if (!(Phone.CurrentPage is SearchDiscussionBoardPage))
                Open(AppResources.search_discussion_page_title);
            Do("type", "search bar", text);
            var screen = Do("search", "search bar");
            Assert.Null(Phone.Alert);
            return screen;
        }

        /// <summary>
        /// The total label, e.g. Records(11) gives label "&lt;Total_Records&gt;: 11".
        /// </summary>
        string Records(int count) => $"label \"{AppResources.Total_Records}: {count}\"";

        /// <summary>Taps the row's icon (an image resource) after the row's subject.</summary>
        string TapIcon(string subject, string icon) => Tap($"{icon}.png [tap]", $"label \"{subject}\"");

        /// <summary>The texts of the comment rows, top to bottom.</summary>
        string[] Comments(string screen) => Regex.Matches(screen, "label \"(\\d\\d-\\d\\d-\\d{4} [^\"]+)\"\\s+\\d+\\.\\s+label \"([^\"]*)\"")
            .Select(m => m.Groups[2].Value).ToArray();

        [Fact]
        public void SearchDiscussions_TextUnreadTypeAndStatus_EightAPage_WithUnreadBadges()
        {
            var screen = Search();
            // Eleven boards at eight a page give two pages: 8 rows, then 3.
            Shows(screen, "list (8 rows)", "label \"1/2\"", Records(11));
            // A row with unread comments starts with a tappable discussion icon followed by the
            // unread count label.
            Matches(screen, "ic_discussion.png \\[tap\\]\\s+\\d+\\.\\s+label \"1\"\\s+\\d+\\.\\s+label \"Telecom backup link\"");
            Matches(screen, "ic_discussion.png \\[tap\\]\\s+\\d+\\.\\s+label \"Energy price hedging\"");

            screen = Tap(Next);
            Shows(screen, "list (3 rows)", "label \"2/2\"", "label \"Portal launch readiness\"");
            screen = Tap(Prev);
            Shows(screen, "list (8 rows)");

            // Each pick reruns the search; picking "0" chooses the first item, the prompt, and so
            // drops that filter.
            screen = Do("pick", $"[0] {AppResources.select_status}", "Closed");
            Shows(screen, "list (1 row)", "label \"Energy saving ideas\"");
            Do("pick", $"[0] {AppResources.select_status}", "0");
            screen = Do("pick", $"[0] {AppResources.select_type}", "Risk");
            Shows(screen, "list (2 rows)", "label \"Energy price hedging\"", "label \"Telecom backup link\"");
            Do("pick", $"[0] {AppResources.select_type}", "0");

            screen = Search("portal");
            Shows(screen, "list (3 rows)");

            Tap("label \"Unread only\"");
            screen = Search("");
            Shows(screen, "switch on", "list (3 rows)");
            // The unread-only switch applies at the next search: three rows, each with a badge of
            // 1.
            Assert.Equal(3, Regex.Matches(screen, "label \"1\"").Count);
        }

        [Fact]
        public void NewDiscussion_SaveCreates_UpdateChanges_AndTheEditIconLoadsIt()
        {
            var screen = Open(AppResources.new_discussion_page_title);
            Shows(screen, $"button \"{AppResources.save}\"");
            // The empty entry is the subject and the empty editor the description; the member
            // picker is found by its first item.
            Do("type", "entry \"\"", "Budget 2027");
            Do("type", "editor \"\"", "First draft");
            Do("pick", "[0] Sara Haddad", "Omar Khalid");
            Tap($"button \"{AppResources.save}\"");
            Answer(AppResources.operation_successful);
            // A save keeps the page open in edit mode, so the next step uses the update button.
            Assert.Equal(AppResources.edit_discussion_page_title, Phone.CurrentPage.Title);

            Do("type", "editor \"First draft\"", "Second draft");
            Tap($"button \"{AppResources.update}\"");
            Answer(AppResources.operation_successful);

            Run("back");
            screen = Search();
            // The new board makes 11 + 1 = 12 records.
            Shows(screen, Records(12));
            screen = Search("2027");
            Shows(screen, "list (1 row)", "label \"Second draft\"");

            // The edit icon after the new row's subject reopens the board in the same page, loaded
            // with what was saved.
            screen = TapIcon("Budget 2027", "ic_edit_24");
            Assert.IsType<NewDiscussionPage>(Phone.CurrentPage);
            Shows(screen, "entry \"Budget 2027\"", "editor \"Second draft\"", "switch off", "label \"Omar Khalid\"");
            Shows(screen, $"button \"{AppResources.update}\"");
        }

        [Fact]
        public void Conclude_RefusesAnEmptyText_ClosesTheBoard_AndThenShowsTheConclusion()
        {
            Search();
            var screen = TapIcon("Energy price hedging", "ic_conclude");
            // The conclude icon of an open board adds an empty conclusion entry below the row.
            Shows(screen, $"entry \"\" placeholder \"{AppResources.conclusion}\"");

            Tap($"button \"{AppResources.send}\"");
            // An empty conclusion is refused with the text-field alert.
            Answer(AppResources.text_field_error);

            Do("type", $"placeholder \"{AppResources.conclusion}\"", "Lock the tariffs for two years");
            Tap($"button \"{AppResources.send}\"");
            Answer(AppResources.operation_successful);
            screen = Screen;
            Hides(screen, $"placeholder \"{AppResources.conclusion}\"");
            // The closed row shows the checked image and loses its edit icon; the check looks only
            // up to the next row.
            Matches(screen, "label \"Energy price hedging\"\\s+\\d+\\.\\s+image calronor.Resources.ic_checked.png\\s");
            Assert.DoesNotContain("ic_edit_24.png", screen.Substring(screen.IndexOf("Energy price hedging")).Split("row 2")[0]);

            TapIcon("Energy price hedging", "ic_conclude");
            // On a closed board the same icon shows the stored conclusion in an alert.
            Assert.Equal(AppResources.conclusion, Phone.Alert.Title);
            Answer("Lock the tariffs for two years");
        }

        [Fact]
        public void Comments_NewestFiveOldestFirst_ShowMore_Send_AndOthersArriveWithASound()
        {
            Search("readiness");
            // The list icon opens the participant list: the newest five comments oldest first,
            // with load-more above them.
            var screen = TapIcon("Portal launch readiness", "ic_list");
            Assert.IsType<ParticipantListPage>(Phone.CurrentPage);
            Shows(screen, $"label \"{AppResources.load_more}\"");
            Assert.Equal(new[] { "Training material for staff is ready.", "Help desk scripts need one more review.",
                "Load testing passed with 2,000 concurrent users.", "Great, then we keep the launch date.",
                "Communication plan goes out next week." }, Comments(screen));

            // Load more brings the older two, 7 in all, and the label goes when none remain.
            screen = Tap($"label \"{AppResources.load_more}\"");
            Hides(screen, AppResources.load_more);
            Assert.Equal(7, Comments(screen).Length);
            Assert.Equal("Please add your open points for the go-live checklist.", Comments(screen)[0]);

            Tap($"button \"{AppResources.send}\"");
            // An empty comment is refused before anything is sent.
            Answer(AppResources.text_field_error);

            Do("type", $"placeholder \"{AppResources.comment}\"", "See you at the launch");
            screen = Tap($"button \"{AppResources.send}\"");
            // After sending, the entry is emptied and the comment appended last; the user's own
            // comment plays no sound.
            Shows(screen, $"entry \"\" placeholder \"{AppResources.comment}\"");
            Assert.Equal("See you at the launch", Comments(screen).Last());
            Assert.Empty(Phone.SoundsPlayed);

            // User 3 posts on board 1; ten seconds of device time let polling fetch it, 8 + 1 = 9
            // rows, with the writer's name above it and one sound.
            Comment(1, 3, "Load test report attached");
            Phone.AdvanceTime(TimeSpan.FromSeconds(10));
            screen = Screen;
            Assert.Equal(9, Comments(screen).Length);
            Assert.Equal("Load test report attached", Comments(screen).Last());
            Matches(screen, "label \"Lina Nasser\"\\s+\\d+\\.\\s+label \"[^\"]+\"\\s+\\d+\\.\\s+label \"Load test report attached\"");
            Assert.Equal(new[] { "send.wav" }, Phone.SoundsPlayed);

            // Back from a notification's page, the board is polled again, once.
            Run("open " + App.EXTRA_IS_DISCUSSION_BOARD_NOTIFICATION);
            // Opening a notification's page and coming back starts polling again, yet the next
            // comment arrives only once: 10 rows.
            Run("back");
            Comment(1, 3, "Slides are shared");
            Phone.AdvanceTime(TimeSpan.FromSeconds(10));
            Assert.Equal(new[] { "Load test report attached", "Slides are shared" }, Comments(Screen).TakeLast(2));
            Assert.Equal(10, Comments(Screen).Length);
        }

        [Fact]
        public void SearchPaging_PrevAndNextEnableByPage_ANewSearchStartsAtPageOne_AndOnePageHidesThem()
        {
            var screen = Search();
            // On page 1 Prev is disabled and Next enabled; page 2 is the opposite.
            Shows(screen, $"{Prev} (disabled)");
            Hides(screen, $"{Next} (disabled)");
            screen = Tap(Next);
            Shows(screen, $"{Next} (disabled)");
            Hides(screen, $"{Prev} (disabled)");

            screen = Search();
            // A new search made on page 2 starts again at page 1.
            Shows(screen, "label \"1/2\"", $"{Prev} (disabled)", "list (8 rows)");

            // A new search or a page change that fails shows the error, and the page can search again.
            Settings.WebServiceAddress = Address + "/down";
            // The address is read at each call, so changing the setting sends the next search and
            // the next page change to a wrong path.
            Do("search", "search bar");
            Answer(AppResources.wrong_endpoint);
            Tap(Next);
            Answer(AppResources.wrong_endpoint);
            Settings.WebServiceAddress = Address + "/api";

            screen = Search("no such subject");
            // No match hides the list, the paging buttons and the page label, and shows the
            // no-items text.
            Hides(screen, "list (", Next, "label \"1/2\"");
            Shows(screen, $"label \"{AppResources.no_items_found}\"");

            screen = Search("drill");
            // One page of results hides Next.
            Shows(screen, "list (1 row)");
            Hides(screen, Next);
        }

        [Fact]
        public void SearchPickers_CombineOnThePage_NoMatchShowsTheMessage_AndIconsFollowCreatorAndStatus()
        {
            var screen = Search();
            // The admin created "Energy price hedging": conclude, list and edit icons. The manager created
            // "Telecom backup link": only the list icon. "Energy saving ideas" is closed: conclude (to read) and list.
            Matches(screen, "Energy price hedging\"\\s+\\d+\\.\\s+label \"[^\"]+\"\\s+\\d+\\.\\s+image calronor.Resources.ic_conclude.png \\[tap\\]\\s+"
                + "\\d+\\.\\s+image calronor.Resources.ic_list.png \\[tap\\]\\s+\\d+\\.\\s+image calronor.Resources.ic_edit_24.png");
            Matches(screen, "Telecom backup link\"\\s+\\d+\\.\\s+label \"[^\"]+\"\\s+\\d+\\.\\s+image calronor.Resources.ic_list.png \\[tap\\]\\s+\\d+\\.\\s+row 3");
            Matches(screen, "ic_checked.png\\s+\\d+\\.\\s+label \"[^\"]+\"\\s+\\d+\\.\\s+image calronor.Resources.ic_conclude.png \\[tap\\]\\s+"
                + "\\d+\\.\\s+image calronor.Resources.ic_list.png \\[tap\\]\\s+\\d+\\.\\s+row 7");

            Do("pick", $"[0] {AppResources.select_type}", "Risk");
            // Filters combine: Risk and Closed match none, Risk and Open match 2; picking the type
            // prompt drops the type and keeps Open, 7 rows.
            screen = Do("pick", $"[0] {AppResources.select_status}", "Closed");
            Hides(screen, "list (");
            Shows(screen, $"label \"{AppResources.no_items_found}\"");
            screen = Do("pick", $"[0] {AppResources.select_status}", "Open");
            Shows(screen, "list (2 rows)");
            screen = Do("pick", $"[0] {AppResources.select_type}", AppResources.select_type);
            Shows(screen, "list (7 rows)");
        }

        [Fact]
        public void SearchBadge_OpensTheComments_AndIsGoneOnReturn()
        {
            Search("telecom");
            // The unread badge opens the comments and marks them read; back on the search page the
            // count label is gone.
            var screen = Tap("ic_discussion.png [tap]");
            Assert.IsType<ParticipantListPage>(Phone.CurrentPage);
            Assert.Equal(new[] { "Two providers sent offers." }, Comments(screen));

            screen = Run("back");
            Hides(screen, "label \"1\"");
            Tap("ic_discussion.png [tap]");
            // Without unread comments the discussion image no longer opens the list, so the page
            // stays.
            Assert.IsType<SearchDiscussionBoardPage>(Phone.CurrentPage);
        }

        [Fact]
        public void NewDiscussion_RefusesEmptyFieldsAndNoMembers_PublicNeedsNone()
        {
            Open(AppResources.new_discussion_page_title);
            // Both texts are required: first both empty, then the description empty.
            Tap($"button \"{AppResources.save}\"");
            Answer(AppResources.text_fields_error);
            Do("type", "entry \"\"", "Office move");
            Tap($"button \"{AppResources.save}\"");
            Answer(AppResources.text_fields_error);

            Do("type", "editor \"\"", "Which floor?");
            Tap($"button \"{AppResources.save}\"");
            // Filled texts without a member and without public are refused with another message.
            Answer(AppResources.either_mark_public_or_select);

            // A member taken off again goes back to the picker.
            var screen = Do("pick", "[0] Sara Haddad", "Lina Nasser");
            Hides(screen, "Lina Nasser,");
            // Delete takes the only member off and puts it back in the picker, leaving nothing
            // selected.
            screen = Tap($"label \"{AppResources.delete}\"");
            Shows(screen, "[3] Lina Nasser; selected: none");
            Tap($"button \"{AppResources.save}\"");
            Answer(AppResources.either_mark_public_or_select);

            // Public hides the member picker, and a save needs no member.
            screen = Tap("label \"Public\"");
            Shows(screen, "switch on");
            Hides(screen, "Sara Haddad");
            Tap($"button \"{AppResources.save}\"");
            Answer(AppResources.operation_successful);
            Assert.Equal(AppResources.edit_discussion_page_title, Phone.CurrentPage.Title);
        }

        [Fact]
        public void Comments_DatesAsTheServerGivesThem_NewestPageWithMilliseconds_OlderPagesWithout_PlaceholderWhileFiveCome()
        {
            // Four more comments from user 2 make 11 on board 1.
            for (int i = 1; i <= 4; i++)
                Comment(1, 2, "Extra point " + i);
            // Reads every comment from the server with a start date far in the past, then reverses
            // the list so index 0 is the oldest.
            var all = JsonDocument.Parse(Call("GET", "/api/DiscussionBoards/1/Comments?userId=4&from=01-01-2000-12-00-00-000-AM")).RootElement
                .EnumerateArray().Select(c => (Text: c.GetProperty("Text").GetString(), At: c.GetProperty("CreatedAt").GetString())).Reverse().ToList();
            Assert.Equal(11, all.Count);

            Search("readiness");
            var screen = TapIcon("Portal launch readiness", "ic_list");
            // The first page is the newest five, all.Skip(6) of 11, dated exactly as the server
            // sends them, milliseconds included.
            Assert.Equal(all.Skip(6).Select(c => c.Text), Comments(screen));
            foreach (var c in all.Skip(6))
                Shows(screen, $"label \"{c.At}\"");

            // Five older ones: the placeholder stays above them.
            screen = Tap($"label \"{AppResources.load_more}\"");
            // Row 1 stays a tappable placeholder above the next five because more remain.
            Shows(screen, $"row 1 [tap]");
            Assert.True(Find(screen, AppResources.load_more) < Find(screen, all[1].Text), screen);
            Assert.Equal(all.Skip(1).Select(c => c.Text), Comments(screen));
            foreach (var c in all.Skip(1).Take(5))
                Shows(screen, $"label \"{Regex.Replace(c.At, ":\\d{3} ", " ")}\"");

            // The last page holds one: 5 + 5 + 1 = 11, and the label goes.
            screen = Tap($"label \"{AppResources.load_more}\"");
            Hides(screen, AppResources.load_more);
            Assert.Equal(all.Select(c => c.Text), Comments(screen));
        }

        [Fact]
        public void Comments_EmptyBoardShowsTheMessage_FewerThanFiveNoPlaceholder_PollingEndsWhenTheBoardCloses()
        {
            Search("hedging");
            // A board without comments shows the no-items text instead of a list.
            var screen = TapIcon("Energy price hedging", "ic_list");
            Hides(screen, "list (");
            Shows(screen, $"label \"{AppResources.no_items_found}\"");
            Run("back");

            Search("vendor");
            // Two comments, fewer than five, so no load-more label.
            screen = TapIcon("Vendor delay on the portal", "ic_list");
            Hides(screen, AppResources.load_more);
            Assert.Equal(new[] { "The vendor missed the second milestone.", "We should apply the penalty clause." }, Comments(screen));
            // The open comment page records its board id, and going back clears it.
            Assert.Equal(2, DataManager.CurrentlyOpenedDiscussionBoard);

            Run("back");
            Assert.Null(DataManager.CurrentlyOpenedDiscussionBoard);
            Comment(2, 3, "Any news?");
            // With no board open, a new comment on board 2 plays no sound even after 30 seconds of
            // polling time.
            Phone.AdvanceTime(TimeSpan.FromSeconds(30));
            Assert.Empty(Phone.SoundsPlayed);
        }
    }
}
