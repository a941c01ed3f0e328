/* Stand-in for ole32.dll: the task allocator is the C heap, as Mono's Marshal.AllocCoTaskMem is. */
#include <stdlib.h>

void CoTaskMemFree(void *pv)
{
    free(pv);
}
