using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DBM.Tests")]
