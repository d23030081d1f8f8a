/*
 * Declares two user32 functions for window placement, MoveWindow and ClientToScreen, plus the
 * POINT struct that ClientToScreen fills by reference.
 */
using System;
using System.Runtime.InteropServices;
using System.Management;
using System.Windows;
using HP.SupportFramework.UI.ViewModel;




// Summary description for WIN API.
namespace BririDex
{
    static internal class Win32
    {
        [DllImport("user32.dll")]
        internal static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

        [DllImport("user32.dll")]
        internal static extern bool ClientToScreen(IntPtr hWnd, ref POINT lpPoint);

        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(System.Windows.Point pt)
            {
                // Convert.ToInt32 rounds halves to even, so 10.5 becomes 10 and 11.5 becomes 12;
                // values outside the int range throw OverflowException.
                this.X = Convert.ToInt32(pt.X);
                this.Y = Convert.ToInt32(pt.Y);
            }
            public POINT(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }
        }
    }
}
