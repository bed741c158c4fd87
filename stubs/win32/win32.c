/* Working replacement for the Win32 and C runtime functions that the UI module's running jobs
 * import (KERNEL32.dll, ucrtbase.dll), mapped to this library by the module's Mono dllmap. Wide
 * characters are 2 bytes, as on Windows. */
#include <errno.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <time.h>
#include <unistd.h>

static uintptr_t pointer_cookie;

static uintptr_t cookie(void)
{
    /* Set once per process, as Windows keeps one secret per process. */
    if (pointer_cookie == 0)
        pointer_cookie = ((uintptr_t)getpid() << 32 ^ (uintptr_t)time(NULL) ^ (uintptr_t)&pointer_cookie) | 1;
    return pointer_cookie;
}

void *EncodePointer(void *ptr)
{
    return (void *)((uintptr_t)ptr ^ cookie());
}

void *DecodePointer(void *ptr)
{
    return (void *)((uintptr_t)ptr ^ cookie());
}

/* Runs the C runtime's exit work without ending the process. */
void _cexit(void)
{
    fflush(NULL);
}

int wcscpy_s(uint16_t *dest, size_t size, const uint16_t *src)
{
    size_t length = 0;
    if (dest == NULL || size == 0)
        return EINVAL;
    if (src == NULL) {
        dest[0] = 0;
        return EINVAL;
    }
    while (src[length] != 0)
        length++;
    if (length >= size) {
        dest[0] = 0;
        return ERANGE;
    }
    for (size_t i = 0; i <= length; i++)
        dest[i] = src[i];
    return 0;
}
