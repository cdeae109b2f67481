using System.Reflection;

// Constants.LocalVersion reads this version to compare with the update feed; 1.1.6.0 is the
// version the first copy of Constants (Utilities/Constants.cs) names.
[assembly: AssemblyTitle("SylaTra")]
[assembly: AssemblyVersion("1.1.6.0")]
