using System;
using System.IO;

namespace Tests
{
    /// <summary>A temp folder removed on Dispose.</summary>
    sealed class BrireRexTemp : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "brirerex-" + Guid.NewGuid().ToString("N"));
        public BrireRexTemp() { Directory.CreateDirectory(Dir); }
        public string this[string name] => Path.Combine(Dir, name);
        public void Dispose() { try { Directory.Delete(Dir, true); } catch (IOException) { } }
    }
}
