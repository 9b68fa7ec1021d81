/*
 * Reads and writes whole text files at the folder and file name joined by Path.Combine. Saving
 * creates the folder when it is missing and overwrites the file.
 */
using System.IO;

namespace VallezaFramework
{
    /// <summary>
    /// 文本文件读写
    /// </summary>
    public static class FileOperationComponent
    {
        public static string GetTextToLoad(string folderPath, string fileName)
        {
            return File.ReadAllText(Path.Combine(folderPath, fileName));
        }

        public static void SaveTextToLoad(string folderPath, string fileName, string content)
        {
            Directory.CreateDirectory(folderPath);
            File.WriteAllText(Path.Combine(folderPath, fileName), content);
        }
    }
}
