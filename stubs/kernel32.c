/* Stand-in for Windows' kernel32.dll under Mono: LoadLibraryExW loads a library with dlopen, and
   GetProcAddress binds the showcase engine stand-in's exports by ordinal, as src/Engine/Native.cs asks. */
#include <dlfcn.h>
#include <stdint.h>

static const char *const Exports[] = { 0, 0, "Destroy", "Resize", "LoadDemo", "DemoAction", "GetInfo", "CreateEx" };

void *LoadLibraryExW(const uint16_t *path, void *file, uint32_t flags)
{
    char utf8[4096];
    int n = 0;
    for (; *path && n < (int)sizeof utf8 - 4; path++)
    {
        unsigned c = *path;
        if (c < 0x80) utf8[n++] = (char)c;
        else if (c < 0x800) { utf8[n++] = (char)(0xC0 | c >> 6); utf8[n++] = (char)(0x80 | (c & 63)); }
        else { utf8[n++] = (char)(0xE0 | c >> 12); utf8[n++] = (char)(0x80 | (c >> 6 & 63)); utf8[n++] = (char)(0x80 | (c & 63)); }
    }
    utf8[n] = 0;
    (void)file; (void)flags;
    return dlopen(utf8, RTLD_NOW | RTLD_LOCAL);
}

void *GetProcAddress(void *module, intptr_t ordinal)
{
    if ((uintptr_t)ordinal >= 0x10000) return dlsym(module, (const char *)ordinal);
    return ordinal < 8 && Exports[ordinal] ? dlsym(module, Exports[ordinal]) : 0;
}
