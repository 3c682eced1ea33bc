/*
 * Shows system notifications as a filterable list. The constructor requests per-type alert counts,
 * and the reply builds a row of icon buttons with count badges: one for all alerts and one per
 * type. Tapping a button requests that type's notifications and replaces the contents of the
 * observable collection bound to the list view. The page stays busy and disabled from each request
 * until its callback runs, whether or not the request succeeded. Each row is a custom cell that
 * binds the alert title, picks an icon from the alert type and orders icon and text by language.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using calronor;
using calronor.Models;
using Xamarin.Forms;

namespace calronor.Pages.HomePages
{
	public partial class SystemNotificationsPage : ContentPage
	{
		/// <summary>
		/// Bound once as the list's items source, so each filter changes its contents rather than
		/// replacing it.
		/// </summary>
		System.Collections.ObjectModel.ObservableCollection<NotificationItem> notificationItemList;

		public SystemNotificationsPage()
		{
			InitializeComponent();
			AppUtils.AddPageTitle(pageTitleStackLayout, calronor.Resx.AppResources.system_notifications , this , false);
			// Blocks interaction until the counts callback re-enables the page.
			this.IsBusy = true;
			this.IsEnabled = false;
			notificationItemList = new System.Collections.ObjectModel.ObservableCollection<NotificationItem>();

			//sets the datacell of the listview
			SystemNotificationsListView.ItemTemplate = new DataTemplate(() => { return new SystemNotificationsCustomCell(); });

			SystemNotificationsListView.ItemsSource = notificationItemList;

			// Filter buttons are built only inside this callback, so a failed request leaves the
			// filter row empty.
			Webservices.GetAllSystemNotificationTypesWithCount(HandleSystemNotificationTypesWithCountResponseDelegate);
		}

		private void HandleSystemNotificationTypesWithCountResponseDelegate(bool isSuccess, bool isCachedData, string response)
		{
			if (isSuccess)
			{
				List<NotificationItemCount> AlertTypesCounts = AppUtils.fromJson<List<NotificationItemCount>>(response);
				int TotalCount = 0;
				// The ALL badge shows the sum of every type's count, e.g. counts 3 and 5 give "8".
				for (int i = 0; i < AlertTypesCounts.Count; i++)
				{
					TotalCount += AlertTypesCounts[i].AlertsCount;
				}
				AddNotificationButton(TotalCount.ToString(), "calronor.Resources.ic_notification_48.png").GestureRecognizers.Add(new TapGestureRecognizer()
				{
					Command = new Command(() =>
					{
						OnFilterButtonClick(AlertTypeEnum.ALL);
					})
				});
				for (int i = 0; i < AlertTypesCounts.Count; i++)
				{
					// Copied into a loop-scoped local so each tap command captures its own entry.
					// The for-loop's i is one shared variable and would equal the list count by
					// the time of a tap.
					NotificationItemCount AlertTypeCount = AlertTypesCounts[i];
					AddNotificationButton(AlertTypeCount.AlertsCount.ToString(), GetImageSource(AlertTypeCount.AlertType)).GestureRecognizers.Add(new TapGestureRecognizer()
					{
						Command = new Command(() =>
						{
							OnFilterButtonClick(AlertTypeCount.AlertType);
						})
					});
				}

			}
			// Runs on failure too, so the page does not stay locked after a failed request.
			this.IsBusy = false;
			this.IsEnabled = true;
		}

		/// <summary>
		/// Maps an alert type to an embedded image resource name. Project and goal share the icon
		/// for cost and for risk score, and any other type gets the generic notification icon.
		/// </summary>
		private string GetImageSource(AlertTypeEnum alertType)
		{
			switch (alertType)
			{
				case AlertTypeEnum.PROJECT_COST:
				case AlertTypeEnum.GOAL_COST:
					return "calronor.Resources.Budget.png";
				case AlertTypeEnum.GOAL_SPI:
					return "calronor.Resources.ic_goal.png";
				case AlertTypeEnum.PROJECT_SPI:
					return "calronor.Resources.projectplan.png";
				case AlertTypeEnum.GOAL_KPI:
					return "calronor.Resources.ic_gauge_48.png";
				case AlertTypeEnum.PROJECT_RISK_SCORE:
				case AlertTypeEnum.GOAL_RISK_SCORE:
					return "calronor.Resources.Shield_Red.png";
				default:
					return "calronor.Resources.ic_notification_48.png";
			}
		}

		private void OnFilterButtonClick(AlertTypeEnum alertType)
		{
			this.IsBusy = true;
			this.IsEnabled = false;

			//call the web service with the params
			Webservices.GetSystemNotifications(alertType, (isSuccess, isCachedData, response) =>
			{

				if (isSuccess)
				{
					//get the list of NotificationItem objects
					List<NotificationItem> SystemNotificationItemsList = AppUtils.fromJson<List<NotificationItem>>(response);

					// Cleared only after a successful reply, so a failed request keeps the
					// previous filter's items on screen.
					notificationItemList.Clear();

					//loop through the list
					foreach (NotificationItem notification in SystemNotificationItemsList)
					{
						//add each item in the list to the local list
						notificationItemList.Add(notification);
					}
				}

				this.IsBusy = false;
				this.IsEnabled = true;

			});
		}

		private View AddNotificationButton(string text,string imageSource)
		{
			// The badge grows for counts longer than one character: "7" gets 15, "12" gets 20.
			double LabelSize = (text.Length > 1 ? 20 : 15);
			var btnContainer = new AbsoluteLayout() { WidthRequest = 60, HeightRequest = 60 };
			btnContainer.HorizontalOptions = LayoutOptions.Start;
			var btnImage = new Image()
			{
				WidthRequest = 50,
				HeightRequest = 50,
				Aspect = Aspect.AspectFit,
				Source = ImageSource.FromResource(imageSource)
			};
			var countLabel = new Label()
			{
				FontSize = 10,
				TextColor = Color.White,
				BackgroundColor = Color.FromHex("#d1403c"),
				Text = text,
				WidthRequest = LabelSize,
				HeightRequest = LabelSize,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center
			};
			btnContainer.Children.Add(btnImage);
			// Added after the image, so in the AbsoluteLayout the badge is drawn over the image's
			// top-left corner.
			btnContainer.Children.Add(countLabel);
			FiltersContainer.Children.Add(btnContainer);
			// Returned so the caller can attach its tap gesture.
			return btnContainer;
		}

		void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			// Clearing the selection keeps a tapped row from staying highlighted.
			SystemNotificationsListView.SelectedItem = null;
		}

	}

	/// <summary>
	/// List cell showing an icon next to the bound AlertTitle, laid out according to the language.
	/// </summary>
	class SystemNotificationsCustomCell : ViewCell
	{
		Image image;

		public SystemNotificationsCustomCell()
		{
			//create the container
			StackLayout cellWrapper = new StackLayout { Padding = 5, Spacing = 0 };

			//create horizontal container
			StackLayout horizontalLayout = new StackLayout { Orientation = StackOrientation.Horizontal , BackgroundColor = Color.FromHex("ffffff"), Spacing = 4, Padding = 5 };

			//create the image
			image = new Image { VerticalOptions = LayoutOptions.FillAndExpand, WidthRequest = 40, Aspect = Aspect.AspectFit };

			//create the labels
			var titleLabel = new Label
			{
				HorizontalTextAlignment = DataManager.IsArabic ? TextAlignment.End : TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				
				TextColor = Color.Black,
				FontSize = AppUtils.GetSystemFontSize(NamedSize.Medium)
			};

			titleLabel.SetBinding(Label.TextProperty, "AlertTitle");


			//if the locale is Arabic
			if (DataManager.IsArabic)
			{
				// Title first, then icon: the reverse of the non-Arabic order, for right-to-left
				// reading.
				horizontalLayout.Children.Add(titleLabel);
				horizontalLayout.Children.Add(image);
			}
			else
			{
				horizontalLayout.Children.Add(image);
				horizontalLayout.Children.Add(titleLabel);
			}

			//add the horizontal container to the cell wrapper
			cellWrapper.Children.Add(horizontalLayout);
			View = cellWrapper;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			var item = BindingContext as NotificationItem;

			if (item != null)
			{
				// The icon is set here rather than bound, because it is derived from AlertType; a
				// context that is not a NotificationItem leaves the previous icon in place.
				image.Source = ImageSource.FromResource(getItemTypeImage(item.AlertType));
			}
		}

		/// <summary>
		/// Uses a narrower mapping than the page's filter icons: only GOAL_SPI, PROJECT_SPI and
		/// GOAL_KPI are matched, and every other type falls back to the gauge icon.
		/// </summary>
		private static string getItemTypeImage(AlertTypeEnum itemType)
		{
			string image = "calronor.Resources.ic_gauge_48.png";
			switch (itemType)
			{
				case AlertTypeEnum.GOAL_SPI:
				image = "calronor.Resources.ic_goal.png";
				break;

				case AlertTypeEnum.PROJECT_SPI:
				image = "calronor.Resources.projectplan.png";
				break;

				case AlertTypeEnum.GOAL_KPI:
				image = "calronor.Resources.ic_gauge_48.png";
				break;
			}
			return image;
		}

	}

}
