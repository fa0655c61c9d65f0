/*
 * Module1 combines native interop declarations, module startup and shutdown plumbing, and the
 * controller logic that runs on top of them. The plumbing counts app domains, keeps a per-stage
 * error message in a GCHandle, guards a reference-counted lock and sets up encoded exit lists. The
 * controller logic reads and writes the unmanaged Engine and MainPlanner blocks at fixed byte
 * offsets. Each axis there has a 96-byte record, each output a 5-byte record and each input a
 * 16-byte record. The pi* entry points, MyUpdate and piUpdate take write_mutex around their
 * shared-state work, and ethBusy keeps the ETH* calls from overlapping. GetOut, GetInp,
 * OutStateCheck and InOutMonitor all rely on the same pin-to-register-and-mask tables, and CodeKi
 * turns a received packet back into plain bytes and checks its sum.
 */
using Microsoft.VisualC;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using CrtImplementationDetails;
using TELVATIX;

internal partial class Module1
{
  /// <summary>
  /// Works as a one-shot gate: the first DomainUnload swaps it from 0 to 1 with
  /// Interlocked.Exchange, so the app exit callback runs at most once until ResetExitCallbackDone
  /// puts it back to 0.
  /// </summary>
  [FixedAddressValueType]
  internal static int exitCallbackDone;

  [FixedAddressValueType]
  internal static Progress.State vtablesInitializedState;

  [FixedAddressValueType]
  internal static bool isDefaultDomainInitialized;

  [FixedAddressValueType]
  internal static Progress.State nativeInitializedState;

  /// <summary>
  /// DomainUnload does nothing while this is 0, so unload work is skipped for a module that never
  /// finished initializing; ResetModuleInitialized clears it.
  /// </summary>
  [FixedAddressValueType]
  internal static int moduleInitialized;

  [FixedAddressValueType]
  internal static Progress.State processInitializedState;

  [FixedAddressValueType]
  internal static Progress.State appDomainInitializedState;

  /// <summary>
  /// Capacity of the app-domain exit list in entries; _initatexit_app_domain sets it to 32 when it
  /// allocates the list.
  /// </summary>
  [FixedAddressValueType]
  internal static uint __exit_list_size_app_domain;

  /// <summary>
  /// Holds the begin pointer of the app-domain exit list in encoded form. Right after
  /// _initatexit_app_domain it equals the end pointer, which marks the list as empty.
  /// </summary>
  [FixedAddressValueType]
  internal static unsafe delegate*<void>* __onexitbegin_app_domain;

  [FixedAddressValueType]
  internal static unsafe delegate*<void>* __onexitend_app_domain;

  /// <summary>
  /// Raw GCHandle value for the lock object, or null when no lock exists; GetLockHandle turns a
  /// non-null value back into a handle.
  /// </summary>
  [FixedAddressValueType]
  internal static unsafe void* lockHandle;

