/*
 * Declares five file-system operations that callers reach through this interface instead of
 * System.IO.File.
 */
using System.IO;

namespace RecibosLink.HelperClasses.Interface
{
    public interface IFileHelper
    {
        void WriteAllBytes(string path, byte[] bytes);
        bool Exists(string path);
        void Delete(string path);
        FileStream OpenWrite(string path);
        Stream OpenRead(string path);
    }
}
