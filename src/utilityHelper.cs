/*
 * Static helpers and enums shared by the rest of the program. logApplication writes each error to
 * the Windows Application event log and appends it, with the MessageLog context, to a daily text
 * file beside the executable. Several helpers log through it, and others through an EventLog they
 * are given. reDim grows the two-column row tables built by GzipHelper. The spooler helpers query
 * print jobs and printer state through WMI, wait for a printed file to leave the queue, and end
 * processes by name or window title, while other helpers run SQL, edit XML and the config file,
 * run executables and send mail.
 */
#region using
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Security.Cryptography;
using System.Text;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Management;
using System.Web.Mail;
#endregion

using System.Threading;

namespace GzManager
{
    #region enum

    /// <summary>
    /// Document Type
    /// </summary>
    public enum DocumentType
    {
        DDT,
        Distinta,
        Barcode,
        ListaPrelievo,
    }

    /// <summary>
    /// Result of checkValidityGZip: BadFilename for a name or extension that does not qualify,
    /// BadLevel for a layout that fails the check or any error while reading.
    /// </summary>
    public enum ErrorCode
    {
        Ok = 0,
        BadFilename = 1,
        BadLevel = 2,
    }

    /// <summary>
    /// Selects the listing mode in listLevelGzip and is passed back by checkValidityGZip on
    /// success.
    /// </summary>
    public enum GzipType
    {
        Complete = 0,
        Simple = 1,
    }

    /// <summary>
    /// Each member is a distinct power of two, so several states can be combined in one mask.
    /// </summary>
    public enum PrintJobStatus
    {
        Paused = 1,
        Error = 2,
        Deleting = 4,
        Spooling = 8,
        Printing = 16,
        Offline = 32,
        Paperout = 64,
        Printed = 128,
        Deleted = 256,
        Blocked_DevQ = 512,
        User_Intervention_Req = 1024,
        Restart = 2048,
    }

    /// <summary>
    /// getPrinterStat casts the WMI value to this type; a number outside 1 to 7 still casts and
    /// matches no member.
    /// </summary>
    public enum PrinterStatus
    {
        Other = 1,
        Unknown = 2,
        Idle = 3,
        Printing = 4,
        Warmup = 5,
        Stopped = 6,
        Offline = 7,
    }

    public enum StatusApp
    {
        Idle,
        InError,
        Printing,
        Ready
    }

    public enum WizardLevel
    {
        Customer = 0,
        Document = 1,
        Terminated = 2,
    }
    #endregion

    public class utilityHelper
    {
        public utilityHelper()
        {
        }

        #region Variabili
        /// <summary>
        /// Context text written on the timestamp line of every log entry; one value is shared by
        /// the whole process.
        /// </summary>
        private static string _messageLog = "";

        public static string MessageLog
        {
            get { return _messageLog; }
            set { _messageLog = value; }
        }
        #endregion
        #region I/O
        #region Funzioni statiche
        #region codice funzionante

        /// <summary>
        /// Polls the job list of printerName every half second, at most 100 times, looking for a
        /// job entry that contains printedFile, then ends the process showing that file. Only the
        /// first job in the list is examined on each pass. If the file never shows up, the state
        /// stays 1 and the loop ends after about 50 seconds. If it is found, the state becomes 2,
        /// the next pass resets it to 0, and the loop ends on the first pass that no longer finds
        /// it. Returns false only when an exception is caught.
        /// </summary>
        public static bool waitingPrint(string printerName, string printedFile)
        {
            bool returnValue = true;

            try
            {
                const int jobWaiting = 1;
                const int jobInQueue = 2;

                StringCollection jobCollection = getPrintJobsCollection(printerName);

                int jobState = jobWaiting;

                int count = 0;

                while ((jobState == jobWaiting ||
                           jobState == jobInQueue) && count < 100)
                {
                    count++;

                    if (jobState == jobInQueue)
                    {
                        jobState = 0;
                    }

                    Thread.Sleep(500);

                    foreach (string printedJobString in jobCollection)
                    {
                        if (printedJobString.IndexOf(printedFile) <= -1)
                        {
                            break;
                        }

                        jobState = jobInQueue;
                        break;
                    }

                    // Fetched again on each pass so the next check sees the current queue.
                    jobCollection = getPrintJobsCollection(printerName);
                }

                // The logged state is 1 when the file was never seen, 0 when it was seen and then
                // left the queue, and 2 when it was still listed after the last pass.
                logApplication("waitingPrint()"  + "\n status:" + jobState.ToString());

                //KILL ACROBAT
                WaitKillProcessAdobe(printedFile);
            }
            catch (Exception ex)
            {
                returnValue = false;
                logApplication("waitingPrint()\n" + ex.ToString());
            }

            return returnValue;
        }
        #endregion

