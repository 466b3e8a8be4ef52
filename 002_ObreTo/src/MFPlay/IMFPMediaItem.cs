/*
 * Declares the COM interface of a Media Foundation player media item, so managed code can call the
 * native object through runtime interop. Its methods expose the item's URL, owning player, user
 * data, stream selection, metadata and characteristics. Positions, durations and attributes come
 * back as PROPVARIANT values selected by a GUID, and raw native objects are passed as IntPtr.
 */
using System;
using System.Runtime.InteropServices;
using GlobalStructures;

namespace MFPlay
{
    /// <summary>
    /// ComImport with this GUID and an IUnknown-based layout binds each call by vtable slot, so the
    /// methods must stay in this exact order.
    /// </summary>
    [ComImport]
    [Guid("90EB3E6B-ECBF-45cc-B1DA-C6FE3EA70D57")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMFPMediaItem
    {
        GlobalStructures.HRESULT GetMediaPlayer(out IMFPMediaPlayer ppMediaPlayer);
        /// <summary>
        /// The URL is marshaled from a native wide-character string into a managed string.
        /// </summary>
        GlobalStructures.HRESULT GetURL([MarshalAs(UnmanagedType.LPWStr)] out string ppwszURL);
        GlobalStructures.HRESULT GetObject(out IntPtr ppIUnknown);
        GlobalStructures.HRESULT GetUserData(out IntPtr pdwUserData);
        GlobalStructures.HRESULT SetUserData(IntPtr dwUserData);
        GlobalStructures.HRESULT GetStartStopPosition(out Guid pGuidStartPositionType, [MarshalAs(UnmanagedType.LPStruct)] out PROPVARIANT pvStartValue, out Guid pGuidStopPositionType, [MarshalAs(UnmanagedType.LPStruct)] out PROPVARIANT pvStopValue);
        GlobalStructures.HRESULT SetStartStopPosition(ref Guid pGuidStartPositionType, [MarshalAs(UnmanagedType.LPStruct)] PROPVARIANT pvStartValue, ref Guid pGuidStopPositionType, [MarshalAs(UnmanagedType.LPStruct)] PROPVARIANT pvStopValue);
        /// <summary>
        /// Bool marshaling maps the native 4-byte BOOL to bool; the second flag reports whether the
        /// video is selected.
        /// </summary>
        GlobalStructures.HRESULT HasVideo([MarshalAs(UnmanagedType.Bool)] out bool pfHasVideo, [MarshalAs(UnmanagedType.Bool)] out bool pfSelected);
        GlobalStructures.HRESULT HasAudio([MarshalAs(UnmanagedType.Bool)] out bool fHasAudio, [MarshalAs(UnmanagedType.Bool)] out bool pfSelected);
        GlobalStructures.HRESULT IsProtected([MarshalAs(UnmanagedType.Bool)] out bool pfProtected);
        GlobalStructures.HRESULT GetDuration(ref Guid GuidPositionType, [MarshalAs(UnmanagedType.LPStruct)] out PROPVARIANT pvDurationValue);
        GlobalStructures.HRESULT GetNumberOfStreams(out uint pdwStreamCount);
        GlobalStructures.HRESULT GetStreamSelection(uint dwStreamIndex, [MarshalAs(UnmanagedType.Bool)] out bool pfEnabled);
        GlobalStructures.HRESULT SetStreamSelection(uint dwStreamIndex, [MarshalAs(UnmanagedType.Bool)] bool fEnabled);
        GlobalStructures.HRESULT GetStreamAttribute(uint dwStreamIndex, ref Guid GuidMFAttribute, [MarshalAs(UnmanagedType.LPStruct)] out PROPVARIANT pvValue);
        GlobalStructures.HRESULT GetPresentationAttribute(ref Guid GuidMFAttribute, [MarshalAs(UnmanagedType.LPStruct)] out PROPVARIANT pvValue);
        GlobalStructures.HRESULT GetCharacteristics([MarshalAs(UnmanagedType.LPStruct)] out MFP_MEDIAITEM_CHARACTERISTICS pCharacteristics);
        /// <summary>
        /// The sink is a raw native pointer that is passed through without marshaling.
        /// </summary>
        GlobalStructures.HRESULT SetStreamSink(uint dwStreamIndex, IntPtr pMediaSink);
        GlobalStructures.HRESULT GetMetadata(out IPropertyStore ppMetadataStore);
        
    }
}
