/*
 * These tests check GzipHelper's archive validation and extraction, GzForm's customer-code
 * parsing, PdfHelper's merging, ColumnCompare's ordering and PrinterDialogForm's input checks.
 * Each works on files written into a per-test folder, which Dispose deletes. Archives feeds one
 * theory with a file name, the archive bytes, the expected ErrorCode and the GzipType expected
 * afterwards. The name and the content each decide some rows. Dialogs are driven the same way as
 * in JobTests, and a test passes when the expected messages come back and the dialog closes with
 * the expected result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Xunit;
using static GzManager.Tests.TestKit;

namespace GzManager.Tests
{
    /// <summary>
    /// The rules and error paths the jobs rest on.
    /// </summary>
    public class RuleTests : IDisposable
    {
        private readonly string _folder = NewFolder();

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        public static IEnumerable<object[]> Archives()
        {
            byte[] pdf = Pdf(PageSize.A4);
            // A dati/ root with one customer folder under it and a nested archive is accepted as
            // Complete.
            yield return new object[] { "sblocco_1.tar.gz", Tgz("dati/", null, "dati/38/", null, "dati/38/38.tar.gz", pdf), ErrorCode.Ok, GzipType.Complete };
            // The second folder is not under dati/, so the result is BadLevel and the type stays
            // as passed in.
            yield return new object[] { "sblocco_2.tar.gz", Tgz("dati/", null, "altri/38/", null), ErrorCode.BadLevel, GzipType.Simple };
            // Four flat entries under a name with customer 38 are accepted as Simple.
            yield return new object[] { "sblocco_38_4.tgz", Tgz("a_38.tar.gz", pdf, "b_38.tar.gz", pdf, "c_38.tar.gz", pdf, "d_38.tar.gz", pdf), ErrorCode.Ok, GzipType.Simple };
            // Differs from the row above by a fifth entry and a name ending in _5, and is refused
            // with BadLevel.
            yield return new object[] { "sblocco_38_5.tgz", Tgz("a_38.tar.gz", pdf, "b_38.tar.gz", pdf, "c_38.tar.gz", pdf, "d_38.tar.gz", pdf, "e_38.tar.gz", pdf), ErrorCode.BadLevel, GzipType.Complete };
            // An archive with no entries is refused with BadLevel.
            yield return new object[] { "sblocco_x.tgz", Tgz(), ErrorCode.BadLevel, GzipType.Complete };
            // Content that would otherwise pass, under an archivio_ name, is refused with
            // BadFilename.
            yield return new object[] { "archivio_38_1.tgz", Tgz("a_38.tar.gz", pdf), ErrorCode.BadFilename, GzipType.Complete };

            // Random contents that gzip can't shrink, cut inside the second file's data: both entries
            // are listed before the listing fails.
            byte[] first = new byte[9000], second = new byte[9000];
            // A fixed seed gives the same bytes on every run, and so the same cut point.
            Random random = new Random(1);
            random.NextBytes(first);
            random.NextBytes(second);
            byte[] whole = Tgz("a_38.tar.gz", first, "b_38.tar.gz", second);
            yield return new object[] { "sblocco_38_6.tgz", whole.Take(whole.Length * 3 / 4).ToArray(), ErrorCode.BadLevel, GzipType.Complete };
        }

        [Theory]
        [MemberData(nameof(Archives))]
        public void CheckValidityGZip(string name, byte[] archive, ErrorCode expected, GzipType expectedType)
        {
            // On success the check sets the type, so it starts as the other one; otherwise it stays.
            GzipType gzipType = expected == ErrorCode.Ok ? (GzipType)(1 - (int)expectedType) : expectedType;

            // The check takes a path, so the bytes are first written under the row's file name.
            Assert.Equal(expected, new GzipHelper().checkValidityGZip(Write(_folder, name, archive), ref gzipType));
            Assert.Equal(expectedType, gzipType);
        }

        [Fact]
        public void CheckValidityGZipForgetsThePreviousArchive()
        {
            GzipHelper gzip = new GzipHelper();
            GzipType gzipType = GzipType.Complete;
            byte[] pdf = Pdf(PageSize.A4);

            // The first check fills DataGZip with three rows.
            gzip.checkValidityGZip(Write(_folder, "sblocco_38_1.tgz", Tgz("a_38.tar.gz", pdf, "b_38.tar.gz", pdf, "c_38.tar.gz", pdf)), ref gzipType);

            Assert.Equal(ErrorCode.Ok, gzip.checkValidityGZip(Write(_folder, "sblocco_38_2.tgz", Tgz("a_38.tar.gz", pdf, "b_38.tar.gz", pdf)), ref gzipType));
            // Two rows, not five, show that the second check replaced the first listing instead of
            // adding to it.
            Assert.Equal(2, gzip.DataGZip.GetLength(0));
        }

        [Fact]
        public void ExtractFilesRefusesAnEntryLeadingOutside()
        {
            // '../fuori.pdf' points one level above the working folder, into _folder.
            string archive = Write(_folder, "evil.tar.gz", Tgz("buono.pdf", Pdf(PageSize.A4), "../fuori.pdf", Pdf(PageSize.A4)));
            string working = Directory.CreateDirectory(Path.Combine(_folder, "lavoro")).FullName;

            // Extraction reports false and writes nothing, not even buono.pdf, although it comes
            // before the bad entry.
            Assert.False(new GzipHelper().extractFiles(archive, working));
            Assert.Empty(Directory.GetFileSystemEntries(working));
            Assert.False(File.Exists(Path.Combine(_folder, "fuori.pdf")));
        }

        [Fact]
        public void GetCustomerCodeReadsBetweenTheUnderscores()
        {
            using (GzForm form = new GzForm(new string[0]))
            {
                // The code is the text between the first two underscores of the file name, and the
                // directory part plays no role. With only one underscore the result is empty.
                Assert.Equal("38", Call(form, "getCustomerCode", @"C:\archivi\sblocco_38_13580.tgz"));
                Assert.Equal("", Call(form, "getCustomerCode", "sblocco_38.tgz"));
            }
        }

        [Fact]
        public void ConcatPdfKeepsARotatedPageSize()
        {
            string rotated = Write(_folder, "ruotato.pdf", Pdf(PageSize.A4, 90));
            string merged = Path.Combine(_folder, "merge.pdf");

            PdfHelper.concatPdf(merged, new[] { rotated, Write(_folder, "dritto.pdf", Pdf(PageSize.A4)) });

            PdfReader reader = new PdfReader(merged);
            Assert.Equal(2, reader.NumberOfPages);
            // The first merged page still measures 842 by 595 once its rotation is applied, so the
            // rotation is carried into the merge.
            Assert.Equal(new[] { 842f, 595f }, new[] { reader.GetPageSizeWithRotation(1).Width, reader.GetPageSizeWithRotation(1).Height });
            Assert.Equal(new[] { 595f, 842f }, new[] { reader.GetPageSizeWithRotation(2).Width, reader.GetPageSizeWithRotation(2).Height });
        }

        [Fact]
        public void ConcatPdfFailsOnAnUnreadableFileAndReleasesTheOutput()
        {
            string merged = Path.Combine(_folder, "merge.pdf");

            Assert.ThrowsAny<Exception>(() => PdfHelper.concatPdf(merged,
                new[] { Write(_folder, "buono.pdf", Pdf(PageSize.A4)), Write(_folder, "rotto.pdf", System.Text.Encoding.ASCII.GetBytes("non un pdf")) }));

            // Creating merge.pdf again after the failure succeeds only if concatPdf released its
            // output file.
            new FileStream(merged, FileMode.Create).Close();
        }

        [Fact]
        public void ColumnCompareSortsAscendingAndDescending()
        {
            ListViewItem a = new ListViewItem("a.pdf"), b = new ListViewItem("b.pdf");
            ColumnCompare compare = new ColumnCompare();

            // sortOrder is read on each Compare, so the same comparer can be flipped between
            // calls.
            compare.sortOrder = SortOrder.Ascending;
            Assert.True(compare.Compare(a, b) < 0);
            compare.sortOrder = SortOrder.Descending;
            Assert.True(compare.Compare(a, b) > 0);
        }

        [Fact]
        public void PrinterDialogRefusesAnEmptyCopiesBoxButNotAnnulla()
        {
            using (PrinterDialogForm dialog = new PrinterDialogForm())
            {
                Action<Form> emptyThenCancel = form =>
                {
                    TextBox copies = Find<TextBox>(form);
                    copies.Select();
                    copies.Text = "";
                    // BeginInvoke defers these steps until the dialog's own message loop is
                    // running.
                    form.BeginInvoke((MethodInvoker)delegate
                    {
                        // Moving focus from the emptied copies box to Stampa brings up the numeric
                        // message. Annulla must still close the dialog with Cancel.
                        Find<Button>(form, "Stampa").Select();
                        Button cancel = Find<Button>(form, "Annulla");
                        cancel.Select();
                        cancel.PerformClick();
                    });
                };

                Assert.Equal(new[] { "Inserire un valore numerico" }, Answer(() => dialog.ShowDialog(), emptyThenCancel));
                Assert.Equal(DialogResult.Cancel, dialog.DialogResult);
            }
        }

        [Fact]
        public void PrinterDialogAsksForAPrinterOnlyWhenOneCanBeChosen()
        {
            // The same steps run once with the printer list enabled and once without.
            foreach (bool enablePrinter in new[] { true, false })
                using (PrinterDialogForm dialog = new PrinterDialogForm())
                {
                    dialog.EnablePrinter = enablePrinter;
                    Action<Form> noPrinterThenCancel = form => form.BeginInvoke((MethodInvoker)delegate
                    {
                        // Clears the printer choice before Stampa is pressed.
                        Find<ComboBox>(form).SelectedIndex = -1;
                        Find<Button>(form, "Stampa").PerformClick();
                        // Annulla is clicked only if Stampa did not already close the dialog.
                        if (form.Visible)
                            Find<Button>(form, "Annulla").PerformClick();
                    });

                    List<string> messages = Answer(() => dialog.ShowDialog(), noPrinterThenCancel);

                    // With a printer to choose, an empty choice gets the message and the dialog
                    // stays open until Annulla. Without one, Stampa closes it with OK and shows no
                    // message.
                    Assert.Equal(enablePrinter ? new[] { "Selezionare una stampante!!" } : new string[0], messages);
                    Assert.Equal(enablePrinter ? DialogResult.Cancel : DialogResult.OK, dialog.DialogResult);
                }
        }
    }
}
