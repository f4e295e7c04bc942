/* Stand-in for the card reader library (lib/IReadInfo.dll: OpenComm, ReadCard, CloseComm), wininet's
 * InternetGetConnectedState and user32's keybd_event, devices and system calls of a host that is not here.
 * Mono maps those names to this library (FDR.dll.config). Not the devices' own code.
 * The reader is the folder that CARD_READER_DIR names (default: cardreader); a card put on port N is a file
 * COMN in it that holds the card number, read (at most 10 bytes) and taken away by ReadCard. */
#include <ifaddrs.h>
#include <limits.h>
#include <net/if.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

static char s_port[PATH_MAX];

static const char *reader_dir(void)
{
    const char *dir = getenv("CARD_READER_DIR");
    return dir && *dir ? dir : "cardreader";
}

int OpenComm(unsigned int port, unsigned int baudrate)
{
    struct stat st;
    (void)baudrate;
    if (stat(reader_dir(), &st) != 0 || !S_ISDIR(st.st_mode)) return 0;
    snprintf(s_port, sizeof s_port, "%s/COM%u", reader_dir(), port);
    return 1;
}

int ReadCard(unsigned char *sn)
{
    FILE *f = s_port[0] ? fopen(s_port, "rb") : NULL;
    size_t n;
    if (!f) return 0;
    n = fread(sn, 1, 10, f);
    fclose(f);
    unlink(s_port);
    while (n > 0 && (sn[n - 1] == '\n' || sn[n - 1] == '\r')) sn[--n] = 0;
    return n > 0 ? 1 : 0;
}

void CloseComm(void)
{
    s_port[0] = 0;
}

/* Connected where an interface other than loopback is up and running with an address. */
int InternetGetConnectedState(unsigned int *flags, unsigned int reserved)
{
    struct ifaddrs *all, *i;
    int connected = 0;
    (void)reserved;
    if (getifaddrs(&all) != 0) return 0;
    for (i = all; i; i = i->ifa_next)
        if (i->ifa_addr && (i->ifa_flags & IFF_UP) && (i->ifa_flags & IFF_RUNNING) && !(i->ifa_flags & IFF_LOOPBACK))
            connected = 1;
    freeifaddrs(all);
    if (flags) *flags = connected ? 0x02 /* INTERNET_CONNECTION_LAN */ : 0;
    return connected;
}

/* No keyboard to wake the monitor with here. */
void keybd_event(unsigned char vk, unsigned char scan, unsigned int flags, void *extra)
{
    (void)vk; (void)scan; (void)flags; (void)extra;
}
