using System.Reflection;
using System.Runtime.CompilerServices;
//
//General Information about managed module is provided by the folowing
// set of managed attributes:
//
[assembly: AssemblyTitle("LxUISettings20.dll")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyFileVersion("1.0.9676.31745")]
