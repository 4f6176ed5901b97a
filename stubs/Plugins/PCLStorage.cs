// Stand-in for the PCLStorage plug-in, which no registry serves: the app's local storage is a real
// folder of this machine, "lorrotec" in the user's local data folder (XDG_DATA_HOME moves it),
// reached through System.IO. Only the members that the app calls are here.
using System;
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>
    /// Holds only two of the plug-in's options; PCLStorage also has GenerateUniqueName and
    /// FailIfExists.
    /// </summary>
    public enum CreationCollisionOption
    {
        ReplaceExisting,
        OpenIfExists
    }

    public enum ExistenceCheckResult
    {
        NotFound,
        FileExists,
        FolderExists
    }

    public enum FileAccess
    {
        Read,
        ReadAndWrite
    }

    public interface IFolder
    {
        string Path { get; }
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);
        Task<IFolder> GetFolderAsync(string name);
        Task<ExistenceCheckResult> CheckExistsAsync(string name);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
        Task<IFile> GetFileAsync(string name);
    }

    public interface IFile
    {
        Task<Stream> OpenAsync(FileAccess fileAccess);
        Task WriteAllTextAsync(string contents);
        Task DeleteAsync();
    }

    public class FileSystem
    {
        public static FileSystem Current { get; } = new FileSystem();

        public IFolder LocalStorage
        {
            get
            {
                string data = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
                return new LocalFolder(Directory.CreateDirectory(System.IO.Path.Combine(data, "lorrotec")).FullName);
            }
        }
    }

    class LocalFolder : IFolder
    {
        public LocalFolder(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// Like every member of these classes, this does its file work on the calling thread and
        /// returns an already finished task. The plug-in first moves that work off the caller's
        /// thread and also takes a cancellation token.
        /// </summary>
        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option)
        {
            string path = System.IO.Path.Combine(Path, desiredName);
            if (option == CreationCollisionOption.ReplaceExisting && Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            Directory.CreateDirectory(path);
            return Task.FromResult<IFolder>(new LocalFolder(path));
        }

        public Task<IFolder> GetFolderAsync(string name)
        {
            string path = System.IO.Path.Combine(Path, name);
            if (!Directory.Exists(path))
            {
                throw new DirectoryNotFoundException(path);
            }
            return Task.FromResult<IFolder>(new LocalFolder(path));
        }

        public Task<ExistenceCheckResult> CheckExistsAsync(string name)
        {
            string path = System.IO.Path.Combine(Path, name);
            var result = File.Exists(path) ? ExistenceCheckResult.FileExists
                : Directory.Exists(path) ? ExistenceCheckResult.FolderExists
                : ExistenceCheckResult.NotFound;
            return Task.FromResult(result);
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            string path = System.IO.Path.Combine(Path, desiredName);
            var mode = option == CreationCollisionOption.ReplaceExisting ? FileMode.Create : FileMode.OpenOrCreate;
            new FileStream(path, mode).Dispose();
            return Task.FromResult<IFile>(new LocalFile(path));
        }

        // An absent file gives null.
        public Task<IFile> GetFileAsync(string name)
        {
            string path = System.IO.Path.Combine(Path, name);
            return Task.FromResult<IFile>(File.Exists(path) ? new LocalFile(path) : null);
        }
    }

    class LocalFile : IFile
    {
        readonly string _path;

        public LocalFile(string path)
        {
            _path = path;
        }

        public Task<Stream> OpenAsync(FileAccess fileAccess)
        {
            Stream stream = fileAccess == FileAccess.Read
                ? File.OpenRead(_path)
                : new FileStream(_path, FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
            return Task.FromResult(stream);
        }

        public Task WriteAllTextAsync(string contents)
        {
            File.WriteAllText(_path, contents);
            return Task.CompletedTask;
        }

        public Task DeleteAsync()
        {
            File.Delete(_path);
            return Task.CompletedTask;
        }
    }
}
