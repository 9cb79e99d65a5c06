/* Stand-in for the Windows user32 library: no window exists here, so FindWindow finds none. */
int FindWindow(const char *className, const char *windowName)
{
	return 0;
}

void *SetForegroundWindow(int hWnd)
{
	return 0;
}
