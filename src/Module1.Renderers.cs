internal partial class Module1
{
    /// <summary>
    /// Compares the two GUIDs as 16 raw bytes in memory order and returns 1 when all match or 0 at
    /// the first differing byte. The result is an int, not a bool, so callers test it against zero.
    /// </summary>
    internal static unsafe int GuidEquals(System.Guid* first, System.Guid* second)
    {
        for (int index = 0; index < 16; index++)
        {
            if (*((byte*)first + index) != *((byte*)second + index))
            {
                return 0;
            }
        }

        return 1;
    }

    /// <summary>
    /// Forwards to GuidEquals unchanged, so it has the same byte-wise 1/0 result and the same early
    /// exit on the first mismatch.
    /// </summary>
    internal static unsafe int IsEqualGuid(System.Guid* first, System.Guid* second)
    {
        return GuidEquals(first, second);
    }

    /// <summary>
    /// Reads the 32-bit value stored at offset 68 of the media type and returns it as a byte
    /// pointer. This layout assumes pointers are 4 bytes wide, and the memory it points to belongs
    /// to the media type, not to the caller.
    /// </summary>
    internal static unsafe byte* GetMediaTypeFormat(dj* mediaType)
    {
        return (byte*)*(int*)((byte*)((byte*)mediaType + 68));
    }

    /// <summary>
    /// Returns the address of the 16-byte GUID at offset 44 inside the media type rather than a
    /// copy, so it can be passed straight to IsEqualGuid. Changes made through the result change
    /// the media type itself.
    /// </summary>
    internal static unsafe System.Guid* GetMediaTypeFormatType(dj* mediaType)
    {
        return (System.Guid*)((byte*)((byte*)mediaType + 44));
    }

    /// <summary>
    /// Zeroes the read index (12), write index (16), stored count (20) and running push total (24).
    /// The buffer address (4), capacity (8) and flag byte (28) are left alone, so the deque can be
    /// refilled without reallocating, and the old sample bytes stay in memory.
    /// </summary>
    internal static unsafe void ClearAudioDeque(melvimex.AudioDeque* deque)
    {
        *(int*)((byte*)((byte*)deque + 12)) = 0;
        *(int*)((byte*)((byte*)deque + 16)) = 0;
        *(int*)((byte*)((byte*)deque + 20)) = 0;
        *(int*)((byte*)((byte*)deque + 24)) = 0;
    }

    /// <summary>
    /// Removes up to count 4-byte elements from the front, clamped to the stored count at 20.
    /// Afterwards the read index advances modulo the capacity at 8, so capacity must be nonzero,
    /// and the stored count drops by the same amount. Example: with capacity 8, read index 6,
    /// stored 10 and a request for 5, the read index becomes (6+5)%8=3 and the stored count becomes
    /// 5.
    /// </summary>
    internal static unsafe void PopFrontAudioDeque(melvimex.AudioDeque* deque, int* destination, int count)
    {
        int popCount;
        popCount = count;
        int available;
        available = *(int*)((byte*)((byte*)deque + 20));
        if (count > available)
        {
            popCount = available;
        }

        // A null destination discards the elements without copying them, but the indices still
        // advance as usual.
        if (destination != null)
        {
            CopyFrontAudioDeque(deque, destination, popCount);
        }

        *(int*)((byte*)((byte*)deque + 12)) = (*(int*)((byte*)((byte*)deque + 12)) + popCount) % *(int*)((byte*)((byte*)deque + 8));
        *(int*)((byte*)((byte*)deque + 20)) = *(int*)((byte*)((byte*)deque + 20)) - popCount;
    }

    internal static unsafe void CopyFrontAudioDeque(melvimex.AudioDeque* deque, int* destination, int count)
    {
        // Asking for more than the stored count prints a message, asserts and copies nothing, so
        // the destination is left untouched. PopFrontAudioDeque clamps its request first, so it
        // never reaches this branch.
        if (count > *(int*)((byte*)((byte*)deque + 20)))
        {
            melvimex.Debug.Print((System.String)"couldnot pop front data.");
            melvimex.Debug.Assert(false);
        }
        else
        {
            int firstCount;
            int secondCount;
            int untilEnd;
            uint secondBytes;
            uint firstBytes;
            // The copy is split at the end of the ring into a run from the read index to the end
            // and a run from the buffer start. Example: with capacity 8, read index 6 and count 5,
            // untilEnd is 2, so indices 6 and 7 are copied first and indices 0 to 2 second.
            int readIndex = *(int*)((byte*)((byte*)deque + 12));
            untilEnd = *(int*)((byte*)((byte*)deque + 8)) - readIndex;
            if (untilEnd >= count)
            {
                firstCount = count;
                secondCount = 0;
            }
            else
            {
                firstCount = untilEnd;
                secondCount = count - untilEnd;
            }

            if (firstCount > 0)
            {
                firstBytes = (uint)(firstCount * 4);
                // Copies firstBytes bytes starting at buffer base (offset 4) plus readIndex*4,
                // since each slot holds 4 bytes. The destination must have room for count*4 bytes
                // in total.
                CopyMemory((void*)destination, firstBytes, (readIndex * 4 + *(int*)((byte*)((byte*)deque + 4))), firstBytes);
            }

            if (secondCount > 0)
            {
                secondBytes = (uint)(secondCount * 4);
                // The second run always starts at the buffer base and lands right after the
                // firstCount*4 bytes already written to the destination.
                CopyMemory((void*)(firstCount * 4 + (nint)destination), secondBytes, *(int*)((byte*)((byte*)deque + 4)), secondBytes);
            }
        }
    }

    /// <summary>
    /// Appends 16-bit input (or packed 24-bit input when sampleSize is 3), converting each sample
    /// into a 4-byte slot at the write index. Free space is capacity minus stored count. Afterwards
    /// the write index advances modulo capacity, and both the stored count and the running total at
    /// 24 grow by the number actually pushed.
    /// </summary>
    internal static unsafe void PushBackAudioDeque(melvimex.AudioDeque* deque, short* samples, int count, int sampleSize)
    {
        melvimex.Debug.Assert(true);
        int pushCount;
        int firstCount;
        int secondCount;
        int untilEnd;
        int writeIndex;
        // Example: with capacity 8 and 6 stored, freeSpace is 2. A push of 5 prints the overflow
        // message and writes only 2 samples; the other 3 are dropped and the caller is not told.
        int freeSpace = *(int*)((byte*)((byte*)deque + 8)) - *(int*)((byte*)((byte*)deque + 20));
        pushCount = count;
        if (count > freeSpace)
        {
            melvimex.Debug.Print((System.String)"couldnot push back data. AudioDeque overflow!");
            pushCount = freeSpace;
        }

        // Like the pop path, the write is split where the ring wraps: first from writeIndex to the
        // end, then from the buffer base for the remainder.
        writeIndex = *(int*)((byte*)((byte*)deque + 16));
        untilEnd = *(int*)((byte*)((byte*)deque + 8)) - writeIndex;
        if (untilEnd >= pushCount)
        {
            firstCount = pushCount;
            secondCount = 0;
        }
        else
        {
            firstCount = untilEnd;
            secondCount = pushCount - untilEnd;
        }

        if (firstCount > 0)
        {
            // A sampleSize of 3 means packed 3-byte input, read through Convert24BitSamples in every overload
            // whatever the pointer type. The second run therefore starts 3 bytes per sample in.
            if (sampleSize == 3)
            {
                Convert24BitSamples(writeIndex * 4 + *(int*)((byte*)((byte*)deque + 4)), (byte*)samples, firstCount);
            }
            else
            {
                // The byte at offset 28 is passed to the converter as a bool; it is read on each
                // push, so changing it affects later pushes only.
                Convert16BitSamples(writeIndex * 4 + *(int*)((byte*)((byte*)deque + 4)), (void*)samples, firstCount, *(byte*)((byte*)((byte*)deque + 28)) != 0);
            }
        }

        if (secondCount > 0)
        {
            if (sampleSize == 3)
            {
                Convert24BitSamples(*(int*)((byte*)((byte*)deque + 4)), (byte*)(firstCount * 3 + (nint)samples), secondCount);
            }
            else
            {
                // The second run skips the firstCount*2 bytes of 16-bit input already converted.
                Convert16BitSamples(*(int*)((byte*)((byte*)deque + 4)), (void*)(firstCount * 2 + (nint)samples), secondCount, *(byte*)((byte*)((byte*)deque + 28)) != 0);
            }
        }

        *(int*)((byte*)((byte*)deque + 16)) = (*(int*)((byte*)((byte*)deque + 16)) + pushCount) % *(int*)((byte*)((byte*)deque + 8));
        *(int*)((byte*)((byte*)deque + 20)) = *(int*)((byte*)((byte*)deque + 20)) + pushCount;
        *(int*)((byte*)((byte*)deque + 24)) = *(int*)((byte*)((byte*)deque + 24)) + pushCount;
    }

    /// <summary>
    /// Same ring logic as the 16-bit overload, but non-24-bit input is read one byte per sample
    /// through Convert8BitSamples. Each sample still fills a 4-byte slot, so the stored count and
    /// indices are in samples, not bytes.
    /// </summary>
    internal static unsafe void PushBackAudioDeque(melvimex.AudioDeque* deque, byte* samples, int count, int sampleSize)
    {
        melvimex.Debug.Assert(true);
        int pushCount;
        int firstCount;
        int secondCount;
        int untilEnd;
        int writeIndex;
        int freeSpace = *(int*)((byte*)((byte*)deque + 8)) - *(int*)((byte*)((byte*)deque + 20));
        pushCount = count;
        if (count > freeSpace)
        {
            melvimex.Debug.Print((System.String)"couldnot push back data. AudioDeque overflow!");
            pushCount = freeSpace;
        }

        writeIndex = *(int*)((byte*)((byte*)deque + 16));
        untilEnd = *(int*)((byte*)((byte*)deque + 8)) - writeIndex;
        if (untilEnd >= pushCount)
        {
            firstCount = pushCount;
            secondCount = 0;
        }
        else
        {
            firstCount = untilEnd;
            secondCount = pushCount - untilEnd;
        }

        if (firstCount > 0)
        {
            if (sampleSize == 3)
            {
                Convert24BitSamples(writeIndex * 4 + *(int*)((byte*)((byte*)deque + 4)), samples, firstCount);
            }
            else
            {
                Convert8BitSamples(writeIndex * 4 + *(int*)((byte*)((byte*)deque + 4)), (void*)samples, firstCount, *(byte*)((byte*)((byte*)deque + 28)) != 0);
            }
        }

        if (secondCount > 0)
        {
            if (sampleSize == 3)
            {
                Convert24BitSamples(*(int*)((byte*)((byte*)deque + 4)), (byte*)(firstCount * 3 + (nint)samples), secondCount);
            }
            else
            {
                // With one-byte samples, the second run starts exactly firstCount bytes into the
                // input.
                Convert8BitSamples(*(int*)((byte*)((byte*)deque + 4)), (void*)(firstCount + (nint)samples), secondCount, *(byte*)((byte*)((byte*)deque + 28)) != 0);
            }
        }

        *(int*)((byte*)((byte*)deque + 16)) = (*(int*)((byte*)((byte*)deque + 16)) + pushCount) % *(int*)((byte*)((byte*)deque + 8));
        *(int*)((byte*)((byte*)deque + 20)) = *(int*)((byte*)((byte*)deque + 20)) + pushCount;
        *(int*)((byte*)((byte*)deque + 24)) = *(int*)((byte*)((byte*)deque + 24)) + pushCount;
    }

    /// <summary>
    /// Same ring logic as the other overloads, with non-24-bit input read as 4-byte samples through
    /// Convert32BitSamples, and the same clamping and index updates.
    /// </summary>
    internal static unsafe void PushBackAudioDeque(melvimex.AudioDeque* deque, int* samples, int count, int sampleSize)
    {
        melvimex.Debug.Assert(true);
        int pushCount;
        int firstCount;
        int secondCount;
        int untilEnd;
        int writeIndex;
        int freeSpace = *(int*)((byte*)((byte*)deque + 8)) - *(int*)((byte*)((byte*)deque + 20));
        pushCount = count;
        if (count > freeSpace)
        {
            melvimex.Debug.Print((System.String)"couldnot push back data. AudioDeque overflow!");
            pushCount = freeSpace;
        }

        writeIndex = *(int*)((byte*)((byte*)deque + 16));
        untilEnd = *(int*)((byte*)((byte*)deque + 8)) - writeIndex;
        if (untilEnd >= pushCount)
        {
            firstCount = pushCount;
            secondCount = 0;
        }
        else
        {
            firstCount = untilEnd;
            secondCount = pushCount - untilEnd;
        }

        if (firstCount > 0)
        {
            if (sampleSize == 3)
            {
                Convert24BitSamples(writeIndex * 4 + *(int*)((byte*)((byte*)deque + 4)), (byte*)samples, firstCount);
            }
            else
            {
                Convert32BitSamples(writeIndex * 4 + *(int*)((byte*)((byte*)deque + 4)), (void*)samples, firstCount, *(byte*)((byte*)((byte*)deque + 28)) != 0);
            }
        }

        if (secondCount > 0)
        {
            if (sampleSize == 3)
            {
                Convert24BitSamples(*(int*)((byte*)((byte*)deque + 4)), (byte*)(firstCount * 3 + (nint)samples), secondCount);
            }
            else
            {
                // The second run skips firstCount*4 bytes of 32-bit input already converted.
                Convert32BitSamples(*(int*)((byte*)((byte*)deque + 4)), (void*)(firstCount * 4 + (nint)samples), secondCount, *(byte*)((byte*)((byte*)deque + 28)) != 0);
            }
        }

        *(int*)((byte*)((byte*)deque + 16)) = (*(int*)((byte*)((byte*)deque + 16)) + pushCount) % *(int*)((byte*)((byte*)deque + 8));
        *(int*)((byte*)((byte*)deque + 20)) = *(int*)((byte*)((byte*)deque + 20)) + pushCount;
        *(int*)((byte*)((byte*)deque + 24)) = *(int*)((byte*)((byte*)deque + 24)) + pushCount;
    }

    /// <summary>
    /// The 32-bit value at offset 96 of the callback is treated as a GCHandle to a DShowCapture,
    /// and this method forwards to its OnRenderedSampleVideoData. The handle must still be
    /// allocated, and its target must be a DShowCapture, or the cast throws.
    /// </summary>
    internal static unsafe void NotifyRenderedSampleVideoData(dc* callback)
    {
        System.IntPtr handlePointer;
        handlePointer = new System.IntPtr(*(int*)((byte*)((byte*)callback + 96)));
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        ((melvimex.DShowCapture)handle.Target).OnRenderedSampleVideoData();
    }

    /// <summary>
    /// Uses the same handle at offset 96 as the other Notify methods and passes width and height
    /// unchanged to OnResolutionChanged.
    /// </summary>
    internal static unsafe void NotifyResolutionChanged(dc* callback, int width, int height)
    {
        System.IntPtr handlePointer;
        handlePointer = new System.IntPtr(*(int*)((byte*)((byte*)callback + 96)));
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        ((melvimex.DShowCapture)handle.Target).OnResolutionChanged(width, height);
    }

    /// <summary>
    /// Hands the exception object to the capture object's OnRenderingError instead of throwing it
    /// here, so rendering code can report errors through the callback.
    /// </summary>
    internal static unsafe void NotifyRenderingError(dc* callback, System.Exception error)
    {
        System.IntPtr handlePointer;
        handlePointer = new System.IntPtr(*(int*)((byte*)((byte*)callback + 96)));
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        ((melvimex.DShowCapture)handle.Target).OnRenderingError(error);
    }

    /// <summary>
    /// Returns false when width:height, reduced by their GCD, already equals aspectX:aspectY.
    /// Otherwise it rewrites one side from the other and returns true. Example: 720x576 reduces by
    /// 144 to 5:4, which is not 16:9; with adjustWidth the width becomes (int)(16.0/9*576)=1024 and
    /// the height stays 576.
    /// </summary>
    internal static unsafe bool AdjustAspectRatio(int aspectX, int aspectY, int* width, int* height, bool adjustWidth)
    {
        int currentHeight;
        int currentWidth;
        int gcd = melvimex.MediaInfo.GetGCD(*width, *height);
        bool adjusted;
        int reducedHeight;
        int reducedWidth;
        // When GetGCD yields 0, the sizes are compared unreduced instead of being divided by zero.
        if (gcd == 0)
        {
            currentWidth = *width;
            reducedWidth = currentWidth;
            currentHeight = *height;
            reducedHeight = currentHeight;
        }
        else
        {
            currentWidth = *width;
            reducedWidth = currentWidth / gcd;
            currentHeight = *height;
            reducedHeight = currentHeight / gcd;
        }

        if (reducedWidth == aspectX && reducedHeight == aspectY)
        {
            adjusted = false;
        }
        else
        {
            if (adjustWidth)
            {
                *width = (int)((double)aspectX / (double)aspectY * currentHeight);
            }
            else
            {
                *height = (int)((double)aspectY / (double)aspectX * currentWidth);
            }

            adjusted = true;
        }

        return adjusted;
    }

    /// <summary>
    /// Only the member at offset 8 is torn down; other parts of the holder are left as they are.
    /// </summary>
    internal static unsafe void Destruct(CreateFilterResult* holder)
    {
        Destroy((cy*)((byte*)((byte*)holder + 8)));
    }

    /// <summary>
    /// Forwards both flags, in order, to the capture object found through the GCHandle at offset
    /// 96, as the other Notify methods do.
    /// </summary>
    internal static unsafe void NotifyAnalyzedGrabInfo(dc* callback, bool first, bool second)
    {
        System.IntPtr handlePointer;
        handlePointer = new System.IntPtr(*(int*)((byte*)((byte*)callback + 96)));
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        ((melvimex.DShowCapture)handle.Target).OnAnalyzedGrabInfo(first, second);
    }

    /// <summary>
    /// Relies on the holder starting with a RendererBase layout, because the pointer is cast
    /// directly and handed to DestroyRendererBase.
    /// </summary>
    internal static unsafe void Destruct(ez* holder)
    {
        DestroyRendererBase((RendererBase*)holder);
    }

    /// <summary>
    /// Returns 0 for every filter and media type without reading either argument.
    /// </summary>
    internal static unsafe int AcceptMediaType(el* filter, dj* mediaType)
    {
        return 0;
    }

    /// <summary>
    /// Frees the GCHandle stored in the first 4 bytes and zeroes that slot, so the root no longer
    /// keeps its target alive and later reads see 0. Running it twice would reach GCHandle
    /// conversion with a zero value.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute]
    internal static unsafe void FreeGcRoot(fa* root)
    {
        System.IntPtr handlePointer;
        handlePointer = new System.IntPtr(*(int*)root);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        handle.Free();
        *(int*)root = 0;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute]
    internal static unsafe void FreeGcRoot(fb* root)
    {
        System.IntPtr handlePointer;
        handlePointer = new System.IntPtr(*(int*)root);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        handle.Free();
        *(int*)root = 0;
    }

    /// <summary>
    /// Reads the target through the stored handle without freeing it. This is only valid before
    /// FreeGcRoot has zeroed the same root.
    /// </summary>
    internal static unsafe melvimex.AudioPacket GetAudioPacket(fb* root)
    {
        System.IntPtr handlePointer;
        handlePointer = new System.IntPtr(*(int*)root);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        return (melvimex.AudioPacket)handle.Target;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute]
    internal static unsafe void FreeGcRoot(fc* root)
    {
        System.IntPtr handlePointer;
        handlePointer = new System.IntPtr(*(int*)root);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        handle.Free();
        *(int*)root = 0;
    }

    /// <summary>
    /// Like GetAudioPacket, this leaves the handle allocated; the caller gets the live
    /// DynamicTexture object and ownership of the handle does not change.
    /// </summary>
    internal static unsafe melvimex.DynamicTexture GetDynamicTexture(fc* root)
    {
        System.IntPtr handlePointer;
        handlePointer = new System.IntPtr(*(int*)root);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        return (melvimex.DynamicTexture)handle.Target;
    }

    /// <summary>
    /// Zeroes the first 4 bytes and returns the same pointer, so the slot starts empty and the call
    /// can be used inline where the slot is constructed. The other InitializeComPtr overloads do
    /// the same for their types.
    /// </summary>
    internal static unsafe fg* InitializeComPtr(fg* pointer)
    {
        *(int*)pointer = 0;
        return pointer;
    }

    internal static unsafe fh* InitializeComPtr(fh* pointer)
    {
        *(int*)pointer = 0;
        return pointer;
    }

    internal static unsafe fj* InitializeComPtr(fj* pointer)
    {
        *(int*)pointer = 0;
        return pointer;
    }

    internal static unsafe fl* InitializeComPtr(fl* pointer)
    {
        *(int*)pointer = 0;
        return pointer;
    }

    internal static unsafe fn* InitializeComPtr(fn* pointer)
    {
        *(int*)pointer = 0;
        return pointer;
    }

    internal static unsafe fo* InitializeComPtr(fo* pointer)
    {
        *(int*)pointer = 0;
        return pointer;
    }

    internal static unsafe fp* InitializeComPtr(fp* pointer)
    {
        *(int*)pointer = 0;
        return pointer;
    }

    internal static unsafe fq* InitializeComPtr(fq* pointer)
    {
        *(int*)pointer = 0;
        return pointer;
    }

    internal static unsafe fr* InitializeComPtr(fr* pointer)
    {
        *(int*)pointer = 0;
        return pointer;
    }

    /// <summary>
    /// Enters the lock at 224 without leaving it, so the caller must release it, as
    /// ResetAudioBuffer does with LeaveCriticalSection.
    /// </summary>
    internal static unsafe void EnterAudioLock(AudioRenderer* renderer)
    {
        EnterCriticalSection((CriticalSection*)((byte*)((byte*)renderer + 224)));
    }

    /// <summary>
    /// Takes no action for any sample; the renderer pointer and the sample are both ignored.
    /// </summary>
    internal static unsafe void OnAudioSample(AudioRenderer* renderer, dx* sample)
    {
    }

    /// <summary>
    /// Takes the lock at offset 224 and, while holding it, clears the flag bytes at 343 and 344 and
    /// empties the deque whose address is stored at 404. This matches ClearAudioDeque but happens
    /// under the lock, so pushes and pops guarded by the same lock cannot see a half-cleared state.
    /// </summary>
    internal static unsafe int ResetAudioBuffer(AudioRenderer* renderer)
    {
        melvimex.AudioDeque* deque;
        uint dequeAddress;
        CriticalSection* lockObject = (CriticalSection*)((byte*)((byte*)renderer + 224));
        EnterCriticalSection(lockObject);
        *(sbyte*)((byte*)((byte*)renderer + 343)) = 0;
        *(sbyte*)((byte*)((byte*)renderer + 344)) = 0;
        // A zero address means no deque has been attached yet; only the flags are reset in that
        // case, and the lock is still released.
        dequeAddress = (uint)(*(int*)((byte*)((byte*)renderer + 404)));
        if (dequeAddress != 0u)
        {
            deque = (melvimex.AudioDeque*)dequeAddress;
            *(int*)((byte*)((byte*)deque + 12)) = 0;
            *(int*)((byte*)((byte*)deque + 16)) = 0;
            *(int*)((byte*)((byte*)deque + 20)) = 0;
            *(int*)((byte*)((byte*)deque + 24)) = 0;
        }

        LeaveCriticalSection(lockObject);
        return 0;
    }

    /// <summary>
    /// A null sample returns 0 without calling SetEvent.
    /// </summary>
    internal static unsafe int ForwardAudioSample(AudioRenderer* renderer, dx* sample)
    {
        if (sample == null)
        {
            return 0;
        }

        // Signals the event handle at offset 84 and returns 1. The sample's contents are never
        // read here.
        SetEvent(*(int*)((byte*)((byte*)renderer + 84)));
        return 1;
    }

    /// <summary>
    /// Flag 408 is cleared before crb runs, so that call already sees it cleared; crb's result is
    /// passed back as is.
    /// </summary>
    internal static unsafe int CallBaseAfterReset(AudioRenderer* renderer)
    {
        *(sbyte*)((byte*)((byte*)renderer + 408)) = 0;
        return crb((RendererBase*)renderer);
    }

    /// <summary>
    /// Stores the lock pointer in the first 4 bytes of autoLock and then enters the section.
    /// ReleaseAutoLock later leaves through that stored pointer, so each acquire must be paired
    /// with a release on the same autoLock, and the stored value must not change in between.
    /// </summary>
    internal static unsafe AutoLock* AcquireAutoLock(AutoLock* autoLock, CritSec* lockObject)
    {
        *(int*)autoLock = (int)lockObject;
        EnterCriticalSection((CriticalSection*)lockObject);
        return autoLock;
    }

    internal static unsafe void ReleaseAutoLock(AutoLock* autoLock)
    {
        LeaveCriticalSection((CriticalSection*)*(int*)autoLock);
    }

    /// <summary>
    /// Works out the displayed size from the header and writes it to 356 (width) and 360 (height),
    /// along with raw size, pixel bytes, row bytes and a 64-bit value. It then derives a reduced
    /// aspect pair at 552/556 from the displayed size. Flag 545 is always cleared on this path.
    /// </summary>
    internal static unsafe void ParseVideoInfoHeader(VideoRenderer* renderer, hx* header)
    {
        int* width;
        int* height;
        int gcd;
        int sourceWidth;
        int sourceHeight;
        uint bytesPerPixel;
        int sourceLeft;
        // The rectangle at 16..28 is used when any of its four ints is nonzero. Otherwise the
        // rectangle at 0..12 is tried, and only if both are all zero does the size come from the
        // ints at 52 and 56. Width is right minus left; height is the absolute value of bottom
        // minus top.
        int targetLeft = *(int*)((byte*)((byte*)header + 16));
        if (targetLeft == 0 && *(int*)((byte*)((byte*)header + 20)) == 0 && *(int*)((byte*)((byte*)header + 24)) == 0 && *(int*)((byte*)((byte*)header + 28)) == 0)
        {
            sourceLeft = *(int*)((byte*)header);
            if (sourceLeft == 0 && *(int*)((byte*)((byte*)header + 4)) == 0 && *(int*)((byte*)((byte*)header + 8)) == 0 && *(int*)((byte*)((byte*)header + 12)) == 0)
            {
                width = (int*)((byte*)((byte*)renderer + 356));
                *width = *(int*)((byte*)((byte*)header + 52));
                height = (int*)((byte*)((byte*)renderer + 360));
                *height = System.Math.Abs(*(int*)((byte*)((byte*)header + 56)));
            }
            else
            {
                width = (int*)((byte*)((byte*)renderer + 356));
                *width = *(int*)((byte*)((byte*)header + 8)) - sourceLeft;
                height = (int*)((byte*)((byte*)renderer + 360));
                *height = System.Math.Abs(*(int*)((byte*)((byte*)header + 12)) - *(int*)((byte*)((byte*)header + 4)));
            }
        }
        else
        {
            width = (int*)((byte*)((byte*)renderer + 356));
            *width = *(int*)((byte*)((byte*)header + 24)) - targetLeft;
            height = (int*)((byte*)((byte*)renderer + 360));
            *height = System.Math.Abs(*(int*)((byte*)((byte*)header + 28)) - *(int*)((byte*)((byte*)header + 20)));
        }

        // A computed height of exactly 1088 is replaced by 1080 before the aspect is derived, so
        // 1920x1088 ends up with an aspect of 1920:1080.
        if (*height == 1088)
        {
            *height = 1080;
        }

        *(int*)((byte*)((byte*)renderer + 372)) = *(int*)((byte*)((byte*)header + 52));
        *(int*)((byte*)((byte*)renderer + 376)) = *(int*)((byte*)((byte*)header + 56));
        // The bit count at 62 is shifted right by 3 to get bytes per pixel, truncating: 24 gives
        // 3, 32 gives 4, 12 gives 1. Row bytes at 364 are the raw width at 372 times that value,
        // not the displayed width.
        bytesPerPixel = (uint)(*(ushort*)((byte*)((byte*)header + 62))) >> 3;
        *(int*)((byte*)((byte*)renderer + 368)) = (int)bytesPerPixel;
        *(int*)((byte*)((byte*)renderer + 364)) = *(int*)((byte*)((byte*)renderer + 372)) * (int)bytesPerPixel;
        *(long*)((byte*)((byte*)renderer + 488)) = *(long*)((byte*)((byte*)header + 40));
        *(sbyte*)((byte*)((byte*)renderer + 545)) = 0;
        sourceHeight = *height;
        sourceWidth = *width;
        *(int*)((byte*)((byte*)renderer + 552)) = sourceWidth;
        *(int*)((byte*)((byte*)renderer + 556)) = sourceHeight;
        // A 1440x1080 display size is forced to 16:9 instead of its own 4:3 ratio. Other sizes
        // keep their own ratio.
        if (sourceWidth == 1440 && sourceHeight == 1080)
        {
            *(int*)((byte*)((byte*)renderer + 552)) = 16;
            *(int*)((byte*)((byte*)renderer + 556)) = 9;
        }

        // Reduces the pair by its GCD; for example, 1920:1080 becomes 16:9. A GCD of 0 leaves the
        // pair unreduced.
        gcd = melvimex.MediaInfo.GetGCD(*(int*)((byte*)((byte*)renderer + 552)), *(int*)((byte*)((byte*)renderer + 556)));
        if (gcd != 0)
        {
            *(int*)((byte*)((byte*)renderer + 552)) = *(int*)((byte*)((byte*)renderer + 552)) / gcd;
            *(int*)((byte*)((byte*)renderer + 556)) = *(int*)((byte*)((byte*)renderer + 556)) / gcd;
        }
    }

    /// <summary>
    /// Fills the same renderer fields as ParseVideoInfoHeader but from a layout with its raw size
    /// at 76/80 and bit count at 86. It takes the aspect pair from the ints at 56/60 and sets flag
    /// 545 from bit 0 of the int at 48. Size is derived from size only when that pair is not
    /// positive.
    /// </summary>
    internal static unsafe void ParseVideoInfoHeader2(VideoRenderer* renderer, hw* header)
    {
        int* width;
        int* height;
        int* aspectX;
        int* aspectY;
        int finalGcd;
        int fallbackGcd;
        int interlacedGcd;
        int sourceWidth;
        int sourceHeight;
        uint bytesPerPixel;
        int sourceLeft;
        int targetLeft = *(int*)((byte*)((byte*)header + 16));
        if (targetLeft == 0 && *(int*)((byte*)((byte*)header + 20)) == 0 && *(int*)((byte*)((byte*)header + 24)) == 0 && *(int*)((byte*)((byte*)header + 28)) == 0)
        {
            sourceLeft = *(int*)((byte*)header);
            if (sourceLeft == 0 && *(int*)((byte*)((byte*)header + 4)) == 0 && *(int*)((byte*)((byte*)header + 8)) == 0 && *(int*)((byte*)((byte*)header + 12)) == 0)
            {
                width = (int*)((byte*)((byte*)renderer + 356));
                *width = *(int*)((byte*)((byte*)header + 76));
                height = (int*)((byte*)((byte*)renderer + 360));
                *height = System.Math.Abs(*(int*)((byte*)((byte*)header + 80)));
            }
            else
            {
                width = (int*)((byte*)((byte*)renderer + 356));
                *width = *(int*)((byte*)((byte*)header + 8)) - sourceLeft;
                height = (int*)((byte*)((byte*)renderer + 360));
                *height = System.Math.Abs(*(int*)((byte*)((byte*)header + 12)) - *(int*)((byte*)((byte*)header + 4)));
            }
        }
        else
        {
            width = (int*)((byte*)((byte*)renderer + 356));
            *width = *(int*)((byte*)((byte*)header + 24)) - targetLeft;
            height = (int*)((byte*)((byte*)renderer + 360));
            *height = System.Math.Abs(*(int*)((byte*)((byte*)header + 28)) - *(int*)((byte*)((byte*)header + 20)));
        }

        *(int*)((byte*)((byte*)renderer + 372)) = *(int*)((byte*)((byte*)header + 76));
        *(int*)((byte*)((byte*)renderer + 376)) = *(int*)((byte*)((byte*)header + 80));
        bytesPerPixel = (uint)(*(ushort*)((byte*)((byte*)header + 86))) >> 3;
        *(int*)((byte*)((byte*)renderer + 368)) = (int)bytesPerPixel;
        *(int*)((byte*)((byte*)renderer + 364)) = (int)bytesPerPixel * *(int*)((byte*)((byte*)renderer + 372));
        *(long*)((byte*)((byte*)renderer + 488)) = *(long*)((byte*)((byte*)header + 40));
        // Only bit 0 of the int at 48 is tested; other bits do not affect flag 545.
        if ((*(int*)((byte*)((byte*)header + 48)) & 1) != 0)
        {
            *(sbyte*)((byte*)((byte*)renderer + 545)) = 1;
        }
        else
        {
            *(sbyte*)((byte*)((byte*)renderer + 545)) = 0;
        }

        *(int*)((byte*)((byte*)renderer + 552)) = *(int*)((byte*)((byte*)header + 56));
        *(int*)((byte*)((byte*)renderer + 556)) = *(int*)((byte*)((byte*)header + 60));
        // Besides replacing 1088 with 1080, this branch reduces the header's pair and turns 30:17
        // into 16:9. Example: 1920:1088 reduces by 64 to 30:17, which becomes 16:9. Pairs that are
        // not 30:17 are kept in their reduced form.
        if (*height == 1088)
        {
            *height = 1080;
            interlacedGcd = melvimex.MediaInfo.GetGCD(*(int*)((byte*)((byte*)renderer + 552)), *(int*)((byte*)((byte*)renderer + 556)));
            if (interlacedGcd != 0)
            {
                *(int*)((byte*)((byte*)renderer + 552)) = *(int*)((byte*)((byte*)renderer + 552)) / interlacedGcd;
                *(int*)((byte*)((byte*)renderer + 556)) = *(int*)((byte*)((byte*)renderer + 556)) / interlacedGcd;
            }

            if (*(int*)((byte*)((byte*)renderer + 552)) == 30 && *(int*)((byte*)((byte*)renderer + 556)) == 17)
            {
                *(int*)((byte*)((byte*)renderer + 552)) = 16;
                *(int*)((byte*)((byte*)renderer + 556)) = 9;
            }
        }

        // Either side at zero or below triggers the fallback: the pair is rebuilt from the
        // displayed size with the same 1440x1080 rule as ParseVideoInfoHeader. Because the 1088
        // fix ran first, the fallback already sees 1080.
        if (*(int*)((byte*)((byte*)renderer + 552)) <= 0 || *(int*)((byte*)((byte*)renderer + 556)) <= 0)
        {
            sourceHeight = *height;
            sourceWidth = *width;
            aspectY = (int*)((byte*)((byte*)renderer + 556));
            aspectX = (int*)((byte*)((byte*)renderer + 552));
            *aspectX = sourceWidth;
            *aspectY = sourceHeight;
            if (sourceWidth == 1440 && sourceHeight == 1080)
            {
                *aspectX = 16;
                *aspectY = 9;
            }

            fallbackGcd = melvimex.MediaInfo.GetGCD(*aspectX, *aspectY);
            if (fallbackGcd != 0)
            {
                *aspectX = *aspectX / fallbackGcd;
                *aspectY = *aspectY / fallbackGcd;
            }
        }

        // The final reduction runs on every path. On pairs that are already reduced, it finds a
        // GCD of 1 and leaves them unchanged.
        finalGcd = melvimex.MediaInfo.GetGCD(*(int*)((byte*)((byte*)renderer + 552)), *(int*)((byte*)((byte*)renderer + 556)));
        if (finalGcd != 0)
        {
            *(int*)((byte*)((byte*)renderer + 552)) = *(int*)((byte*)((byte*)renderer + 552)) / finalGcd;
            *(int*)((byte*)((byte*)renderer + 556)) = *(int*)((byte*)((byte*)renderer + 556)) / finalGcd;
        }
    }

    /// <summary>
    /// Takes no action for any sample, like OnAudioSample.
    /// </summary>
    internal static unsafe void OnVideoSample(VideoRenderer* renderer, dx* sample)
    {
    }

    /// <summary>
    /// Returns 0 without reading the renderer; GetVideoResultB below behaves the same.
    /// </summary>
    internal static unsafe int GetVideoResultA(VideoRenderer* renderer)
    {
        return 0;
    }

    internal static unsafe int GetVideoResultB(VideoRenderer* renderer)
    {
        return 0;
    }

    /// <summary>
    /// A sample counts as due when its time is no more than 50000 past currentTime. Example: with
    /// currentTime 1000000, a sample at 1040000 is due and one at 1060000 is not.
    /// </summary>
    internal static unsafe bool IsSampleDue(VideoRenderer* renderer, long sampleTime, long currentTime)
    {
        if (sampleTime <= currentTime + 50000L)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns false only on the non-immediate path when the sample time is within 50000 of the
    /// value at 576. Immediate calls never wait and only record the time at 520. A non-immediate
    /// call waits for the mutex at 388 and marks it held at 392.
    /// </summary>
    internal static unsafe bool LockRender(VideoRenderer* renderer, bool immediate, long sampleTime)
    {
        if (!immediate)
        {
            if (sampleTime <= *(long*)((byte*)((byte*)renderer + 576)) + 50000L)
            {
                return false;
            }

            // A nonzero int at 112 returns true at once, before the wait and before any state
            // fields are written. Flag 392 stays clear on this path, so UnlockRender releases
            // nothing.
            if (*(int*)((byte*)((byte*)renderer + 112)) != 0)
            {
                return true;
            }

            // The wait lasts up to 30000 ms. A WAIT_TIMEOUT result (258) throws
            // DShowTimeoutException without setting 392, so the mutex is not recorded as held.
            if (258u == WaitForSingleObject(*(int*)((byte*)((byte*)renderer + 388)), 30000u))
            {
                throw new melvimex.DShowTimeoutException((System.String)"DirectShow rendering is timeout. in lock");
            }

            *(sbyte*)((byte*)((byte*)renderer + 392)) = 1;
        }
        else
        {
            *(long*)((byte*)((byte*)renderer + 520)) = sampleTime;
        }

        *(bool*)((byte*)((byte*)renderer + 529)) = immediate;
        *(bool*)((byte*)((byte*)renderer + 530)) = immediate;
        *(long*)((byte*)((byte*)renderer + 512)) = sampleTime;
        *(sbyte*)((byte*)((byte*)renderer + 528)) = 1;
        *(long*)((byte*)((byte*)renderer + 536)) = melvimex.NanoClock.Now;
        // Both the immediate and the waited paths reach here with the immediate flag copied to 529
        // and 530, the sample time at 512, flag 528 set and NanoClock.Now at 536.
        return true;
    }

    /// <summary>
    /// If 392 is set, calls ReleaseMutex on the handle at 388. When that returns 0, the handle goes
    /// to CloseHandle and is replaced by CreateMutex(0, 0, 0). Flag 392 clears either way.
    /// </summary>
    internal static unsafe void UnlockRender(VideoRenderer* renderer, bool immediate, long sampleTime)
    {
        if (*(byte*)((byte*)((byte*)renderer + 392)) != 0)
        {
            if (0 == ReleaseMutex(*(int*)((byte*)((byte*)renderer + 388))))
            {
                if (0 == CloseHandle(*(int*)((byte*)((byte*)renderer + 388))))
                {
                    melvimex.Debug.Print((System.String)"close handle failed");
                }

                *(int*)((byte*)((byte*)renderer + 388)) = CreateMutex(0, 0, 0);
            }

            *(sbyte*)((byte*)((byte*)renderer + 392)) = 0;
        }

        // Flag 544 skips the SetEvent call for one unlock only, because it is cleared on every pass.
        if (*(byte*)((byte*)((byte*)renderer + 544)) == 0 && WaitForSingleObject(*(int*)((byte*)((byte*)renderer + 352)), 0u) != 0u)
        {
            SetEvent(*(int*)((byte*)((byte*)renderer + 352)));
        }

        *(sbyte*)((byte*)((byte*)renderer + 544)) = 0;
    }

    /// <summary>
    /// Each of these three wrappers casts the video renderer to RendererBase and returns the base
    /// call's result as is. This relies on VideoRenderer starting with a RendererBase layout.
    /// </summary>
    internal static unsafe int InvokeBaseFirst(VideoRenderer* renderer)
    {
        return csw((RendererBase*)renderer);
    }

    internal static unsafe int InvokeBaseSecond(VideoRenderer* renderer)
    {
        return csv((RendererBase*)renderer);
    }

    internal static unsafe int InvokeBaseWithTime(VideoRenderer* renderer, long time)
    {
        return crh((RendererBase*)renderer, time);
    }

    /// <summary>
    /// Frees the handle stored in the first 4 bytes and zeroes it, matching the other FreeGcRoot
    /// overloads; any object read earlier through this root no longer stays alive because of it.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute]
    internal static unsafe void FreeGcRoot(TextureSetRoot* root)
    {
        System.IntPtr handlePointer;
        handlePointer = new System.IntPtr(*(int*)root);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        handle.Free();
        *(int*)root = 0;
    }
}
