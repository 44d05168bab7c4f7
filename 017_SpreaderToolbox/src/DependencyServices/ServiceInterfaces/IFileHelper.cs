/*
 * Declares a single synchronous method that returns a path as a string.
 */
using System;

namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    public interface IFileHelper
    {
        String GetPath();
        
    }
}
