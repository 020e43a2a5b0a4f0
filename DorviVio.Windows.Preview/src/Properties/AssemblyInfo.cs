using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DorviVio.Windows.Preview.Tests")]
