/*
 * Stand-in for Syncfusion's gauge control (SfLinearGauge, Syncfusion.SfGauge.XForms). It keeps
 * the real API's names for the members the app uses, holds scales and pointer values, and draws
 * nothing. Read a gauge through SfLinearGauge.Scales -> LinearScale (Minimum, Maximum) ->
 * Pointers -> BarPointer (Value, Color).
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfGauge.XForms
{
    public class SfLinearGauge : View
    {
        public ObservableCollection<LinearScale> Scales { get; set; } = new ObservableCollection<LinearScale>();
    }

    public class LinearScale
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; } = 100;
        public double Interval { get; set; }
        public ObservableCollection<LinearPointer> Pointers { get; set; } = new ObservableCollection<LinearPointer>();
    }

    public abstract class LinearPointer
    {
        public double Value { get; set; }
    }

    public class BarPointer : LinearPointer
    {
        public Color Color { get; set; } = Color.Default;
    }
}
