// Stand-in for ShaderEffectLibrary, an outside WPF effects library that no package registry serves.
// App.xaml.cs imports this namespace and calls nothing from it, so the namespace alone is declared here.
namespace ShaderEffectLibrary
{
}
