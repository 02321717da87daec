using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RegServerControl.Tests
{
    /// <summary>
    /// Makes a new empty folder the current directory, and restores the old one on Dispose.
    /// </summary>
    public sealed class TempCurrentDirectory : IDisposable
    {
        private readonly string old = Environment.CurrentDirectory;
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public TempCurrentDirectory()
        {
            Directory.CreateDirectory(Path);
            Environment.CurrentDirectory = Path;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = old;
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
