/* Stand-in for user32.dll: the two functions the library calls, GetActiveWindow and PostMessageA.
   Built with gcc as libuser32.so (see tests/RevitCommonUtils.Tests.csproj) and mapped for Mono by
   src/RevitCommonUtils.dll.config. There is no window system here: the active window is the handle last
   given to setActiveWindow, and posted messages wait in a queue that takePostedMessages empties. */
#include <stdint.h>

typedef struct
{
    void *window;
    uint32_t message;
    intptr_t wParam;
    intptr_t lParam;
} PostedMessage;

#define QUEUE_SIZE 256

static void *s_activeWindow;
static PostedMessage s_queue[QUEUE_SIZE];
static int s_count;

void *GetActiveWindow(void)
{
    return s_activeWindow;
}

/* Queues the message; fails (returns 0) when the queue is full */
int PostMessageA(void *window, uint32_t message, intptr_t wParam, intptr_t lParam)
{
    if (s_count == QUEUE_SIZE)
        return 0;
    s_queue[s_count].window = window;
    s_queue[s_count].message = message;
    s_queue[s_count].wParam = wParam;
    s_queue[s_count].lParam = lParam;
    s_count++;
    return 1;
}

void setActiveWindow(void *window)
{
    s_activeWindow = window;
}

/* Copies up to max queued messages, oldest first, removes them from the queue and returns how many */
int takePostedMessages(PostedMessage *records, int max)
{
    int n = s_count < max ? s_count : max;
    int i;
    for (i = 0; i < n; i++)
        records[i] = s_queue[i];
    for (i = n; i < s_count; i++)
        s_queue[i - n] = s_queue[i];
    s_count -= n;
    return n;
}
