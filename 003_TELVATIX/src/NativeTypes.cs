// Native types that parts 002 and 003 name only in signatures (always behind a pointer, their
// fields never read): declared plainly. Compiled into both parts.
namespace CrtImplementationDetails
{
  internal struct Progress
  {
    internal enum State
    {
      Idle,
      Started,
      Completed
    }
  }

  internal struct LanguageSupport
  {
  }

  internal class ThisModule
  {
  }
}

internal enum __enative_startup_state
{
  __uninitialized,
  __initializing,
  __initialized
}

internal struct HWND__
{
}

internal struct HMENU__
{
}

internal struct HKEY__
{
}

internal struct HINSTANCE__
{
}

internal struct tagMENUITEMINFOA
{
}

internal struct _s__ThrowInfo
{
}

internal struct _RTL_CRITICAL_SECTION
{
}

internal struct _EXCEPTION_POINTERS
{
}

internal struct IBindStatusCallback
{
}

internal struct IUnknown
{
}

// The language-support block whose first word holds the message handle.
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
  // The C++ standard string the runtime imports take.
  internal struct basic_string
  {
  }

  // An owning pointer; its first word holds the pointer.
  internal struct auto_ptr
  {
  }
}
