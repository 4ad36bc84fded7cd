// Stands in for Mono.Android's Java.Lang / Java.IO / Java.Util bindings and Android.Runtime:
// the base object of every bound type and the few Java classes the app names.
using System;
using System.Collections.Generic;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public static implicit operator Object(string value) => value == null ? null : new String(value);
        /// <summary>
        /// This does nothing here, whereas in Mono.Android Dispose releases the object's Java peer
        /// handle.
        /// </summary>
        public virtual void Dispose() { }
    }

    public sealed class String : Object
    {
        readonly string value;
        public String(string value) { this.value = value; }
        public override string ToString() => value;
        public override bool Equals(object obj) => obj is String s && s.value == value;
        public override int GetHashCode() => value.GetHashCode();
    }

    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public interface IRunnable { void Run(); }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public File(File dir, string name) : this(System.IO.Path.Combine(dir.AbsolutePath, name)) { }
        public File(string dir, string name) : this(System.IO.Path.Combine(dir, name)) { }
        public string AbsolutePath { get; }
        public string Path => AbsolutePath;
        public string Name => System.IO.Path.GetFileName(AbsolutePath);
        public bool Exists() => System.IO.File.Exists(AbsolutePath) || System.IO.Directory.Exists(AbsolutePath);
        /// <summary>
        /// This always returns true here; Java's mkdirs returns false when the directory already
        /// exists or cannot be made.
        /// </summary>
        public bool Mkdirs() { System.IO.Directory.CreateDirectory(AbsolutePath); return true; }
        /// <summary>
        /// Only files are deleted here; Java's delete also removes an empty directory.
        /// </summary>
        public bool Delete() { if (!System.IO.File.Exists(AbsolutePath)) return false; System.IO.File.Delete(AbsolutePath); return true; }
        public long Length() => System.IO.File.Exists(AbsolutePath) ? new System.IO.FileInfo(AbsolutePath).Length : 0;
        public static File CreateTempFile(string prefix, string suffix, File dir)
        {
            dir.Mkdirs();
            var file = new File(dir, prefix + DateTime.Now.Ticks + suffix);
            System.IO.File.WriteAllBytes(file.AbsolutePath, System.Array.Empty<byte>());
            return file;
        }
        public override string ToString() => AbsolutePath;
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { }
    }
}
