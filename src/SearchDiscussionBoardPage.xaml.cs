/*
 * Searches discussion boards through a paged web service, lists one page of results, and narrows
 * that page locally with status and type pickers. The constructor fills both pickers from web
 * service lists and wires them to FilterList; a positive risk id scopes every search to that risk.
 * OnClickSearch starts at page zero and saves the search text and unread flag, which MakeRequest
 * reuses when the next and previous buttons move pageIndex. A successful response goes through
 * OnSearchResponse, which rebuilds the view models, updates the paging controls and then calls
 * FilterList. ToggleLoading disables the content and shows the spinner while a request is out.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.ObjectModel;
using Xamarin.Forms;

using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace calronor {
	public partial class SearchDiscussionBoardPage : ContentPage
	{
		/// <summary>
		/// Snapshot taken by OnClickSearch so later pages reuse the same criteria even if the
		/// search bar or switch changes meanwhile.
		/// </summary>
		string savedSearchText;
		/// <summary>
		/// Set only from a new search's response, so paging keeps the first reported total.
		/// </summary>
		int totalCount;
		int pageIndex;
		bool savedUnreadOnly;

		/// <summary>
		/// "-" stays here unless the constructor receives a positive risk id; the constructor tests
		/// RiskId against "-" to decide on an immediate search.
		/// </summary>
		string RiskId = "-";
		string FinancialEntityTypeId = "-";

		/// <summary>
		/// Unfiltered current page; FilterList shows a separate filtered copy.
		/// </summary>
		ObservableCollection<DiscussionBoardViewModel> discussionBoardViewModelList;

		/// <summary>
		/// Same order as the picker entries after the placeholder at index 0, which is why
		/// FilterList subtracts one from SelectedIndex.
		/// </summary>
		List<DiscussionBoardStatus> discussionBoardStatuses;
		List<FinancialEntityType> financialEntityTypes;

		public SearchDiscussionBoardPage(bool showUnreadOnly = false, bool showRisksOnly = false, int riskID = 0)
		{
			InitializeComponent ();

			if ( riskID > 0 ) {
				RiskId = riskID.ToString ();
				FinancialEntityTypeId = ( ( int ) FinancialEntityTypesEnum.Risk ).ToString ();
			}

			UnreadOnlySwitch.IsToggled = showUnreadOnly;

			discussionBoardViewModelList = new ObservableCollection<DiscussionBoardViewModel>();
			SearchListView.ItemsSource = discussionBoardViewModelList;
			SearchListView.ItemTemplate = new DataTemplate(() => {
				return new DiscussionBoardCustomCell();
			});

			// The statuses are stored before the handler is attached, so FilterList can index them
			// once the user picks a status.
			Webservices.getDiscussionBoardStatuses ( delegate ( bool isSuccess, bool isCachedData, string response ) {
				if ( isSuccess ) {
					discussionBoardStatuses = AppUtils.fromJson<List<DiscussionBoardStatus>> ( response );
					StatusPicker.Items.Add ( Resx.AppResources.select_status );
					foreach ( DiscussionBoardStatus status in discussionBoardStatuses ) {
						StatusPicker.Items.Add ( ( DataManager.IsArabic ) ? status.NameAr : status.NameEn );
					}

					StatusPicker.SelectedIndexChanged += ( object sender, EventArgs e ) => {
						FilterList();
					};
				}
			} );

			Webservices.getDiscussionBoardTypes ( delegate ( bool isSuccess, bool isCachedData, string response ) {
				if ( isSuccess ) {
					financialEntityTypes = AppUtils.fromJson<List<FinancialEntityType>> ( response );
					TypePicker.Items.Add ( Resx.AppResources.select_type );
					foreach ( FinancialEntityType type in financialEntityTypes ) {
						TypePicker.Items.Add ( ( DataManager.IsArabic ) ? type.NameAr : type.NameEn );
					}
					TypePicker.SelectedIndexChanged += ( object sender, EventArgs e ) => {
						FilterList();
					};

					// Locks the type picker on the Risk entry, offset by one for the placeholder:
					// if Risk is third in the list (count 2), SelectedIndex becomes 3. The handler
					// is already attached, so this also runs FilterList.
					if ( showRisksOnly ) {
						TypePicker.IsEnabled = false;
						int count = 0;
						foreach ( FinancialEntityType type in financialEntityTypes ) {
							if ( type.FinancialEntityTypeID == ( ( int ) FinancialEntityTypesEnum.Risk ) ) {
								TypePicker.SelectedIndex = count + 1;
							}
							count++;
						}
					}
				}
			} );

			// Opening the page for unread items or for a risk searches at once instead of waiting
			// for the search button.
			if (showUnreadOnly) {
				OnClickSearch ();
			}

			if (RiskId != "-") {
				OnClickSearch ();
			}

			// Tapping the label flips the switch; its value is read only when a search starts.
			UnreadOnlyLabel.GestureRecognizers.Add ( new TapGestureRecognizer {
				Command = new Command ( () => {
					UnreadOnlySwitch.IsToggled = !UnreadOnlySwitch.IsToggled;
				})
			});
		}

		void Handle_ItemTapped ( object sender, Xamarin.Forms.ItemTappedEventArgs e ) {

			// Clears the selection so a tapped row does not stay highlighted.
			SearchListView.SelectedItem = null;
		}

		void Handle_Search_Clicked ( object sender, EventArgs e ) {
			OnClickSearch ();
		}

		void OnClickSearch() {
			// A new search restarts at the first page, and passing true lets the response refresh
			// totalCount and the paging buttons.
			pageIndex = 0;
			savedUnreadOnly = UnreadOnlySwitch.IsToggled;
			savedSearchText = MySearchBar.Text;
			Webservices.getSearchDiscussionBoardResultsByPost ( RiskId, FinancialEntityTypeId, savedSearchText, savedUnreadOnly, true, Constants.DISCUSSION_BOARD_PAGE_SIZE, pageIndex, delegate ( bool isSuccess, bool isCachedData, string response ) {
				if ( isSuccess ) {
					OnSearchResponse ( response, true );
				} else {
					ToggleLoading ( false );
					DisplayAlert ( Resx.AppResources.error, response, Resx.AppResources.okay );
				}
			} );
			ToggleLoading ( true );
		}

		public void MakeRequest() {
			// A running spinner means a request is in flight, so no second request is sent.
			if ( mActivityIndicator.IsRunning ) {
				return;
			}
			Webservices.getSearchDiscussionBoardResultsByPost ( RiskId, FinancialEntityTypeId, savedSearchText, savedUnreadOnly, false, Constants.DISCUSSION_BOARD_PAGE_SIZE, pageIndex, delegate ( bool isSuccess, bool isCachedData, string response ) {
				if ( isSuccess ) {
					OnSearchResponse ( response, false );
				} else {
					ToggleLoading ( false );
					DisplayAlert ( Resx.AppResources.error, response, Resx.AppResources.okay );
				}
			} );
			ToggleLoading ( true );
		}

		void Handle_Next_Page_Clicked( object sender, EventArgs e ) {
			
			pageIndex++;
			MakeRequest ();

			// Disables Next on the last zero-based page: with 45 records and a page size of 20,
			// (45 - 1) / 20 = 2, so Next turns off once pageIndex reaches 2.
			if (pageIndex >= ( totalCount - 1 ) / Constants.DISCUSSION_BOARD_PAGE_SIZE) {
				PagingNextButton.IsEnabled = false;
			}
			PagingPrevButton.IsEnabled = true;
		}

		void Handle_Prev_Page_Clicked( object sender, EventArgs e ) {
			pageIndex--;
			MakeRequest ();

			if (pageIndex <= 0) {
				PagingPrevButton.IsEnabled = false;
			}
			PagingNextButton.IsEnabled = true;
		}

		public void OnSearchResponse ( string responseStr, bool isNewSearch ) {

			ToggleLoading ( false );

			// Any earlier filtered list is left alone here; FilterList replaces the list view's
			// source when results arrive.
			EDiscussionBoardSeachResultContainer resultContainer = AppUtils.fromJson<EDiscussionBoardSeachResultContainer>(responseStr);
			discussionBoardViewModelList.Clear ();

			if (isNewSearch) { totalCount = resultContainer.TotalRecordsCount; }

			discussionBoardViewModelList.Clear ();
			// Set on the type itself, so every view model shares this page's navigation.
			DiscussionBoardViewModel.Navigation = Navigation;
			DiscussionBoardViewModel.CurrentPage = this;

			foreach ( DiscussionBoard board in resultContainer.Result) {
				
				// The conclusion area starts closed only for open boards created by someone else.
				bool isConclusionLayoutOpen = true;

				if ( board.Status == DiscussionBoardStatusEnum.OPEN && DataManager.CurrentUserAccount.UserAccountId != board.CreatedBy ) {
					isConclusionLayoutOpen = false;
				}

				bool canEdit = true;
				// Only the creator may edit, and only while the board is not closed.
				if ( DataManager.CurrentUserAccount.UserAccountId != board.CreatedBy || board.Status == DiscussionBoardStatusEnum.CLOSED ) {
					canEdit = false;
				}
					
				// A null unread count shows as "0"; the badge is hidden when the count is null or
				// zero.
				string participantCountString = board.UnreadNotifications == null ? "0" : "" + board.UnreadNotifications;
				discussionBoardViewModelList.Add(new DiscussionBoardViewModel{
					DiscussionBoardId         	= board.DiscussionBoardId,
					ConclusionText				= board.ConclusionText,
					Subject                     = board.Subject,
					Description                 = board.Description,
					IsClosed                    = ( board.Status == DiscussionBoardStatusEnum.OPEN ? false : true ),
					IsConclusionLayoutOpen    	= isConclusionLayoutOpen,
					CanEdit						= canEdit,
					Status              		= board.Status,
					FinancialEntityTypeId    	= board.FinancialEntityTypeId,
					ParticipantCount			= participantCountString,
					ParticipantCountVisible     = ( board.UnreadNotifications == null || board.UnreadNotifications == 0) ? false : true
				});
			}

			if ( resultContainer.Result.Count > 0 ) {

				// Rounds up so a partial page counts: 45 records at 20 per page gives 3 pages.
				int totalPages = ( int ) Math.Ceiling ( ( double ) totalCount / Constants.DISCUSSION_BOARD_PAGE_SIZE);
				if (totalPages > 1) {
					PagingContainer.IsVisible = true;
					// Button states are reset only on a new search; afterwards the paging handlers
					// maintain them.
					if (isNewSearch) {
						PagingTotalRecordsLabel.Text = Resx.AppResources.Total_Records + ": " + totalCount;
						PagingPrevButton.IsEnabled = false;
						PagingNextButton.IsEnabled = true;
					}
					PageCountLabel.Text = (pageIndex + 1) + "/" + totalPages;
				} else {
					PagingContainer.IsVisible = false;
				}

				FilterList ();
			} else {
				if (isNewSearch) {
					PagingContainer.IsVisible = false;
				}
				// The list view is hidden, so leftover items from an earlier search are not shown.
				ToggleEmptyMessage ( true );
			}
		}

		void ToggleEmptyMessage ( bool isEmpty ) {
			SearchListView.IsVisible = !isEmpty;
			TextMessage.IsVisible = isEmpty;
			TextMessage.Text = Resx.AppResources.no_items_found;
		}

		void FilterList () {
			
			if (discussionBoardViewModelList.Count == 0) {
				ToggleEmptyMessage ( true );
				return;
			}	

			// The placeholder (index 0) gives -1 and no selection (-1) gives -2; either way that
			// filter is skipped.
			int selectedStatusIndex = StatusPicker.SelectedIndex - 1;
			int selectedTypeIndex = TypePicker.SelectedIndex - 1;

			ObservableCollection<DiscussionBoardViewModel> filteredList = new ObservableCollection<DiscussionBoardViewModel>();

			// Removals happen on this copy while the loops read the unfiltered list, so indexes in
			// the loops stay valid.
			for ( var i = 0; i < discussionBoardViewModelList.Count; i++) {
				filteredList.Add ( discussionBoardViewModelList [ i ] );
			}

			// FILTER STATUS
			if ( selectedStatusIndex >= 0 ) {
				int statusId = discussionBoardStatuses [ selectedStatusIndex ].DiscussionBoardStatusID;
				for ( var i = 0; i < discussionBoardViewModelList.Count; i++) {
					// The board's status enum is compared by its integer value against the
					// service's status id.
					if ( ( int ) discussionBoardViewModelList [ i ].Status != statusId ) {
						filteredList.Remove ( discussionBoardViewModelList [ i ] );
					}
				}
			}

			// FILTER TYPE
			if ( selectedTypeIndex >= 0 ) {
				int finId = financialEntityTypes [ selectedTypeIndex ].FinancialEntityTypeID;
				for ( var i = 0; i < discussionBoardViewModelList.Count; i++) {
					if ( discussionBoardViewModelList [ i ].FinancialEntityTypeId != finId ) {
						filteredList.Remove ( discussionBoardViewModelList [ i ] );
					}
				}
			}

			if ( filteredList.Count <= 0 ) {
				ToggleEmptyMessage ( true );
			} else {
				ToggleEmptyMessage ( false );
				// After this, the list view shows the filtered copy rather than
				// discussionBoardViewModelList.
				SearchListView.ItemsSource = filteredList;
			}
		}

		void ToggleLoading ( bool toggle ) {
			// Disabling the whole content blocks input while the spinner runs.
			Content.IsEnabled = !toggle;
			mActivityIndicator.IsRunning = mActivityIndicator.IsVisible = toggle;
		}

	}
}
