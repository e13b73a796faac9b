/*
 * Script engine factory: keywords select it, and Provide creates an Instance.
 */
using System.Collections.Generic;

namespace Ottoscript
{
    public interface InstanceProvider
    {
        IEnumerable<string> GetKeywords();

        Instance Provide();
    }
}
