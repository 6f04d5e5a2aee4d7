// Stand-in for the WinForms chart library (System.Windows.Forms.DataVisualization), not part of the product:
// Mono's copy is an unfinished stub and Microsoft's can't be had here. Its name and version are the framework's.
using System.Reflection;

[assembly: AssemblyTitle("System.Windows.Forms.DataVisualization (stand-in)")]
[assembly: AssemblyVersion("4.0.0.0")]
