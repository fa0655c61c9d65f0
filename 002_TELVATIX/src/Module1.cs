/*
 * Holds the startup and shutdown glue for a module that mixes native and managed code, together
 * with the input and output handling of a machine-control program. Initialize counts the appdomain
 * and reports any failure using a message kept in a GCHandle. DomainUnload and Cleanup run the
 * exit callbacks and do the final cleanup only for the last counted domain, and a
 * reference-counted lock guards setup of the exit lists. The remaining methods work on native
 * blocks reached through Engine and MainPlanner at fixed byte offsets: piNotify reacts to event
 * ids, the Klikk, OemDroChange and IndexChange handlers copy dialog input into shared fields, the
 * Konv methods turn pin and port pairs into numbers, and OutCheck walks 5-byte output records and
 * writes each one through SetOut or SetOutN. MBNUM chooses the board variant in InOutMonitor,
 * piNotify, CommCheck and OutCheck, and they all dispatch on the same values.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

using TELVATIX;

using ATL;

using std;

using CrtImplementationDetails;

internal partial class Module1
{
	/// <summary>
	/// FixedAddressValueType keeps each of these static fields at one address for its whole
	/// lifetime, so native code and Interlocked calls can work on them in place. domainUnloaded
	/// stays 0 until DomainUnload swaps it to 1, and that atomic swap lets the unload work run only
	/// once; ResetDomainUnloaded writes 0 back.
	/// </summary>
	[FixedAddressValueType]
	internal static int domainUnloaded;

	/// <summary>
	/// Each Progress.State field here is cleared by its own Reset method, which writes
	/// default(Progress.State) and touches nothing else.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State languageInitState;

	/// <summary>
	/// ResetNativeInitialized is the method that clears this flag; nativeInitialized is a different
	/// flag, cleared by NativeExitCallback.
	/// </summary>
	[FixedAddressValueType]
	internal static bool isDefaultDomainInitialized;

	[FixedAddressValueType]
	internal static Progress.State appDomainInitState;

	/// <summary>
	/// DomainUnload does nothing while this is 0, so no exit callback runs for a domain whose flag
	/// was never set. ResetAppDomainInitialized writes it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int moduleInitialized;

	[FixedAddressValueType]
	internal static Progress.State nativeInitState;

	[FixedAddressValueType]
	internal static Progress.State processInitState;

	/// <summary>
	/// _initatexit_app_domain sets the slot count to 32 and makes the begin and end pointers equal,
	/// which marks the per-domain exit list as empty.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// Begin and end hold values returned by _encode_pointer, so they must go through
	/// _decode_pointer before being dereferenced.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Holds a raw GCHandle value or null. GetLockHandle turns a non-null value back into a
	/// GCHandle, and AddLockReference sets it to null before it installs a new lock object.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void* lockHandle;

	/// <summary>
	/// Counts InitializeLock calls that ReleaseLock has not yet matched. AddLockReference restarts
	/// it at 0 whenever no lock exists, so the first reference leaves it at 1.
	/// </summary>
	[FixedAddressValueType]
	internal static int lockReferenceCount;

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* _getFiberPtrId();

	[DllImport("msvcrt", EntryPoint = "_amsg_exit", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _amsg_exit(int p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void __security_init_cookie();

	[DllImport("kernel32", EntryPoint = "Sleep", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void Sleep(uint p0);

	/// <summary>
	/// Both ThrowModuleLoadException overloads bind the same export. Initialize uses the
	/// two-argument form in both of its handlers and passes null when the thrown object is not an
	/// Exception.
	/// </summary>
	[DllImport("msvcrt", EntryPoint = "ThrowModuleLoadException", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ThrowModuleLoadException(string p0, Exception p1);

	[DllImport("msvcrt", EntryPoint = "ThrowModuleLoadException", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ThrowModuleLoadException(string p0);

	[DllImport("USBControllerUC400Ethernetv4_scr", EntryPoint = "TerminateModule", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void TerminateModule();

	[DllImport("msvcrt", EntryPoint = "ThrowNestedModuleLoadException", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ThrowNestedModuleLoadException(Exception p0, Exception p1);

	[DllImport("msvcrt", EntryPoint = "RegisterModuleUninitializer", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void RegisterModuleUninitializer(EventHandler p0);

	[DllImport("msvcrt", EntryPoint = "_cexit", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _cexit();

	[DllImport("msvcrt", EntryPoint = "terminate", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void terminate();

	[DllImport("msvcp70", EntryPoint = "StringTidy", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void StringTidy(basic_string* p0);

	[DllImport("msvcp70", EntryPoint = "StringCStr", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe sbyte* StringCStr(basic_string* p0);

	[DllImport("msvcrt", EntryPoint = "??2@YAPAXI@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* @new(uint p0);

	/// <summary>
	/// delete and DeleteScalar bind the same entry point, so a call through either name reaches the
	/// same native function; DeletePointer uses delete.
	/// </summary>
	[DllImport("msvcrt", EntryPoint = "??3@YAXPAX@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void delete(void* p0);

	[DllImport("msvcrt", EntryPoint = "??3@YAXPAX@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void DeleteScalar(void* p0);

	[DllImport("msvcrt", EntryPoint = "_encode_pointer", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* _encode_pointer(void* p0);

	[DllImport("msvcrt", EntryPoint = "_decode_pointer", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* _decode_pointer(void* p0);

	[DllImport("msvcrt", EntryPoint = "_encoded_null", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* _encoded_null();

	[DllImport("msvcrt", EntryPoint = "__FrameUnwindFilter", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	[DllImport("msvcp70", EntryPoint = "??1string@std@@QAE@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe basic_string* StringDestructor(basic_string* p0);

	[DllImport("msvcp70", EntryPoint = "??0string@std@@QAE@ABV01@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe basic_string* StringConstructor(basic_string* p0, basic_string* p1);

	[DllImport("msvcp70", EntryPoint = "??0string@std@@QAE@PBD@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe basic_string* StringConstructor(basic_string* p0, sbyte* p1);

	[DllImport("shell32", EntryPoint = "ShellExecuteA", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe HINSTANCE__* ShellExecuteA(HWND__* p0, sbyte* p1, sbyte* p2, sbyte* p3, sbyte* p4, int p5);

	[DllImport("advapi32", EntryPoint = "RegCloseKey", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int RegCloseKey(HKEY__* p0);

	[DllImport("msvcrt", EntryPoint = "rename", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int rename(sbyte* p0, sbyte* p1);

	[DllImport("urlmon", EntryPoint = "URLDownloadToFileA", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int URLDownloadToFileA(IUnknown* p0, sbyte* p1, sbyte* p2, uint p3, IBindStatusCallback* p4);

	/// <summary>
	/// The three StringConcat overloads bind different exports and differ only in which operand is
	/// a raw sbyte* string instead of a basic_string*.
	/// </summary>
	[DllImport("msvcp70", EntryPoint = "??$?HDU?$char_traits@D@std@@V?$allocator@D@1@@std@@YA?AV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@0@PBDABV10@@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe basic_string* StringConcat(basic_string* p0, basic_string* p1, basic_string* p2);

	[DllImport("msvcp70", EntryPoint = "??$?HDU?$char_traits@D@std@@V?$allocator@D@1@@std@@YA?AV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@0@ABV10@PBD@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe basic_string* StringConcat(basic_string* p0, sbyte* p1, basic_string* p2);

	[DllImport("msvcp70", EntryPoint = "??$?HDU?$char_traits@D@std@@V?$allocator@D@1@@std@@YA?AV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@0@ABV10@ABV10@@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe basic_string* StringConcat(basic_string* p0, basic_string* p1, sbyte* p2);

	[DllImport("advapi32", EntryPoint = "RegQueryValueExA", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int RegQueryValueExA(HKEY__* p0, sbyte* p1, uint* p2, uint* p3, byte* p4, uint* p5);

	[DllImport("advapi32", EntryPoint = "RegOpenKeyExA", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int RegOpenKeyExA(HKEY__* p0, sbyte* p1, uint p2, uint p3, HKEY__** p4);

	[DllImport("msvcrt", EntryPoint = "wcstombs_s", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int wcstombs_s(uint* p0, sbyte* p1, uint p2, char* p3, uint p4);

	[DllImport("msvcrt", EntryPoint = "malloc", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* malloc(uint p0);

	[DllImport("kernel32", EntryPoint = "WideCharToMultiByte", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* OperatorNew(uint p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void MYProc(HWND__* p0, uint p1, uint p2, uint p3);

	[DllImport("USER32", EntryPoint = "KillTimer", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int KillTimer(HWND__* p0, uint p1);

	[DllImport("msvcrt", EntryPoint = "_strdup", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe sbyte* _strdup(sbyte* p0);

	[DllImport("msvcrt", EntryPoint = "vsprintf_s", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int vsprintf_s(sbyte* p0, uint p1, sbyte* p2, sbyte* p3);

	[DllImport("ftd2xx", EntryPoint = "FT_Close", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint FT_Close(void* p0);

	[DllImport("ftd2xx", EntryPoint = "FT_Read", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint FT_Read(void* p0, void* p1, uint p2, uint* p3);

	[DllImport("ftd2xx", EntryPoint = "FT_Write", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint FT_Write(void* p0, void* p1, uint p2, uint* p3);

	[DllImport("ftd2xx", EntryPoint = "FT_SetTimeouts", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint FT_SetTimeouts(void* p0, uint p1, uint p2);

	[DllImport("ftd2xx", EntryPoint = "FT_SetLatencyTimer", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint FT_SetLatencyTimer(void* p0, byte p1);

	[DllImport("ftd2xx", EntryPoint = "FT_Purge", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint FT_Purge(void* p0, uint p1);

	[DllImport("ftd2xx", EntryPoint = "FT_OpenEx", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint FT_OpenEx(void* p0, uint p1, void** p2);

	[DllImport("kernel32", EntryPoint = "GetTickCount", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern uint GetTickCount();

	[DllImport("USER32", EntryPoint = "InsertMenuA", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int InsertMenuA(HMENU__* p0, uint p1, uint p2, uint p3, sbyte* p4);

	[DllImport("USER32", EntryPoint = "GetMenuItemInfoA", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int GetMenuItemInfoA(HMENU__* p0, uint p1, int p2, tagMENUITEMINFOA* p3);

	[DllImport("USER32", EntryPoint = "GetMenuItemCount", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int GetMenuItemCount(HMENU__* p0);

	[DllImport("USER32", EntryPoint = "GetMenu", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe HMENU__* GetMenu(HWND__* p0);

	[DllImport("USER32", EntryPoint = "LoadImageA", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* LoadImageA(HINSTANCE__* p0, sbyte* p1, uint p2, int p3, int p4, uint p5);

	[DllImport("kernel32", EntryPoint = "InterlockedDecrement", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int InterlockedDecrement(int* p0);

	[DllImport("kernel32", EntryPoint = "InterlockedIncrement", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int InterlockedIncrement(int* p0);

	[DllImport("KERNEL32", EntryPoint = "DeleteCriticalSection", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

	[DllImport("msvcrt", EntryPoint = "memmove_s", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int memmove_s(void* p0, uint p1, void* p2, uint p3);

	[DllImport("msvcrt", EntryPoint = "_CxxThrowException", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	[DllImport("msvcrt", EntryPoint = "memcpy_s", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int memcpy_s(void* p0, uint p1, void* p2, uint p3);

	[DllImport("msvcrt", EntryPoint = "free", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void free(void* p0);

	/// <summary>
	/// Native init is refused in one case only: __native_dllmain_reason is 0 or 1 while
	/// __native_vcclrit_reason is still uint.MaxValue. For example, a dllmain reason of 1 with a
	/// vcclrit reason of uint.MaxValue returns false, and the same dllmain reason with a vcclrit
	/// reason of 0 returns true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsNativeInitAllowed()
	{
		if (__native_dllmain_reason == uint.MaxValue)
		{
			return true;
		}
		if (__native_vcclrit_reason != uint.MaxValue)
		{
			return true;
		}
		return __native_dllmain_reason != 1u && __native_dllmain_reason != 0u;
	}

	/// <summary>
	/// Returns 0 whatever cookie it is given, and never reads the cookie.
	/// </summary>
	internal unsafe static int KeepAliveCallback(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// A module whose native startup state has moved away from its default is not reported as
	/// needing native init, even while nativeInitialized is false. Only the managed half is then
	/// able to make this return true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsInitialization()
	{
		return (HasManagedInitializers() && !managedInitialized) || (HasNativeInitializers() && !nativeInitialized && __native_startup_state == default(__enative_startup_state));
	}

	/// <summary>
	/// Each Reset method restores one field and nothing else, so a full reset means calling all of
	/// them. This one clears moduleInitialized, which is the flag DomainUnload checks before doing
	/// any work.
	/// </summary>
	internal static void ResetAppDomainInitialized()
	{
		moduleInitialized = 0;
	}

	internal static void ResetDomainUnloaded()
	{
		domainUnloaded = 0;
	}

	internal static void ResetNativeInitialized()
	{
		isDefaultDomainInitialized = false;
	}

	internal static void ResetNativeInitState()
	{
		nativeInitState = default(Progress.State);
	}

	internal static void ResetAppDomainInitState()
	{
		appDomainInitState = default(Progress.State);
	}

	internal static void ResetProcessInitState()
	{
		processInitState = default(Progress.State);
	}

	internal static void ResetLanguageInitState()
	{
		languageInitState = default(Progress.State);
	}

	internal unsafe static void InitializeDefaultDomain(LanguageSupport* languageSupport)
	{
		// The message is stored before the work. If InitializeDefaultDomainCore throws, GetMessage
		// on the same languageSupport then returns the text for this stage and not for an earlier
		// one.
		SetMessage((MarshalManagedToNative*)languageSupport, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		InitializeDefaultDomainCore();
	}

	[DebuggerStepThrough]
	internal unsafe static void InitializeUnloadEvent(LanguageSupport* languageSupport)
	{
		SetMessage((MarshalManagedToNative*)languageSupport, "The C++ module failed to load during registration for the unload events.\n");
		// DomainUnload is handed to RegisterModuleUninitializer as the handler. The message set
		// just before it describes a failure during this registration.
		RegisterModuleUninitializer(new EventHandler(DomainUnload));
	}

	/// <summary>
	/// Cleanup calls this for the appdomain exit callback, while DomainUnload calls
	/// _app_exit_callback directly.
	/// </summary>
	internal static void RunAppExitCallback()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Runs the exit callbacks. _cexit and the startup-state reset happen only when nativeStarted is set, and
	/// nativeStarted is then cleared so that part runs once.
	/// </summary>
	internal unsafe static int NativeExitCallback(void* cookie)
	{
		// The exit callbacks run before any flag is cleared, so code inside _exit_callback still
		// sees managedInitialized and nativeInitialized as they were.
		_exit_callback();
		managedInitialized = false;
		if (nativeStarted)
		{
			_cexit();
			__native_startup_state = default(__enative_startup_state);
			nativeStarted = false;
		}
		// nativeInitialized is cleared whether or not native startup ran. NeedsInitialization can
		// report native init as needed again only once __native_startup_state is also back at its
		// default, and this method resets that state only when nativeStarted was set.
		nativeInitialized = false;
		return 0;
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[PrePrepareMethod]
	internal static void DomainUnload(object source, EventArgs arguments)
	{
		// Interlocked.Exchange returns the old value of domainUnloaded, so when several calls
		// arrive only the first one that finds 0 runs the body; later calls see 1 and return. A
		// call made while moduleInitialized is 0 does nothing and does not mark the domain as
		// unloaded.
		if (moduleInitialized != 0 && Interlocked.Exchange(ref domainUnloaded, 1) == 0)
		{
			// The count is read before the callbacks so that the final cleanup CleanupLastAppDomain runs only for
			// the last reference.
			bool lastReference = Interlocked.Decrement(ref appDomainCount) == 0;
			_app_exit_callback();
			if (lastReference)
			{
				CleanupLastAppDomain();
			}
		}
	}

	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void Cleanup(LanguageSupport* languageSupport, Exception innerException)
	{
		// Undoes one count taken by Initialize. An exception from the exit callback or from
		// CleanupLastAppDomain is not passed on by itself: ThrowNestedModuleLoadException receives
		// both the exception that started the cleanup and the new one.
		try
		{
			bool lastReference = Interlocked.Decrement(ref appDomainCount) == 0;
			RunAppExitCallback();
			if (lastReference)
			{
				CleanupLastAppDomain();
			}
		}
		catch (Exception exception)
		{
			ThrowNestedModuleLoadException(innerException, exception);
		}
		catch
		{
			// A thrown object that is not an Exception has no Exception value to pass, so null
			// goes in as the second argument.
			ThrowNestedModuleLoadException(innerException, null);
		}
	}

	/// <summary>
	/// Increments appDomainCount inside a finally block so the count and the counted flag cannot get
	/// out of step on an asynchronous abort. Cleanup then undoes only an increment that actually
	/// happened.
	/// </summary>
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void Initialize(LanguageSupport* languageSupport)
	{
		bool counted = false;
		// PrepareConstrainedRegions makes the runtime prepare the finally code before the try
		// runs, so the inner finally finishes once it has started.
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			// InitializeDefaultDomain and InitializeUnloadEvent overwrite this text through
			// SetMessage, so both handlers below report the stage text set most recently before
			// the failure.
			SetMessage((MarshalManagedToNative*)languageSupport, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref appDomainCount);
				counted = true;
			}
			// InitializeModule runs only after the count is taken. If it throws, counted is
			// already true and Cleanup undoes the increment.
			InitializeModule(languageSupport);
		}
		catch (Exception exception)
		{
			if (counted)
			{
				Cleanup(languageSupport, exception);
			}
			// Cleanup runs before the load exception is thrown, so the domain count is back to its
			// earlier value by then, unless Cleanup throws its own nested exception first.
			ThrowModuleLoadException(GetMessage((MarshalManagedToNative*)languageSupport), exception);
		}
		catch
		{
			if (counted)
			{
				Cleanup(languageSupport, null);
			}
			ThrowModuleLoadException(GetMessage((MarshalManagedToNative*)languageSupport), null);
		}
	}

	/// <summary>
	/// Allocates the message handle in place and returns the same pointer. It must be paired with
	/// DestructLanguageSupport, which frees the handle and zeroes its slot.
	/// </summary>
	internal unsafe static LanguageSupport* ConstructLanguageSupport(LanguageSupport* languageSupport)
	{
		AllocateMessageHandle((MarshalManagedToNative*)languageSupport);
		return languageSupport;
	}

	internal unsafe static void DestructLanguageSupport(LanguageSupport* languageSupport)
	{
		FreeMessageHandle((MarshalManagedToNative*)languageSupport);
	}

	/// <summary>
	/// Stores a GCHandle to null in the first int of root. SetMessage/GetMessage later swap its
	/// target. This needs 32-bit pointers because ToInt32 is used.
	/// </summary>
	[DebuggerStepThrough]
	internal static unsafe MarshalManagedToNative* AllocateMessageHandle(MarshalManagedToNative* root)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)root = intPtr.ToInt32();
		return root;
	}

	/// <summary>
	/// Frees the handle whose value sits in the first int of root, then writes 0 there. After this,
	/// SetMessage or GetMessage on the same root would build a GCHandle from zero, and that cast
	/// throws InvalidOperationException.
	/// </summary>
	[DebuggerStepThrough]
	internal static unsafe void FreeMessageHandle(MarshalManagedToNative* root)
	{
		IntPtr intPtr = new IntPtr(*(int*)root);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Free();
		*(int*)root = 0;
	}

	/// <summary>
	/// Replaces the handle's target in place. The handle value in root does not change, so every
	/// later GetMessage on this root sees the newest text. The method returns root so that calls
	/// can be chained.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static MarshalManagedToNative* SetMessage(MarshalManagedToNative* root, string message)
	{
		IntPtr intPtr = new IntPtr(*(int*)root);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Target = message;
		return root;
	}

	/// <summary>
	/// Returns null while no message has been set, because AllocateMessageHandle creates the handle
	/// with a null target.
	/// </summary>
	internal unsafe static string GetMessage(MarshalManagedToNative* root)
	{
		IntPtr intPtr = new IntPtr(*(int*)root);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (string)gCHandle.Target;
	}

	/// <summary>
	/// Returns the GCHandle rebuilt from lockHandle, boxed as a ValueType, or null when lockHandle
	/// is null. Callers must unbox the result before using it.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static ValueType GetLockHandle()
	{
		if (lockHandle != null)
		{
			IntPtr intPtr = new IntPtr(lockHandle);
			return GCHandle.FromIntPtr(intPtr);
		}
		return null;
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsLockCreated()
	{
		// The lock counts as created whenever GetLock returns a non-null object. EnterLock,
		// ExitLock, InitializeLock and AddLockReference all decide on this test.
		return GetLock() != null;
	}

	[DebuggerStepThrough]
	internal unsafe static void AddLockReference()
	{
		// When no lock exists, the old handle value is dropped, a fresh object is installed as the
		// lock and the count restarts at 0, so the increment below leaves it at 1 for the first
		// reference. When a lock already exists, only the increment runs.
		if (!IsLockCreated())
		{
			lockHandle = null;
			SetLock(new object());
			lockReferenceCount = 0;
		}
		lockReferenceCount = lockReferenceCount + 1;
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EnterLock()
	{
		// Returns true only when a Monitor was actually entered. A caller that got false must not
		// pair it with ExitLock, because Monitor.Exit on an object the thread does not hold throws
		// SynchronizationLockException.
		bool entered = false;
		if (IsLockCreated())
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
		// Returns false and does nothing when no lock exists. Monitor ownership belongs to a
		// thread, so each true result from EnterLock must be matched by one ExitLock on the same
		// thread.
		bool exited = false;
		if (IsLockCreated())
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
		// Adds a reference, creating the lock on the first one, and reports whether a lock now
		// exists. _initatexit_m sets up its exit list only when this returns true.
		AddLockReference();
		return IsLockCreated();
	}

	/// <summary>
	/// The lock is released through DestroyLock when the count reaches 0. Every InitializeLock must be
	/// matched by one ReleaseLock.
	/// </summary>
	[DebuggerStepThrough]
	internal static void ReleaseLock()
	{
		lockReferenceCount = lockReferenceCount - 1;
		if (lockReferenceCount == 0)
		{
			DestroyLock();
		}
	}

	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		// Returns 1 when the list was set up and 0 when no lock exists, in which case the list
		// pointers and the size keep their earlier values.
		int result = 0;
		if (InitializeLock())
		{
			// 32 pointer-sized slots, which matches the list size of 32.
			// The begin and end pointers start equal, meaning the list is empty.
			IntPtr intPtr = Marshal.AllocHGlobal(32 * IntPtr.Size);
			// Only the encoded pointer is stored, so anything that walks this list must first
			// apply _decode_pointer to onExitBegin and onExitEnd.
			onExitBegin = (delegate*<void>*)_encode_pointer(intPtr.ToPointer());
			onExitEnd = onExitBegin;
			exitListSize = 32u;
			result = 1;
		}
		return result;
	}

	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		// Unlike _initatexit_m, this returns 1 even when InitializeLock fails, and in that case it
		// leaves the per-domain list fields untouched.
		if (InitializeLock())
		{
			// With 4-byte pointers, 128 bytes gives the 32 slots recorded in
			// __exit_list_size_app_domain. The handle code in this class also relies on 32-bit
			// pointers, since it stores handles with ToInt32.
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		// Any type defined in this module yields the same ModuleHandle. ResolveFunctionPointer
		// relies on this so that method tokens are looked up in this module.
		return typeof(ThisModule).Module.ModuleHandle;
	}

	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = GetThisModuleHandle();
		// The incoming pointer is never called. Its value is cast to int and used as a metadata
		// method token, the token is resolved in this module, and the native entry point of that
		// method is returned. A value that is not a valid method token here makes
		// ResolveMethodHandle throw.
		RuntimeMethodHandle runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)methodToken);
		IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}

	/// <summary>
	/// The first int of pointer holds the pointer. A value of zero is skipped, so delete is never
	/// called with null.
	/// </summary>
	internal unsafe static void DeletePointer(auto_ptr* pointer)
	{
		uint address = (uint)(*(int*)pointer);
		if (address != 0U)
		{
			delete((void*)address);
		}
	}

	internal unsafe static void RegisterExitHandler()
	{
		_atexit_m((delegate*<void>)(&ExitHandler));
	}

	/// <summary>
	/// Each call first refreshes the window chosen by MBNUM through InOutMonitor. It then sends
	/// USBout(20) only while Indulas is false, and finally calls SendBlock nine times in a row,
	/// with no loop or counter setting that number.
	/// </summary>
	internal static void MyUpdate()
	{
		InOutMonitor();
		if (!Indulas)
		{
			USBout(20);
		}
		SendBlock();
		SendBlock();
		SendBlock();
		SendBlock();
		SendBlock();
		SendBlock();
		SendBlock();
		SendBlock();
		SendBlock();
	}

	/// <summary>
	/// Ids 19, 65535 and -1 share the stop path. Ids 3, 4 and 5 switch the spindle flags, 10 sets
	/// Stop, 6 and 7 set ParamLoad, and 12 sets Rew unless HRUN is true. The menuStart test is
	/// separate from all of these, so an id equal to menuStart also gets that handling after any
	/// earlier match.
	/// </summary>
	internal unsafe static void piNotify(int id)
	{
		switch (id)
		{
		case 19:
		case 65535:
		case -1:
			// runState is the int at Engine+166492. If it was nonzero PRGRUN is set, otherwise
			// PRGNRUN gets 20. Either way it is zeroed below, along with the long at
			// MainPlanner+2384616 and the int at Engine+166476, which is the same int that
			// piDoDwell loads with DwellTime.
			int* runState = (int*)((byte*)Engine + 166492);
			if (*runState != 0)
			{
				PRGRUN = true;
			}
			else
			{
				PRGNRUN = 20;
			}
			// With ProbeJB set, the stop becomes a probe end (ProbeDecLoad 1 and ProbeEnd true)
			// and Stop is left alone; otherwise Stop is set.
			if (ProbeJB)
			{
				ProbeDecLoad = 1;
				ProbeEnd = true;
			}
			else
			{
				Stop = true;
			}
			*(long*)((byte*)MainPlanner + 2384616) = 0L;
			*runState = 0;
			*(int*)((byte*)Engine + 166476) = 0;
			break;
		}
		if (id == 3)
		{
			// The byte at Engine+166367 is the one every Klikk handler sets to 1. While it is
			// nonzero, ids 3 and 5 change nothing here.
			if (*((byte*)Engine + 166367) == 0)
			{
				int spindleInvert = *(int*)((byte*)MainPlanner + 1176604);
				// A dwell starts only when SpindleDir differs from the int at MainPlanner+1176604
				// and the byte at MainPlanner+1175696 is nonzero. That int also chooses which
				// double goes to piDoDwell: nonzero reads MainPlanner+1176952 and zero reads
				// MainPlanner+1176944. SpindleOn is set whether or not a dwell started.
				if (SpindleDir != spindleInvert && *((byte*)MainPlanner + 1175696) != 0)
				{
					if (spindleInvert != 0)
					{
						piDoDwell(*(double*)((byte*)MainPlanner + 1176952));
					}
					else
					{
						piDoDwell(*(double*)((byte*)MainPlanner + 1176944));
					}
				}
				SpindleOn = true;
				SpindleOff = false;
			}
		}
		else if (id == 4)
		{
			SpindleOff = true;
			SpindleOn = false;
		}
		else if (id == 5)
		{
			if (*((byte*)Engine + 166367) == 0)
			{
				SpindleSpeed = true;
			}
		}
		else if (id == 10)
		{
			Stop = true;
		}
		else if (id == 6)
		{
			ParamLoad = true;
		}
		else if (id == 7)
		{
			ParamLoad = true;
		}
		else if (id == 12 && !HRUN)
		{
			// With HRUN true, id 12 has no effect here.
			Rew = true;
		}
		// The window is chosen by MBNUM in the same way InOutMonitor chooses its routine: 5, 10, 4
		// and 6 each pick their own MG dialog, and any other value picks xyzDemoDialog. The chosen
		// window gets its title, is made visible and is brought to the front; the title pieces
		// join into one string ending in V1.058.
		if (id == menuStart)
		{
			if (MBNUM == 5)
			{
				UC300StepperIO stepperIo = MG.UC300stepperio;
				stepperIo.Text = "UC300 Stepper V" + "1" + "." + "0" + "5" + "8";
				stepperIo.Visible = true;
				stepperIo.BringToFront();
			}
			else if (MBNUM == 10)
			{
				UC3005LPT lpt = MG.UC3005lpt;
				lpt.Text = "UC300 5LPT V" + "1" + "." + "0" + "5" + "8";
				lpt.Visible = true;
				lpt.BringToFront();
			}
			else if (MBNUM == 4)
			{
				MK44 mk44 = MG.MK44A;
				mk44.Text = "UC300-MK44 In/Out monitor  V" + "1" + "." + "0" + "5" + "8";
				mk44.Visible = true;
				mk44.BringToFront();
			}
			else if (MBNUM == 6)
			{
				Isobob isobob = MG.ISOBOB;
				isobob.Text = "UC300-ISOBOB In/Out monitor  V" + "1" + "." + "0" + "5" + "8";
				isobob.Visible = true;
				isobob.BringToFront();
			}
			else
			{
				XYZDemoDialog dialog = MG.xyzDemoDialog;
				dialog.Text = "UC300  In/Out monitor  V" + "1" + "." + "0" + "5" + "8";
				dialog.Visible = true;
				dialog.BringToFront();
			}
		}
	}

	/// <summary>
	/// The time is stored as an int in DwellTime and at Engine+166476, and DwellStartTime is taken
	/// from GetTickCount, which counts milliseconds. When the byte at MainPlanner+1171517 is 0, the
	/// time is first multiplied by 1000.
	/// </summary>
	internal unsafe static void piDoDwell(double time)
	{
		if (*((byte*)MainPlanner + 1171517) == 0)
		{
			time *= 1000.0;
		}
		// The (int) cast truncates, then 200 is taken off and a negative result is clamped to 0.
		// With the flag byte at 0, 1.5 gives 1500 - 200 = 1300 and 0.1 gives 100 - 200, clamped to
		// 0. With the flag nonzero, 450.9 gives 450 - 200 = 250.
		DwellTime = (int)time - 200;
		if (DwellTime < 0)
		{
			DwellTime = 0;
		}
		DwellStartTime = (int)GetTickCount();
		*(int*)((byte*)Engine + 166476) = DwellTime;
	}

	/// <summary>
	/// Sets ParamLoad and Stop together; piNotify sets these same two flags one at a time, for ids
	/// 6 or 7 and for id 10.
	/// </summary>
	internal static void piReset()
	{
		ParamLoad = true;
		Stop = true;
	}

	/// <summary>
	/// Passes the arguments straight to JogOnAxis without any check or conversion.
	/// </summary>
	internal static void piJogOn(short axis, short dir, double speed)
	{
		JogOnAxis(axis, dir, speed);
	}

	internal static void InOutMonitor()
	{
		// Without a connection, every input and output word is forced to 65535, with all 16 low
		// bits set, before the window routine below draws it.
		if (!USBconnect)
		{
			INPA = 65535;
			INPB = 65535;
			INPC = 65535;
			INPD = 65535;
			OutS1 = 65535;
			OutS2 = 65535;
			OutS3 = 65535;
		}
		// One window routine runs per call: 5, 10, 4 and 6 select their own, and any other MBNUM
		// falls through to NormalWindows.
		if ((MBNUM == 5))
		{
			StepperWindows();
			return;
		}
		if ((MBNUM == 10))
		{
			LPTWindows();
			return;
		}
		if ((MBNUM == 4))
		{
			MK44Windows();
			return;
		}
		if ((MBNUM == 6))
		{
			ISOBOBWindows();
			return;
		}
		NormalWindows();
	}

	/// <summary>
	/// Writes msg into the string object at MainPlanner+1161996 through SetString, after measuring
	/// it here. The length is the number of bytes before the first zero byte, so "E12" followed by
	/// a zero gives 3; a null msg gives a length of 0.
	/// </summary>
	internal unsafe static void SetMachError(sbyte* msg)
	{
		byte* error = (byte*)MainPlanner + 1161996;
		if (error != null)
		{
			int length;
			if (msg == null)
			{
				length = 0;
			}
			else
			{
				sbyte* end = msg;
				while (*end != 0)
				{
					end++;
				}
				length = (int)(end - msg);
			}
			SetString((CSimpleStringT*)error, msg, (sbyte*)length);
		}
	}

	/// <summary>
	/// Applies a step-rate choice from the xyzDemoDialog combo box, and only while that dialog is
	/// visible. SelectedIndex is clamped to 0..2, so -1 (nothing selected) becomes 0. ParamLoad is
	/// set, the byte at Engine+166367 becomes 1, which makes piNotify ignore ids 3 and 5, and one
	/// rate is written to all seven doubles starting at MainPlanner+2384280. textBox1 gets focus
	/// whether or not the dialog was visible.
	/// </summary>
	internal unsafe static void Klikk()
	{
		if ((MG.xyzDemoDialog != null))
		{
			XYZDemoDialog form = MG.xyzDemoDialog;
			if ((form).Visible)
			{
				MessageBox.Show("Software must be restarted\nand motors retuned!", "UC300 CNC motion controller", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				MaxStepRate = (form).comboBox1.SelectedIndex;
				if ((MaxStepRate > 2))
				{
					MaxStepRate = 2;
				}
				else if ((MaxStepRate < 0))
				{
					MaxStepRate = 0;
				}
				ParamLoad = true;
				*((byte*)Engine + 166367) = 1;
				// The rate for index 0 is 100000, index 1 gives 50000 and index 2 gives 25000.
				// Since the index was clamped first, the switch never leaves the default of 100000
				// for any value outside these three.
				double num = 100000.0;
				switch (MaxStepRate)
				{
				case 1:
					num = 50000.0;
					break;
				case 2:
					num = 25000.0;
					break;
				}
				double* rates = (double*)((byte*)MainPlanner + 2384280);
				rates[0] = num;
				rates[1] = num;
				rates[2] = num;
				rates[3] = num;
				rates[4] = num;
				rates[5] = num;
				rates[6] = num;
			}
			(form).textBox1.Focus();
		}
	}

	/// <summary>
	/// Does the same as Klikk but reads MG.UC300stepperio. The five Klikk methods differ only in
	/// the dialog they read, so any change to the rate table or to the seven-slot write must be
	/// made in all five.
	/// </summary>
	internal unsafe static void KlikkStepper()
	{
		if ((MG.UC300stepperio != null))
		{
			UC300StepperIO form = MG.UC300stepperio;
			if ((form).Visible)
			{
				MessageBox.Show("Software must be restarted\nand motors retuned!", "UC300 CNC motion controller", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				MaxStepRate = (form).comboBox1.SelectedIndex;
				if ((MaxStepRate > 2))
				{
					MaxStepRate = 2;
				}
				else if ((MaxStepRate < 0))
				{
					MaxStepRate = 0;
				}
				ParamLoad = true;
				*((byte*)Engine + 166367) = 1;
				double num = 100000.0;
				switch (MaxStepRate)
				{
				case 1:
					num = 50000.0;
					break;
				case 2:
					num = 25000.0;
					break;
				}
				double* rates = (double*)((byte*)MainPlanner + 2384280);
				rates[0] = num;
				rates[1] = num;
				rates[2] = num;
				rates[3] = num;
				rates[4] = num;
				rates[5] = num;
				rates[6] = num;
			}
			(form).textBox1.Focus();
		}
	}

	/// <summary>
	/// Does the same as Klikk, reading the rate from MG.ISOBOB's combo box.
	/// </summary>
	internal unsafe static void KlikkISOBOB()
	{
		if ((MG.ISOBOB != null))
		{
			Isobob form = MG.ISOBOB;
			if ((form).Visible)
			{
				MessageBox.Show("Software must be restarted\nand motors retuned!", "UC300 CNC motion controller", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				MaxStepRate = (form).comboBox1.SelectedIndex;
				if ((MaxStepRate > 2))
				{
					MaxStepRate = 2;
				}
				else if ((MaxStepRate < 0))
				{
					MaxStepRate = 0;
				}
				ParamLoad = true;
				*((byte*)Engine + 166367) = 1;
				double num = 100000.0;
				switch (MaxStepRate)
				{
				case 1:
					num = 50000.0;
					break;
				case 2:
					num = 25000.0;
					break;
				}
				double* rates = (double*)((byte*)MainPlanner + 2384280);
				rates[0] = num;
				rates[1] = num;
				rates[2] = num;
				rates[3] = num;
				rates[4] = num;
				rates[5] = num;
				rates[6] = num;
			}
			(form).textBox1.Focus();
		}
	}

	/// <summary>
	/// Does the same as Klikk, reading the rate from MG.UC3005lpt's combo box.
	/// </summary>
	internal unsafe static void Klikk5LPT()
	{
		if ((MG.UC3005lpt != null))
		{
			UC3005LPT form = MG.UC3005lpt;
			if ((form).Visible)
			{
				MessageBox.Show("Software must be restarted\nand motors retuned!", "UC300 CNC motion controller", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				MaxStepRate = (form).comboBox1.SelectedIndex;
				if ((MaxStepRate > 2))
				{
					MaxStepRate = 2;
				}
				else if ((MaxStepRate < 0))
				{
					MaxStepRate = 0;
				}
				ParamLoad = true;
				*((byte*)Engine + 166367) = 1;
				double num = 100000.0;
				switch (MaxStepRate)
				{
				case 1:
					num = 50000.0;
					break;
				case 2:
					num = 25000.0;
					break;
				}
				double* rates = (double*)((byte*)MainPlanner + 2384280);
				rates[0] = num;
				rates[1] = num;
				rates[2] = num;
				rates[3] = num;
				rates[4] = num;
				rates[5] = num;
				rates[6] = num;
			}
			(form).textBox1.Focus();
		}
	}

	/// <summary>
	/// Does the same as Klikk, reading the rate from MG.MK44A's combo box.
	/// </summary>
	internal unsafe static void KlikkMK44()
	{
		if ((MG.MK44A != null))
		{
			MK44 form = MG.MK44A;
			if ((form).Visible)
			{
				MessageBox.Show("Software must be restarted\nand motors retuned!", "UC300 CNC motion controller", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				MaxStepRate = (form).comboBox1.SelectedIndex;
				if ((MaxStepRate > 2))
				{
					MaxStepRate = 2;
				}
				else if ((MaxStepRate < 0))
				{
					MaxStepRate = 0;
				}
				ParamLoad = true;
				*((byte*)Engine + 166367) = 1;
				double num = 100000.0;
				switch (MaxStepRate)
				{
				case 1:
					num = 50000.0;
					break;
				case 2:
					num = 25000.0;
					break;
				}
				double* rates = (double*)((byte*)MainPlanner + 2384280);
				rates[0] = num;
				rates[1] = num;
				rates[2] = num;
				rates[3] = num;
				rates[4] = num;
				rates[5] = num;
				rates[6] = num;
			}
			(form).textBox1.Focus();
		}
	}

	/// <summary>
	/// Ablak picks the dialog (0 xyzDemoDialog, 1 UC3005lpt, 2 UC300stepperio, 3 MK44A, 4 ISOBOB)
	/// and Sorsz picks the text box. A value is kept only when the text is a digit string whose
	/// number lies in 1000..2255; the box then gets the normal window colour and the matching
	/// UserDRO field gets the number. Anything else turns the box red and stores 0 in that field.
	/// </summary>
	internal static void OemDroChange(int Sorsz, int Ablak)
	{
		// An Ablak outside 0..4, or a null dialog for the chosen index, leaves every field and box
		// as it was.
		switch (Ablak)
		{
		case 0:
			if ((MG.xyzDemoDialog != null))
			{
				XYZDemoDialog form = MG.xyzDemoDialog;
				// For example, "01500" passes the pattern and parses to 1500, so it is kept. "999"
				// and "2256" fail the range and store 0, and "15a" fails the pattern before
				// int.Parse runs.
				if ((Sorsz == 0))
				{
					// The regex takes digits only, at most nine after any leading zeros, so
					// int.Parse cannot overflow.
					if (((Regex.IsMatch(form.textBox2.Text, "^0*[0-9]{1,9}$") && form.textBox2.Text != "") && int.Parse(form.textBox2.Text) > 999) && int.Parse(form.textBox2.Text) < 2256)
					{
						form.textBox2.BackColor = SystemColors.Window;
						UserDROAnIn1 = int.Parse(form.textBox2.Text);
					}
					else
					{
						form.textBox2.BackColor = Color.Red;
						UserDROAnIn1 = 0;
					}
				}
				else if ((Sorsz == 1))
				{
					if (((Regex.IsMatch(form.textBox3.Text, "^0*[0-9]{1,9}$") && form.textBox3.Text != "") && int.Parse(form.textBox3.Text) > 999) && int.Parse(form.textBox3.Text) < 2256)
					{
						form.textBox3.BackColor = SystemColors.Window;
						UserDROAnIn2 = int.Parse(form.textBox3.Text);
					}
					else
					{
						form.textBox3.BackColor = Color.Red;
						UserDROAnIn2 = 0;
					}
				}
				else if ((Sorsz == 2))
				{
					// Sorsz values 2, 3, 6 and 7 exist only for Ablak 0; the other dialogs change
					// nothing for those values.
					if (((Regex.IsMatch(form.textBox4.Text, "^0*[0-9]{1,9}$") && form.textBox4.Text != "") && int.Parse(form.textBox4.Text) > 999) && int.Parse(form.textBox4.Text) < 2256)
					{
						form.textBox4.BackColor = SystemColors.Window;
						UserDROAnIn3 = int.Parse(form.textBox4.Text);
					}
					else
					{
						form.textBox4.BackColor = Color.Red;
						UserDROAnIn3 = 0;
					}
				}
				else if ((Sorsz == 3))
				{
					if (((Regex.IsMatch(form.textBox5.Text, "^0*[0-9]{1,9}$") && form.textBox5.Text != "") && int.Parse(form.textBox5.Text) > 999) && int.Parse(form.textBox5.Text) < 2256)
					{
						form.textBox5.BackColor = SystemColors.Window;
						UserDROAnIn4 = int.Parse(form.textBox5.Text);
					}
					else
					{
						form.textBox5.BackColor = Color.Red;
						UserDROAnIn4 = 0;
					}
				}
				else if ((Sorsz == 4))
				{
					if (((Regex.IsMatch(form.textBox6.Text, "^0*[0-9]{1,9}$") && form.textBox6.Text != "") && int.Parse(form.textBox6.Text) > 999) && int.Parse(form.textBox6.Text) < 2256)
					{
						form.textBox6.BackColor = SystemColors.Window;
						UserDROAnOut1 = int.Parse(form.textBox6.Text);
					}
					else
					{
						form.textBox6.BackColor = Color.Red;
						UserDROAnOut1 = 0;
					}
				}
				else if ((Sorsz == 5))
				{
					if (((Regex.IsMatch(form.textBox7.Text, "^0*[0-9]{1,9}$") && form.textBox7.Text != "") && int.Parse(form.textBox7.Text) > 999) && int.Parse(form.textBox7.Text) < 2256)
					{
						form.textBox7.BackColor = SystemColors.Window;
						UserDROAnOut2 = int.Parse(form.textBox7.Text);
					}
					else
					{
						form.textBox7.BackColor = Color.Red;
						UserDROAnOut2 = 0;
					}
				}
				else if ((Sorsz == 6))
				{
					if (((Regex.IsMatch(form.textBox8.Text, "^0*[0-9]{1,9}$") && form.textBox8.Text != "") && int.Parse(form.textBox8.Text) > 999) && int.Parse(form.textBox8.Text) < 2256)
					{
						form.textBox8.BackColor = SystemColors.Window;
						UserDROAnOut3 = int.Parse(form.textBox8.Text);
					}
					else
					{
						form.textBox8.BackColor = Color.Red;
						UserDROAnOut3 = 0;
					}
				}
				else if ((Sorsz == 7))
				{
					if (((Regex.IsMatch(form.textBox9.Text, "^0*[0-9]{1,9}$") && form.textBox9.Text != "") && int.Parse(form.textBox9.Text) > 999) && int.Parse(form.textBox9.Text) < 2256)
					{
						form.textBox9.BackColor = SystemColors.Window;
						UserDROAnOut4 = int.Parse(form.textBox9.Text);
					}
					else
					{
						form.textBox9.BackColor = Color.Red;
						UserDROAnOut4 = 0;
					}
				}
			}
			break;
		case 1:
			if ((MG.UC3005lpt != null))
			{
				UC3005LPT form2 = MG.UC3005lpt;
				// Here, and for Ablak 2 to 4, textBox4 and textBox5 feed UserDROAnOut1 and
				// UserDROAnOut2 (Sorsz 4 and 5). In Ablak 0 the same box names feed UserDROAnIn3
				// and UserDROAnIn4 (Sorsz 2 and 3), so box numbers do not carry across dialogs.
				if ((Sorsz == 0))
				{
					if (((Regex.IsMatch(form2.textBox2.Text, "^0*[0-9]{1,9}$") && form2.textBox2.Text != "") && int.Parse(form2.textBox2.Text) > 999) && int.Parse(form2.textBox2.Text) < 2256)
					{
						form2.textBox2.BackColor = SystemColors.Window;
						UserDROAnIn1 = int.Parse(form2.textBox2.Text);
					}
					else
					{
						form2.textBox2.BackColor = Color.Red;
						UserDROAnIn1 = 0;
					}
				}
				else if ((Sorsz == 1))
				{
					if (((Regex.IsMatch(form2.textBox3.Text, "^0*[0-9]{1,9}$") && form2.textBox3.Text != "") && int.Parse(form2.textBox3.Text) > 999) && int.Parse(form2.textBox3.Text) < 2256)
					{
						form2.textBox3.BackColor = SystemColors.Window;
						UserDROAnIn2 = int.Parse(form2.textBox3.Text);
					}
					else
					{
						form2.textBox3.BackColor = Color.Red;
						UserDROAnIn2 = 0;
					}
				}
				else if ((Sorsz == 4))
				{
					if (((Regex.IsMatch(form2.textBox4.Text, "^0*[0-9]{1,9}$") && form2.textBox4.Text != "") && int.Parse(form2.textBox4.Text) > 999) && int.Parse(form2.textBox4.Text) < 2256)
					{
						form2.textBox4.BackColor = SystemColors.Window;
						UserDROAnOut1 = int.Parse(form2.textBox4.Text);
					}
					else
					{
						form2.textBox4.BackColor = Color.Red;
						UserDROAnOut1 = 0;
					}
				}
				else if ((Sorsz == 5))
				{
					if (((Regex.IsMatch(form2.textBox5.Text, "^0*[0-9]{1,9}$") && form2.textBox5.Text != "") && int.Parse(form2.textBox5.Text) > 999) && int.Parse(form2.textBox5.Text) < 2256)
					{
						form2.textBox5.BackColor = SystemColors.Window;
						UserDROAnOut2 = int.Parse(form2.textBox5.Text);
					}
					else
					{
						form2.textBox5.BackColor = Color.Red;
						UserDROAnOut2 = 0;
					}
				}
			}
			break;
		case 2:
			if ((MG.UC300stepperio != null))
			{
				UC300StepperIO form3 = MG.UC300stepperio;
				if ((Sorsz == 0))
				{
					if (((Regex.IsMatch(form3.textBox2.Text, "^0*[0-9]{1,9}$") && form3.textBox2.Text != "") && int.Parse(form3.textBox2.Text) > 999) && int.Parse(form3.textBox2.Text) < 2256)
					{
						form3.textBox2.BackColor = SystemColors.Window;
						UserDROAnIn1 = int.Parse(form3.textBox2.Text);
					}
					else
					{
						form3.textBox2.BackColor = Color.Red;
						UserDROAnIn1 = 0;
					}
				}
				else if ((Sorsz == 1))
				{
					if (((Regex.IsMatch(form3.textBox3.Text, "^0*[0-9]{1,9}$") && form3.textBox3.Text != "") && int.Parse(form3.textBox3.Text) > 999) && int.Parse(form3.textBox3.Text) < 2256)
					{
						form3.textBox3.BackColor = SystemColors.Window;
						UserDROAnIn2 = int.Parse(form3.textBox3.Text);
					}
					else
					{
						form3.textBox3.BackColor = Color.Red;
						UserDROAnIn2 = 0;
					}
				}
				else if ((Sorsz == 4))
				{
					if (((Regex.IsMatch(form3.textBox4.Text, "^0*[0-9]{1,9}$") && form3.textBox4.Text != "") && int.Parse(form3.textBox4.Text) > 999) && int.Parse(form3.textBox4.Text) < 2256)
					{
						form3.textBox4.BackColor = SystemColors.Window;
						UserDROAnOut1 = int.Parse(form3.textBox4.Text);
					}
					else
					{
						form3.textBox4.BackColor = Color.Red;
						UserDROAnOut1 = 0;
					}
				}
				else if ((Sorsz == 5))
				{
					if (((Regex.IsMatch(form3.textBox5.Text, "^0*[0-9]{1,9}$") && form3.textBox5.Text != "") && int.Parse(form3.textBox5.Text) > 999) && int.Parse(form3.textBox5.Text) < 2256)
					{
						form3.textBox5.BackColor = SystemColors.Window;
						UserDROAnOut2 = int.Parse(form3.textBox5.Text);
					}
					else
					{
						form3.textBox5.BackColor = Color.Red;
						UserDROAnOut2 = 0;
					}
				}
			}
			break;
		case 3:
			if ((MG.MK44A != null))
			{
				MK44 form4 = MG.MK44A;
				if ((Sorsz == 0))
				{
					if (((Regex.IsMatch(form4.textBox2.Text, "^0*[0-9]{1,9}$") && form4.textBox2.Text != "") && int.Parse(form4.textBox2.Text) > 999) && int.Parse(form4.textBox2.Text) < 2256)
					{
						form4.textBox2.BackColor = SystemColors.Window;
						UserDROAnIn1 = int.Parse(form4.textBox2.Text);
					}
					else
					{
						form4.textBox2.BackColor = Color.Red;
						UserDROAnIn1 = 0;
					}
				}
				else if ((Sorsz == 1))
				{
					if (((Regex.IsMatch(form4.textBox3.Text, "^0*[0-9]{1,9}$") && form4.textBox3.Text != "") && int.Parse(form4.textBox3.Text) > 999) && int.Parse(form4.textBox3.Text) < 2256)
					{
						form4.textBox3.BackColor = SystemColors.Window;
						UserDROAnIn2 = int.Parse(form4.textBox3.Text);
					}
					else
					{
						form4.textBox3.BackColor = Color.Red;
						UserDROAnIn2 = 0;
					}
				}
				else if ((Sorsz == 4))
				{
					if (((Regex.IsMatch(form4.textBox4.Text, "^0*[0-9]{1,9}$") && form4.textBox4.Text != "") && int.Parse(form4.textBox4.Text) > 999) && int.Parse(form4.textBox4.Text) < 2256)
					{
						form4.textBox4.BackColor = SystemColors.Window;
						UserDROAnOut1 = int.Parse(form4.textBox4.Text);
					}
					else
					{
						form4.textBox4.BackColor = Color.Red;
						UserDROAnOut1 = 0;
					}
				}
				else if ((Sorsz == 5))
				{
					if (((Regex.IsMatch(form4.textBox5.Text, "^0*[0-9]{1,9}$") && form4.textBox5.Text != "") && int.Parse(form4.textBox5.Text) > 999) && int.Parse(form4.textBox5.Text) < 2256)
					{
						form4.textBox5.BackColor = SystemColors.Window;
						UserDROAnOut2 = int.Parse(form4.textBox5.Text);
					}
					else
					{
						form4.textBox5.BackColor = Color.Red;
						UserDROAnOut2 = 0;
					}
				}
			}
			break;
		case 4:
			if ((MG.ISOBOB != null))
			{
				Isobob form5 = MG.ISOBOB;
				if ((Sorsz == 0))
				{
					if (((Regex.IsMatch(form5.textBox2.Text, "^0*[0-9]{1,9}$") && form5.textBox2.Text != "") && int.Parse(form5.textBox2.Text) > 999) && int.Parse(form5.textBox2.Text) < 2256)
					{
						form5.textBox2.BackColor = SystemColors.Window;
						UserDROAnIn1 = int.Parse(form5.textBox2.Text);
					}
					else
					{
						form5.textBox2.BackColor = Color.Red;
						UserDROAnIn1 = 0;
					}
				}
				else if ((Sorsz == 1))
				{
					if (((Regex.IsMatch(form5.textBox3.Text, "^0*[0-9]{1,9}$") && form5.textBox3.Text != "") && int.Parse(form5.textBox3.Text) > 999) && int.Parse(form5.textBox3.Text) < 2256)
					{
						form5.textBox3.BackColor = SystemColors.Window;
						UserDROAnIn2 = int.Parse(form5.textBox3.Text);
					}
					else
					{
						form5.textBox3.BackColor = Color.Red;
						UserDROAnIn2 = 0;
					}
				}
				else if ((Sorsz == 4))
				{
					if (((Regex.IsMatch(form5.textBox4.Text, "^0*[0-9]{1,9}$") && form5.textBox4.Text != "") && int.Parse(form5.textBox4.Text) > 999) && int.Parse(form5.textBox4.Text) < 2256)
					{
						form5.textBox4.BackColor = SystemColors.Window;
						UserDROAnOut1 = int.Parse(form5.textBox4.Text);
					}
					else
					{
						form5.textBox4.BackColor = Color.Red;
						UserDROAnOut1 = 0;
					}
				}
				else if ((Sorsz == 5))
				{
					if (((Regex.IsMatch(form5.textBox5.Text, "^0*[0-9]{1,9}$") && form5.textBox5.Text != "") && int.Parse(form5.textBox5.Text) > 999) && int.Parse(form5.textBox5.Text) < 2256)
					{
						form5.textBox5.BackColor = SystemColors.Window;
						UserDROAnOut2 = int.Parse(form5.textBox5.Text);
					}
					else
					{
						form5.textBox5.BackColor = Color.Red;
						UserDROAnOut2 = 0;
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// Validates the index prescaler, which must be 1–999. Empty text shows a message and resets to
	/// 1. Text with non-digits, or digits too many for an int, leaves num at 0, so the range check
	/// below resets it to 1 without a message.
	/// </summary>
	internal static void IndexChange()
	{
		int num = 0;
		if ((MG.xyzDemoDialog != null))
		{
			XYZDemoDialog form = MG.xyzDemoDialog;
			if ((Regex.IsMatch(form.textBox1.Text, "^[0-9]*$")))
			{
				// The pattern also matches the empty string, which is why the empty case is tested
				// separately inside it.
				if ((form.textBox1.Text != ""))
				{
					int.TryParse(form.textBox1.Text, out num);
				}
				else
				{
					MessageBox.Show("Invalid Index Prescaler number!", "UC300 CNC motion controller", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					form.textBox1.Text = "1";
					num = 1;
				}
			}
			// For example, "0500" parses to 500 and is kept, while "1000" parses but is out of
			// range, so the box is reset to "1" and IndexPrescale becomes 1.
			if ((num >= 1) && num <= 999)
			{
				IndexPrescale = num;
			}
			else
			{
				IndexPrescale = 1;
				form.textBox1.Text = "1";
			}
		}
	}

	/// <summary>
	/// Uses the same check as IndexChange on MG.UC3005lpt's textBox1. All five variants write the
	/// one shared IndexPrescale, so the value from whichever dialog was changed last is the one
	/// kept.
	/// </summary>
	internal static void IndexChange1()
	{
		int num = 0;
		if ((MG.UC3005lpt != null))
		{
			UC3005LPT form = MG.UC3005lpt;
			if ((Regex.IsMatch(form.textBox1.Text, "^[0-9]*$")))
			{
				if ((form.textBox1.Text != ""))
				{
					int.TryParse(form.textBox1.Text, out num);
				}
				else
				{
					MessageBox.Show("Invalid Index Prescaler number!", "UC300 CNC motion controller", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					form.textBox1.Text = "1";
					num = 1;
				}
			}
			if ((num >= 1) && num <= 999)
			{
				IndexPrescale = num;
			}
			else
			{
				IndexPrescale = 1;
				form.textBox1.Text = "1";
			}
		}
	}

	/// <summary>
	/// Uses the same check as IndexChange on MG.UC300stepperio's textBox1.
	/// </summary>
	internal static void IndexChange2()
	{
		int num = 0;
		if ((MG.UC300stepperio != null))
		{
			UC300StepperIO form = MG.UC300stepperio;
			if ((Regex.IsMatch(form.textBox1.Text, "^[0-9]*$")))
			{
				if ((form.textBox1.Text != ""))
				{
					int.TryParse(form.textBox1.Text, out num);
				}
				else
				{
					MessageBox.Show("Invalid Index Prescaler number!", "UC300 CNC motion controller", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					form.textBox1.Text = "1";
					num = 1;
				}
			}
			if ((num >= 1) && num <= 999)
			{
				IndexPrescale = num;
			}
			else
			{
				IndexPrescale = 1;
				form.textBox1.Text = "1";
			}
		}
	}

	/// <summary>
	/// Uses the same check as IndexChange on MG.MK44A's textBox1.
	/// </summary>
	internal static void IndexChange3()
	{
		int num = 0;
		if ((MG.MK44A != null))
		{
			MK44 form = MG.MK44A;
			if ((Regex.IsMatch(form.textBox1.Text, "^[0-9]*$")))
			{
				if ((form.textBox1.Text != ""))
				{
					int.TryParse(form.textBox1.Text, out num);
				}
				else
				{
					MessageBox.Show("Invalid Index Prescaler number!", "UC300 CNC motion controller", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					form.textBox1.Text = "1";
					num = 1;
				}
			}
			if ((num >= 1) && num <= 999)
			{
				IndexPrescale = num;
			}
			else
			{
				IndexPrescale = 1;
				form.textBox1.Text = "1";
			}
		}
	}

	/// <summary>
	/// Uses the same check as IndexChange on MG.ISOBOB's textBox1.
	/// </summary>
	internal static void IndexChange4()
	{
		int num = 0;
		if ((MG.ISOBOB != null))
		{
			Isobob form = MG.ISOBOB;
			if ((Regex.IsMatch(form.textBox1.Text, "^[0-9]*$")))
			{
				if ((form.textBox1.Text != ""))
				{
					int.TryParse(form.textBox1.Text, out num);
				}
				else
				{
					MessageBox.Show("Invalid Index Prescaler number!", "UC300 CNC motion controller", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					form.textBox1.Text = "1";
					num = 1;
				}
			}
			if ((num >= 1) && num <= 999)
			{
				IndexPrescale = num;
			}
			else
			{
				IndexPrescale = 1;
				form.textBox1.Text = "1";
			}
		}
	}

	/// <summary>
	/// Maps an output pin on port 1..5 to a number and returns 0 for any pin or port without an
	/// entry. Ports 1, 4 and 5 map only pins 1, 14, 16 and 17, while ports 2 and 3 also map pins 2
	/// to 9. For example, pin 5 on port 2 gives 2, pin 14 on port 4 gives 29, and pin 3 on port 1
	/// gives 0. These are the same pin and port sets that OutCheck handles for MBNUM 10.
	/// </summary>
	internal static int LPTKonvOut(int Pin, int Port)
	{
		// The switch runs on Port - 1, so case 0 is port 1, and a Port of 0 or below, or above 5,
		// falls to default.
		switch (Port - 1)
		{
		case 0:
			if (Pin == 1)
			{
				return 36;
			}
			if (Pin != 14)
			{
				if (Pin == 16)
				{
					return 35;
				}
				if (Pin == 17)
				{
					return 34;
				}
				return 0;
			}
			else
			{
				return 37;
			}
		case 1:
			if (Pin == 1)
			{
				return 10;
			}
			if (Pin != 14)
			{
				if (Pin != 2)
				{
					if (Pin != 3)
					{
						if (Pin != 16)
						{
							if (Pin != 4)
							{
								if (Pin != 17)
								{
									if (Pin != 5)
									{
										if (Pin != 6)
										{
											if (Pin != 7)
											{
												if (Pin != 8)
												{
													if (Pin == 9)
													{
														return 33;
													}
													return 0;
												}
												else
												{
													return 5;
												}
											}
											else
											{
												return 3;
											}
										}
										else
										{
											return 1;
										}
									}
									else
									{
										return 2;
									}
								}
								else
								{
									return 6;
								}
							}
							else
							{
								return 4;
							}
						}
						else
						{
							return 8;
						}
					}
					else
					{
						return 7;
					}
				}
				else
				{
					return 9;
				}
			}
			else
			{
				return 11;
			}
		case 2:
			if (Pin == 1)
			{
				return 23;
			}
			if (Pin != 14)
			{
				if (Pin != 2)
				{
					if (Pin != 3)
					{
						if (Pin != 16)
						{
							if (Pin != 4)
							{
								if (Pin != 17)
								{
									if (Pin != 5)
									{
										if (Pin != 6)
										{
											if (Pin != 7)
											{
												if (Pin != 8)
												{
													if (Pin == 9)
													{
														return 12;
													}
													return 0;
												}
												else
												{
													return 13;
												}
											}
											else
											{
												return 14;
											}
										}
										else
										{
											return 15;
										}
									}
									else
									{
										return 16;
									}
								}
								else
								{
									return 17;
								}
							}
							else
							{
								return 18;
							}
						}
						else
						{
							return 19;
						}
					}
					else
					{
						return 20;
					}
				}
				else
				{
					return 21;
				}
			}
			else
			{
				return 22;
			}
		case 3:
			if (Pin == 1)
			{
				return 27;
			}
			if (Pin != 14)
			{
				if (Pin == 16)
				{
					return 28;
				}
				if (Pin == 17)
				{
					return 25;
				}
				return 0;
			}
			else
			{
				return 29;
			}
		case 4:
			if (Pin == 1)
			{
				return 38;
			}
			if (Pin != 14)
			{
				if (Pin == 16)
				{
					return 24;
				}
				if (Pin == 17)
				{
					return 26;
				}
				return 0;
			}
			else
			{
				return 40;
			}
		default:
			return 0;
		}
	}

	/// <summary>
	/// Only port 1 has entries, for pins 1 to 12. Pin 1 gives 17 and pin 2 gives 18; from pin 3 on
	/// the result is 19 - Pin, so pin 3 gives 16 and pin 12 gives 7. Any other pin or port gives 0.
	/// OutCheck's MBNUM 6 branch handles the same pins.
	/// </summary>
	internal static int ISOBOBKonvOut(int Pin, int Port)
	{
		if ((Port == 1))
		{
			if ((Pin == 1))
			{
				return 17;
			}
			if ((Pin == 2))
			{
				return 18;
			}
			if ((Pin == 3))
			{
				return 16;
			}
			if ((Pin == 4))
			{
				return 15;
			}
			if ((Pin == 5))
			{
				return 14;
			}
			if ((Pin == 6))
			{
				return 13;
			}
			if ((Pin == 7))
			{
				return 12;
			}
			if ((Pin == 8))
			{
				return 11;
			}
			if ((Pin == 9))
			{
				return 10;
			}
			if ((Pin == 10))
			{
				return 9;
			}
			if ((Pin == 11))
			{
				return 8;
			}
			if ((Pin == 12))
			{
				return 7;
			}
			return 0;
		}
		return 0;
	}

	/// <summary>
	/// Takes a pin only, with no port. Pin 1 gives 2, and pins 2 to 8 go in swapped pairs: 2 gives
	/// 34, 3 gives 33, 4 gives 36, 5 gives 35, 6 gives 38, 7 gives 37 and 8 gives 40. Any other pin
	/// gives 0.
	/// </summary>
	internal static int StepperKonvOut(int Pin)
	{
		if ((Pin == 1))
		{
			return 2;
		}
		if ((Pin == 2))
		{
			return 34;
		}
		if ((Pin == 3))
		{
			return 33;
		}
		if ((Pin == 4))
		{
			return 36;
		}
		if ((Pin == 5))
		{
			return 35;
		}
		if ((Pin == 6))
		{
			return 38;
		}
		if ((Pin == 7))
		{
			return 37;
		}
		if ((Pin == 8))
		{
			return 40;
		}
		return 0;
	}

	/// <summary>
	/// Port 1 maps pins 1 to 9 to the same number and pins 14, 16 and 17 to 10, 11 and 12. Ports 2
	/// and 3 map only pins 1, 14, 16 and 17, and port 4 has no entries. Port 5 maps pins 5 to 16
	/// and 25 to 33 by alternating between two runs: 5 gives 15, 6 gives 27, 7 gives 16, 8 gives
	/// 28, and so on up to 33, which gives 25. These sets match the pins OutCheck handles for MBNUM
	/// 4.
	/// </summary>
	internal static int MK44KonvOut(int Pin, int Port)
	{
		switch (Port - 1)
		{
		case 0:
			if (Pin == 1)
			{
				return 1;
			}
			if (Pin == 2)
			{
				return 2;
			}
			if (Pin == 3)
			{
				return 3;
			}
			if (Pin == 4)
			{
				return 4;
			}
			if (Pin == 5)
			{
				return 5;
			}
			if (Pin == 6)
			{
				return 6;
			}
			if (Pin == 7)
			{
				return 7;
			}
			if (Pin == 8)
			{
				return 8;
			}
			if (Pin == 9)
			{
				return 9;
			}
			if (Pin != 14)
			{
				if (Pin == 16)
				{
					return 11;
				}
				if (Pin == 17)
				{
					return 12;
				}
				return 0;
			}
			else
			{
				return 10;
			}
		case 1:
			if (Pin == 1)
			{
				return 39;
			}
			if (Pin != 14)
			{
				if (Pin == 16)
				{
					return 40;
				}
				if (Pin == 17)
				{
					return 14;
				}
				return 0;
			}
			else
			{
				return 13;
			}
		case 2:
			if (Pin == 1)
			{
				return 41;
			}
			if (Pin != 14)
			{
				if (Pin == 16)
				{
					return 26;
				}
				if (Pin == 17)
				{
					return 38;
				}
				return 0;
			}
			else
			{
				return 37;
			}
		// Port 4 returns 0 for every pin.
		case 3:
			return 0;
		case 4:
			if (Pin == 5)
			{
				return 15;
			}
			if (Pin == 6)
			{
				return 27;
			}
			if (Pin == 7)
			{
				return 16;
			}
			if (Pin == 8)
			{
				return 28;
			}
			if (Pin == 9)
			{
				return 17;
			}
			if (Pin == 10)
			{
				return 29;
			}
			if (Pin == 11)
			{
				return 18;
			}
			if (Pin == 12)
			{
				return 30;
			}
			if (Pin == 13)
			{
				return 19;
			}
			if (Pin == 14)
			{
				return 31;
			}
			if (Pin == 15)
			{
				return 20;
			}
			if (Pin == 16)
			{
				return 32;
			}
			if (Pin == 25)
			{
				return 21;
			}
			if (Pin == 26)
			{
				return 33;
			}
			if (Pin == 27)
			{
				return 22;
			}
			if (Pin == 28)
			{
				return 34;
			}
			if (Pin == 29)
			{
				return 23;
			}
			if (Pin == 30)
			{
				return 35;
			}
			if (Pin == 31)
			{
				return 24;
			}
			if (Pin == 32)
			{
				return 36;
			}
			if (Pin == 33)
			{
				return 25;
			}
			return 0;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Maps an input pin on port 1..5 to a number, or 0 when there is no entry. Ports 1, 4 and 5
	/// map pins 2 to 13 and 15, while ports 2 and 3 map only pins 10 to 13 and 15. These are
	/// exactly the pins LPTPinCheck accepts when its direction byte equals the port, so a pin that
	/// passes that check gets a nonzero result here. For example, pin 2 on port 1 gives 43 and pin
	/// 15 on port 3 gives 13.
	/// </summary>
	internal static int LPTKonvInp(int Pin, int Port)
	{
		switch (Port - 1)
		{
		case 0:
			if (Pin != 2)
			{
				if (Pin != 15)
				{
					if (Pin != 3)
					{
						if (Pin != 4)
						{
							if (Pin != 5)
							{
								if (Pin != 6)
								{
									if (Pin != 7)
									{
										if (Pin != 8)
										{
											if (Pin != 9)
											{
												if (Pin != 10)
												{
													if (Pin != 11)
													{
														if (Pin != 12)
														{
															if (Pin == 13)
															{
																return 54;
															}
															return 0;
														}
														else
														{
															return 52;
														}
													}
													else
													{
														return 53;
													}
												}
												else
												{
													return 51;
												}
											}
											else
											{
												return 50;
											}
										}
										else
										{
											return 49;
										}
									}
									else
									{
										return 48;
									}
								}
								else
								{
									return 47;
								}
							}
							else
							{
								return 46;
							}
						}
						else
						{
							return 44;
						}
					}
					else
					{
						return 45;
					}
				}
				else
				{
					return 42;
				}
			}
			else
			{
				return 43;
			}
		case 1:
			if (Pin == 15)
			{
				return 39;
			}
			if (Pin == 10)
			{
				return 36;
			}
			if (Pin == 11)
			{
				return 38;
			}
			if (Pin == 12)
			{
				return 41;
			}
			if (Pin == 13)
			{
				return 40;
			}
			return 0;
		case 2:
			if (Pin == 15)
			{
				return 13;
			}
			if (Pin == 10)
			{
				return 32;
			}
			if (Pin == 11)
			{
				return 35;
			}
			if (Pin == 12)
			{
				return 34;
			}
			if (Pin == 13)
			{
				return 37;
			}
			return 0;
		case 3:
			if (Pin != 2)
			{
				if (Pin != 15)
				{
					if (Pin != 3)
					{
						if (Pin != 4)
						{
							if (Pin != 5)
							{
								if (Pin != 6)
								{
									if (Pin != 7)
									{
										if (Pin != 8)
										{
											if (Pin != 9)
											{
												if (Pin != 10)
												{
													if (Pin != 11)
													{
														if (Pin != 12)
														{
															if (Pin == 13)
															{
																return 1;
															}
															return 0;
														}
														else
														{
															return 2;
														}
													}
													else
													{
														return 3;
													}
												}
												else
												{
													return 4;
												}
											}
											else
											{
												return 5;
											}
										}
										else
										{
											return 6;
										}
									}
									else
									{
										return 7;
									}
								}
								else
								{
									return 8;
								}
							}
							else
							{
								return 12;
							}
						}
						else
						{
							return 11;
						}
					}
					else
					{
						return 10;
					}
				}
				else
				{
					return 14;
				}
			}
			else
			{
				return 9;
			}
		case 4:
			if (Pin != 2)
			{
				if (Pin != 15)
				{
					if (Pin != 3)
					{
						if (Pin != 4)
						{
							if (Pin != 5)
							{
								if (Pin != 6)
								{
									if (Pin != 7)
									{
										if (Pin != 8)
										{
											if (Pin != 9)
											{
												if (Pin != 10)
												{
													if (Pin != 11)
													{
														if (Pin != 12)
														{
															if (Pin == 13)
															{
																return 18;
															}
															return 0;
														}
														else
														{
															return 17;
														}
													}
													else
													{
														return 20;
													}
												}
												else
												{
													return 19;
												}
											}
											else
											{
												return 22;
											}
										}
										else
										{
											return 21;
										}
									}
									else
									{
										return 24;
									}
								}
								else
								{
									return 23;
								}
							}
							else
							{
								return 26;
							}
						}
						else
						{
							return 25;
						}
					}
					else
					{
						return 27;
					}
				}
				else
				{
					return 15;
				}
			}
			else
			{
				return 28;
			}
		default:
			return 0;
		}
	}

	/// <summary>
	/// Only port 1 has entries, for pins 1 to 15. Results count down from 51 at pin 1 to 36 at pin
	/// 15, with 46 skipped between pin 5 (47) and pin 6 (45). Any other pin or port gives 0.
	/// </summary>
	internal static int ISOBOBKonvInp(int Pin, int Port)
	{
		if ((Port == 1))
		{
			if ((Pin == 1))
			{
				return 51;
			}
			if ((Pin == 2))
			{
				return 50;
			}
			if ((Pin == 3))
			{
				return 49;
			}
			if ((Pin == 4))
			{
				return 48;
			}
			if ((Pin == 5))
			{
				return 47;
			}
			if ((Pin == 6))
			{
				return 45;
			}
			if ((Pin == 7))
			{
				return 44;
			}
			if ((Pin == 8))
			{
				return 43;
			}
			if ((Pin == 9))
			{
				return 42;
			}
			if ((Pin == 10))
			{
				return 41;
			}
			if ((Pin == 11))
			{
				return 40;
			}
			if ((Pin == 12))
			{
				return 39;
			}
			if ((Pin == 13))
			{
				return 38;
			}
			if ((Pin == 14))
			{
				return 37;
			}
			if ((Pin == 15))
			{
				return 36;
			}
			return 0;
		}
		return 0;
	}

	/// <summary>
	/// Pin n from 1 to 8 gives 33 + 2n, so pin 1 gives 35 and pin 8 gives 49. Any other pin gives
	/// 0, and there is no port argument.
	/// </summary>
	internal static int StepperKonvInp(int Pin)
	{
		if ((Pin == 1))
		{
			return 35;
		}
		if ((Pin == 2))
		{
			return 37;
		}
		if ((Pin == 3))
		{
			return 39;
		}
		if ((Pin == 4))
		{
			return 41;
		}
		if ((Pin == 5))
		{
			return 43;
		}
		if ((Pin == 6))
		{
			return 45;
		}
		if ((Pin == 7))
		{
			return 47;
		}
		if ((Pin == 8))
		{
			return 49;
		}
		return 0;
	}

	/// <summary>
	/// Port 1 maps pins 10 to 13 and 15, ports 2 and 3 map pins 2 to 13 and 15, and port 4 maps
	/// pins 5 to 16 and 25 to 33. Port 5 and any other value fall to default and give 0. These sets
	/// are the ones LPTPinCheckMK44 accepts for direction bytes 1 to 4. Port 2 counts down from 48
	/// at pin 2 to 37 at pin 13, and pin 15 gives 36.
	/// </summary>
	internal static int MK44KonvInp(int Pin, int Port)
	{
		switch (Port - 1)
		{
		case 0:
			if (Pin == 10)
			{
				return 54;
			}
			if (Pin == 11)
			{
				return 52;
			}
			if (Pin == 12)
			{
				return 53;
			}
			if (Pin == 13)
			{
				return 51;
			}
			if (Pin == 15)
			{
				return 50;
			}
			return 0;
		case 1:
			if (Pin == 2)
			{
				return 48;
			}
			if (Pin == 3)
			{
				return 47;
			}
			if (Pin == 4)
			{
				return 46;
			}
			if (Pin == 5)
			{
				return 45;
			}
			if (Pin == 6)
			{
				return 44;
			}
			if (Pin == 7)
			{
				return 43;
			}
			if (Pin == 8)
			{
				return 42;
			}
			if (Pin == 9)
			{
				return 41;
			}
			if (Pin == 10)
			{
				return 40;
			}
			if (Pin == 11)
			{
				return 39;
			}
			if (Pin == 12)
			{
				return 38;
			}
			if (Pin == 13)
			{
				return 37;
			}
			if (Pin == 15)
			{
				return 36;
			}
			return 0;
		case 2:
			if (Pin == 2)
			{
				return 49;
			}
			if (Pin == 3)
			{
				return 35;
			}
			if (Pin == 4)
			{
				return 34;
			}
			if (Pin == 5)
			{
				return 33;
			}
			if (Pin == 6)
			{
				return 32;
			}
			if (Pin == 7)
			{
				return 31;
			}
			if (Pin == 8)
			{
				return 30;
			}
			if (Pin == 9)
			{
				return 29;
			}
			if (Pin == 10)
			{
				return 27;
			}
			if (Pin == 11)
			{
				return 28;
			}
			if (Pin == 12)
			{
				return 4;
			}
			if (Pin == 13)
			{
				return 15;
			}
			if (Pin == 15)
			{
				return 1;
			}
			return 0;
		// Port 4 alternates between two descending runs: pin 5 gives 26, 6 gives 14, 7 gives 25, 8
		// gives 13, and so on down to pin 33, which gives 16.
		case 3:
			if (Pin == 5)
			{
				return 26;
			}
			if (Pin == 6)
			{
				return 14;
			}
			if (Pin == 7)
			{
				return 25;
			}
			if (Pin == 8)
			{
				return 13;
			}
			if (Pin == 9)
			{
				return 24;
			}
			if (Pin == 10)
			{
				return 12;
			}
			if (Pin == 11)
			{
				return 23;
			}
			if (Pin == 12)
			{
				return 11;
			}
			if (Pin == 13)
			{
				return 22;
			}
			if (Pin == 14)
			{
				return 10;
			}
			if (Pin == 15)
			{
				return 21;
			}
			if (Pin == 16)
			{
				return 9;
			}
			if (Pin == 25)
			{
				return 20;
			}
			if (Pin == 26)
			{
				return 8;
			}
			if (Pin == 27)
			{
				return 19;
			}
			if (Pin == 28)
			{
				return 7;
			}
			if (Pin == 29)
			{
				return 18;
			}
			if (Pin == 30)
			{
				return 6;
			}
			if (Pin == 31)
			{
				return 17;
			}
			if (Pin == 32)
			{
				return 5;
			}
			if (Pin == 33)
			{
				return 16;
			}
			return 0;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Reports whether the input configured in record Sign uses a pin that LPTKonvInp can map.
	/// Records are 16 bytes apart starting from Engine; within one record, the byte at 164593 is
	/// compared with pin numbers and the byte at 164594 chooses which pin set applies. Both bytes
	/// are read as sbyte, so stored values of 128 and above arrive negative, fall to the default
	/// and give false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool LPTPinCheck(int Sign)
	{
		byte* path = (byte*)Engine + Sign * 16;
		sbyte direction = *(sbyte*)(path + 164594);
		sbyte switchId = *(sbyte*)(path + 164593);
		switch (direction)
		{
		case 1:
		case 4:
		case 5:
			// For example, direction 4 with pin byte 15 gives true, while direction 2 with pin
			// byte 5 gives false, because ports 2 and 3 accept only pins 10 to 13 and 15.
			return (switchId >= 2 && switchId <= 13) || switchId == 15;
		case 2:
		case 3:
			return (switchId >= 10 && switchId <= 13) || switchId == 15;
		default:
			return false;
		}
	}

	/// <summary>
	/// Uses the same record layout as LPTPinCheck but checks against MK44KonvInp's sets: direction
	/// 1 accepts pins 10 to 13 and 15, 2 and 3 accept 2 to 13 and 15, 4 accepts 5 to 16 and 25 to
	/// 33, and anything else gives false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool LPTPinCheckMK44(int Sign)
	{
		byte* path = (byte*)Engine + Sign * 16;
		sbyte direction = *(sbyte*)(path + 164594);
		sbyte switchId = *(sbyte*)(path + 164593);
		switch (direction)
		{
		case 1:
			return (switchId >= 10 && switchId <= 13) || switchId == 15;
		case 2:
		case 3:
			return (switchId >= 2 && switchId <= 13) || switchId == 15;
		case 4:
			return (switchId >= 5 && switchId <= 16) || (switchId >= 25 && switchId <= 33);
		default:
			return false;
		}
	}

	/// <summary>
	/// Clears the device buffers twice with a one-second Sleep in between, so bytes that arrive
	/// during the pause are dropped as well. The mask 3 combines the D2XX receive (1) and transmit
	/// (2) purge flags. The calling thread is blocked for the whole second.
	/// </summary>
	internal static unsafe void USBErrRep()
	{
		FT_Purge(ftHandle, 3u);
		Sleep(1000u);
		FT_Purge(ftHandle, 3u);
	}

	/// <summary>
	/// Maps a code to a number from 1 to 20, or to 0 for any other value. The accepted codes come
	/// in consecutive pairs: 1839/1840, 2095/2096, 2351/2352, 2607/2608, 2863/2864 and 3119/3120,
	/// then 4143/4144, 4399/4400, 4655/4656 and 4911/4912. For MBNUM other than 4 and 6 the pairs
	/// give 1 and 2, then 3 and 4, and so on in order, so 2352 gives 6 and 4143 gives 13.
	/// </summary>
	internal static int CommCheck(int x)
	{
		if (MBNUM != 6 && MBNUM != 4)
		{
			if (x <= 3119)
			{
				if (x != 3119)
				{
					if (x <= 2352)
					{
						if (x != 2352)
						{
							if (x <= 2095)
							{
								switch (x)
								{
								case 1839:
									return 1;
								default:
									if (x == 2095)
									{
										return 3;
									}
									return 0;
								case 1840:
									return 2;
								}
							}
							else
							{
								if (x != 2096)
								{
									if (x == 2351)
									{
										return 5;
									}
									return 0;
								}
								return 4;
							}
						}
						else
						{
							return 6;
						}
					}
					else if (x <= 2863)
					{
						switch (x)
						{
						case 2607:
							return 7;
						default:
							if (x == 2863)
							{
								return 9;
							}
							return 0;
						case 2608:
							return 8;
						}
					}
					else
					{
						if (x != 2864)
						{
							return 0;
						}
						return 10;
					}
				}
				else
				{
					return 11;
				}
			}
			else if (x <= 4400)
			{
				if (x != 4400)
				{
					if (x <= 4144)
					{
						switch (x)
						{
						case 3120:
							return 12;
						default:
							if (x == 4144)
							{
								return 14;
							}
							return 0;
						case 4143:
							return 13;
						}
					}
					else
					{
						if (x != 4399)
						{
							return 0;
						}
						return 15;
					}
				}
				else
				{
					return 16;
				}
			}
			else if (x <= 4911)
			{
				switch (x)
				{
				case 4655:
					return 17;
				default:
					if (x == 4911)
					{
						return 19;
					}
					return 0;
				case 4656:
					return 18;
				}
			}
			else
			{
				if (x != 4912)
				{
					return 0;
				}
				return 20;
			}
		}
		// MBNUM 4 and 6 reach this second tree, which uses the same pairs with each pair's results
		// swapped: 1839 gives 2, 1840 gives 1, 2352 gives 5 and 4912 gives 19. Unknown codes still
		// give 0.
		if (x <= 3119)
		{
			if (x != 3119)
			{
				if (x <= 2352)
				{
					if (x != 2352)
					{
						if (x <= 2095)
						{
							switch (x)
							{
							case 1839:
								return 2;
							default:
								if (x == 2095)
								{
									return 4;
								}
								return 0;
							case 1840:
								return 1;
							}
						}
						else
						{
							if (x != 2096)
							{
								if (x == 2351)
								{
									return 6;
								}
								return 0;
							}
							return 3;
						}
					}
					else
					{
						return 5;
					}
				}
				else if (x <= 2863)
				{
					switch (x)
					{
					case 2607:
						return 8;
					default:
						if (x == 2863)
						{
							return 10;
						}
						return 0;
					case 2608:
						return 7;
					}
				}
				else
				{
					if (x != 2864)
					{
						return 0;
					}
					return 9;
				}
			}
			else
			{
				return 12;
			}
		}
		else if (x <= 4400)
		{
			if (x != 4400)
			{
				if (x <= 4144)
				{
					switch (x)
					{
					case 3120:
						return 11;
					default:
						if (x == 4144)
						{
							return 13;
						}
						return 0;
					case 4143:
						return 14;
					}
				}
				else
				{
					if (x != 4399)
					{
						return 0;
					}
					return 16;
				}
			}
			else
			{
				return 15;
			}
		}
		else if (x <= 4911)
		{
			switch (x)
			{
			case 4655:
				return 18;
			default:
				if (x == 4911)
				{
					return 20;
				}
				return 0;
			case 4656:
				return 17;
			}
		}
		else
		{
			if (x != 4912)
			{
				return 0;
			}
			return 19;
		}
	}

	/// <summary>
	/// Copies bits of the state words OutS1 to OutS3 into the output records for the board chosen
	/// by MBNUM; the values 10, 6 and 4 have branches, and any other value does nothing. Each
	/// branch walks records 7 to 19, skips records 13, 14 and 15 and any record whose first byte is
	/// 0, then reads the record's pin and port. SetOut writes the bit for MBNUM 10 and SetOutN for
	/// MBNUM 6 and 4. A pin or port without a case leaves that record's output byte unchanged.
	/// </summary>
	internal unsafe static void OutCheck()
	{
		if ((MBNUM == 10))
		{
			int num = 7;
			// ptr starts at Engine + 165476, which equals Engine + 7*5 + 165441, and advances 5
			// bytes per record. For record num, ptr[-1] is at num*5 + 165440 (the flag tested
			// nonzero), ptr[0] at num*5 + 165441 (the pin) and ptr[1] at num*5 + 165442 (the
			// port). SetOut and SetOutN use num*5 + 165443 and num*5 + 165444, so each 5-byte
			// record holds flag, pin, port, polarity and value.
			byte* ptr = (byte*)Engine + 165476;
			do
			{
				// For example, record 13 is skipped even when its flag is set, while record 12
				// with flag 1, pin 5 and port 2 takes OutS1 & 2.
				if ((num < 13 || num > 15) && ptr[-1] != 0)
				{
					int pin = (sbyte)ptr[0];
					int port = (sbyte)ptr[1];
					if (pin != 0)
					{
						if (port == 1)
						{
							switch (pin)
							{
							case 1:
								SetOut(num, OutS3 & 8);
								break;
							case 14:
								SetOut(num, OutS3 & 16);
								break;
							case 16:
								SetOut(num, OutS3 & 4);
								break;
							case 17:
								SetOut(num, OutS3 & 2);
								break;
							}
						}
						else if (port == 2)
						{
							switch (pin)
							{
							case 1:
								SetOut(num, OutS1 & 512);
								break;
							case 2:
								SetOut(num, OutS1 & 256);
								break;
							case 3:
								SetOut(num, OutS1 & 64);
								break;
							case 4:
								SetOut(num, OutS1 & 8);
								break;
							case 5:
								SetOut(num, OutS1 & 2);
								break;
							case 6:
								SetOut(num, OutS1 & 1);
								break;
							case 7:
								SetOut(num, OutS1 & 4);
								break;
							case 8:
								SetOut(num, OutS1 & 16);
								break;
							case 9:
								SetOut(num, OutS3 & 1);
								break;
							case 14:
								SetOut(num, OutS1 & 1024);
								break;
							case 16:
								SetOut(num, OutS1 & 128);
								break;
							case 17:
								SetOut(num, OutS1 & 32);
								break;
							}
						}
						else if (port == 3)
						{
							switch (pin)
							{
							case 1:
								SetOut(num, OutS2 & 64);
								break;
							case 2:
								SetOut(num, OutS2 & 16);
								break;
							case 3:
								SetOut(num, OutS2 & 8);
								break;
							case 4:
								SetOut(num, OutS2 & 2);
								break;
							case 5:
								SetOut(num, OutS1 & 32768);
								break;
							case 6:
								SetOut(num, OutS1 & 16384);
								break;
							case 7:
								SetOut(num, OutS1 & 8192);
								break;
							case 8:
								SetOut(num, OutS1 & 4096);
								break;
							case 9:
								SetOut(num, OutS1 & 2048);
								break;
							case 14:
								SetOut(num, OutS2 & 32);
								break;
							case 16:
								SetOut(num, OutS2 & 4);
								break;
							case 17:
								SetOut(num, OutS2 & 1);
								break;
							}
						}
						else if (port == 4)
						{
							switch (pin)
							{
							case 1:
								SetOut(num, OutS2 & 1024);
								break;
							case 14:
								SetOut(num, OutS2 & 4096);
								break;
							case 16:
								SetOut(num, OutS2 & 2048);
								break;
							case 17:
								SetOut(num, OutS2 & 256);
								break;
							}
						}
						else if (port == 5)
						{
							switch (pin)
							{
							case 1:
								SetOut(num, OutS3 & 32);
								break;
							case 14:
								SetOut(num, OutS3 & 128);
								break;
							case 16:
								SetOut(num, OutS2 & 128);
								break;
							case 17:
								SetOut(num, OutS2 & 512);
								break;
							}
						}
					}
				}
				++num;
				ptr += 5;
			}
			while (num < 20);
		}
		else if ((MBNUM == 6))
		{
			int num = 7;
			byte* ptr = (byte*)Engine + 165476;
			do
			{
				if ((num < 13 || num > 15) && ptr[-1] != 0)
				{
					int pin = (sbyte)ptr[0];
					// This branch handles only port 1, pins 1 to 12, which is the same set
					// ISOBOBKonvOut maps. A record on any other port is left alone.
					if (pin != 0 && (sbyte)ptr[1] == 1)
					{
						switch (pin)
						{
						case 1:
							SetOutN(num, OutS2 & 1);
							break;
						case 2:
							SetOutN(num, OutS2 & 2);
							break;
						case 3:
							SetOutN(num, OutS1 & 32768);
							break;
						case 4:
							SetOutN(num, OutS1 & 16384);
							break;
						case 5:
							SetOutN(num, OutS1 & 8192);
							break;
						case 6:
							SetOutN(num, OutS1 & 4096);
							break;
						case 7:
							SetOutN(num, OutS1 & 2048);
							break;
						case 8:
							SetOutN(num, OutS1 & 1024);
							break;
						case 9:
							SetOutN(num, OutS1 & 512);
							break;
						case 10:
							SetOutN(num, OutS1 & 256);
							break;
						case 11:
							SetOutN(num, OutS1 & 128);
							break;
						case 12:
							SetOutN(num, OutS1 & 64);
							break;
						}
					}
				}
				++num;
				ptr += 5;
			}
			while (num < 20);
		}
		else if ((MBNUM == 4))
		{
			int num = 7;
			byte* ptr = (byte*)Engine + 165476;
			do
			{
				if ((num < 13 || num > 15) && ptr[-1] != 0)
				{
					int pin = (sbyte)ptr[0];
					int port = (sbyte)ptr[1];
					// Ports 1, 2, 3 and 5 have cases here and port 4 has none, which matches
					// MK44KonvOut returning 0 for every pin on port 4.
					if (pin != 0)
					{
						if (port == 1)
						{
							switch (pin)
							{
							case 1:
								SetOutN(num, OutS1 & 1);
								break;
							case 2:
								SetOutN(num, OutS1 & 2);
								break;
							case 3:
								SetOutN(num, OutS1 & 4);
								break;
							case 4:
								SetOutN(num, OutS1 & 8);
								break;
							case 5:
								SetOutN(num, OutS1 & 16);
								break;
							case 6:
								SetOutN(num, OutS1 & 32);
								break;
							case 7:
								SetOutN(num, OutS1 & 64);
								break;
							case 8:
								SetOutN(num, OutS1 & 128);
								break;
							case 9:
								SetOutN(num, OutS1 & 256);
								break;
							case 14:
								SetOutN(num, OutS1 & 512);
								break;
							case 16:
								SetOutN(num, OutS1 & 1024);
								break;
							case 17:
								SetOutN(num, OutS1 & 2048);
								break;
							}
						}
						else if (port == 2)
						{
							switch (pin)
							{
							case 1:
								SetOutN(num, OutS3 & 64);
								break;
							case 14:
								SetOutN(num, OutS1 & 4096);
								break;
							case 16:
								SetOutN(num, OutS3 & 128);
								break;
							case 17:
								SetOutN(num, OutS1 & 8192);
								break;
							}
						}
						else if (port == 3)
						{
							switch (pin)
							{
							case 1:
								SetOutN(num, OutS3 & 256);
								break;
							case 14:
								SetOutN(num, OutS3 & 16);
								break;
							case 16:
								SetOutN(num, OutS2 & 512);
								break;
							case 17:
								SetOutN(num, OutS3 & 32);
								break;
							}
						}
						else if (port == 5)
						{
							// Odd pins step through consecutive bits starting at OutS1 bit 14
							// (16384) and running on into OutS2 bit 8 (256). Even pins start at
							// OutS2 bit 10 (1024) and run into OutS3 bit 3 (8). This is the same
							// interleaving as MK44KonvOut's port 5 results.
							switch (pin)
							{
							case 5:
								SetOutN(num, OutS1 & 16384);
								break;
							case 6:
								SetOutN(num, OutS2 & 1024);
								break;
							case 7:
								SetOutN(num, OutS1 & 32768);
								break;
							case 8:
								SetOutN(num, OutS2 & 2048);
								break;
							case 9:
								SetOutN(num, OutS2 & 1);
								break;
							case 10:
								SetOutN(num, OutS2 & 4096);
								break;
							case 11:
								SetOutN(num, OutS2 & 2);
								break;
							case 12:
								SetOutN(num, OutS2 & 8192);
								break;
							case 13:
								SetOutN(num, OutS2 & 4);
								break;
							case 14:
								SetOutN(num, OutS2 & 16384);
								break;
							case 15:
								SetOutN(num, OutS2 & 8);
								break;
							case 16:
								SetOutN(num, OutS2 & 32768);
								break;
							case 25:
								SetOutN(num, OutS2 & 16);
								break;
							case 26:
								SetOutN(num, OutS3 & 1);
								break;
							case 27:
								SetOutN(num, OutS2 & 32);
								break;
							case 28:
								SetOutN(num, OutS3 & 2);
								break;
							case 29:
								SetOutN(num, OutS2 & 64);
								break;
							case 30:
								SetOutN(num, OutS3 & 4);
								break;
							case 31:
								SetOutN(num, OutS2 & 128);
								break;
							case 32:
								SetOutN(num, OutS3 & 8);
								break;
							case 33:
								SetOutN(num, OutS2 & 256);
								break;
							}
						}
					}
				}
				++num;
				ptr += 5;
			}
			while (num < 20);
		}
	}

	/// <summary>
	/// Drives output record from a state bit, honouring its polarity byte. The output is 1 when
	/// the bit's truth equals the polarity flag. Example: state=8 with polarity 1 gives 1; state=0
	/// with polarity 1 gives 0.
	/// </summary>
	internal unsafe static void SetOut(int record, int state)
	{
		// Output records are 5 bytes apart, so a record starts at record*5. The polarity byte
		// comes just before the value byte.
		byte* output = (byte*)Engine + record * 5;
		bool polarity = output[165443] != 0;
		output[165444] = (byte)(((state != 0) == polarity) ? 1 : 0);
	}

	/// <summary>
	/// Inverse of SetOut: the output is 1 when the bit's truth differs from the polarity flag.
	/// Example: state=8 with polarity 1 gives 0. The boards with MBNUM 6 and 4 use this form, MBNUM 10
	/// uses SetOut.
	/// </summary>
	internal unsafe static void SetOutN(int record, int state)
	{
		// Reads and writes the same two bytes of the record as SetOut. For example, with polarity
		// 0 a state of 8 gives 1 here and 0 from SetOut.
		byte* output = (byte*)Engine + record * 5;
		bool polarity = output[165443] != 0;
		output[165444] = (byte)(((state != 0) != polarity) ? 1 : 0);
	}

	/// <summary>
	/// -2147024882 is the HRESULT E_OUTOFMEMORY (0x8007000E), which is passed to ThrowHResult.
	/// </summary>
	internal static void ThrowOutOfMemory()
	{
		ThrowHResult(-2147024882);
	}

	/// <summary>
	/// Makes sure the string's buffer can take nLength characters without writing into a buffer
	/// that other strings share. The header sits 16 bytes before the character pointer, and this
	/// code uses its ints at +4, +8 and +12 as current length, allocated length and reference
	/// count, which matches ATL's string data layout with 32-bit pointers. The target is raised to
	/// the current length when that is larger, so the buffer is never asked to shrink below its
	/// contents.
	/// </summary>
	internal unsafe static void PrepareWrite(CSimpleStringT* e, int nLength)
	{
		byte* data = (byte*)(*(nint*)e - 16);
		int num = *(int*)(data + 4);
		if (num > nLength)
		{
			nLength = num;
		}
		// A shared buffer (reference count above 1) is handed to Fork with the target length instead
		// of being grown in place.
		if (*(int*)(data + 12) > 1)
		{
			Fork(e, nLength);
		}
		else
		{
			int num2 = *(int*)(data + 8);
			// Nothing happens when the buffer is unshared and already holds nLength or more
			// characters.
			if (num2 < nLength)
			{
				int arg = num2;
				// A buffer larger than 1024 grows by 1024, and any other buffer doubles; the
				// result is then raised to nLength if it is still too short. For example,
				// allocated 100 and needed 150 gives 200, allocated 2000 and needed 2100 gives
				// 3024, allocated 100 and needed 500 gives 500, and exactly 1024 doubles to 2048.
				if (arg > 1024)
				{
					arg += 1024;
				}
				else
				{
					arg <<= 1;
				}
				if (arg < nLength)
				{
					arg = nLength;
				}
				Reallocate(e, arg);
			}
		}
	}
}
