/*
 * Wraps a shared TexResInfo in a disposable, reference-counted handle: construction adds a
 * reference, and Dispose drops it, releasing the resource when the count reaches zero. SetHandle
 * repoints an existing handle, taking the new reference before dropping the old one. Repointing a
 * handle at the resource it already holds therefore never releases it: with a count of 1, the add
 * gives 2 and the dispose gives 1.
 */
using System;

namespace LandeLor.Game.Common
{
    public class TexHandle : IDisposable
    {
        public TexResInfo resInfo { get; internal set; }

        public bool isLoaded
        {
            get
            {
                if (resInfo != null)
                {
                    return resInfo.isLoaded;
                }

                return false;
            }
        }

        public bool isLoading
        {
            get
            {
                if (resInfo != null)
                {
                    return resInfo.isLoading;
                }

                return false;
            }
        }

        public TexHandle(TexResInfo _resInfo)
        {
            resInfo = _resInfo;
            resInfo.AddRefCount();
        }

        public void Dispose()
        {
            if (resInfo != null)
            {
                resInfo.SubRefCount();

                if (resInfo.IsZeroRefCount())
                {
                    resInfo.Release();
                }

                // Nulling the reference makes a second Dispose a no-op.
                resInfo = null;
            }
        }
    }

    public static class TexHandleExt
    {
        public static void SetHandle(this TexHandle dest, TexHandle src)
        {
            if (dest == null)
            {
                return;
            }

            TexResInfo info = src != null ? src.resInfo : null;

            if (info != null)
            {
                info.AddRefCount();
            }

            dest.Dispose();
            dest.resInfo = info;
        }
    }
}
