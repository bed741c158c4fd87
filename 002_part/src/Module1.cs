/*
 * Moves strings between managed and native memory. StringToWchar copies a managed string into a
 * new null-terminated buffer, the Copy functions fill AirlookManager's fixed-size buffers through
 * wcscpy_s, and the wide-character wrappers convert or search native strings.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security;

using CrtImplementationDetails;
using NativeTypes;

internal partial class Module1
{
    /// <summary>
    /// Copies value into a buffer from @new; whoever takes the buffer from GetBuffer deletes it.
    /// </summary>
    internal static unsafe StringToWchar* StringToWchar_Ctor(StringToWchar* self, string value)
    {
        // Two bytes per UTF-16 unit plus one unit for the terminator: "abc" takes (3 + 1) * 2 = 8
        // bytes.
        char* buffer = (char*)@new((ulong)(value.Length + 1) * 2ul);
        for (int index = 0; index < value.Length; index++)
        {
            // Copies UTF-16 units one at a time, so surrogate pairs pass through unchanged.
            buffer[index] = value[index];
        }
        buffer[value.Length] = '\0';
        *(char**)self = buffer;
        return self;
    }

    internal static unsafe char* StringToWchar_GetBuffer(StringToWchar* self)
    {
        return *(char**)self;
    }

    internal static unsafe int CopyToPathBuffer(PathBuffer* _Destination, char* _Source)
    {
        // 2048 is the path buffer's size in wide characters, terminator included, so a path may
        // hold at most 2047 characters.
        return wcscpy_s((char*)_Destination, 2048ul, _Source);
    }

    internal static unsafe int CopyToNameBuffer(NameBuffer* _Destination, char* _Source)
    {
        return wcscpy_s((char*)_Destination, 1024ul, _Source);
    }

    #region WChar Extensions
    internal static unsafe string WcharToString(char* value)
    {
        return new string(value);
    }

    internal static unsafe char* wcsstr(char* _String, char* _SubStr)
    {
        return wcsstr_native(_String, _SubStr);
    }
    #endregion
}
