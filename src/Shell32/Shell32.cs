/*
 * Declares late-bound COM interop types for the Windows Shell automation objects, each member
 * reached by its DispId through IDispatch. Shell.NameSpace yields a Folder, Folder.Items
 * enumerates FolderItem objects, and a FolderItem's GetFolder leads back to a Folder, which is how
 * the source picker walks the tree level by level. ShellClass only supplies the CLSID for creating
 * Shell.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Reflection;
#pragma warning disable 1591

namespace Shell32
{
    /// <summary>
    /// The Shell.Application dispatch interface. It is bound late, so NameSpace is called by its
    /// DispId; new Shell() creates the ShellClass below.
    /// </summary>
    [Guid("D8F015C0-C278-11CE-A49E-444553540000")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [CoClass(typeof(ShellClass))]
    [ComImport]
    public interface Shell
    {
        /// <summary>
        /// vDir is passed as a VARIANT, so it accepts a path or a shell name string such as
        /// shell:MyComputerFolder.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743810)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Folder NameSpace([In][MarshalAs(UnmanagedType.Struct)] object vDir);
    }

    /// <summary>
    /// Has no members; it carries the CLSID that WindowSelectSource uses to create the shell
    /// object.
    /// </summary>
    [Guid("13709620-C279-11CE-A49E-444553540000")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport]
    public class ShellClass
    {
    }

    /// <summary>
    /// TypeIdentifier lets this interface count as the same type as other definitions with this
    /// GUID.
    /// </summary>
    [CompilerGenerated]
    [Guid("BBCBDE60-C3FF-11CE-8350-444553540000")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [DefaultMember("Title")]
    [ComImport]
    [TypeIdentifier]
    public interface Folder
    {
        [DispId(0)]
        string Title { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(1610743812)]

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        FolderItems Items();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743816)]
        void CopyHere([In][MarshalAs(UnmanagedType.Struct)] object vItem, [Optional][MarshalAs(UnmanagedType.Struct)][In] object vOptions);
    }

    [CompilerGenerated]
    [Guid("744129E0-CBE5-11CE-8350-444553540000")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    [TypeIdentifier]
    public interface FolderItems : IEnumerable
    {
        /// <summary>
        /// DispId -4 is the standard new-enumerator id; the custom marshaler turns the returned
        /// IEnumVARIANT into an IEnumerator, which is what lets foreach run over Items().
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        IEnumerator GetEnumerator();
    }

    [CompilerGenerated]
    [Guid("FAC32C80-CBE4-11CE-8350-444553540000")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [DefaultMember("Name")]
    [ComImport]
    [TypeIdentifier]
    public interface FolderItem
    {
        /// <summary>
        /// DispId 0 makes Name the default member, as DefaultMember also states.
        /// </summary>
        [DispId(0)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(1610743812)]
        string Path { [MethodImpl(MethodImplOptions.InternalCall), DispId(1610743812)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// Returned as a plain IDispatch object, so callers must convert it to Folder themselves.
        /// </summary>
        [DispId(1610743814)]
        object GetFolder { [MethodImpl(MethodImplOptions.InternalCall), DispId(1610743814)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [DispId(1610743816)]
        bool IsFolder { [MethodImpl(MethodImplOptions.InternalCall), DispId(1610743816)] get; }

        /// <summary>
        /// False for items outside the file system, such as device folders; the picker sends those
        /// to MTPDevice.
        /// </summary>
        [DispId(1610743817)]
        bool IsFileSystem { [MethodImpl(MethodImplOptions.InternalCall), DispId(1610743817)] get; }
    }
}
