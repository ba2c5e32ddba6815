// Stand-in for Syncfusion's SfComboBox (Syncfusion.SfComboBox.XForms), which no package registry
// here serves. Only the members PelbeTia calls. The host's text screen reads Text and sets a value
// with Text (or SelectedItem / SelectedIndex), as the page code does.
using System;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
    /// <summary>
    /// A drop-down choice among the items of ComboBoxSource. SelectedIndex, SelectedItem and Text
    /// (never null, "" at start) always agree: setting any one of them, from
    /// code or from the host, sets the others and raises ValueChanged when the value changed.
    /// Text set to something not in the source keeps that text with no item (SelectedIndex -1).
    /// A SelectedIndex set before any source is applied when the source arrives. A new source
    /// re-selects the item equal to the current Text, or clears the selection; that initial or
    /// re-resolved selection raises no ValueChanged (nobody chose anything).
    /// </summary>
    public class SfComboBox : View
    {
        public static readonly BindableProperty ComboBoxSourceProperty = BindableProperty.Create(
            nameof(ComboBoxSource), typeof(object), typeof(SfComboBox), null,
            propertyChanged: (b, o, n) => ((SfComboBox)b).OnSourceChanged());

        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
            nameof(SelectedIndex), typeof(int), typeof(SfComboBox), -1,
            propertyChanged: (b, o, n) => ((SfComboBox)b).OnIndexSet((int)n));

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(object), typeof(SfComboBox), null,
            propertyChanged: (b, o, n) => ((SfComboBox)b).OnItemSet(n));

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(SfComboBox), "",
            propertyChanged: (b, o, n) => ((SfComboBox)b).OnTextSet((string)n),
            coerceValue: (b, v) => v ?? "");

        public static readonly BindableProperty IsEditableModeProperty = BindableProperty.Create(
            nameof(IsEditableMode), typeof(bool), typeof(SfComboBox), false);

        public static readonly BindableProperty EnableSelectionIndicatorProperty = BindableProperty.Create(
            nameof(EnableSelectionIndicator), typeof(bool), typeof(SfComboBox), false);

        public static readonly BindableProperty ShowClearButtonProperty = BindableProperty.Create(
            nameof(ShowClearButton), typeof(bool), typeof(SfComboBox), true);

        private bool syncing;
        private int? pendingIndex;
        private string currentText = "";
        private object currentItem;

        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        /// <summary>The items to choose from (here a List&lt;string&gt;).</summary>
        public object ComboBoxSource { get => GetValue(ComboBoxSourceProperty); set => SetValue(ComboBoxSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public bool IsEditableMode { get => (bool)GetValue(IsEditableModeProperty); set => SetValue(IsEditableModeProperty, value); }
        public bool EnableSelectionIndicator { get => (bool)GetValue(EnableSelectionIndicatorProperty); set => SetValue(EnableSelectionIndicatorProperty, value); }
        public bool ShowClearButton { get => (bool)GetValue(ShowClearButtonProperty); set => SetValue(ShowClearButtonProperty, value); }

        private List<object> Items()
        {
            var items = new List<object>();
            if (ComboBoxSource is IEnumerable source && !(ComboBoxSource is string))
                foreach (var item in source)
                    items.Add(item);
            return items;
        }

        private static int IndexOfText(List<object> items, string text) =>
            items.FindIndex(i => string.Equals(i?.ToString(), text, StringComparison.Ordinal));

        private void OnIndexSet(int index)
        {
            if (syncing) return;
            List<object> items = Items();
            if (items.Count == 0 && ComboBoxSource == null)
            {
                pendingIndex = index;       // applied when the source arrives
                return;
            }
            if (index >= 0 && index < items.Count)
                Apply(index, items[index], true);
            else
                Apply(-1, null, true, "");
        }

        private void OnItemSet(object item)
        {
            if (syncing) return;
            if (item == null)
            {
                Apply(-1, null, true, "");
                return;
            }
            List<object> items = Items();
            int index = items.IndexOf(item);
            if (index < 0) index = IndexOfText(items, item.ToString());
            if (index >= 0)
                Apply(index, items[index], true);
            else
                Apply(-1, null, true, item.ToString());
        }

        private void OnTextSet(string text)
        {
            if (syncing) return;
            List<object> items = Items();
            int index = IndexOfText(items, text);
            Apply(index, index >= 0 ? items[index] : null, true, text);
        }

        private void OnSourceChanged()
        {
            List<object> items = Items();
            int index;
            if (pendingIndex is int p && p >= 0 && p < items.Count)
                index = p;
            else
                index = IndexOfText(items, currentText);
            if (index >= 0)
                Apply(index, items[index], false);
            else
                Apply(-1, null, false, "");
        }

        /// <summary>Sets all three views of the choice; raises ValueChanged if asked and it changed.</summary>
        private void Apply(int index, object item, bool raise, string text = null)
        {
            text = text ?? item?.ToString() ?? "";
            bool changed = text != currentText || !Equals(item, currentItem);
            pendingIndex = null;
            currentText = text;
            currentItem = item;
            syncing = true;
            try
            {
                SelectedIndex = index;
                SelectedItem = item;
                Text = text;
            }
            finally { syncing = false; }
            if (raise && changed)
                ValueChanged?.Invoke(this, new ValueChangedEventArgs());
        }
    }

    public class ValueChangedEventArgs : EventArgs
    {
    }
}
