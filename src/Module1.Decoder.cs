/*
 * Helpers for a video decoding pipeline that work on native memory at fixed byte offsets. They
 * unwrap GCHandles stored in native roots to reach managed objects, build and release
 * reference-counted string holders, track renderer busy and interlace state, and choose between a
 * DXVA and a CPU filter graph. Most of the code handles native container layouts: vectors with
 * begin at +12, end at +16 and capacity at +20; a decoded picture buffer whose 32-byte picture
 * slots are found through a byte index table at +0x18; and a ring-style reference picture deque.
 * The rest reads RBSP bit streams with exp-Golomb decoding and orders reference pictures by
 * wrapped frame number.
 */
using melvimex;
    using System;
    using System.Runtime.InteropServices;

    internal partial class Module1
    {
        /// <summary>
        /// Reads the 32-bit GCHandle value stored in the first four bytes of the native root and
        /// casts its Target. This only works while that slot holds a live handle, so it must be
        /// called before FreeGcRoot.
        /// </summary>
        internal static unsafe PlanerYUVTextureSetYV GetTextureSet(TextureSetRoot* h)
        {
            var nint = new IntPtr(*((int*) h));
            var handle = (GCHandle) nint;
            return (PlanerYUVTextureSetYV) handle.Target;
        }

        /// <summary>
        /// Frees the GCHandle stored in the first four bytes so the managed object can be
        /// collected, then zeroes the slot so the old handle value no longer sits in native memory.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        internal static unsafe void FreeGcRoot(jc* h)
        {
            var nint = new IntPtr(*((int*) h));
            var handle = (GCHandle) nint;
            handle.Free();
            *((int*) h) = 0;
        }

        /// <summary>
        /// Does the same release as the jc overload, for the root that GetScheduleHelper and dam
        /// read.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        internal static unsafe void FreeGcRoot(ScheduleHelperRoot* h)
        {
            var nint = new IntPtr(*((int*) h));
            var handle = (GCHandle) nint;
            handle.Free();
            *((int*) h) = 0;
        }

        internal static unsafe DXVAScheduleHelper GetScheduleHelper(ScheduleHelperRoot* h)
        {
            var nint = new IntPtr(*((int*) h));
            var handle = (GCHandle) nint;
            return (DXVAScheduleHelper) handle.Target;
        }

        /// <summary>
        /// Reads the same slot and performs the same cast as GetScheduleHelper, so both return the
        /// same DXVAScheduleHelper for a given root.
        /// </summary>
        internal static unsafe DXVAScheduleHelper dam(ScheduleHelperRoot* h)
        {
            var nint = new IntPtr(*((int*) h));
            var handle = (GCHandle) nint;
            return (DXVAScheduleHelper) handle.Target;
        }

        /// <summary>
        /// Allocates the 12-byte holder: the copied string at +0, a count of 0 at +4 and a count of
        /// 1 at +8. A failed copy of a non-null string or a failed allocation raises the error code
        /// passed to ComIssueError. The finally block frees the holder only if an exception skipped both
        /// branches.
        /// </summary>
        internal static unsafe Bstr* ConstructBstr(Bstr* h, char* n)
        {
            // The holder comes from AllocateMemory, not the managed heap, so only Release frees it
            // once it exists.
            Bstr.Data* str = (Bstr.Data*) AllocateMemory(12u);
            var flag = false;
            Bstr.Data* eaPtr2;
            try
            {
                if (str != null)
                {
                    *((int*) ((byte*) str + 4)) = 0;
                    *((int*) ((byte*) str + 8)) = 1;
                    // A null n gives a null copy without an error, so only a failed copy of real
                    // text raises the error below.
                    char* chPtr = SysAllocString(n);
                    *((int*) str) = (int) chPtr;
                    if ((chPtr == null) && (n != null))
                    {
                        ComIssueError(-2147024882);
                    }
                    eaPtr2 = str;
                    flag = true;
                }
                else
                {
                    eaPtr2 = null;
                    flag = true;
                }
            }
            finally
            {
                if (!flag)
                {
                    FreeMemory(str);
                }
            }
            *((int*) h) = (int) eaPtr2;
            // The slot is written before this check, so after a failed allocation h already holds
            // null when the error is raised.
            if (eaPtr2 == null)
            {
                ComIssueError(-2147024882);
            }
            return h;
        }

        /// <summary>
        /// Drops one reference from the holder in slot h and clears the slot, so a second Destroy
        /// on the same slot does nothing. The holder itself is freed only when Release reaches
        /// zero.
        /// </summary>
        internal static unsafe void Destroy(Bstr* h)
        {
            var hHandle = (uint) (*((int*) h));
            if (hHandle != 0)
            {
                Release((Bstr.Data*) hHandle);
                *((int*) h) = 0;
            }
        }

        /// <summary>
        /// Decrements the count at +8 with InterlockedDecrement and tears down only at zero: the
        /// string at +0 goes to SysFreeString, a non-zero value at +4 goes to FreeArray, then the
        /// holder is freed. It returns the new count; for example, going from 2 to 1 returns 1 and
        /// frees nothing.
        /// </summary>
        internal static unsafe uint Release(Bstr.Data* h)
        {
            var num = (uint) InterlockedDecrement((int*) ((byte*) h + 8));
            if ((num != 0) || (h == null))
            {
                return num;
            }
            var hHandle = (uint) (*((int*) h));
            if (hHandle != 0)
            {
                SysFreeString(hHandle);
            }
            var num3 = (uint) (*((int*) ((byte*) h + 4)));
            if (num3 != 0)
            {
                FreeArray(num3);
            }
            FreeMemory(h);
            return num;
        }

        /// <summary>
        /// Reports the busy byte at +0x210, clearing it first when the int at +0x70 is non-zero. A
        /// busy state that has lasted more than 30000000000 NanoClock units since the timestamp at
        /// +0x218 throws DShowTimeoutException instead of returning a result.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool IsBusy(VideoRenderer* h)
        {
            if (*((int*) ((byte*) h + 0x70)) != 0)
            {
                *((byte*) h + 0x210) = 0;
            }
            // The flag is cleared before the throw, so the next call returns false rather than
            // throwing again.
            if ((*((byte*) h + 0x210) != 0) && ((NanoClock.Now - *((long*) ((byte*) h + 0x218))) > 30000000000L))
            {
                *((byte*) h + 0x210) = 0;
                throw new DShowTimeoutException("DirectShow rendering is timeout. in isBusy");
            }
            return (*((byte*) h + 0x210) != 0);
        }

        /// <summary>
        /// An explicit mode at +0x224, written by SetInterlaceMode, takes priority: 1 forces true
        /// and 2 forces false. Any other value falls back to the byte at +0x221.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool IsInterlaced(VideoRenderer* h)
        {
            var num = *((int*) ((byte*) h + 0x224));
            if (num == 1)
            {
                return true;
            }
            if (num == 2)
            {
                return false;
            }
            return (*((byte*) h + 0x221) != 0);
        }

        internal static unsafe void crh(VideoRenderer* h)
        {
            *((byte*) h + 0x248) = 1;
        }

        /// <summary>
        /// Always returns 0 without reading either argument.
        /// </summary>
        internal static unsafe int crj(ju* h, dx* n)
        {
            return 0;
        }

        /// <summary>
        /// Forwards to ConnectPins with the last argument fixed to true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool crh(hj* h, ej* n, Guid* w, ej* x, Guid* y)
        {
            return ConnectPins(h, n, w, x, y, true);
        }

        /// <summary>
        /// Only a zero first int counts as success; any non-zero kind is a failure that GetMessage
        /// can describe.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool IsSuccess(CreateFilterResult* h)
        {
            if (0 != *(((int*) h)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Switches on kind minus 1. Kind 1 appends the C string at +8, kinds 3 and 4 append the
        /// int at +4 as the hr, and kind 2 has no detail. Kind 0 becomes -1, which matches no case,
        /// so success and unknown kinds return null.
        /// </summary>
        internal static unsafe string GetMessage(CreateFilterResult* h)
        {
            int num;
            switch ((*((int*) h) - 1))
            {
                case 0:
                    return ("CreateFilterResult.LoadLibraryError: " + new string(GetCString((cy*) ((byte*) h + 8))));

                case 1:
                    return "CreateFilterResult.GetProcAddressError";

                case 2:
                {
                    var num2 = *((int*) ((byte*) h + 4));
                    // The hr is formatted as a signed int, so failure codes print as negative
                    // decimal numbers.
                    return ("CreateFilterResult.GetClassObjectError: hr = " + num2);
                }
                case 3:
                    num = *((int*) ((byte*) h + 4));
                    return ("CreateFilterResult.CreateInstanceError: hr = " + num);
            }
            return null;
        }

        internal static unsafe void* crh(em* h, en* n)
        {
            return null;
        }

        /// <summary>
        /// CoUninitialize runs only when the first byte is non-zero; a zero byte makes this a
        /// no-op.
        /// </summary>
        internal static unsafe void Destroy(km* h)
        {
            if (0 != *(((byte*) h)))
            {
                CoUninitialize();
            }
        }

        /// <summary>
        /// Frees the HGLOBAL whose pointer is stored in the first four bytes; the slot itself is
        /// left unchanged.
        /// </summary>
        internal static unsafe void Destroy(HGlobalHolder* h)
        {
            var nint = new IntPtr(*((int*) h));
            Marshal.FreeHGlobal(nint);
        }

        /// <summary>
        /// Treats any negative hr as failure, as with COM HRESULTs, and throws NormalError with hr
        /// and the context text n. Zero and positive codes pass silently.
        /// </summary>
        internal static void CheckProxyHelperResult(int h, string n)
        {
            if (h < 0)
            {
                throw new NormalError(string.Format("error @ ProxyHelper: hr = {0}\n{1}", h, n));
            }
        }

        /// <summary>
        /// Forwards to the kv overload on the same address.
        /// </summary>
        internal static unsafe void Destroy(ku* h)
        {
            Destroy((kv*) h);
        }

        /// <summary>
        /// Releases the critical section stored at the start of the holder.
        /// </summary>
        internal static unsafe void Destroy(CritSec* h)
        {
            DeleteCriticalSection((CriticalSection*) h);
        }

        /// <summary>
        /// Destroys the io object embedded at offset +4.
        /// </summary>
        internal static unsafe void Destroy(dp* h)
        {
            Destroy((io*) ((byte*) h + 4));
        }

        /// <summary>
        /// Closes the handle stored in the first four bytes.
        /// </summary>
        internal static unsafe void Destroy(lc* h)
        {
            CloseHolderHandle(*((int*) h));
        }

        internal static unsafe int crh(jv* h, ej* n)
        {
            return 0;
        }

        /// <summary>
        /// Stores the mode at +0x224, which IsInterlaced reads: 1 forces interlaced, 2 forces
        /// progressive, and any other value defers to the byte at +0x221.
        /// </summary>
        internal static unsafe void SetInterlaceMode(VideoRenderer* h, InterlaceMode n)
        {
            *((int*) ((byte*) h + 0x224)) = (int) n;
        }

        /// <summary>
        /// Builds a manual filter graph for sources that GetSourceKind recognizes, trying DXVA
        /// first and falling back to CPU decoding. DXVA is tried only when by is false and ayf is
        /// set, and, when a schedule helper is given, only if it reports itself available. It
        /// returns whether either graph was set up; the stream types come from that setup, or stay
        /// at their defaults.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool SetupManualFilter(ho** h, VideoRenderer** n, AudioRenderer** w, cy* x, cy* y, bool? @as, [MarshalAs(UnmanagedType.U1)] bool by, DXVAScheduleHelper @do, [MarshalAs(UnmanagedType.U1)] bool @if, [MarshalAs(UnmanagedType.U1)] bool @in, [MarshalAs(UnmanagedType.U1)] bool @is, [MarshalAs(UnmanagedType.U1)] bool on, out VideoStreamType @or, out AudioStreamType rt)
        {
            var add = false;
            @or = default(VideoStreamType);
            rt = default(AudioStreamType);
            var flag = (IntegratedCodecManager.DecodeMode.None == IntegratedCodecManager.decodeMode) ? 1 : 0;
            // A non-null @as overrides the global decode mode. For example, decodeMode None with
            // @as = true gives flag 0, so setup continues; @as = false always skips.
            if (@as.HasValue)
            {
                flag = !@as.Value ? 1 : 0;
            }
            if (flag != 0)
            {
                return false;
            }
            // A source kind of 0 means the source is not handled here, so it skips straight to the
            // not-set-up result.
            lf num = GetSourceKind(x, y);
            if ((int) num != 0)
            {
                // The lock is disposed in the finally block on every path through the try,
                // including exceptions thrown by the setup calls.
                var lock2 = new DXVAScheduleLock(@do);
                try
                {
                    var useCpu = true;
                    if (!by && ayf)
                    {
                        var available = true;
                        if (@do != null)
                        {
                            available = @do.isAvailable();
                            if (available)
                            {
                                // The helper is booked before SetupDxvaGraph and cleared if that
                                // setup fails, before the CPU path runs.
                                @do.book();
                            }
                        }
                        if (available)
                        {
                            add = SetupDxvaGraph(h, n, w, x, num, @if, on, @do, out @or, out rt);
                            if (add)
                            {
                                Debug.Print("DXVA manual filter setup");
                                useCpu = false;
                            }
                            else if (@do != null)
                            {
                                @do.clear();
                            }
                        }
                    }
                    // useCpu stays true when DXVA was not attempted, was unavailable, or failed.
                    if (useCpu)
                    {
                        add = SetupCpuGraph(h, n, w, x, num, @if, @in, @do, @is, on, out @or, out rt);
                        if (add)
                        {
                            Debug.Print("CPU manual filter setup");
                        }
                    }
                }
                finally
                {
                    ((IDisposable) lock2).Dispose();
                }
                if (add)
                {
                    return add;
                }
            }
            Debug.Print("not manual filter setup");
            return add;
        }

        /// <summary>
        /// Has an empty body, so calling it releases nothing.
        /// </summary>
        internal static unsafe void PlacementDelete(void* h, void* n)
        {
        }

        /// <summary>
        /// Only stores the mode at +24; the InterlaceTracker overload also updates the fields that
        /// depend on it.
        /// </summary>
        internal static unsafe void SetFieldMode(InterlaceTrackerBase* h, FieldMode n)
        {
            *((int*) ((byte*) h + 24)) = (int) n;
        }

        internal static unsafe void crh(InterlaceTrackerBase* h, byte* n, int w)
        {
        }

        /// <summary>
        /// Clears the picture buffer at +0x5c when one is attached and resets its byte at +0x6c. It
        /// then sets the byte at +0x120 to 1 in every case.
        /// </summary>
        internal static unsafe void Reset(InterlaceTracker* h)
        {
            DecodedPictureBuffer* g;
            var num = (uint) (*((int*) ((byte*) h + 0x5c)));
            if (num != 0)
            {
                g = ((DecodedPictureBuffer*) num);
                Clear(g);
                *((byte*) g + 0x6c) = 0;
            }
            *((byte*) h + 0x120) = 1;
        }

        /// <summary>
        /// Stores the mode at +24 like the base overload, then derives two fields. The byte at
        /// +0x54 becomes 0 for None and 1 for the other two modes. The int at +0x58 becomes 2 for
        /// TwoField and 4 for Alternately, while None leaves it unchanged.
        /// </summary>
        internal static unsafe void SetFieldMode(InterlaceTracker* h, FieldMode n)
        {
            *((int*) ((byte*) h + 24)) = (int) n;
            switch (n)
            {
                case FieldMode.None:
                    *((byte*) h + 0x54) = 0;
                    return;

                case FieldMode.TwoField:
                    *((int*) ((byte*) h + 0x58)) = 2;
                    *((byte*) h + 0x54) = 1;
                    return;

                case FieldMode.Alternately:
                    *((int*) ((byte*) h + 0x58)) = 4;
                    *((byte*) h + 0x54) = 1;
                    return;
            }
            // Any other mode keeps only the store at +24 and trips the assertion.
            Debug.Assert(false);
        }

        /// <summary>
        /// Always runs Destroy; bit 0 of n decides whether the memory is also freed. For example, n
        /// = 1 frees it and n = 0 leaves the storage to its owner. It returns h either way.
        /// </summary>
        internal static unsafe void* Delete(DecodedPictureBuffer* h, uint n)
        {
            Destroy(h);
            if ((n & 1) != 0)
            {
                FreeMemory(h);
            }
            return h;
        }

        /// <summary>
        /// Returns false without submitting when no picture buffer is attached at +0x5c. Otherwise
        /// it hands the sample to SubmitPictureSample with the long at +0x10 converted by
        /// NanoClock.toREFERENCE_TIME.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool ForwardSample(InterlaceTracker* h, jl* n, long w, [MarshalAs(UnmanagedType.U1)] bool x)
        {
            if (*((int*) ((byte*) h + 0x5c)) == 0)
            {
                return false;
            }
            SubmitPictureSample(*((int*) ((byte*) h + 0x5c)), n, w, x, NanoClock.toREFERENCE_TIME(*((long*) ((byte*) h + 0x10))));
            return true;
        }

        /// <summary>
        /// True when the byte at +0x121 is set or CodesFields reports true for the sequence
        /// parameter set. CodesFields is not called at all when the byte is set.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool crh(InterlaceTracker* h, SequenceParameterSet* n)
        {
            int num;
            if ((*((byte*) h + 0x121) == 0) && !CodesFields(h, n))
            {
                num = 0;
            }
            else
            {
                num = 1;
            }
            return (num != 0);
        }

        /// <summary>
        /// Checked element access: the index must be below (end - begin) / element size, otherwise
        /// ThrowOutOfRange() handles the out-of-range case. These accessors use 4-, 48-, 10-, 864- and
        /// 2660-byte elements.
        /// </summary>
        internal static unsafe jl** ElementAt(mi* h, uint n)
        {
            // The element count is end (+16) minus begin (+12), shifted right by 2. For example,
            // begin 0x1000 and end 0x1010 give 4 elements, so n = 4 is rejected.
            if (n >= ((uint) ((*((int*) ((byte*) h + 0x10)) - *((int*) ((byte*) h + 12))) >> 2)))
            {
                ThrowOutOfRange();
            }
            return (jl**) ((int) (n * 4) + *((int*) ((byte*) h + 12)));
        }

        internal static unsafe lw* ElementAt(mj* h, uint n)
        {
            // This is the same check for 48-byte elements: a 96-byte span holds 2, so only indices
            // 0 and 1 pass.
            if (n >= ((uint) ((*((int*) ((byte*) h + 0x10)) - *((int*) ((byte*) h + 12))) / 0x30)))
            {
                ThrowOutOfRange();
            }
            return (lw*) ((int) (n * 0x30) + *((int*) ((byte*) h + 12)));
        }

        internal static unsafe lz* ElementAt(mk* h, uint n)
        {
            // With 10-byte elements the span is divided rather than shifted, and a trailing
            // partial element is not counted.
            if (n >= ((uint) ((*((int*) ((byte*) h + 0x10)) - *((int*) ((byte*) h + 12))) / 10)))
            {
                ThrowOutOfRange();
            }
            return (lz*) ((int) (n * 10) + *((int*) ((byte*) h + 12)));
        }

        internal static unsafe mm* ElementAt(ml* h, uint n)
        {
            if (n >= ((uint) ((*((int*) ((byte*) h + 0x10)) - *((int*) ((byte*) h + 12))) / 0x360)))
            {
                ThrowOutOfRange();
            }
            return (mm*) ((int) (n * 0x360) + *((int*) ((byte*) h + 12)));
        }

        internal static unsafe mo* ElementAt(mn* h, uint n)
        {
            if (n >= ((uint) ((*((int*) ((byte*) h + 0x10)) - *((int*) ((byte*) h + 12))) / 0xa64)))
            {
                ThrowOutOfRange();
            }
            return (mo*) ((int) (n * 0xa64) + *((int*) ((byte*) h + 12)));
        }

        /// <summary>
        /// Each FreeBuffer overload frees the pointer held in the first four bytes and leaves that
        /// field unchanged.
        /// </summary>
        internal static unsafe void FreeBuffer(mv* h)
        {
            FreeMemory((void*) *((int*) h));
        }

        internal static unsafe void FreeBuffer(mz* h)
        {
            FreeMemory((void*) *((int*) h));
        }

        internal static unsafe void FreeBuffer(nd* h)
        {
            FreeMemory((void*) *((int*) h));
        }

        internal static unsafe void FreeBuffer(nh* h)
        {
            FreeMemory((void*) *((int*) h));
        }

        internal static unsafe void FreeBuffer(nl* h)
        {
            FreeMemory((void*) *((int*) h));
        }

        internal static unsafe void FreeBuffer(np* h)
        {
            FreeMemory((void*) *((int*) h));
        }

        /// <summary>
        /// Destroys every element from begin (+12) to end (+16) through the allocator at +8, then
        /// frees the storage. It zeroes begin, end and capacity afterwards, so the vector reads as
        /// empty and a second Tidy does nothing.
        /// </summary>
        internal static unsafe void Tidy(DecRefPicMarkingVector* h)
        {
            var hHandle = (uint) (*((int*) ((byte*) h + 12)));
            if (hHandle != 0)
            {
                md md;
                md md2;
                md2 = md = new md();
                DestroyRange(hHandle, *((int*) ((byte*) h + 0x10)), (nm*) ((byte*) h + 8), md2);
                FreeMemory((void*) *((int*) ((byte*) h + 12)));
            }
            *((int*) ((byte*) h + 12)) = 0;
            *((int*) ((byte*) h + 0x10)) = 0;
            *((int*) ((byte*) h + 20)) = 0;
        }

        /// <summary>
        /// Ignores the container and the count w; the block goes to FreeMemory whatever its size.
        /// </summary>
        internal static unsafe void Deallocate(ms* h, jl** n, uint w)
        {
            FreeMemory(n);
        }

        /// <summary>
        /// Fills the iterator n: its first int is cleared and then receives the container's first
        /// int, and its second int holds the begin pointer. A begin above end (compared unsigned)
        /// goes to ThrowOutOfRange before anything else is written.
        /// </summary>
        internal static unsafe nq* GetBegin(mj* h, nq* n)
        {
            var lw = *((int*) ((byte*) h + 12));
            *((int*) n) = 0;
            if (!(((uint) lw) <= (uint) *((int*) ((byte*) h + 0x10))))
            {
                ThrowOutOfRange();
            }
            *((int*) n) = *((int*) h);
            *((int*) ((byte*) n + 4)) = lw;
            return n;
        }

        /// <summary>
        /// Mirror of GetBegin: it checks the same ordering but stores the end pointer as the
        /// position.
        /// </summary>
        internal static unsafe nq* GetEnd(mj* h, nq* n)
        {
            var lw = *((int*) ((byte*) h + 0x10));
            *((int*) n) = 0;
            if (!(((uint) *((int*) ((byte*) h + 12))) <= (uint) lw))
            {
                ThrowOutOfRange();
            }
            *((int*) n) = *((int*) h);
            *((int*) ((byte*) n + 4)) = lw;
            return n;
        }

        internal static unsafe void Deallocate(mw* h, lw* n, uint w)
        {
            FreeMemory(n);
        }

        /// <summary>
        /// Same iterator construction as the mj overload, for the 10-byte element container.
        /// </summary>
        internal static unsafe nr* GetBegin(mk* h, nr* n)
        {
            var lz = *((int*) ((byte*) h + 12));
            *((int*) n) = 0;
            if (!(((uint) lz) <= (uint) *((int*) ((byte*) h + 0x10))))
            {
                ThrowOutOfRange();
            }
            *((int*) n) = *((int*) h);
            *((int*) ((byte*) n + 4)) = lz;
            return n;
        }

        /// <summary>
        /// End iterator for the 10-byte element container, with the same begin &lt;= end check.
        /// </summary>
        internal static unsafe nr* GetEnd(mk* h, nr* n)
        {
            var lz = *((int*) ((byte*) h + 0x10));
            *((int*) n) = 0;
            if (!(((uint) *((int*) ((byte*) h + 12))) <= (uint) lz))
            {
                ThrowOutOfRange();
            }
            *((int*) n) = *((int*) h);
            *((int*) ((byte*) n + 4)) = lz;
            return n;
        }

        internal static unsafe void Deallocate(na* h, lz* n, uint w)
        {
            FreeMemory(n);
        }

        internal static unsafe void Deallocate(ne* h, mm* n, uint w)
        {
            FreeMemory(n);
        }

        internal static unsafe void Deallocate(ni* h, mo* n, uint w)
        {
            FreeMemory(n);
        }

        /// <summary>
        /// Destroys the elements from n up to w through the allocator at +8. Unlike Tidy, it frees
        /// no memory and does not touch the vector's pointers.
        /// </summary>
        internal static unsafe void DestroyRange(DecRefPicMarkingVector* h, DecRefPicMarking* n, DecRefPicMarking* w)
        {
            md md;
            md md2;
            md2 = md = new md();
            DestroyRange(n, w, (nm*) ((byte*) h + 8), md2);
        }

        internal static unsafe void Deallocate(nm* h, DecRefPicMarking* n, uint w)
        {
            FreeMemory(n);
        }

        /// <summary>
        /// Writes the pointer value at x into w consecutive 4-byte slots starting at n and returns
        /// the address just past the last one. For example, w = 3 fills three slots and returns n
        /// plus 12 bytes; w = 0 writes nothing and returns n.
        /// </summary>
        internal static unsafe jl** Fill(mi* h, jl** n, uint w, jl** x)
        {
            jl** ptrPtr;
            var num = w;
            ptrPtr = n;
            if (0 < w)
            {
                do
                {
                    *((int*) ptrPtr) = *((int*) x);
                    num--;
                    ptrPtr = (jl**) ((byte*) ptrPtr + 4);
                }
                while (num > 0);
            }
            return (jl**) ((byte*) n + (int) (w * 4));
        }

        /// <summary>
        /// The source range is [n, w) and the destination starts at x. The entry count is the byte
        /// span shifted right by 2, and the return value is x plus the copied bytes; for example, a
        /// 12-byte span moves 3 entries and returns x + 12.
        /// </summary>
        internal static unsafe jl** Copy(mi* h, jl** n, jl** w, jl** x)
        {
            var ptr = (uint) (int) (((byte*) w - (byte*) n) >> 2);
            var num = (int) ptr * 4;
            var num2 = (byte*) x + num;
            if (ptr > 0)
            {
                MoveMemory((void*) x, (uint) num, (void*) n, (uint) num);
            }
            return (jl**) num2;
        }

        /// <summary>
        /// Moves [h, n) so that it ends exactly at w and returns the new start w minus the byte
        /// size. For example, 2 entries ending at w land at w - 8.
        /// </summary>
        internal static unsafe jl** CopyBackward(jl** h, jl** n, jl** w)
        {
            var ptr = (int) (((byte*) n - (byte*) h) >> 2);
            var num = ptr * 4;
            var ptr2 = (jl**) ((byte*) w - num);
            if (ptr > 0)
            {
                MoveMemory((void*) ptr2, (uint) num, (void*) h, (uint) num);
            }
            return ptr2;
        }

        internal static unsafe void FreeBuffer(nu* h)
        {
            FreeMemory((void*) *((int*) h));
        }

        /// <summary>
        /// Unlike the DecRefPicMarkingVector Tidy, it destroys no elements before freeing the
        /// storage; it then zeroes begin, end and capacity.
        /// </summary>
        internal static unsafe void Tidy(MmcoVector* h)
        {
            var hHandle = (uint) (*((int*) ((byte*) h + 12)));
            if (hHandle != 0)
            {
                FreeMemory((void*) hHandle);
            }
            *((int*) ((byte*) h + 12)) = 0;
            *((int*) ((byte*) h + 0x10)) = 0;
            *((int*) ((byte*) h + 20)) = 0;
        }

        internal static unsafe void Deallocate(MmcoAllocator* h, DecRefPicMarking.Mmco* n, uint w)
        {
            FreeMemory(n);
        }

        /// <summary>
        /// Returns null unless ayf is set and GetInterlaceMode(h, n) reports INTERLACED. Otherwise
        /// it allocates a 0x128-byte tracker and constructs it from w, x and y. A failed allocation
        /// returns null, and if Construct throws, flag stays false so the finally block frees the
        /// memory.
        /// </summary>
        internal static unsafe InterlaceTrackerBase* CreateInterlaceTracker(Guid h, Guid n, int w, int x, long y)
        {
            if (!ayf)
            {
                return null;
            }
            if (iy.INTERLACED == GetInterlaceMode(h, n))
            {
                var ptr = (InterlaceTracker*) AllocateMemory(0x128u);
                var flag = false;
                InterlaceTracker* lmPtr2;
                try
                {
                    if (ptr != null)
                    {
                        lmPtr2 = Construct(ptr, w, x, y);
                        flag = true;
                    }
                    else
                    {
                        lmPtr2 = null;
                        flag = true;
                    }
                }
                finally
                {
                    if (!flag)
                    {
                        FreeMemory(ptr);
                    }
                }
                return (InterlaceTrackerBase*) lmPtr2;
            }
            return null;
        }

        /// <summary>
        /// A picture whose byte +5 is 1 and byte +6 is 0 only has +5 cleared and keeps its place in
        /// the buffer's count. Any other picture is wiped completely, including its flags, the
        /// 16-bit number at +12, the long at +16 and the remaining ints, and the count at +20 of
        /// the buffer drops by one.
        /// </summary>
        internal static unsafe void ReleasePicture(DecodedPictureBuffer* h, DecodedPicture* n)
        {
            if ((*((byte*) n + 5) == 1) && (*((byte*) n + 6) == 0))
            {
                *((byte*) n + 5) = 0;
            }
            else
            {
                *((byte*) n + 4) = 0;
                *((byte*) n + 5) = 0;
                *((byte*) n + 6) = 0;
                *((short*) ((byte*) n + 12)) = 0;
                *((long*) ((byte*) n + 0x10)) = 0L;
                *((int*) ((byte*) n + 0x18)) = 0;
                *((int*) ((byte*) n + 0x1c)) = 0;
                *((byte*) n + 7) = 0;
                *((int*) ((byte*) n + 8)) = 0;
                *((int*) ((byte*) h + 20)) = *((int*) ((byte*) h + 20)) - 1;
            }
        }

        /// <summary>
        /// Walks the 16 index bytes from +0x18. Each entry other than 0xff uses its low 7 bits to
        /// select a 32-byte picture in the array whose address is at +0 and releases it; every
        /// entry is then reset to 0xff. Afterwards the reference deque at +0x4c is cleared. For
        /// example, entry 0x83 releases picture 3 at byte offset 0x60.
        /// </summary>
        internal static unsafe void ReleaseAllPictures(DecodedPictureBuffer* h)
        {
            var pPtr = (byte*) h + 0x18;
            uint num = 0x10;
            do
            {
                var num3 = pPtr[0];
                if (num3 != 0xff)
                {
                    ReleasePicture(h, (DecodedPicture*) (((num3 & 0x7f) * 0x20) + *((int*) h)));
                }
                pPtr[0] = 0xff;
                pPtr++;
                num--;
            }
            while (num > 0);
            Clear((ReferencePictureDeque*) ((byte*) h + 0x4c));
        }

        /// <summary>
        /// Scans as many index entries as the int at +4 and returns the picture index whose 16-bit
        /// number at +12 equals n and whose bytes +4 and +5 are both set. The value 0x7f is both
        /// the not-found result and an end marker, so an entry whose low 7 bits are 0x7f, such as a
        /// 0xff slot reset by ReleaseAllPictures, stops the scan early.
        /// </summary>
        internal static unsafe byte FindPicture(DecodedPictureBuffer* h, ushort n)
        {
            var num = 0;
            var num2 = *((int*) ((byte*) h + 4));
            if (0 < num2)
            {
                var h2 = (byte*) h + 0x18;
                do
                {
                    byte num3 = (byte) (h2[num] & 0x7f);
                    if (0x7f == num3)
                    {
                        return 0x7f;
                    }
                    var num4 = (byte*) ((num3 * 0x20) + *((int*) h));
                    if ((*((ushort*) (num4 + 12)) == n) && (num4[5] != 0) && (num4[4] != 0))
                    {
                        return num3;
                    }
                    num++;
                }
                while (num < num2);
            }
            return 0x7f;
        }

        /// <summary>
        /// Returns the element count kept at +0x1c, which PopFront decrements.
        /// </summary>
        internal static unsafe uint GetSize(ReferencePictureDeque* h)
        {
            return *((uint*) ((byte*) h + 0x1c));
        }

        /// <summary>
        /// Advances the head index at +0x18, wrapping it to 0 when it reaches the capacity at
        /// +0x14, then decrements the size at +0x1c. Popping the last element also resets the head
        /// to 0, and an empty deque is left untouched. For example, capacity 4, head 3 and size 2
        /// become head 0 and size 1.
        /// </summary>
        internal static unsafe void PopFront(ReferencePictureDeque* h)
        {
            var hHandle = *((uint*) ((byte*) h + 0x1c));
            if (hHandle != 0)
            {
                *((int*) ((byte*) h + 0x18)) = *((int*) ((byte*) h + 0x18)) + 1;
                var num2 = (uint) *((int*) ((byte*) h + 0x18));
                var num3 = (uint) *((int*) ((byte*) h + 0x14));
                if (num3 <= num2)
                {
                    *((int*) ((byte*) h + 0x18)) = 0;
                }
                var num5 = hHandle - 1;
                *((int*) ((byte*) h + 0x1c)) = (int) num5;
                if (num5 == 0)
                {
                    *((int*) ((byte*) h + 0x18)) = 0;
                }
            }
        }

        internal static unsafe void FreeBuffer(pq* h)
        {
            FreeMemory((void*) *((int*) h));
        }

        internal static unsafe void FreeBuffer(pu* h)
        {
            FreeMemory((void*) *((int*) h));
        }

        internal static unsafe void FreeBuffer(pv* h)
        {
            FreeMemory((void*) *((int*) h));
        }

        /// <summary>
        /// Writes the int at x into w ints starting at n and returns n plus w ints; w = 0 returns n
        /// unchanged.
        /// </summary>
        internal static unsafe int* Fill(IntVector* h, int* n, uint w, int* x)
        {
            int* numPtr;
            var num = w;
            numPtr = n;
            if (0 < w)
            {
                do
                {
                    numPtr[0] = x[0];
                    num--;
                    numPtr++;
                }
                while (num > 0);
            }
            return (int*) ((byte*) n + (int) (w * 4));
        }

        /// <summary>
        /// Frees the storage without destroying elements, then zeroes begin, end and capacity so
        /// the vector is empty.
        /// </summary>
        internal static unsafe void Tidy(ReferencePictureVector* h)
        {
            var hHandle = (uint) (*((int*) ((byte*) h + 12)));
            if (hHandle != 0)
            {
                FreeMemory((void*) hHandle);
            }
            *((int*) ((byte*) h + 12)) = 0;
            *((int*) ((byte*) h + 0x10)) = 0;
            *((int*) ((byte*) h + 20)) = 0;
        }

        internal static unsafe void Deallocate(ReferencePictureAllocator* h, ReferencePicture* n, uint w)
        {
            FreeMemory(n);
        }

        internal static unsafe void Deallocate(IntAllocator* h, int* n, uint w)
        {
            FreeMemory(n);
        }

        /// <summary>
        /// The parameter order differs from the other Copy overloads: here the source range is [h,
        /// n) and the destination is w, while x is not read.
        /// </summary>
        internal static unsafe ReferencePicture** Copy(ReferencePicture** h, ReferencePicture** n, ReferencePicture** w, px* x)
        {
            var ptr = (uint) (int) (((byte*) n - (byte*) h) >> 2);
            var num = (int) ptr * 4;
            var num2 = (byte*) w + num;
            if (ptr > 0)
            {
                MoveMemory((void*) w, (uint) num, (void*) h, (uint) num);
            }
            return (ReferencePicture**) num2;
        }

        /// <summary>
        /// Int version of the mi Copy: the source is [n, w) and the result is x plus the copied
        /// byte count.
        /// </summary>
        internal static unsafe int* Copy(IntVector* h, int* n, int* w, int* x)
        {
            var ptr = (uint) (int) (((byte*) w - (byte*) n) >> 2);
            var num = (int) ptr * 4;
            var num2 = (byte*) x + num;
            if (ptr > 0)
            {
                MoveMemory((void*) x, (uint) num, (void*) n, (uint) num);
            }
            return (int*) num2;
        }

        /// <summary>
        /// Int version of CopyBackward: the range [h, n) is placed to end at w, and the new start
        /// is returned.
        /// </summary>
        internal static unsafe int* CopyBackward(int* h, int* n, int* w)
        {
            var ptr = (int) (((byte*) n - (byte*) h) >> 2);
            var num = ptr * 4;
            var ptr2 = (int*) ((byte*) w - num);
            if (ptr > 0)
            {
                MoveMemory((void*) ptr2, (uint) num, (void*) h, (uint) num);
            }
            return ptr2;
        }

        /// <summary>
        /// Builds a begin iterator for the reference picture vector in the same way as the mj
        /// overload, including the begin &lt;= end check.
        /// </summary>
        internal static unsafe py* GetBegin(ReferencePictureVector* h, py* n)
        {
            var pj = *((int*) ((byte*) h + 12));
            *((int*) n) = 0;
            if (!(((uint) pj) <= (uint) *((int*) ((byte*) h + 0x10))))
            {
                ThrowOutOfRange();
            }
            *((int*) n) = *((int*) h);
            *((int*) ((byte*) n + 4)) = pj;
            return n;
        }

        /// <summary>
        /// Resets begin, end and capacity, then allocates n 16-byte elements; n above 0xfffffff
        /// would overflow the byte size and goes to ThrowLengthError(). The end starts equal to begin, so the
        /// container is empty with capacity n.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool Allocate(ReferencePictureVector* h, uint n)
        {
            *((int*) ((byte*) h + 12)) = 0;
            *((int*) ((byte*) h + 0x10)) = 0;
            *((int*) ((byte*) h + 20)) = 0;
            // Zero elements returns false with all three pointers already zeroed, so the vector
            // stays empty and consistent.
            if (n == 0)
            {
                return false;
            }
            if (0xfffffff < n)
            {
                ThrowLengthError();
            }
            // Capacity is begin plus n * 16 bytes; for example, n = 4 gives begin + 64.
            var ptr = (ReferencePicture*) Allocate((ReferencePictureAllocator*) ((byte*) h + 8), n);
            *((int*) ((byte*) h + 12)) = (int) ptr;
            *((int*) ((byte*) h + 0x10)) = (int) ptr;
            *((int*) ((byte*) h + 20)) = (int) ((byte*) ptr + ((int) n * 0x10));
            return true;
        }

        /// <summary>
        /// Forwards to the five-argument Insert together with a freshly created me value.
        /// </summary>
        internal static unsafe void Insert(ReferencePictureVector* h, pg n, pa w, pa x)
        {
            me me;
            me me2;
            me2 = me = new me();
            Insert(h, n, w, x, me2);
        }

        /// <summary>
        /// Compares only the position ints at +4; the first int of each iterator plays no part.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool IteratorsNotEqual(pz* h, pz* n)
        {
            return (((*((int*) ((byte*) h + 4)) == *((int*) ((byte*) n + 4))) ? 1 : 0) == 0);
        }

        /// <summary>
        /// Adds 1 to the position at +4 in place and returns the same iterator.
        /// </summary>
        internal static unsafe pz* Increment(pz* h)
        {
            var num = *((int*) ((byte*) h + 4)) + 1;
            *((int*) ((byte*) h + 4)) = num;
            return h;
        }

        /// <summary>
        /// Forwards with the allocator embedded at +8 of the vector.
        /// </summary>
        internal static unsafe ReferencePicture* UninitializedCopy(ReferencePictureVector* h, pa n, pa w, ReferencePicture* x)
        {
            return UninitializedCopy(n, w, x, (ReferencePictureAllocator*) ((byte*) h + 8));
        }

        /// <summary>
        /// For each 8-byte operation between +12 and +16 whose kind is 1, releases one short-term
        /// picture from the buffer n. The current number is the value at +0x18 for structure 3 and
        /// 2 * value + 1 otherwise. The target is the current number minus the operation's second
        /// int minus 1. For example, structure 3, value 10 and difference 2 give 7; a field with
        /// value 10 gives 21 - 2 - 1 = 18.
        /// </summary>
        internal static unsafe void ApplyRefPicMarking(DecRefPicMarking* h, DecodedPictureBuffer* n)
        {
            int num;
            int* mqPtr;
            DecRefPicMarking.Mmco* mrPtr;
            int num2, num3;
            if (3 == *((int*) ((byte*) h + 0x20)))
            {
                mqPtr = (int*) ((byte*) h + 0x18);
                num3 = *mqPtr;
            }
            else
            {
                mqPtr = (int*) ((byte*) h + 0x18);
                num3 = ((*mqPtr * 2) + 1);
            }
            num = 0;
            num2 = (*((int*) ((byte*) h + 0x10)) - *((int*) ((byte*) h + 12))) >> 3;
            if (0 < num2)
            {
                do
                {
                    if (((uint) num) >= ((uint) ((*((int*) ((byte*) h + 0x10)) - *((int*) ((byte*) h + 12))) >> 3)))
                    {
                        ThrowOutOfRange();
                    }
                    mrPtr = (DecRefPicMarking.Mmco*) ((num * 8) + *((int*) ((byte*) h + 12)));
                    if (*((int*) mrPtr) == 1)
                    {
                        ReleaseShortTermPicture(n, (num3 - *((int*) ((byte*) mrPtr + 4))) - 1, *mqPtr, *((int*) ((byte*) h + 0x1c)), (PictureStructure) (*((int*) ((byte*) h + 0x20))));
                    }
                    num++;
                }
                while (num < num2);
            }
        }

        /// <summary>
        /// Uses the same scheme as the ReferencePictureVector Allocate with 8-byte elements, so the
        /// limit is 0x1fffffff: any larger n would make n * 8 overflow 32 bits.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool Allocate(MmcoVector* h, uint n)
        {
            *((int*) ((byte*) h + 12)) = 0;
            *((int*) ((byte*) h + 0x10)) = 0;
            *((int*) ((byte*) h + 20)) = 0;
            if (n == 0)
            {
                return false;
            }
            if (0x1fffffff < n)
            {
                ThrowLengthError();
            }
            var ptr = (DecRefPicMarking.Mmco*) Allocate((MmcoAllocator*) ((byte*) h + 8), n);
            *((int*) ((byte*) h + 12)) = (int) ptr;
            *((int*) ((byte*) h + 0x10)) = (int) ptr;
            *((int*) ((byte*) h + 20)) = (int) ((byte*) ptr + ((int) n * 8));
            return true;
        }

        /// <summary>
        /// True once the bit position at +12 reaches the byte length at +8 times 8; for example, a
        /// 5-byte buffer is used up at bit 40.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool IsExhausted(BitReader* h)
        {
            int num;
            if (*((int*) ((byte*) h + 12)) < (*((int*) ((byte*) h + 8)) << 3))
            {
                num = 0;
            }
            else
            {
                num = 1;
            }
            return (num != 0);
        }

        /// <summary>
        /// Returns the raw unsigned code from ReadExpGolombCode with no mapping.
        /// </summary>
        internal static unsafe uint ReadUnsignedExpGolomb(RbspReader* h)
        {
            return ReadExpGolombCode(h);
        }

        /// <summary>
        /// Maps the unsigned code k to a signed value as H.264 se(v) does: odd k gives (k + 1) / 2
        /// and even k gives its negative. For example, 1 gives 1, 2 gives -1, 3 gives 2, 4 gives -2
        /// and 0 gives 0.
        /// </summary>
        internal static unsafe int ReadSignedExpGolomb(RbspReader* h)
        {
            int num2;
            uint num3 = ReadExpGolombCode(h);
            num2 = (int) (((uint) ((int) num3 + 1)) >> 1);
            if ((num3 & 1) == 0)
            {
                num2 = -num2;
            }
            return num2;
        }

        /// <summary>
        /// Locates the RBSP stop bit by stepping back over trailing zero bytes from the buffer end
        /// (start at +4, length at +8), then counting the zero bits below the lowest set bit of the
        /// last non-zero byte. The data is over once the bit position at +12 reaches that stop bit.
        /// For example, a last non-zero byte 0x80 at offset 9 gives 7 zero bits and a stop bit at
        /// 72 - 7 + 7 = 72.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool NoMoreRbspData(RbspReader* h)
        {
            byte* numPtr;
            int num, num2;
            byte num3;
            int num4;
            var num5 = *((int*) ((byte*) h + 8));
            num4 = *((int*) ((byte*) h + 12));
            if (num4 >= (num5 << 3))
            {
                return true;
            }
            num2 = *((int*) ((byte*) h + 4));
            numPtr = (byte*) (num5 + num2 - 1);
            while ((((uint) num2) <= ((uint) numPtr)) && (numPtr[0] == 0))
            {
                numPtr--;
            }
            // An all-zero buffer has no stop bit; this is asserted against and reported as no more
            // data.
            if (((uint) num2) > ((uint) numPtr))
            {
                Debug.DebugAssert(false);
                return true;
            }
            num = 0;
            num3 = numPtr[0];
            if (0 == (num3 & 1))
            {
                do
                {
                    num++;
                }
                while (0 == ((num3 >> num) & 1));
            }
            return ((((((int) numPtr - num2)) << 3) - num) + 7) <= num4;
        }

        /// <summary>
        /// Byte-by-byte search that returns the first position in [h, n) where the bytes [w, x)
        /// match, or n if there is none. num3 is the distance from pattern to haystack, so numPtr +
        /// num3 walks the haystack in step with the pattern. An empty pattern matches at h at once,
        /// a pattern longer than the haystack returns n, and y and z are not read.
        /// </summary>
        internal static unsafe byte* Search(byte* h, byte* n, byte* w, byte* x, int* y, int* z)
        {
            byte* numPtr;
            var num = (int) (n - h);
            var num2 = (int) (x - w);
            if (num2 <= num)
            {
                var num3 = h - w;
                do
                {
                    numPtr = w;
                    while (true)
                    {
                        if (numPtr == x)
                        {
                            return h;
                        }
                        if (*(numPtr + num3) != numPtr[0])
                        {
                            break;
                        }
                        numPtr++;
                    }
                    h++;
                    num3++;
                    num--;
                }
                while (num2 <= num);
            }
            return n;
        }

        /// <summary>
        /// Returns the bit position at +12, the same field that IsExhausted and NoMoreRbspData
        /// compare against.
        /// </summary>
        internal static unsafe int GetBitPosition(BitReader* h)
        {
            return *((int*) ((byte*) h + 12));
        }

        /// <summary>
        /// A 16-bit frame number at +0 that is above n is wrapped by subtracting w. With structure
        /// 3 that is the result. Otherwise the result is doubled, plus 1 when the byte at +3 equals
        /// x. For example, frame number 14 with n = 10 and w = 16 gives -2, and a matching field
        /// gives -3.
        /// </summary>
        internal static unsafe int GetPicNum(ReferencePicture* h, int n, int w, PictureStructure x)
        {
            int num;
            int num2 = *((ushort*) h);
            if ((num2 > n))
            {
                num = num2 - w;
            }
            else
            {
                num = num2;
            }
            if ((((PictureStructure) 3) == x))
            {
                return num;
            }
            var num3 = (*((byte*) h + 3) == (int) x) ? 1 : 0;
            return ((num * 2) + num3);
        }

        /// <summary>
        /// Applies the GetPicNum rule to both pictures, using the number at +0, the wrap amount at
        /// +4 and the structure at +8 of the order. It returns true when n's number is strictly
        /// larger than w's.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool Compare(PicNumOrder* h, ReferencePicture* n, ReferencePicture* w)
        {
            PictureStructure rt;
            int num2;
            var num3 = *((int*) ((byte*) h + 8));
            rt = (PictureStructure) num3;
            num2 = *((ushort*) n);
            var lhs = *((int*) h);
            int lhs2 = num2 > lhs
                ? num2 - *((int*) ((byte*) h + 4))
                : num2;
            int num7 = ((PictureStructure) 3) == rt
                ? lhs2
                : ((lhs2 * 2) + ((*((byte*) n + 3) == (int) rt) ? 1 : 0));
            var num4 = (PictureStructure) num3;
            int num5 = *((ushort*) w);
            int num6 = num5 > lhs
                ? num5 - *((int*) ((byte*) h + 4))
                : num5;
            int num8 = ((((PictureStructure) 3) == num4))
                ? num6
                : ((num6 * 2) + ((*((byte*) w + 3) == (int) num4) ? 1 : 0));
            return ((num7 > num8));
        }

        /// <summary>
        /// Applies the same wrap rule without field doubling and returns true when n's wrapped
        /// frame number is strictly greater than w's.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool Compare(FrameNumWrapOrder* h, ReferencePicture* n, ReferencePicture* w)
        {
            int num2;
            int num = *((ushort*) n);
            var lhs = *((int*) h);
            int lhs2 = num > lhs
                ? num - *((int*) ((byte*) h + 4))
                : num;
            num2 = *((ushort*) w);
            int num4 = num2 > lhs
                ? num2 - *((int*) ((byte*) h + 4))
                : num2;
            return ((lhs2 > num4));
        }

        /// <summary>
        /// Derives the number from the byte at +2, unchanged for structure 3. Otherwise it is
        /// doubled, plus 1 when the byte at +3 matches n. For example, 5 gives 11 for a matching
        /// field and 10 otherwise.
        /// </summary>
        internal static unsafe int GetLongTermPicNum(ReferencePicture* h, PictureStructure n)
        {
            if ((((PictureStructure) 3) == n))
            {
                return *((byte*) h + 2);
            }
            var num = (*((byte*) h + 3) == (int) n) ? 1 : 0;
            return ((*((byte*) h + 2) * 2) + num);
        }
    }
