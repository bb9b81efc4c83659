// Stand-in for ZipDeCompressor, the maker's zip helper, which can't be had here; it hands the
// work on to System.IO.Compression.
namespace ZipDeCompressor {
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;

    public static class DeCompressor {

        /// <summary>
        /// Writes the files into a new zip under their file names, replacing an older zip.
        /// </summary>
        /// <returns>Whether the zip was written.</returns>
        public static bool CompressToFile(string zipPath, List<string> files) {
            try {
                File.Delete(zipPath);
                using (ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Create)) {
                    foreach (string file in files) {
                        zip.CreateEntryFromFile(file, Path.GetFileName(file));
                    }
                }

                return true;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Extracts every entry into the directory, overwriting, and lists the extracted paths.
        /// </summary>
        /// <returns>false when the zip is missing or can't be read.</returns>
        public static bool DecompressToDirectory(string zipPath, string directory, out List<string> files) {
            files = new List<string>();
            try {
                using (ZipArchive zip = ZipFile.OpenRead(zipPath)) {
                    foreach (ZipArchiveEntry entry in zip.Entries) {
                        string path = Path.Combine(directory, entry.FullName);
                        entry.ExtractToFile(path, true);
                        files.Add(path);
                    }
                }

                return true;
            } catch {
                return false;
            }
        }
    }
}
