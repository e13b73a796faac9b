/*
 * Abstract script session whose global names can be read or set, and which runs files or strings,
 * giving PValue results.
 */
using Packable;

namespace Ottoscript
{
    public abstract class Instance
    {
        public abstract PValue this[string name] { get; set; }

        public abstract PValue AddFile(string filename);

        public abstract PValue AddString(string code, string from);
    }
}
