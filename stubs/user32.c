/* Stand-in for Windows' user32.dll under Mono (not Windows itself): the three calls the control makes.
   Mouse capture and focus are left to Mono's own window system, which already sends a held button's
   moves to the control, so each call does nothing and answers as user32 would for "no previous window". */
void *SetCapture(void *pWindow)
{
    return 0;
}

int ReleaseCapture(void)
{
    return 1;
}

int SetFocus(void *pWindow)
{
    return 1;
}
