/* Stand-in glue for running the program under Mono on Linux, loaded with
 * LD_PRELOAD=libbrironixshim.so:
 *   fopen / fopen64  map '\' to '/' in the path: libgdiplus (Image.FromFile) opens files itself
 *                    and does not see MONO_IOMAP, so the program's "dat\icon\x.png" paths fail.
 *   ioctl            answers the modem-line requests TIOCMGET / TIOCMSET / TIOCMBIS / TIOCMBIC on a
 *                    pseudo-terminal (the printer stand-in's /dev/ttyUSBn link) with success, where
 *                    Linux says "Inappropriate ioctl for device" and Mono's SerialPort.Open() fails.
 *                    Everything else goes to the real functions. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <unistd.h>

typedef FILE *(*fopen_fn)(const char *, const char *);
typedef int (*ioctl_fn)(int, unsigned long, ...);

static FILE *open_mapped(const char *symbol, const char *path, const char *mode)
{
    fopen_fn real = (fopen_fn)dlsym(RTLD_NEXT, symbol);
    if (!path || !strchr(path, '\\')) return real(path, mode);
    char *p = strdup(path);
    if (!p) return real(path, mode);
    for (char *c = p; *c; c++)
        if (*c == '\\') *c = '/';
    FILE *f = real(p, mode);
    free(p);
    return f;
}

FILE *fopen(const char *path, const char *mode) { return open_mapped("fopen", path, mode); }
FILE *fopen64(const char *path, const char *mode) { return open_mapped("fopen64", path, mode); }

/* A pty slave: character device with Unix98 pty major 136..143, or a /dev/pts/ path. */
static int is_pty(int fd)
{
    struct stat st;
    if (fstat(fd, &st) != 0 || !S_ISCHR(st.st_mode)) return 0;
    if (major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143) return 1;
    char link[64], target[256];
    snprintf(link, sizeof link, "/proc/self/fd/%d", fd);
    ssize_t n = readlink(link, target, sizeof target - 1);
    if (n <= 0) return 0;
    target[n] = 0;
    return strncmp(target, "/dev/pts/", 9) == 0;
}

int ioctl(int fd, unsigned long request, ...)
{
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);

    if ((request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC) && is_pty(fd)) {
        if (request == TIOCMGET && arg) *(int *)arg = TIOCM_DSR | TIOCM_CTS | TIOCM_CD;
        return 0;
    }
    static ioctl_fn real;
    if (!real) real = (ioctl_fn)dlsym(RTLD_NEXT, "ioctl");
    return real(fd, request, arg);
}
