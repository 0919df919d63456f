/*
 * Stand-in for the Windows system DLLs kernel32.dll, user32.dll, setupapi.dll and hid.dll,
 * for running the program under Mono on Linux (mapped with <dllmap> in the program's config).
 * Only the calls the program makes are here:
 *   - SetupAPI / hid.dll device enumeration reads the devices file named by the environment
 *     variable TSA_DEVICES_FILE (read again on every SetupDiGetClassDevsW), one device a line,
 *     TAB-separated:  <interface path> TAB <serial number> TAB <linux path>
 *     A line belongs to the interface class whose GUID ends its interface path in braces.
 *   - CreateFileW opens the Linux path of the line with that interface path; the handle is
 *     fd + 1. ReadFile/WriteFile/CloseHandle/PurgeComm work on that fd, ReadFile like a COM port
 *     with read timeouts (it returns after about 100 ms without data).
 *   - keybd_event sends the key to the X display through XTest.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <errno.h>
#include <fcntl.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>
#include <X11/Xlib.h>
#include <X11/keysym.h>
#include <X11/extensions/XTest.h>

#define EXPORT __attribute__((visibility("default")))
#define INVALID_HANDLE_VALUE ((intptr_t)-1)
#define READ_TIMEOUT_MS 100
#define MAX_FDS 1024

typedef uint16_t WCHAR;

typedef struct
{
    uint32_t Data1;
    uint16_t Data2;
    uint16_t Data3;
    uint8_t Data4[8];
} GUID;

/* Windows SP_DEVICE_INTERFACE_DATA; Reserved carries the line index. */
typedef struct
{
    uint32_t cbSize;
    GUID InterfaceClassGuid;
    uint32_t Flags;
    uintptr_t Reserved;
} SP_DEVICE_INTERFACE_DATA;

typedef struct
{
    char *path;
    char *serial;
    char *linux_path;
} device_line;

typedef struct
{
    int count;
    device_line *lines;
} device_list;

static const GUID hid_guid = { 0x4d1e55b2, 0xf16f, 0x11cf, { 0x88, 0xcb, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 } };

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static char *fd_serial[MAX_FDS];

/* ---- devices file ---- */

static void free_list(device_list *list)
{
    for (int i = 0; i < list->count; i++)
    {
        free(list->lines[i].path);
        free(list->lines[i].serial);
        free(list->lines[i].linux_path);
    }
    free(list->lines);
    free(list);
}

static device_list *read_devices(void)
{
    device_list *list = calloc(1, sizeof(device_list));
    const char *name = getenv("TSA_DEVICES_FILE");
    FILE *f = name ? fopen(name, "r") : NULL;
    if (!f)
        return list;
    char *line = NULL;
    size_t size = 0;
    while (getline(&line, &size, f) >= 0)
    {
        line[strcspn(line, "\r\n")] = 0;
        char *serial = strchr(line, '\t');
        char *linux_path = serial ? strchr(serial + 1, '\t') : NULL;
        if (!linux_path)
            continue;
        *serial++ = 0;
        *linux_path++ = 0;
        list->lines = realloc(list->lines, (list->count + 1) * sizeof(device_line));
        list->lines[list->count].path = strdup(line);
        list->lines[list->count].serial = strdup(serial);
        list->lines[list->count].linux_path = strdup(linux_path);
        list->count++;
    }
    free(line);
    fclose(f);
    return list;
}

static int ends_with_guid(const char *path, const GUID *g)
{
    char text[40];
    snprintf(text, sizeof text, "{%08x-%04x-%04x-%02x%02x-%02x%02x%02x%02x%02x%02x}",
             g->Data1, g->Data2, g->Data3, g->Data4[0], g->Data4[1], g->Data4[2], g->Data4[3],
             g->Data4[4], g->Data4[5], g->Data4[6], g->Data4[7]);
    size_t n = strlen(path), m = strlen(text);
    return n >= m && strcasecmp(path + n - m, text) == 0;
}

/* ---- SetupAPI ---- */

EXPORT void *SetupDiGetClassDevsW(const GUID *class_guid, const WCHAR *enumerator, void *hwnd, uint32_t flags)
{
    (void)enumerator; (void)hwnd; (void)flags;
    device_list *all = read_devices();
    device_list *list = calloc(1, sizeof(device_list));
    for (int i = 0; i < all->count; i++)
    {
        if (class_guid && !ends_with_guid(all->lines[i].path, class_guid))
            continue;
        list->lines = realloc(list->lines, (list->count + 1) * sizeof(device_line));
        list->lines[list->count++] = all->lines[i];
        all->lines[i].path = all->lines[i].serial = all->lines[i].linux_path = NULL;
    }
    free_list(all);
    return list;
}

