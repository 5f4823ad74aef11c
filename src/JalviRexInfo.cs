/*
 * Registers the assembly with Grasshopper, giving its display name and a fixed identifier and
 * leaving the icon, description and author fields empty.
 */
using Grasshopper.Kernel;
using System;
using System.Drawing;

namespace JalviRex
{
    public class JalviRexInfo : GH_AssemblyInfo
    {
        public override string Name
        {
            get
            {
                return "JalviRex";
            }
        }
        public override Bitmap Icon
        {
            get
            {
                return null;
            }
        }
        public override string Description
        {
            get
            {
                return "";
            }
        }
        public override Guid Id
        {
            get
            {
                // Grasshopper tells plug-in assemblies apart by this Guid, so it has to stay the
                // same from build to build.
                return new Guid("5676572b-6b71-4a48-a392-efa56219611a");
            }
        }
        public override string AuthorName
        {
            get
            {
                return "";
            }
        }
        public override string AuthorContact
        {
            get
            {
                return "";
            }
        }
    }
}
