/*
 * Builds one row of a discussion board list and wires its taps to navigation and web calls. Each
 * row binds to a DiscussionBoardViewModel and shows a logo with a participant-count badge beside
 * the subject, description and closed tick. Below that sit the conclude, list and edit icons, then
 * a conclusion entry that starts hidden. Tap handlers read the tapped view's BindingContext as the
 * row's view model and use the static CurrentPage and Navigation on DiscussionBoardViewModel, so
 * both must be set before any tap. Layout order and alignment are mirrored when
 * DataManager.IsArabic is true.
 */
using Xamarin.Forms;
using System.Resources;

using calronor.Resx;

namespace calronor
{
    class DiscussionBoardCustomCell : ViewCell
    {
        public DiscussionBoardCustomCell()
        {
            // Root of the cell, stacking the header, the action icons and the conclusion row from
            // top to bottom.
            var layout = new StackLayout
            {
                Padding = 5,
                Spacing = 4
            };

            var headerLayout = new StackLayout
            {
                HorizontalOptions = DataManager.IsArabic ? LayoutOptions.EndAndExpand : LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            // Side length of the square count badge drawn over the logo.
            double badgeSize = 20;

            // The container is 60x60 while the image is 50x50, leaving room around the logo. The
            // badge is added without layout bounds, so it sits at the container's top-left corner,
            // over the image.
            var logoLayout = new AbsoluteLayout
            {
                WidthRequest = 60,
                HeightRequest = 60,
                HorizontalOptions = LayoutOptions.Start
            };

            var logoImage = new Image
            {
                WidthRequest = 50,
                HeightRequest = 50,
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromResource("calronor.Resources.ic_discussion.png")
            };

            var logoLabel = new Label
            {
                FontSize = 10,
                TextColor = Color.White,
                BackgroundColor = Color.FromHex("#d1403c"),
                WidthRequest = badgeSize,
                HeightRequest = badgeSize,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Badge text and visibility come from the view model, so rows with no pending count
            // show no badge.
            logoLabel.SetBinding(Label.TextProperty, "ParticipantCount");
            logoLabel.SetBinding(VisualElement.IsVisibleProperty, "ParticipantCountVisible");

            logoLayout.Children.Add(logoImage);
            logoLayout.Children.Add(logoLabel);

            var textLayout = new StackLayout
            {
                HorizontalOptions = DataManager.IsArabic ? LayoutOptions.EndAndExpand : LayoutOptions.StartAndExpand
            };

            var subjectLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = DataManager.IsArabic ? LayoutOptions.EndAndExpand : LayoutOptions.StartAndExpand
            };

            // Subject and description use the app's medium system font size and its
            // locale-dependent text alignment.
            var subjectLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = AppUtils.GetSystemFontSize(NamedSize.Medium),
                HorizontalTextAlignment = AppUtils.GetTextAlignment(),
                TextColor = Color.Black
            };
            subjectLabel.SetBinding(Label.TextProperty, "Subject");

            var descriptionLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = AppUtils.GetSystemFontSize(NamedSize.Medium),
                HorizontalTextAlignment = AppUtils.GetTextAlignment(),
                TextColor = Color.Black
            };
            descriptionLabel.SetBinding(Label.TextProperty, "Description");

            // The closed tick is 20 units on large-width screens and 10 otherwise.
            var checkedImage = new Image
            {
                Source = ImageSource.FromResource("calronor.Resources.ic_checked.png"),
                WidthRequest = Settings.CurrentScreenSize == Settings.ScreenSize.largeWidth ? 20 : 10,
                HeightRequest = Settings.CurrentScreenSize == Settings.ScreenSize.largeWidth ? 20 : 10,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = DataManager.IsArabic ? LayoutOptions.StartAndExpand : LayoutOptions.End
            };
            // The tick shows only for closed boards.
            checkedImage.SetBinding(VisualElement.IsVisibleProperty, "IsClosed");

            subjectLayout.Children.Add(subjectLabel);
            subjectLayout.Children.Add(checkedImage);
            textLayout.Children.Add(subjectLayout);
            textLayout.Children.Add(descriptionLabel);

            // Children are added in reverse for Arabic so the logo ends up on the right, next to
            // right-aligned text.
            if (DataManager.IsArabic)
            {
                headerLayout.Children.Add(textLayout);
                headerLayout.Children.Add(logoLayout);
            }
            else
            {
                headerLayout.Children.Add(logoLayout);
                headerLayout.Children.Add(textLayout);
            }

