// Stand-in for CommunityToolkit.Maui's assembly attributes: the toolkit XAML namespace for the
// namespaces whose types the app's XAML names, and access for the console host and the tests.
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;

[assembly: InternalsVisibleTo("WinUI")]
[assembly: InternalsVisibleTo("ObreTo.Tests")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Converters")]
