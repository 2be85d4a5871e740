/* Stand-in for the four User32.dll calls of Program.Main, on the X display ($DISPLAY):
 * FindWindow(NULL, title) finds a shown top-level window by its title, ShowWindowAsync maps it,
 * SetForegroundWindow raises it and PostMessage(WM_CLOSE) asks it to close. Built as libUser32.so. */
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

static Display *display(void)
{
    static Display *dpy;
    if (!dpy) dpy = XOpenDisplay(NULL);
    return dpy;
}

static int has_title(Display *dpy, Window w, const char *title)
{
    XWindowAttributes attributes;
    if (!XGetWindowAttributes(dpy, w, &attributes) || attributes.map_state != IsViewable) return 0;
    Atom utf8 = XInternAtom(dpy, "UTF8_STRING", False), type;
    int format, found = 0;
    unsigned long n, after;
    unsigned char *name = NULL;
    if (XGetWindowProperty(dpy, w, XInternAtom(dpy, "_NET_WM_NAME", False), 0, 1024, False, utf8,
                           &type, &format, &n, &after, &name) == Success && name) {
        found = strcmp((char *)name, title) == 0;
        XFree(name);
        if (found) return 1;
    }
    char *wm_name = NULL;
    if (XFetchName(dpy, w, &wm_name) && wm_name) {
        found = strcmp(wm_name, title) == 0;
        XFree(wm_name);
    }
    return found;
}

intptr_t FindWindow(const char *class_name, const char *title)
{
    Display *dpy = display();
    Window root, parent, *children = NULL, found = 0;
    unsigned int n, i;
    if (!dpy || !title || !XQueryTree(dpy, DefaultRootWindow(dpy), &root, &parent, &children, &n)) return 0;
    for (i = 0; i < n && !found; i++)
        if (has_title(dpy, children[i], title)) found = children[i];
    if (children) XFree(children);
    return (intptr_t)found;
}

int ShowWindowAsync(intptr_t hwnd, int cmd_show)
{
    Display *dpy = display();
    if (!dpy || !hwnd) return 0;
    XMapWindow(dpy, (Window)hwnd);
    XFlush(dpy);
    return 1;
}

int SetForegroundWindow(intptr_t hwnd)
{
    Display *dpy = display();
    if (!dpy || !hwnd) return 0;
    XRaiseWindow(dpy, (Window)hwnd);
    XFlush(dpy);
    return 1;
}

intptr_t PostMessage(intptr_t hwnd, int msg, intptr_t wparam, const char *lparam)
{
    Display *dpy = display();
    XEvent ev;
    if (!dpy || !hwnd || msg != 0x0010) return 0;
    memset(&ev, 0, sizeof ev);
    ev.xclient.type = ClientMessage;
    ev.xclient.window = (Window)hwnd;
    ev.xclient.message_type = XInternAtom(dpy, "WM_PROTOCOLS", False);
    ev.xclient.format = 32;
    ev.xclient.data.l[0] = XInternAtom(dpy, "WM_DELETE_WINDOW", False);
    ev.xclient.data.l[1] = CurrentTime;
    XSendEvent(dpy, (Window)hwnd, False, NoEventMask, &ev);
    XFlush(dpy);
    return 1;
}
