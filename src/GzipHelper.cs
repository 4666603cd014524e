/*
 * Checks and unpacks gzip-compressed tar archives. checkValidityGZip clears the row table, picks a
 * listing mode from the file name and has listLevelGzip walk the archive. The archive's progress
 * event calls showGzEntry or showGzEntrySimple for each entry, and those handlers add one row to
 * _dataGzip per matching entry, which the check then tests. extractFiles first runs
 * entriesStayInside over a separate read of the archive, and extracts into the working path only
 * if every entry resolves inside it. _dataGzip and _count are shared by all calls on one instance
 * and are read back through DataGZip and CountFolder.
 */
namespace GzManager
{
    #region using
    using System;
    using System.IO;

    using ICSharpCode.SharpZipLib.Core;
    using ICSharpCode.SharpZipLib.Zip;
    using ICSharpCode.SharpZipLib.GZip;
    using ICSharpCode.SharpZipLib.Tar;
    #endregion

    public class GzipHelper
    {
        #region variabili globali

        /// <summary>
        /// One row per accepted entry: column 0 holds the entry's type flag as numeric text, column
        /// 1 the entry name with forward slashes turned into backslashes. Null until the first row
        /// is added.
        /// </summary>
        private string[,]           _dataGzip;
        /// <summary>
        /// Kept equal to the row count of _dataGzip; zero makes the next handler call start a new
        /// array.
        /// </summary>
        private int                 _count = 0;

        #endregion

        #region getset
        public string[,] DataGZip
        {
            get { return _dataGzip; }
        }

        public int CountFolder
        {
            get { return _count; }
        }
        #endregion

        #region costruttori
        public GzipHelper()
        {

        }
        #endregion

        #region functions

        /// <summary>
        /// Progress handler for the complete listing. It adds a row only for a directory entry
        /// whose event carries no message. With two rows already stored, _count becomes 3, reDim
        /// copies both rows into a three-row array and the new entry fills index 2. Exceptions are
        /// logged and swallowed, so one bad entry does not stop the listing.
        /// </summary>
        public void showGzEntry(TarArchive archive, TarEntry entry, string message)
        {
            try
            {
                if (entry.TarHeader.TypeFlag == TarHeader.LF_DIR && message == null)
                {
                    // Uses the array's real length rather than _count, so the new row always goes
                    // after every stored one.
                    if (_count > 0)         _count = _dataGzip.GetLength(0) + 1;
                    else                    _count = 1;

                    // On a null array reDim creates a single row whatever _count is, which matches
                    // the first-row case.
                    utilityHelper.reDim(ref _dataGzip,_count);

                    _dataGzip[_count - 1, 0] = entry.TarHeader.TypeFlag.ToString();
                    _dataGzip[_count - 1, 1] = entry.Name.Replace("/","\\");
                }
            }
            catch(Exception ex)
            {
                utilityHelper.logApplication("showGzEntry()\n" + ex.ToString());
            }
        }