EXPORT int SetupDiEnumDeviceInterfaces(void *set, void *devinfo, const GUID *guid, uint32_t index, SP_DEVICE_INTERFACE_DATA *data)
{
    (void)devinfo;
    device_list *list = set;
    if (index >= (uint32_t)list->count)
    {
        errno = 259; /* ERROR_NO_MORE_ITEMS */
        return 0;
    }
    data->InterfaceClassGuid = *guid;
    data->Flags = 1; /* SPINT_ACTIVE */
    data->Reserved = index;
    return 1;
}

/* SP_DEVICE_INTERFACE_DETAIL_DATA_W: DWORD cbSize, then the path in WCHARs from offset 4. */
EXPORT int SetupDiGetDeviceInterfaceDetailW(void *set, SP_DEVICE_INTERFACE_DATA *data, void *detail, uint32_t size, uint32_t *required, void *devinfo)
{
    (void)devinfo;
    device_list *list = set;
    const char *path = list->lines[data->Reserved].path;
    size_t n = strlen(path);
    uint32_t need = 4 + (uint32_t)(n + 1) * sizeof(WCHAR);
    if (required)
        *required = need;
    if (!detail || size < need)
    {
        errno = 122; /* ERROR_INSUFFICIENT_BUFFER */
        return 0;
    }
    WCHAR *out = (WCHAR *)((char *)detail + 4);
    for (size_t i = 0; i <= n; i++)
        out[i] = (unsigned char)path[i];
    return 1;
}

EXPORT int SetupDiDestroyDeviceInfoList(void *set)
{
    free_list(set);
    return 1;
}

/* ---- hid.dll ---- */

EXPORT void HidD_GetHidGuid(GUID *guid)
{
    *guid = hid_guid;
}

