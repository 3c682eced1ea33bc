/*
 * The stand-in for the phone and the Xamarin.Forms platform renderer: what the renderer shows of
 * a page. It walks the visible elements of the current page in order, gives each one the number
 * that commands use, and does what a renderer does for them on the way: marks them
 * platform-enabled, builds list rows from the ListView's template and lays the rows out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Syncfusion.SfChart.XForms;
using Syncfusion.SfGauge.XForms;
using Xamarin.Forms;

namespace calronor.Device
{
    /// <summary>One numbered line of the screen and what a command on it acts upon.</summary>
    class ScreenItem
    {
        public int Number;
        public int Depth;
        public string Text;
        public Element Element;
        public bool Enabled = true;
        public Span Span;
        public ChartSeries Series;
        public int Point = -1;
    }

    class ScreenReader
    {
        readonly List<ScreenItem> items = new List<ScreenItem>();
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Cell, object> appearedCells = new System.Runtime.CompilerServices.ConditionalWeakTable<Cell, object>();
        static HashSet<string> resourceNames;

        public static List<ScreenItem> Read(Page page)
        {
            var reader = new ScreenReader();
            reader.Walk(page, 0, true);
            for (int i = 0; i < reader.items.Count; i++)
                reader.items[i].Number = i + 1;
            return reader.items;
        }

        public static string Format(List<ScreenItem> items)
        {
            var text = new StringBuilder();
            foreach (var item in items)
                text.Append($"{item.Number,3}. ").Append(' ', item.Depth * 2).Append(item.Text).Append(item.Enabled ? "" : " (disabled)").AppendLine();
            return text.ToString();
        }

        void Add(int depth, string text, Element element, bool enabled, Action<ScreenItem> more = null)
        {
            var item = new ScreenItem { Depth = depth, Text = text, Element = element, Enabled = enabled };
            more?.Invoke(item);
            items.Add(item);
        }

        public static bool HasTap(Element element) =>
            element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        void Walk(Element element, int depth, bool enabled)
        {
            if (element is VisualElement visual)
            {
                if (!visual.IsVisible)
                    return;
                enabled &= visual.IsEnabled;
                if (!visual.IsPlatformEnabled)
                    visual.IsPlatformEnabled = true;
            }
            string tap = HasTap(element) ? " [tap]" : "";

            switch (element)
            {
                case Label label:
                    Add(depth, "label " + Quote(label.FormattedText?.ToString() ?? label.Text) + tap, label, enabled);
                    foreach (var span in label.FormattedText?.Spans ?? Enumerable.Empty<Span>())
                        if (span.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                            Add(depth + 1, "span " + Quote(span.Text) + " [tap]", label, enabled, i => i.Span = span);
                    return;
                case Button button:
                    Add(depth, "button " + Quote(button.Text), button, enabled);
                    return;
                case Entry entry:
                    Add(depth, "entry " + (entry.IsPassword ? "(password) " + Quote(new string('*', entry.Text?.Length ?? 0)) : Quote(entry.Text)) + Placeholder(entry.Placeholder) + tap, entry, enabled);
                    return;
                case Editor editor:
                    Add(depth, "editor " + Quote(editor.Text) + Placeholder(editor.Placeholder) + tap, editor, enabled);
                    return;
                case SearchBar searchBar:
                    Add(depth, "search bar " + Quote(searchBar.Text) + Placeholder(searchBar.Placeholder), searchBar, enabled);
                    return;
                case Picker picker:
                    var choices = string.Join(", ", picker.Items.Select((choice, index) => $"[{index}] {choice}"));
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? Quote(picker.Items[picker.SelectedIndex]) : "none";
                    Add(depth, "picker " + (string.IsNullOrEmpty(picker.Title) ? "" : Quote(picker.Title) + " ") + "items: " + choices + "; selected: " + selected, picker, enabled);
                    return;
                case DatePicker datePicker:
                    // The date always reads as day/month/year here, whatever the picker's Format
                    // property holds. The Xamarin.Forms DatePicker shows its date by that format,
                    // which is "d" by default.
                    Add(depth, "date picker " + datePicker.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), datePicker, enabled);
                    return;
                case Switch toggle:
                    Add(depth, "switch " + (toggle.IsToggled ? "on" : "off") + tap, toggle, enabled);
                    return;
                case Image image:
                    Add(depth, "image " + ImageName(image.Source) + tap, image, enabled);
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        Add(depth, "busy (activity indicator running)", indicator, enabled);
                    return;
                case ListView list:
                    Rows(list, depth, enabled);
                    return;
                case SfChart chart:
                    Chart(chart, depth, enabled);
                    return;
                case SfLinearGauge gauge:
                    Add(depth, "gauge" + tap, gauge, enabled);
                    foreach (var scale in gauge.Scales)
                        foreach (var pointer in scale.Pointers)
                            Add(depth + 1, $"{Word(pointer.GetType())} {Number(pointer.Value)} (scale {Number(scale.Minimum)}..{Number(scale.Maximum)})", gauge, enabled);
                    return;
                // A BoxView, which a renderer draws as a filled rectangle, leaves no line in the
                // screen text.
                case BoxView _:
                    return;
            }

            var children = ((IElementController)element).LogicalChildren.OfType<VisualElement>().Cast<Element>();
            if (element is Grid)
                children = children.OrderBy(child => Grid.GetRow((BindableObject)child)).ThenBy(child => Grid.GetColumn((BindableObject)child));
            bool isContainer = element is Layout || element is Page || element is ContentView || element is ScrollView;
            if (!isContainer && !children.Any())
            {
                Add(depth, Word(element.GetType()) + tap, element, enabled);
                return;
            }
            if (tap != "")
                Add(depth++, "tap area", element, enabled);
            foreach (var child in children.ToList())
                Walk(child, depth, enabled);
        }

        void Rows(ListView list, int depth, bool enabled)
        {
            var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            Add(depth, $"list ({rows.Count} row{(rows.Count == 1 ? "" : "s")})", list, enabled);
            for (int index = 0; index < rows.Count; index++)
            {
                var cell = rows[index];
                // Each cell raises the list's ItemAppearing only once, the first time any read
                // reaches it, because appearedCells keeps it for as long as the cell lives. A
                // Xamarin.Forms ListView renderer can raise it again when a row scrolls back into
                // view.
                if (!appearedCells.TryGetValue(cell, out _))
                {
                    appearedCells.Add(cell, null);
                    list.SendCellAppearing(cell);
                }
                bool rowEnabled = enabled && cell.IsEnabled;
                string text = cell is TextCell textCell ? " " + Quote(textCell.Text) + (string.IsNullOrEmpty(textCell.Detail) ? "" : " " + Quote(textCell.Detail)) : "";
                Add(depth + 1, $"row {index + 1}{text} [tap]", cell, rowEnabled);
                if (cell is ViewCell viewCell && viewCell.View != null)
                {
                    var view = viewCell.View;
                    Walk(view, depth + 2, rowEnabled);
                    if (view.Width != Phone.ScreenWidth)
                        view.Layout(new Rectangle(0, 0, Phone.ScreenWidth, Math.Max(44, view.Measure(Phone.ScreenWidth, double.PositiveInfinity).Request.Height)));
                }
            }
        }

        void Chart(SfChart chart, int depth, bool enabled)
        {
            Add(depth, "chart " + Quote(chart.Title?.Text), chart, enabled);
            foreach (var series in chart.Series)
            {
                Add(depth + 1, Word(series.GetType()) + (string.IsNullOrEmpty(series.Label) ? "" : " " + Quote(series.Label)), chart, enabled);
                int index = 0;
                foreach (var point in series.ItemsSource ?? new object[0])
                {
                    int at = index++;
                    var text = $"{Value(point, series.XBindingPath)} = {Value(point, series.YBindingPath)}"
                        + (series.EnableDataPointSelection ? " [tap]" : "") + (series.SelectedDataPointIndex == at ? " (selected)" : "");
                    Add(depth + 2, text, chart, enabled, i => { i.Series = series; i.Point = at; });
                }
            }
        }

        static string Value(object item, string path)
        {
            object value = item;
            if (!string.IsNullOrEmpty(path))
                value = item?.GetType().GetProperty(path)?.GetValue(item) ?? item?.GetType().GetField(path)?.GetValue(item);
            if (value is double || value is float)
                return Number(Convert.ToDouble(value));
            return value is IFormattable number ? number.ToString(null, CultureInfo.InvariantCulture) : value?.ToString() ?? "null";
        }

        static string Number(double value) => value.ToString("G10", CultureInfo.InvariantCulture);

        static string Quote(string text) => "\"" + (text ?? "") + "\"";

        static string Placeholder(string text) => string.IsNullOrEmpty(text) ? "" : " placeholder " + Quote(text);

        /// <summary>"ColumnSeries" reads as "column series".</summary>
        static string Word(Type type)
        {
            var name = type.Name;
            var words = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && !char.IsUpper(name[i - 1]))
                    words.Append(' ');
                words.Append(char.ToLowerInvariant(name[i]));
            }
            return words.ToString();
        }

        /// <summary>An image by its resource id, file or address.</summary>
        static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case null: return "(no source)";
                case FileImageSource file: return "file " + file.File;
                case UriImageSource uri: return "uri " + uri.Uri;
                case StreamImageSource stream:
                    var resource = FindResource(stream.Stream, 0);
                    if (resource == null)
                        return "(stream)";
                    if (resourceNames == null)
                        resourceNames = new HashSet<string>(typeof(App).Assembly.GetManifestResourceNames());
                    return resource + (resourceNames.Contains(resource) ? "" : " (missing resource)");
                default: return source.ToString();
            }
        }

        /// <summary>ImageSource.FromResource keeps the resource id only in its delegate's closure.</summary>
        static string FindResource(Delegate stream, int depth)
        {
            if (stream?.Target == null || depth > 3)
                return null;
            foreach (var field in stream.Target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var value = field.GetValue(stream.Target);
                if (value is string name)
                    return name;
                if (value is Delegate inner && FindResource(inner, depth + 1) is string found)
                    return found;
            }
            return null;
        }
    }
}
