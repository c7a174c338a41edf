/*
 * Thin wrappers over System.IO for emptying a directory tree, writing a whole string to a file and
 * reading a file back as UTF-8 text.
 */
using System.IO;
using System.Text;

namespace Packages.Utils.Scripts
{
    public static class FileUtilities
    {
        /// <summary>
        /// Recurses depth first, so each subdirectory is emptied before Directory.Delete, which
        /// refuses a non-empty directory. The directory passed in is kept and left empty.
        /// </summary>
        public static void RemoveFilesInDirectory(string directory)
        {
            string[] files = Directory.GetFiles(Path.GetFullPath(directory));
            foreach(string file in files)
            {
                File.Delete(file);
            }
            string[] directories = Directory.GetDirectories(Path.GetFullPath(directory));
            foreach(string d in directories)
            {
                RemoveFilesInDirectory(d);
                Directory.Delete(d);
            }
        }

        public static void CreateFile(string path, string content)
        {
            // FileMode.Create truncates an existing file or creates a new one. The StreamWriter
            // uses its default UTF-8 encoding.
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                using (StreamWriter writer = new StreamWriter(fs))
                {
                    writer.Write(content);
                }
                fs.Close();
            }                   
        }

        public static void RemoveFile(string path)
        {
            if(File.Exists(path))
                File.Delete(path);
        }

        public static string ReadFromFile(string path)
        {
            string content;
            using (FileStream fs = new FileStream(path, FileMode.Open))
            {
                // ReadToEnd returns the whole file as one string. FileMode.Open throws if the file
                // does not exist.
                using (StreamReader reader = new StreamReader(fs, new UTF8Encoding()))
                {
                    content = reader.ReadToEnd();
                }
                fs.Close();
            }
            return content;
        }
    }
}