        /// <summary>
        /// Resizes a two-column table to length rows, keeping existing rows in place and leaving
        /// new rows null. A null array becomes one empty row whatever length is. length must not be
        /// less than the current row count, or the copy throws IndexOutOfRangeException. For
        /// example, 2 rows resized to 3 keep rows 0 and 1 and leave row 2 empty.
        /// </summary>
        public static void reDim(ref string[,] arr, int length)
        {
            if (arr == null)
            {
                arr = new string[1, 2];
            }
            else
            {
                string[,] tmp = new string[length, 2];

                for (int i = 0; i < arr.GetLength(0); i++)
                {
                    for (int j = 0; j < arr.GetLength(1); j++)
                    {
                        tmp[i, j] = arr[i, j];
                    }
                }
                arr = tmp;
            }
        }

        /// <summary>
        /// One-dimensional form of reDim with the same rules: null becomes one element, and length
        /// may not shrink the array.
        /// </summary>
        public static void reDim1(ref string[] arr, int length)
        {
            if (arr == null)
            {
                arr = new string[1];
            }
            else
            {
                string[] tmp = new string[length];

                for (int i = 0; i < arr.Length; i++)
                {
                    tmp[i] = arr[i];
                }
                arr = tmp;
            }
        }


        /// <summary>
        /// Metodo per l'esecuzione di un comando SQL. 
        /// </summary>
        /// <param name="command">Comando da eseguire</param>
        /// <param name="oCn">Sqlconnection</param>
        /// <param name="dbConnString">Stringa di connessione in caso di gestione interna della connessione</param>
        /// <returns>Ritorna true se l'esecuzione è a buon fine</returns>
        public static bool executeSql(string command, string dbConnString, ref SqlConnection oCn, ref EventLog appLog)
        {
            bool returnValue = false;
            SqlConnection Conn = null;
            SqlCommand SQLComm = null;

            if (oCn == null)
            {
                Conn = new SqlConnection(dbConnString);
                Conn.Open();
            }
            else
            {
                Conn = oCn;
            }

            try
            {
                SQLComm = new SqlCommand();
                SQLComm.Connection = Conn;
                SQLComm.CommandText = command;
                SQLComm.ExecuteNonQuery();

                returnValue = true;

            }
            catch (SqlException ex)
            {
                appLog.WriteEntry("Unix.\neseguoCommandSQL\nerrore: " + ex.Message + " sql:" + command);
            }
            catch (Exception ex)
            {
                appLog.WriteEntry("Unix.\neseguoCommandSQL\nerrore: " + ex.Message + " sql:" + command);
            }
            finally
            {
                if (oCn == null && Conn != null)
                {
                    Conn.Close();
                    Conn = null;
                }
            }

            return returnValue;
        }


        /// <summary>
        /// aggiunge un carattere di separazione (se non esiste) a una path
        /// </summary>
        public static string addSlash(string path, string fileName)
        {
            if (path.Length > 0 && path.Substring(path.Length - 1, 1) != "\\")
            {
                if (fileName.Length > 0)
                {
                    if (fileName.Substring(0, 1) != "\\")
                    {
                        path += "\\";
                    }
                }
                else
                {
                    path += "\\";
                }
            }

            return path + fileName;
        }

        /// <summary>
        /// invio messaggi al devenv --> TRACE
        /// </summary>
        public static void traceApplication(bool trace, string message, string category)
        {
            if (trace)
            {
                System.Diagnostics.Trace.WriteLine(message, category);
            }
        }

