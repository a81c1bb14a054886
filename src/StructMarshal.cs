/*
 * Converts between a marshalable structure and its raw byte layout by staging it in a temporary
 * unmanaged buffer of Marshal.SizeOf bytes. StructToBytes marshals the structure into the buffer
 * and copies it out to a new array. BytesToStruct copies the array into the buffer and reads a new
 * object of the given type back. Both free the buffer in a finally block, even when marshalling or
 * copying throws.
 */
using System;
using System.Runtime.InteropServices;


public static class StructMarshal
{
    public static byte[] StructToBytes(object structure)
    {
        int _size = SizeOfObject(structure);
        byte[] _bytes = new byte[_size];

        IntPtr _ptr = AllocUnmanaged(_size);
        try
        {
            // deleteOld is false because the buffer was just allocated and holds no earlier
            // structure to release.
            StructureToPointer(structure, _ptr, false);
            CopyFromPointer(_ptr, _bytes, 0, _size);
            return _bytes;
        }
        finally
        {
            FreeUnmanaged(_ptr);
        }
    }

    public static object BytesToStruct(byte[] bytes, Type type)
    {
        int _size = SizeOfType(type);
        IntPtr _ptr = AllocUnmanaged(_size);
        try
        {
            // Exactly SizeOf(type) bytes are read from the start of the array. Extra bytes are
            // ignored, and a shorter array makes Marshal.Copy throw.
            CopyToPointer(bytes, 0, _ptr, _size);
            return PointerToStructure(_ptr, type);
        }
        finally
        {
            FreeUnmanaged(_ptr);
        }
    }

    internal static int SizeOfObject(object structure)
    {
        return Marshal.SizeOf(structure);
    }

    internal static IntPtr AllocUnmanaged(int size)
    {
        return Marshal.AllocHGlobal(size);
    }

    internal static void StructureToPointer(object structure, IntPtr pointer, bool deleteOld)
    {
        Marshal.StructureToPtr(structure, pointer, deleteOld);
    }

    internal static void CopyFromPointer(IntPtr source, byte[] destination, int startIndex, int length)
    {
        Marshal.Copy(source, destination, startIndex, length);
    }

    internal static void FreeUnmanaged(IntPtr pointer)
    {
        Marshal.FreeHGlobal(pointer);
    }

    internal static int SizeOfType(Type type)
    {
        return Marshal.SizeOf(type);
    }

    internal static void CopyToPointer(byte[] source, int startIndex, IntPtr destination, int length)
    {
        Marshal.Copy(source, startIndex, destination, length);
    }

    internal static object PointerToStructure(IntPtr pointer, Type type)
    {
        return Marshal.PtrToStructure(pointer, type);
    }
}
