/* Stand-in for the three user32.dll functions that NGUtility.MessagePasser imports, for Mono's X11
 * windows (App.config maps user32.dll to this library with <dllmap>).
 * FindWindow finds a window by its caption on the X server. ChangeWindowMessageFilter(WM_COPYDATA)
 * opens this process's receiving end, a Unix socket served by a thread. SendMessage(WM_COPYDATA)
 * hands the data to the process that owns the window (X-Resource tells which); that process copies
 * it into a COPYDATASTRUCT of its own and posts it to the window as Mono's _SWF_PostMessageAtom
 * client message, which Mono delivers to the window's WndProc. */
#include <X11/Xlib.h>
#include <X11/extensions/XRes.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/mman.h>
#include <sys/socket.h>
#include <sys/types.h>
#include <sys/un.h>
#include <unistd.h>

#define WM_COPYDATA 0x004A
#define MSGFLT_ADD 1

/* What crosses the socket ahead of the data */
struct copydata {
    uint64_t hwnd, wparam, dwdata;
    uint32_t size;
};

static void address(struct sockaddr_un *sa, int pid)
{
    memset(sa, 0, sizeof *sa);
    sa->sun_family = AF_UNIX;
    snprintf(sa->sun_path + 1, sizeof sa->sun_path - 1, "NGAppStart-user32-%d", pid);
}

static int transfer(int fd, void *buf, size_t size, int writing)
{
    while (size > 0) {
        ssize_t n = writing ? write(fd, buf, size) : read(fd, buf, size);
        if (n <= 0)
            return 0;
        buf = (char *)buf + n;
        size -= n;
    }
    return 1;
}

/* The window named caption below w; Mono's handle is its first child, the client window */
static Window find(Display *d, Window w, const char *caption)
{
    Window root, parent, *children = NULL, found = 0;
    unsigned int count = 0, i;
    char *name = NULL;
    int same = XFetchName(d, w, &name) && strcmp(name, caption) == 0;

    if (name)
        XFree(name);
    if (XQueryTree(d, w, &root, &parent, &children, &count)) {
        if (same)
            found = count > 0 ? children[0] : w;
        for (i = 0; i < count && !found; i++)
            found = find(d, children[i], caption);
        if (children)
            XFree(children);
    }
    return found;
}

void *FindWindow(const char *className, const char *windowName)
{
    Display *d = XOpenDisplay(NULL);
    Window found = 0;

    if (!d)
        return NULL;
    if (windowName)
        found = find(d, DefaultRootWindow(d), windowName);
    XCloseDisplay(d);
    return (void *)(uintptr_t)found;
}

/* The process of the X client that created window w, or -1 */
static int owner(Window w)
{
    Display *d = XOpenDisplay(NULL);
    XResClientIdSpec spec = { w, XRES_CLIENT_ID_PID_MASK };
    XResClientIdValue *ids;
    long count, i;
    int pid = -1;

    if (!d)
        return -1;
    if (XResQueryClientIds(d, 1, &spec, &count, &ids) == Success) {
        for (i = 0; i < count; i++)
            if (XResGetClientPid(&ids[i]) != -1)
                pid = XResGetClientPid(&ids[i]);
        XResClientIdsDestroy(count, ids);
    }
    XCloseDisplay(d);
    return pid;
}

void *SendMessage(void *hWnd, uint32_t msg, void *wParam, void *lParam)
{
    struct copydata cd;
    struct sockaddr_un sa;
    char ack = 0;
    int pid, fd, sent;

    if (msg != WM_COPYDATA || !lParam || (pid = owner((Window)(uintptr_t)hWnd)) < 0)
        return NULL;
    cd.hwnd = (uintptr_t)hWnd;
    cd.wparam = (uintptr_t)wParam;
    cd.dwdata = *(uint64_t *)lParam;
    cd.size = *(uint32_t *)((char *)lParam + 8);
    address(&sa, pid);
    if ((fd = socket(AF_UNIX, SOCK_STREAM, 0)) < 0)
        return NULL;
    sent = connect(fd, (struct sockaddr *)&sa, sizeof sa) == 0
        && transfer(fd, &cd, sizeof cd, 1)
        && transfer(fd, *(void **)((char *)lParam + 16), cd.size, 1)
        && transfer(fd, &ack, 1, 0);
    close(fd);
    return (void *)(uintptr_t)sent;
}

static Display *receiverDisplay;

/* A COPYDATASTRUCT as Windows lays it out on 64 bits, followed by the data. X carries 32 bits a
 * data item, sign-extended, so the block must lie below 2 GiB. A block stays mapped: the window
 * may read it at any time after the message is posted. */
static char *receiveBlock(int fd, struct copydata *cd)
{
    size_t size = 24 + cd->size;
    char *block = mmap((void *)0x40000000, size, PROT_READ | PROT_WRITE,
#ifdef MAP_32BIT
                       MAP_32BIT |
#endif
                       MAP_PRIVATE | MAP_ANONYMOUS, -1, 0);

    if (block == MAP_FAILED)
        return NULL;
    if ((uintptr_t)block + size > 0x80000000u || !transfer(fd, block + 24, cd->size, 0)) {
        munmap(block, size);
        return NULL;
    }
    *(uint64_t *)block = cd->dwdata;
    *(uint32_t *)(block + 8) = cd->size;
    *(char **)(block + 16) = block + 24;
    return block;
}

static void *receive(void *server)
{
    Display *d = receiverDisplay;
    Atom post = XInternAtom(d, "_SWF_PostMessageAtom", False);

    for (;;) {
        struct copydata cd;
        char *block;
        int fd = accept((int)(intptr_t)server, NULL, NULL);

        if (fd < 0)
            continue;
        if (transfer(fd, &cd, sizeof cd, 0) && (block = receiveBlock(fd, &cd))) {
            XEvent ev;
            memset(&ev, 0, sizeof ev);
            ev.xclient.type = ClientMessage;
            ev.xclient.window = cd.hwnd;
            ev.xclient.message_type = post;
            ev.xclient.format = 32;
            ev.xclient.data.l[0] = cd.hwnd;
            ev.xclient.data.l[1] = WM_COPYDATA;
            ev.xclient.data.l[2] = cd.wparam;
            ev.xclient.data.l[3] = (long)block;
            XSendEvent(d, cd.hwnd, False, NoEventMask, &ev);
            XFlush(d);
            transfer(fd, "", 1, 1);
        }
        close(fd);
    }
    return NULL;
}

int ChangeWindowMessageFilter(uint32_t msg, uint32_t flags)
{
    static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
    static int server = -1;
    struct sockaddr_un sa;
    pthread_t thread;

    if (msg != WM_COPYDATA || flags != MSGFLT_ADD)
        return 0;
    pthread_mutex_lock(&lock);
    if (server < 0) {
        int fd = socket(AF_UNIX, SOCK_STREAM, 0);
        address(&sa, getpid());
        if (!receiverDisplay)
            receiverDisplay = XOpenDisplay(NULL);
        if (receiverDisplay && fd >= 0 && bind(fd, (struct sockaddr *)&sa, sizeof sa) == 0 && listen(fd, 8) == 0
            && pthread_create(&thread, NULL, receive, (void *)(intptr_t)fd) == 0) {
            pthread_detach(thread);
            server = fd;
        } else if (fd >= 0) {
            close(fd);
        }
    }
    pthread_mutex_unlock(&lock);
    return server >= 0;
}
