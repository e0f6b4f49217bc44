#!/bin/sh
# Stand-in for the scanner driver: creates the driver folder that RSMServices.CheckDrivers looks for
# (%DrvRoot%, as Mono names it) and starts RSMService, the process RSMServices.CheckHealth looks for,
# in the background unless it runs already.
here=$(cd "$(dirname "$0")" && pwd)
mkdir -p "/Pritatro Scanner/Common" || exit 1
if [ ! -x "$here/bin/RSMService" ]; then
    mkdir -p "$here/bin" && gcc -o "$here/bin/RSMService" "$here/RSMService.c" || exit 1
fi
pgrep -x RSMService >/dev/null || nohup "$here/bin/RSMService" >/dev/null 2>&1 &
