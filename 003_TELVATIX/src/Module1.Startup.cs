using System;
using System.Runtime.InteropServices;
using CrtImplementationDetails;

// The module start-up state and calls that the compiler made for the C++ runtime. No job runs
// them: they are given the plainest bodies their names imply. Part 002 compiles this file too.
internal partial class Module1
{
  internal static uint __native_dllmain_reason = uint.MaxValue;

  internal static uint __native_vcclrit_reason = uint.MaxValue;

  internal static __enative_startup_state __native_startup_state;

  internal static bool managedInitialized;

  internal static bool nativeInitialized;

  internal static bool nativeStarted;

  internal static int appDomainCount;

  internal static uint exitListSize;

  internal static unsafe delegate*<void>* onExitBegin;

  internal static unsafe delegate*<void>* onExitEnd;

  internal static bool HasManagedInitializers() => false;

  internal static bool HasNativeInitializers() => false;

  internal static void InitializeDefaultDomainCore() => isDefaultDomainInitialized = true;

  internal static unsafe void InitializeModule(LanguageSupport* languageSupport)
  {
    managedInitialized = true;
    moduleInitialized = 1;
  }

  internal static void CleanupLastAppDomain() => _exit_callback();

  // Runs the app domain's exit list, last registered first.
  internal static unsafe void _app_exit_callback()
  {
    for (delegate*<void>* p = __onexitend_app_domain; p > __onexitbegin_app_domain;)
      (*--p)();
  }

  // Runs the module's exit list, last registered first.
  internal static unsafe void _exit_callback()
  {
    for (delegate*<void>* p = onExitEnd; p > onExitBegin;)
      (*--p)();
  }

  internal static void ExitHandler()
  {
  }

  /// <summary>
  /// Adds the function to the exit list that _initatexit_m made (exitListSize slots) while it has
  /// room; 0 when it was added.
  /// </summary>
  internal static unsafe int _atexit_m(delegate*<void> function)
  {
    if (onExitEnd == null || onExitEnd - onExitBegin >= exitListSize)
      return -1;
    *onExitEnd++ = function;
    return 0;
  }

  internal static object GetLock()
  {
    ValueType handle = GetLockHandle();
    return handle == null ? null : ((GCHandle)handle).Target;
  }

  internal static unsafe void SetLock(object value) => lockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();

  internal static unsafe void DestroyLock()
  {
    if (lockHandle != null)
      GCHandle.FromIntPtr(new IntPtr(lockHandle)).Free();
    lockHandle = null;
  }
}
