/*
 * Abstraction returning the path of the documents folder.
 */
namespace lorrotec
{
    public interface IFileHelper
    {
        string DocumentsPath();
    }
}
