using System;
using System.Runtime.InteropServices;
using CrtImplementationDetails;

/// <summary>
/// The module start-up members the first commit's start-up code names (compiler-made; no job of
/// the part runs them), in their plainest form. Part 003 holds them under readable names, given
/// beside each.
/// </summary>
internal partial class Module1
{
	// managedInitialized, nativeInitialized, nativeStarted, appDomainCount.
	internal static bool cx;
	internal static bool cz;
	internal static bool dd;
	internal static int da;

	// exitListSize, onExitBegin, onExitEnd: the module's exit list.
	internal static uint dk;
	internal static unsafe delegate*<void>* dl;
	internal static unsafe delegate*<void>* dm;

	internal static uint __native_dllmain_reason = uint.MaxValue;
	internal static uint __native_vcclrit_reason = uint.MaxValue;
	internal static __enative_startup_state __native_startup_state;

	// HasManagedInitializers, HasNativeInitializers: the part has none.
	internal static bool jc() => false;

	internal static bool jd() => false;

	// InitializeDefaultDomainCore.
	internal static void jf()
	{
	}

	// InitializeModule.
	internal static unsafe void jt(LanguageSupport* e)
	{
		cx = true;
	}

	// CleanupLastAppDomain.
	internal static void jw()
	{
		_exit_callback();
	}

	// GetLock, SetLock, DestroyLock: the lock object behind lockHandle.
	internal static unsafe object ki() => lockHandle == null ? null : GCHandle.FromIntPtr((IntPtr)lockHandle).Target;

	internal static unsafe void kh(object o)
	{
		lockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(o)).ToPointer();
	}

	internal static unsafe void kj()
	{
		GCHandle.FromIntPtr((IntPtr)lockHandle).Free();
		lockHandle = null;
	}

	// ExitHandler, registered by RegisterExitHandler.
	internal static void ky()
	{
		cz = false;
	}

	// Runs the app domain's exit list, last registered first.
	internal static unsafe void _app_exit_callback()
	{
		for (delegate*<void>* p = __onexitend_app_domain; p > __onexitbegin_app_domain;)
			(*--p)();
	}

	// Runs the module's exit list, last registered first.
	internal static unsafe void _exit_callback()
	{
		for (delegate*<void>* p = dm; p > dl;)
			(*--p)();
	}

	// Adds a function to the module's exit list while it has room.
	internal static unsafe int _atexit_m(delegate*<void> f)
	{
		if (dl == null || dm - dl >= dk)
			return -1;
		*dm++ = f;
		return 0;
	}
}
