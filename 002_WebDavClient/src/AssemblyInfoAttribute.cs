/*
 * Declares a custom attribute that accepts one string argument and discards it.
 */
using System;

namespace WebDavClient
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
            
        }
    }
}
