/*
 * Defines an internal contract exposing a readable and writable integer count.
 */
using Grasshopper.Kernel;
using Heteroptera;

namespace Heteroptera {

    internal interface ICounter {

        int Count {
            get;
            set;
        }
    }
}