        /// <summary>
        /// metodo che genera il nome del file di log basato sulla data del sistema
        /// (che deve cambiare ogni giorno)
        /// </summary>
        public static string getLogFileName()
        {
            // The path is the executable's folder, then the product name, an underscore, the
            // current date as eight digits in year-month-day order and .txt, so a new file starts
            // each day.
            string logFileName = string.Format("{0}_{1:yyyyMMdd}.txt",
                addSlash(System.IO.Path.GetDirectoryName(Application.ExecutablePath),
                Application.ProductName), DateTime.Now);

            return logFileName;
        }

        #region overload
        /// <summary>
        /// scrive nel file di log ???.txt
        /// path determinato dal percorso applicazione
        /// </summary>
        /// <param name="message">messaggio da scrivere</param>
        public static void logApplication(string message)
        {
            // The event log entry uses ProductName as its source. A failed file append comes back
            // as ApplicationException, so logging from inside a catch block can itself throw.
            string logWhenTracking  = string.Format("Contesto:{0} {1}", MessageLog, DateTime.Now.ToString());

            using (EventLog dLog = new EventLog("Application", ".", Application.ProductName))
                dLog.WriteEntry(message, EventLogEntryType.Error);

            // The source names the event log entry written if the file write fails; it may not
            // be empty.
            appendToFileText(getLogFileName(), logWhenTracking, Application.ProductName);
            appendToFileText(getLogFileName(), message, Application.ProductName);
        }
        #endregion

        #region Regex
        /// <summary>
        /// Ritorna una raccolta di valori di ricerca testo in base alla regular expression
        /// </summary>
        /// <param name="sPattern">regular expression</param>
        /// <param name="sText">testo da cercare</param>
        /// <param name="oLog">log</param>
        /// <param name="mc">matches</param>
        public static bool getMatch(string sPattern, string sText, EventLog oLog, ref MatchCollection mc)
        {
            // Matches ignore case, and ^ and $ match at each line. An invalid pattern leaves mc
            // null, is logged to oLog and returns false.
            bool returnValue = false;
            RegexOptions options = RegexOptions.None;

            options |= RegexOptions.IgnoreCase | RegexOptions.Multiline;
            Regex reg = null;
            mc = null;

            try
            {
                reg = new Regex(sPattern, options);
                mc = reg.Matches(sText);
                returnValue = true;
            }
            catch (Exception ex)
            {
                oLog.WriteEntry("getMatch.\npattern:" + sPattern + "\ntesto:" + sText + ex.Message.ToString());
            }

            return returnValue;
        }
        #endregion

        /// <summary>
        /// Doubles every single quote so the text can sit inside a quoted SQL literal: O'Hara
        /// becomes O''Hara. Empty text is returned as is.
        /// </summary>
        public static string Apici(string testo)
        {
            if (testo.Length > 0 && testo.IndexOf("'") > -1)
            {
                testo = testo.Replace("'", "''");
            }

            return testo;
        }

        #region IO sui file

        /// <summary>
        /// append a dataToAppend to the file pathFile
        /// </summary>
        public static void appendToFileText(string pathFile, string dataToAppend, string source)
        {
            // File.AppendText creates the file if it is missing. A failure is written to the event
            // log under source and rethrown as ApplicationException carrying only the message.
            try
            {
                using (StreamWriter sw = File.AppendText(pathFile))
                    sw.WriteLine(dataToAppend);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(source, source + ".utilityHelper.appendToFileText\nErrore:" + ex.Message);
                throw new ApplicationException(source + ".utilityHelper.appendToFileText\nErrore:" + ex.Message);
            }
        }
        #endregion

        #region XML

        #region Helpers
		/// <summary>
		/// Carica l'xml dal file specificato
		/// </summary>
		public static XmlDocument loadXmlFromFile(string pathFile)
		{
			XmlDocument oDoc = new XmlDocument();
			// With no resolver, external DTDs and entities referenced by the file are not loaded.
			oDoc.XmlResolver = null;
			FileInfo fi = new FileInfo(pathFile);

			try
			{
				// A missing file raises ApplicationException, which the catch below logs under a
				// fixed event source and rethrows with the same message.
				if (fi.Exists)
				{
					oDoc.Load(pathFile);
					return oDoc;
				}
				else
				{
					throw new System.ApplicationException("Il file specificato non esiste:" + pathFile);
				}
			}
			catch (System.Exception ex) 
			{
				System.Diagnostics.EventLog.WriteEntry("Security Manager.loadXmlFromFile",
                        ex.Message, 
						EventLogEntryType.Error);
				throw new System.ApplicationException(ex.Message);
			}
		}

