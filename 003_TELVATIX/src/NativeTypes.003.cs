// Native types that part 003 names only in signatures (always behind a pointer, their fields
// never read): declared plainly. The ones part 002 shares are in NativeTypes.cs.
internal struct MarshalManagedToNative
{
}

internal struct HRSRC__
{
}

internal struct sockaddr
{
}

internal struct fd_set
{
}

internal struct timeval
{
}

internal struct WSAData
{
}

internal struct _WSAPROTOCOL_INFOA
{
}

internal struct _SECURITY_ATTRIBUTES
{
}

internal struct _LARGE_INTEGER
{
}

internal struct TrajBuffer
{
}

namespace std
{
  internal struct basic_string
  {
  }

  internal struct auto_ptr
  {
  }
}