EXPORT int HidD_GetSerialNumberString(intptr_t handle, void *buffer, uint32_t length)
{
    int fd = (int)handle - 1;
    int ok = 0;
    pthread_mutex_lock(&lock);
    if (fd >= 0 && fd < MAX_FDS && fd_serial[fd])
    {
        size_t n = strlen(fd_serial[fd]);
        if ((n + 1) * sizeof(WCHAR) <= length)
        {
            WCHAR *out = buffer;
            for (size_t i = 0; i <= n; i++)
                out[i] = (unsigned char)fd_serial[fd][i];
            ok = 1;
        }
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

/* ---- kernel32.dll ---- */

EXPORT intptr_t CreateFileW(const WCHAR *name, uint32_t access, uint32_t share, void *security, uint32_t disposition, uint32_t flags, void *template_file)
{
    (void)access; (void)share; (void)security; (void)disposition; (void)flags; (void)template_file;
    char path[1024];
    size_t n = 0;
    while (name[n] && n < sizeof path - 1)
    {
        path[n] = (char)name[n];
        n++;
    }
    path[n] = 0;

    device_list *list = read_devices();
    intptr_t handle = INVALID_HANDLE_VALUE;
    for (int i = 0; i < list->count; i++)
    {
        if (strcasecmp(list->lines[i].path, path) != 0)
            continue;
        int fd = open(list->lines[i].linux_path, O_RDWR | O_NOCTTY | O_CLOEXEC);
        if (fd < 0)
            break;
        if (fd >= MAX_FDS)
        {
            close(fd);
            break;
        }
        struct termios tio;
        if (isatty(fd) && tcgetattr(fd, &tio) == 0)
        {
            cfmakeraw(&tio);
            tcsetattr(fd, TCSANOW, &tio);
        }
        pthread_mutex_lock(&lock);
        free(fd_serial[fd]);
        fd_serial[fd] = strdup(list->lines[i].serial);
        pthread_mutex_unlock(&lock);
        handle = (intptr_t)fd + 1;
        break;
    }
    if (handle == INVALID_HANDLE_VALUE)
        errno = 2; /* ERROR_FILE_NOT_FOUND */
    free_list(list);
    return handle;
}

static long long now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec * 1000LL + ts.tv_nsec / 1000000;
}

/*
 * Like a COM port with read timeouts: waits up to 100 ms for the first byte, then keeps reading
 * until the count is full or no byte came for 100 ms. Returns TRUE with 0 bytes on timeout.
 */
EXPORT int ReadFile(intptr_t handle, void *buffer, uint32_t count, uint32_t *read_count, void *overlapped)
{
    (void)overlapped;
    int fd = (int)handle - 1;
    uint32_t got = 0;
    long long deadline = now_ms() + READ_TIMEOUT_MS;
    if (read_count)
        *read_count = 0;
    if (fd < 0)
        return 0;
    while (got < count)
    {
        long long wait = deadline - now_ms();
        if (wait <= 0)
            break;
        struct pollfd p = { fd, POLLIN, 0 };
        int r = poll(&p, 1, (int)wait);
        if (r < 0 && errno == EINTR)
            continue;
        if (r <= 0)
            break;
        ssize_t k = read(fd, (char *)buffer + got, count - got);
        if (k < 0 && errno == EINTR)
            continue;
        if (k <= 0)
        {
            /* End of file or a closed peer: sleep out the timeout instead of spinning. */
            wait = deadline - now_ms();
            if (wait > 0)
                usleep((useconds_t)wait * 1000);
            break;
        }
        got += (uint32_t)k;
        deadline = now_ms() + READ_TIMEOUT_MS;
    }
    if (read_count)
        *read_count = got;
    return 1;
}

EXPORT int WriteFile(intptr_t handle, const void *buffer, uint32_t count, uint32_t *written, void *overlapped)
{
    (void)overlapped;
    int fd = (int)handle - 1;
    uint32_t done = 0;
    if (written)
        *written = 0;
    while (done < count)
    {
        ssize_t k = write(fd, (const char *)buffer + done, count - done);
        if (k < 0 && errno == EINTR)
            continue;
        if (k <= 0)
            return 0;
        done += (uint32_t)k;
    }
    if (written)
        *written = done;
    return 1;
}

EXPORT int CloseHandle(intptr_t handle)
{
    int fd = (int)handle - 1;
    if (fd < 0)
        return 0;
    pthread_mutex_lock(&lock);
    if (fd < MAX_FDS)
    {
        free(fd_serial[fd]);
        fd_serial[fd] = NULL;
    }
    pthread_mutex_unlock(&lock);
    return close(fd) == 0;
}

/* flags: 1 TXABORT, 2 RXABORT, 4 TXCLEAR, 8 RXCLEAR */
EXPORT int PurgeComm(intptr_t handle, uint32_t flags)
{
    int fd = (int)handle - 1;
    if (fd < 0)
        return 0;
    if (!isatty(fd))
        return 1;
    int in = flags & 0xA, out = flags & 0x5;
    if (in || out)
        tcflush(fd, in && out ? TCIOFLUSH : in ? TCIFLUSH : TCOFLUSH);
    return 1;
}

/* ---- user32.dll ---- */

static KeySym vk_to_keysym(uint8_t vk)
{
    if (vk >= 0x30 && vk <= 0x39)
        return XK_0 + (vk - 0x30);
    if (vk >= 0x41 && vk <= 0x5A)
        return XK_a + (vk - 0x41);
    if (vk >= 0x60 && vk <= 0x69)
        return XK_KP_0 + (vk - 0x60);
    switch (vk)
    {
    case 0x08: return XK_BackSpace;
    case 0x09: return XK_Tab;
    case 0x0D: return XK_Return;
    case 0x1B: return XK_Escape;
    case 0x20: return XK_space;
    case 0x23: return XK_End;
    case 0x24: return XK_Home;
    case 0x25: return XK_Left;
    case 0x26: return XK_Up;
    case 0x27: return XK_Right;
    case 0x28: return XK_Down;
    case 0x2E: return XK_Delete;
    case 0x6D: return XK_KP_Subtract;
    case 0x6E: return XK_KP_Decimal;
    case 0xBC: return XK_comma;
    case 0xBD: return XK_minus;
    case 0xBE: return XK_period;
    }
    return NoSymbol;
}

/* A key-down (flags 0) presses the key, a key-up (KEYEVENTF_KEYUP, 2) releases it. */
EXPORT void keybd_event(uint8_t vk, uint8_t scan, uint32_t flags, uintptr_t extra)
{
    (void)scan; (void)extra;
    static Display *display;
    pthread_mutex_lock(&lock);
    if (!display)
        display = XOpenDisplay(NULL);
    KeySym sym = vk_to_keysym(vk);
    KeyCode code = display && sym != NoSymbol ? XKeysymToKeycode(display, sym) : 0;
    if (code)
    {
        XTestFakeKeyEvent(display, code, (flags & 2) ? False : True, CurrentTime);
        XFlush(display);
    }
    pthread_mutex_unlock(&lock);
}
