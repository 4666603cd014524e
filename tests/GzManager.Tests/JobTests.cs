/*
 * Each test drives one shown GzForm through its private click handlers, reaching its private
 * controls by field name. The tests check the listed file names, the status bar panels, the page
 * widths of the printed merge and the message texts a job produced. Every test gets a new folder
 * for its archives, and Dispose deletes that folder and disposes the form unless the exit test
 * already did. Open first places the archive path in the form's OpenFileDialog, so the first reply
 * is always Press("Open"). The caller's replies then follow, for the customer and document type
 * dialogs in the order they appear.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using iTextSharp.text.pdf;
using Xunit;
using static GzManager.Tests.TestKit;

namespace GzManager.Tests
{
    /// <summary>
    /// One test a job, through GzForm's own handlers as its menus, toolbar and buttons call them.
    /// </summary>
    public class JobTests : IDisposable
    {
        private readonly string _folder = NewFolder();
        /// <summary>
        /// An empty argument array starts the form with no command-line arguments.
        /// </summary>
        private readonly GzForm _form = new GzForm(new string[0]);

        public JobTests()
        {
            // The form must be shown: Control.Visible reports false while its parent form is
            // hidden, and the tests assert on the buttons' Visible flags.
            _form.Show();
        }

        public void Dispose()
        {
            // ExitFromTheToolbarClosesTheForm has already disposed the form itself, so a second
            // Dispose is skipped.
            if (!_form.IsDisposed)
                _form.Dispose();
            // The recursive delete removes the test's archives together with anything extracted
            // into the folder.
            Directory.Delete(_folder, true);
        }

        private string[] Names()
        {
            // Gives the text of each listView1 row in display order, which is the list of file
            // names the job shows.
            return Field<ListView>(_form, "listView1").Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
        }

        private string[] Panels()
        {
            // The panel order is file, customer, document and file count, as
            // OpenCompleteArchiveListsTheChosenDocuments expects.
            return Field<StatusBar>(_form, "stBar").Panels.Cast<StatusBarPanel>().Select(panel => panel.Text).ToArray();
        }

        private List<string> Open(string path, params Action<Form>[] answers)
        {
            Field<OpenFileDialog>(_form, "openFileDialog1").FileName = path;
            // Press("Open") goes first because the open-file dialog is the first window the
            // handler brings up.
            return Answer(() => Call(_form, "menuItemOpen_Click"), new Action<Form>[] { Press("Open") }.Concat(answers).ToArray());
        }

        private string[] MergedPageSizes()
        {
            // merge.pdf is the print output in the customer folder. Backslashes in FolderCustomer
            // are turned into '/' before the path is combined.
            PdfReader reader = new PdfReader(Path.Combine(_form.FolderCustomer.Replace('\\', '/'), "merge.pdf"));
            // Gives one width per page, with pages numbered from 1. The widths show which source
            // document each merged page came from and in what order.
            return Enumerable.Range(1, reader.NumberOfPages).Select(page => reader.GetPageSize(page).Width.ToString()).ToArray();
        }

        [Fact]
        public void StartEmptiesTheWorkingFolderAndIsReady()
        {
            // Seeds the Temp folder beside the executable with a subfolder and a file. A new form
            // must empty Temp but keep the folder itself.
            string temp = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Temp");
            Directory.CreateDirectory(Path.Combine(temp, "old"));
            File.WriteAllText(Path.Combine(temp, "merge.pdf"), "x");

            using (GzForm form = new GzForm(new string[0]))
            {
                Assert.Equal(StatusApp.Ready, form.StatusApplication);
                Assert.True(Directory.Exists(temp));
                Assert.Empty(Directory.GetFileSystemEntries(temp));
            }
        }

        [Fact]
        public void OpenCompleteArchiveListsTheChosenDocuments()
        {
            string path = Complete(_folder);

            // The replies choose customer 41 and then DDT. An empty result means no message box
            // appeared.
            Assert.Empty(Open(path, Press("OK", "41"), Press("OK", "DDT")));

            Assert.Equal(new[] { "ddt_41_a.pdf", "ddt_41_b.pdf", "ddt_41_c.pdf", "ddt_41_d.pdf" }, Names());
            // "Files:4" matches the four names listed.
            Assert.Equal(new[] { "File: " + path, "Cliente: 41", "Documento: DDT", "Files:4" }, Panels());
            Assert.All(new[] { "btnSelAll", "btnUnselAll", "btnPrint", "btnPrintAdobe" }, name => Assert.True(Field<Button>(_form, name).Visible));
        }

        [Fact]
        public void OpenSimpleArchiveTakesTheCustomerFromTheName()
        {
            // A simple archive opens no customer dialog, so only the document type is answered.
            // The customer comes from the archive's own name.
            Assert.Empty(Open(Simple(_folder), Press("OK", "Distinta")));

            Assert.Equal(new[] { "dist_38_1.pdf" }, Names());
            Assert.Equal("Cliente: 38", Panels()[1]);
            Assert.Equal("Documento: Distinta", Panels()[2]);
        }

        [Fact]
        public void AnInvalidArchiveAfterASimpleOneGetsTheValidationMessage()
        {
            Open(Simple(_folder), Press("OK", "DDT"));
            Assert.NotEmpty(Names());

            // The second archive's name fails validation. Opening it shows the validation message
            // and clears the list left by the simple archive.
            Assert.Equal(new[] { "Errore, il file specificato non è conforme alle regole di validazione previste." },
                Open(Write(_folder, "archivio_38_1.tgz", Customer("38"))));
            Assert.Empty(Names());
        }

        [Fact]
        public void ChooseCustomerAgainListsTheOtherCustomer()
        {
            Open(Complete(_folder), Press("OK", "38"), Press("OK", "DDT"));

            // The customer menu asks for the customer and then for the document type again, and
            // the list is rebuilt for customer 41.
            Assert.Empty(Answer(() => Call(_form, "menuItemCustomer_Click"), Press("OK", "41"), Press("OK", "DDT")));
            Assert.Equal("ddt_41_a.pdf", Names()[0]);

            Open(Simple(_folder), Press("OK", "DDT"));
            // Once a simple archive is open, the same menu only shows this message and opens no
            // dialog.
            Assert.Equal(new[] { "Il file selezionato non prevede la selezione del cliente!!" },
                Answer(() => Call(_form, "menuItemCustomer_Click")));
        }

        [Fact]
        public void ChooseDocumentTypeAgainListsTheOtherType()
        {
            Open(Complete(_folder), Press("OK", "38"), Press("OK", "DDT"));

            // Only the document type dialog is answered, and the customer stays 38.
            Assert.Empty(Answer(() => Call(_form, "menuItemDoc_Click"), Press("OK", "Distinta")));

            Assert.Equal(new[] { "dist_38_1.pdf" }, Names());
            Assert.Equal("Documento: Distinta", Panels()[2]);
        }

        [Fact]
        public void SelectAllAndDeselectAll()
        {
            Open(Complete(_folder), Press("OK", "38"), Press("OK", "DDT"));
            ListView list = Field<ListView>(_form, "listView1");

            Call(_form, "btnSelAll_Click");
            Assert.All(list.Items.Cast<ListViewItem>(), item => Assert.True(item.Checked));

            Call(_form, "btnUnselAll_Click");
            Assert.All(list.Items.Cast<ListViewItem>(), item => Assert.False(item.Checked));
        }

        [Fact]
        public void DirectPrintMergesTheCheckedDocumentsWithCopies()
        {
            Open(Complete(_folder), Press("OK", "38"), Press("OK", "DDT"));
            ListView list = Field<ListView>(_form, "listView1");
            // Only checked rows are printed, here the first two.
            list.Items[0].Checked = true;
            list.Items[1].Checked = true;

            Action<Form> twoCopies = form =>
            {
                Find<TextBox>(form).Text = "2";
                Press("Stampa")(form);
            };
            // The job ends with the Acrobat Reader message, but merge.pdf has already been written
            // by then, and the next assertion reads it.
            Assert.Equal(new[] { "Controllare che Acrobat Reader sia installato sul computer" },
                Answer(() => Call(_form, "btnPrint_Click"), twoCopies));

            // With two copies, each document's copies stay together: row 0 gives 595, 595 and row
            // 1 gives 300, 300.
            Assert.Equal(new[] { "595", "595", "300", "300" }, MergedPageSizes());

            // A second print in the same folder writes merge.pdf again.
            list.Items[0].Checked = false;
            // Stampa is pressed without editing the copies box, and the new merge.pdf holds one
            // page for the single checked row.
            Answer(() => Call(_form, "btnPrint_Click"), Press("Stampa"));
            Assert.Equal(new[] { "300" }, MergedPageSizes());
        }

        [Fact]
        public void IndirectPrintUsesTheDefaultPrinterAndMergesCopies()
        {
            Open(Complete(_folder), Press("OK", "38"), Press("OK", "DDT"));
            Field<ListView>(_form, "listView1").Items[1].Checked = true;
            bool printerEnabled = true;

            Action<Form> threeCopies = form =>
            {
                // Records whether the printer list is enabled. The indirect print is expected to
                // leave it disabled and use the default printer.
                printerEnabled = Find<ComboBox>(form).Enabled;
                Find<TextBox>(form).Text = "3";
                Press("Stampa")(form);
            };
            Assert.Equal(new[] { "Controllare che Acrobat Reader sia installato sul computer" },
                Answer(() => Call(_form, "btnPrintAdobe_Click"), threeCopies));

            Assert.False(printerEnabled);
            // Three copies of row 1 only.
            Assert.Equal(new[] { "300", "300", "300" }, MergedPageSizes());
        }

        [Fact]
        public void ViewErrorLog()
        {
            // The log file for the current day is deleted first, so the first call finds nothing
            // to show.
            string log = utilityHelper.getLogFileName().Replace('\\', '/');
            File.Delete(log);
            Assert.Equal(new[] { "Per la giornata odierna non ci sono file di log a disposizione" },
                Answer(() => Call(_form, "menuItemError_Click")));

            File.WriteAllText(log, "errore\n");
            // Once the log exists, the menu shows no message box.
            Assert.Empty(Answer(() => Call(_form, "menuItemError_Click")));
        }

        [Fact]
        public void AboutBoxOpensAndCloses()
        {
            string title = null;
            // The title is captured before OK closes the box.
            Assert.Empty(Answer(() => Call(_form, "menuItemInfo_Click"), form => { title = form.Text; Press("OK")(form); }));
            Assert.Equal("Informazioni", title);
        }

        [Fact]
        public void ManualIsLookedForBesideTheProgram()
        {
            string manual = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "manuale.pdf");
            // This first call assumes manuale.pdf exists beside the executable. The file is then
            // hidden by a move, and finally restores it even if the assertion fails.
            Assert.Empty(Answer(() => Call(_form, "menuItemManual_Click")));

            File.Move(manual, manual + ".bak");
            try
            {
                Assert.Equal(new[] { "Impossibile trovare manuale utente" }, Answer(() => Call(_form, "menuItemManual_Click")));
            }
            finally
            {
                File.Move(manual + ".bak", manual);
            }
        }

        [Fact]
        public void ExitFromTheToolbarClosesTheForm()
        {
            ToolBar toolbar = Field<ToolBar>(_form, "tlbMain");
            // Buttons[3] is the toolbar's exit button. The form must end up disposed.
            Call(_form, "tlbMain_ButtonClick", toolbar, new ToolBarButtonClickEventArgs(toolbar.Buttons[3]));
            Assert.True(_form.IsDisposed);
        }
    }
}
