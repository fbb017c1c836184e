// Reads the page that shows into screen lines: title, toolbar items, tabs, labels, entries, buttons,
// switches, pickers, list rows (through the list's own cells), the menu when it is open. Runs on the
// main thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Xamarin.Forms;

namespace Launcher
{
    public sealed class ScreenReader
    {
        const int MaxRows = 200;
        const int MaxPickerItems = 40;

        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        readonly List<ScreenItem> _items = new List<ScreenItem>();
        string _lastLabel;

        public static List<ScreenItem> Read(Page root)
        {
            var reader = new ScreenReader();
            if (root != null)
            {
                reader.ReadPage(root, new List<ToolbarItem>(), null);
            }

            return reader._items;
        }

        #region Pages

        void ReadPage(Page page, List<ToolbarItem> toolbar, string containerTitle)
        {
            if (page == null)
            {
                return;
            }

            var items = toolbar.Concat(page.ToolbarItems).ToList();
            var title = string.IsNullOrWhiteSpace(page.Title) ? containerTitle : page.Title;
            switch (page)
            {
                case MasterDetailPage masterDetailPage:
                    if (masterDetailPage.IsPresented && masterDetailPage.Master != null)
                    {
                        AddText("(the menu is open; type menu again to close it)");
                        ReadPage(masterDetailPage.Master, new List<ToolbarItem>(), null);
                        return;
                    }

                    ReadPage(masterDetailPage.Detail, items, title);
                    return;
                case FlyoutPage flyoutPage:
                    if (flyoutPage.IsPresented && flyoutPage.Flyout != null)
                    {
                        AddText("(the menu is open; type menu again to close it)");
                        ReadPage(flyoutPage.Flyout, new List<ToolbarItem>(), null);
                        return;
                    }

                    ReadPage(flyoutPage.Detail, items, title);
                    return;
                case NavigationPage navigationPage:
                    ReadPage(navigationPage.CurrentPage, items, title);
                    return;
                case TabbedPage tabbedPage:
                    AddTitle(tabbedPage, title);
                    foreach (var child in tabbedPage.Children)
                    {
                        var current = child == tabbedPage.CurrentPage;
                        var tab = new ScreenItem { Kind = ScreenItemKind.Tab, Element = child, Indent = 1, Value = current ? "*" : "" };
                        tab.Texts.Add(string.IsNullOrWhiteSpace(child.Title) ? child.GetType().Name : child.Title);
                        _items.Add(tab);
                    }

                    ReadPage(tabbedPage.CurrentPage, items, null);
                    return;
                case CarouselPage carouselPage:
                    ReadPage(carouselPage.CurrentPage, items, title);
                    return;
            }

            AddTitle(page, title);
            var titleView = NavigationPage.GetTitleView(page);
            if (titleView != null)
            {
                Walk(titleView, 1, 1, null);
            }

            foreach (var toolbarItem in items)
            {
                var text = !string.IsNullOrWhiteSpace(toolbarItem.Text) ? toolbarItem.Text : IconName(toolbarItem.IconImageSource);
                var item = new ScreenItem { Kind = ScreenItemKind.Toolbar, Element = toolbarItem, Indent = 1, Enabled = toolbarItem.IsEnabled };
                item.Texts.Add(text ?? "(toolbar item)");
                AddNames(item, toolbarItem);
                _items.Add(item);
            }

            foreach (var child in ((IElementController)page).LogicalChildren.ToList())
            {
                Walk(child, 1, 1, null);
            }
        }

        void AddTitle(Page page, string title)
        {
            _items.Add(new ScreenItem
            {
                Kind = ScreenItemKind.Title,
                Element = page,
                Line = "== " + (string.IsNullOrWhiteSpace(title) ? page.GetType().Name : title) + " ==  [" + page.GetType().Name + "]"
            });
        }

        #endregion

        #region Views

        /// <summary>
        /// A line that gathers the texts shown inside it (a tappable area, a list row), and those of the
        /// lines it sits in.
        /// </summary>
        sealed class Sink
        {
            public Sink(ScreenItem item, Sink outer)
            {
                Item = item;
                Outer = outer;
            }

            public ScreenItem Item { get; }

            public Sink Outer { get; }

            public List<string> Icons { get; } = new List<string>();

