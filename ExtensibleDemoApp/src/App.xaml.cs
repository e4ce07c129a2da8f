/*
 * Declares this part of the WPF application class, adding one integer field.
 */
using System.Windows;
using ShaderEffectLibrary;

namespace ExtensibleDemoApp
{
    public partial class App : Application
    {
        int z;
    }
}
