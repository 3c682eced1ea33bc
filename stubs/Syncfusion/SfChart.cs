/*
 * Stand-in for Syncfusion's chart control (SfChart, Syncfusion.SfChart.XForms). It keeps the
 * real API's names for the members the app uses, holds titles, axes, series and values, and draws
 * nothing.
 *
 * Reading a chart generically:
 *   SfChart.Title.Text                      chart title
 *   SfChart.Legend.DockPosition             legend (null: no legend)
 *   SfChart.Series                          ChartSeries list (ColumnSeries, BarSeries, LineSeries,
 *                                           PieSeries, DoughnutSeries)
 *   ChartSeries.Label                       series name (legend entry of a cartesian series)
 *   ChartSeries.ItemsSource                 the data items (IEnumerable)
 *   ChartSeries.XBindingPath/YBindingPath   names of the item properties holding X (category)
 *                                           and Y (number); read them by reflection
 *   ChartSeries.Color, ColorModel           series colour or per-point palette (CustomBrushes)
 *   CircularSeries.ExplodeIndex             exploded slice, -1 for none
 *
 * Data-point selection (a tap on a point), as in the real control: when a series has
 * EnableDataPointSelection = true, setting its SelectedDataPointIndex to a new value raises the
 * owning SfChart's SelectionChanged event with ChartSelectionEventArgs { SelectedSeries,
 * SelectedDataPointIndex } (-1 means nothing selected). With selection disabled nothing is raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public enum LegendPlacement { Left, Right, Top, Bottom }

    public enum ChartColorPalette { Metro, Custom }

    public class SfChart : View
    {
        public SfChart()
        {
            Series = new ChartSeriesCollection(this);
        }

        public ChartTitle Title { get; set; } = new ChartTitle();
        public ChartLegend Legend { get; set; }
        public ChartAxis PrimaryAxis { get; set; }
        public ChartAxis SecondaryAxis { get; set; }
        public ChartSeriesCollection Series { get; }

        public event EventHandler<ChartSelectionEventArgs> SelectionChanged;

        internal void OnSelectionChanged(ChartSeries series, int index)
        {
            SelectionChanged?.Invoke(this, new ChartSelectionEventArgs { SelectedSeries = series, SelectedDataPointIndex = index });
        }
    }

    public class ChartSeriesCollection : ObservableCollection<ChartSeries>
    {
        readonly SfChart owner;

        internal ChartSeriesCollection(SfChart owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, ChartSeries item)
        {
            item.Chart = owner;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, ChartSeries item)
        {
            this[index].Chart = null;
            item.Chart = owner;
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Chart = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var series in this)
                series.Chart = null;
            base.ClearItems();
        }
    }

    public class ChartSelectionEventArgs : EventArgs
    {
        public ChartSeries SelectedSeries { get; set; }
        public int SelectedDataPointIndex { get; set; }
    }

    public class ChartTitle
    {
        public string Text { get; set; }
        public double FontSize { get; set; }
    }

    public class ChartLegend
    {
        public LegendPlacement DockPosition { get; set; } = LegendPlacement.Bottom;
    }

    public class ChartAxisLabelEventArgs : EventArgs
    {
        public string LabelContent { get; set; }
        public double Position { get; set; }
    }

    public abstract class ChartAxis
    {
        /// <summary>Raised for each axis label before it is drawn; this stand-in draws none.</summary>
#pragma warning disable CS0067
        public event EventHandler<ChartAxisLabelEventArgs> LabelCreated;
#pragma warning restore CS0067
    }

    public class CategoryAxis : ChartAxis { }

    public class NumericalAxis : ChartAxis { }

    public class ChartColorModel
    {
        public ChartColorPalette Palette { get; set; }
        public IList<Color> CustomBrushes { get; set; } = new List<Color>();
    }

    public abstract class ChartSeries
    {
        int selectedDataPointIndex = -1;

        internal SfChart Chart { get; set; }

        public IEnumerable ItemsSource { get; set; }
        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }
        public string Label { get; set; }
        public Color Color { get; set; } = Color.Default;
        public ChartColorModel ColorModel { get; set; }
        public bool EnableDataPointSelection { get; set; }

        public int SelectedDataPointIndex
        {
            get { return selectedDataPointIndex; }
            set
            {
                if (selectedDataPointIndex == value)
                    return;
                selectedDataPointIndex = value;
                if (EnableDataPointSelection)
                    Chart?.OnSelectionChanged(this, value);
            }
        }
    }

    public abstract class CartesianSeries : ChartSeries { }

    public class ColumnSeries : CartesianSeries { }

    public class BarSeries : CartesianSeries { }

    public class LineSeries : CartesianSeries { }

    public abstract class CircularSeries : ChartSeries
    {
        public int ExplodeIndex { get; set; } = -1;
    }

    public class PieSeries : CircularSeries { }

    public class DoughnutSeries : CircularSeries { }
}
