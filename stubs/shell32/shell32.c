/* Stand-in for shell32.dll over the Linux file system: the calls the breadcrumb controls declare,
   and ILCreateFromPathW, which the example uses. A PIDL is a list of item ids, each a 16-bit byte
   count followed by one path segment in UTF-16, ending in a zero count; the first item is "/".
   Memory comes from the C heap, as ole32's stand-in CoTaskMemFree frees it. An icon is a
   libgdiplus bitmap, as Mono's System.Drawing takes an HICON. */
#include <limits.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

typedef uint16_t WCHAR;
#define MAX_PATH 260
#define SHGFI_ICON 0x100
#define PixelFormat32bppARGB 0x26200A

int GdipCreateBitmapFromScan0(int w, int h, int stride, int format, uint8_t *scan0, void **bitmap);
int GdipBitmapSetPixel(void *bitmap, int x, int y, uint32_t argb);

static unsigned cb(const uint8_t *item) { return item[0] | item[1] << 8; }

static size_t idl_size(const uint8_t *pidl)
{
    size_t n = 0;
    while (cb(pidl + n))
        n += cb(pidl + n);
    return n + 2;
}

/* A terminated UTF-16 string to UTF-8, at most max bytes with the terminator. */
static void to_utf8(const WCHAR *s, char *out, size_t max)
{
    size_t o = 0;
    for (size_t i = 0; s[i] && o + 5 < max; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && s[i + 1])
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) {
            out[o++] = c;
        } else if (c < 0x800) {
            out[o++] = 0xC0 | c >> 6;
            out[o++] = 0x80 | (c & 0x3F);
        } else if (c < 0x10000) {
            out[o++] = 0xE0 | c >> 12;
            out[o++] = 0x80 | (c >> 6 & 0x3F);
            out[o++] = 0x80 | (c & 0x3F);
        } else {
            out[o++] = 0xF0 | c >> 18;
            out[o++] = 0x80 | (c >> 12 & 0x3F);
            out[o++] = 0x80 | (c >> 6 & 0x3F);
            out[o++] = 0x80 | (c & 0x3F);
        }
    }
    out[o] = 0;
}

/* UTF-8 to UTF-16; returns the number of UTF-16 units written. */
static size_t to_utf16(const char *s, size_t len, WCHAR *out)
{
    size_t o = 0;
    for (size_t i = 0; i < len;) {
        uint8_t b = s[i];
        int extra = b >= 0xF0 ? 3 : b >= 0xE0 ? 2 : b >= 0xC0 ? 1 : 0;
        uint32_t c = extra ? b & (0x3F >> extra) : b;
        for (i++; extra-- > 0 && i < len; i++)
            c = c << 6 | (s[i] & 0x3F);
        if (c >= 0x10000) {
            out[o++] = 0xD800 + ((c - 0x10000) >> 10);
            out[o++] = 0xDC00 + ((c - 0x10000) & 0x3FF);
        } else {
            out[o++] = c;
        }
    }
    return o;
}

void *ILGetNext(uint8_t *pidl)
{
    return pidl && cb(pidl) ? pidl + cb(pidl) : NULL;
}

void *ILClone(const uint8_t *pidl)
{
    size_t n = idl_size(pidl);
    return memcpy(malloc(n), pidl, n);
}

int ILRemoveLastID(uint8_t *pidl)
{
    uint8_t *last = NULL;
    if (!pidl || !cb(pidl))
        return 0;
    while (cb(pidl)) {
        last = pidl;
        pidl += cb(pidl);
    }
    last[0] = last[1] = 0;
    return 1;
}

void *ILCreateFromPathW(const WCHAR *path)
{
    char utf8[PATH_MAX * 2], real[PATH_MAX];
    to_utf8(path, utf8, sizeof utf8);
    if (!realpath(utf8, real))
        return NULL;

    uint8_t *pidl = malloc(4 + 2 * strlen(real) * 2 + 2 * 4), *p = pidl;
    for (char *seg = real; *seg;) {
        size_t n = seg == real ? 1 : strcspn(seg, "/");
        size_t units = to_utf16(seg, n, (WCHAR *)(p + 2));
        p[0] = (2 + 2 * units) & 0xFF;
        p[1] = (2 + 2 * units) >> 8;
        p += 2 + 2 * units;
        seg += n;
        seg += *seg == '/' && seg != real + 1;
    }
    p[0] = p[1] = 0;
    return pidl;
}

int SHGetPathFromIDListW(const uint8_t *pidl, WCHAR *path)
{
    size_t o = 0;
    if (!cb(pidl))
        return 0;
    for (; cb(pidl); pidl += cb(pidl)) {
        size_t units = (cb(pidl) - 2) / 2;
        if (o > 1)
            path[o++] = '/';
        if (o + units + 1 > MAX_PATH)
            return 0;
        memcpy(path + o, pidl + 2, units * 2);
        o += units;
    }
    path[o] = 0;
    return 1;
}

/* The normal display name is the last segment. */
int SHGetNameFromIDList(const uint8_t *pidl, unsigned sigdn, WCHAR **name)
{
    const uint8_t *last = NULL;
    for (; cb(pidl); pidl += cb(pidl))
        last = pidl;
    if (!last)
        return 0x80070057; /* E_INVALIDARG */
    size_t units = (cb(last) - 2) / 2;
    *name = malloc((units + 1) * 2);
    memcpy(*name, last + 2, units * 2);
    (*name)[units] = 0;
    return 0;
}

/* Only the small icon: a folder or a page, 16x16. */
intptr_t SHGetFileInfoW(const WCHAR *path, unsigned attributes, void **info, unsigned size, unsigned flags)
{
    char utf8[PATH_MAX * 2];
    struct stat st;
    void *bmp = NULL;
    to_utf8(path, utf8, sizeof utf8);
    if (!(flags & SHGFI_ICON) || stat(utf8, &st) != 0 ||
        GdipCreateBitmapFromScan0(16, 16, 0, PixelFormat32bppARGB, NULL, &bmp) != 0)
        return 0;
    for (int y = 0; y < 16; y++) {
        for (int x = 0; x < 16; x++) {
            uint32_t c = 0;
            if (S_ISDIR(st.st_mode)) {
                if ((y >= 4 && y <= 13 && x >= 1 && x <= 14) || (y >= 2 && y < 4 && x >= 1 && x <= 6))
                    c = 0xFFE8B84A;
            } else if (y >= 1 && y <= 14 && x >= 3 && x <= 12) {
                c = (y == 1 || y == 14 || x == 3 || x == 12) ? 0xFF808080 : 0xFFFFFFFF;
            }
            GdipBitmapSetPixel(bmp, x, y, c);
        }
    }
    info[0] = bmp;
    return 1;
}
