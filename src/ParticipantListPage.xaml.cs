/*
 * Shows a discussion board's comments as a chat-style list, oldest at the top, with a "load more"
 * placeholder row at index 0 while older comments may exist. The constructor requests the latest
 * comments and BindList fills the list. FromDate then holds the newest shown comment's timestamp,
 * so later fetches (the ten-second poll and the refresh after posting) ask only for newer comments
 * and append them. Tapping while the placeholder is present fetches comments older than the oldest
 * shown one and inserts them under it. UserColorMap and CurrentColorIndex give each author one
 * colour for the page's lifetime.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using calronor.Utils;

namespace calronor
{
    public partial class ParticipantListPage : ContentPage
    {
        /// <summary>
        /// Layout of CreatedAt and RawDate strings in responses, parsed with the invariant culture.
        /// </summary>
        private const string RECIEVING_DATE_FORMAT = "dd-MM-yyyy hh:mm:ss:fff tt";
        /// <summary>
        /// Layout of dates sent to Webservices; FormatDateWithTime converts the receiving layout
        /// into this one.
        /// </summary>
        private const string SENDING_DATE_FORMAT = "dd-MM-yyyy-hh-mm-ss-fff-tt";

        /// <summary>
        /// Lower bound for polling; "-" is passed as no bound until BindList or FetchList sets it
        /// to the newest comment's time.
        /// </summary>
        private string FromDate = "-";
        /// <summary>
        /// Read by TimerCallBack; OnDisappearing clears it, which ends the ten-second poll at its
        /// next tick, and OnAppearing sets it again.
        /// </summary>
        private bool IsTimerRunning = true;
        /// <summary>
        /// Counts the polls that OnAppearing started; one from an earlier visit ends at its next tick.
        /// </summary>
        private int TimerCount;

        /// <summary>
        /// Author id to colour; an author keeps the first colour assigned, even when later fetches
        /// repeat them.
        /// </summary>
        private Dictionary<int, Color> UserColorMap;
        /// <summary>
        /// Next slot in USER_COLORS, wrapped back to 0 after the last one.
        /// </summary>
        private int CurrentColorIndex;

        private readonly int DiscussionBoardID;

        /// <summary>
        /// Index 0 may hold the load-more placeholder; every other row is a comment, oldest first.
        /// </summary>
        private ObservableCollection<ParticipantViewModel> ParticipantList;

        private Entry CommentEntry;

        /// <summary>
        /// Palette cycled in order by PopulateColors.
        /// </summary>
        static Color[] USER_COLORS = new Color[] {
            Color.FromHex("3F51B5"),
            Color.FromHex("000000"),
            Color.FromHex("428bca"),
            Color.FromHex("f0ad4e"),
            Color.FromHex("00b0ea"),
            Color.FromHex("2a6d82"),
        };

        /// <summary>
        /// With isOpen false the entry and send button are hidden, so the board can only be read
        /// here.
        /// </summary>
        public ParticipantListPage(bool isOpen, int discBoardID)
        {
            InitializeComponent();

            CommentEntry = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = Resx.AppResources.comment,
                HorizontalTextAlignment = DataManager.IsArabic ? TextAlignment.End : TextAlignment.Start
            };
            var sendButton = new Button
            {
                Text = Resx.AppResources.send,
                HorizontalOptions = DataManager.IsArabic ? LayoutOptions.Start : LayoutOptions.End
            };
            sendButton.Clicked += Handle_Send_Clicked;

            // When DataManager.IsArabic is set, the button goes first so it sits at the leading
            // edge of a right-to-left row.
            if (DataManager.IsArabic)
            {
                CommentSection.Children.Add(sendButton);
                CommentSection.Children.Add(CommentEntry);
            }
            else
            {
                CommentSection.Children.Add(CommentEntry);
                CommentSection.Children.Add(sendButton);
            }

            DiscussionBoardID = discBoardID;
            CommentSection.IsVisible = isOpen;

            UserColorMap = new Dictionary<int, Color>();

            ParticipantList = new ObservableCollection<ParticipantViewModel>();
            // Starts with a placeholder so a first page of five or more keeps it; SetShowMore
            // removes it when the page is shorter.
            ParticipantList.Add(new ParticipantViewModel { IsLoadMoreVisible = true, IsContentVisible = false });

            ParticipantsListView.ItemTemplate = new DataTemplate(() =>
            {
                return new ParticipantCustomCell();
            });
            ParticipantsListView.ItemsSource = ParticipantList;

            // "-" for both dates requests the first page with no bounds; the response goes to
            // BindList.
            Webservices.getParticipantsFor(DiscussionBoardID, "-", "-", BindList);
        }

        /// <summary>
        /// On failure nothing changes. A page of five or more comments keeps the placeholder, the
        /// comments are appended, the list scrolls to the end after one second, and FromDate moves
        /// to the newest comment.
        /// </summary>
        private void BindList(bool isSuccess, bool isCachedData, string response) {
            if (isSuccess)
            {
                var comments = AppUtils.fromJson<List<EDiscussionBoardParticipant>>(response);

                ToggleEmptyMessage(comments.Count == 0);

                if (comments.Count > 0)
                {
                    PopulateColors(comments);
                    SetShowMore(comments.Count >= Constants.PARTICIPANT_PAGE_SIZE);
                    PrepareListView(comments);

                    Device.StartTimer(TimeSpan.FromSeconds(1), ScrollToBottom);

                    // The last row is the newest comment because PrepareListView reversed the
                    // response before appending.
                    var latest = ParticipantList[ParticipantList.Count - 1].RawDate;
                    FromDate = FormatDateWithTime(latest);
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            DataManager.CurrentlyOpenedDiscussionBoard = DiscussionBoardID;

            // The callback returns IsTimerRunning, so the timer repeats every ten seconds until
            // that flag is false or a later visit started its own timer.
            IsTimerRunning = true;
            int timer = ++TimerCount;
            Device.StartTimer(TimeSpan.FromSeconds(10), () => timer == TimerCount && TimerCallBack());
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DataManager.CurrentlyOpenedDiscussionBoard = null;

            IsTimerRunning = false;
        }

        /// <summary>
        /// Returning false makes Device.StartTimer run this only once. Callers start it only after
        /// adding rows, so the list is never empty here.
        /// </summary>
        private bool ScrollToBottom()
        {
            var item = ParticipantList[ParticipantList.Count - 1];
            ParticipantsListView.ScrollTo(item, ScrollToPosition.MakeVisible, true);
            return false;
        }

        /// <summary>
        /// Example: "05-03-2017 02:30:15:250 PM" becomes "05-03-2017-02-30-15-250-PM". ParseExact
        /// throws FormatException if the input doesn't match the receiving layout exactly.
        /// </summary>
        public static string FormatDateWithTime(string date)
        {
            var culture = CultureInfo.InvariantCulture;
            var parsedDate = DateTime.ParseExact(date, RECIEVING_DATE_FORMAT, culture);

            return parsedDate.ToString(SENDING_DATE_FORMAT, new CultureInfo("en-US"));
        }

        /// <summary>
        /// The text is set on every call, but it is only visible when isEmpty is true.
        /// </summary>
        private void ToggleEmptyMessage(bool isEmpty)
        {
            ParticipantsListView.IsVisible = !isEmpty;
            TextMessage.IsVisible = isEmpty;

            TextMessage.Text = Resx.AppResources.no_items_found;
        }

        /// <summary>
        /// Example: with seven new authors, the first six take the six palette colours in order and
        /// the seventh takes the first colour again. Each item's SelectedColor is filled here, so
        /// this must run before PrepareListView reads it.
        /// </summary>
        private void PopulateColors(List<EDiscussionBoardParticipant> list)
        {
            foreach (var item in list)
            {
                if (!UserColorMap.ContainsKey(item.CreatedBy))
                {
                    var color = USER_COLORS[CurrentColorIndex];
                    UserColorMap.Add(item.CreatedBy, color);

                    CurrentColorIndex++;
                    CurrentColorIndex %= USER_COLORS.Length;
                }

                item.SelectedColor = UserColorMap[item.CreatedBy];
            }
        }

        /// <summary>
        /// Keeps at most one placeholder at index 0. It inserts one only when index 0 is not
        /// already a placeholder, and removes one only when it is.
        /// </summary>
        private void SetShowMore(bool showMore) {
            if (showMore)
            {
                if (ParticipantList.Count <= 0 || !ParticipantList[0].IsLoadMoreVisible)
                {
                    ParticipantList.Insert(0, new ParticipantViewModel { IsLoadMoreVisible = true, IsContentVisible = false });
                }

                ParticipantList[0].IsLoadMoreVisible = true;
                ParticipantList[0].IsContentVisible = false;

            }
            else
            {
                if (ParticipantList.Count  > 0 && ParticipantList[0].IsLoadMoreVisible)
                {
                    ParticipantList.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Reverses the caller's list in place, so the response's first item is appended last.
        /// FetchList relies on that order afterwards. ParticipantDate is parsed and rendered again
        /// in the same layout, with the en-US culture.
        /// </summary>
        private void PrepareListView(List<EDiscussionBoardParticipant> list)
        {
            list.Reverse();

            foreach (var item in list)
            {
                ParticipantList.Add(new ParticipantViewModel
                {
                    Name = item.CreatedByName,
                    NameColor = item.SelectedColor,
                    ParticipantDate = DateTime.ParseExact(item.CreatedAt, RECIEVING_DATE_FORMAT, CultureInfo.InvariantCulture)
                        .ToString(RECIEVING_DATE_FORMAT, new CultureInfo("en-US")),
                    RawDate = item.CreatedAt,
                    Description = item.Text,
                    IsContentVisible = true,
                    IsLoadMoreVisible = false
                });
            }
        }

        void Handle_Send_Clicked(object sender, EventArgs e)
        {
            // An empty entry raises an alert and nothing is posted.
            if (string.IsNullOrEmpty(CommentEntry.Text))
            {
                DisplayAlert(Resx.AppResources.error, Resx.AppResources.text_field_error, Resx.AppResources.okay);
                return;
            }

            var comment = new EDiscussionBoardParticipant
            {
                DiscussionBoardId = DiscussionBoardID,
                CreatedBy = DataManager.CurrentUserAccount.UserAccountId,
                Text = CommentEntry.Text
            };

            // On success the entry is cleared and FetchList(false) appends the new comment without
            // the sound. On failure the text stays in the entry.
            Webservices.postParticipant(AppUtils.toJson(comment), delegate (bool isSuccess, bool isCachedData, string response)
            {
                if (isSuccess) {
                    CommentEntry.Text = string.Empty;
                    FetchList(false);
                }
            });
        }

        /// <summary>
        /// Requests comments from FromDate up to now. Only the ten-second poll passes playMusic
        /// true; a successful post passes false.
        /// </summary>
        private void FetchList(bool playMusic) {

            Webservices.getParticipantsFor(DiscussionBoardID, FromDate, DateTime.Now.ToString(SENDING_DATE_FORMAT, new CultureInfo("en-US")), delegate (bool isSuccess, bool isCachedData, string response)
            {
                if (isSuccess)
                {
                    var comments = AppUtils.fromJson <List<EDiscussionBoardParticipant>> (response);

                    if (comments.Count > 0) {
                        // Always passes false here, so a list hidden by an empty first load
                        // becomes visible once new comments arrive.
                        ToggleEmptyMessage(comments.Count == 0);
                        PopulateColors(comments);
                        PrepareListView(comments);

                        Device.StartTimer(TimeSpan.FromSeconds(1), ScrollToBottom);

                        // PrepareListView reversed comments in place, so its last element is the
                        // row just appended at the end of the list.
                        FromDate = FormatDateWithTime(comments[comments.Count - 1].CreatedAt);

                        if (playMusic)
                        {
                            DependencyService.Get<Utils.IAudio>().PlayWavFile("send.wav");
                        }
                    }
                }
            });
        }

        /// <summary>
        /// The return value tells Device.StartTimer whether to schedule the next tick.
        /// </summary>
        private bool TimerCallBack()
        {
            if (IsTimerRunning)
            {
                FetchList(true);
            }

            return IsTimerRunning;
        }

        /// <summary>
        /// Clearing the selection lets the same row be tapped again. A tap on any row triggers the
        /// fetch, but only while index 0 is the placeholder and at least one comment row follows
        /// it.
        /// </summary>
        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ParticipantsListView.SelectedItem = null;

            if (ParticipantList.Count > 1 && ParticipantList[0].IsLoadMoreVisible)
            {
                // ParticipantList[1] is the oldest shown comment; its time is the upper bound, and
                // "-" leaves the lower bound open.
                string toDate = FormatDateWithTime(ParticipantList[1].RawDate);

                Webservices.getParticipantsFor(DiscussionBoardID, "-", toDate, delegate (bool isSuccess, bool isCachedData, string response)
                {
                    if (isSuccess)
                    {
                        var comments = AppUtils.fromJson<List<EDiscussionBoardParticipant>>(response);

                        // Runs before inserting, so startIndex reflects whether the placeholder
                        // survived a page shorter than five.
                        SetShowMore(comments.Count >= Constants.PARTICIPANT_PAGE_SIZE);

                        if (comments.Count > 0)
                        {
                            PopulateColors(comments);
                            var startIndex = ParticipantList[0].IsLoadMoreVisible ? 1 : 0;

                            foreach (var item in comments)
                            {
                                // Inserting each comment at the same index reverses the response
                                // order, matching PrepareListView. These dates are shown without
                                // milliseconds.
                                ParticipantList.Insert(startIndex, new ParticipantViewModel
                                {
                                    Name = item.CreatedByName,
                                    NameColor = item.SelectedColor,
                                    ParticipantDate = DateTime.ParseExact(item.CreatedAt, RECIEVING_DATE_FORMAT, CultureInfo.InvariantCulture)
                                        .ToString("dd-MM-yyyy hh:mm:ss tt", new CultureInfo("en-US")),
                                    RawDate = item.CreatedAt,
                                    Description = item.Text,
                                    IsContentVisible = true,
                                    IsLoadMoreVisible = false
                                });
                            }
                        }
                    }
                });
            }
        }
    }

    /// <summary>
    /// Every row holds both the comment content and the load-more label; the bindings show one or
    /// the other by the view model's flags.
    /// </summary>
    class ParticipantCustomCell : ViewCell
    {
        public ParticipantCustomCell()
        {
            var stackLayout = new StackLayout { Padding = 5, Spacing = 4, BackgroundColor = Color.White, HorizontalOptions = LayoutOptions.FillAndExpand };

            var labelMore = new Label
            {
                Text = Resx.AppResources.load_more,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromHex("2367a9")
                
            };
            labelMore.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoadMoreVisible"));

            var name = new Label
            { 
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = AppUtils.GetSystemFontSize(NamedSize.Medium),
                HorizontalTextAlignment = AppUtils.GetTextAlignment(),
                FontAttributes = FontAttributes.Bold,
            };
            name.SetBinding(Label.TextProperty, new Binding("Name"));
            name.SetBinding(Label.TextColorProperty, new Binding("NameColor"));

            var date = new Label
            {
                HorizontalOptions = DataManager.IsArabic ? LayoutOptions.Start : LayoutOptions.End,
                FontSize = AppUtils.GetSystemFontSize(NamedSize.Medium) - 3,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Italic
            };
            date.SetBinding(Label.TextProperty, new Binding("ParticipantDate"));

            var descLabel = new Label
            {
                FontSize = AppUtils.GetSystemFontSize(NamedSize.Medium),
                TextColor = Color.Black,
                HorizontalTextAlignment = AppUtils.GetTextAlignment()
            };
            descLabel.SetBinding(Label.TextProperty, new Binding("Description"));

            var header = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal };
            var InnerContainer = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };

            InnerContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsContentVisible"));

            if (DataManager.IsArabic)
            {
                header.Children.Add(date);
                header.Children.Add(name);
            }
            else
            {
                header.Children.Add(name);
                header.Children.Add(date);
            }

            InnerContainer.Children.Add(header);
            InnerContainer.Children.Add(descLabel);

            //add the children to the final parent container
            stackLayout.Children.Add(InnerContainer);
            stackLayout.Children.Add(labelMore);

            this.View = stackLayout;
        }
    }

    /// <summary>
    /// Placeholder rows have IsLoadMoreVisible true and IsContentVisible false; comment rows have
    /// the reverse.
    /// </summary>
    class ParticipantViewModel
    {
        public string Name { get; set; }
        public Color NameColor { get; set; }
        public string ParticipantDate { get; set; }
        public string RawDate { get; set; }
        public string Description { get; set; }
        public bool IsLoadMoreVisible { get; set; }
        public bool IsContentVisible { get; set; }
    }

    /// <summary>
    /// Shape of a comment in JSON responses and posts; SelectedColor is filled locally by
    /// PopulateColors.
    /// </summary>
    public class EDiscussionBoardParticipant
    {
        public int DiscussionBoardParticipantId { get; set; }
        public string Text { get; set; }

        public int CreatedBy { get; set; }

        public string CreatedByName { get; set; }

        public string CreatedAt { get; set; }

        public int DiscussionBoardId { get; set; }
        public Color SelectedColor { get; set; }
    }
}
