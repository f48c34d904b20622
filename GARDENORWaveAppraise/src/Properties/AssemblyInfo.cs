using System.Reflection;

// The build and revision numbers are set by the compiler to the days since 1 January 2000 and
// half the seconds since midnight; App turns them back into the build date.
[assembly: AssemblyVersion("1.0.*")]
