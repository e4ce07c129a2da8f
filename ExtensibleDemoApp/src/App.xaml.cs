using System.Windows;
using ShaderEffectLibrary;

namespace ExtensibleDemoApp
{
    public partial class App : Application
    {
        /// <summary>
        /// Private instance field; holds zero until assigned, having no initializer.
        /// </summary>
        int z;
    }
}
