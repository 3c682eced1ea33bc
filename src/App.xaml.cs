/*
 * Every ten seconds, while an account is signed in, the app asks the web service for
 * discussion-board alerts and risk work actions. It compares each response with the last raw
 * response kept in Settings and raises a local notification with the count of unseen items. Each
 * check returns early when the call failed or the response matches the stored one, and otherwise
 * stores the new response for the next tick to compare against. The two checks read and write
 * separate Settings keys, so they don't depend on each other. The constants pair each notification
 * category with its extra key and ID for the click handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using calronor.Utils;
using calronor.Models;
using calronor.Resx;
using System.Runtime;


[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace calronor
{
    public partial class App : Application
    {


        //Shared constants between Notification clicked and App
        public const string EXTRA_IS_DISCUSSION_BOARD_NOTIFICATION = "EXTRA_IS_DISCUSSION_BOARD_NOTIFICATION";
        public const string EXTRA_IS_RISK_APPROVAL_NOTIFICATION = "EXTRA_IS_RISK_APPROVAL_NOTIFICATION";
        /// <summary>
        /// Each category always passes the same ID, so a risk notification never shares an ID with
        /// a discussion-board one.
        /// </summary>
        public const int DISCUSSION_BOARD_NOTIFICATION_ID = 9999;
        public const int APPROVAL_RISK_NOTIFICATION_ID = 10000;

		//Shared static navigation Object
		public static INavigation Navigation { get; set; }
		public App()
        {
            //Load correct preferences
            AppUtils.LoadCulture();

            InitializeComponent();


            // Navigation is read from MainPage, so it can only be assigned after this line. The
            // timer starts before that assignment, but its first tick comes ten seconds later.
            MainPage = new NavigationPage(new HomePage());


            //Periodically check for notifications
            Device.StartTimer(TimeSpan.FromSeconds(10), TimerCallBack);
            //Shared navigation object
            Navigation = MainPage.Navigation;
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }


        //Method that will run on an interval
        bool TimerCallBack()
        {
            //If a user is currently logged in
            if (DataManager.CurrentUserAccount != null)
            {
                //check for notifications
                GetDiscussionBoardNotificationCount();
                GetRiskApprovalRequestNotificationCount();

            }

            // Returning true keeps Device.StartTimer repeating. The checks run only while someone
            // is signed in.
            return true;
        }

        #region Check for notification methods
        /// <summary>
        /// A saved entry matches only when its type ID, entity ID and count are all equal. If an
        /// entity's count goes from 3 to 5, nothing matches and all 5 are counted as new. A null
        /// saved list matches nothing.
        /// </summary>
        bool contains(List<DiscussionBoardNotificationAlertContainer> savedList, DiscussionBoardNotificationAlertContainer d)
        {
            if (savedList == null)
                return false;

            foreach (DiscussionBoardNotificationAlertContainer dI in savedList)
            {
                if ( d.DiscussionBoardNotificationTypeID == dI.DiscussionBoardNotificationTypeID && d.EntityID == dI.EntityID && d.NotificationsCount == dI.NotificationsCount)
                {
                    return true;
                }
            }
            return false;
        }

        ///Fetches from the webservice, compares data against locally saved data and sends notification
        void GetRiskApprovalRequestNotificationCount()
        {
            //Call webservice to check data
            Webservices.GetWorkActions((bool isSuccess, bool isCachedData, string response) =>
            {
                //If the call failed or the results are the same as the stored data, do not send a new notification
                if (!isSuccess || (!string.IsNullOrEmpty(Settings.LastRiskApprovalNotification) && Settings.LastRiskApprovalNotification == response))
                    return;

                //deserialize downloaded data
                List<EHomePageWorkAction> downloadedCont = AppUtils.fromJson<List<EHomePageWorkAction>>(response);

                   // An empty download skips the comparison, but the response is still stored
                   // below.
                   if (downloadedCont.Count > 0)
                      {

                    //deserialize stored data
                    List<EHomePageWorkAction> saved = AppUtils.fromJson<List<EHomePageWorkAction>>(Settings.LastRiskApprovalNotification);

                    // The total starts as the number of item IDs across all downloaded actions. It
                    // drops by one for each ID also found under the same WorkActionCode in the
                    // saved data. For example, downloaded code A with IDs 1, 2 and 3 against saved
                    // code A with IDs 2 and 3 gives 3 - 2 = 1.
                    int total = 0;


                    foreach (EHomePageWorkAction item in downloadedCont)
                    {

                            total += item.WorkActionItemIDs.Count;
                        
                    }

                    //by iterating through all items in the downloaded data
                    foreach (EHomePageWorkAction d in downloadedCont)
                    {
                        //comparing against all items in the saved data list
                        foreach (EHomePageWorkAction dI in saved ?? new List<EHomePageWorkAction>())
                        {
                            // IDs are compared only within the same WorkActionCode. An ID that
                            // moved to another code counts as new.
                            if (d.WorkActionCode == dI.WorkActionCode)
                            {
                                foreach (string downloadedId in d.WorkActionItemIDs)
                                {
                                    foreach (string savedId in dI.WorkActionItemIDs)
                                    {
                                        if (downloadedId == savedId)
                                        {
                                            total--;
                                        }
                                    }

                                }


                            }


                        }
                    }

                    //if there are leftover new notifications, show them
                    if (total > 0)
                    {
                        // The count in the message is the number of unseen item IDs, not the
                        // number of work actions.
                        DependencyService.Get<ISendNotification>().SendNotification(AppResources.risk_approval_notification_title, $"Hi, you have {total} new risk notifications", EXTRA_IS_RISK_APPROVAL_NOTIFICATION, APPROVAL_RISK_NOTIFICATION_ID);
                    }


                }

                //store downloaded data for later use
                Settings.LastRiskApprovalNotification = response;


            });


        }

        ///Fetches from the webservice, compares data against locally saved data and sends notification and temporary disables repeated notifications ans adjusts accordingly
        void GetDiscussionBoardNotificationCount()
        {
            //Call webservice to check data
            Webservices.GetDBoardNotification((bool isSuccess, bool isCachedData, string response) =>
            {
                //If the call failed or the results are the same as the stored data, do not send a new notification
                if (!isSuccess || (!string.IsNullOrEmpty(Settings.LastSendNotification) && Settings.LastSendNotification == response))
                    return;

                //deserialize downloaded data
                List<DiscussionBoardNotificationAlertContainer> downloadedCont = AppUtils.fromJson<List<DiscussionBoardNotificationAlertContainer>>(response);

                if (downloadedCont.Count > 0)
                {

                    //deserialize stored data
                    List<DiscussionBoardNotificationAlertContainer> saved = AppUtils.fromJson<List<DiscussionBoardNotificationAlertContainer>>(Settings.LastSendNotification);


                    // The total starts as the sum of NotificationsCount. The count of any entry
                    // for the open board, or any entry unchanged since the saved data, is then
                    // taken away. For example, downloaded {type 2, entity 7, count 4} and {type 1,
                    // entity 3, count 2}, with board 7 open and {1, 3, 2} saved, give 6 - 4 - 2 =
                    // 0, so no notification is sent.
                    int total = 0;


                    //use this loop to calculate how many notifications are new and save that number for later use
                    foreach(DiscussionBoardNotificationAlertContainer d in downloadedCont)
                    {
                        total += d.NotificationsCount;
                    }


                    //by iterating through all items in the downloaded data
                    foreach (DiscussionBoardNotificationAlertContainer d in downloadedCont)
                    {

                        //if the user has a discussion board open
                        if (DataManager.CurrentlyOpenedDiscussionBoard != null){
                            //And it is a valid id
                            if (DataManager.CurrentlyOpenedDiscussionBoard.Value > 0)
                            {
                                //And the notification is about that discussion board
                                if(d.DiscussionBoardNotificationTypeID == (int)DiscussionBoardNotificationTypeEnum.NEW_PART) { 
                                    // Only entries with type ID 2 are compared with the open
                                    // board's ID. The continue skips the saved-data check, so the
                                    // same count is never taken away twice.
                                    if(d.EntityID == DataManager.CurrentlyOpenedDiscussionBoard.Value)
                                    {
                                        //Ignore that item
                                        total -= d.NotificationsCount;
                                        continue;
                                    }
                                }
                            }
                        }
                        
                        //Comparing against all items in the saved data list
                        if(contains(saved, d))
                        {
                            total -= d.NotificationsCount;
                        }
                    }

                    //if there are leftover new notifications, show them
                    if (total > 0)
                    {
                        // Nothing is sent when the total is zero or less. That happens when every
                        // count belongs to the open board or matches the saved data.
                        DependencyService.Get<ISendNotification>().SendNotification(AppResources.discussion_board_notification_title, $"Hi, you have {total} new discussion notifications", EXTRA_IS_DISCUSSION_BOARD_NOTIFICATION, DISCUSSION_BOARD_NOTIFICATION_ID);
                    }
                   

                }

                //store downloaded data for later use
                Settings.LastSendNotification = response;

            });


        }

        #endregion

    }
}
