/*
 * Stand-in helper for the VTCM device stand-in (stubs/vtcm_device.py), not part of the program.
 *
 * Mono's SerialPort.Open asks a port's modem-control lines (TIOCMGET, TIOCMBIS, TIOCMBIC); a
 * pseudo-terminal answers ENOTTY and the open fails with "Inappropriate ioctl for device".
 * Preloaded (LD_PRELOAD), this library passes every ioctl through and turns only those
 * requests' ENOTTY into success, TIOCMGET reporting no lines set.
 *
 * Build: gcc -shared -fPIC -o stubs/libptyioctl.so stubs/ptyioctl.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list ap;
    void *arg;
    int rc;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    rc = real_ioctl(fd, request, arg);
    if (rc == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        errno = 0;
        rc = 0;
    }
    return rc;
}