  /// <summary>
  /// Counts AddLockReference calls not yet matched by RemoveLockReference; when it drops to 0 the
  /// lock is destroyed.
  /// </summary>
  [FixedAddressValueType]
  internal static int lockCount;

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void* _getFiberPtrId();

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "_amsg_exit", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void _amsg_exit(int p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void __security_init_cookie();

  [DllImport("kernel32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "Sleep", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void Sleep(uint p0);

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void ThrowModuleLoadException(string p0, Exception p1);

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void ThrowModuleLoadException(string p0);

  [DllImport("USBControllerUC400Ethernetv4_scr", CallingConvention = CallingConvention.Cdecl,
      SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void TerminateModule();

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void ThrowNestedModuleLoadException(Exception p0, Exception p1);

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void RegisterModuleUninitializer(EventHandler p0);

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "_cexit", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void _cexit();

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "terminate", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void terminate();

  /// <summary>
  /// With ThisCall the first pointer argument is the string object the member function acts on; the
  /// same holds for every msvcp70 string member declared with ThisCall below.
  /// </summary>
  [DllImport("msvcp70", CallingConvention = CallingConvention.ThisCall,
      SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void StringTidy(std.basic_string* p0);

  [DllImport("msvcp70", CallingConvention = CallingConvention.ThisCall,
      SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe SByte* StringCStr(std.basic_string* p0);

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "??2@YAPAXI@Z", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void* @new(uint p0);

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "??3@YAXPAX@Z", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void delete(void* p0);

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "??3@YAXPAX@Z", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void DeleteScalar(void* p0);

  /// <summary>
  /// The exit-list setup below stores its buffer address through _encode_pointer, so a reader of
  /// those fields must pass them through _decode_pointer before dereferencing them.
  /// </summary>
  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "_encode_pointer", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void* _encode_pointer(void* p0);

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "_decode_pointer", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void* _decode_pointer(void* p0);

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "_encoded_null", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void* _encoded_null();

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "__FrameUnwindFilter", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

  [DllImport("msvcp70", CallingConvention = CallingConvention.ThisCall,
      EntryPoint = "??1string@std@@QAE@XZ", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe std.basic_string* StringDestructor(std.basic_string* p0);

  [DllImport("msvcp70", CallingConvention = CallingConvention.ThisCall,
      EntryPoint = "??0string@std@@QAE@ABV01@@Z", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe std.basic_string* StringConstructor(std.basic_string* p0, std.basic_string* p1);

  [DllImport("msvcp70", CallingConvention = CallingConvention.ThisCall,
      EntryPoint = "??0string@std@@QAE@PBD@Z", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe std.basic_string* StringConstructor(std.basic_string* p0, SByte* p1);

  [DllImport("shell32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "ShellExecuteA", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe HINSTANCE__* ShellExecuteA(HWND__* p0, SByte* p1, SByte* p2, SByte* p3, SByte* p4, int p5);

  [DllImport("advapi32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "RegCloseKey", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int RegCloseKey(HKEY__* p0);

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "rename", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int rename(SByte* p0, SByte* p1);

  [DllImport("urlmon", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "URLDownloadToFileA", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int URLDownloadToFileA(IUnknown* p0, SByte* p1, SByte* p2, uint p3, IBindStatusCallback* p4);

  /// <summary>
  /// The three StringConcat overloads bind to different operator+ exports and differ only in which
  /// operand is a plain char pointer instead of a string object.
  /// </summary>
  [DllImport("msvcp70", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "??$?HDU?$char_traits@D@std@@V?$allocator@D@1@@std@@YA?AV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@0@PBDABV10@@Z", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe std.basic_string* StringConcat(std.basic_string* p0, std.basic_string* p1, std.basic_string* p2);

  [DllImport("msvcp70", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "??$?HDU?$char_traits@D@std@@V?$allocator@D@1@@std@@YA?AV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@0@ABV10@PBD@Z", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe std.basic_string* StringConcat(std.basic_string* p0, SByte* p1, std.basic_string* p2);

  [DllImport("msvcp70", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "??$?HDU?$char_traits@D@std@@V?$allocator@D@1@@std@@YA?AV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@0@ABV10@ABV10@@Z", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe std.basic_string* StringConcat(std.basic_string* p0, std.basic_string* p1, SByte* p2);

  [DllImport("advapi32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "RegQueryValueExA", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int RegQueryValueExA(HKEY__* p0, SByte* p1, uint* p2, uint* p3, byte* p4, uint* p5);

  [DllImport("advapi32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "RegOpenKeyExA", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int RegOpenKeyExA(HKEY__* p0, SByte* p1, uint p2, uint p3, HKEY__** p4);

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "wcstombs_s", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int wcstombs_s(uint* p0, SByte* p1, uint p2, char* p3, uint p4);

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "malloc", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void* malloc(uint p0);

  [DllImport("kernel32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "WideCharToMultiByte", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, SByte* p4, int p5, SByte* p6, int* p7);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void* OperatorNew(uint p0);

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "__CxxUnregisterExceptionObject", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "__CxxQueryExceptionSize", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern int __CxxQueryExceptionSize();

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "__CxxDetectRethrow", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int __CxxDetectRethrow(void* p0);

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "__CxxRegisterExceptionObject", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "__CxxExceptionFilter", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void MYProc(HWND__* p0, uint p1, uint p2, uint p3);

  [DllImport("USER32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "KillTimer", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int KillTimer(HWND__* p0, uint p1);

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "_strdup", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe SByte* _strdup(SByte* p0);

  /// <summary>
  /// Dividing a QueryPerformanceCounter difference by the QueryPerformanceFrequency value gives
  /// elapsed seconds; both calls write into the _LARGE_INTEGER they are given.
  /// </summary>
  [DllImport("kernel32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "QueryPerformanceFrequency", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int QueryPerformanceFrequency(_LARGE_INTEGER* p0);

  [DllImport("kernel32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "QueryPerformanceCounter", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int QueryPerformanceCounter(_LARGE_INTEGER* p0);

  /// <summary>
  /// The Winsock imports follow the usual order: WSAStartup must succeed before socket, bind,
  /// setsockopt, select, sendto or recvfrom are used, and WSACleanup ends that use.
  /// </summary>
  [DllImport("WSOCK32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "WSACleanup", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern int WSACleanup();

  [DllImport("WSOCK32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "WSASocketA", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe uint WSASocketA(int p0, int p1, int p2, _WSAPROTOCOL_INFOA* p3, uint p4, uint p5);

  [DllImport("WSOCK32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "WSAStartup", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int WSAStartup(ushort p0, WSAData* p1);

  [DllImport("WSOCK32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "select", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int select(int p0, fd_set* p1, fd_set* p2, fd_set* p3, timeval* p4);

  [DllImport("WSOCK32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "bind", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int bind(uint p0, sockaddr* p1, int p2);

  [DllImport("WSOCK32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "htonl", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern uint htonl(uint p0);

  [DllImport("WSOCK32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "setsockopt", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int setsockopt(uint p0, int p1, int p2, SByte* p3, int p4);

  [DllImport("WSOCK32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "htons", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern ushort htons(ushort p0);

  [DllImport("WSOCK32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "socket", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern uint socket(int p0, int p1, int p2);

  [DllImport("WSOCK32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "recvfrom", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int recvfrom(uint p0, SByte* p1, int p2, int p3, sockaddr* p4, int* p5);

  [DllImport("WSOCK32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "closesocket", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern int closesocket(uint p0);

  [DllImport("WSOCK32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "sendto", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int sendto(uint p0, SByte* p1, int p2, int p3, sockaddr* p4, int p5);

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "rand", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern int rand();

  [DllImport("kernel32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "GetTickCount", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern uint GetTickCount();

  [DllImport("kernel32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "ReleaseMutex", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int ReleaseMutex(void* p0);

  [DllImport("kernel32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "SetProcessPriorityBoost", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int SetProcessPriorityBoost(void* p0, int p1);

  [DllImport("kernel32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "SetThreadPriority", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int SetThreadPriority(void* p0, int p1);

  [DllImport("kernel32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "GetCurrentProcess", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void* GetCurrentProcess();

  [DllImport("kernel32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "SetPriorityClass", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int SetPriorityClass(void* p0, uint p1);

  [DllImport("kernel32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "CreateMutexA", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void* CreateMutexA(_SECURITY_ATTRIBUTES* p0, int p1, SByte* p2);

  [DllImport("USER32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "InsertMenuA", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int InsertMenuA(HMENU__* p0, uint p1, uint p2, uint p3, SByte* p4);

  [DllImport("USER32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "GetMenuItemInfoA", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int GetMenuItemInfoA(HMENU__* p0, uint p1, int p2, tagMENUITEMINFOA* p3);

  [DllImport("USER32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "GetMenuItemCount", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int GetMenuItemCount(HMENU__* p0);

  [DllImport("USER32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "GetMenu", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe HMENU__* GetMenu(HWND__* p0);

  [DllImport("kernel32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "GetModuleHandleA", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe HINSTANCE__* GetModuleHandleA(SByte* p0);

  /// <summary>
  /// The pi* methods and MyUpdate call this on write_mutex with uint.MaxValue, which waits with no
  /// timeout. Each such wait is paired with a ReleaseMutex on every path through the method.
  /// </summary>
  [DllImport("kernel32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "WaitForSingleObject", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe uint WaitForSingleObject(void* p0, uint p1);

  [DllImport("kernel32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "InterlockedDecrement", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int InterlockedDecrement(int* p0);

  [DllImport("kernel32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "InterlockedIncrement", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int InterlockedIncrement(int* p0);

  /// <summary>
  /// FindResourceA, LoadResource, LockResource and SizeofResource are used in that order to get a
  /// pointer to an embedded resource and its length in bytes.
  /// </summary>
  [DllImport("KERNEL32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "FindResourceA", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe HRSRC__* FindResourceA(HINSTANCE__* p0, SByte* p1, SByte* p2);

  [DllImport("KERNEL32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "SizeofResource", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe uint SizeofResource(HINSTANCE__* p0, HRSRC__* p1);

  [DllImport("KERNEL32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "LockResource", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void* LockResource(void* p0);

  [DllImport("KERNEL32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "LoadResource", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void* LoadResource(HINSTANCE__* p0, HRSRC__* p1);

  [DllImport("KERNEL32", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "DeleteCriticalSection", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "memmove_s", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int memmove_s(void* p0, uint p1, void* p2, uint p3);

  [DllImport("msvcrt", CallingConvention = CallingConvention.StdCall,
      EntryPoint = "_CxxThrowException", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "memcpy_s", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int memcpy_s(void* p0, uint p1, void* p2, uint p3);

  [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl,
      EntryPoint = "free", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void free(void* p0);

  /// <summary>
  /// Returns true when no DllMain reason has been recorded (uint.MaxValue) or when a vcclrit reason
  /// has been recorded. Otherwise it returns false only if the DllMain reason is 0 or 1; for
  /// example, reason 2 gives true.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool CanInitializeNative()
  {
    if (__native_dllmain_reason == uint.MaxValue)
      return true;
    if (__native_vcclrit_reason != uint.MaxValue)
      return true;
    return __native_dllmain_reason != 1U && __native_dllmain_reason != 0U;
  }

  /// <summary>
  /// Ignores cookie and always returns 0. The GC.KeepAlive call only keeps its boxed argument
  /// reachable up to this point.
  /// </summary>
  internal static unsafe int KeepAliveCallback(void* cookie)
  {
    GC.KeepAlive(int.MaxValue);
    return 0;
  }

  /// <summary>
  /// True when managed initializers exist and have not run. It is also true when native
  /// initializers exist, have not run and native startup is still at __uninitialized; a native
  /// startup already in progress makes that second case false.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool NeedsInitialization()
  {
    return (HasManagedInitializers() && !managedInitialized) || (HasNativeInitializers() && !nativeInitialized && __native_startup_state == __enative_startup_state.__uninitialized);
  }

  /// <summary>
  /// Each Reset* helper puts one startup flag back to its idle value, so later checks of that flag
  /// treat the stage as not started.
  /// </summary>
  internal static void ResetModuleInitialized() => moduleInitialized = 0;

  internal static void ResetExitCallbackDone() => exitCallbackDone = 0;

  internal static void ResetDefaultDomainInitialized() => isDefaultDomainInitialized = false;

  internal static void ResetProcessInitializedState() => processInitializedState = Progress.State.Idle;

  internal static void ResetNativeInitializedState() => nativeInitializedState = Progress.State.Idle;

  internal static void ResetAppDomainInitializedState() => appDomainInitializedState = Progress.State.Idle;

  internal static void ResetVtablesInitializedState() => vtablesInitializedState = Progress.State.Idle;

  /// <summary>
  /// The stage message is stored before the core call, so if InitializeDefaultDomainCore throws,
  /// the catch in Initialize reports this text.
  /// </summary>
  internal static unsafe void InitializeDefaultAppDomain(LanguageSupport* languageSupport)
  {
    SetHandleMessage((MarshalManagedToNative*)languageSupport, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
    InitializeDefaultDomainCore();
  }

  /// <summary>
  /// DomainUnload becomes the uninitializer for this module, after the handle message has been set
  /// so that a failed registration is reported under this stage.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe void RegisterUnloadEvents(LanguageSupport* languageSupport)
  {
    SetHandleMessage((MarshalManagedToNative*)languageSupport, "The C++ module failed to load during registration for the unload events.\n");
    RegisterModuleUninitializer(new EventHandler(DomainUnload));
  }

  internal static void CallAppExitCallback() => _app_exit_callback();

  /// <summary>
  /// Runs the exit callback and then clears managedInitialized. Only when native startup happened
  /// does it call _cexit and reset the native startup state, and nativeInitialized is cleared in
  /// either case. It always returns 0.
  /// </summary>
  internal static unsafe int NativeExitCallback(void* cookie)
  {
    _exit_callback();
    managedInitialized = false;
    if (nativeStarted)
    {
      _cexit();
      __native_startup_state = __enative_startup_state.__uninitialized;
      nativeStarted = false;
    }
    nativeInitialized = false;
    return 0;
  }

  /// <summary>
  /// Does its work at most once per module load: it needs moduleInitialized set and wins the
  /// exit-callback gate. The domain count is decremented before the exit callback runs, but
  /// CleanupLastAppDomain runs after it, and only when this was the last counted domain.
  /// </summary>
  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  [PrePrepareMethod]
  internal static void DomainUnload(object source, EventArgs arguments)
  {
    if (moduleInitialized != 0 && Interlocked.Exchange(ref exitCallbackDone, 1) == 0)
    {
      bool lastDomain = Interlocked.Decrement(ref appDomainCount) == 0;
      _app_exit_callback();
      if (lastDomain)
        CleanupLastAppDomain();
    }
  }

  /// <summary>
  /// Undoes the domain count taken in Initialize and runs the exit callbacks; the last domain also
  /// gets CleanupLastAppDomain. A failure during this cleanup is raised together with
  /// innerException, the error that caused the cleanup, so neither error is lost.
  /// </summary>
  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  [DebuggerStepThrough]
  internal static unsafe void Cleanup(LanguageSupport* languageSupport, Exception innerException)
  {
    try
    {
      bool lastDomain = Interlocked.Decrement(ref appDomainCount) == 0;
      CallAppExitCallback();
      if (lastDomain)
        CleanupLastAppDomain();
    }
    catch (Exception exception)
    {
      ThrowNestedModuleLoadException(innerException, exception);
    }
    catch
    {
      ThrowNestedModuleLoadException(innerException, null);
    }
  }

  /// <summary>
  /// Counts this domain, records the generic failure text and runs InitializeModule. On any
  /// exception it cleans up only if the count was taken, then raises a module load error. That
  /// error carries whatever message the most recent SetHandleMessage stored, so its text names the
  /// last stage that was reached.
  /// </summary>
  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  [DebuggerStepThrough]
  internal static unsafe void Initialize(LanguageSupport* languageSupport)
  {
    bool counted = false;
    RuntimeHelpers.PrepareConstrainedRegions();
    try
    {
      SetHandleMessage((MarshalManagedToNative*)languageSupport, "The C++ module failed to load.\n");
      // The increment sits in the finally block of an empty try inside a constrained region, so a
      // thread abort cannot land between the increment and setting counted. Without this, Cleanup
      // could decrement a count that was never raised, or skip one that was.
      RuntimeHelpers.PrepareConstrainedRegions();
      try
      {
      }
      finally
      {
        Interlocked.Increment(ref appDomainCount);
        counted = true;
      }
      InitializeModule(languageSupport);
    }
    catch (Exception exception)
    {
      if (counted)
        Cleanup(languageSupport, exception);
      ThrowModuleLoadException(GetHandleMessage((MarshalManagedToNative*)languageSupport), exception);
    }
    catch
    {
      if (counted)
        Cleanup(languageSupport, null);
      ThrowModuleLoadException(GetHandleMessage((MarshalManagedToNative*)languageSupport), null);
    }
  }

  /// <summary>
  /// Gives the LanguageSupport object its GCHandle. This must happen before any SetHandleMessage or
  /// GetHandleMessage call on it, and DestructLanguageSupport frees the handle again.
  /// </summary>
  internal static unsafe LanguageSupport* ConstructLanguageSupport(LanguageSupport* languageSupport)
  {
    AllocateHandle((MarshalManagedToNative*)languageSupport);
    return languageSupport;
  }

  internal static unsafe void DestructLanguageSupport(LanguageSupport* languageSupport) => FreeHandle((MarshalManagedToNative*)languageSupport);

  /// <summary>
  /// Allocates a normal GCHandle with no target and writes its value as an int into the first 4
  /// bytes of root. SetHandleMessage and GetHandleMessage later read that slot back.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe MarshalManagedToNative* AllocateHandle(MarshalManagedToNative* root)
  {
    IntPtr handle = (IntPtr)GCHandle.Alloc(null);
    *(int*)root = (int)handle;
    return root;
  }

  [DebuggerStepThrough]
  internal static unsafe void FreeHandle(MarshalManagedToNative* root)
  {
    IntPtr pointer = new IntPtr(*(int*)root);
    GCHandle handle = (GCHandle)pointer;
    handle.Free();
    *(int*)root = 0;
  }

  /// <summary>
  /// Replaces the handle's target with message, so a later GetHandleMessage returns only the most
  /// recent text.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe MarshalManagedToNative* SetHandleMessage(MarshalManagedToNative* root, string message)
  {
    IntPtr pointer = new IntPtr(*(int*)root);
    GCHandle handle = (GCHandle)pointer;
    handle.Target = message;
    return root;
  }

  /// <summary>
  /// Returns null when no message has been set since AllocateHandle, because the handle starts with
  /// a null target.
  /// </summary>
  internal static unsafe string GetHandleMessage(MarshalManagedToNative* root)
  {
    IntPtr pointer = new IntPtr(*(int*)root);
    GCHandle handle = (GCHandle)pointer;
    return (string)handle.Target;
  }

  /// <summary>
  /// Returns the lock's GCHandle boxed as a ValueType, or null when lockHandle is null.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe ValueType GetLockHandle()
  {
    if (lockHandle != null)
    {
      IntPtr pointer = new IntPtr(lockHandle);
      return GCHandle.FromIntPtr(pointer);
    }
    return null;
  }

  [DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsLockInitialized()
  {
    return GetLock() != null;
  }

  /// <summary>
  /// The first reference, or any call made after the lock was destroyed, creates a fresh lock
  /// object and resets the count to 0 before adding one. Two calls on a new module therefore leave
  /// lockCount at 2.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe void AddLockReference()
  {
    if (!IsLockInitialized())
    {
      lockHandle = null;
      SetLock(new object());
      lockCount = 0;
    }
    lockCount = lockCount + 1;
  }

  /// <summary>
  /// Returns false without blocking when there is no lock, so callers must check the result before
  /// calling ExitLock.
  /// </summary>
  [DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool EnterLock()
  {
    bool entered = false;
    if (IsLockInitialized())
    {
      Monitor.Enter(GetLock());
      entered = true;
    }
    return entered;
  }

  [DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool ExitLock()
  {
    bool exited = false;
    if (IsLockInitialized())
    {
      Monitor.Exit(GetLock());
      exited = true;
    }
    return exited;
  }

  [DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool InitializeLock()
  {
    AddLockReference();
    return IsLockInitialized();
  }

  /// <summary>
  /// Destroys the lock when the count reaches exactly 0; a decrement from 0 goes to -1 and does not
  /// destroy it.
  /// </summary>
  [DebuggerStepThrough]
  internal static void RemoveLockReference()
  {
    lockCount = lockCount - 1;
    if (lockCount == 0)
      DestroyLock();
  }

  /// <summary>
  /// Returns 1 after setting up the process exit list, or 0 when the lock could not be initialized,
  /// in which case the list fields are left as they were.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe int _initatexit_m()
  {
    int result = 0;
    if (InitializeLock())
    {
      // The list holds 32 function pointers. The pointer is stored encoded and starts out with
      // begin equal to end, meaning the list is empty.
      IntPtr memory = Marshal.AllocHGlobal(32 * IntPtr.Size);
      onExitBegin = (delegate*<void>*)_encode_pointer(memory.ToPointer());
      onExitEnd = onExitBegin;
      exitListSize = 32U;
      result = 1;
    }
    return result;
  }

  /// <summary>
  /// Sets up the app-domain exit list in 128 bytes of unmanaged memory with capacity 32. Unlike
  /// _initatexit_m it returns 1 even when InitializeLock fails, and then it leaves the list fields
  /// unchanged.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe int _initatexit_app_domain()
  {
    if (InitializeLock())
    {
      IntPtr memory = Marshal.AllocHGlobal(128);
      __onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(memory.ToPointer());
      __onexitend_app_domain = __onexitbegin_app_domain;
      __exit_list_size_app_domain = 32;
    }
    return 1;
  }

  [DebuggerStepThrough]
  internal static ModuleHandle GetThisModuleHandle() => typeof(ThisModule).Module.ModuleHandle;

  /// <summary>
  /// Treats the pointer value as a metadata method token and resolves it in this module. It then
  /// returns the method's native entry point, so the result can be called where a function pointer
  /// is expected.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
  {
    ModuleHandle moduleHandle = GetThisModuleHandle();
    RuntimeMethodHandle methodHandle = moduleHandle.ResolveMethodHandle((int)methodToken);
    IntPtr functionPointer = methodHandle.GetFunctionPointer();
    return (delegate*<void*>)functionPointer.ToPointer();
  }

  /// <summary>
  /// Reads the owned address from the first 4 bytes of the auto_ptr and deletes it only when it is
  /// non-zero; the auto_ptr slot itself is not cleared.
  /// </summary>
  internal static unsafe void DeleteOwnedPointer(std.auto_ptr* pointer)
  {
    uint address = (uint)(*(int*)pointer);
    if (address != 0U)
      delete((void*)address);
  }

  /// <summary>
  /// Adds ExitHandler to the managed exit list that _initatexit_m prepares, so that list must exist
  /// first.
  /// </summary>
  internal static unsafe void RegisterExitHandler() => _atexit_m(&ExitHandler);

  /// <summary>
  /// Does nothing unless ETHconnect, FWcheck and UC100enable are all set. Under write_mutex it may
  /// send the status, then records the buffer fill as Zbuff - 1 and sends up to seven blocks.
  /// </summary>
  internal static unsafe void MyUpdate()
  {
    if (ETHconnect && FWcheck && UC100enable)
    {
      WaitForSingleObject(write_mutex, uint.MaxValue);
      // While Indulas or Probe is set, or the MainPlanner byte at 2384624 is non-zero, the status
      // is not sent on this tick, but the blocks below still are; piProbe sets Probe.
      if (!Indulas && !Probe && *(byte*)((nint)MainPlanner + 2384624) == 0)
        ETHout(ETHStatus);
      // InOutMonitor shows ZbuffT as a fill percentage, so this is the value it reads until the
      // next update.
      ZbuffT = Zbuff - 1;
      SendBlock();
      SendBlock();
      SendBlock();
      SendBlock();
      SendBlock();
      SendBlock();
      SendBlock();
      ReleaseMutex(write_mutex);
    }
  }

  /// <summary>
  /// Runs MegszRutin under write_mutex so it cannot interleave with MyUpdate or the other pi*
  /// methods that change the same state.
  /// </summary>
  internal static unsafe void piUpdate()
  {
    WaitForSingleObject(write_mutex, uint.MaxValue);
    MegszRutin();
    ReleaseMutex(write_mutex);
  }

  /// <summary>
  /// Scales time by 1000 when the MainPlanner byte at 1171517 is zero, then subtracts 200 and
  /// clamps at 0. For example, 1.5 becomes 1500 and then 1300, while 0.1 becomes 100 and then 0.
  /// The result is stored in DwellTime and in Engine+166476, and the start tick is recorded.
  /// </summary>
  internal static unsafe void piDoDwell(double time)
  {
    if (*(byte*)((nint)MainPlanner + 1171517) == 0)
      time *= 1000.0;
    DwellTime = (int)time - 200;
    if (DwellTime < 0)
      DwellTime = 0;
    DwellStartTime = (int)GetTickCount();
    *(int*)((nint)Engine + 166476) = DwellTime;
  }

  /// <summary>
  /// Sets both ParamLoad and Stop; the code that acts on these flags runs later.
  /// </summary>
  internal static void piReset() => ParamLoad = Stop = true;

  internal static void piJogOn(short axis, short dir, double speed) => JogOnAxis(axis, dir, speed);

  /// <summary>
  /// Clears the jog flag of the given axis in its 96-byte record at offset 163956, then checks all
  /// six axes' flags, at 163956 plus 96 per axis.
  /// </summary>
  internal static unsafe void piJogOff(short axis)
  {
    injog = false;
    *(sbyte*)((nint)Engine + axis * 96 + 163956) = 0;
    if (*(byte*)((nint)Engine + 163956) != 0)
      injog = true;
    if (*(byte*)((nint)Engine + 164052) != 0)
      injog = true;
    if (*(byte*)((nint)Engine + 164148) != 0)
      injog = true;
    if (*(byte*)((nint)Engine + 164244) != 0)
      injog = true;
    if (*(byte*)((nint)Engine + 164340) != 0)
      injog = true;
    // This else belongs only to the last check, so Engine+163910 is set to 1 just when axis 5's
    // flag is clear and none of axes 0 to 4 set injog, meaning no axis is still jogging.
    if (*(byte*)((nint)Engine + 164436) != 0)
      injog = true;
    else if (!injog)
      *(sbyte*)((nint)Engine + 163910) = 1;
    JogOffAxis(axis);
  }

  /// <summary>
  /// flags is a bit set over the six axes: bit 0 is X, bit 1 is Y and so on up to bit 5 for C. For
  /// each requested axis, a set override byte at 166633+i means the stored value at 167096+4i is
  /// copied into the axis position; otherwise the current position is just read. For example, flags
  /// 5 refreshes X and Z only.
  /// </summary>
  internal static unsafe void piPurge(short flags)
  {
    WaitForSingleObject(write_mutex, uint.MaxValue);
    if ((flags & 1) != 0)
    {
      if (*(byte*)((nint)Engine + 166633) != 0)
      {
        int num = *(int*)((nint)Engine + 167096);
        *(int*)((nint)Engine + 163920) = num;
        Xp16 = num;
      }
      else
        Xp16 = *(int*)((nint)Engine + 163920);
    }
    if ((flags & 2) != 0)
    {
      if (*(byte*)((nint)Engine + 166634) != 0)
      {
        int num = *(int*)((nint)Engine + 167100);
        *(int*)((nint)Engine + 164016) = num;
        Yp16 = num;
      }
      else
        Yp16 = *(int*)((nint)Engine + 164016);
    }
    if ((flags & 4) != 0)
    {
      if (*(byte*)((nint)Engine + 166635) != 0)
      {
        int num = *(int*)((nint)Engine + 167104);
        *(int*)((nint)Engine + 164112) = num;
        Zp16 = num;
      }
      else
        Zp16 = *(int*)((nint)Engine + 164112);
    }
    if ((flags & 8) != 0)
    {
      if (*(byte*)((nint)Engine + 166636) != 0)
      {
        int num = *(int*)((nint)Engine + 167108);
        *(int*)((nint)Engine + 164208) = num;
        Ap16 = num;
      }
      else
        Ap16 = *(int*)((nint)Engine + 164208);
    }
    if ((flags & 16) != 0)
    {
      if (*(byte*)((nint)Engine + 166637) != 0)
      {
        int num = *(int*)((nint)Engine + 167112);
        *(int*)((nint)Engine + 164304) = num;
        Bp16 = num;
      }
      else
        Bp16 = *(int*)((nint)Engine + 164304);
    }
    if ((flags & 32) != 0)
    {
      if (*(byte*)((nint)Engine + 166638) != 0)
      {
        int num = *(int*)((nint)Engine + 167116);
        *(int*)((nint)Engine + 164400) = num;
        Cp16 = num;
      }
      else
        Cp16 = *(int*)((nint)Engine + 164400);
    }
    // CoordLoad recomputes every axis offset from the updated positions and sends them itself
    // unless ethBusy is set. The limit load below then runs under the same busy guard.
    CoordLoad();
    if (!ethBusy)
    {
      ethBusy = true;
      ETHSzLimitLoad();
      ethBusy = false;
    }
    ReleaseMutex(write_mutex);
  }

  /// <summary>
  /// Only raises the flag; MyUpdate reads it and holds back status output while it is set.
  /// </summary>
  internal static void piProbe()
  {
    Probe = true;
  }

  /// <summary>
  /// Homing starts only when the two Engine ints at 163840 and 163844 are equal and the bytes at
  /// 163908 and 167278 are both zero. Otherwise the call does nothing.
  /// </summary>
  internal static unsafe void piHome(short axis)
  {
    if (*(int*)((nint)Engine + 163844) == *(int*)((nint)Engine + 163840) && *(byte*)((nint)Engine + 163908) == 0 && *(byte*)((nint)Engine + 167278) == 0)
    {
      int index1 = axis * 96;
      TrajBuffer* trajBufferPtr1 = (TrajBuffer*)((nint)Engine + index1);
      // When the axis record's byte at 164009 is set, the axis is not homed itself. It takes the
      // done flag of the axis whose index is stored at 164012, and its own home-active byte at
      // 163964 is cleared.
      if (*(byte*)((nint)trajBufferPtr1 + 164009) != 0)
      {
        int index2 = *(int*)((nint)trajBufferPtr1 + 164012);
        if (*(byte*)((nint)Engine + index2 + 166553) != 0)
          *(sbyte*)((nint)Engine + axis + 166553) = 1;
        *(sbyte*)((nint)trajBufferPtr1 + 163964) = 0;
      }
      else
      {
        HomeAxis = (uint)axis;
        WaitForSingleObject(write_mutex, uint.MaxValue);
        // When the MainPlanner byte at 2745206 is set, axis is read as a bit set instead of an
        // index. Each set bit i marks axis i done and loads its position from 167096+4i; for
        // example, axis 5 (binary 101) handles axes 0 and 2.
        if (*(byte*)((nint)MainPlanner + 2745206) != 0)
        {
          for (int index3 = 0; index3 < 6; ++index3)
          {
            if ((axis >> index3 & 1) != 0)
            {
              *(sbyte*)((nint)Engine + index3 + 166553) = 1;
              *(int*)((nint)Engine + index3 * 96 + 163920) = *(int*)((nint)Engine + index3 * 4 + 167096);
            }
          }
        }
        else
        {
          // HomeSpeed is the axis int at 801584+4*axis times the axis double at 586952+8*axis,
          // divided by 100. For example, 2000 and 50.0 give 1000.
          HomeSpeed = *(int*)((nint)MainPlanner + axis * 4 + 801584) * *(double*)((nint)MainPlanner + axis * 8 + 586952) / 100.0;
          if (!ethBusy)
          {
            ethBusy = true;
            ETHHomeOn();
            ethBusy = false;
          }
          *(sbyte*)((nint)MainPlanner + 2384336) = 0;
          *(sbyte*)((nint)Engine + 166784) = 1;
          HomeRun = true;
          *(sbyte*)((nint)Engine + index1 + 163964) = 1;
          *(sbyte*)((nint)Engine + axis + 166553) = 0;
          // Axes 3, 4 and 5 have their own record flags at 164297, 164393 and 164489 plus an index
          // at 164012+96i. When that flag is set and the index equals HomeAxis, the axis's done
          // flag at 166553+i is also cleared so it homes along with this one.
          if (*(byte*)((nint)Engine + 164297) != 0 && *(int*)((nint)Engine + 164300) == (int)HomeAxis)
            *(sbyte*)((nint)Engine + 166556) = 0;
          if (*(byte*)((nint)Engine + 164393) != 0 && *(int*)((nint)Engine + 164396) == (int)HomeAxis)
            *(sbyte*)((nint)Engine + 166557) = 0;
          if (*(byte*)((nint)Engine + 164489) != 0 && *(int*)((nint)Engine + 164492) == (int)HomeAxis)
            *(sbyte*)((nint)Engine + 166558) = 0;
        }
        ReleaseMutex(write_mutex);
      }
    }
  }

  /// <summary>
  /// The five arrays are parallel: a pin's position in OutputPins picks its register number and bit
  /// mask for port 1 or port 2. For example, pin 14 is at slot 9, which gives register 2 with mask
  /// 32 on port 1 and register 3 with mask 16384 on port 2.
  /// </summary>
  private static readonly int[] OutputPins = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 14, 16, 17 };
  private static readonly int[] Port1OutRegisters = { 2, 2, 2, 1, 2, 3, 1, 2, 2, 2, 2, 2 };
  private static readonly int[] Port1OutMasks = { 16, 8, 2, 2, 1024, 1, 1024, 256, 512, 32, 4, 1 };
  private static readonly int[] Port2OutRegisters = { 3, 1, 1, 3, 1, 3, 3, 1, 3, 3, 3, 1 };
  private static readonly int[] Port2OutMasks = { 32768, 16384, 16, 32, 32768, 16, 2, 4, 512, 16384, 1024, 8 };

  /// <summary>
  /// Returns false with register and mask set to 0 when the pin is not one of the twelve output
  /// pins or the port is not 1 or 2. Callers skip such outputs.
  /// </summary>
  private static bool FindOutputBit(int port, int pin, out int register, out int mask)
  {
    register = 0;
    mask = 0;
    int slot = Array.IndexOf(OutputPins, pin);
    if (slot < 0)
      return false;
    if (port == 1)
    {
      register = Port1OutRegisters[slot];
      mask = Port1OutMasks[slot];
      return true;
    }
    if (port == 2)
    {
      register = Port2OutRegisters[slot];
      mask = Port2OutMasks[slot];
      return true;
    }
    return false;
  }

  /// <summary>
  /// Starts the three output words with all 16 bits set and clears one bit for each of the 30
  /// output records that ends up in the clear state. An output that is not enabled, or has an
  /// unknown pin or port, leaves its bit set.
  /// </summary>
  internal static unsafe void GetOut()
  {
    OUT1 = 65535;
    OUT2 = 65535;
    OUT3 = 65535;
    for (int index1 = 0; index1 < 30; ++index1)
    {
      // (index1 + 33088) * 5 equals index1 * 5 + 165440, so this is the enable byte of the same
      // 5-byte record whose pin, port, invert and state bytes are read through output below.
      if (*(byte*)((nint)Engine + (index1 + 33088) * 5) == 0)
        continue;
      TrajBuffer* output = (TrajBuffer*)((nint)Engine + index1 * 5);
      int register;
      int mask;
      if (!FindOutputBit(*(sbyte*)((nint)output + 165442), *(sbyte*)((nint)output + 165441), out register, out mask))
        continue;
      bool inverted = *(byte*)((nint)output + 165443) != 0;
      bool clear;
      // A record whose state byte is on while Engine+166367 is zero clears its bit unless it is
      // inverted. In every other case only an inverted output clears its bit. For example, an
      // active non-inverted output on port 1 pin 2 clears mask 8 in OUT2.
      if (*(byte*)((nint)output + 165444) != 0 && *(byte*)((nint)Engine + 166367) == 0)
        clear = !inverted;
      else
        clear = inverted;
      if (!clear)
        continue;
      if (register == 1)
        OUT1 &= (ushort)~mask;
      else if (register == 2)
        OUT2 &= (ushort)~mask;
      else
        OUT3 &= (ushort)~mask;
    }
  }

  /// <summary>
  /// Walks 52 input records of 16 bytes, starting with the pin byte at Engine+164593. For each
  /// enabled record it passes the matching bit of INPA or INPB to SetInp, using the record's index.
  /// </summary>
  internal static unsafe void GetInp()
  {
    int index = 0;
    TrajBuffer* trajBufferPtr = (TrajBuffer*)((nint)Engine + 164593);
    do
    {
      // trajBufferPtr + 1 - 2 is the byte just before the pin, which is the record's enable flag;
      // the byte after the pin is the port number.
      if (*(byte*)((nint)trajBufferPtr + 1 - 2) != 0 && *(sbyte*)((nint)trajBufferPtr + 1) == 1)
      {
        sbyte pin = *(sbyte*)trajBufferPtr;
        if (pin < 16 && pin > 0)
        {
          switch (pin)
          {
            case 10:
              SetInp(index, INPB & 16384);
              break;
            case 11:
              SetInp(index, INPB & 4096);
              break;
            case 12:
              SetInp(index, INPB & 1);
              break;
            case 13:
              SetInp(index, INPA & 1);
              break;
            case 15:
              SetInp(index, INPA & 4096);
              break;
          }
        }
      }
      // Port 2 maps the same five pins (10, 11, 12, 13 and 15) to other bits. A pin outside those
      // five matches no case, and SetInp is not called for it.
      if (*(byte*)((nint)trajBufferPtr + 1 - 2) != 0 && *(sbyte*)((nint)trajBufferPtr + 1) == 2)
      {
        switch (*(sbyte*)trajBufferPtr)
        {
          case 10:
            SetInp(index, INPA & 256);
            break;
          case 11:
            SetInp(index, INPA & 16);
            break;
          case 12:
            SetInp(index, INPA & 4);
            break;
          case 13:
            SetInp(index, INPB & 8192);
            break;
          case 15:
            SetInp(index, INPA & 32);
            break;
        }
      }
      ++index;
      trajBufferPtr = (TrajBuffer*)((nint)trajBufferPtr + 16);
    }
    while (index < 52);
  }

  /// <summary>
  /// Assigns only when the color differs, so a control that already shows the right color is not
  /// touched on every refresh.
  /// </summary>
  private static void SetBackColor(Control control, Color color)
  {
    if (control.BackColor != color)
      control.BackColor = color;
  }

  /// <summary>
  /// Refreshes the I/O dialog from the current state. It returns at once when the dialog does not
  /// exist or is hidden, so it is cheap to call on a timer.
  /// </summary>
  internal static unsafe void InOutMonitor()
  {
    XYZDemoDialog dialog = MG.xyzDemoDialog;
    if (dialog == null || !dialog.Visible)
      return;
    // While disconnected, the groups are hidden and inputs disabled. The connected branch does not
    // re-enable checkBox1 or checkBox2; the editable loop below sets them.
    if (!ETHconnect)
    {
      dialog.label38.Visible = true;
      dialog.groupBox1.Visible = false;
      dialog.groupBox2.Visible = false;
      dialog.groupBox3.Visible = false;
      dialog.groupBox4.Visible = false;
      dialog.comboBox1.Enabled = false;
      dialog.comboBox6.Enabled = false;
      dialog.textBox1.Enabled = false;
      dialog.checkBox1.Enabled = false;
      dialog.checkBox2.Enabled = false;
    }
    else
    {
      dialog.label38.Visible = false;
      dialog.groupBox1.Visible = true;
      dialog.groupBox2.Visible = true;
      dialog.groupBox3.Visible = true;
      dialog.groupBox4.Visible = true;
      dialog.comboBox1.Enabled = true;
      dialog.comboBox6.Enabled = true;
      dialog.textBox1.Enabled = true;
    }
    // One MainPlanner byte decides whether the index prescaler text box, its label and checkBox1
    // are shown at all.
    bool indexVisible = *(byte*)((nint)MainPlanner + 1170852) != 0;
    dialog.textBox1.Visible = indexVisible;
    dialog.label32.Visible = indexVisible;
    dialog.checkBox1.Visible = indexVisible;

    // Output boxes follow the same pin order and bit masks as FindOutputBit: pictureBox1 to
    // pictureBox17 are port 1 pins, and pictureBox44 down to pictureBox28 are port 2 pins. A clear
    // bit shows red, matching the way GetOut clears the bit of an active output.
    SetBackColor(dialog.pictureBox1, (OutS2 & 16) != 0 ? Color.LightGray : Color.Red);
    SetBackColor(dialog.pictureBox2, (OutS2 & 8) != 0 ? Color.LightGray : Color.Red);
    SetBackColor(dialog.pictureBox3, (OutS2 & 2) != 0 ? Color.LightGray : Color.Red);
    SetBackColor(dialog.pictureBox4, (OutS1 & 2) != 0 ? Color.LightGray : Color.Red);
    SetBackColor(dialog.pictureBox5, (OutS2 & 1024) != 0 ? Color.LightGray : Color.Red);
    SetBackColor(dialog.pictureBox6, (OutS3 & 1) != 0 ? Color.LightGray : Color.Red);
    SetBackColor(dialog.pictureBox7, (OutS1 & 1024) != 0 ? Color.LightGray : Color.Red);
    SetBackColor(dialog.pictureBox8, (OutS2 & 256) != 0 ? Color.LightGray : Color.Red);
    SetBackColor(dialog.pictureBox9, (OutS2 & 512) != 0 ? Color.LightGray : Color.Red);
    SetBackColor(dialog.pictureBox14, (OutS2 & 32) != 0 ? Color.LightGray : Color.Red);
    SetBackColor(dialog.pictureBox16, (OutS2 & 4) != 0 ? Color.LightGray : Color.Red);
    SetBackColor(dialog.pictureBox17, (OutS2 & 1) != 0 ? Color.LightGray : Color.Red);
    SetBackColor(dialog.pictureBox44, (OutS3 & 32768) != 0 ? Color.LightGray : Color.Red);
    SetBackColor(dialog.pictureBox43, (OutS1 & 16384) != 0 ? Color.LightGray : Color.Red);
    SetBackColor(dialog.pictureBox42, (OutS1 & 16) != 0 ? Color.LightGray : Color.Red);
    SetBackColor(dialog.pictureBox41, (OutS3 & 32) != 0 ? Color.LightGray : Color.Red);
    SetBackColor(dialog.pictureBox40, (OutS1 & 32768) != 0 ? Color.LightGray : Color.Red);
    SetBackColor(dialog.pictureBox39, (OutS3 & 16) != 0 ? Color.LightGray : Color.Red);
    SetBackColor(dialog.pictureBox38, (OutS3 & 2) != 0 ? Color.LightGray : Color.Red);
    SetBackColor(dialog.pictureBox37, (OutS1 & 4) != 0 ? Color.LightGray : Color.Red);
    SetBackColor(dialog.pictureBox36, (OutS3 & 512) != 0 ? Color.LightGray : Color.Red);
    SetBackColor(dialog.pictureBox31, (OutS3 & 16384) != 0 ? Color.LightGray : Color.Red);
    SetBackColor(dialog.pictureBox29, (OutS3 & 1024) != 0 ? Color.LightGray : Color.Red);
    SetBackColor(dialog.pictureBox28, (OutS1 & 8) != 0 ? Color.LightGray : Color.Red);

    // Input boxes use the same bits as GetInp: pictureBox10 to pictureBox15 are port 1 pins 10 to
    // 15, and pictureBox35 down to pictureBox30 are port 2. A set bit shows yellow.
    SetBackColor(dialog.pictureBox10, (INPB & 16384) != 0 ? Color.Yellow : Color.LightGray);
    SetBackColor(dialog.pictureBox11, (INPB & 4096) != 0 ? Color.Yellow : Color.LightGray);
    SetBackColor(dialog.pictureBox12, (INPB & 1) != 0 ? Color.Yellow : Color.LightGray);
    SetBackColor(dialog.pictureBox13, (INPA & 1) != 0 ? Color.Yellow : Color.LightGray);
    SetBackColor(dialog.pictureBox15, (INPA & 4096) != 0 ? Color.Yellow : Color.LightGray);
    SetBackColor(dialog.pictureBox35, (INPA & 256) != 0 ? Color.Yellow : Color.LightGray);
    SetBackColor(dialog.pictureBox34, (INPA & 16) != 0 ? Color.Yellow : Color.LightGray);
    SetBackColor(dialog.pictureBox33, (INPA & 4) != 0 ? Color.Yellow : Color.LightGray);
    SetBackColor(dialog.pictureBox32, (INPB & 8192) != 0 ? Color.Yellow : Color.LightGray);
    SetBackColor(dialog.pictureBox30, (INPA & 32) != 0 ? Color.Yellow : Color.LightGray);

    // Only one of the two boxes can be red. pictureBox18 is red while idle with no dwell value at
    // 166476, and pictureBox19 is red while HRUN is set but the Engine flag at 166367 is clear.
    if (!HRUN && *(byte*)((nint)Engine + 166367) == 0)
    {
      SetBackColor(dialog.pictureBox18, *(int*)((nint)Engine + 166476) == 0 ? Color.Red : Color.LightGray);
      SetBackColor(dialog.pictureBox19, Color.LightGray);
    }
    else
    {
      SetBackColor(dialog.pictureBox19, *(byte*)((nint)Engine + 166367) != 0 ? Color.LightGray : Color.Red);
      SetBackColor(dialog.pictureBox18, Color.LightGray);
    }

    // The settings controls can be edited only while the controller is connected, nothing is
    // running and the value at 166476 is zero.
    bool editable = ETHconnect && !HRUN && *(int*)((nint)Engine + 166476) == 0;
    Control[] settings =
    {
      dialog.comboBox1, dialog.comboBox2, dialog.comboBox3, dialog.comboBox4, dialog.comboBox5, dialog.comboBox6,
      dialog.textBox1, dialog.textBox2, dialog.checkBox1, dialog.checkBox2, dialog.checkBox5,
      dialog.label82, dialog.label32, dialog.label83, dialog.label84, dialog.label85, dialog.label86
    };
    // Each control is updated only when its Enabled state would change, in the same way
    // SetBackColor avoids needless assignments.
    foreach (Control control in settings)
    {
      if (control.Enabled != editable)
        control.Enabled = editable;
    }

    SetBackColor(dialog.pictureBox20, Jog ? Color.Red : Color.LightGray);
    SetBackColor(dialog.pictureBox21, *(int*)((nint)Engine + 166476) != 0 ? Color.Red : Color.LightGray);
    SetBackColor(dialog.pictureBox22, Home ? Color.Red : Color.LightGray);
    SetBackColor(dialog.pictureBox23, *(byte*)((nint)Engine + 166367) != 0 ? Color.Red : Color.LightGray);
    SetBackColor(dialog.pictureBox24, SZLIMIT ? Color.Red : Color.LightGray);
    SetBackColor(dialog.pictureBox25, HLIMIT ? Color.Red : Color.LightGray);
    SetBackColor(dialog.pictureBox27, ProbeJB ? Color.Red : Color.LightGray);
    SetBackColor(dialog.pictureBox45, SyncThread ? Color.Red : Color.LightGray);

    // Shows the MainPlanner double as a whole percentage, so 0.755 shows as 75%. It shows 0% when
    // either of the two MainPlanner bytes is clear.
    int num = (int)(*(double*)((nint)MainPlanner + 1176624) * 100.0);
    if (*(byte*)((nint)MainPlanner + 1175696) == 0 || *(byte*)((nint)MainPlanner + 1175733) == 0)
      num = 0;
    dialog.label4.Text = num.ToString() + "%";
    dialog.label9.Text = Xp16.ToString();
    dialog.label10.Text = Yp16.ToString();
    dialog.label11.Text = Zp16.ToString();
    dialog.label21.Text = Ap16.ToString();
    dialog.label35.Text = Bp16.ToString();
    dialog.label37.Text = Cp16.ToString();
    // Scales the buffer count by 110 over the buffer size, using integer division, and caps the
    // result at 100. With HWbuffSize 1000, ZbuffT 500 gives 55%, and ZbuffT 950 gives 104, which
    // is capped to 100.
    int fill = ZbuffT * 110 / HWbuffSize;
    if (fill > 100)
      fill = 100;
    dialog.label12.Text = fill.ToString() + "%";
    dialog.progressBar1.Value = fill;
    dialog.label13.Text = Errorcont.ToString();
    dialog.label36.Text = ((int)Time).ToString();
  }

  /// <summary>
  /// Counts the bytes of msg up to its terminating zero and passes that count, carried in a
  /// pointer-typed argument, to SetString on the MainPlanner string at 1161996. For "ABC" the count
  /// is 3, and a null msg gives a count of 0.
  /// </summary>
  internal static unsafe void SetMachError(SByte* msg)
  {
    void* machError = (void*)((nint)MainPlanner + 1161996);
    if (machError != null)
    {
      SByte* length;
      if (msg == null)
      {
        length = null;
      }
      else
      {
        SByte* end = msg;
        while (*end != 0)
          ++end;
        length = (SByte*)((nint)end - (nint)msg);
      }
      SetString((ATL.CSimpleStringT*)machError, msg, length);
    }
  }

  /// <summary>
  /// Copies each axis position into the integer offsets and into the *p16 display values. It also
  /// derives the real offsets by dividing steps by the axis's MainPlanner double, then sends the
  /// coordinates unless an ETH call is already in progress.
  /// </summary>
  internal static unsafe void CoordLoad()
  {
    TrajBuffer* source1 = (TrajBuffer*)((nint)Engine + 163920);
    Xoffi = *(int*)source1;
    TrajBuffer* source2 = (TrajBuffer*)((nint)Engine + 164016);
    Yoffi = *(int*)source2;
    TrajBuffer* source3 = (TrajBuffer*)((nint)Engine + 164112);
    Zoffi = *(int*)source3;
    // An A, B or C axis whose record flag at 164009+96i is set gets an integer offset of 0. Its
    // real offset and p16 value below are still taken from its own position.
    if (*(byte*)((nint)Engine + 164297) != 0)
      Aoffi = 0;
    else
      Aoffi = *(int*)((nint)Engine + 164208);
    if (*(byte*)((nint)Engine + 164393) != 0)
      Boffi = 0;
    else
      Boffi = *(int*)((nint)Engine + 164304);
    if (*(byte*)((nint)Engine + 164489) != 0)
      Coffi = 0;
    else
      Coffi = *(int*)((nint)Engine + 164400);
    int xSteps = *(int*)source1;
    // For example, 4000 steps with a MainPlanner value of 200.0 gives Xoffd = 20.0. A value of 0.0
    // yields an infinite or NaN offset, not an exception.
    Xoffd = 1.0 / *(double*)((nint)MainPlanner + 586904) * xSteps;
    int ySteps = *(int*)source2;
    Yoffd = 1.0 / *(double*)((nint)MainPlanner + 586912) * ySteps;
    int zSteps = *(int*)source3;
    Zoffd = 1.0 / *(double*)((nint)MainPlanner + 586920) * zSteps;
    int aSteps = *(int*)((nint)Engine + 164208);
    Aoffd = 1.0 / *(double*)((nint)MainPlanner + 586928) * aSteps;
    int bSteps = *(int*)((nint)Engine + 164304);
    Boffd = 1.0 / *(double*)((nint)MainPlanner + 586936) * bSteps;
    int cSteps = *(int*)((nint)Engine + 164400);
    Coffd = 1.0 / *(double*)((nint)MainPlanner + 586944) * cSteps;
    Xp16 = xSteps;
    Yp16 = ySteps;
    Zp16 = zSteps;
    Ap16 = aSteps;
    Bp16 = bSteps;
    Cp16 = cSteps;
    // ethBusy keeps ETHCoord from starting while another ETH call has the flag set; in that case
    // the coordinates are still updated locally but not sent.
    if (ethBusy)
      return;
    ethBusy = true;
    ETHCoord();
    ethBusy = false;
  }

  /// <summary>
  /// Copies the encoder pin, port and direction choices from the dialog and parses the
  /// pulses-per-revolution text, then sets ParamLoad so the parameters are picked up. It does
  /// nothing while the dialog is missing or hidden.
  /// </summary>
  internal static void EncPortPin()
  {
    if (MG.xyzDemoDialog == null || !MG.xyzDemoDialog.Visible)
      return;
    XYZDemoDialog dialog = MG.xyzDemoDialog;
    EncAPin = dialog.comboBox2.SelectedIndex;
    EncBPin = dialog.comboBox3.SelectedIndex;
    EncAPort = dialog.comboBox4.SelectedIndex;
    EncBPort = dialog.comboBox5.SelectedIndex;
    EncRevDir = dialog.checkBox5.Checked;
    // The pattern also matches an empty string, which takes the warning branch. Text with any
    // other character, such as "-5" or "12a", leaves EncPPR at its previous value.
    if (Regex.IsMatch(dialog.textBox2.Text, "^[0-9]*$"))
    {
      if (dialog.textBox2.Text != "")
      {
        // A digit string too long for int leaves 0, which the check below sets to 1.
        int.TryParse(dialog.textBox2.Text, out EncPPR);
      }
      else
      {
        MessageBox.Show("Invalid PPR number!", "UC400ETH CNC motion controller", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        dialog.textBox2.Text = "1";
        EncPPR = 1;
      }
    }
    // Every path ends with EncPPR at 1 or more; for example, "0" parses to 0 and is raised to 1.
    if (EncPPR < 1)
      EncPPR = 1;
    ParamLoad = true;
  }

  /// <summary>
  /// Parses the prescaler text into num, which starts at 0. Text with non-digit characters
  /// therefore leaves 0, which the range check turns into 1.
  /// </summary>
  internal static void IndexChange()
  {
    int num = 0;
    if (MG.xyzDemoDialog != null)
    {
      XYZDemoDialog xyzDemoDialog = MG.xyzDemoDialog;
      if (Regex.IsMatch(xyzDemoDialog.textBox1.Text, "^[0-9]*$"))
      {
        if (xyzDemoDialog.textBox1.Text != "")
        {
          int.TryParse(xyzDemoDialog.textBox1.Text, out num);
        }
        else
        {
          MessageBox.Show("Invalid Index Prescaler number!", "UC400ETH CNC motion controller", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
          xyzDemoDialog.textBox1.Text = "1";
          num = 1;
        }
      }
      // Accepts only 1 through 999. Anything else, for example "1000" or "0", sets IndexPrescale
      // to 1 and rewrites the text box to "1".
      if (num >= 1 && num <= 999)
      {
        IndexPrescale = num;
      }
      else
      {
        IndexPrescale = 1;
        xyzDemoDialog.textBox1.Text = "1";
      }
    }
  }

  /// <summary>
  /// True when the axis record is enabled (byte 163955), its step port at 163930 is 1 or 2, and its
  /// step pin at 163928 is one of the output pins 1 to 9, 14, 16 or 17. This is the same pin set as
  /// OutputPins.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool StepCheck(sbyte Ax)
  {
    TrajBuffer* source = (TrajBuffer*)((nint)Engine + Ax * 96);
    if (*(byte*)((nint)source + 163955) != 0)
    {
      sbyte num = *(sbyte*)((nint)source + 163930);
      if (num == 1 || num == 2)
      {
        sbyte pin = *(sbyte*)((nint)source + 163928);
        if ((pin > 0 && pin < 10) || pin == 14 || pin == 16 || pin == 17)
          return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Same test as StepCheck but on the direction port at 163931 and direction pin at 163929 of the
  /// axis record.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool DirCheck(sbyte Ax)
  {
    TrajBuffer* source = (TrajBuffer*)((nint)Engine + Ax * 96);
    if (*(byte*)((nint)source + 163955) != 0)
    {
      sbyte num = *(sbyte*)((nint)source + 163931);
      if (num == 1 || num == 2)
      {
        sbyte pin = *(sbyte*)((nint)source + 163929);
        if ((pin > 0 && pin < 10) || pin == 14 || pin == 16 || pin == 17)
          return true;
      }
    }
    return false;
  }

  /// <summary>
  /// (Ax + 10287) * 16 equals Ax * 16 + 164592, the enable byte of input record Ax as read by
  /// GetInp. The result is true when that byte is set, the port is 1 or 2, and the pin is 10, 11,
  /// 12, 13 or 15.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool InpCheck(sbyte Ax)
  {
    if (*(byte*)((nint)Engine + (Ax + 10287) * 16) != 0)
    {
      TrajBuffer* source = (TrajBuffer*)((nint)Engine + Ax * 16);
      sbyte num = *(sbyte*)((nint)source + 164594);
      if (num == 1 || num == 2)
      {
        switch (*(sbyte*)((nint)source + 164593))
        {
          case 10:
          case 11:
          case 12:
          case 13:
          case 15:
            return true;
        }
      }
    }
    return false;
  }

  /// <summary>
  /// Applies the set masks (OUTBe1 to OUTBe3) and reset masks (OUTKi1 to OUTKi3) to the state byte
  /// of outputs 7 to 29, skipping 13, 14 and 15. It returns at once when all six masks are zero.
  /// </summary>
  internal static unsafe void OutStateCheck()
  {
    if (OUTBe1 == 0 && OUTBe2 == 0 && OUTBe3 == 0 && OUTKi1 == 0 && OUTKi2 == 0 && OUTKi3 == 0)
      return;
    for (int index = 7; index < 30; ++index)
    {
      if (index == 13 || index == 14 || index == 15)
        continue;
      if (*(byte*)((nint)Engine + (index + 33088) * 5) == 0)
        continue;
      TrajBuffer* output = (TrajBuffer*)((nint)Engine + index * 5);
      int register;
      int mask;
      if (!FindOutputBit(*(sbyte*)((nint)output + 165442), *(sbyte*)((nint)output + 165441), out register, out mask))
        continue;
      int set = register == 1 ? OUTBe1 : register == 2 ? OUTBe2 : OUTBe3;
      int reset = register == 1 ? OUTKi1 : register == 2 ? OUTKi2 : OUTKi3;
      // The reset check runs after the set check, so when an output's bit is in both masks its
      // state ends up 0.
      if ((set & mask) > 0)
        *(sbyte*)((nint)output + 165444) = 1;
      if ((reset & mask) > 0)
        *(sbyte*)((nint)output + 165444) = 0;
    }
  }

  /// <summary>
  /// Splits x into a high byte and a low byte. The low byte must be 47 or 48, and the high byte 7
  /// to 12 or 16 to 29; anything else returns 0. Valid input gives a result from 1 to 40.
  /// </summary>
  internal static int CommCheck(int x)
  {
    int high = x / 256;
    int low = x % 256;
    if (low != 47 && low != 48)
      return 0;
    int slot;
    if (high >= 7 && high <= 12)
      slot = high - 7;
    else if (high >= 16 && high <= 29)
      slot = high - 10;
    else
      return 0;
    // For example, x = 7*256+48 = 1840 gives slot 0 and result 2, and x = 16*256+47 = 4143 gives
    // slot 6 and result 13.
    return slot * 2 + (low - 47) + 1;
  }

  /// <summary>
  /// Seeds CodeKey from Key plus a fixed offset and draws two values from GetCode and discards
  /// them. This leaves the sequence in the same position CodeKi uses before decoding its first
  /// byte.
  /// </summary>
  internal static void SetKey(int Key)
  {
    CodeKey = (uint)(Key + 538181632);
    GetCode();
    GetCode();
  }

  /// <summary>
  /// Decodes the packet in place with the GetCode sequence. It returns true only when the first
  /// three bytes decode to 35, 45 and 62 and the 16-bit sum matches. On a header mismatch, bytes 0
  /// to 2 have already been altered.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool CodeKi(byte* ETHData, int DLenght)
  {
    // Bytes 4 and 5 hold the packet ID in big-endian order and are never decoded; for example,
    // bytes 1 and 2 give ID 258. The key is seeded from this ID, so each packet has its own
    // sequence.
    PacketID = (ushort)((*(ETHData + 4) << 8) + *(ETHData + 5));
    CodeKey = PacketID + 538181632U;
    GetCode();
    GetCode();
    byte first = (byte)(*ETHData - GetCode());
    *ETHData = first;
    byte second = (byte)(*(ETHData + 1) - GetCode());
    *(ETHData + 1) = second;
    byte third = (byte)(*(ETHData + 2) - GetCode());
    *(ETHData + 2) = third;
    if (first == 35 && second == 45 && third == 62)
    {
      *(ETHData + 3) = (byte)(*(ETHData + 3) - GetCode());
      // Bytes are decoded strictly in order 0, 1, 2, 3, then 6 onward, each taking the next
      // GetCode value. Decoding in any other order would give different bytes.
      for (ushort index = 6; index < DLenght; ++index)
        *(ETHData + index) = (byte)(*(ETHData + index) - GetCode());
      // The sum is 16 bits and wraps. It covers every byte except the last two, including the
      // undecoded ID bytes. Those last two bytes hold the expected sum, high byte first.
      ushort sum = 0;
      int summed = DLenght - 2;
      for (ushort index = 0; index < summed; ++index)
        sum = (ushort)(*(ETHData + index) + sum);
      return sum == (*(ETHData + DLenght - 2) << 8) + *(ETHData + DLenght - 1);
    }
    return false;
  }

  /// <summary>
  /// Numbers the five input pins 10, 11, 12, 13 and 15 as 1 to 5 on port 1 and 6 to 10 on port 2,
  /// and returns 0 for any other pin or port. For example, pin 13 on port 2 gives 9.
  /// </summary>
  internal static int KonvInp(int Pin, int Port)
  {
    switch (Port)
    {
      case 1:
        if (Pin == 10)
          return 1;
        if (Pin == 11)
          return 2;
        if (Pin == 12)
          return 3;
        if (Pin == 13)
          return 4;
        return Pin == 15 ? 5 : 0;
      case 2:
        if (Pin == 10)
          return 6;
        if (Pin == 11)
          return 7;
        if (Pin == 12)
          return 8;
        if (Pin == 13)
          return 9;
        return Pin == 15 ? 10 : 0;
      default:
        return 0;
    }
  }

  /// <summary>
  /// Same numbering as KonvInp but for encoder pins 1 to 5, so pin 3 on port 2 gives 8. Any other
  /// pin or port gives 0.
  /// </summary>
  internal static int KonvInpEncoder(int Pin, int Port)
  {
    switch (Port)
    {
      case 1:
        if (Pin == 1)
          return 1;
        if (Pin == 2)
          return 2;
        if (Pin == 3)
          return 3;
        if (Pin == 4)
          return 4;
        return Pin == 5 ? 5 : 0;
      case 2:
        if (Pin == 1)
          return 6;
        if (Pin == 2)
          return 7;
        if (Pin == 3)
          return 8;
        if (Pin == 4)
          return 9;
        return Pin == 5 ? 10 : 0;
      default:
        return 0;
    }
  }

  /// <summary>
  /// Numbers the twelve output pins by their position in OutputPins plus one, adding 12 for port 2.
  /// For example, pin 14 on port 2 gives 22, and unknown pins or ports give 0.
  /// </summary>
  internal static int KonvOut(int Pin, int Port)
  {
    switch (Port)
    {
      case 1:
        if (Pin == 1)
          return 1;
        if (Pin == 2)
          return 2;
        if (Pin == 3)
          return 3;
        if (Pin == 4)
          return 4;
        if (Pin == 5)
          return 5;
        if (Pin == 6)
          return 6;
        if (Pin == 7)
          return 7;
        if (Pin == 8)
          return 8;
        if (Pin == 9)
          return 9;
        if (Pin == 14)
          return 10;
        if (Pin == 16)
          return 11;
        return Pin == 17 ? 12 : 0;
      case 2:
        if (Pin == 1)
          return 13;
        if (Pin == 2)
          return 14;
        if (Pin == 3)
          return 15;
        if (Pin == 4)
          return 16;
        if (Pin == 5)
          return 17;
        if (Pin == 6)
          return 18;
        if (Pin == 7)
          return 19;
        if (Pin == 8)
          return 20;
        if (Pin == 9)
          return 21;
        if (Pin == 14)
          return 22;
        if (Pin == 16)
          return 23;
        return Pin == 17 ? 24 : 0;
      default:
        return 0;
    }
  }

  /// <summary>
  /// Raises the fixed out-of-memory HRESULT through ThrowHResult, so callers get the exception that
  /// HRESULT maps to.
  /// </summary>
  internal static void ThrowOutOfMemory() => ThrowHResult(-2147024882);
}
