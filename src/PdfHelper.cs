#region using
using System;
using System.Drawing.Printing;
using System.IO;

using iTextSharp.text;
using iTextSharp.text.pdf;

#endregion

namespace GzManager
{
    /// <summary>
    /// Merges PDFs into one file in the order the paths are given, keeping each page's size and
    /// rotation.
    /// </summary>
    public class PdfHelper
    {
        #region Functions
        /// <summary>
        /// metodo per fare il concat fra pdf, 
        /// viene passatp il destfile e il vettore di stringa args
        /// che contiene il percorso dei file da concatenare
        /// </summary>
        public static void concatPdf(string destFile, string[] args)
        {
            FileStream output = null;

            try
            {
                int i = 0;
                // The first document gives the initial page size, so args must hold at least one
                // readable path.
                PdfReader reader = new PdfReader(args[i]);

                int n = reader.NumberOfPages;

                Document document = new Document(reader.GetPageSizeWithRotation(1));
                output = new FileStream(destFile, FileMode.Create);
                PdfWriter writer = PdfWriter.GetInstance(document,output);

                document.Open();
                PdfContentByte cb = writer.DirectContent;

                while (i < args.Length)
                {
                    int j = 0;
                    PdfImportedPage p;
                    int rotation;

                    while (j < n)
                    {
                        j++;

                        document.SetPageSize(reader.GetPageSizeWithRotation(j));
                        document.NewPage();

                        p = writer.GetImportedPage(reader, j);
                        rotation = reader.GetPageRotation(j);

                        // Rotated pages are drawn with a 90-degree transform and moved up by the
                        // rotated height. Without this they would land outside the page.
                        if (rotation == 90 || rotation == 270)
                        {
                            cb.AddTemplate(p, 0, -1f, 1f, 0, 0, reader.GetPageSizeWithRotation(j).Height);
                        }
                        else
                        {
                            cb.AddTemplate(p, 1f, 0, 0, 1f, 0, 0);
                        }
                    }
                    i++;

                    // The next reader is opened only after the current file's pages are all
                    // copied, because n must hold the new page count.
                    if (i < args.Length)
                    {
                        writer.FreeReader(reader);
                        reader.Close();
                        reader = new PdfReader(args[i]);
                        n = reader.NumberOfPages;
                    }
                }
                document.Close();
                reader.Close();
            }
            catch(Exception ex)
            {
                // Any exception is logged and thrown again, so the caller does not take a partial
                // or missing output file for a good one.
                utilityHelper.logApplication("concatPdf()\n" + ex.ToString());
                throw;
            }
            finally
            {
                // Closing the document leaves the output stream open, which would lock the file
                // against the next merge.
                if (output != null) output.Close();
            }
        }
        #endregion
    }
}
