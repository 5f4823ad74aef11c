using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace JalviRex.Properties
{
    /// <summary>
    /// Строго типизированный доступ к ресурсам сборки.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    var manager = new ResourceManager("JalviRex.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static Bitmap avocado => (Bitmap)ResourceManager.GetObject("avocado", resourceCulture);

        internal static Bitmap grapes => (Bitmap)ResourceManager.GetObject("grapes", resourceCulture);

        internal static Bitmap mod_icon => (Bitmap)ResourceManager.GetObject("mod-icon", resourceCulture);

        internal static Bitmap modulePairs => (Bitmap)ResourceManager.GetObject("modulePairs", resourceCulture);

        internal static Bitmap pnl_icon => (Bitmap)ResourceManager.GetObject("pnl-icon", resourceCulture);
    }
}
