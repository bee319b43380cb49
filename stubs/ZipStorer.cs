// Stand-in for the ZipStorer library: only the members that SysUtils uses, with the work
// done by ZipArchive.
using System.Collections.Generic;
using System.Linq;

namespace System.IO.Compression
{
    public class ZipStorer
    {
        public enum Compression { Store }

        public struct ZipFileEntry
        {
            public string FilenameInZip;
            internal ZipArchiveEntry Entry;
        }

        // Kept for the callers; ZipArchive itself writes non-ASCII names as UTF-8.
        public bool EncodeUTF8;

        private ZipArchive archive;

        public static ZipStorer Create(string file, string comment)
        {
            return new ZipStorer { archive = ZipFile.Open(file, ZipArchiveMode.Create) };
        }

        public static ZipStorer Open(string file, FileAccess access)
        {
            return new ZipStorer { archive = ZipFile.Open(file, access == FileAccess.Read ? ZipArchiveMode.Read : ZipArchiveMode.Update) };
        }

        /// <summary>
        /// The comment is dropped here, whereas ZipStorer stores it with the entry; Create likewise
        /// drops the archive comment.
        /// </summary>
        public void AddFile(Compression method, string file, string nameInZip, string comment)
        {
            archive.CreateEntryFromFile(file, nameInZip, CompressionLevel.NoCompression);
        }

        public List<ZipFileEntry> ReadCentralDir()
        {
            return archive.Entries.Select(e => new ZipFileEntry { FilenameInZip = e.FullName, Entry = e }).ToList();
        }

        public bool ExtractFile(ZipFileEntry entry, string path)
        {
            if (entry.FilenameInZip.EndsWith("/"))
            {
                Directory.CreateDirectory(path);
                return true;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            entry.Entry.ExtractToFile(path, true);
            return true;
        }

        public void Close()
        {
            archive.Dispose();
        }
    }
}
