/* Stand-in for user32.dll on X11: the calls the installer and the breadcrumb controls make.
   A window handle is an X window id, the top-level windows are the children of the root window,
   the class name is the class of WM_CLASS, WM_CLOSE is sent as WM_DELETE_WINDOW, and an icon
   handle is a libgdiplus bitmap, as Mono's System.Drawing has it. */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <stdint.h>
#include <string.h>

typedef int (*EnumWndProc)(intptr_t hwnd, intptr_t lParam);
int GdipDisposeImage(void *image);

static Display *display(void)
{
    static Display *d;
    if (!d)
        d = XOpenDisplay(NULL);
    return d;
}

/* A window may be gone between two calls: its errors are ignored. */
static int ignore_error(Display *d, XErrorEvent *e) { return 0; }

int EnumWindows(EnumWndProc proc, intptr_t lParam)
{
    Display *d = display();
    Window root, parent, *children = NULL;
    unsigned int n, i;
    if (!d || !XQueryTree(d, DefaultRootWindow(d), &root, &parent, &children, &n))
        return 0;
    for (i = 0; i < n && proc((intptr_t)children[i], lParam); i++)
        ;
    if (children)
        XFree(children);
    return 1;
}

int GetClassName(intptr_t hwnd, char *name, int max)
{
    Display *d = display();
    XClassHint hint = { NULL, NULL };
    int n = 0;
    XErrorHandler old = XSetErrorHandler(ignore_error);
    if (d && max > 0 && XGetClassHint(d, (Window)hwnd, &hint)) {
        strncpy(name, hint.res_class, max - 1);
        name[max - 1] = 0;
        n = strlen(name);
        XFree(hint.res_name);
        XFree(hint.res_class);
    }
    XSync(d, False);
    XSetErrorHandler(old);
    return n;
}

#define WM_CLOSE 0x0010

intptr_t SendMessage(intptr_t hwnd, unsigned int msg, intptr_t wParam, intptr_t lParam)
{
    Display *d = display();
    XEvent e;
    if (!d || msg != WM_CLOSE)
        return 0;
    memset(&e, 0, sizeof e);
    e.xclient.type = ClientMessage;
    e.xclient.window = (Window)hwnd;
    e.xclient.message_type = XInternAtom(d, "WM_PROTOCOLS", False);
    e.xclient.format = 32;
    e.xclient.data.l[0] = XInternAtom(d, "WM_DELETE_WINDOW", False);
    e.xclient.data.l[1] = CurrentTime;
    XErrorHandler old = XSetErrorHandler(ignore_error);
    XSendEvent(d, (Window)hwnd, False, NoEventMask, &e);
    XSync(d, False);
    XSetErrorHandler(old);
    return 0;
}

int PostMessage(intptr_t hwnd, unsigned int msg, intptr_t wParam, intptr_t lParam)
{
    SendMessage(hwnd, msg, wParam, lParam);
    return msg == WM_CLOSE;
}

int DestroyIcon(void *icon)
{
    return GdipDisposeImage(icon) == 0;
}
