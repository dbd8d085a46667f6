/*
 * Stand-in for a serial port driver (LD_PRELOAD library, not part of the product).
 * A pseudo-terminal refuses the modem-line and serial-info requests of a real port
 * (TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC/TIOCGSERIAL/TIOCSSERIAL fail with ENOTTY), so Mono's
 * SerialPort cannot open it. Where the real ioctl fails with ENOTTY this library answers
 * as the driver would: it keeps the modem lines per descriptor, reports a UART clock, and
 * takes a custom divisor set through TIOCSSERIAL as the line speed (e.g. 576000).
 * Build: gcc -shared -fPIC -o libptyserial.so ptyserial.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <string.h>
#include <termios.h>
#include <sys/ioctl.h>
#include <linux/serial.h>

#define MAX_FDS 1024
#define BAUD_BASE 4608000

static int modem_lines[MAX_FDS];
static struct serial_struct serial_info[MAX_FDS];

static int (*real_ioctl)(int, unsigned long, ...);

/* The termios speed constant for a rate, or 0 when the table has none. */
static speed_t speed_constant(int rate)
{
    switch (rate) {
    case 19200: return B19200;
    case 38400: return B38400;
    case 57600: return B57600;
    case 115200: return B115200;
    case 230400: return B230400;
    case 460800: return B460800;
    case 576000: return B576000;
    case 921600: return B921600;
    default: return 0;
    }
}

static int fake_request(int fd, unsigned long request, void *arg)
{
    int *bits = (int *)arg;
    struct serial_struct *ser = (struct serial_struct *)arg;
    if (fd < 0 || fd >= MAX_FDS)
        return -1;
    switch (request) {
    case TIOCMGET:
        *bits = modem_lines[fd] | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
        return 0;
    case TIOCMSET:
        modem_lines[fd] = *bits;
        return 0;
    case TIOCMBIS:
        modem_lines[fd] |= *bits;
        return 0;
    case TIOCMBIC:
        modem_lines[fd] &= ~*bits;
        return 0;
    case TIOCGSERIAL:
        if (serial_info[fd].baud_base == 0) {
            memset(&serial_info[fd], 0, sizeof(struct serial_struct));
            serial_info[fd].type = PORT_16550A;
            serial_info[fd].line = fd;
            serial_info[fd].baud_base = BAUD_BASE;
        }
        *ser = serial_info[fd];
        return 0;
    case TIOCSSERIAL:
        serial_info[fd] = *ser;
        if (serial_info[fd].baud_base == 0)
            serial_info[fd].baud_base = BAUD_BASE;
        /* A custom divisor sets the line to baud_base / divisor, as a UART driver does. */
        if ((ser->flags & ASYNC_SPD_MASK) == ASYNC_SPD_CUST && ser->custom_divisor > 0) {
            speed_t sp = speed_constant(serial_info[fd].baud_base / ser->custom_divisor);
            struct termios tio;
            if (sp != 0 && tcgetattr(fd, &tio) == 0) {
                cfsetispeed(&tio, sp);
                cfsetospeed(&tio, sp);
                tcsetattr(fd, TCSANOW, &tio);
            }
        }
        return 0;
    default:
        return -1;
    }
}

int ioctl(int fd, unsigned long request, ...)
{
    va_list ap;
    void *arg;
    int rc;
    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    rc = real_ioctl(fd, request, arg);
    if (rc < 0 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS ||
         request == TIOCMBIC || request == TIOCGSERIAL || request == TIOCSSERIAL)) {
        if (fake_request(fd, request, arg) == 0) {
            errno = 0;
            return 0;
        }
        errno = ENOTTY;
    }
    return rc;
}
