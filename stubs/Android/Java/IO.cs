// Stands in for Java.IO.File (Mono.Android): a path on the device's data folder.
using System.IO;
using System.Linq;

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string pathname) { Path = pathname; }
        public File(File parent, string child) { Path = System.IO.Path.Combine(parent.Path, child); }
        public File(string parent, string child) { Path = System.IO.Path.Combine(parent, child); }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string CanonicalPath => AbsolutePath;
        public string Name => System.IO.Path.GetFileName(Path.TrimEnd('/'));
        public string Parent => System.IO.Path.GetDirectoryName(Path.TrimEnd('/'));
        public File ParentFile => Parent == null ? null : new File(Parent);
        public bool IsDirectory => Directory.Exists(Path);
        public bool IsFile => System.IO.File.Exists(Path);
        public bool Exists() => IsDirectory || IsFile;
        public long Length() => IsFile ? new FileInfo(Path).Length : 0;
        public bool Mkdirs() { Directory.CreateDirectory(Path); return true; }
        public bool Delete()
        {
            if (IsFile) System.IO.File.Delete(Path);
            else if (IsDirectory) Directory.Delete(Path);
            else return false;
            return true;
        }
        public File[] ListFiles() => IsDirectory
            ? Directory.GetFileSystemEntries(Path).OrderBy(p => p).Select(p => new File(p)).ToArray()
            : null;
        public string[] List() => ListFiles()?.Select(f => f.Name).ToArray();

        public override string ToString() => Path;
        public override bool Equals(object obj) => obj is File f && f.Path == Path;
        public override int GetHashCode() => Path.GetHashCode();
    }
}