        /// <summary>
        /// Same as showGzEntry, but keeps regular file entries instead of directories, for the
        /// simple listing.
        /// </summary>
        public void showGzEntrySimple(TarArchive archive, TarEntry entry, string message)
        {
            try
            {
                if (entry.TarHeader.TypeFlag == TarHeader.LF_NORMAL && message == null)
                {
                    if (_count > 0) _count = _dataGzip.GetLength(0) + 1;
                    else _count = 1;

                    utilityHelper.reDim(ref _dataGzip, _count);

                    _dataGzip[_count - 1, 0] = entry.TarHeader.TypeFlag.ToString();
                    _dataGzip[_count - 1, 1] = entry.Name.Replace("/", "\\");
                }
            }
            catch (Exception ex)
            {
                utilityHelper.logApplication("showGzEntrySimple()\n" + ex.ToString());
            }
        }
        /// <summary>
        /// Returns false after logging when an entry would land outside workingPath or when any
        /// step throws. Existing files are overwritten because keeping old files is turned off, and
        /// entries are written without ASCII translation.
        /// </summary>
        public bool extractFiles(string pathToZip, string workingPath)
        {
            bool returnValue = true;
            TarArchive tArchive = null;

            try
            {
                // The check reads the whole archive before anything is written, so a rejected
                // archive leaves workingPath untouched.
                if (!entriesStayInside(pathToZip, workingPath))
                {
                    utilityHelper.logApplication("extractFiles()\nentry outside working path: " + pathToZip);
                    return false;
                }

                Stream ostream = File.OpenRead(pathToZip);
                ostream = new GZipInputStream(ostream);
                tArchive = TarArchive.CreateInputTarArchive(ostream, TarBuffer.DefaultBlockFactor);
               
                bool keepOldFiles = false;
                bool asciiTranslate = false;
                int userId = 0;
                string userName = Environment.UserName == null ? "" : Environment.UserName;
                string userGroupName = "None";
                int userGroupId = 0;

                if (tArchive != null)
                {
                    tArchive.SetKeepOldFiles(keepOldFiles);
                    tArchive.SetAsciiTranslation(asciiTranslate);
                    tArchive.SetUserInfo(userId, userName, userGroupId, userGroupName);
                }

                tArchive.ExtractContents(workingPath);

                if (tArchive != null)
                {
                    tArchive.CloseArchive();
                }

                returnValue = true;
            }
            catch (Exception ex)
            {
                returnValue = false;
                utilityHelper.logApplication("extractFiles()\n" + ex.ToString());
                if (tArchive != null) tArchive.CloseArchive();
            }

            return returnValue;
        }

        /// <summary>
        /// Returns false at the first entry whose resolved path falls outside workingPath, and true
        /// when all entries pass. A null or empty workingPath means the current directory. With
        /// base C:\work\, entry a/../b resolves to C:\work\b and passes, while ../x resolves to
        /// C:\x and fails. Read errors are not caught here; they reach extractFiles, which then
        /// returns false.
        /// </summary>
        private static bool entriesStayInside(string pathToZip, string workingPath)
        {
            string sep = Path.DirectorySeparatorChar.ToString();
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(workingPath) ? "." : workingPath);
            // The trailing separator stops a sibling folder such as C:\workold from passing the
            // prefix test for C:\work.
            if (!basePath.EndsWith(sep)) basePath += sep;

