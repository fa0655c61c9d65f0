// Module1's CString growth rule, kept in a file of its own so that part 001, which writes the
// host's error text the same way, compiles it too.
internal partial class Module1
{
  /// <summary>
  /// ATL keeps its header, at 16 bytes, before the character data. Offsets 4, 8 and 12 hold the
  /// length, the allocation size and the reference count. A shared buffer is forked. Otherwise the
  /// buffer grows by doubling, or by 1024 once it is above 1024. For example, 600 becomes 1200 and
  /// 2000 becomes 3024, but never less than the requested size.
  /// </summary>
  internal static unsafe void PrepareWrite(ATL.CSimpleStringT* e, int nLength)
  {
    ATL.CStringData* pCStringData = (ATL.CStringData*)(*(nint*)e - 16);
    int num1 = *(int*)((nint)pCStringData + 4);
    if (num1 > nLength)
      nLength = num1;
    if (*(int*)((nint)pCStringData + 12) > 1)
    {
      Fork(e, nLength);
    }
    else
    {
      int num2 = *(int*)((nint)pCStringData + 8);
      if (num2 >= nLength)
        return;
      int num3 = num2;
      int nLength1;
      if (num3 > 1024)
      {
        nLength1 = num3 + 1024;
      }
      else
      {
        nLength1 = num3 << 1;
      }
      if (nLength1 < nLength)
        nLength1 = nLength;
      Reallocate(e, nLength1);
    }
  }
}
