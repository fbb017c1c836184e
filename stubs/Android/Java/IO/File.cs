// Stands in for Java.IO.File (Mono.Android): a path on the machine.
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }

        public string Path => AbsolutePath;

        public override string ToString()
        {
            return AbsolutePath;
        }
    }
}
