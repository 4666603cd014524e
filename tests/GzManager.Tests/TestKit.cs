using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GzManager.Tests
{
    /// <summary>
    /// Makes the archives and PDFs the tests open, and answers the modal forms the program shows.
    /// </summary>
    internal static class TestKit
    {
        public static readonly Rectangle Small = new Rectangle(300, 400);

        [DllImport("__Internal")]
        private static extern int mono_runtime_set_main_args(int argc, string[] argv);

        /// <summary>
        /// The program keeps its working folder, log and manual beside its own executable, which
        /// Mono reads from argv[0]: make that GzManager.exe, as when the program is started, and
        /// not the test host.
        /// </summary>
        static TestKit()
        {
            mono_runtime_set_main_args(1, new string[] { typeof(GzForm).Assembly.Location });
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "gztest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static byte[] Pdf(Rectangle size, int rotation = 0)
        {
            MemoryStream ms = new MemoryStream();
            Document document = new Document(size);
            PdfWriter.GetInstance(document, ms);
            document.Open();
            document.Add(new Paragraph("pagina"));
            document.Close();
            if (rotation == 0)
                return ms.ToArray();

            PdfReader reader = new PdfReader(ms.ToArray());
            reader.GetPageN(1).Put(PdfName.Rotate, new PdfNumber(rotation));
            MemoryStream rotated = new MemoryStream();
            new PdfStamper(reader, rotated).Close();
            return rotated.ToArray();
        }

        /// <summary>A gzipped tar of name/content pairs; a null content makes a folder entry.</summary>
        public static byte[] Tgz(params object[] entries)
        {
            MemoryStream ms = new MemoryStream();
            using (TarOutputStream tar = new TarOutputStream(new GZipOutputStream(ms), Encoding.UTF8))
            {
                for (int i = 0; i < entries.Length; i += 2)
                {
                    byte[] data = (byte[])entries[i + 1];
                    TarEntry entry = TarEntry.CreateTarEntry((string)entries[i]);
                    entry.TarHeader.TypeFlag = data == null ? TarHeader.LF_DIR : TarHeader.LF_NORMAL;
                    entry.Size = data == null ? 0 : data.Length;
                    tar.PutNextEntry(entry);
                    if (data != null)
                        tar.Write(data, 0, data.Length);
                    tar.CloseEntry();
                }
            }
            return ms.ToArray();
        }

        /// <summary>What a customer's archive holds: four DDT, out of order, and one Distinta.</summary>
        public static byte[] Customer(string code)
        {
            byte[] a4 = Pdf(PageSize.A4);
            return Tgz("spsstbl4_" + code + ".tar.gz", Tgz("ddt_" + code + "_d.pdf", a4, "ddt_" + code + "_b.pdf", Pdf(Small),
                    "ddt_" + code + "_c.pdf", a4, "ddt_" + code + "_a.pdf", a4),
                "piadisti_" + code + ".tar.gz", Tgz("dist_" + code + "_1.pdf", a4));
        }

        public static string Write(string folder, string name, byte[] data)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllBytes(path, data);
            return path;
        }

        public static string Complete(string folder)
        {
            return Write(folder, "sblocco_20261214.tar.gz", Tgz("dati/", null, "dati/38/", null, "dati/41/", null,
                "dati/38/38.tar.gz", Customer("38"), "dati/41/41.tar.gz", Customer("41")));
        }

        public static string Simple(string folder)
        {
            return Write(folder, "sblocco_38_13580.tgz", Customer("38"));
        }

        public static object Call(object target, string method, params object[] args)
        {
            if (args.Length == 0)
                args = new object[] { target, EventArgs.Empty };
            MethodInfo info = target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance);
            return info.Invoke(target, args);
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        public static T Find<T>(Control parent, string text = null) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                T found = (child is T && (text == null || child.Text == text)) ? (T)child : Find<T>(child, text);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Chooses an item of the form's list, if given, then presses a button: posted, so that a
        /// message box it opens is answered too.
        /// </summary>
        public static Action<Form> Press(string button, string choice = null)
        {
            return form => form.BeginInvoke((MethodInvoker)delegate
            {
                if (choice != null)
                    Find<ComboBox>(form).SelectedItem = choice;
                Find<Button>(form, button).PerformClick();
            });
        }

        /// <summary>
        /// Runs action while a timer answers each modal form it opens: a message box is closed and
        /// its text returned, any other form gets the next answer in turn. After 30 seconds every
        /// modal form is cancelled, so that a form left open fails the test instead of hanging it.
        /// </summary>
        public static List<string> Answer(Action action, params Action<Form>[] answers)
        {
            List<string> messages = new List<string>();
            HashSet<Form> seen = new HashSet<Form>();
            DateTime deadline = DateTime.Now.AddSeconds(30);
            int next = 0;
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!form.Visible || !form.Modal)
                        continue;
                    if (DateTime.Now > deadline)
                    {
                        messages.Add("scaduto: " + form.Text);
                        form.DialogResult = DialogResult.Cancel;
                    }
                    else if (!seen.Add(form))
                        continue;
                    else if (form.GetType().Name == "MessageBoxForm")
                    {
                        messages.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                        form.DialogResult = DialogResult.OK;
                    }
                    else if (next < answers.Length)
                        answers[next++](form);
                    else
                    {
                        messages.Add("non previsto: " + form.Text);
                        form.DialogResult = DialogResult.Cancel;
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
            Assert.Equal(answers.Length, next);
            return messages;
        }
    }
}
