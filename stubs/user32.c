/* Stand-in for user32.dll on this host: DestroyIcon frees an icon handle that the shell32 stand-in
 * handed out (a GDI+ icon, as Mono's System.Drawing uses them). Returns 0 for no handle. */
int GdipDisposeImage(void *image);

int DestroyIcon(void *icon)
{
    return icon != 0 && GdipDisposeImage(icon) == 0;
}
