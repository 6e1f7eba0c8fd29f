/*
 * Provides a letter-choosing control and two small supporting types. LetterPicker builds a grid of
 * letter buttons once, at construction. It keeps one chosen button index per filter slot, in an
 * array sized by MaxFilters. A caller picks a slot with SelectFilter, which highlights that slot's
 * button and opens letterWindow; a letter click or the clear button then writes the slot, closes
 * the window and raises LetterChoosed, after which GetLetter reads the result. FileNameView
 * exposes a text element's content as FileName, and FileSelectedEventArgs carries a chosen file
 * with its provider and position.
 */
#pragma warning disable 1591

namespace Connections
{
    public sealed partial class LetterPicker : global::System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Slot count, set only through MaxFilters, which also rebuilds filters.
        /// </summary>
        private int maxFilters;
        /// <summary>
        /// Holds, for each slot, the index of its chosen button in letterButtons, or minus one once
        /// btnClear_Click clears it. It stays null until MaxFilters is set, so GetLetter,
        /// ClearFilter, SelectFilter and both click handlers need MaxFilters set first.
        /// </summary>
        private int[] filters;
        /// <summary>
        /// The slot that both click handlers write; SelectFilter sets it, and it is zero until
        /// then.
        /// </summary>
        private int currentFilter;
        /// <summary>
        /// The length comes from embedded data and must cover every index BuildLetterGrid assigns.
        /// </summary>
        private global::System.Windows.Controls.Button[] letterButtons = new global::System.Windows.Controls.Button[EmbeddedDataReader.ReadInt32(1692)];
        public LetterPicker() {
            InitializeComponent();
            BuildLetterGrid();
        }

        public event global::System.EventHandler LetterChoosed;

        public int MaxFilters {
            get {
                return maxFilters;
            }
            set {
                // Setting MaxFilters replaces the array, so earlier choices are lost, and every
                // slot gets the same embedded starting value.
                maxFilters = value;
                filters = new int[value];
                for (int i = EmbeddedDataReader.ReadInt32(1564); (i < maxFilters); i = (i + EmbeddedDataReader.ReadInt32(1572))) {
                    filters[i] = EmbeddedDataReader.ReadInt32(1568);
                }
            }
        }

        public bool IsOpen {
            get {
                return this.letterWindow.IsOpen;
            }
            set {
                // Forwards the value to letterWindow unchanged.
                this.letterWindow.IsOpen = (true == value);
            }
        }

        /// <summary>
        /// Adds five rows and a run of columns, then creates one button for each character in an
        /// embedded range. Buttons fill a row left to right and move to the next row when the
        /// column counter reaches an embedded limit.
        /// </summary>
        private void BuildLetterGrid() {
            this.layoutGrid.RowDefinitions.Add(new global::System.Windows.Controls.RowDefinition());
            this.layoutGrid.RowDefinitions.Add(new global::System.Windows.Controls.RowDefinition());
            this.layoutGrid.RowDefinitions.Add(new global::System.Windows.Controls.RowDefinition());
            this.layoutGrid.RowDefinitions.Add(new global::System.Windows.Controls.RowDefinition());
            this.layoutGrid.RowDefinitions.Add(new global::System.Windows.Controls.RowDefinition());
            for (int i = EmbeddedDataReader.ReadInt32(1580); (i <= EmbeddedDataReader.ReadInt32(1588)); i = (i + EmbeddedDataReader.ReadInt32(1584))) {
                this.layoutGrid.ColumnDefinitions.Add(new global::System.Windows.Controls.ColumnDefinition());
            }
            int row = EmbeddedDataReader.ReadInt32(1592);
            int column = EmbeddedDataReader.ReadInt32(1596);
            int index = EmbeddedDataReader.ReadInt32(1600);
            for (char letter = (char)EmbeddedDataReader.ReadInt32(1604); (letter <= EmbeddedDataReader.ReadInt32(1640)); letter = (char)(letter + EmbeddedDataReader.ReadInt32(1636))) {
                    this.letterButtons[index] = new global::System.Windows.Controls.Button();
                    this.letterButtons[index].Content = letter;
                    this.letterButtons[index].SetValue(global::System.Windows.Controls.Grid.RowProperty, row);
                    this.letterButtons[index].SetValue(global::System.Windows.Controls.Grid.ColumnProperty, column);
                    // The Tag records the button's position in letterButtons, which
                    // btnLetter_Click copies into the current slot.
                    this.letterButtons[index].Tag = index;
                    this.letterButtons[index].Click += new global::System.Windows.RoutedEventHandler(this.btnLetter_Click);
                    this.letterButtons[index].Width = EmbeddedDataReader.ReadDouble(1608);
                    this.layoutGrid.Children.Add(this.letterButtons[index]);
                    column = (column + EmbeddedDataReader.ReadInt32(1616));
                    index = (index + EmbeddedDataReader.ReadInt32(1620));
                    // Starts the next row once the current row is full.
                    if ((column == EmbeddedDataReader.ReadInt32(1624))) {
                        column = EmbeddedDataReader.ReadInt32(1628);
                        row = (row + EmbeddedDataReader.ReadInt32(1632));
                    }
                }
        }

