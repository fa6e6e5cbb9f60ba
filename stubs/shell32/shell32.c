/* Stand-in for the Windows shell's shell32.dll, which cannot be had here: only SHChangeNotify,
 * which RegIcon calls. It tells no shell; it prints the event it was given on stderr. */
#include <stdio.h>
#include <stdint.h>

void SHChangeNotify(intptr_t wEventId, unsigned int uFlags, void *dwItem1, void *dwItem2)
{
	fprintf(stderr, "SHChangeNotify: event 0x%08lx, flags %u\n", (long)wEventId, uFlags);
}
