/*
 * Shared interop types: HRESULT names common COM result codes, and PROPARRAY pairs an element
 * count with a pointer to the elements.
 */
using System;
using System.Runtime.InteropServices;

namespace GlobalStructures
{
     public enum HRESULT:int
        {
            S_OK = 0,
            S_FALSE = 1,
            /// <summary>
            /// Failure codes have the high bit set, so unchecked casts store them in int as
            /// negative values.
            /// </summary>
            E_NOTIMPL = unchecked((int)0x80004001),
            E_NOINTERFACE = unchecked((int)0x80004002),
            E_POINTER = unchecked((int)0x80004003),
            E_FAIL = unchecked((int)0x80004005),
            E_UNEXPECTED = unchecked((int)0x8000FFFF),
            E_OUTOFMEMORY = unchecked((int)0x8007000E)
        }


    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]

    public struct PROPARRAY
    {
        public uint cElems;
        public IntPtr pElems;
    }


}
