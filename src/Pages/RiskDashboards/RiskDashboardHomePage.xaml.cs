/*
 * Acts as the landing page for four risk dashboards. It gives four label and image pairs their
 * localized texts and embedded images, and wires a single-tap recognizer on each image that pushes
 * the matching dashboard page. Each pair is enabled or grayed out from its own flag in Settings.
 * All eight views go into ControlList during construction, and on the first layout pass after that
 * they are mirrored for Arabic once, guarded by SwitchedToArabic.
 */
using System;
using System.Collections.Generic;
using calronor.Models;
using calronor.Resx;
using calronor.Utils;
using Xamarin.Forms;

namespace calronor.Pages.RiskDashboards
{
    public partial class RiskDashboardHomePage : ContentPage, ISwitchtableToArabic
    {
        /// <summary>
        /// Holds the views that AppUtils.SwitchToArabicLayout repositions; InitializeUI fills it
        /// with the four labels followed by the four images.
        /// </summary>
        public List<View> ControlList { get; set; }
        public bool SwitchedToArabic { get; set; }

        /// <summary>
        /// Runs on every layout change but switches at most once. The flag is set before the call,
        /// so later layout passes skip the switch, including any that the switch itself triggers.
        /// Waiting for layout gives Content.Width a measured value rather than the default it has
        /// before the page is laid out.
        /// </summary>
        private void RiskDashboardHomePage_LayoutChanged(object sender, EventArgs e)
        {
            if (DataManager.IsArabic && !SwitchedToArabic)
            {
                SwitchedToArabic = true;
                AppUtils.SwitchToArabicLayout(Content.Width, ControlList);
            }
        }

        public RiskDashboardHomePage()
        {
            InitializeComponent();
            // The list must exist before InitializeUI adds to it and before any layout pass reads
            // it.
            ControlList = new List<View>();

            // Subscribed in the constructor, before the page can be shown and laid out, so
            // ControlList is already full when the handler first runs.
            LayoutChanged += RiskDashboardHomePage_LayoutChanged;

            InitializeUI();
        }

        private void InitializeUI()
        {
            AppUtils.AddPageTitle(pageTitleStackLayout, RiskResources.RiskDashboard, this, false);

            lblProjectManagerDashboard.Text = RiskResources.ProjectManagerDashboard;
            lblRiskManagerDashboard.Text = RiskResources.RiskManagerDashboard;
            lblSectorManagerDashboard.Text = RiskResources.SectorManagerDashboard;
            lblStrategicDashboard.Text = RiskResources.SeniorManagementRiskDashboard;

            ControlList.Add(lblProjectManagerDashboard);
            ControlList.Add(lblRiskManagerDashboard);
            ControlList.Add(lblSectorManagerDashboard);
            ControlList.Add(lblStrategicDashboard);

            imgProjectManagerDashboard.Source = ImageSource.FromResource("calronor.Resources.ic_project_manager.png");
            imgRiskManagerDashboard.Source = ImageSource.FromResource("calronor.Resources.ic_risk_manager.png");
            imgSectorManagerDashboard.Source = ImageSource.FromResource("calronor.Resources.ic_sector_manager.png");
            imgStrategicDashboard.Source = ImageSource.FromResource("calronor.Resources.ic_senior_management.png");

            ControlList.Add(imgProjectManagerDashboard);
            ControlList.Add(imgRiskManagerDashboard);
            ControlList.Add(imgSectorManagerDashboard);
            ControlList.Add(imgStrategicDashboard);

            // Each image gets its own recognizer instance. The variable is reused, but a new
            // object is created each time, so every Tapped handler stays tied to one image.
            TapGestureRecognizer gesture = new TapGestureRecognizer();
            gesture.NumberOfTapsRequired = 1;
            gesture.Tapped += imgProjectManagerDashboard_Click;
            imgProjectManagerDashboard.GestureRecognizers.Add(gesture);

            gesture = new TapGestureRecognizer();
            gesture.NumberOfTapsRequired = 1;
            gesture.Tapped += imgRiskManagerDashboard_Click;
            imgRiskManagerDashboard.GestureRecognizers.Add(gesture);

            gesture = new TapGestureRecognizer();
            gesture.NumberOfTapsRequired = 1;
            gesture.Tapped += imgSectorManagerDashboard_Click;
            imgSectorManagerDashboard.GestureRecognizers.Add(gesture);

            gesture = new TapGestureRecognizer();
            gesture.NumberOfTapsRequired = 1;
            gesture.Tapped += imgStrategicDashboard_Click;
            imgStrategicDashboard.GestureRecognizers.Add(gesture);

            // Availability comes from Settings: a dashboard the user lacks has its image disabled
            // and its label turned gray, while an available one keeps black text.
            imgStrategicDashboard.IsEnabled = Settings.HasStrategicRiskDashboard;
            imgRiskManagerDashboard.IsEnabled = Settings.HasRiskManagerDashboard;
            imgSectorManagerDashboard.IsEnabled = Settings.HasSectorManagerDashboard;
            imgProjectManagerDashboard.IsEnabled = Settings.HasProjectManagerDashboard;

            lblStrategicDashboard.TextColor = Settings.HasStrategicRiskDashboard ? Color.Black : Color.Gray;
            lblSectorManagerDashboard.TextColor = Settings.HasSectorManagerDashboard ? Color.Black : Color.Gray;
            lblRiskManagerDashboard.TextColor = Settings.HasRiskManagerDashboard ? Color.Black : Color.Gray;
            lblProjectManagerDashboard.TextColor = Settings.HasProjectManagerDashboard ? Color.Black : Color.Gray;
        }

        protected void imgProjectManagerDashboard_Click(object sender, EventArgs args)
        {
            // A new ProjectManagerRiskDashboardFragment is built on every tap, and its constructor
            // starts its web requests, so each tap fetches the charts again.
            Navigation.PushAsync(new ProjectManagerRiskDashboardFragment());
        }

        protected void imgRiskManagerDashboard_Click(object sender, EventArgs args)
        {
            Navigation.PushAsync(new RiskManagerRiskDashboardPage());
        }

        protected void imgSectorManagerDashboard_Click(object sender, EventArgs args)
        {
            Navigation.PushAsync(new SectorManagementRiskDashboardFragment());
        }

        protected void imgStrategicDashboard_Click(object sender, EventArgs args)
        {
            Navigation.PushAsync(new SeniorManagementRiskDashboardFragment());
        }
    }
}