            public void Add(string text)
            {
                for (var sink = this; sink != null; sink = sink.Outer)
                {
                    sink.Item.Texts.Add(text);
                }
            }
        }

        void Walk(Element element, int indent, int depth, Sink sink)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }

            if (element is View view && !(view is Button) && !(view is ImageButton) && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                var tappable = new ScreenItem { Kind = ScreenItemKind.Tappable, Element = view, Indent = indent, Depth = depth, Enabled = view.IsEnabled };
                AddNames(tappable, view);
                _items.Add(tappable);
                sink = new Sink(tappable, sink);
                ReadView(element, indent + 1, depth + 1, sink);
                if (tappable.Texts.Count == 0)
                {
                    tappable.Texts.AddRange(sink.Icons.Count > 0 ? sink.Icons.Select(i => "(icon " + i + ")") : new[] { "(" + (tappable.Names.FirstOrDefault() ?? view.GetType().Name) + ")" });
                    sink.Outer?.Add(tappable.Texts[0]);
                }

                return;
            }

            ReadView(element, indent, depth, sink);
        }

        void ReadView(Element element, int indent, int depth, Sink sink)
        {
            switch (element)
            {
                case Label label:
                    var labelText = LabelText(label);
                    if (!string.IsNullOrWhiteSpace(labelText))
                    {
                        if (sink != null)
                        {
                            sink.Add(labelText);
                        }
                        else
                        {
                            AddLine(ScreenItemKind.Label, label, indent, depth, labelText);
                        }

                        // A mark such as the "*" of a mandatory field does not name the field after it.
                        if (labelText.Any(char.IsLetterOrDigit))
                        {
                            _lastLabel = labelText;
                        }
                    }

                    return;
                case Button button:
                    var buttonItem = AddLine(ScreenItemKind.Button, button, indent, depth, string.IsNullOrWhiteSpace(button.Text) ? "(icon " + (IconName(button.ImageSource) ?? button.StyleId ?? "button") + ")" : button.Text);
                    buttonItem.Enabled = button.IsEnabled;
                    AddNames(buttonItem, button);
                    return;
                case ImageButton imageButton:
                    var imageButtonItem = AddLine(ScreenItemKind.Button, imageButton, indent, depth, "(icon " + (IconName(imageButton.Source) ?? imageButton.StyleId ?? "button") + ")");
                    imageButtonItem.Enabled = imageButton.IsEnabled;
                    AddNames(imageButtonItem, imageButton);
                    return;
                case Entry entry:
                    AddField(ScreenItemKind.Entry, entry, indent, depth, entry.Placeholder, entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? new string('*', entry.Text.Length) : entry.Text, entry.IsReadOnly);
                    return;
                case Editor editor:
                    AddField(ScreenItemKind.Editor, editor, indent, depth, editor.Placeholder, editor.Text, editor.IsReadOnly);
                    return;
                case SearchBar searchBar:
                    AddField(ScreenItemKind.Search, searchBar, indent, depth, searchBar.Placeholder, searchBar.Text, searchBar.IsReadOnly);
                    return;
                case Switch toggle:
                    AddField(ScreenItemKind.Switch, toggle, indent, depth, null, toggle.IsToggled ? "on" : "off", false);
                    return;
                case CheckBox checkBox:
                    AddField(ScreenItemKind.CheckBox, checkBox, indent, depth, null, checkBox.IsChecked ? "checked" : "not checked", false);
                    return;
                case Picker picker:
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "(none)";
                    var shown = picker.Items.Take(MaxPickerItems).ToList();
                    var more = picker.Items.Count > MaxPickerItems ? " | ... (" + (picker.Items.Count - MaxPickerItems) + " more)" : "";
                    var pickerItem = AddField(ScreenItemKind.Picker, picker, indent, depth, picker.Title, selected, false);
                    pickerItem.Line = pickerItem.Line + "   {" + string.Join(" | ", shown) + more + "}";
                    return;
                case DatePicker datePicker:
                    AddField(ScreenItemKind.Date, datePicker, indent, depth, null, datePicker.Date.ToString("yyyy-MM-dd"), false);
                    return;
                case TimePicker timePicker:
                    AddField(ScreenItemKind.Time, timePicker, indent, depth, null, timePicker.Time.ToString(@"hh\:mm"), false);
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        AddText("(busy)", indent);
                    }

                    return;
                case Image image:
                    var icon = IconName(image.Source);
                    if (sink != null && icon != null)
                    {
                        sink.Icons.Add(icon);
                    }

                    return;
                case Evsavik.Controls.PdfView pdfView:
                    AddText("pdf: " + (string.IsNullOrEmpty(pdfView.Uri) ? "(empty)" : pdfView.Uri), indent);
                    return;
                case WebView webView:
                    AddText("web: " + WebText(webView.Source), indent);
                    return;
                case ListView listView:
                    ReadListView(listView, indent, depth);
                    return;
                case ItemsView itemsView:
                    ReadItemsView(itemsView, indent, depth);
                    return;
                case TableView tableView:
                    ReadTableView(tableView, indent, depth);
                    return;
            }

            if (!(element is Layout) && !(element is Page))
            {
                // A control this reader does not know: what it says, if it has a Text.
                var textProperty = element.GetType().GetProperty("Text", BindingFlags.Public | BindingFlags.Instance);
                if (textProperty?.PropertyType == typeof(string) && textProperty.GetIndexParameters().Length == 0)
                {
                    var text = textProperty.GetValue(element) as string;
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        if (sink != null)
                        {
                            sink.Add(text);
                        }
                        else
                        {
                            AddLine(ScreenItemKind.Label, element, indent, depth, text);
                        }
                    }
                }
            }

            foreach (var child in Children(element))
            {
                Walk(child, indent, depth + 1, sink);
            }
        }

        static IEnumerable<Element> Children(Element element)
        {
            var children = ((IElementController)element).LogicalChildren.ToList();
            if (element is Grid)
            {
                // Read a grid row by row, as the eye does.
                return children.Select((c, i) => new { c, i })
                    .OrderBy(x => x.c is BindableObject b ? Grid.GetRow(b) : 0)
                    .ThenBy(x => x.c is BindableObject b ? Grid.GetColumn(b) : 0)
                    .ThenBy(x => x.i)
                    .Select(x => x.c)
                    .ToList();
            }

            return children;
        }

        ScreenItem AddField(ScreenItemKind kind, View view, int indent, int depth, string placeholder, string value, bool readOnly)
        {
            var item = new ScreenItem { Kind = kind, Element = view, Indent = indent, Depth = depth, Value = value ?? "", Enabled = view.IsEnabled && !readOnly };
            if (!string.IsNullOrWhiteSpace(placeholder))
            {
                item.Names.Add(placeholder);
            }

            AddNames(item, view);
            var line = new StringBuilder(Pad(indent)).Append(KindName(kind));
            if (!string.IsNullOrWhiteSpace(placeholder))
            {
                line.Append(" \"").Append(placeholder).Append('"');
            }

            var name = Name(view);
            if (name != null)
            {
                line.Append(" (").Append(name).Append(')');
            }

            if (_lastLabel != null)
            {
                item.Names.Add(_lastLabel);
                if (string.IsNullOrWhiteSpace(placeholder) && name == null)
                {
                    line.Append(" (after \"").Append(_lastLabel).Append("\")");
                }

                _lastLabel = null;
            }

            line.Append(": ").Append((value ?? "").Replace("\r\n", "\n").Replace("\n", " / "));
            if (!item.Enabled)
            {
                line.Append("  (read-only)");
            }

            item.Line = line.ToString();
            _items.Add(item);
            return item;
        }

        ScreenItem AddLine(ScreenItemKind kind, object element, int indent, int depth, string text)
        {
            var item = new ScreenItem { Kind = kind, Element = element, Indent = indent, Depth = depth };
            item.Texts.Add(text);
            _items.Add(item);
            return item;
        }

        void AddText(string text, int indent = 0)
        {
            _items.Add(new ScreenItem { Kind = ScreenItemKind.Text, Indent = indent, Line = Pad(indent) + text });
        }

        static void AddNames(ScreenItem item, Element element)
        {
            if (!string.IsNullOrWhiteSpace(element.StyleId))
            {
                item.Names.Add(element.StyleId);
            }

            if (element is VisualElement visual && !string.IsNullOrWhiteSpace(visual.AutomationId) && visual.AutomationId != element.StyleId)
            {
                item.Names.Add(visual.AutomationId);
            }
        }

        static string Name(Element element)
        {
            if (!string.IsNullOrWhiteSpace(element.StyleId))
            {
                return element.StyleId;
            }

            return element is VisualElement visual && !string.IsNullOrWhiteSpace(visual.AutomationId) ? visual.AutomationId : null;
        }

        #endregion

        #region Lists

        void ReadListView(ListView listView, int indent, int depth)
        {
            if (listView.Header is View header)
            {
                Walk(header, indent, depth + 1, null);
            }
            else if (listView.Header is string headerText && !string.IsNullOrWhiteSpace(headerText))
            {
                AddText(headerText, indent);
            }

            var templatedItems = ((ITemplatedItemsView<Cell>)listView).TemplatedItems;
            var rows = 0;
            if (listView.IsGroupingEnabled)
            {
                for (var g = 0; g < templatedItems.Count; g++)
                {
                    var group = templatedItems.GetGroup(g);
                    var groupTitle = CellTexts(group.HeaderContent) ?? group.Name ?? group.BindingContext?.ToString();
                    AddText("# " + groupTitle, indent);
                    for (var i = 0; i < group.Count; i++)
                    {
                        if (rows++ >= MaxRows)
                        {
                            break;
                        }

                        ReadCell(listView, g, i, group[i], indent + 1, depth + 1);
                    }
                }
            }
            else
            {
                for (var i = 0; i < templatedItems.Count && i < MaxRows; i++, rows++)
                {
                    ReadCell(listView, -1, i, templatedItems[i], indent + 1, depth + 1);
                }
            }

            if (rows == 0)
            {
                AddText("(no rows)", indent + 1);
            }
            else if (!listView.IsGroupingEnabled && templatedItems.Count > MaxRows)
            {
                AddText("... (" + (templatedItems.Count - MaxRows) + " more rows)", indent + 1);
            }

            if (listView.Footer is View footer)
            {
                Walk(footer, indent, depth + 1, null);
            }
        }

        void ReadCell(View list, int group, int index, Cell cell, int indent, int depth)
        {
            if (cell == null)
            {
                return;
            }

            var row = new ScreenItem { Kind = ScreenItemKind.Row, List = list, Group = group, Index = index, Cell = cell, Item = cell.BindingContext, Indent = indent, Depth = depth, Enabled = cell.IsEnabled };
            _items.Add(row);
            var sink = new Sink(row, null);
            switch (cell)
            {
                case TextCell textCell:
                    AddIfAny(sink, textCell.Text);
                    AddIfAny(sink, textCell.Detail);
                    break;
                case SwitchCell switchCell:
                    AddIfAny(sink, switchCell.Text);
                    AddIfAny(sink, switchCell.On ? "on" : "off");
                    break;
                case EntryCell entryCell:
                    AddIfAny(sink, entryCell.Label);
                    AddIfAny(sink, entryCell.Text);
                    break;
                case ViewCell viewCell:
                    if (viewCell.View != null)
                    {
                        Walk(viewCell.View, indent + 1, depth + 1, sink);
                    }

                    break;
            }

            if (row.Texts.Count == 0)
            {
                row.Texts.Add(cell.BindingContext?.ToString() ?? "(row " + (index + 1) + ")");
            }

            if (cell.ContextActions.Count > 0)
            {
                row.Value = "(actions: " + string.Join(" | ", cell.ContextActions.Select(a => a.Text)) + ")";
            }
        }

        static string CellTexts(Cell cell)
        {
            if (cell == null)
            {
                return null;
            }

            var reader = new ScreenReader();
            reader.ReadCell(null, -1, -1, cell, 0, 0);
            var row = reader._items.FirstOrDefault();
            return row == null ? null : string.Join(" | ", row.Texts);
        }

        void ReadItemsView(ItemsView itemsView, int indent, int depth)
        {
            var source = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var grouped = itemsView is GroupableItemsView groupable && groupable.IsGrouped;
            var rows = 0;
            for (var i = 0; i < source.Count && rows < MaxRows; i++)
            {
                if (grouped && source[i] is IEnumerable group && !(source[i] is string))
                {
                    AddText("# " + source[i], indent);
                    foreach (var member in group)
                    {
                        ReadItem(itemsView, member, rows++, indent + 1, depth + 1);
                    }
                }
                else
                {
                    ReadItem(itemsView, source[i], rows++, indent + 1, depth + 1);
                }
            }

            if (rows == 0)
            {
                if (itemsView.EmptyView is View emptyView)
                {
                    Walk(emptyView, indent + 1, depth + 1, null);
                }
                else
                {
                    AddText(itemsView.EmptyView is string emptyText ? emptyText : "(no rows)", indent + 1);
                }
            }
        }

        void ReadItem(ItemsView itemsView, object item, int index, int indent, int depth)
        {
            var row = new ScreenItem { Kind = ScreenItemKind.Row, List = itemsView, Index = index, Item = item, Indent = indent, Depth = depth, Enabled = itemsView.IsEnabled };
            _items.Add(row);
            var view = ItemView(itemsView, item);
            if (view != null)
            {
                Walk(view, indent + 1, depth + 1, new Sink(row, null));
            }

            if (row.Texts.Count == 0)
            {
                row.Texts.Add(item?.ToString() ?? "(row " + (index + 1) + ")");
            }
        }

        /// <summary>
        /// The view the item's template makes, made once an item, as the platform's item views are.
        /// </summary>
        static View ItemView(ItemsView itemsView, object item)
        {
            if (item == null || itemsView.ItemTemplate == null)
            {
                return null;
            }

            var views = _itemViews.GetOrCreateValue(itemsView);
            if (!views.TryGetValue(item, out var view))
            {
                var template = itemsView.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, itemsView) : itemsView.ItemTemplate;
                view = template?.CreateContent() as View;
                if (view != null)
                {
                    view.BindingContext = item;
                    view.Parent = itemsView;
                }

                views[item] = view;
            }

            return view;
        }

        void ReadTableView(TableView tableView, int indent, int depth)
        {
            foreach (var section in tableView.Root)
            {
                if (!string.IsNullOrWhiteSpace(section.Title))
                {
                    AddText("# " + section.Title, indent);
                }

                var index = 0;
                foreach (var cell in section)
                {
                    ReadCell(null, -1, index++, cell, indent + 1, depth + 1);
                }
            }
        }

        static void AddIfAny(Sink sink, string text)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                sink.Add(text);
            }
        }

        #endregion

        #region Texts

        static string LabelText(Label label)
        {
            if (label.FormattedText != null && label.FormattedText.Spans.Count > 0)
            {
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            }

            return label.Text?.Trim();
        }

        static string IconName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return string.IsNullOrWhiteSpace(file.File) ? null : file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case FontImageSource font:
                    return font.Glyph;
                default:
                    return null;
            }
        }

        static string WebText(WebViewSource source)
        {
            switch (source)
            {
                case UrlWebViewSource url:
                    return url.Url;
                case HtmlWebViewSource html:
                    var text = HtmlText.ToText(html.Html);
                    return text.Length > 300 ? text.Substring(0, 300) + "..." : text;
                default:
                    return "(empty)";
            }
        }

        static string KindName(ScreenItemKind kind)
        {
            switch (kind)
            {
                case ScreenItemKind.CheckBox:
                    return "checkbox";
                default:
                    return kind.ToString().ToLowerInvariant();
            }
        }

        static string Pad(int indent)
        {
            return new string(' ', indent * 2);
        }

        /// <summary>
        /// The printed line of an item.
        /// </summary>
        public static string Render(ScreenItem item)
        {
            if (item.Line != null)
            {
                return item.Line;
            }

            var pad = Pad(item.Indent);
            var texts = string.Join(" | ", item.Texts.Where(t => !string.IsNullOrWhiteSpace(t))).Replace("\r\n", "\n").Replace("\n", "\n" + pad + "  ");
            var disabled = item.Enabled ? "" : "  (disabled)";
            switch (item.Kind)
            {
                case ScreenItemKind.Toolbar:
                    return pad + "(toolbar) [" + texts + "]" + disabled;
                case ScreenItemKind.Tab:
                    return pad + "(tab" + item.Value + ") " + texts;
                case ScreenItemKind.Button:
                    return pad + "[ " + texts + " ]" + disabled;
                case ScreenItemKind.Tappable:
                    return pad + "> " + texts + disabled;
                case ScreenItemKind.Row:
                    return pad + "- " + texts + (item.Value != null ? "  " + item.Value : "") + disabled;
                case ScreenItemKind.Choice:
                    return pad + "[" + texts + "]";
                default:
                    return pad + texts;
            }
        }

        #endregion
    }
}
