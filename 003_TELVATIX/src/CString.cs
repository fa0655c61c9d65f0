using System;
using System.Runtime.InteropServices;

// The host's error text is a counted string: the string's slot holds a pointer to its characters,
// and the 16 bytes before them hold the length at offset 4, the allocation size at offset 8 and
// the reference count at offset 12 (see PrepareWrite). The characters end with a zero byte.
// Compiled into the three parts: each writes the text that SetMachError hands on through here.
namespace ATL
{
  internal struct CSimpleStringT
  {
  }

  internal struct CStringData
  {
  }
}

internal partial class Module1
{
  /// <summary>
  /// Copies length characters of text into the string, growing or unsharing it first. A null text
  /// leaves an empty string.
  /// </summary>
  internal static unsafe void SetString(ATL.CSimpleStringT* e, SByte* text, SByte* length)
  {
    int count = text == null ? 0 : (int)(nint)length;
    PrepareWrite(e, count);
    byte* data = (byte*)*(nint*)e;
    Buffer.MemoryCopy(text, data, count, count);
    data[count] = 0;
    *(int*)(data - 12) = count;
  }

  /// <summary>
  /// Gives the string a buffer of its own for nLength characters, with the old text copied in, and
  /// lets go of the shared one.
  /// </summary>
  internal static unsafe void Fork(ATL.CSimpleStringT* e, int nLength)
  {
    byte* old = (byte*)*(nint*)e;
    int count = Math.Min(*(int*)(old - 12), nLength);
    byte* header = (byte*)Marshal.AllocHGlobal(16 + nLength + 1);
    Buffer.MemoryCopy(old, header + 16, nLength + 1, count);
    header[16 + count] = 0;
    *(int*)(header + 4) = count;
    *(int*)(header + 8) = nLength;
    *(int*)(header + 12) = 1;
    --*(int*)(old - 4);
    *(nint*)e = (nint)(header + 16);
  }

  /// <summary>
  /// Grows the string's own buffer to nLength characters, keeping its text.
  /// </summary>
  internal static unsafe void Reallocate(ATL.CSimpleStringT* e, int nLength)
  {
    IntPtr header = Marshal.ReAllocHGlobal((IntPtr)(*(nint*)e - 16), (IntPtr)(16 + nLength + 1));
    *(int*)((byte*)header + 8) = nLength;
    *(nint*)e = (nint)header + 16;
  }

  internal static void ThrowHResult(int hr) => Marshal.ThrowExceptionForHR(hr);
}
