/*
 * Prints a WPF DataGrid by rebuilding its rows as plain Grid pages for a PrintDialog. PrintGrid
 * saves the column widths, switches every column to auto width and turns off virtualization. It
 * then builds the paginator, calls initialize and prints, and afterwards restores widths and
 * virtualization. initialize measures a header, a footer, an empty table and one sample row to fix
 * the number of rows per page and the page count. GetPage copies one slice of items into a new
 * table, with text columns as bound TextBlocks and template columns as bitmap snapshots of their
 * rendered cells. ConstructPage docks that table between header and footer and scales it down to
 * the page width.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace BridaRex.Utils
{
  public class CustomDataGridDocumentPaginator : DocumentPaginator
  {
    // DataGrid used as document data source.
    private DataGrid _documentSource;

    // Holds the table cell column definitions.
    private Collection<ColumnDefinition> _tableColumnDefinitions;

    // Average table row height. Used to calculate number of rows per page.
    private double _avgRowHeight;

        // Height of usable area on page.
        private double _availableHeight;

    // Rows per page.
    private int _rowsPerPage;

    // Number of pages.
    private int _pageCount;

        /// <summary>
        /// Page size from the constructor; it reaches PageSize only in initialize, and measuring
        /// reads PageSize, so initialize must run before any page is built.
        /// </summary>
        private Size pagesize;

            /// <summary>
            /// Sum of the ActualWidth of captured template-column header images. CreateTable resets
            /// it to 0 on each call, and ConstructPage scales by the larger of it and the table's
            /// desired width.
            /// </summary>
            private double gridWidth = 0;

    /// <summary>
    /// Only stores its arguments; nothing is measured until initialize.
    /// </summary>
    public CustomDataGridDocumentPaginator(DataGrid documentSource, string documentTitle, Size pageSize, Thickness pageMargin)
    {
      _documentSource = documentSource;
      DocumentTitle = documentTitle;
      pagesize = pageSize;
      PageMargin = pageMargin;
    }

    /// <summary>
    /// Must be called once before printing. It applies the page size, starts an empty list of
    /// column definitions and computes rows per page and page count; with no DataGrid both stay 0.
    /// </summary>
    public void initialize()
    {
        PageSize = pagesize;
        _tableColumnDefinitions = new Collection<ColumnDefinition>();
        if (_documentSource != null)
            MeasureElements();
    }

    /// <summary>
    /// Any of these styles left null leaves its element unstyled; a null AlternatingRowBorderStyle
    /// or TableHeaderBorderStyle skips that border entirely.
    /// </summary>
    public Style AlternatingRowBorderStyle { get; set; }

    public Style DocumentHeaderTextStyle { get; set; }

    public Style DocumentFooterTextStyle { get; set; }

    public Style TableCellTextStyle { get; set; }

    public Style TableHeaderTextStyle { get; set; }

    public Style TableHeaderBorderStyle { get; set; }

    public Style GridContainerStyle { get; set; }

    public string DocumentTitle { get; set; }

        /// <summary>
        /// Used both by measuring and by page layout; PrintGrid passes 30 left and right, 20 top
        /// and bottom.
        /// </summary>
        public Thickness PageMargin
        { get; set; }

        #region DocumentPaginator methods and properties
        public override Size PageSize { get; set; }

        /// <summary>
        /// Gets a value indicating whether <see cref="PageCount"/> is the total number of pages.
        /// </summary>
        /// <value><b>true</b> if <see cref="PageCount"/> is the total number of pages; otherwise, <b>false</b>.</value>
        public override bool IsPageCountValid
    {
      // Always true, since MeasureElements computes the page count up front.
      get { return true; }
    }
    
    /// <summary>
    /// Gets a count of the number of pages currently formatted.
    /// </summary>
    /// <value>A count of the number of pages that have been formatted.</value>
    public override int PageCount
    {
      // Stays 0 when there are no rows or initialize has not run.
      get { return _pageCount; }
    }

    /// <summary>
    /// Gets the element being paginated.
    /// </summary>
    /// <value>The element being paginated.</value>
    public override IDocumentPaginatorSource Source
    {
            // The paginator works from the DataGrid directly and exposes no paginator source.
            get { return null; }
    }

        /// <summary>
        /// Returns without changing the grid if the dialog is cancelled; the page size is the
        /// printer's printable area.
        /// </summary>
        public static void PrintGrid(DataGrid grid, string docTitle = "Test Document")
        {
            PrintDialog printDlg = new PrintDialog();
            if (printDlg.ShowDialog() == false) return;

            Size pageSize = new Size(printDlg.PrintableAreaWidth, printDlg.PrintableAreaHeight);
            List<DataGridLength> widths = new List<DataGridLength>();

            // Dispatcher processing is suspended while the widths change, so no layout pass runs
            // between single column changes.
            using (Application.Current.Dispatcher.DisableProcessing())
            {
                foreach (DataGridColumn column in grid.Columns)
                {
                    widths.Add(column.Width);
                    column.Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                }
            }
            // With virtualization off, containers are generated for every row; AddTableCell needs
            // them to snapshot template cells.
            grid.SetValue(VirtualizingStackPanel.IsVirtualizingProperty, false);

            CustomDataGridDocumentPaginator paginator =
                new CustomDataGridDocumentPaginator(grid, docTitle, pageSize, new Thickness(30, 20, 30, 20));
            paginator.initialize();

            // PrintDocument pulls each page through GetPage.
            printDlg.PrintDocument(paginator, "Grid");

            using (Application.Current.Dispatcher.DisableProcessing())
            {
                grid.SetValue(VirtualizingStackPanel.IsVirtualizingProperty, true);
                int index = 0;
                foreach (DataGridColumn column in grid.Columns)
                {
                    // Widths are restored by position; any column past the saved count keeps auto
                    // width.
                    if (index < widths.Count)
                        column.Width = widths[index];
                    index++;
                }
            }
        }

        /// <summary>
        /// Returns the specified <see cref="DocumentPage"/> for the content that is being paginated.
        /// </summary>
        /// <param name="pageNumber">The zero-based page number of the document page that is needed.</param>
        /// <returns>
        /// The specified <see cref="DocumentPage"/> for the content that is being paginated.
        /// </returns>
        public override DocumentPage GetPage(int pageNumber)
        {
            // Returns null only if the table cannot be built. The items are copied from the
            // default collection view, but the copy only bounds the loop: each row item is read
            // from the DataGrid's Items at the same index.
            DocumentPage result = null;
            List<object> itemsSource = new List<object>();
            ICollectionView icv = CollectionViewSource.GetDefaultView(_documentSource.ItemsSource);
            if (icv != null)
            {
                foreach (object obj in icv)
                    itemsSource.Add(obj);
            }

            if (itemsSource != null)
            {
                // Calculate row range to export.
                int counter = 1;
                // With 25 rows per page, page 2 covers items 50 to 74, and the loop stops early at
                // the item count.
                int startRow = pageNumber * _rowsPerPage;
                int totalRow = startRow + _rowsPerPage;
                
                // Create table section and add header and initial rows.
                Grid content = CreateTable(true) as Grid;
                // counter starts at 1, so data fill grid rows 1 onward and row 0 keeps the header.
                // CreateTable made one more row definition than rows per page, so the last counter
                // still has a row.
                for (int i = startRow; i < totalRow && i < itemsSource.Count; i++)
                {
                    System.Console.WriteLine("Adding: " + i);
                    if (counter > 0)
                    {
                        // Loop over each row using only visible columns.
                        object rowItem = _documentSource.Items[i];
                        int columnIndex = 0;
                        if (_documentSource.Columns != null)
                        {
                            foreach (DataGridColumn column in _documentSource.Columns)
                            {
                                if (column.Visibility == Visibility.Visible)
                                {
                                    // Insert data into cell.
                                    AddTableCell(content, column, rowItem, columnIndex, counter);
                                    columnIndex++;
                                }
                            }
                        }

                        // Add alternating colored row.
                        if ((AlternatingRowBorderStyle != null) && (counter % 2 == 0))
                        {
                            Border alternatingBorder = new Border();
                            alternatingBorder.Style = AlternatingRowBorderStyle;
                            alternatingBorder.SetValue(Grid.RowProperty, counter);
                            alternatingBorder.SetValue(Grid.ColumnSpanProperty, columnIndex);
                            alternatingBorder.SetValue(Panel.ZIndexProperty, -1);
                            content.Children.Add(alternatingBorder);
                        }
                    }

                    counter++;
                }

                // Construct document page.
                result = ConstructPage(content, pageNumber);
            }

            return result;
        }
    #endregion DocumentPaginator methods and properties

        #region Private methods
        /// <summary>
        /// The rows per page come from page height minus header, footer, empty table header and
        /// vertical margins, divided by the height of one sample row.
        /// </summary>
        private void MeasureElements()
    {
      // Define the minimum height.
      double minimumHeight = 0;

      // Add document header height.
      ContentControl header = new ContentControl();
      header.Content = CreateDocumentHeader();
      minimumHeight = MeasureHeight(header);

      // Add document footer height.
      ContentControl footer = new ContentControl();
      footer.Content = CreateDocumentFooter(0);
      minimumHeight += MeasureHeight(footer);

      // Add table height.
      ContentControl table = new ContentControl();
      table.Content = CreateTable(false);
      minimumHeight += MeasureHeight(table);
      
      // Add page margin height.
      minimumHeight += PageMargin.Bottom + PageMargin.Top;

      // Example: a 1056 page with margins 20 and 20, header 30, footer 25 and table header 20
      // leaves 941; a sample row of 22 fits floor(941 / 22) = 42 rows.
      _availableHeight = PageSize.Height - minimumHeight;

      // Calculate number of rows that fits on a page based on average height
      _avgRowHeight = MeasureHeight(CreateTempRow());
      double rowsPerPage = Math.Floor(_availableHeight / _avgRowHeight);
      // Without items the sample row measures 0 and the quotient is infinite, so _rowsPerPage
      // keeps its old value.
      if (!Double.IsInfinity(rowsPerPage))
        _rowsPerPage = Convert.ToInt32(rowsPerPage);

      // Calculate number of pages.
      double rows = CountRows(CollectionViewSource.GetDefaultView(_documentSource.ItemsSource));
      // 100 rows at 42 per page give ceil(2.38) = 3 pages; with no rows the count is left
      // unchanged.
      if (rows > 0)
        _pageCount = Convert.ToInt32(Math.Ceiling(rows / rowsPerPage));
    }
    
    /// <summary>
    /// The DockPanel is the content height of the page. Header and footer are docked before the
    /// table is added last, so LastChildFill gives the table the space between them.
    /// </summary>
    private DocumentPage ConstructPage(Grid content, int pageNumber)
    {
      if (content == null)
        return null;

      // Create top level grid.
      DockPanel grid = new DockPanel();
      grid.LastChildFill = true;
      grid.VerticalAlignment = VerticalAlignment.Top;
      grid.Height = PageSize.Height - (PageMargin.Top + PageMargin.Bottom);

      // Add document header.
      ContentControl header = new ContentControl();
      header.Content = CreateDocumentHeader();
      header.SetValue(DockPanel.DockProperty, Dock.Top);
      grid.Children.Add(header);

      // Add document footer.
      ContentControl footer = new ContentControl();
      footer.Content = CreateDocumentFooter(pageNumber + 1);
      footer.SetValue(DockPanel.DockProperty, Dock.Bottom);
      grid.Children.Add(footer);

      //add scaled grid
      if (content != null)
      {
          Grid wrappedGrid = content;
          // The table is shrunk to the printable width but never enlarged: a width of 700 against
          // a 1000-wide grid gives 0.7. A width of 0 makes the quotient infinite, so the scale
          // is 1.
          wrappedGrid.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
          double tableWidth = Math.Max(gridWidth, wrappedGrid.DesiredSize.Width);
          double scale = Math.Min(1, (PageSize.Width - PageMargin.Left - PageMargin.Right) / tableWidth);
          ScaleTransform st = new ScaleTransform();
          st.ScaleX = scale;
          st.ScaleY = scale;
          wrappedGrid.LayoutTransform = st;
          grid.Children.Add(wrappedGrid);
      }

      double w = PageSize.Width - (PageMargin.Left + PageMargin.Right);
      double h = PageSize.Height - (PageMargin.Top + PageMargin.Bottom);
      // The panel is never shown in a window, so it is measured and arranged here, offset by the
      // left and top margins; without this the page would have no layout.
      grid.Measure(new Size(w, h));
      grid.Arrange(new Rect(PageMargin.Left, PageMargin.Top, w, h));
        
      // Both the bleed box and the content box use the table's desired size from the last measure.
      return new DocumentPage(grid, PageSize, new Rect(content.DesiredSize), new Rect(content.DesiredSize));
    }

    /// <summary>
    /// A single centered title line, trimmed with an ellipsis if it is wider than the page.
    /// </summary>
    private object CreateDocumentHeader()
    {
      Border border = new Border();

      // Add text.
      TextBlock tb = new TextBlock();
      tb.Style = DocumentHeaderTextStyle;
      tb.TextTrimming = TextTrimming.CharacterEllipsis;
      tb.Text = DocumentTitle;
      tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
      border.Child = tb;
      
      return border;
    }

    /// <summary>
    /// pageNumber is 1-based from ConstructPage and 0 while measuring; PageCount is read at build
    /// time, so it is still 0 during MeasureElements.
    /// </summary>
    private object CreateDocumentFooter(int pageNumber)
    {
      Grid grid = new Grid();

      // Add margin of 10 between header.
      grid.Margin = new Thickness(0, 10, 0, 0);

      ColumnDefinition col1 = new ColumnDefinition();
      col1.Width = new GridLength(.5d, GridUnitType.Star);

      // Add datetime.
      TextBlock dt = new TextBlock();
      dt.Style = DocumentFooterTextStyle;
      dt.Text = DateTime.Now.ToString("dd-MMM-yyy HH:mm");
      grid.Children.Add(dt);

      // Add pagenumber.
      TextBlock pc = new TextBlock();
      pc.Style = DocumentFooterTextStyle;
      pc.Text = "Page " + pageNumber.ToString() + " of " + PageCount.ToString();
      pc.SetValue(Grid.ColumnProperty, 1);
      // The date stays at the left and the page text is pushed to the right edge by its alignment.
      pc.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
      grid.Children.Add(pc);

      return grid;
    }
    
    /// <summary>
    /// IEnumerable has no count, so the items are enumerated; a null source gives 0.
    /// </summary>
    private double CountRows(IEnumerable itemsSource)
    {
      int result = 0;
      if (itemsSource != null)
      {
        foreach (object item in itemsSource)
          result++;
      }

      return result;
    }

    /// <summary>
    /// Builds one row from the first item, used only to measure a typical row height; with no items
    /// it returns an empty grid whose height is 0.
    /// </summary>
    private Grid CreateTempRow()
    {
      Grid grid = new Grid();

      if (_documentSource != null)
      {
        // Add cell definitions.
        foreach (ColumnDefinition colDef in _tableColumnDefinitions)
        {
          // A ColumnDefinition can belong to only one Grid, so each saved definition is cloned by
          // writing it to XAML and reading it back.
          ColumnDefinition def = System.Windows.Markup.XamlReader.Parse(System.Windows.Markup.XamlWriter.Save(colDef)) as ColumnDefinition;
          grid.ColumnDefinitions.Add(def);
        }

        // Add first row found only.
        foreach (object rowItem in _documentSource.ItemsSource)
        {
          int columnIndex = 0;
          if (_documentSource.Columns != null)
          {
            foreach (DataGridColumn column in _documentSource.Columns)
            {
              if (column.Visibility == Visibility.Visible)
              {
                // Insert data into cell.
                AddTableCell(grid, column, rowItem, columnIndex, 0);
                columnIndex++;
              }
            }
          }

          break;
        }
      }

      return grid;
    }
    /// <summary>
    /// Returns null without a DataGrid. Row 0 holds one header cell per visible column; measuring
    /// passes false so only the header height counts, and GetPage passes true for rows per page
    /// plus one.
    /// </summary>
    private Grid CreateTable(bool createRowDefinitions)
    {
      if (_documentSource == null)
        return null;

      // Create table grid.
      Grid grid = new Grid();
      grid.Style = GridContainerStyle;

      // Add table header cells.
      int columnIndex = 0;
            gridWidth = 0;
            if (_documentSource.Columns != null)
            {
                double totalSize = _documentSource.Columns.Sum(column => column.Visibility == Visibility.Visible ? column.Width.Value : 0);
                foreach (DataGridColumn column in _documentSource.Columns)
                {
                    if (column.Visibility == Visibility.Visible)
                    {

                        AddTableColumn(grid, totalSize, columnIndex, column);
                        columnIndex++;
                    }
                }
            }

      // Add grid header border.
      if (TableHeaderBorderStyle != null)
      {
        Border headerBorder = new Border();
        headerBorder.Style = TableHeaderBorderStyle;
        // The header border spans every visible column and sits behind the header text.
        headerBorder.SetValue(Grid.ColumnSpanProperty, columnIndex);
        headerBorder.SetValue(Panel.ZIndexProperty, -1);
        grid.Children.Add(headerBorder);
      }

      // Add temp rows.
      if (createRowDefinitions)
      {
        // Add max one extra row for header.
        for (int i = 0; i <= _rowsPerPage; i++)
          grid.RowDefinitions.Add(new RowDefinition());
      }

      return grid;
    }

    /// <summary>
    /// Measures against the full page size and returns the desired height; a null element throws
    /// ArgumentNullException.
    /// </summary>
    private double MeasureHeight(FrameworkElement element)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      // Only apply vertical constraints.
      element.Measure(PageSize);
      return element.DesiredSize.Height;
    }
    
    /// <summary>
    /// Adds an auto-width column for one visible DataGrid column, fills its header cell in row 0
    /// and saves the definition for CreateTempRow.
    /// </summary>
    private void AddTableColumn(Grid grid, double totalColumnWidth, int columnIndex, System.Windows.Controls.DataGridColumn column)
    {
            double columnSize = (column.Width.Value / (PageSize.Width - (PageMargin.Left + PageMargin.Right)));
        // Add cell definition.
        
        ColumnDefinition cd = new ColumnDefinition();
      cd.Width = new GridLength(1, GridUnitType.Auto);
      grid.ColumnDefinitions.Add(cd);

      TextBlock tb = new TextBlock();
      if (column.Header != null)
          tb.Text = column.Header.ToString();
      if (column is DataGridTemplateColumn)
      {
          Grid templateGrid = new Grid();
          // A template column's header is captured from the live DataGridColumnHeader whose Column
          // matches: its first visual child is rendered at 96 DPI, encoded as PNG and loaded as an
          // image.
          List<DataGridColumnHeader> l = GetVisualChildCollection<DataGridColumnHeader>(_documentSource);
          foreach (DataGridColumnHeader rh in l)
          {
              if (rh.Column == column)
              {
                  int count = VisualTreeHelper.GetChildrenCount(rh);
                  DependencyObject obj = VisualTreeHelper.GetChild(rh, 0);
                  if (obj != null)
                  {
                      FrameworkElement viewbox = obj as FrameworkElement;
                      RenderTargetBitmap overlay_bitmap = new RenderTargetBitmap((int)viewbox.ActualWidth, (int)viewbox.ActualHeight, 96d, 96d, PixelFormats.Pbgra32);
                      gridWidth += viewbox.ActualWidth;
                      overlay_bitmap.Render(viewbox);

                      BitmapImage bi = new BitmapImage();
                      PngBitmapEncoder pngImage = new PngBitmapEncoder();
                      pngImage.Frames.Add(BitmapFrame.Create(overlay_bitmap));
                      using (MemoryStream stream = new MemoryStream()) 
                      {

                          pngImage.Save(stream);
                          stream.Seek(0, SeekOrigin.Begin);
                          bi.BeginInit();
                          // OnLoad decodes the pixels during EndInit, so the image stays valid
                          // after the using block disposes the stream.
                          bi.CacheOption = BitmapCacheOption.OnLoad;
                          bi.StreamSource = stream;
                          bi.EndInit();
                      }
                      var image = new Image();
                      image.Source = bi;
                      image.Stretch = Stretch.None;
                      templateGrid.Children.Add(image);
                      

                  }
                  break;
              }
          }
          // If no matching header is found, an empty grid still fills the column.
          templateGrid.SetValue(Grid.ColumnProperty, columnIndex);
          grid.Children.Add(templateGrid);
      }
      else
      {
          tb.Style = TableHeaderTextStyle;
          tb.TextTrimming = TextTrimming.CharacterEllipsis;
          tb.SetValue(Grid.ColumnProperty, columnIndex);
          grid.Children.Add(tb);
      }
        
      // Save column definition for later.
      _tableColumnDefinitions.Add(cd);
    }

    /// <summary>
    /// Adds one cell at the given column and row. Template cells are bitmap snapshots, text cells
    /// are bound TextBlocks, and any other column kind adds nothing.
    /// </summary>
    private void AddTableCell(Grid grid, System.Windows.Controls.DataGridColumn column, object item, int columnIndex, int rowIndex)
    {
            if (column is System.Windows.Controls.DataGridTemplateColumn)
            {
                // GetCellContent returns null when the row has no container, and the cell is then
                // skipped.
                FrameworkElement element = column.GetCellContent(item);
                if (element != null)
                {
                    Grid templateGrid = new Grid();


                    DataGridCell cell = element.Parent as DataGridCell;
                    FrameworkElement viewbox = cell as FrameworkElement;
                    // The bitmap takes the size of the enclosing DataGridCell but renders only its
                    // content element.
                    RenderTargetBitmap overlay_bitmap = new RenderTargetBitmap((int)cell.ActualWidth, (int)cell.ActualHeight, 96d, 96d, PixelFormats.Pbgra32);
                    overlay_bitmap.Render(element);

                    BitmapImage bi = new BitmapImage();
                    PngBitmapEncoder pngImage = new PngBitmapEncoder();
                    pngImage.Frames.Add(BitmapFrame.Create(overlay_bitmap));
                    using (MemoryStream stream = new MemoryStream())
                    {

                        pngImage.Save(stream);
                        stream.Seek(0, SeekOrigin.Begin);
                        bi.BeginInit();
                        bi.CacheOption = BitmapCacheOption.OnLoad;
                        bi.StreamSource = stream;
                        bi.EndInit();
                    }
                    var image = new Image();
                    image.Source = bi;
                    image.Stretch = Stretch.None;
                    templateGrid.Children.Add(image);
                    templateGrid.SetValue(Grid.ColumnProperty, columnIndex);
                    templateGrid.SetValue(Grid.RowProperty, rowIndex);
                    grid.Children.Add(templateGrid);
                }
            }
            else if (column is System.Windows.Controls.DataGridTextColumn)
            {
                System.Windows.Controls.DataGridTextColumn dgtc = column as System.Windows.Controls.DataGridTextColumn;
                TextBlock tb = new System.Windows.Controls.TextBlock();
                tb.Text = "Text";
                tb.Style = TableCellTextStyle;
                tb.TextTrimming = TextTrimming.CharacterEllipsis;
                // With DataContext set to the item and the column's own Binding applied, the cell
                // resolves the same path as the DataGrid; the binding replaces the placeholder
                // text.
                tb.DataContext = item;
                Binding b = dgtc.Binding as Binding;
                tb.SetBinding(TextBlock.TextProperty, b);
                tb.SetValue(Grid.ColumnProperty, columnIndex);
                tb.SetValue(Grid.RowProperty, rowIndex);
                grid.Children.Add(tb);
            }
        }

    /// <summary>
    /// Appends a row of the given height; a null grid is ignored.
    /// </summary>
    private void AddGridRow(Grid grid, GridLength rowHeight)
    {
      if (grid == null)
        return;

      RowDefinition rd = new RowDefinition();
      rd.Height = rowHeight;
      grid.RowDefinitions.Add(rd);
    }

        #endregion Private methods

        #region Visual parent children search methods
        /// <summary>
        /// Depth-first search of the visual tree that collects every element of type T, but does
        /// not search inside an element it has already matched.
        /// </summary>
        public List<T> GetVisualChildCollection<T>(object parent) where T : Visual
        {
            List<T> visualCollection = new List<T>();
            GetVisualChildCollection<T>(parent as DependencyObject, visualCollection);
            return visualCollection;
        }

        private void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : Visual
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                {

                    visualCollection.Add(child as T);

                }
                else if (child != null)
                {
                    GetVisualChildCollection(child, visualCollection);
                }
            }
        }
        #endregion

    }
}
