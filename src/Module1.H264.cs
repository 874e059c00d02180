/*
 * Provides H.264 decoding helpers over raw 32-bit memory layouts, where each pointer is kept in an
 * int field and each structure is reached by byte offset. The reference-picture orderings, median
 * selection and range-checked iterators over vectors and a deque support the sorting and walking
 * of reference lists. NextNalUnit splits a buffer into NAL units, either at 00 00 01 start codes
 * or through big-endian length prefixes. ParseVuiParameters fills the sequence parameter set
 * blocks that GetDpbSize and GetCropRectangle later read. ComputePicOrderCnt keeps the state that
 * GetFieldOrderCnts exposes.
 */
using System;
using System.Runtime.InteropServices;

unsafe internal partial class Module1 {
    /// <summary>
    /// Orders two reference pictures by a key built from the byte at offset 2, using the int at
    /// offset 0 of h as the picture structure. For structure 3 the key is that byte alone.
    /// Otherwise the key is byte*2, plus 1 when the picture's byte 3 equals the structure: a byte
    /// of 4 gives 9 on a match and 8 otherwise.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool Compare(LongTermPicNumOrder* h, ReferencePicture* n, ReferencePicture* w) {
      int x;
      int y = *(int*)h;
      int @as, by;
      PictureStructure @do;
      PictureStructure @if = (PictureStructure)y;
      uint @in;
      // Both keys are built from the same structure value y, so n and w are always compared on the
      // same scale.
      if ((PictureStructure)3 == @if) {
        @in = *(byte*)((nint)n + 2);
      } else {
        by = *(byte*)((nint)n + 3) == (int)@if ? 1 : 0;
        @in = *(byte*)((nint)n + 2) * 2u + (uint)by;
      }
      @do = (PictureStructure)y;
      if ((PictureStructure)3 == @do) {
        x = *(byte*)((nint)w + 2);
      } else {
        @as = *(byte*)((nint)w + 3) == (int)@do ? 1 : 0;
        x = *(byte*)((nint)w + 2) * 2 + @as;
      }
      // The comparison is strict, so equal keys give false both ways, as a sort ordering needs.
      return (byte)((int)@in < x ? 1 : 0) != 0;
    }
    /// <summary>
    /// Compares only the unsigned byte at offset 2, without the parity adjustment that Compare
    /// applies.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsLongTermFrameIdxLess(ReferencePicture* h, ReferencePicture* n) {
      return (byte)((uint)(*(byte*)((nint)h + 2)) < (uint)(*(byte*)((nint)n + 2)) ? 1 : 0) != 0;
    }
    /// <summary>
    /// Byte 3 selects the value to return: 1 gives the int at offset 8, 2 gives the int at offset
    /// 12, and 3 gives the smaller of the two.
    /// </summary>
    internal static unsafe int GetPicOrderCnt(ReferencePicture* h) {
      int n = *(byte*)((nint)h + 3);
      switch (n) {
        case 1: {
          return *(int*)((nint)h + 8);
        }
        case 2: {
          return *(int*)((nint)h + 12);
        }
        case 3: {
          int* w;
          int* x = (int*)((nint)h + 12);
          w = (int*)((nint)h + 8);
          int* y;
          // On a tie, *x < *w is false, so the int at offset 8 is returned; the value is the same
          // either way.
          if (*x < *w) {
            y = x;
          } else {
            y = w;
          }
          return *y;
        }
      }
      // Any other selector asserts in debug builds and returns 0.
      melvimex.Debug.Assert(false);
      return 0;
    }
    /// <summary>
    /// Two entries match when their first two bytes are equal as one ushort and their selector
    /// bytes at offset 3 are equal; the other fields are not compared.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSamePicture(ReferencePicture* h, ReferencePicture* n) {
      int w;
      if (*(ushort*)h == *(ushort*)n && *(byte*)((nint)h + 3) == *(byte*)((nint)n + 3)) {
        w = 1;
      } else {
        w = 0;
      }
      return (byte)w != 0;
    }
    /// <summary>
    /// Iterators here are two ints: the container's first int, then an element address. The vector
    /// keeps its begin address at offset 12 and its end at 16. The iterator is zeroed first, so its
    /// first int stays 0 when the range check throws.
    /// </summary>
    internal static unsafe py* GetEnd(ReferencePictureVector* h, py* n) {
      ReferencePicture* w = (ReferencePicture*)(*(int*)((nint)h + 16));
      *(int*)n = 0;
      if (!((uint)(*(int*)((nint)h + 12)) <= (nuint)(nint)w)) {
        ThrowOutOfRange();
      }
      *(int*)n = *(int*)h;
      *(int*)((nint)n + 4) = (int)w;
      return n;
    }
    /// <summary>
    /// Elements are 16 bytes wide, so the count is (end - begin) &gt;&gt; 4. With begin 1000 and
    /// end 1064 the count is 4: index 3 returns 1048, and index 4 throws.
    /// </summary>
    internal static unsafe ReferencePicture* ElementAt(ReferencePictureVector* h, uint n) {
      if (n >= (uint)(*(int*)((nint)h + 16) - *(int*)((nint)h + 12) >> 4)) {
        ThrowOutOfRange();
      }
      return (ReferencePicture*)((int)((n * 16u)) + *(int*)((nint)h + 12));
    }
    /// <summary>
    /// The deque keeps a start offset at 24 and an element count at 28. The iterator stores the
    /// start offset, not an address.
    /// </summary>
    internal static unsafe ReferencePictureDequeIterator* GetBegin(ReferencePictureDeque* h, ReferencePictureDequeIterator* n) {
      uint w;
      uint x = (uint)(*(int*)((nint)h + 24));
      w = x;
      *(int*)n = 0;
      // The test can only fail when start + count wraps past the uint range.
      if (w > (uint)(*(int*)((nint)h + 28) + (int)x)) {
        ThrowOutOfRange();
      }
      *(int*)n = *(int*)h;
      *(int*)((nint)n + 4) = (int)w;
      return n;
    }
    /// <summary>
    /// The end position is start + count, checked for wraparound the same way GetBegin does.
    /// </summary>
    internal static unsafe ReferencePictureDequeIterator* GetEnd(ReferencePictureDeque* h, ReferencePictureDequeIterator* n) {
      uint w;
      uint x = (uint)(*(int*)((nint)h + 24));
      w = (uint)(*(int*)((nint)h + 28)) + x;
      *(int*)n = 0;
      if (x > w) {
        ThrowOutOfRange();
      }
      *(int*)n = *(int*)h;
      *(int*)((nint)n + 4) = (int)w;
      return n;
    }
    /// <summary>
    /// Throws unless the first iterator's container int is nonzero and equal to the second's. Only
    /// after that are the position ints compared, so iterators from different containers are never
    /// compared silently.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IteratorsNotEqual(pg* h, pg* n) {
      uint w = (uint)(*(int*)h);
      int x;
      if (w == 0u) {
        x = 0;
      } else {
        x = 1;
      }
      if ((byte)x == 0 || (byte)((int)w == *(int*)n ? 1 : 0) == 0) {
        ThrowOutOfRange();
      }
      return (byte)((byte)(*(int*)((nint)h + 4) == *(int*)((nint)n + 4) ? 1 : 0) == 0 ? 1 : 0) != 0;
    }
    /// <summary>
    /// Same layout as the reference-picture vector: begin at 12, end at 16. Here each element is a
    /// 36-byte DecRefPicMarking.
    /// </summary>
    internal static unsafe DecRefPicMarkingVectorIterator* GetEnd(DecRefPicMarkingVector* h, DecRefPicMarkingVectorIterator* n) {
      DecRefPicMarking* w = (DecRefPicMarking*)(*(int*)((nint)h + 16));
      *(int*)n = 0;
      if (!((uint)(*(int*)((nint)h + 12)) <= (nuint)(nint)w)) {
        ThrowOutOfRange();
      }
      *(int*)n = *(int*)h;
      *(int*)((nint)n + 4) = (int)w;
      return n;
    }
    /// <summary>
    /// The check is the same begin &lt;= end test that GetEnd makes, written from the begin side.
    /// </summary>
    internal static unsafe DecRefPicMarkingVectorIterator* GetBegin(DecRefPicMarkingVector* h, DecRefPicMarkingVectorIterator* n) {
      DecRefPicMarking* w = (DecRefPicMarking*)(*(int*)((nint)h + 12));
      *(int*)n = 0;
      if (!((nuint)(nint)w <= (uint)(*(int*)((nint)h + 16)))) {
        ThrowOutOfRange();
      }
      *(int*)n = *(int*)h;
      *(int*)((nint)n + 4) = (int)w;
      return n;
    }
    /// <summary>
    /// MMCO elements are 8 bytes wide; the iterator layout matches the other vectors.
    /// </summary>
    internal static unsafe MmcoVectorIterator* GetBegin(MmcoVector* h, MmcoVectorIterator* n) {
      DecRefPicMarking.Mmco* w = (DecRefPicMarking.Mmco*)(*(int*)((nint)h + 12));
      *(int*)n = 0;
      if (!((nuint)(nint)w <= (uint)(*(int*)((nint)h + 16)))) {
        ThrowOutOfRange();
      }
      *(int*)n = *(int*)h;
      *(int*)((nint)n + 4) = (int)w;
      return n;
    }
    internal static unsafe MmcoVectorIterator* GetEnd(MmcoVector* h, MmcoVectorIterator* n) {
      DecRefPicMarking.Mmco* w = (DecRefPicMarking.Mmco*)(*(int*)((nint)h + 16));
      *(int*)n = 0;
      if (!((uint)(*(int*)((nint)h + 12)) <= (nuint)(nint)w)) {
        ThrowOutOfRange();
      }
      *(int*)n = *(int*)h;
      *(int*)((nint)n + 4) = (int)w;
      return n;
    }
    /// <summary>
    /// Copies the elements of n into h and returns h; assigning a vector to itself does nothing.
    /// Which path runs depends on whether the source count fits the destination's size, its
    /// capacity, or neither.
    /// </summary>
    internal static unsafe MmcoVector* Assign(MmcoVector* h, MmcoVector* n) {
      if ((nint)h != (nint)n) {
        int w, x;
        DecRefPicMarking.Mmco* y;
        int @as, by, @do, @if;
        int @in = *(int*)((nint)n + 16);
        @if = *(int*)((nint)n + 12);
        // Gives the source element count: 8-byte elements between begin (12) and end (16).
        x = @in - @if >> 3;
        if (x == 0) {
          Clear(h);
        } else {
          w = *(int*)((nint)h + 12);
          @do = *(int*)((nint)h + 16) - w >> 3;
          // The source fits inside the live elements: copy over them, then move the end to begin +
          // count*8.
          if ((uint)x <= (uint)@do) {
            Copy(@if, (DecRefPicMarking.Mmco*)@in, w);
            *(int*)((nint)h + 16) = ((*(int*)((nint)n + 16) - *(int*)((nint)n + 12) >> 3) * 8) + *(int*)((nint)h + 12);
          } else {
            if (w == 0) {
              by = 0;
            } else {
              by = *(int*)((nint)h + 20) - w >> 3;
            }
            // The source fits the capacity (offset 20): overwrite the first @do live elements,
            // then copy the rest into the tail and take the returned end. Capacity counts as 0
            // when there is no buffer.
            if ((uint)x <= (uint)by) {
              @as = *(int*)((nint)n + 12);
              y = (DecRefPicMarking.Mmco*)((@do * 8) + @as);
              Copy(@as, y, w);
              *(int*)((nint)h + 16) = Copy(h, y, *(int*)((nint)n + 16), *(int*)((nint)h + 16));
            } else {
              // Otherwise the old buffer is freed and a buffer of exactly the source count is
              // allocated before the copy; the end is updated only when Allocate reports success.
              if (w != 0) {
                FreeMemory(w);
              }
              uint @is = (uint)(*(int*)((nint)n + 16) - *(int*)((nint)n + 12) >> 3);
              if (Allocate(h, @is)) {
                *(int*)((nint)h + 16) = Copy(h, *(int*)((nint)n + 12), *(int*)((nint)n + 16), *(int*)((nint)h + 12));
              }
            }
          }
        }
      }
      return h;
    }
    /// <summary>
    /// Forwards to the five-argument overload and adds a local of the tag type as the last
    /// argument.
    /// </summary>
    internal static unsafe void Insert(ReferencePictureVector* h, pg n, ReferencePictureDequeIterator w, ReferencePictureDequeIterator x) {
      me y;
      Insert(h, n, w, x, y);
    }
    /// <summary>
    /// Calls crh on three entries to order them, for a pivot. Pointers move in steps of 16 bytes.
    /// Above 40 elements, the range from h to w is sampled at nine points. Example: 47 elements
    /// gives a step of 6 (96 bytes). The triples are (h, h+6, h+12), (n-6, n, n+6) and (w-12, w-6,
    /// w), then (h+6, n, w-6).
    /// </summary>
    internal static unsafe void Median(ReferencePicture* h, ReferencePicture* n, ReferencePicture* w, FrameNumWrapOrder x) {
      int y;
      ReferencePicture* @as;
      int by;
      uint @do;
      int @if = (int)(((nint)w - (nint)h >> 4));
      if (40 < @if) {
        @do = (uint)((@if + 1) / 8);
        by = (int)(@do * 32);
        y = (int)(@do * 16);
        crh(h, (ReferencePicture*)((nint)h + y), (ReferencePicture*)(by + (nint)h), x);
        crh((ReferencePicture*)((nint)n - y), n, (ReferencePicture*)(y + (nint)n), x);
        @as = (ReferencePicture*)((nint)w - y);
        crh((ReferencePicture*)((nint)w - by), @as, w, x);
        crh((ReferencePicture*)((nint)h + y), n, @as, x);
      } else {
        // For 40 elements or fewer, only h, n and w are passed to crh.
        crh(h, n, w, x);
      }
    }
    /// <summary>
    /// Same sampling as the FrameNumWrapOrder overload; the x argument passed to crh is a
    /// PicNumOrder.
    /// </summary>
    internal static unsafe void Median(ReferencePicture* h, ReferencePicture* n, ReferencePicture* w, PicNumOrder x) {
      int y;
      ReferencePicture* @as;
      int by;
      uint @do;
      int @if = (int)(((nint)w - (nint)h >> 4));
      if (40 < @if) {
        @do = (uint)((@if + 1) / 8);
        by = (int)(@do * 32);
        y = (int)(@do * 16);
        crh(h, (ReferencePicture*)((nint)h + y), (ReferencePicture*)(by + (nint)h), x);
        crh((ReferencePicture*)((nint)n - y), n, (ReferencePicture*)(y + (nint)n), x);
        @as = (ReferencePicture*)((nint)w - y);
        crh((ReferencePicture*)((nint)w - by), @as, w, x);
        crh((ReferencePicture*)((nint)h + y), n, @as, x);
      } else {
        crh(h, n, w, x);
      }
    }
    /// <summary>
    /// Same sampling; the x argument passed to crh is a LongTermPicNumOrder.
    /// </summary>
    internal static unsafe void Median(ReferencePicture* h, ReferencePicture* n, ReferencePicture* w, LongTermPicNumOrder x) {
      int y;
      ReferencePicture* @as;
      int by;
      uint @do;
      int @if = (int)(((nint)w - (nint)h >> 4));
      if (40 < @if) {
        @do = (uint)((@if + 1) / 8);
        by = (int)(@do * 32);
        y = (int)(@do * 16);
        crh(h, (ReferencePicture*)((nint)h + y), (ReferencePicture*)(by + (nint)h), x);
        crh((ReferencePicture*)((nint)n - y), n, (ReferencePicture*)(y + (nint)n), x);
        @as = (ReferencePicture*)((nint)w - y);
        crh((ReferencePicture*)((nint)w - by), @as, w, x);
        crh((ReferencePicture*)((nint)h + y), n, @as, x);
      } else {
        crh(h, n, w, x);
      }
    }
    /// <summary>
    /// Same sampling; the x argument passed to crh is a LongTermFrameIdxOrder.
    /// </summary>
    internal static unsafe void Median(ReferencePicture* h, ReferencePicture* n, ReferencePicture* w, LongTermFrameIdxOrder x) {
      int y;
      ReferencePicture* @as;
      int by;
      uint @do;
      int @if = (int)(((nint)w - (nint)h >> 4));
      if (40 < @if) {
        @do = (uint)((@if + 1) / 8);
        by = (int)(@do * 32);
        y = (int)(@do * 16);
        crh(h, (ReferencePicture*)((nint)h + y), (ReferencePicture*)(by + (nint)h), x);
        crh((ReferencePicture*)((nint)n - y), n, (ReferencePicture*)(y + (nint)n), x);
        @as = (ReferencePicture*)((nint)w - y);
        crh((ReferencePicture*)((nint)w - by), @as, w, x);
        crh((ReferencePicture*)((nint)h + y), n, @as, x);
      } else {
        crh(h, n, w, x);
      }
    }
    /// <summary>
    /// Same sampling; the x argument passed to crh is a PicOrderCntOrder.
    /// </summary>
    internal static unsafe void Median(ReferencePicture* h, ReferencePicture* n, ReferencePicture* w, PicOrderCntOrder x) {
      int y;
      ReferencePicture* @as;
      int by;
      uint @do;
      int @if = (int)(((nint)w - (nint)h >> 4));
      if (40 < @if) {
        @do = (uint)((@if + 1) / 8);
        by = (int)(@do * 32);
        y = (int)(@do * 16);
        crh(h, (ReferencePicture*)((nint)h + y), (ReferencePicture*)(by + (nint)h), x);
        crh((ReferencePicture*)((nint)n - y), n, (ReferencePicture*)(y + (nint)n), x);
        @as = (ReferencePicture*)((nint)w - y);
        crh((ReferencePicture*)((nint)w - by), @as, w, x);
        crh((ReferencePicture*)((nint)h + y), n, @as, x);
      } else {
        crh(h, n, w, x);
      }
    }
    /// <summary>
    /// Copies the 36-byte entries in [h, n) so that they end at w, from the last entry back to the
    /// first, and returns the new first destination. Going backward lets a destination that
    /// overlaps the source from above be filled before its source bytes are overwritten.
    /// </summary>
    internal static unsafe DecRefPicMarking* CopyBackward(DecRefPicMarking* h, DecRefPicMarking* n, DecRefPicMarking* w, me x, md y, RangeCheckedIteratorTag @as) {
      if ((nint)h != (nint)n) {
        do {
          n = (DecRefPicMarking*)((nint)n - 36);
          w = (DecRefPicMarking*)((nint)w - 36);
          // The first 24 bytes of each entry hold the MMCO vector, which needs Assign so that its
          // buffer is handled. The three plain ints after it are copied directly.
          Assign((MmcoVector*)w, (MmcoVector*)n);
          *(int*)((nint)w + 24) = *(int*)((nint)n + 24);
          *(int*)((nint)w + 28) = *(int*)((nint)n + 28);
          *(int*)((nint)w + 32) = *(int*)((nint)n + 32);
        } while ((nint)n != (nint)h);
      }
      return w;
    }
    /// <summary>
    /// Forwards to the general UninitializedCopy and passes the allocator stored at offset 8 of the
    /// vector.
    /// </summary>
    internal static unsafe ReferencePicture* UninitializedCopy(ReferencePictureVector* h, ReferencePictureDequeIterator n, ReferencePictureDequeIterator w, ReferencePicture* x) {
      return UninitializedCopy(n, w, x, (ReferencePictureAllocator*)((nint)h + 8));
    }
    /// <summary>
    /// When the container pointed to from offset 8 of h holds at least one 48-byte element, copies
    /// six fields from its front element into n. With no elements, n is left unchanged.
    /// </summary>
    internal static unsafe void crh(H264Parser.lu* h, oa* n) {
      lw* w;
      mj* x;
      int y = *(int*)((nint)h + 8);
      x = (mj*)y;
      // The byte cast is applied to the whole comparison result, so the branch runs only when the
      // element count is nonzero.
      if ((byte)((*(int*)((nint)x + 16) - *(int*)((nint)x + 12)) / 48 == 0 ? 1 : 0) == 0) {
        w = Front(x);
        *(byte*)((nint)n + 3) = *(byte*)((nint)w + 20);
        *(byte*)((nint)n + 4) = *(byte*)((nint)w + 21);
        *(int*)((nint)n + 8) = *(int*)((nint)w + 24);
        *(int*)((nint)n + 12) = *(int*)((nint)w + 4);
        *(int*)((nint)n + 16) = *(int*)((nint)w + 16);
        *(int*)((nint)n + 24) = *(int*)((nint)w + 8);
      }
    }
    /// <summary>
    /// Same as the other overload, but reads the container pointer from offset 12, uses 2660-byte
    /// elements and takes the fields from different offsets.
    /// </summary>
    internal static unsafe void crh(H264Parser.lv* h, oa* n) {
      mo* w;
      mn* x;
      int y = *(int*)((nint)h + 12);
      x = (mn*)y;
      if ((byte)((*(int*)((nint)x + 16) - *(int*)((nint)x + 12)) / 2660 == 0 ? 1 : 0) == 0) {
        w = Front(x);
        *(byte*)((nint)n + 3) = *(byte*)((nint)w + 17);
        *(byte*)((nint)n + 4) = *(byte*)((nint)w + 18);
        *(int*)((nint)n + 8) = *(int*)((nint)w + 20);
        *(int*)((nint)n + 12) = *(int*)((nint)w + 4);
        *(int*)((nint)n + 16) = *(int*)((nint)w + 12);
        *(int*)((nint)n + 24) = *(int*)((nint)w + 8);
        // Only a set flag at 2624 writes n's byte 1 and int 20. When the flag is clear, whatever n
        // held before remains.
        if (*(byte*)((nint)w + 2624) != 0) {
          *(sbyte*)((nint)n + 1) = 1;
          *(int*)((nint)n + 20) = *(int*)((nint)w + 2628);
        }
      }
    }
    /// <summary>
    /// Advances to the next NAL unit and returns false when there is none. Parser fields used:
    /// 266736 buffer start, 266740 buffer end, 266744 total size, 266748 current unit, 266752 its
    /// length, 266756 next start code, 266760 consumed offset, 266764 mode, 266768 prefix width.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool NextNalUnit(H264Parser* h) {
      H264Parser* n;
      int w;
      uint x;
      int y;
      uint @as;
      int by;
      H264Parser* @do;
      uint @if;
      byte* @in, @is;
      int on;
      uint @or;
      byte* rt;
      // Mode byte 0 selects start-code framing.
      if (*(byte*)((nint)h + 266764) == 0) {
        @do = (H264Parser*)((nint)h + 266756);
        // On the first call both pointers are zero, so the scan begins at the buffer start.
        if (*(int*)((nint)h + 266748) == 0 && *(int*)@do == 0) {
          rt = FindStartCode(h, (byte*)(*(int*)((nint)h + 266736)));
          *(int*)((nint)h + 266748) = (int)rt;
          if (rt == null) {
            return false;
          }
        } else {
          // On later calls the unit found by the previous lookahead becomes current. A zero
          // lookahead means the last unit has already been returned.
          @or = (uint)(*(int*)@do);
          if (@or == 0u) {
            return false;
          }
          *(int*)((nint)h + 266748) = (int)@or;
        }
        x = (uint)(*(int*)((nint)h + 266748));
        // Looks ahead for the following start code; the unit ends where that code begins.
        @is = FindStartCode(h, (byte*)x);
        *(int*)@do = (int)@is;
        // With no further start code, the unit runs to the buffer end.
        if (@is == null) {
          n = (H264Parser*)((nint)h + 266752);
          *(int*)n = *(int*)((nint)h + 266740) - (int)x;
        } else {
          // FindStartCode points past the 3-byte code, so 3 is subtracted. A zero byte before a 00
          // 00 01 therefore stays at the end of the previous unit.
          n = (H264Parser*)((nint)h + 266752);
          *(int*)n = (int)((nint)@is - (int)x - 3);
        }
        // A zero or negative length is stored as 0 and returns false.
        if (*(int*)n <= 0) {
          *(int*)n = 0;
          return false;
        }
        return true;
      }
      // Length-prefix mode: each unit follows a big-endian length of w bytes.
      x = (uint)(*(int*)((nint)h + 266748));
      // On the first call the prefix at the buffer start is read, and the unit begins w bytes in.
      if (x == 0u) {
        on = *(int*)((nint)h + 266736);
        @in = (byte*)on;
        @as = 0u;
        w = *(int*)((nint)h + 266768);
        if (0 < w) {
          @if = (uint)(*(int*)((nint)h + 266768));
          do {
            @as = (@as * 256u) + *@in;
            @in = ((byte*)((nint)@in + 1));
            @if = (uint)((@if - 1u));
          } while (@if > 0u);
        }
        n = (H264Parser*)((nint)h + 266752);
        *(int*)n = (int)@as;
        if ((int)@as <= 0) {
          return false;
        }
        by = *(int*)((nint)h + 266744);
        // Rejects a first unit whose prefix and payload together go past the total size.
        if (w + (int)@as > by) {
          return false;
        }
        *(int*)((nint)h + 266748) = w + on;
      } else {
        // Later calls add the previous prefix and payload to the consumed offset, then read the
        // next prefix straight after the payload. Example with w=4: a first length of 5 puts the
        // unit at start+4. The next call moves the offset to 9, reads the prefix at start+9 and
        // sets the unit to start+13.
        w = *(int*)((nint)h + 266768);
        n = (H264Parser*)((nint)h + 266752);
        y = *(int*)n;
        *(int*)((nint)h + 266760) = *(int*)((nint)h + 266760) + (w + y);
        uint @add;
        uint @and = (uint)(*(int*)((nint)h + 266760));
        by = *(int*)((nint)h + 266744);
        // Needs at least the prefix plus one byte left before it is read.
        if ((uint)((w + (int)@and + 1)) > (uint)by) {
          return false;
        }
        @add = ReadBigEndian(h, (byte*)(y + (int)x), w);
        *(int*)((nint)h + 266748) = w + y + (int)x;
        *(int*)n = (int)@add;
      }
      y = *(int*)n;
      // The last check makes sure the whole unit lies within the total size and that its length is
      // positive.
      if ((uint)((*(int*)((nint)h + 266760) + w + y)) <= (uint)by && y > 0) {
        return true;
      }
      return false;
    }
    /// <summary>
    /// Scans for a three-byte start code 00 00 01, reading four bytes at a time and masking to the
    /// low three; the result points just past the start code. The scan stops four bytes before the
    /// end pointer at offset 266740, so a start code in the last three bytes is never reported.
    /// Returns null when nothing is found or when the start is already past that limit.
    /// </summary>
    internal static unsafe byte* FindStartCode(H264Parser* h, byte* n) {
      byte* w = n;
      uint x = (uint)(*(int*)((nint)h + 266740) - 4);
      if (!((nuint)(nint)n > x)) {
        do {
          // The int is read as little-endian, so its low three bytes are w[0..2], and 0x010000
          // matches w[0]=0, w[1]=0, w[2]=1.
          if ((*(int*)w & 16777215) == 65536) {
            return ((byte*)((nint)w + 3));
          }
          w = ((byte*)((nint)w + 1));
        } while ((nuint)(nint)w <= x);
      }
      return null;
    }
    /// <summary>
    /// Builds an unsigned value from w bytes, most significant first; h is not used. For example,
    /// bytes 00 00 01 2C with w=4 give 300. A count of zero or less gives 0, and more than 4 bytes
    /// keeps only the last four.
    /// </summary>
    internal static unsafe uint ReadBigEndian(H264Parser* h, byte* n, int w) {
      int x;
      uint y;
      byte* @as = n;
      y = 0u;
      if (0 < w) {
        x = w;
        do {
          y = (y * 256u) + *@as;
          @as = ((byte*)((nint)@as + 1));
          x = (x - 1);
        } while ((uint)x > 0u);
      }
      return y;
    }
    /// <summary>
    /// Runs only when the flag at 1668 is set. The bits are read in stream order, and each optional
    /// group is read only when the flag just before it is set. Reordering any read shifts every
    /// later field.
    /// </summary>
    internal static unsafe void ParseVuiParameters(H264Parser* h, SequenceParameterSet* n, RbspReader* w) {
      if (*(byte*)((nint)n + 1668) != 0) {
        byte x, y, @as, by, @do, @if, @in, @is;
        uint on;
        byte @or = (byte)(ReadBit((BitReader*)w) ? 1 : 0);
        *(byte*)((nint)n + 1672) = @or;
        if (@or != 0) {
          on = ReadBits((BitReader*)w, 8);
          *(int*)((nint)n + 1676) = (int)on;
          // An 8-bit value of 255 is followed by two 16-bit values; any other value is not.
          if (255u == on) {
            *(int*)((nint)n + 1680) = (int)ReadBits((BitReader*)w, 16);
            *(int*)((nint)n + 1684) = (int)ReadBits((BitReader*)w, 16);
          }
        }
        @is = (byte)(ReadBit((BitReader*)w) ? 1 : 0);
        *(byte*)((nint)n + 1688) = @is;
        if (@is != 0) {
          *(bool*)((nint)n + 1689) = ReadBit((BitReader*)w);
        }
        @in = (byte)(ReadBit((BitReader*)w) ? 1 : 0);
        *(byte*)((nint)n + 1690) = @in;
        if (@in != 0) {
          *(int*)((nint)n + 1692) = (int)ReadBits((BitReader*)w, 3);
          *(bool*)((nint)n + 1696) = ReadBit((BitReader*)w);
          @if = (byte)(ReadBit((BitReader*)w) ? 1 : 0);
          *(byte*)((nint)n + 1697) = @if;
          if (@if != 0) {
            *(int*)((nint)n + 1700) = (int)ReadBits((BitReader*)w, 8);
            *(int*)((nint)n + 1704) = (int)ReadBits((BitReader*)w, 8);
            *(int*)((nint)n + 1708) = (int)ReadBits((BitReader*)w, 8);
          }
        }
        @do = (byte)(ReadBit((BitReader*)w) ? 1 : 0);
        *(byte*)((nint)n + 1712) = @do;
        if (@do != 0) {
          *(int*)((nint)n + 1716) = (int)ReadExpGolombCode(w);
          *(int*)((nint)n + 1720) = (int)ReadExpGolombCode(w);
        }
        by = (byte)(ReadBit((BitReader*)w) ? 1 : 0);
        *(byte*)((nint)n + 1724) = by;
        if (by != 0) {
          *(int*)((nint)n + 1728) = (int)ReadBits((BitReader*)w, 32);
          *(int*)((nint)n + 1732) = (int)ReadBits((BitReader*)w, 32);
          *(bool*)((nint)n + 1736) = ReadBit((BitReader*)w);
        }
        @as = (byte)(ReadBit((BitReader*)w) ? 1 : 0);
        *(byte*)((nint)n + 1737) = @as;
        if (@as != 0) {
          // The two parameter blocks are parsed into separate areas at 1740 and 2156.
          ParseHrdParameters(h, (qz*)((nint)n + 1740), w);
        }
        y = (byte)(ReadBit((BitReader*)w) ? 1 : 0);
        *(byte*)((nint)n + 2152) = y;
        if (y != 0) {
          ParseHrdParameters(h, (qz*)((nint)n + 2156), w);
        }
        // This bit is present only when at least one of the two blocks was present.
        if (*(byte*)((nint)n + 1737) != 0 || *(byte*)((nint)n + 2152) != 0) {
          *(bool*)((nint)n + 2568) = ReadBit((BitReader*)w);
        }
        *(bool*)((nint)n + 2569) = ReadBit((BitReader*)w);
        x = (byte)(ReadBit((BitReader*)w) ? 1 : 0);
        *(byte*)((nint)n + 2570) = x;
        // Six Exp-Golomb codes follow. The fourth is stored at 2584 and the fifth at 2580, in read
        // order. The sixth, at 2592, is the cap that GetDpbSize applies.
        if (x != 0) {
          *(bool*)((nint)n + 2571) = ReadBit((BitReader*)w);
          *(int*)((nint)n + 2572) = (int)ReadExpGolombCode(w);
          *(int*)((nint)n + 2576) = (int)ReadExpGolombCode(w);
          *(int*)((nint)n + 2584) = (int)ReadExpGolombCode(w);
          *(int*)((nint)n + 2580) = (int)ReadExpGolombCode(w);
          *(int*)((nint)n + 2588) = (int)ReadExpGolombCode(w);
          *(int*)((nint)n + 2592) = (int)ReadExpGolombCode(w);
        }
      }
    }
    /// <summary>
    /// Returns a frame count for the active SPS, capped at 16, and falls back to 16 on any lookup
    /// or range failure. Sets are 2600-byte blocks at the parser base, indexed by the int at
    /// 266776.
    /// </summary>
    internal static unsafe int GetDpbSize(H264Parser* h) {
      byte on;
      if (*(int*)((nint)h + 266776) >= 0) {
        on = 1;
      } else {
        on = 0;
      }
      int n;
      SequenceParameterSet* w;
      int x, y, @as;
      uint by;
      int @do, @if, @in;
      byte @is = on;
      melvimex.Debug.DebugAssert(@is != 0);
      @do = *(int*)((nint)h + 266776);
      if (@do < 0 || @do >= 32) {
        return 16;
      }
      w = (SequenceParameterSet*)((@do * 2600) + (nint)h);
      // Byte 0 of a set marks whether it has been received.
      if (*(byte*)w == 0) {
        melvimex.Debug.Print("cannot calc DPB size, no sps recived.");
        return 16;
      }
      int @or;
      // A zero byte at 1648 doubles the height count.
      if (*(byte*)((nint)w + 1648) == 0) {
        @or = 2;
      } else {
        @or = 1;
      }
      @in = @or;
      // The product is computed in long so that large dimensions cannot wrap before the range
      // check. Example: 22 by 18 units in frame mode give 18*22*1*384 = 152064 bytes.
      long frameBytes = ((long)(*(int*)((nint)w + 1644)) + 1L) * ((long)(*(int*)((nint)w + 1640)) + 1L) * @in * 384L;
      if (frameBytes <= 0L || frameBytes > int.MaxValue) {
        melvimex.Debug.Print("invalid picture size, cannot calc DPB size");
        return 16;
      }
      @if = (int)frameBytes;
      // The key is the int at offset 12 minus 9. Each listed case sets a byte budget n, and any
      // unlisted key returns 16.
      switch (*(int*)((nint)w + 12) - 9) {
        case 0: {
          n = 152064;
          break;
        }
        case 1: {
          n = 152064;
          break;
        }
        case 2: {
          by = (uint)(*(int*)((nint)w + 4));
          // Key 11 picks the smaller budget only when the int at offset 4 is below 100 and not 44,
          // and the byte at 11 equals 1.
          if (by < 100u && by != 44u && *(byte*)((nint)w + 11) == 1) {
            n = 152064;
          } else {
            n = 345600;
          }
          break;
        }
        case 3: {
          n = 912384;
          break;
        }
        case 4: {
          n = 912384;
          break;
        }
        case 11: {
          n = 912384;
          break;
        }
        case 12: {
          n = 1824768;
          break;
        }
        case 13: {
          n = 3110400;
          break;
        }
        case 21: {
          n = 3110400;
          break;
        }
        case 22: {
          n = 6912000;
          break;
        }
        case 23: {
          n = 7864320;
          break;
        }
        case 31: {
          n = 12582912;
          break;
        }
        case 32: {
          n = 12582912;
          break;
        }
        case 33: {
          n = 13369344;
          break;
        }
        case 41: {
          n = 42393600;
          break;
        }
        case 42: {
          n = 70778880;
          break;
        }
        default: {
          melvimex.Debug.Print("undefined level, cannot calc DPB size");
          return 16;
        }
      }
      // Integer division gives whole frames. Continuing the example, case 12 gives 1824768 /
      // 152064 = 12.
      n = n / @if;
      if (n > 16) {
        y = 16;
      } else {
        y = n;
      }
      @as = y;
      // When the VUI group that GetDpbSize checks is present, its value replaces the computed
      // count. A value of 4 returns 4, and 0 is raised to 1. A value above the computed count,
      // such as 20 against 12, returns 16.
      if (*(byte*)((nint)w + 1668) != 0 && *(byte*)((nint)w + 2570) != 0) {
        x = *(int*)((nint)w + 2592);
        if (x > y) {
          melvimex.Debug.Print("vui.max_dec_frame_buffering larger than max DPB size");
          return 16;
        }
        int rt;
        if (1u > (uint)x) {
          rt = 1;
        } else {
          rt = x;
        }
        @as = rt;
      }
      return @as;
    }
    /// <summary>
    /// Fills w with edge coordinates (left 0, top 4, right 8, bottom 12) for the slice-level entry
    /// n. Entries are 712 bytes from offset 83200, and each names an SPS by the int at its offset
    /// 8. Invalid indexes or missing sets leave w unwritten.
    /// </summary>
    internal static unsafe void GetCropRectangle(H264Parser* h, uint n, CropRectangle* w, [MarshalAs(UnmanagedType.U1)] bool x) {
      if (256u > n) {
        SequenceParameterSet* y;
        int @as, by;
        uint @do;
        int @if;
        uint @in;
        lx* @is = (lx*)((nint)h + ((int)((n * 712u)) + 83200));
        if (*(byte*)@is != 0) {
          @in = (uint)(*(int*)((nint)@is + 8));
          if (32u > @in) {
            y = (SequenceParameterSet*)((int)((@in * 2600u)) + (nint)h);
            if (*(byte*)y != 0) {
              *(int*)((nint)w + 4) = 0;
              *(int*)w = 0;
              *(int*)((nint)w + 8) = (*(int*)((nint)y + 1640) + 1) * 16;
              *(int*)((nint)w + 12) = (*(int*)((nint)y + 1644) + 1) * (2 - *(byte*)((nint)y + 1648)) * 16;
              int on, @or;
              @do = 0u;
              // A set byte at 2596 forces the unit type to 0; otherwise the type is read from
              // offset 20.
              if (*(byte*)((nint)y + 2596) == 0) {
                @do = (uint)(*(int*)((nint)y + 20));
              }
              // Type 0 uses a horizontal step of 1 and a vertical step of 2 - byte1648. Otherwise
              // the horizontal step is 2, or 1 for type 3, and the vertical step is doubled for
              // type 1.
              if (0u == @do) {
                by = 1;
                @as = 2 - *(byte*)((nint)y + 1648);
              } else {
                int @add;
                if (3u != @do) {
                  @add = 2;
                } else {
                  @add = 1;
                }
                by = @add;
                int @and;
                if (1u != @do) {
                  @and = 1;
                } else {
                  @and = 2;
                }
                @or = @and;
                @as = (2 - *(byte*)((nint)y + 1648)) * @or;
              }
              *(int*)w = *(int*)((nint)y + 1652) * by;
              *(int*)((nint)w + 8) = *(int*)((nint)w + 8) - (*(int*)((nint)y + 1656) * by);
              *(int*)((nint)w + 4) = *(int*)((nint)y + 1660) * @as;
              *(int*)((nint)w + 12) = *(int*)((nint)w + 12) - (*(int*)((nint)y + 1664) * @as);
              on = *(int*)((nint)w + 12);
              @if = *(int*)((nint)w + 4);
              // A cropped height of exactly 1088 is cut to 1080 below the top edge.
              if (1088 == on - @if) {
                *(int*)((nint)w + 12) = @if + 1080;
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Same begin-range check and iterator layout as the other vectors, applied to ml.
    /// </summary>
    internal static unsafe qv* GetBegin(ml* h, qv* n) {
      mm* w = (mm*)(*(int*)((nint)h + 12));
      *(int*)n = 0;
      if (!((nuint)(nint)w <= (uint)(*(int*)((nint)h + 16)))) {
        ThrowOutOfRange();
      }
      *(int*)n = *(int*)h;
      *(int*)((nint)n + 4) = (int)w;
      return n;
    }
    internal static unsafe qv* GetEnd(ml* h, qv* n) {
      mm* w = (mm*)(*(int*)((nint)h + 16));
      *(int*)n = 0;
      if (!((uint)(*(int*)((nint)h + 12)) <= (nuint)(nint)w)) {
        ThrowOutOfRange();
      }
      *(int*)n = *(int*)h;
      *(int*)((nint)n + 4) = (int)w;
      return n;
    }
    /// <summary>
    /// Same pattern for mn, whose elements are the 2660-byte entries that crh reads.
    /// </summary>
    internal static unsafe qx* GetBegin(mn* h, qx* n) {
      mo* w = (mo*)(*(int*)((nint)h + 12));
      *(int*)n = 0;
      if (!((nuint)(nint)w <= (uint)(*(int*)((nint)h + 16)))) {
        ThrowOutOfRange();
      }
      *(int*)n = *(int*)h;
      *(int*)((nint)n + 4) = (int)w;
      return n;
    }
    internal static unsafe qx* GetEnd(mn* h, qx* n) {
      mo* w = (mo*)(*(int*)((nint)h + 16));
      *(int*)n = 0;
      if (!((uint)(*(int*)((nint)h + 12)) <= (nuint)(nint)w)) {
        ThrowOutOfRange();
      }
      *(int*)n = *(int*)h;
      *(int*)((nint)n + 4) = (int)w;
      return n;
    }
    /// <summary>
    /// Returns the address of the two ints at offsets 16 and 20 that ComputePicOrderCnt writes.
    /// </summary>
    internal static unsafe az* GetFieldOrderCnts(PicOrderCntState* h) {
      return ((az*)((nint)h + 16));
    }
    /// <summary>
    /// State: the previous high part at offset 0 and the previous low value at 4. Flags: byte 0
    /// resets both, byte 1 saves the new pair, byte 2 marks a single field, and byte 3 selects its
    /// second slot. The arguments are the low value w, an added delta x and a width code y.
    /// </summary>
    internal static unsafe void ComputePicOrderCnt(PicOrderCntState* h, PicOrderCntState.PictureFlags* n, int w, int x, uint y) {
      if (*(byte*)n != 0) {
        *(int*)h = 0;
        *(int*)((nint)h + 4) = 0;
      }
      int @as, by;
      // The wrap period is 2^(y+4); y=0 gives 16.
      uint @do = 1u << (int)(y + 4);
      by = *(int*)((nint)h + 4);
      // A jump of at least half a period signals wraparound. Example: with a period of 16, a
      // previous value of 14 and w = 2, 12 >= 8 adds 16 to the high part. Going upward, the jump
      // must be strictly more than half a period.
      if (w < by && by - w >= (int)((@do >> 1))) {
        @as = *(int*)h + (int)@do;
      } else if (w > by && w - by > (int)((@do >> 1))) {
        @as = *(int*)h - (int)@do;
      } else {
        @as = *(int*)h;
      }
      // A frame writes both slots, and the second is offset by x. A field writes only its own slot
      // and zeroes the other.
      if (*(byte*)((nint)n + 2) == 0) {
        int @if = w + @as;
        *(int*)((nint)h + 16) = @if;
        *(int*)((nint)h + 20) = @if + x;
      } else if (*(byte*)((nint)n + 3) != 0) {
        *(int*)((nint)h + 16) = 0;
        *(int*)((nint)h + 20) = @as + w;
      } else {
        *(int*)((nint)h + 16) = @as + w;
        *(int*)((nint)h + 20) = 0;
      }
      // Only when byte 1 is set does the new pair become the base for the next call; otherwise the
      // next call computes from the same previous state.
      if (*(byte*)((nint)n + 1) != 0) {
        *(int*)h = @as;
        *(int*)((nint)h + 4) = w;
      }
    }
}
