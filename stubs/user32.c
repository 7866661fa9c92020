/* Stand-in for the two calls of Windows' user32.dll that the menu makes: one window, whose title
 * starts as the player window's default. Built to user32.dll.so, which .NET finds on Linux. */
#include <string.h>

static char title[256] = "New Unity Project";

/* The one window's handle is 1; 0 when no window has that title. */
long FindWindow(const char *className, const char *windowName)
{
    return windowName != NULL && strcmp(windowName, title) == 0;
}

int SetWindowText(long window, const char *text)
{
    if (window != 1)
    {
        return 0;
    }
    strncpy(title, text, sizeof title - 1);
    return 1;
}
