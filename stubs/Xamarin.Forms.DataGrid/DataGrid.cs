// Stand-in for the NuGet package Xamarin.Forms.DataGrid (not served here): only the members this app calls.
namespace Xamarin.Forms.DataGrid
{
    using System;
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;

    /// <summary>
    /// A table: a header row with the column titles, and below it one row a item of ItemsSource,
    /// each cell the item's PropertyName as text or the column's CellTemplate.
    /// </summary>
    public class DataGrid : Grid
    {
        #region Bindable properties

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(DataGrid), null,
                propertyChanged: (b, o, n) => ((DataGrid)b)._list.ItemsSource = (IEnumerable)n);

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(DataGrid), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((DataGrid)b).OnSelectedItemChanged(n));

        public static readonly BindableProperty SelectionEnabledProperty =
            BindableProperty.Create(nameof(SelectionEnabled), typeof(bool), typeof(DataGrid), true);

        #endregion

        #region Fields

        private readonly Grid _header;
        private readonly ListView _list;
        private Color _headerBackground = Color.Default;
        private Color _headerTextColor = Color.Default;
        private double _headerFontSize;
        private int _headerHeight;
        private int _rowHeight;

        #endregion

        public DataGrid()
        {
            RowSpacing = 0;
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            _header = new Grid { ColumnSpacing = 0 };
            _list = new ListView { ItemTemplate = new DataTemplate(CreateRow) };
            _list.ItemSelected += ListItemSelected;
            Children.Add(_header, 0, 0);
            Children.Add(_list, 0, 1);

            Columns = new ObservableCollection<DataGridColumn>();
            Columns.CollectionChanged += ColumnsChanged;
        }

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        #region Properties

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// When false, tapping a row selects nothing.
        /// </summary>
        public bool SelectionEnabled
        {
            get { return (bool)GetValue(SelectionEnabledProperty); }
            set { SetValue(SelectionEnabledProperty, value); }
        }

        public ObservableCollection<DataGridColumn> Columns { get; }

        public PaletteCollection RowsBackgroundColorPalette { get; set; } = new PaletteCollection();

        public PaletteCollection RowsTextColorPalette { get; set; } = new PaletteCollection();

        public int RowHeight
        {
            get { return _rowHeight; }
            set
            {
                _rowHeight = value;
                _list.RowHeight = value;
            }
        }

        public int HeaderHeight
        {
            get { return _headerHeight; }
            set
            {
                _headerHeight = value;
                RowDefinitions[0].Height = value > 0 ? new GridLength(value) : GridLength.Auto;
            }
        }

        public Color HeaderBackground
        {
            get { return _headerBackground; }
            set
            {
                _headerBackground = value;
                BuildHeader();
            }
        }

        public Color HeaderTextColor
        {
            get { return _headerTextColor; }
            set
            {
                _headerTextColor = value;
                BuildHeader();
            }
        }

        public double HeaderFontSize
        {
            get { return _headerFontSize; }
            set
            {
                _headerFontSize = value;
                BuildHeader();
            }
        }

        /// <summary>
        /// This value is only stored and draws nothing in this stub; the real DataGrid uses it to
        /// show or hide the borders between header cells.
        /// </summary>
        public bool HeaderBordersVisible { get; set; }

        public double FontSize { get; set; }

        public string FontFamily { get; set; }

        /// <summary>
        /// These four properties are only stored and change nothing in this stub. In the real
        /// DataGrid, BorderColor and BorderThickness draw the lines between cells, ActiveRowColor
        /// colours the selected row, and IsSortable lets a tap on a header sort the rows by that
        /// column.
        /// </summary>
        public Color BorderColor { get; set; }

        public Thickness BorderThickness { get; set; }

        public Color ActiveRowColor { get; set; }

        public bool IsSortable { get; set; }

        #endregion

        #region Helpers

        private void ColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BuildHeader();
            // A new template makes the list build its rows again with the current columns.
            _list.ItemTemplate = new DataTemplate(CreateRow);
        }

        private void BuildHeader()
        {
            _header.Children.Clear();
            _header.ColumnDefinitions.Clear();
            _header.BackgroundColor = _headerBackground;
            for (int i = 0; i < Columns.Count; i++)
            {
                var column = Columns[i];
                _header.ColumnDefinitions.Add(new ColumnDefinition { Width = column.Width });
                var title = new Label
                {
                    Text = column.Title,
                    TextColor = _headerTextColor,
                    FontFamily = FontFamily,
                    HorizontalOptions = column.HorizontalContentAlignment,
                    VerticalOptions = LayoutOptions.Center
                };
                if (_headerFontSize > 0)
                {
                    title.FontSize = _headerFontSize;
                }
                _header.Children.Add(title, i, 0);
            }
        }

        private object CreateRow()
        {
            var row = new Grid { ColumnSpacing = 0 };
            for (int i = 0; i < Columns.Count; i++)
            {
                var column = Columns[i];
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = column.Width });
                row.Children.Add(CreateCell(column), i, 0);
            }
            row.BindingContextChanged += (s, e) => PaintRow(row);
            return new ViewCell { View = row };
        }

        private View CreateCell(DataGridColumn column)
        {
            if (column.CellTemplate != null)
            {
                var content = column.CellTemplate.CreateContent();
                return content is ViewCell cell ? cell.View : (View)content;
            }

            var text = new Label
            {
                FontFamily = FontFamily,
                HorizontalOptions = column.HorizontalContentAlignment,
                VerticalOptions = LayoutOptions.Center
            };
            if (FontSize > 0)
            {
                text.FontSize = FontSize;
            }
            if (!string.IsNullOrEmpty(column.PropertyName))
            {
                text.SetBinding(Label.TextProperty, column.PropertyName);
            }
            return text;
        }

        /// <summary>
        /// Gives the row the colours of its place in the palettes.
        /// </summary>
        private void PaintRow(Grid row)
        {
            var index = IndexOf(row.BindingContext);
            if (index < 0)
            {
                return;
            }
            row.BackgroundColor = RowsBackgroundColorPalette.GetColor(index);
            var textColor = RowsTextColorPalette.GetColor(index);
            foreach (var child in row.Children)
            {
                if (child is Label label)
                {
                    label.TextColor = textColor;
                }
            }
        }

        private int IndexOf(object item)
        {
            if (item == null || ItemsSource == null)
            {
                return -1;
            }
            if (ItemsSource is IList list)
            {
                return list.IndexOf(item);
            }
            var index = 0;
            foreach (var each in ItemsSource)
            {
                if (Equals(each, item))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        private void ListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }
            if (!SelectionEnabled)
            {
                _list.SelectedItem = null;
                return;
            }
            SelectedItem = e.SelectedItem;
        }

        private void OnSelectedItemChanged(object item)
        {
            _list.SelectedItem = item;
            ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(item, IndexOf(item)));
        }

        #endregion
    }
}
