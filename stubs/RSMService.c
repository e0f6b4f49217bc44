/* Stand-in for the scanner driver's service process: it has the process name that
 * RSMServices.CheckHealth looks for, and only waits. Started by driver.sh. */
#include <unistd.h>

int main(void)
{
    for (;;)
        pause();
}