        /// <summary>
		/// Return the value of the node indicated with XPath
		/// </summary>
		public static string getXmlValue(XmlNode node, string XPath)
		{
			// Returns empty text when XPath is invalid or selects nothing, since SelectSingleNode
			// then returns null and the property access throws.
			string sData = "";

			try
			{
				sData = node.SelectSingleNode(XPath).InnerText;
			}
			catch
			{
				sData = "";
			}

			return sData; 
        }

        /// <summary>
        /// Return the value of the node indicated with XPath
        /// </summary>
        public static string getXmlValue(XmlNode node, string XPath, string defaultValue)
        {
            // Like the two-argument form, but returns defaultValue both when the node is missing
            // and when its text is empty.
            string sData = "";

            try
            {
                sData = node.SelectSingleNode(XPath).InnerText;
                if (sData == "")
                {
                    sData = defaultValue;
                }
            }
            catch
            {
                sData = defaultValue;
            }

            return sData;
        }

        #endregion

        #endregion

        #endregion

        #region spooler utilities functions

        /// <summary>
        /// termina tutti i processi che hanno come nome quello passato come parametro
        /// </summary>
        /// <param name="processName">nome del processo (senza exe)</param>
        public static void WaitKillProcess(string processName)
        {
            // Repeats until no process with that name is left, so processes started in the
            // meantime are ended too. A process that cannot be killed throws out of the loop to
            // the caller.
            Process[] proc = null;

            while (true)
            {
                proc = Process.GetProcessesByName(processName);

                if (proc.Length <= 0)
                {
                    break;
                }

                for (int i = 0; i < proc.Length; i++)
                {
                    proc[i].Kill();
                    proc[i].WaitForExit();
                }
            }
        }


        /// <summary>
        /// termina i processi di acrobat con un determinato documento associato
        /// </summary>
        /// <param name="documentName">nome del file pdf associato all'istanza di acrobat</param>
        public static void WaitKillProcessAdobe(string documentName)
        {
            // Ends only the first process whose name or main window title contains documentName,
            // and waits for it to exit; any other match keeps running.
            Process[] procs = Process.GetProcesses();

            for (int i = 0; i < procs.Length; i++)
            {
                if (procs[i].ProcessName.IndexOf(documentName) > -1 ||
                    procs[i].MainWindowTitle.IndexOf(documentName) > -1)
                {
                    procs[i].Kill();
                    procs[i].WaitForExit();
                    break;
                }
            }
        }

        /// <summary>
        /// ritorna lo stato attuale del printer Device
        /// </summary>
        /// <param name="printerDevice">nome del Printer Device -> es:Samsung</param>
        public static PrinterStatus getPrinterStat(string printerDevice)
        {
            PrinterStatus ps = 0;

            // Backslashes are doubled and quotes escaped for the WMI object path, so a shared
            // printer \\srv\P1 appears as \\\\srv\\P1 in the key.
            string objpath = "win32_printer.DeviceId='" + printerDevice.Replace("\\", "\\\\").Replace("'", "\\'") + "'";

            using (ManagementObject printer = new ManagementObject(objpath))
            {
                // Get loads the instance; an unknown printer throws here and reaches the caller.
                printer.Get();

                ps = (PrinterStatus)Convert.ToInt32(printer.Properties["PrinterStatus"].Value);
            }
            return ps;
        }


