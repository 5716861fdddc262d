/*
 * Stand-in for the modem control lines (DTR, RTS, CTS, ...) of a real serial port, loaded with
 * LD_PRELOAD by stubs/run. Mono's SerialPort.Open sets DTR and RTS, and a pseudo-terminal, such
 * as the one of the gauge stand-in, refuses those ioctls with ENOTTY. Where the real ioctl fails
 * so for TIOCMGET, TIOCMSET, TIOCMBIS or TIOCMBIC, this answers as a port with no lines raised;
 * every other call is passed through as it is.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY) {
        switch (request) {
        case TIOCMGET:
            *(int *)arg = 0;
            return 0;
        case TIOCMSET:
        case TIOCMBIS:
        case TIOCMBIC:
            return 0;
        }
    }
    return result;
}
