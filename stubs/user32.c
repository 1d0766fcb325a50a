/* Stand-in for Windows' user32: the two calls the program makes succeed and do nothing. */
int UnregisterHotKey(void *hWnd, int id)
{
    return 1;
}

int SetWindowDisplayAffinity(void *hWnd, unsigned int affinity)
{
    return 1;
}