        public static StringCollection getPrintJobsCollection(string printerName)
        {
            StringCollection returnValue = new StringCollection();

            string f_sql_prn = "SELECT * FROM Win32_PrintJob";

            // The searcher, the collection and each job hold WMI objects until disposed; a print
            // wait polls this up to 100 times.
            using (ManagementObjectSearcher mos_prn = new ManagementObjectSearcher(f_sql_prn))
            using (ManagementObjectCollection printJobCollection = mos_prn.Get())
            foreach (ManagementObject printJob in printJobCollection)
            using (printJob)
            {
                string jobName = printJob.Properties["Name"].Value.ToString();
                string printerNameJob = jobName.Split(Convert.ToChar(","))[0];
                string documentName = printJob.Properties["Document"].Value.ToString();

                if (string.Compare(printerNameJob, printerName, true) == 0)
                {
                    returnValue.Add(documentName + "@@" + printJob.Properties["StatusMask"].Value.ToString());
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Avvia un eseguibile fuori dalla gestione IIS
        /// </summary>
        public static void runExecutable(string executable, string arguments)
        {
            // Starts executable without a window or shell and collects its output line by line.
            // Reading standard output to the end before WaitForExit keeps the child from blocking
            // on a full output pipe. A nonzero exit code is logged with the collected output; a
            // start failure throws to the caller.
            ProcessStartInfo startInfo = new ProcessStartInfo(executable, arguments);
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.UseShellExecute = false;

            Process process = new Process();
            process.StartInfo = startInfo;
            process.Start();

            StringBuilder readerOut = new StringBuilder();
            using (StreamReader srCaptureOut = process.StandardOutput)
            {
                // read standard output into a string variable
                string strLineOut = srCaptureOut.ReadLine();

                // loops while the output sreamreader is still returning valid information
                while (strLineOut != null)
                {
                    readerOut.Append(strLineOut);
                    readerOut.Append(Environment.NewLine);

                    // the ReadLine() method will block until it receives a carriage
                    // return from the output stream that it is receiving
                    strLineOut = srCaptureOut.ReadLine();

                    // The pause is taken after every line, so reading time grows with the length
                    // of the output.
                    System.Threading.Thread.Sleep(100);
                }
            }

            process.WaitForExit();

            if (process.ExitCode != 0)
            {
                logApplication("runExecutable()\n " +
                    string.Format("\"{0}\" exited with ExitCode {1}. Output: {2}", executable, process.ExitCode, readerOut.ToString()));
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// A missing node or an invalid XPath is logged to the event log, and the document is left
        /// unchanged.
        /// </summary>
        public static void setXmlValue(XmlNode node, string XPath, string dataValue)
        {
            try 
            {
                node.SelectSingleNode(XPath).InnerText = dataValue;
			}
			catch (Exception ex) 
			{
				System.Diagnostics.EventLog.WriteEntry("Security Manager.setXmlValue",
                    XPath + ' ' + ex.Message, 
					EventLogEntryType.Error);
			}
		}

        public static void setAppSettings(string nodeName,
			string dataValue)
		{
			// Selects the value attribute of the appSettings entry whose key is nodeName; for
			// Printer this is /configuration/appSettings/add[@key="Printer"]/@value.
			string XPath	= "/configuration/appSettings/add[@key=\"" + nodeName + "\"]/@value";
			// The config file is the running executable's full path with .config appended.
			string fileName	= System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName + ".config";
			XmlDocument oConfig;

			oConfig = utilityHelper.loadXmlFromFile(fileName);
			utilityHelper.setXmlValue(oConfig,XPath,dataValue);
			// Saved even when setXmlValue found no matching key and changed nothing.
			oConfig.Save(fileName);
		}

        /// <summary>
        /// mailFormat html in any case gives an HTML body, and anything else gives plain text.
        /// Returns false after logging to oLog on any failure.
        /// </summary>
        public static bool sendMail(string mailServer, 
            string mailFrom,
            string mailTo,
            string mailSubject,
            string mailBody,
            string mailFormat,
            EventLog oLog)
        {
            try
            {
                MailMessage email = new MailMessage();
                if (mailFormat.ToLower() == "html")
                {
                    email.BodyFormat = MailFormat.Html;
                }
                else
                {
                    email.BodyFormat = MailFormat.Text;
                }

                email.From = mailFrom;
                email.To = mailTo;
                email.Subject = mailSubject;
                email.Body = mailBody;

                // SmtpServer is static, so the server also applies to any later send in the
                // process.
                SmtpMail.SmtpServer = mailServer;
                SmtpMail.Send(email);
            }
            catch (Exception ex)
            {
                oLog.WriteEntry("sendMail\nErrore : " + ex.Message );
                return false;
            }
            return true;
        }
    }
}
