/*
 * Supplies the program icon from an embedded resource, loading it on first use.
 */
using System.Drawing;
using System.Reflection;

namespace SYDARIX.Properties
{
    /// <summary>
    /// 程序资源（logo 为空白占位图标）
    /// </summary>
    internal class Resources
    {
        private static Icon logoIcon;

        internal static Icon logo
        {
            get
            {
                // The icon is built once and the same instance is returned after that; the stream
                // is disposed once the icon has been built from it.
                if (logoIcon == null)
                {
                    using (var s = Assembly.GetExecutingAssembly().GetManifestResourceStream("SYDARIX.Resources.logo.ico"))
                    {
                        logoIcon = new Icon(s);
                    }
                }
                return logoIcon;
            }
        }
    }
}
