// Native types that part 002 names only in signatures (always behind a pointer, their fields never
// read): declared plainly. The others come from part 003's NativeTypes.cs.
namespace b
{
	// The C++ standard string the runtime imports take.
	internal struct q
	{
	}

	// The language-support block whose first word holds the message handle.
	internal struct c
	{
	}

	// An owning pointer; its first word holds the pointer.
	internal struct aj
	{
	}
}

namespace std
{
}