            using (Stream fs = File.OpenRead(pathToZip))
            using (TarInputStream tis = new TarInputStream(new GZipInputStream(fs)))
            {
                TarEntry entry;
                while ((entry = tis.GetNextEntry()) != null)
                {
                    string name = entry.Name.Replace('/', Path.DirectorySeparatorChar);
                    // A rooted name such as /etc/x loses its root, so it is checked as a path
                    // under the base.
                    if (Path.IsPathRooted(name)) name = name.Substring(Path.GetPathRoot(name).Length);

                    string full = Path.GetFullPath(Path.Combine(basePath, name));
                    // The second test lets an entry that resolves to the base directory itself,
                    // such as ".", pass.
                    if (!full.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(full + sep, basePath, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Fills _dataGzip through the progress event that matches gzipType. Rows add to the rows
        /// already read; checkValidityGZip clears them before each archive. A listing that fails
        /// part way, as on a truncated archive, is logged and thrown to the caller.
        /// </summary>
        private void listLevelGzip(string pathToZip, GzipType gzipType)
        {
            TarArchive tArchive = null;

            try
            {
                Stream ostream = File.OpenRead(pathToZip);
                ostream = new GZipInputStream(ostream);
                tArchive = TarArchive.CreateInputTarArchive(ostream, TarBuffer.DefaultBlockFactor);

                bool keepOldFiles = false;
                bool asciiTranslate = false;
                int userId = 0;
                string userName = Environment.UserName == null ? "" : Environment.UserName;
                string userGroupName = "None";
                int userGroupId = 0;

                if (tArchive != null)
                {
                    tArchive.SetKeepOldFiles(keepOldFiles);
                    tArchive.SetAsciiTranslation(asciiTranslate);
                    tArchive.SetUserInfo(userId, userName, userGroupId, userGroupName);
                }

                switch (gzipType)
                {
                    case GzipType.Complete:
                        // The handler has to be attached before ListContents, because the rows are
                        // built only from the events raised during the listing.
                        tArchive.ProgressMessageEvent += showGzEntry;
                        break;
                    case GzipType.Simple:
                        tArchive.ProgressMessageEvent += showGzEntrySimple;
                        break;
                }
          
                tArchive.ListContents();

                if (tArchive != null)
                {
                    tArchive.CloseArchive();
                }
            }
            catch (Exception ex)
            {
                utilityHelper.logApplication("listLevelGzip()\n" + ex.ToString());
                if (tArchive != null) tArchive.CloseArchive();
                // Rethrowing after closing makes checkValidityGZip report BadLevel instead of
                // judging partial rows.
                throw;
            }
        }

        /// <summary>
        /// The name must contain "sblocco_" in any case. For ".gz", every directory entry must
        /// contain the name of the first one, for example "a\", "a\b\" and "a\c\". For ".tgz", the
        /// archive must hold 1 to 4 regular files. gzipType is set only on success. Each call
        /// starts with no rows, so one helper can check several archives.
        /// </summary>
        public ErrorCode checkValidityGZip(string pathToZip, ref GzipType gzipType)
        {
            // Number of rows whose name contains the first row's name.
            int count  = 0;
            ErrorCode returnValue = ErrorCode.Ok;
            _dataGzip = null;
            _count = 0;

            try
            {
                // Lowercasing also makes the extension test case-insensitive, so .GZ and .TGZ are
                // accepted.
                string nameFileZip = Path.GetFileName(pathToZip).ToLower();

                if (nameFileZip.IndexOf("sblocco_") > -1 && Path.GetExtension(nameFileZip) == ".gz")
                {
                    listLevelGzip(pathToZip, GzipType.Complete);

                    // If the archive has no entry of the wanted type, _dataGzip stays null and
                    // this line throws. That exception, like a failed listing, is caught below and
                    // the result is BadLevel.
                    if (_dataGzip.GetLength(0) >= 1)
                    {
                        // The first directory in archive order is the reference. With rows a\,
                        // a\b\ and x\ the count reaches 2 of 3, and the result is BadLevel.
                        string testlevel = _dataGzip[0, 1];

                        for(int i = 0; i < _dataGzip.GetLength(0); i ++)
                        {
                            // This is a plain substring test, so the reference may appear anywhere
                            // in a name, not only at its start.
                            if(_dataGzip[i,1].IndexOf(testlevel) > -1)
                            {
                                count++;
                            }
                        }
                    }

                    if (count == _dataGzip.GetLength(0))
                    {
                        gzipType = GzipType.Complete;
                        returnValue = ErrorCode.Ok;
                    }
                    else
                    {
                        returnValue = ErrorCode.BadLevel;
                    }

                }
                else if (nameFileZip.IndexOf("sblocco_") > -1 && Path.GetExtension(nameFileZip) == ".tgz")
                {
                    listLevelGzip(pathToZip, GzipType.Simple);

                    if (_dataGzip.GetLength(0) > 0 && _dataGzip.GetLength(0) <= 4)
                    {
                        returnValue = ErrorCode.Ok;
                        gzipType = GzipType.Simple;
                    }
                    else
                    {
                        returnValue = ErrorCode.BadLevel;
                    }
                }
                else
                {
                    // Reached for names without the marker or with any other extension; no listing
                    // is done.
                    returnValue = ErrorCode.BadFilename;
                }

            }
            catch(Exception e)
            {
                utilityHelper.logApplication("checkValidityGZip()\n" +  e.ToString());
                // Any failure, such as a missing file or a corrupt archive, is reported as
                // BadLevel rather than thrown.
                returnValue = ErrorCode.BadLevel;
            }

            return returnValue;
        }
        #endregion
    }
}
