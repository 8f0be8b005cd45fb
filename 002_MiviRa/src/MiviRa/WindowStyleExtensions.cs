/*
 * Strips the minimize and maximize buttons from a WPF window. It reads the window's Win32 style
 * with GetWindowLong at the style index and writes it back with SetWindowLong, with both box bits
 * cleared and every other style bit kept.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

public static class WindowStyleExtensions
{
    public const Int32 GwlStyle = -16;

    [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
    public static extern Int32 GetWindowLong(IntPtr hWnd, Int32 nIndex);

    public const int StyleMaximizeBox = 0x00010000;
    public const int StyleMinimizeBox = 0x00020000;

    [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
    public static extern int SetWindowLong(IntPtr hwnd, int index, int value);

    public static void RemoveMinMaxBoxes(this System.Windows.Window Obj)
    {
        // Handle is IntPtr.Zero until the window's native source exists, so call this only after
        // the window has been initialized as a Win32 window.
        var wndHelper = new WindowInteropHelper(Obj);
        int exStyle = (int)GetWindowLong(wndHelper.Handle, (int)GwlStyle);
        SetWindowLong(wndHelper.Handle, (int)GwlStyle, exStyle & ~StyleMaximizeBox & ~StyleMinimizeBox);
    }
}
