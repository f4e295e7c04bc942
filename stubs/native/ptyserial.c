/* Stand-in wiring for the serial devices (LED, door relay, ESD): a socat pseudo-terminal stands in for each,
 * and Mono's SerialPort sets the DTR and RTS lines when it opens a port, which a pseudo-terminal lacks.
 * Preloaded (LD_PRELOAD), this answers those modem-line requests for a terminal that refuses them. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

static int s_lines[1024];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int rc;
    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl) real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    rc = real_ioctl(fd, request, arg);
    if (rc == -1 && errno == ENOTTY && fd >= 0 && fd < 1024 && isatty(fd))
    {
        int *bits = (int *)arg;
        switch (request)
        {
        case TIOCMGET: *bits = s_lines[fd]; return 0;
        case TIOCMSET: s_lines[fd] = *bits; return 0;
        case TIOCMBIS: s_lines[fd] |= *bits; return 0;
        case TIOCMBIC: s_lines[fd] &= ~*bits; return 0;
        }
    }
    return rc;
}
