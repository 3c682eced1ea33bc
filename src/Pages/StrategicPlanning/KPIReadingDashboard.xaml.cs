/*
 * Shows a dashboard of readings for one KPI over a date range that the user can change. The
 * constructor builds two date pickers and places them by language direction. InitializeUI must
 * then be called to set the title and request the KPI details. When the details arrive, the KPI is
 * stored, a default range is set from its calculation frequency, and the readings are fetched.
 * Each fetched result replaces the chart in pnlKPIReading.
 */
using Plugin.Settings.Abstractions;
using Syncfusion.SfChart.XForms;
using Syncfusion.SfGauge.XForms;
using System;
using System.Globalization;
using calronor.Models;
using Xamarin.Forms;

namespace calronor.Pages.StrategicPlanning
{
    public partial class KPIReadingDashboard : ContentPage
    {
        public KPIReadingDashboard()
        {
            InitializeComponent();
            // Captured before InitializeUI changes the culture, so OnDisappearing can restore it.
            IsArabic = DataManager.IsArabic;
            Label fromDateLbl = new Label { Text = Resx.AppResources.FromDate, FontSize = AppUtils.GetSystemFontSize(NamedSize.Small) };
            Label toDateLbl = new Label { Text = Resx.AppResources.ToDate, FontSize = AppUtils.GetSystemFontSize(NamedSize.Small) };
            fromDate = new DatePicker
            {
                Format = "dd/MM/yyyy"
            };
            toDate = new DatePicker
            {
                Format = "dd/MM/yyyy"
            };
           
            fromDate.DateSelected += FromDate_DateSelected;
            toDate.DateSelected += ToDate_DateSelected;
            fromDateLbl.HorizontalTextAlignment = TextAlignment.Center;
            toDateLbl.HorizontalTextAlignment = TextAlignment.Center;
            // Arabic puts both labels on row 0 and both pickers on row 1, with "from" in column 1.
            // The other layout pairs each label with its picker on its own row.
            if (IsArabic)
            {
                pnlKPIFilters.HorizontalOptions = LayoutOptions.End;
                grdFilters.Children.Add(fromDateLbl, 1, 0);
                grdFilters.Children.Add(toDateLbl, 0, 0);
                grdFilters.Children.Add(fromDate, 1, 1);
                grdFilters.Children.Add(toDate, 0, 1);
            }
            else
            {
                grdFilters.Children.Add(fromDateLbl, 0, 0);
                grdFilters.Children.Add(toDateLbl, 0, 1);
                grdFilters.Children.Add(fromDate, 1, 0);
                grdFilters.Children.Add(toDate, 1, 1);
            }
        }

        private void ToDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            LoadKPIDashboard();
        }

        

        DatePicker fromDate;
        DatePicker toDate;

        public int KPIID { get; set; }
        public string KPIName { get; set; }
        EKPI CurrentKPI { get; set; }
        public bool IsArabic { get; set; }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            AppUtils.SetCulture(IsArabic);
        }

        private void FromDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            LoadKPIDashboard();
        }

        /// <summary>
        /// Ignored until the KPI details have arrived, because the request needs the KPI's
        /// aggregation and frequency IDs.
        /// </summary>
        public void LoadKPIDashboard()
        {
            if (CurrentKPI == null)
                return;

            // Fixed formatting culture so the service gets dd-MM-yyyy dates in the same form
            // whatever culture is current.
            CultureInfo culture = new CultureInfo("en-US");

            Webservices.GetKPIReadingDashboardResult(CurrentKPI.KPIID, fromDate.Date.ToString("dd-MM-yyyy", culture), toDate.Date.ToString("dd-MM-yyyy", culture),
                CurrentKPI.KPIAggregationMethodID, CurrentKPI.KPICalculationFrequencyTypeID, HandleGetKPIDashboardResultResponse);
        }

        public void InitializeUI()
        {
            AppUtils.AddPageTitle(stackPageTitle, Resx.AppResources.KPI + " \" " + KPIName + " \"", this, false);
            Webservices.GetKPIDetails(KPIID, HandleGetKPIDetailsResponse);

            // OnDisappearing undoes this by passing back the IsArabic value captured in the
            // constructor.
            AppUtils.SetCulture(false);
        }



        /// <summary>
        /// Picks how far back the default range starts, so a few periods fit in it. For example,
        /// MONTHLY on 15 May gives 15 February. An unknown frequency returns now, which makes a
        /// range that starts and ends now.
        /// </summary>
        DateTime GetStartDate(KPICalculationFrequencyTypesEnum kpiCalcFreqTypeEnum)
        {
            switch (kpiCalcFreqTypeEnum)
            {
                case KPICalculationFrequencyTypesEnum.DAILY:
                    return DateTime.Now.AddDays(-7);
                 
                case KPICalculationFrequencyTypesEnum.WEEKLY:
                    return DateTime.Now.AddDays(-21);

                case KPICalculationFrequencyTypesEnum.MONTHLY:
                    return DateTime.Now.AddMonths(-3);

                case KPICalculationFrequencyTypesEnum.QUARTERLY:
                    return DateTime.Now.AddYears(-1);

                case KPICalculationFrequencyTypesEnum.HALF_YEAR:
                    return DateTime.Now.AddYears(-2);

                case KPICalculationFrequencyTypesEnum.YEARLY:
                    return DateTime.Now.AddYears(-3);

                default:
                    return DateTime.Now;
            }
        }

        void HandleGetKPIDetailsResponse(bool isSuccess, bool isCachedData, string response)
        {
            // On failure nothing is set, so the dashboard stays empty and date changes do nothing.
            if (isSuccess)
            {
                var kpi = AppUtils.fromJson<EKPI>(response);
                // Set before the dates so that any load from here passes the null check in
                // LoadKPIDashboard.
                CurrentKPI = kpi;
                toDate.Date = DateTime.Now;
                fromDate.Date = GetStartDate((KPICalculationFrequencyTypesEnum)kpi.KPICalculationFrequencyTypeID);


                LoadKPIDashboard();
            }

        }

        void HandleGetKPIDashboardResultResponse(bool isSuccess, bool isCachedData, string response)
        {
            if (isSuccess)
            {
                var kpiCard = AppUtils.fromJson<KPIDashboardResult>(response);
                // Cleared first so each reload replaces the previous chart. On failure the
                // previous chart stays.
                pnlKPIReading.Children.Clear();
                AppUtils.LoadLinearChart(pnlKPIReading, kpiCard.ReadingsResults);
            }
        }
    }
}