            // The action icons are pushed to the far side of the text direction: right for
            // English, left for Arabic.
            var actionsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = DataManager.IsArabic ? LayoutOptions.StartAndExpand : LayoutOptions.EndAndExpand
            };

            // Each action icon is 32 units on large-width screens and 25 otherwise.
            var concludeImage = new Image
            {
                Source = ImageSource.FromResource("calronor.Resources.ic_conclude.png"),
                WidthRequest = Settings.CurrentScreenSize == Settings.ScreenSize.largeWidth ? 32 : 25,
                HeightRequest = Settings.CurrentScreenSize == Settings.ScreenSize.largeWidth ? 32 : 25,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = DataManager.IsArabic ? LayoutOptions.Start : LayoutOptions.End
            };
            // The conclude icon appears only when the view model sets IsConclusionLayoutOpen.
            concludeImage.SetBinding(VisualElement.IsVisibleProperty, "IsConclusionLayoutOpen");

            // The list icon has no visibility binding, so every row shows it.
            var listImage = new Image
            {
                Source = ImageSource.FromResource("calronor.Resources.ic_list.png"),
                WidthRequest = Settings.CurrentScreenSize == Settings.ScreenSize.largeWidth ? 32 : 25,
                HeightRequest = Settings.CurrentScreenSize == Settings.ScreenSize.largeWidth ? 32 : 25,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = DataManager.IsArabic ? LayoutOptions.Start : LayoutOptions.End
            };

            var editImage = new Image
            {
                Source = ImageSource.FromResource("calronor.Resources.ic_edit_24.png"),
                WidthRequest = Settings.CurrentScreenSize == Settings.ScreenSize.largeWidth ? 32 : 25,
                HeightRequest = Settings.CurrentScreenSize == Settings.ScreenSize.largeWidth ? 32 : 25,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = DataManager.IsArabic ? LayoutOptions.Start : LayoutOptions.End
            };
            // The edit icon appears only when the view model sets CanEdit.
            editImage.SetBinding(VisualElement.IsVisibleProperty, "CanEdit");

            var logoTapGestureRecognizer = new TapGestureRecognizer();
            logoTapGestureRecognizer.Tapped += (s, e) =>
            {
                // Acts only while the badge is showing, so a second tap after the badge is cleared
                // does nothing.
                if (logoLabel.IsVisible)
                {
                    // The view model's properties raise no change notifications, so the label is
                    // hidden directly. The two view model assignments below only keep its state in
                    // step with the screen.
                    logoLabel.IsVisible = false;
                    var viewModel = (s as View).BindingContext as DiscussionBoardViewModel;
                    viewModel.ParticipantCount = "0";
                    viewModel.ParticipantCountVisible = false;
                    // Opens the participant list for this board, passing the negation of IsClosed
                    // along with the board id.
                    DiscussionBoardViewModel.Navigation.PushAsync(new ParticipantListPage(!viewModel.IsClosed, viewModel.DiscussionBoardId));
                }
            };
            logoImage.GestureRecognizers.Add(logoTapGestureRecognizer);

            var listTapGestureRecognizer = new TapGestureRecognizer();
            listTapGestureRecognizer.Tapped += (s, e) =>
            {
                // Does the same navigation as the logo tap, but does not depend on or clear the
                // badge.
                var viewModel = (s as View).BindingContext as DiscussionBoardViewModel;
                DiscussionBoardViewModel.Navigation.PushAsync(new ParticipantListPage(!viewModel.IsClosed, viewModel.DiscussionBoardId));
            };
            listImage.GestureRecognizers.Add(listTapGestureRecognizer);

            var editTapGestureRecognizer = new TapGestureRecognizer();
            editTapGestureRecognizer.Tapped += (s, e) =>
            {
                var viewModel = (s as View).BindingContext as DiscussionBoardViewModel;
                // Fetches the full board by id, deserializes the JSON response into a
                // DiscussionBoard and opens NewDiscussionPage with it. A failed call does nothing
                // and shows no message.
                Webservices.getDiscussionBoard(viewModel.DiscussionBoardId, (isSuccess, isCachedData, response) =>
                {
                    if (isSuccess)
                    {
                        var discussionBoard = AppUtils.fromJson<DiscussionBoard>(response);
                        DiscussionBoardViewModel.Navigation.PushAsync(new NewDiscussionPage(discussionBoard));
                    }
                });
            };
            editImage.GestureRecognizers.Add(editTapGestureRecognizer);

