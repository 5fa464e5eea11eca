/*
 * Passes each IFileHelper call straight to System.IO.File; failures surface as the File methods'
 * own exceptions.
 */
using System.IO;
using RecibosLink.HelperClasses.Interface;

namespace RecibosLink.HelperClasses
{
    /// <summary>The file system, behind IFileHelper.</summary>
    public class FileHelper : IFileHelper
    {
        public void WriteAllBytes(string path, byte[] bytes) => File.WriteAllBytes(path, bytes);
        public bool Exists(string path) => File.Exists(path);
        public void Delete(string path) => File.Delete(path);
        /// <summary>
        /// File.OpenWrite opens an existing file without truncating it and writes from its start.
        /// </summary>
        public FileStream OpenWrite(string path) => File.OpenWrite(path);
        public Stream OpenRead(string path) => File.OpenRead(path);
    }
}
