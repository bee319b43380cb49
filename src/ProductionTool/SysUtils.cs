/*
 * Helpers for a file-based update workflow: recursively listing a folder's files, packing them
 * into a zip archive through ZipStorer, unpacking an archive into a target folder, editing param
 * entries in an XML config file and appending to a log. Compression and extraction both reset the
 * shared FileErrors list when they start, so read it right after the call you care about. Config
 * edits go through GetConfig, an in-memory change, then SaveConfig. Most methods swallow
 * exceptions and signal failure with false, null or an empty result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.IO.Compression;

namespace ProductionTool
{
    public static class SysUtils
    {
        #region Local Methods
        /// <summary>
        /// Shared by every caller; filled with archive names, entry names or exception messages
        /// during the most recent compress or uncompress run.
        /// </summary>
        public static List<string> FileErrors { get; set; }

        public static void AddLog(string text)
        {
            try
            {
                // The log is log.txt next to the executable; ASCII encoding turns any non-ASCII
                // character into '?', and any write failure is silently ignored.
                File.AppendAllLines(AppDomain.CurrentDomain.BaseDirectory + "log.txt", new[] { text }, Encoding.ASCII);
            }
            catch
            { }
        }

        public static List<string> GenerateUpdateFileList(string path)
        {
            List<string> filelist = new List<string>();
            try
            {
                if (Directory.Exists(path))
                {
                    var files = GetFilesFromDir(path);
                    if (files.Count() > 0)
                    {
                        filelist.AddRange(files);
                    }
                }
                else
                {
                    // Thrown only to reach the catch below, so a missing folder gives the caller
                    // an empty list instead of an exception.
                    throw new FileNotFoundException($"Folder not found: {path}");
                }
            }
            catch (Exception ex) { }
            return filelist;
        }

        public static IEnumerable<string> GetFilesFromDir(string folder)
        {
            // Lazily yields the folder's own files first, then recurses depth-first into each
            // subdirectory, so nested files follow their parent folder's files.
            return Directory.EnumerateFiles(folder).
                Concat(
                    Directory.EnumerateDirectories(folder).
                    SelectMany(subdir => GetFilesFromDir(subdir)));
        }

        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                // Copies in 16 KB chunks until Read returns 0, which marks the end of the stream;
                // the whole content ends up in memory.
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        public static bool CompressFile(string zipFileName, IEnumerable<string> fileList)
        {
            return CompressFile(zipFileName, fileList, true);
        }

        public static bool CompressFile(string zipFileName, IEnumerable<string> fileList, bool useStructure)
        {
            bool isOk = false;
            ZipStorer zip = new ZipStorer();
            FileErrors = new List<string>();

            zip.EncodeUTF8 = true; // If true, UTF8 encoding will be used if necessary (i.e. the strings contain non-ANSI characters)
            // else, ANCII (default: false)
            try
            {
                zip = ZipStorer.Create(zipFileName, string.Empty);
                zip.EncodeUTF8 = true;

                string filepath = string.Empty;
                foreach (string file in fileList)
                {
                    FileInfo fileInfo = new FileInfo(file);
                    if (useStructure)
                    {
                        // With structure, the entry name comes from the path as passed; without it
                        // only the file name is used, so two equally named files from different
                        // folders get the same entry name.
                        filepath = file;
                    }
                    else
                    {
                        filepath = fileInfo.Name;
                    }
                    zip.AddFile(ZipStorer.Compression.Store, file, filepath, string.Empty);
                }

                zip.Close();
                isOk = true;
            }
            catch (Exception exp)
            {
                FileErrors.Add(zipFileName);
                // The failing archive name is recorded before rethrowing, so this method either
                // returns true or throws; it never returns false.
                throw new Exception($"Error compressing file: {zipFileName}");
            }

            return isOk;
        }

        public static bool UncompressFile(string file, string targetFolder)
        {
            bool isOk = false;
            FileErrors = new List<string>();
            ZipStorer zip = null;
            try
            {
                zip = ZipStorer.Open(file, FileAccess.Read);

                // Read the central directory collection
                List<ZipStorer.ZipFileEntry> dir = zip.ReadCentralDir();

                bool res;
                foreach (ZipStorer.ZipFileEntry entry in dir)
                {
                    res = false;
                    string filepath = Path.Combine(targetFolder, entry.FilenameInZip);

                    // Extract  the file
                    try
                    {
                        // Entries whose resolved path would land outside the target folder are not
                        // extracted; res stays false and the entry is recorded as an error.
                        if (IsInsideFolder(targetFolder, filepath))
                        {
                            res = zip.ExtractFile(entry, filepath);
                        }
                    }
                    catch
                    {
                        FileErrors.Add(entry.FilenameInZip);
                    }

                    if (!res)
                    {
                        // Extraction error
                        FileErrors.Add(entry.FilenameInZip);

                    }
                }
                zip.Close();
                isOk = true;
            }
            catch (Exception exp) 
            {
                // Reached when the archive cannot be opened or its central directory cannot be
                // read; the message is recorded and false is returned.
                FileErrors.Add(exp.Message);
                // Releases the archive file when reading its central directory failed.
                zip?.Close();
            }

            return isOk;
        }

        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            // The trailing separator stops a sibling such as C:\out2 from matching root C:\out;
            // entry ..\x.txt under C:\out resolves to C:\x.txt, which fails the prefix check.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }


        public static bool UpdateConfigParam(string configFilePath, string key, string value)
        {
            try
            {
                XElement appSettings = GetConfig(configFilePath);

                foreach (var xElement in appSettings.Descendants("param"))
                {
                    // Only the first param whose key matches is changed; with no match the file is
                    // still rewritten. A missing config, or a param lacking a key or value
                    // attribute, throws and yields false.
                    if (xElement.Attribute("key").Value == key)
                    {
                        xElement.Attribute("value").Value = value;
                        break;
                    }
                }

                return SaveConfig(configFilePath, appSettings);
            }
            catch (Exception exp) { }
            return false;
        }

        public static XElement GetConfig(string configFilePath)
        {
            XElement config = null;
            try
            {
                if (File.Exists(configFilePath))
                {
                    // Whitespace is preserved here and SaveConfig disables formatting, so the file
                    // keeps its layout; null comes back when the file is missing or unparsable.
                    config = XElement.Load(configFilePath, LoadOptions.PreserveWhitespace);
                }
            }
            catch (Exception exp) { }

            return config;
        }

        public static bool SaveConfig(string configFilePath, XElement config)
        {
            // Only overwrites an existing file; FileMode.Create truncates it before the new
            // content is written.
            if (File.Exists(configFilePath))
            {
                try
                {
                    using (FileStream fs = new FileStream(configFilePath, FileMode.Create))
                    {
                        config.Save(fs, SaveOptions.DisableFormatting);
                    }
                    
                    return true;
                }
                catch (Exception ex) { }
            }
            return false;
        }
        #endregion
    }
}
