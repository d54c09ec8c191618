// Stands in for Java.IO.File (Mono.Android): a path on the device's data folder.
using System.IO;
using System.Linq;

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string pathname) { Path = pathname; }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string Name => System.IO.Path.GetFileName(Path.TrimEnd('/'));
        public string Parent => System.IO.Path.GetDirectoryName(Path.TrimEnd('/'));
        public File ParentFile => Parent == null ? null : new File(Parent);
        public bool IsDirectory => Directory.Exists(Path);
        /// <summary>
        /// Entries come sorted by path here; Java's listFiles promises no order.
        /// </summary>
        public File[] ListFiles() => IsDirectory
            ? Directory.GetFileSystemEntries(Path).OrderBy(p => p).Select(p => new File(p)).ToArray()
            : null;

        public override string ToString() => Path;
        public override bool Equals(object obj) => obj is File f && f.Path == Path;
        public override int GetHashCode() => Path.GetHashCode();
    }
}
