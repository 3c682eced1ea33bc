/*
 * Form page that creates or edits a discussion board. The constructor picks Risk or Plan from
 * riskId, makes the public switch hide the member section, and loads all members asynchronously.
 * When they arrive it fills the picker and preselects members, either from the risk or from the
 * board being edited. Picking a member moves it from AllMembersList to AddedMembersList and adds a
 * row whose delete action moves it back. Save checks the input, fills the entity and posts it as
 * JSON, and the server's copy then replaces the entity.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using calronor.Resx;

namespace calronor
{
	public partial class NewDiscussionPage : ContentPage
	{
		DiscussionBoard entity;
		int riskId;
		int financialEntityTypeId;
		List<DiscussionBoardMember> AllMembersList;
		List<DiscussionBoardMember> AddedMembersList;

		public NewDiscussionPage (DiscussionBoard db = null, int riskId = 0)
		{
			InitializeComponent ();

			if (DataManager.IsArabic) {
				SubjectEntry.HorizontalTextAlignment = TextAlignment.End;
			} else {
				SubjectEntry.HorizontalTextAlignment = TextAlignment.Start;
			}

			entity = db;
			this.riskId = riskId;

			// The default riskId of 0, or any negative value, gives a Plan board.
			if (riskId > 0) {
				financialEntityTypeId = (int)FinancialEntityTypesEnum.Risk;
			} else {
				financialEntityTypeId = (int)FinancialEntityTypesEnum.Plan;
			}

			var labelTapGestureRecognizer = new TapGestureRecognizer();
			// Flipping the switch from code also raises its Toggled event below, so tapping the
			// label updates the member section too.
			labelTapGestureRecognizer.Command = new Command (() => {
				PublicDiscussionSwitch.IsToggled = !PublicDiscussionSwitch.IsToggled;
			});
			PublicDiscussionLabel.GestureRecognizers.Add (labelTapGestureRecognizer);

			PublicDiscussionSwitch.Toggled += (object sender, ToggledEventArgs e) => {
				UsersMainStackLayout.IsVisible = !PublicDiscussionSwitch.IsToggled;
			};

			AllMembersList = new List<DiscussionBoardMember>();
			AddedMembersList = new List<DiscussionBoardMember>();

			// This callback runs later, so UpdatePage below runs first while AllMembersList is
			// still empty.
			Webservices.getAllDiscussionBoardMembers (new Webservices.ResponseDelegate(
				(bool isSuccess, bool isCachedData, string response) => {
					if (isSuccess) {
						var allMembers = AppUtils.fromJson<List<UserAccount>>(response);

						for (int i = 0; i < allMembers.Count; i++) {
							AllMembersList.Add(new DiscussionBoardMember(allMembers[i]));
						}

						for (int i = 0; i < AllMembersList.Count; i++) {
							UsersPicker.Items.Add(AllMembersList[i].Name);
						}

						// The handler is attached before PrepareUserAccountsList runs, because
						// preselection works only by setting SelectedIndex and relies on this
						// handler to move each member over.
						UsersPicker.SelectedIndexChanged += (object sender, EventArgs e) => {
							// Setting SelectedIndex to -1 below raises this event again, and the
							// check turns that second call into a no-op.
							if (UsersPicker.SelectedIndex >= 0) {
								// A picker index finds the right member only while AllMembersList
								// and the picker items stay in the same order. Both are appended
								// and removed in step.
								var member = AllMembersList[UsersPicker.SelectedIndex];
								AllMembersList.Remove(member);
								AddedMembersList.Add(member);
								AddUserItemView(member);
								UsersPicker.SelectedIndex = -1;
								// The picker still reads the picked item after this handler, so the item leaves it afterwards.
								Device.BeginInvokeOnMainThread(() => UsersPicker.Items.Remove(member.Name));
							}
						};

						PrepareUserAccountsList();
					}
				}));

			UpdatePage ();

		}

		/// <summary>
		/// For a new board tied to a risk, fetches the risk's related users and preselects them.
		/// For an existing private board, preselects its stored member ids. In all other cases
		/// nothing is preselected.
		/// </summary>
		void PrepareUserAccountsList(){
			if (entity == null) {
				if (riskId > 0) {					
					Webservices.getRelatedUserAccounts (riskId, new Webservices.ResponseDelegate (
						(bool isSuccess, bool isCachedData, string response) => {							
							if (!isSuccess)
								return;
							var userAccounts = AppUtils.fromJson<List<UserAccount>> (response);
							foreach (var user in userAccounts) {			
								selectUserByUserID (user.UserAccountId);
							}
						}));

				}
			} else {
				if (!entity.IsPublic) {
					if (entity.CustomMemberUserAccountIds != null) {
						foreach (var userID in entity.CustomMemberUserAccountIds) {
							selectUserByUserID (userID);

						}
					}
				}
			}			
		}

		/// <summary>
		/// An id not found in AllMembersList changes nothing.
		/// </summary>
		void selectUserByUserID(int userID){
			for (int i = 0; i < AllMembersList.Count; i++) {
				var user = AllMembersList [i];
				if (userID == user.ID) {
					UsersPicker.SelectedIndex = i;
				}
			}
		}

		void AddUserItemView(DiscussionBoardMember member){
			// Each row puts the name in a 0.5-star column, a switch in a 0.2-star column and
			// delete in a 0.3-star column. The 1-unit spacing and padding let the tinted grid
			// background show as thin borders.
			var grid = new Grid () {
				BackgroundColor = Color.FromHex ("#c5cdde"),
				RowSpacing = 1,
				ColumnSpacing = 1,
				Padding = 1
			};
			grid.RowDefinitions.Add (new RowDefinition () {
				Height = new GridLength (1, GridUnitType.Auto)
			});
			grid.ColumnDefinitions.Add(new ColumnDefinition () {
				Width = new GridLength (.5, GridUnitType.Star)
			});
			grid.ColumnDefinitions.Add(new ColumnDefinition () {
				Width = new GridLength (.2, GridUnitType.Star)
			});
			grid.ColumnDefinitions.Add(new ColumnDefinition () {
				Width = new GridLength (.3, GridUnitType.Star)
			});

			var nameLabel = new Label () {
				Text = member.Name,
				BackgroundColor = Color.White,
				TextColor = Color.Blue,
				HorizontalTextAlignment = TextAlignment.Center
			};



			var deleteLabel = new Label () {
				Text = AppResources.delete,
				BackgroundColor = Color.Red,
				TextColor = Color.White,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center
			};

			var switchParent = new StackLayout () {
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			var switchView = new Switch () {
				IsToggled = true,
				HorizontalOptions = LayoutOptions.Center
			};

			switchParent.Children.Add (switchView);

			var labelTapGestureRecognizer = new TapGestureRecognizer();
			// Delete puts the member back at the end of both AllMembersList and the picker items,
			// which keeps their indexes aligned. The header is hidden once no members remain.
			labelTapGestureRecognizer.Command = new Command (() => {
				UsersStackLayout.Children.Remove(grid);

				AddedMembersList.Remove (member);
				AllMembersList.Add (member);
				UsersPicker.Items.Add (member.Name);
				UsersHeaderGrid.IsVisible = AddedMembersList.Count != 0;
			});

			deleteLabel.GestureRecognizers.Add (labelTapGestureRecognizer);

			grid.Children.Add (nameLabel, 0, 0);
			grid.Children.Add (switchParent, 1, 0);
			grid.Children.Add (deleteLabel, 2, 0);

			UsersStackLayout.Children.Add (grid);

			UsersHeaderGrid.IsVisible = true;

		}

		void Handle_Save_Clicked (object sender, System.EventArgs e)
		{
			var sub = SubjectEntry.Text;
			var desc = DescriptionEntry.Text;
			var isPublic = PublicDiscussionSwitch.IsToggled;

			// A null or empty subject or description stops the save before loading starts.
			if (string.IsNullOrEmpty (SubjectEntry.Text) || string.IsNullOrEmpty (desc)) {
				DisplayAlert (AppResources.error, AppResources.text_fields_error, AppResources.okay);
				return;
			}

			// A private board must have at least one member.
			if (!isPublic && AddedMembersList.Count == 0) {
				DisplayAlert (AppResources.error, AppResources.either_mark_public_or_select, AppResources.okay);
				return;
			}

			ToggleLoading (true);

			// Only the first save creates the entity. After a successful save it holds the
			// server's copy, so the next save sends that board again as an update.
			if (entity == null) {
				entity = new DiscussionBoard (DataManager.CurrentUserAccount.UserAccountId, null, sub, desc, isPublic);
			}

			// Member ids are sent only for private boards. A public board clears any earlier list.
			if (AddedMembersList.Count > 0 && !isPublic) {
				int[] memberIds = new int [AddedMembersList.Count];
				for (int i = 0; i < memberIds.Length; i++) {
					memberIds [i] = AddedMembersList [i].ID;
				}
				entity.CustomMemberUserAccountIds = memberIds;
			} else {
				entity.CustomMemberUserAccountIds = null;
			}
			// Always overwrites the target date with today's date as day-month-year with dashes.
			entity.TargetDate =	DateTime.Now.ToString("dd-MM-yyyy");		
			entity.HasCustomTeam = !isPublic;
			entity.Subject = sub;
			entity.Description = desc;
			entity.IsPublic = isPublic;
			// For Plan boards this sends 0, because riskId defaults to 0.
			entity.EntityRecordId = riskId;
			entity.FinancialEntityTypeId = financialEntityTypeId;

			Webservices.postDiscussionBoard (AppUtils.toJson (entity), new Webservices.ResponseDelegate (HandleResponseDelegate));
		}

		/// <summary>
		/// Loading stops whatever the result. On success, UpdatePage switches the title and button
		/// to edit mode. On failure, the raw response text is shown.
		/// </summary>
		void HandleResponseDelegate (bool isSuccess, bool isCachedData, string response)
		{
			ToggleLoading (false);
			if (isSuccess) {
				DisplayAlert (AppResources.info, AppResources.operation_successful, AppResources.okay);
				entity = AppUtils.fromJson<DiscussionBoard> (response);
				UpdatePage ();
			} else {
				DisplayAlert (AppResources.error, response, AppResources.okay);
			}
		}

		void UpdatePage(){
			if (entity == null) {
				Title = AppResources.new_discussion_page_title;
				SaveButton.Text = AppResources.save;
			} else {
				Title = AppResources.edit_discussion_page_title;
				SaveButton.Text = AppResources.update;
				SubjectEntry.Text = entity.Subject;
				DescriptionEntry.Text = entity.Description;
				// Setting the switch raises Toggled, so the member section's visibility follows
				// the stored IsPublic.
				PublicDiscussionSwitch.IsToggled = entity.IsPublic;
			}
		}


		// Loading indicators
		void ToggleLoading(bool toggle)
		{
			// Disabling the whole content while a request is pending keeps Save from being pressed
			// again.
			Content.IsEnabled = !toggle;
			mActivityIndicator.IsRunning = mActivityIndicator.IsVisible = toggle;
		}

	}
}
