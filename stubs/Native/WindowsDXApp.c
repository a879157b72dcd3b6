/* Stand-in for the Windows native plugin (WindowsDXApp): the folder picker answers with the
   folder named by WINDOWSDXAPP_FOLDER instead of opening a dialog. */
#include <stdint.h>
#include <stdlib.h>

/* Writes the picked folder as UTF-16 (NUL-terminated) into path: 0 = picked, 1 = cancel (variable
   unset or empty), -1 = does not fit in capacity chars. */
int GetDirectoryPath(uint16_t* path, int capacity)
{
    const unsigned char* s = (const unsigned char*)getenv("WINDOWSDXAPP_FOLDER");
    if (s == NULL || *s == 0) return 1;
    int n = 0;
    while (*s)
    {
        uint32_t c = *s++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more) c &= 0x3F >> more;
        for (; more > 0 && (*s & 0xC0) == 0x80; more--) c = (c << 6) | (*s++ & 0x3F);
        if (c >= 0x10000)
        {
            c -= 0x10000;
            if (n + 2 < capacity)
            {
                path[n] = (uint16_t)(0xD800 | (c >> 10));
                path[n + 1] = (uint16_t)(0xDC00 | (c & 0x3FF));
            }
            n += 2;
        }
        else
        {
            if (n + 1 < capacity) path[n] = (uint16_t)c;
            n++;
        }
    }
    if (n >= capacity)
    {
        if (capacity > 0) path[0] = 0;
        return -1;
    }
    path[n] = 0;
    return 0;
}
