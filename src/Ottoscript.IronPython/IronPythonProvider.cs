/*
 * Offers IronPythonInstance under the keyword "python", creating a fresh, separately scoped
 * instance on each Provide call.
 */
using System.Collections.Generic;

namespace Ottoscript.IronPython
{
    public class IronPythonProvider : InstanceProvider
    {

        public IEnumerable<string> GetKeywords()
        {
            yield return "python";
        }

        public Instance Provide()
        {
            return new IronPythonInstance();
        }

    }
}