        /// <summary>
        /// Clears any highlight left by an earlier SelectFilter call.
        /// </summary>
        private void ResetButtonBackgrounds() {
            for (int i = EmbeddedDataReader.ReadInt32(1644); (i < EmbeddedDataReader.ReadInt32(1652)); i = (i + EmbeddedDataReader.ReadInt32(1648))) {
                this.letterButtons[i].Background = new global::System.Windows.Media.SolidColorBrush(global::System.Windows.Media.Colors.Transparent);
            }
        }
        
        public string GetLetter(int filterIndex) {
            // A slot yields its button's character only if it holds a value at or above the
            // embedded threshold; otherwise an empty string is returned.
            if ((this.filters[filterIndex] >= EmbeddedDataReader.ReadInt32(1656))) {
                return this.letterButtons[this.filters[filterIndex]].Content.ToString();
            }
            return "";
        }
        
        public void ClearFilter(int filterIndex) {
            this.filters[filterIndex] = EmbeddedDataReader.ReadInt32(1660);
        }
        
        /// <summary>
        /// Must be called before a letter is clicked, so the click lands in the intended slot.
        /// </summary>
        public void SelectFilter(int filterIndex) {
            this.ResetButtonBackgrounds();
            this.currentFilter = filterIndex;
            int selected = this.filters[this.currentFilter];
            // A negative value means the slot has no letter, so nothing is highlighted.
            if ((selected >= 0)) {
                this.letterButtons[selected].Background = new global::System.Windows.Media.SolidColorBrush(global::System.Windows.Media.Colors.Red);
            }
            this.letterWindow.IsOpen = (true == true);
        }
        
        private void btnLetter_Click(object sender, global::System.Windows.RoutedEventArgs e) {
            // The sender is expected to be one of the letter buttons, whose Tag holds its index.
            this.filters[this.currentFilter] = (int)(sender as global::System.Windows.Controls.Button).Tag;
            this.letterWindow.IsOpen = (true == false);
            // Raised after the slot is updated, so handlers that call GetLetter see the new
            // choice.
            this.LetterChoosed(this, new global::System.EventArgs());
        }
        
        private void btnClear_Click(object sender, global::System.Windows.RoutedEventArgs e) {
            // Minus one marks the slot as empty, matching the non-negative test in SelectFilter.
            this.filters[this.currentFilter] = -1;
            this.letterWindow.IsOpen = (true == false);
            this.LetterChoosed(this, new global::System.EventArgs());
        }
    }
}

namespace Connections {
    
    
    public sealed partial class FileNameView : global::System.Windows.Controls.UserControl {

        public FileNameView() {
            InitializeComponent();
        }

        /// <summary>
        /// Reads and writes fileNameText's Text directly and keeps no copy of its own.
        /// </summary>
        public string FileName {
            get {
                return this.fileNameText.Text;
            }
            set {
                this.fileNameText.Text = value;
            }
        }
    }
}

namespace Connections {
    
    
    /// <summary>
    /// Event data naming a selected FileEntry2, with its provider view and the position to show.
    /// </summary>
    public sealed class FileSelectedEventArgs : global::System.EventArgs {

        private global::Connections.FileEntry2 selectedFile;

        public FileSelectedEventArgs() {
        }

        public global::Connections.FileEntry2 SelectedFile {
            get {
                return this.selectedFile;
            }
            set {
                this.selectedFile = value;
            }
        }

        /// <summary>
        /// The provider view the file is in.
        /// </summary>
        public object Provider { get; set; }

        /// <summary>
        /// The position of the view to show.
        /// </summary>
        public int SelectedIndex { get; set; }
    }
}
#pragma warning restore 1591
