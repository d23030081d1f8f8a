using System;
using System.Runtime.InteropServices;




namespace BririDex
{
    /// <summary>
    /// COM IServiceProvider declared by its interface ID; the GUID and method order must match the
    /// native definition.
    /// </summary>
    [ComImport(),
    Guid("6d5140c1-7436-11ce-8034-00aa006009fa"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IServiceProvider
    {
      [return: MarshalAs(UnmanagedType.IUnknown)]
        object QueryService(ref Guid guidService, ref Guid riid);
    }

    /// <summary>
    /// COM IOleCommandTarget; the methods must stay in native vtable order, QueryStatus before
    /// Exec.
    /// </summary>
    [ComImport(), Guid("b722bccb-4e68-101b-a2bc-00aa00404770"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleCommandTarget
    {
        /// <summary>
        /// SizeParamIndex = 1 tells the marshaller that cCmds gives the length of prgCmds.
        /// </summary>
        void QueryStatus(ref Guid pguidCmdGroup, uint cCmds, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] OLECMD[] prgCmds, ref OLECMDTEXT CmdText);
        void Exec(ref Guid pguidCmdGroup, uint nCmdId, uint nCmdExecOpt, ref object pvaIn, ref object pvaOut);

    }

    /// <summary>
    /// Native OLECMD: a command ID and the flags QueryStatus returns for it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OLECMD
    {
        public uint cmdID;
        public uint cmdf;
    }

    /// <summary>
    /// Native OLECMDTEXT; rgwz is the first character of the caller's cwBuf-long text buffer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct OLECMDTEXT
    {
        public uint cmdtextf;
        public uint cwActual;
        public uint cwBuf;
        public char rgwz;
    }
}