            // Hidden at first; the conclude tap shows it for open boards.
            var conclusionLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                IsVisible = false
            };

            var conclusionEntry = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = AppResources.conclusion,
                HorizontalTextAlignment = DataManager.IsArabic ? TextAlignment.End : TextAlignment.Start
            };

            var conclusionButton = new Button
            {
                HorizontalOptions = DataManager.IsArabic ? LayoutOptions.Start : LayoutOptions.End,
                Text = AppResources.send
            };

            var concludeTapGestureRecognizer = new TapGestureRecognizer();
            concludeTapGestureRecognizer.Tapped += (s, e) =>
            {
                var viewModel = (s as View).BindingContext as DiscussionBoardViewModel;

                // A closed board shows its stored ConclusionText in an alert. An open board
                // toggles the entry row on and off instead.
                if (viewModel.IsClosed)
                    DiscussionBoardViewModel.CurrentPage.DisplayAlert(AppResources.conclusion, viewModel.ConclusionText, AppResources.okay);
                else conclusionLayout.IsVisible = !conclusionLayout.IsVisible;
            };
            concludeImage.GestureRecognizers.Add(concludeTapGestureRecognizer);

            conclusionButton.Clicked += (sender, e) =>
            {
                // The button inherits the cell's BindingContext, so this resolves to the same row
                // view model the icons use.
                var viewModel = (sender as View).BindingContext as DiscussionBoardViewModel;
                // Null or empty input shows an error alert and sends nothing.
                if (string.IsNullOrEmpty(conclusionEntry.Text))
                    DiscussionBoardViewModel.CurrentPage.DisplayAlert(AppResources.error, AppResources.text_field_error,AppResources.okay);
                else
                {
                    // The conclusion is tied to this row's board and to the signed-in user from
                    // DataManager.CurrentUserAccount.
                    var conclusion = new Conclusion
                    {
                        DiscussionBoardId = viewModel.DiscussionBoardId,
                        UserAccountId = DataManager.CurrentUserAccount.UserAccountId,
                        ResultSummary = conclusionEntry.Text
                    };
                    var json = AppUtils.toJson(conclusion);
                    Webservices.postConclusion(json, (isSuccess, isCachedData, response) =>
                    {
                        if (isSuccess)
                        {
                            // On success the page is told to MakeRequest, and the entry and button
                            // are hidden while conclusionLayout itself stays visible. On failure a
                            // generic error alert is shown and the input is kept.
                            DiscussionBoardViewModel.CurrentPage.DisplayAlert(AppResources.info, AppResources.operation_successful, AppResources.okay);
                            DiscussionBoardViewModel.CurrentPage.MakeRequest();
                            conclusionEntry.IsVisible = conclusionButton.IsVisible = false;
                        }
                        else DiscussionBoardViewModel.CurrentPage.DisplayAlert(AppResources.error, AppResources.generic_error, AppResources.okay);
                    });
                }
            };

            conclusionLayout.Children.Add(conclusionEntry);
            conclusionLayout.Children.Add(conclusionButton);

            actionsLayout.Children.Add(concludeImage);
            actionsLayout.Children.Add(listImage);
            actionsLayout.Children.Add(editImage);

            layout.Children.Add(headerLayout);
            layout.Children.Add(actionsLayout);
            layout.Children.Add(conclusionLayout);

            View = layout;
        }
    }

    /// <summary>
    /// Binding source for each row. Every bound path used by DiscussionBoardCustomCell must exist
    /// here by the same name.
    /// </summary>
    class DiscussionBoardViewModel
    {
        /// <summary>
        /// Static, so every row shares the same page for alerts and refreshes and the same
        /// navigation stack. Whichever page was assigned last receives them.
        /// </summary>
        public static SearchDiscussionBoardPage CurrentPage { get; set; }
        public static INavigation Navigation { get; set; }

        public int DiscussionBoardId { get; set; }
        public int FinancialEntityTypeId { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }
        public string ConclusionText { get; set; }
        public bool IsClosed { get; set; }
        public bool CanEdit { get; set; }
        /// <summary>
        /// Held as a string because it is bound straight to the badge label's Text; the logo tap
        /// resets it to "0".
        /// </summary>
        public string ParticipantCount { get; set; }
        public bool ParticipantCountVisible { get; set; }
        public DiscussionBoardStatusEnum Status { get; set; }
        public bool IsConclusionLayoutOpen { get; set; }
    }
}
