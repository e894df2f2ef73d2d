using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// Program.Main names its single-instance mutex after this GUID.
[assembly: Guid("36009e47-b2dd-4259-af92-1c5b9557700c")]

// The tests call the internal Program directly.
[assembly: InternalsVisibleTo("EvroLin.Tests")]
