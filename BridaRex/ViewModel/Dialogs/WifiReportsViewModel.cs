/*
 * Saves or prints the report grid. Save keeps the grid, sends a ShellDialogInitMessage with this
 * view model as sender and opens FolderDialogView modally. The path comes back later through
 * ShellDialogResponseMessage, which SaveResponse writes as a SaveReports file whose format follows
 * the extension. Print passes the grid and the current report option to
 * CustomDataGridDocumentPaginator.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using BridaRex.Utils;
using static BridaRex.Utils.MessengerTokens;

namespace BridaRex.ViewModel.Dialogs
{
    /// <summary>
    /// The reports window: the report option from ReportsWindowInitMessage, saving the shown
    /// grid to a .csv or .txt file (SaveReports; the file is asked with FolderDialogView) and
    /// printing it (CustomDataGridDocumentPaginator).
    /// </summary>
    public class WifiReportsViewModel : WinCommonCommandsViewModel
    {
        private string reportOption = string.Empty;
        /// <summary>
        /// Set by Save and read by SaveResponse, it links the request to the later answer. It stays
        /// set after the save.
        /// </summary>
        private DataGrid gridToSave = null;

        public string ReportOption
        {
            get { return reportOption; }
            set { Set(() => ReportOption, ref reportOption, value); }
        }

        public ICommand SaveCommand { get; private set; }
        public ICommand PrintCommand { get; private set; }

        public WifiReportsViewModel() : base(Messenger.Default)
        {
            MessengerInstance.Register<ReportsWindowInitMessage>(this, msg => ReportOption = msg.reportOption);
            MessengerInstance.Register<ShellDialogResponseMessage>(this, SaveResponse);
            SaveCommand = new RelayCommand<DataGrid>(Save);
            PrintCommand = new RelayCommand<DataGrid>(grid => CustomDataGridDocumentPaginator.PrintGrid(grid, ReportOption));
        }

        private void Save(DataGrid grid)
        {
            gridToSave = grid;
            ShellDialogInitMessage msg = new ShellDialogInitMessage(this);
            msg.CanSelectFolders = true;
            msg.ShowFilesCheckboxes = false;
            msg.ShowFoldersCheckboxes = false;
            msg.ShowInsertFileName = true;
            msg.FileExtensions = new List<string>() { ".csv", ".txt" };
            msg.CaptionText = Translator.UANoTranslate("Guardar como");
            msg.TitleText = msg.CaptionText;
            // The dialog is created before the message is sent because its constructor registers
            // for ShellDialogInitMessage; sending first would leave it without texts or a sender.
            Views.Dialogs.FolderDialogView dlg = new Views.Dialogs.FolderDialogView();
            MessengerInstance.Send(msg);
            dlg.ShowDialog(WindowsUtils.GetOwner());
        }

        private void SaveResponse(ShellDialogResponseMessage obj)
        {
            // Answers meant for another receiver, answers arriving before any Save, and answers
            // with no path are ignored.
            if (!ReferenceEquals(obj.Receptor, this) || gridToSave == null || obj.ListSelectPaths.Count == 0)
                return;
            string path = obj.ListSelectPaths.ElementAt(0);
            SaveReports report = new SaveReports();
            // A path ending in .csv in any case, e.g. report.CSV, gives CSV. Any other ending,
            // .txt or none, gives TXT.
            report.SaveType = path.EndsWith(".csv", System.StringComparison.OrdinalIgnoreCase) ? SaveReports.SaveFormat.CSV : SaveReports.SaveFormat.TXT;
            foreach (DataGridColumn column in gridToSave.Columns)
                report.ColumnsNames.Add(System.Convert.ToString(column.Header));
            foreach (object item in gridToSave.Items)
                report.Rows.Add(gridToSave.Columns.Select(c => System.Convert.ToString(c.OnCopyingCellClipboardContent(item))).ToList());
            report.saveToFile(path);
        }
    }
}
