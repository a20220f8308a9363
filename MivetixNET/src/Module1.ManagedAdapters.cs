internal partial class Module1 {
    /// <summary>
    /// If the word at offset 4 is nonzero, it is passed to ajiz. Bit 0 of flags then decides
    /// whether the 8-byte block at self is also released through delete. For example, flags = 1
    /// with a zero word skips ajiz and only calls delete. Self is returned whether or not it was
    /// freed, so the caller must not dereference it after a freeing call.
    /// </summary>
    internal static unsafe void* brre(boost.xor* self, uint flags)
    {
        uint num = (uint)(*(int*)((nint)self + 4));
        if (num != 0u)
        {
            ajiz(num);
        }

        // Only bit 0 is tested, so flags = 2 runs the ajiz step but leaves the block allocated.
        if ((flags & 1u) != 0u)
        {
            delete((void*)self, 8u);
        }

        return (void*)self;
    }

    /// <summary>
    /// The first word of the 8-byte object is the node pointer; the second word is the one brre
    /// hands to ajiz.
    /// </summary>
    internal static unsafe Mivetix.Timing.ILoopNode* brrf(boost.xor* self)
    {
        return (Mivetix.Timing.ILoopNode*)(*(int*)self);
    }

    /// <summary>
    /// Placement form: no memory is obtained, and _Where comes back unchanged. Size and tag only
    /// select this overload.
    /// </summary>
    internal static unsafe void* @new(uint size, void* _Where, af.__clr_placement_new_t tag)
    {
        return _Where;
    }

    /// <summary>
    /// Same release step as brri but never frees the block itself, for storage whose lifetime is
    /// managed elsewhere.
    /// </summary>
    internal static unsafe void brrh(boost.xoz* self)
    {
        uint num = (uint)(*(int*)((nint)self + 4));
        if (num != 0u)
        {
            ajiz(num);
        }
    }

    /// <summary>
    /// Same two-step teardown as brre, applied to the repeat-node holder: ajiz on a nonzero second
    /// word, then delete only when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* brri(boost.xoz* self, uint flags)
    {
        uint num = (uint)(*(int*)((nint)self + 4));
        if (num != 0u)
        {
            ajiz(num);
        }

        if ((flags & 1u) != 0u)
        {
            delete((void*)self, 8u);
        }

        return (void*)self;
    }

    /// <summary>
    /// Returns the pointer held in the first word; the second word is left untouched.
    /// </summary>
    internal static unsafe Mivetix.Timing.IRepeatNode* brrj(boost.xoz* self)
    {
        return (Mivetix.Timing.IRepeatNode*)(*(int*)self);
    }

    internal static unsafe void* @new(uint size, void* _Where, cu.__clr_placement_new_t tag)
    {
        return _Where;
    }

    /// <summary>
    /// Same teardown pattern as brre and brri, here for the timing-model holder.
    /// </summary>
    internal static unsafe void* brrl(boost.bfw* self, uint flags)
    {
        uint num = (uint)(*(int*)((nint)self + 4));
        if (num != 0u)
        {
            ajiz(num);
        }

        if ((flags & 1u) != 0u)
        {
            delete((void*)self, 8u);
        }

        return (void*)self;
    }

    internal static unsafe Mivetix.Timing.ITimingModel* brrm(boost.bfw* self)
    {
        return (Mivetix.Timing.ITimingModel*)(*(int*)self);
    }

    internal static unsafe void* @new(uint size, void* _Where, bj.__clr_placement_new_t tag)
    {
        return _Where;
    }

    /// <summary>
    /// Each of the four native validity values maps one-to-one onto the managed enum. Any other
    /// value throws InvalidOperationException instead of falling back to a default.
    /// </summary>
    internal static MivetixNET.Timing.NodeValidity brro(Mivetix.Timing.NodeValidity.Type validity)
    {
        switch (validity)
        {
            case Mivetix.Timing.NodeValidity.Type.AlwaysValid:
                return MivetixNET.Timing.NodeValidity.AlwaysValid;
            case Mivetix.Timing.NodeValidity.Type.Valid:
                return MivetixNET.Timing.NodeValidity.Valid;
            case Mivetix.Timing.NodeValidity.Type.SemiValid:
                return MivetixNET.Timing.NodeValidity.SemiValid;
            case Mivetix.Timing.NodeValidity.Type.Invalid:
                return MivetixNET.Timing.NodeValidity.Invalid;
            default:
                throw new System.InvalidOperationException("Unexpected value for variable of type Mivetix::Timing::NodeValidity");
        }
    }

    /// <summary>
    /// Reads the first word of an 8-byte element as the node pointer; brry yields such elements
    /// during iteration.
    /// </summary>
    internal static unsafe Mivetix.Timing.INode* brrp(boost.xaq* self)
    {
        return (Mivetix.Timing.INode*)(*(int*)self);
    }

    /// <summary>
    /// Element count is (end - begin) &gt;&gt; 3, with begin at offset 0 and end at offset 4, so
    /// each element is 8 bytes. For example, begin 0x1000 and end 0x1018 give 24 &gt;&gt; 3 = 3.
    /// </summary>
    internal static unsafe uint brrq(std.xar* self)
    {
        return (uint)((*(int*)((nint)self + 4) - *(int*)self) >> 3);
    }

    internal static unsafe boost.xpo* brrr(
        std.xar* container,
        int unused)
    {
        return null;
    }

    internal static unsafe boost.mpl.xpp* brrs(
        boost.xpo* value,
        boost.mpl.xds* tag)
    {
        return null;
    }

    /// <summary>
    /// Stores the container's own address in the first word of self; t is not dereferenced here.
    /// </summary>
    internal static unsafe boost.foreach_detail_.xpq* brrt(
        boost.foreach_detail_.xpq* self,
        std.xar* t,
        boost.mpl.gy* tag)
    {
        *(int*)self = (int)t;
        return self;
    }

    internal static unsafe boost.mpl.hb* btdk(std.xar* container)
    {
        return null;
    }

    internal static unsafe boost.foreach_detail_.xpr* bqmq(
        std.xar* container,
        boost.mpl.hb* tag)
    {
        return null;
    }

    /// <summary>
    /// Loop test for the 8-byte walk: true when both cursors hold the same address. brrx steps the
    /// cursor, and brry reads the current element only while this returns false.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool brrw(
        boost.foreach_detail_.auto_any_base* cur,
        boost.foreach_detail_.auto_any_base* end,
        boost.foreach_detail_.xpr* tag)
    {
        return (byte)((*(int*)cur == *(int*)end) ? 1 : 0) != 0;
    }

    /// <summary>
    /// Advances by 8 bytes, the same element size that brrq divides by.
    /// </summary>
    internal static unsafe void brrx(
        boost.foreach_detail_.auto_any_base* cur,
        boost.foreach_detail_.xpr* tag)
    {
        *(int*)cur = *(int*)cur + 8;
    }

    /// <summary>
    /// The cursor word itself is the element address; it is only meaningful before the cursor
    /// reaches end.
    /// </summary>
    internal static unsafe boost.xaq* brry(
        boost.foreach_detail_.auto_any_base* cur,
        boost.foreach_detail_.xpr* tag)
    {
        return (boost.xaq*)(*(int*)cur);
    }

    /// <summary>
    /// Copies the pointer stored at *t, not t itself, which differs from brrt.
    /// </summary>
    internal static unsafe boost.foreach_detail_.xpq* brsm(
        boost.foreach_detail_.xpq* self,
        std.xar** t)
    {
        *(int*)self = *(int*)t;
        return self;
    }

    internal static unsafe std.xar* brsn(std.xar* v)
    {
        return v;
    }

    internal static unsafe std.xar** brso(boost.foreach_detail_.auto_any_base* self)
    {
        return (std.xar**)self;
    }

    /// <summary>
    /// Begin cursor: the word at offset 0 of the container. bqnj, brsz and bqns read the same word
    /// and brta and bqnr read the offset-4 end word, so any of these pairs brackets the same range.
    /// </summary>
    internal static unsafe std.xdz* bqni(std.xdz* self, std.xar* r)
    {
        *(int*)self = *(int*)r;
        return self;
    }

    /// <summary>
    /// End cursor: the word at offset 4, one past the last element.
    /// </summary>
    internal static unsafe std.xdz* bqnj(std.xdz* self, std.xar* r)
    {
        *(int*)self = *(int*)((nint)r + 4);
        return self;
    }

    internal static unsafe std.xdz* brsp(boost.foreach_detail_.auto_any_base* self)
    {
        return (std.xdz*)self;
    }

    internal static unsafe std.xar* brsw(boost.detail.xpt* self)
    {
        return (std.xar*)(*(int*)self);
    }

    internal static unsafe boost.detail.xpt* brsx(boost.detail.xpt* self, std.xar* v)
    {
        *(int*)self = (int)v;
        return self;
    }

    internal static unsafe std.xar* brsy(std.xar* v, int unused)
    {
        return v;
    }

    internal static unsafe std.xdz* brsz(std.xdz* self, std.xar* c)
    {
        *(int*)self = *(int*)c;
        return self;
    }

    internal static unsafe std.xdz* brta(std.xdz* self, std.xar* c)
    {
        *(int*)self = *(int*)((nint)c + 4);
        return self;
    }

    /// <summary>
    /// Same end read as bqnj, but with the container first and the result second.
    /// </summary>
    internal static unsafe std.xdz* bqnr(std.xar* self, std.xdz* result)
    {
        *(int*)result = *(int*)((nint)self + 4);
        return result;
    }

    internal static unsafe std.xdz* bqns(std.xar* self, std.xdz* result)
    {
        *(int*)result = *(int*)self;
        return result;
    }

    internal static unsafe std.xav* brtb(std.xav* _Val)
    {
        return _Val;
    }

    internal static unsafe void* @new(
        uint size,
        void* _Where,
        ax.__clr_placement_new_t tag)
    {
        return _Where;
    }

    internal static unsafe void delete(
        void* memory,
        void* where,
        ax.__clr_placement_new_t tag)
    {
    }

    /// <summary>
    /// Pins the delegate with a GCHandle and stores the handle as the adapter's only 32-bit word.
    /// The delegate stays reachable until brtz frees that handle, which brxe and brxj do.
    /// </summary>
    internal static unsafe MivetixNET.InvocationAdapter* brtc(
        MivetixNET.InvocationAdapter* self,
        MivetixNET.IMethodRegistrar.MethodDelegate method)
    {
        global::System.IntPtr intPtr = (global::System.IntPtr)global::System.Runtime.InteropServices.GCHandle.Alloc(method);
        *(int*)self = (int)intPtr.ToPointer();
        return self;
    }

    /// <summary>
    /// Walks the value range from begin (offset 0) to end (offset 4) in 32-byte steps and converts
    /// each element to double. The converted list goes to the delegate whose handle brtc stored.
    /// For example, three elements are read at begin+0, +32 and +64, and the loop stops at +96.
    /// </summary>
    internal static unsafe double brtd(
        MivetixNET.InvocationAdapter* self,
        std.abx* values)
    {
        global::System.Collections.Generic.List<double> arguments = new global::System.Collections.Generic.List<double>();
        int current = *(int*)values;
        int end = *(int*)((nint)values + 4);
        while (current != end)
        {
            // A fresh converter and visitor are built for each element; InitApplyVisitor binds the
            // visitor to the converter that DoubleConverterInit returns.
            Mivetix.Detail.zw converter;
            boost.detail.variant.aci visitor;
            InitApplyVisitor(&visitor, DoubleConverterInit(&converter));
            arguments.Add(ApplyVisitorConst((boost.gx*)current, &visitor));
            // 32 is the element stride, the same step brtv uses on this range type.
            current = current + 32;
        }

        // The adapter's first word must still hold a live handle here, so this must not run after
        // brtz or brxe.
        return brty((xql*)self).Invoke(arguments);
    }

    /// <summary>
    /// Releases only the element's second word through ajiz; the 8-byte slot itself stays
    /// allocated.
    /// </summary>
    internal static unsafe void brtj(boost.xqh* self)
    {
        uint num = (uint)(*(int*)((nint)self + 4));
        if (num != 0u)
        {
            ajiz(num);
        }
    }

    /// <summary>
    /// Same teardown pattern as brre for this holder type: ajiz on a nonzero second word, then an
    /// 8-byte delete when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* brtk(boost.bfm* self, uint flags)
    {
        uint num = (uint)(*(int*)((nint)self + 4));
        if (num != 0u)
        {
            ajiz(num);
        }

        if ((flags & 1u) != 0u)
        {
            delete((void*)self, 8u);
        }

        return (void*)self;
    }

    /// <summary>
    /// The first word of the 8-byte element is the adapter pointer.
    /// </summary>
    internal static unsafe MivetixNET.InvocationAdapter* brtl(boost.xqh* self)
    {
        return (MivetixNET.InvocationAdapter*)(*(int*)self);
    }

    /// <summary>
    /// Append: when last (offset 4) differs from capacity end (offset 8), brto constructs in the
    /// free slot. Otherwise bruw is called with the current last as the insert position to grow the
    /// buffer. brtn repeats this logic exactly.
    /// </summary>
    internal static unsafe void brtm(std.xqi* self, boost.xqh* _Val)
    {
        uint num = (uint)(*(int*)((nint)self + 4));
        if ((int)num != *(int*)((nint)self + 8))
        {
            brto(self, _Val);
        }
        else
        {
            bruw(self, num, _Val);
        }
    }

    /// <summary>
    /// Identical to brtm: constructs in place through brto when spare capacity exists, otherwise
    /// grows through bruw.
    /// </summary>
    internal static unsafe void brtn(std.xqi* self, boost.xqh* value)
    {
        uint num = (uint)(*(int*)((nint)self + 4));
        if ((int)num != *(int*)((nint)self + 8))
        {
            brto(self, value);
        }
        else
        {
            bruw(self, num, value);
        }
    }

    /// <summary>
    /// Delegates all teardown of the vector to bruh.
    /// </summary>
    internal static unsafe void brtp(std.xqi* self)
    {
        bruh(self);
    }

    /// <summary>
    /// Zeroes begin, last and capacity end, giving an empty vector with no buffer; size and
    /// capacity both compute to 0.
    /// </summary>
    internal static unsafe std.xqi* brtq(std.xqi* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return self;
    }

    /// <summary>
    /// Turns the stored word back into a GCHandle and casts its Target to Tool. The handle must
    /// come from brtt and must not yet be freed by brts.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute]
    internal static unsafe MivetixNET.Tool brtr(xqj* self)
    {
        nint intPtr = new global::System.IntPtr(*(int*)self);
        global::System.Runtime.InteropServices.GCHandle gCHandle = (global::System.Runtime.InteropServices.GCHandle)intPtr;
        return (MivetixNET.Tool)gCHandle.Target;
    }

    /// <summary>
    /// Frees the handle and zeroes the word. A later brtr or brts then converts IntPtr.Zero, which
    /// GCHandle rejects with InvalidOperationException, instead of reusing a freed handle.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Security.SecurityCriticalAttribute()]
    internal static unsafe void brts(xqj* self)
    {
        nint intPtr = new global::System.IntPtr(*(int*)self);
        global::System.Runtime.InteropServices.GCHandle gCHandle = (global::System.Runtime.InteropServices.GCHandle)intPtr;
        gCHandle.Free();
        *(int*)self = 0;
    }

    /// <summary>
    /// Pins t with a new GCHandle stored in the first word; each call allocates another handle, so
    /// one brts is needed per brtt.
    /// </summary>
    internal static unsafe xqj* brtt(xqj* self, MivetixNET.Tool t)
    {
        global::System.IntPtr intPtr = (global::System.IntPtr)global::System.Runtime.InteropServices.GCHandle.Alloc(t);
        *(int*)self = (int)intPtr.ToPointer();
        return self;
    }

    /// <summary>
    /// Cursor inequality for the 32-byte value range that brtd walks by hand.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool brtu(std.xqk* self, std.xqk* _Right)
    {
        return *(int*)self != *(int*)_Right;
    }

    /// <summary>
    /// One step is 32 bytes, matching a single value element.
    /// </summary>
    internal static unsafe std.xqk* brtv(std.xqk* self)
    {
        *(int*)self = *(int*)self + 32;
        return self;
    }

    /// <summary>
    /// End cursor from offset 4; brtx gives begin from offset 0, the same words brtd reads.
    /// </summary>
    internal static unsafe std.xqk* brtw(std.abx* self, std.xqk* result)
    {
        *(int*)result = *(int*)((nint)self + 4);
        return result;
    }

    internal static unsafe std.xqk* brtx(std.abx* self, std.xqk* result)
    {
        *(int*)result = *(int*)self;
        return result;
    }

    /// <summary>
    /// Reads back the delegate pinned by brua or brtc; brtd depends on this.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute]
    internal static unsafe MivetixNET.IMethodRegistrar.MethodDelegate brty(xql* self)
    {
        nint intPtr = new global::System.IntPtr(*(int*)self);
        global::System.Runtime.InteropServices.GCHandle gCHandle = (global::System.Runtime.InteropServices.GCHandle)intPtr;
        return (MivetixNET.IMethodRegistrar.MethodDelegate)gCHandle.Target;
    }

    /// <summary>
    /// Releases the delegate handle and clears the word, so the delegate can be collected once
    /// nothing else refers to it.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Security.SecurityCriticalAttribute()]
    internal unsafe static void brtz(xql* self)
    {
        nint intPtr = new global::System.IntPtr(*(int*)self);
        global::System.Runtime.InteropServices.GCHandle gCHandle = (global::System.Runtime.InteropServices.GCHandle)intPtr;
        gCHandle.Free();
        *(int*)self = 0;
    }

    /// <summary>
    /// Same as brtc, but typed on the handle holder rather than on the adapter.
    /// </summary>
    internal static unsafe xql* brua(
        xql* self,
        MivetixNET.IMethodRegistrar.MethodDelegate t)
    {
        global::System.IntPtr intPtr = (global::System.IntPtr)global::System.Runtime.InteropServices.GCHandle.Alloc(t);
        *(int*)self = (int)intPtr.ToPointer();
        return self;
    }

    /// <summary>
    /// Calls anza on each 88-byte argument from begin to last, then sets last back to begin.
    /// Capacity is kept, so later appends reuse the buffer. On an empty vector the loop is skipped
    /// and only the reset runs.
    /// </summary>
    internal static unsafe void brub(std.aom* self)
    {
        Mivetix.ToolMethodArgument* ptr;
        Mivetix.ToolMethodArgument* ptr2 = (Mivetix.ToolMethodArgument*)(*(int*)((nint)self + 4));
        ptr = (Mivetix.ToolMethodArgument*)(*(int*)self);
        if ((nint)ptr != (nint)ptr2)
        {
            do
            {
                anza(ptr);
                ptr = (Mivetix.ToolMethodArgument*)((nint)ptr + 88);
            }
            while ((nint)ptr != (nint)ptr2);
        }

        *(int*)((nint)self + 4) = *(int*)self;
    }

    /// <summary>
    /// Reserve: the current capacity is (capacity end - begin) / 88, and only a larger request
    /// acts. For example, capacity 4 with a request of 3 does nothing. Requests above 48806446 call
    /// atfv before bruk.
    /// </summary>
    internal static unsafe void bruc(std.aom* self, uint _Newcapacity)
    {
        if (_Newcapacity > (uint)((*(int*)((nint)self + 8) - *(int*)self) / 88))
        {
            if (_Newcapacity > 48806446u)
            {
                atfv();
            }

            bruk(self, _Newcapacity);
        }
    }

    /// <summary>
    /// Forwards unchanged to brud.
    /// </summary>
    internal static unsafe void bsvd(
        std.aom* self,
        Mivetix.ToolMethodArgument* _Val)
    {
        brud(self, _Val);
    }

    /// <summary>
    /// Append for 88-byte arguments: bssb copies into the free slot and last moves 88 bytes. With
    /// no spare capacity, bruz gets the current last as the insert position.
    /// </summary>
    internal static unsafe void brud(
        std.aom* self,
        Mivetix.ToolMethodArgument* value)
    {
        Mivetix.ToolMethodArgument** ptr;
        std.aom* ptr2 = (std.aom*)((nint)self + 4);
        uint num = (uint)(*(int*)ptr2);
        if ((int)num != *(int*)((nint)self + 8))
        {
            ptr = (Mivetix.ToolMethodArgument**)ptr2;
            bssb(*(int*)ptr, value);
            *(int*)ptr = *(int*)ptr + 88;
        }
        else
        {
            bruz(self, num, value);
        }
    }

    /// <summary>
    /// Appends without a capacity check, so the caller must already have room, for example after
    /// bruc.
    /// </summary>
    internal static unsafe void brue(
        std.aom* self,
        Mivetix.ToolMethodArgument* value)
    {
        bssb(*(int*)((nint)self + 4), value);
        *(int*)((nint)self + 4) = *(int*)((nint)self + 4) + 88;
    }

    /// <summary>
    /// Reinterprets the vector's own address as its allocator; bted and brul do the same.
    /// </summary>
    internal static unsafe std.xqm* bruf(std.xqi* self)
    {
        return (std.xqm*)self;
    }

    internal static unsafe void brug(std.xqi* self, boost.xqh* first, boost.xqh* last)
    {
    }

    /// <summary>
    /// Cursor equality for the 32-byte range, the negation of brtu.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool brui(std.xqk* self, std.xqk* _Right)
    {
        return (byte)((*(int*)self == *(int*)_Right) ? 1 : 0) != 0;
    }

    /// <summary>
    /// Stores only the element address; _Pvector is not used.
    /// </summary>
    internal static unsafe std.xqk* bruj(
        std.xqk* self,
        boost.gx* _Parg,
        std._Container_base0* _Pvector)
    {
        *(int*)self = (int)_Parg;
        return self;
    }

    internal static unsafe std.xqm* brul(std.xqn* self)
    {
        return (std.xqm*)self;
    }

    /// <summary>
    /// Calls ajiz on the nonzero second word of each 8-byte element in [_First, _Last). The element
    /// storage itself is not freed.
    /// </summary>
    internal static unsafe void brum(
        std.xqi* self,
        boost.xqh* _First,
        boost.xqh* _Last)
    {
        boost.xqh* ptr = _First;
        if ((nint)_First != (nint)_Last)
        {
            do
            {
                uint num = (uint)(*(int*)((nint)ptr + 4));
                if (num != 0u)
                {
                    ajiz(num);
                }

                ptr = (boost.xqh*)((nint)ptr + 8);
            }
            while ((nint)ptr != (nint)_Last);
        }
    }

    internal static unsafe void bruo(std.xqk* self, std.xqk* _Right)
    {
    }

    /// <summary>
    /// Clears the first word of self before brwf is given the copied functor; brvu follows the same
    /// order.
    /// </summary>
    internal static unsafe boost.abk* bruq(boost.abk* self, boost._bi.xqc f, int unused)
    {
        boost._bi.xqc f2 = f;
        *(int*)self = 0;
        brwf((boost.abu*)self, f2);
        return self;
    }

    internal static unsafe boost.xqh* brut(boost.xqh* _Arg)
    {
        return _Arg;
    }

    internal static unsafe boost.xqh* bruu(boost.xqh* _Ptr)
    {
        return _Ptr;
    }

    /// <summary>
    /// Zeroes all three words so the vector starts empty, like brtq.
    /// </summary>
    internal static unsafe std.xqn* brux(std.xqn* self, std._Zero_then_variadic_args_t tag)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return self;
    }

    internal static unsafe std.aew* bruy(std.aew* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Same per-element release as brum, with the allocator argument unused.
    /// </summary>
    internal static unsafe void brva(boost.xqh* _First, boost.xqh* _Last, std.xqm* _Al)
    {
        if ((nint)_First != (nint)_Last)
        {
            do
            {
                uint num = (uint)(*(int*)((nint)_First + 4));
                if (num != 0u)
                {
                    ajiz(num);
                }

                _First = (boost.xqh*)((nint)_First + 8);
            }
            while ((nint)_First != (nint)_Last);
        }
    }

    internal static unsafe std.xqp* brvc(std.xqp* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return self;
    }

    /// <summary>
    /// Growth policy: it proposes the current capacity times 1.5 and returns the larger of that and
    /// _Newsize, capped at 536870911. Capacity 10 gives 15, so a request of 11 returns 15 and a
    /// request of 20 returns 20.
    /// </summary>
    internal static unsafe uint brvf(std.xqi* self, uint _Newsize)
    {
        uint num = (uint)((*(int*)((nint)self + 8) - *(int*)self) >> 3);
        uint num2 = num >> 1;
        // Written as a subtraction so that num + num2 is never computed when it could pass the
        // cap. For example, capacity 400000000 exceeds 536870911 - 200000000 and returns the cap
        // directly.
        if (num > 536870911u - num2)
        {
            return 536870911u;
        }

        uint num3 = num2 + num;

        if (num3 >= _Newsize)
        {
            return num3;
        }
        else
        {
            return _Newsize;
        }
    }

    /// <summary>
    /// Forwards to brvz, using the vector address as the allocator; brvh and brvp differ only in
    /// the result and the tag.
    /// </summary>
    internal static unsafe void brvg(
        std.xqi* self,
        boost.xqh* _First,
        boost.xqh* _Last,
        boost.xqh* _Dest)
    {
        brvz(_First, _Last, _Dest, (std.xqm*)self);
    }

    internal static unsafe boost.xqh* brvh(
        std.xqi* self,
        boost.xqh* _First,
        boost.xqh* _Last,
        boost.xqh* _Dest)
    {
        return brvz(_First, _Last, _Dest, (std.xqm*)self);
    }

    /// <summary>
    /// Fixed element cap, the same value that brvf clamps to and brvj checks.
    /// </summary>
    internal static unsafe uint brvi(std.xqi* self)
    {
        return 536870911u;
    }

    internal static unsafe boost.xqh* brvj(std.xqm* self, uint _Count)
    {
        if (_Count > 536870911u)
        {
            ajhi();
        }

        uint num = _Count * 8u;

        void* result;

        if (num >= 4096u)
        {
            result = ajqv(num);
        }
        else if (num != 0u)
        {
            result = @new(num);
        }
        else
        {
            result = null;
        }

        return (boost.xqh*)result;
    }

    internal unsafe static std.xqm* brvk(std.xqm* self)
    {
        return self;
    }

    /// <summary>
    /// Copies the adapter pointer stored at *t into the first word.
    /// </summary>
    internal unsafe static boost._bi.xqe* brvn(
        boost._bi.xqe* self,
        MivetixNET.InvocationAdapter** t)
    {
        *(int*)self = *(int*)t;
        return self;
    }

    internal unsafe static std.xqm* bted(std.xqi* self)
    {
        return (std.xqm*)self;
    }

    internal static unsafe void brvp(
        std.xqi* self,
        boost.xqh* _First,
        boost.xqh* _Last,
        boost.xqh* _Dest,
        std.gw tag)
    {
        brvz(_First, _Last, _Dest, (std.xqm*)self);
    }

    /// <summary>
    /// Capacity counterpart of brrq: it divides capacity end minus begin, not last minus begin, by
    /// 8.
    /// </summary>
    internal static unsafe uint brvq(std.xqi* self)
    {
        return (uint)((*(int*)((nint)self + 8) - *(int*)self) >> 3);
    }

    internal static unsafe uint brvr(std.xqm* allocator)
    {
        return 536870911u;
    }

    internal unsafe static std.xqm* btee(std.xqn* self)
    {
        return (std.xqm*)self;
    }

    internal static unsafe boost.abu* brvu(
        boost.abu* self,
        boost._bi.xqc f,
        int unused)
    {
        *(int*)self = 0;
        brwf(self, f);
        return self;
    }

    internal static unsafe void* brvx(boost.xqh* _It)
    {
        return (void*)_It;
    }

    /// <summary>
    /// Destroys one element in place by releasing its second word; the memory is not freed.
    /// </summary>
    internal unsafe static void brvy(
        std.xqm* allocator,
        boost.xqh* _Ptr)
    {
        uint num = (uint)(*(int*)((nint)_Ptr + 4));
        if (num != 0u)
        {
            ajiz(num);
        }
    }

    internal static unsafe boost.xqh* brwa(boost.xqh** _It)
    {
        return (boost.xqh*)(*(int*)_It);
    }

    /// <summary>
    /// Same teardown pattern as brre, for an 8-byte element that is not stored inside a vector.
    /// </summary>
    internal static unsafe void* brwb(boost.xqh* self, uint flags)
    {
        uint num = (uint)(*(int*)((nint)self + 4));
        if (num != 0u)
        {
            ajiz(num);
        }

        if ((flags & 1u) != 0u)
        {
            delete((void*)self, 8u);
        }

        return (void*)self;
    }

    /// <summary>
    /// Moves the first word up to the second and returns that address, so the first word equals the
    /// second afterwards.
    /// </summary>
    internal static unsafe boost.xqh* brwc(std.xqt* self)
    {
        int value = *(int*)((nint)self + 4);
        *(int*)self = value;
        return (boost.xqh*)value;
    }

    /// <summary>
    /// Releases every element between the first word and the second; after brwe both words equal
    /// _Dest, so the range starts empty.
    /// </summary>
    internal static unsafe void brwd(std.xqt* self)
    {
        boost.xqh* ptr;
        uint num;
        boost.xqh* ptr2 = (boost.xqh*)(*(int*)((nint)self + 4));
        ptr = (boost.xqh*)(*(int*)self);
        if ((nint)ptr != (nint)ptr2)
        {
            do
            {
                num = (uint)(*(int*)((nint)ptr + 4));
                if (num != 0u)
                {
                    ajiz(num);
                }

                ptr = (boost.xqh*)((nint)ptr + 8);
            }
            while ((nint)ptr != (nint)ptr2);
        }
    }

    /// <summary>
    /// Both cursors start at _Dest, and the allocator pointer is kept at offset 8.
    /// </summary>
    internal static unsafe std.xqt* brwe(
        std.xqt* self,
        boost.xqh* _Dest,
        std.xqm* _Al_)
    {
        *(int*)self = (int)_Dest;
        *(int*)((nint)self + 4) = (int)_Dest;
        *(int*)((nint)self + 8) = (int)_Al_;
        return self;
    }

    internal static unsafe boost.detail.sp_any_pointer* brwh(
        boost.detail.sp_any_pointer* self,
        boost.xqh* pointer)
    {
        return self;
    }

    internal static unsafe boost.detail.sp_any_pointer* brwi(
        boost.detail.sp_any_pointer* self,
        MivetixNET.InvocationAdapter* pointer)
    {
        return self;
    }

    internal static unsafe boost.detail.sp_any_pointer* brwk(
        boost.detail.sp_any_pointer* self,
        MivetixNET.AdapterTool* pointer)
    {
        return self;
    }

    internal static unsafe boost.xqh* brwl(boost.xqh* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void* brwn(boost.detail.xqu* self)
    {
        return null;
    }

    internal static unsafe void* brwo(boost.detail.xqu* self, type_info* type)
    {
        return null;
    }

    internal static unsafe void* brwr(boost.detail.xqv* self)
    {
        return null;
    }

    internal static unsafe void* brws(boost.detail.xqv* self, type_info* type)
    {
        return null;
    }

    /// <summary>
    /// The adapter pointer sits at offset 12 of this block and is handed to brxe, which tolerates
    /// null.
    /// </summary>
    internal static unsafe void brwt(boost.detail.xqv* self)
    {
        brxe((MivetixNET.InvocationAdapter*)(*(int*)((nint)self + 12)));
    }

    /// <summary>
    /// Both overloads ignore the tag and forward to brxc.
    /// </summary>
    internal static unsafe void brxb(boost.detail.function.function_buffer* in_buffer, boost.detail.function.function_buffer* out_buffer, boost.detail.function.functor_manager_operation_type op, boost.detail.function.function_obj_tag tag)
    {
        brxc(in_buffer, out_buffer, op);
    }

    internal static unsafe void brxb(boost.detail.function.function_buffer* in_buffer, boost.detail.function.function_buffer* out_buffer, boost.detail.function.functor_manager_operation_type op, boost.mpl.hb tag)
    {
        brxc(in_buffer, out_buffer, op);
    }

    /// <summary>
    /// Null is ignored. Otherwise the delegate handle is freed before the 4-byte adapter, because
    /// brtz must still read the adapter's word.
    /// </summary>
    internal static unsafe void brxe(MivetixNET.InvocationAdapter* x)
    {
        if (x != null)
        {
            brtz((xql*)x);
            delete((void*)x, 4u);
        }
    }

    internal static unsafe boost.xqh* brxg(boost.xqh* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Destructor form: the handle is always freed, but the 4-byte adapter memory is released only
    /// when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* brxj(
        MivetixNET.InvocationAdapter* self,
        uint flags)
    {
        brtz((xql*)self);
        if ((flags & 1u) != 0u)
        {
            delete((void*)self, 4u);
        }

        return (void*)self;
    }

    internal static unsafe void brxk(MivetixNET.InvocationAdapter* self)
    {
        brtz((xql*)self);
    }

    internal unsafe static boost._mfi.xqf* brxm(
        boost._mfi.xqf* f,
        int unused)
    {
        return f;
    }

    internal unsafe static boost.za* brxn(boost.za* self)
    {
        return self;
    }

    internal unsafe static boost._bi.xqc* brxp(
        boost._bi.xqc* v)
    {
        return v;
    }

    /// <summary>
    /// Self is ignored; the holder's address is itself the address of the stored adapter pointer,
    /// as in brxv.
    /// </summary>
    internal static unsafe MivetixNET.InvocationAdapter** brxr(boost._bi.adn* self, boost._bi.xqe* v)
    {
        return (MivetixNET.InvocationAdapter**)(nint)v;
    }

    internal static unsafe boost._bi.xqc* brxs(boost.detail.xra* self)
    {
        return (boost._bi.xqc*)(*(int*)self);
    }

    /// <summary>
    /// Stores the functor's address, not a copy of it; brxs reads it back.
    /// </summary>
    internal static unsafe boost.detail.xra* brxt(
        boost.detail.xra* self,
        boost._bi.xqc* v)
    {
        *(int*)self = (int)v;
        return self;
    }

    internal static unsafe boost._bi.xqc* brxu(boost._bi.xqc* v, int unused)
    {
        return v;
    }

    internal static unsafe MivetixNET.InvocationAdapter** brxv(boost._bi.xqe* self)
    {
        return (MivetixNET.InvocationAdapter**)(nint)self;
    }

    internal static unsafe void* @new(
        uint size,
        void* _Where,
        dk.__clr_placement_new_t tag)
    {
        return _Where;
    }

    /// <summary>
    /// Returns the address 64 bytes into an 88-byte argument element.
    /// </summary>
    internal static unsafe std.hv* brxx(
        Mivetix.ToolMethodArgument* self)
    {
        return (std.hv*)((nint)self + 64);
    }

    /// <summary>
    /// Cursor inequality for 8-byte elements; brya steps 8 bytes and bryb reads the element.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool brxz(std.xrk* self, std.xrk* _Right)
    {
        return *(int*)self != *(int*)_Right;
    }

    internal static unsafe std.xrk* brya(std.xrk* self)
    {
        *(int*)self = *(int*)self + 8;
        return self;
    }

    internal static unsafe boost.bfv* bryb(std.xrk* self)
    {
        return (boost.bfv*)(*(int*)self);
    }

    /// <summary>
    /// Element count (end - begin) &gt;&gt; 3; bryd returns end and brye returns begin from the
    /// same two words.
    /// </summary>
    internal static unsafe uint bryc(std.xgt* self)
    {
        return (uint)((*(int*)((nint)self + 4) - *(int*)self) >> 3);
    }

    internal static unsafe std.xrl* bryd(
        std.xgt* self,
        std.xrl* result)
    {
        *(int*)result = *(int*)((nint)self + 4);
        return result;
    }

    internal static unsafe std.xrl* brye(std.xgt* self, std.xrl* result)
    {
        *(int*)result = *(int*)self;
        return result;
    }

    /// <summary>
    /// All teardown is left to bryl.
    /// </summary>
    internal static unsafe void bryf(std.xgt* self)
    {
        bryl(self);
    }

    /// <summary>
    /// Zeroes begin, last and capacity end to give an empty vector.
    /// </summary>
    internal static unsafe std.xgt* bryg(std.xgt* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return self;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool bryh(std.xbl* self, std.xbl* _Right)
    {
        return *(int*)self != *(int*)_Right;
    }

    /// <summary>
    /// Stores the element pointer; the container argument is not used.
    /// </summary>
    internal static unsafe std.xrl* bryi(
        std.xrl* self,
        boost.bfv* pointer,
        std._Container_base0* container)
    {
        *(int*)self = (int)pointer;
        return self;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool bryj(std.xrk* self, std.xrk* _Right)
    {
        return (byte)((*(int*)self == *(int*)_Right) ? 1 : 0) != 0;
    }

    internal static unsafe std.xrk* bryk(std.xrk* self, boost.bfv* _Parg, std._Container_base0* _Pvector)
    {
        *(int*)self = (int)_Parg;
        return self;
    }

    internal static unsafe void brym(
        std.xrk* self,
        std.xrk* _Right)
    {
    }

    internal static unsafe std.xhp* bryn(std.xhp* _Val)
    {
        return _Val;
    }

    internal static unsafe std.xhc* bryo(std.xhc* self, std._Zero_then_variadic_args_t tag)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return self;
    }

    internal static unsafe std.xhp* bryp(std.xhp* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return self;
    }

    internal static unsafe std.xha* bryq(std.xha* self)
    {
        return self;
    }

    internal unsafe static void* @new(
        uint size,
        void* _Where,
        cy.__clr_placement_new_t tag)
    {
        return _Where;
    }

    internal unsafe static void* @new(
        uint size,
        void* _Where,
        dq.__clr_placement_new_t tag)
    {
        return _Where;
    }

    /// <summary>
    /// Equality for managed values: values of different types are unequal without throwing.
    /// Booleans, numbers and strings compare by their accessors, and any other shared type, such as
    /// two Void values, throws. For example, Number 1.5 against Number 1.5 gives true, and Boolean
    /// against Number gives false.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool brys(MivetixNET.Value value1, MivetixNET.Value value2)
    {
        bool result = false;
        if (value1.Type == value2.Type)
        {
            if (value1.Type == MivetixNET.ValueType.Boolean)
            {
                result = (byte)((value1.AsBool == value2.AsBool) ? 1 : 0) != 0;
            }
            else if (value1.Type == MivetixNET.ValueType.Number)
            {
                int num;
                if (value1.AsNumber == value2.AsNumber)
                {
                    num = 1;
                }
                else
                {
                    num = 0;
                }

                result = (byte)num != 0;
            }
            else
            {
                if (value1.Type != MivetixNET.ValueType.String)
                {
                    throw new global::System.Exception(string.Format("Unexpected value type: {0}", ((global::System.Enum)(object)(MivetixNET.ValueType)value1.Type).ToString()));
                }

                // Reached only for String, since the check above has already thrown for every
                // other remaining type.
                result = value1.AsString == value2.AsString;
            }
        }

        return result;
    }

    /// <summary>
    /// Maps the four managed value types to native ones. Other values throw, with the enum's name
    /// in the message.
    /// </summary>
    internal static Mivetix.ValueType.Type bryv(MivetixNET.ValueType type)
    {
        Mivetix.ValueType.Type result;
        switch (type)
        {
            case MivetixNET.ValueType.Void:
                result = Mivetix.ValueType.Type.Void;
                break;
            case MivetixNET.ValueType.Boolean:
                result = Mivetix.ValueType.Type.Boolean;
                break;
            case MivetixNET.ValueType.Number:
                result = Mivetix.ValueType.Type.Number;
                break;
            case MivetixNET.ValueType.String:
                result = Mivetix.ValueType.Type.String;
                break;
            default:
                throw new global::System.Exception(string.Format("Unexpected enum value: {0}", ((global::System.Enum)(object)(MivetixNET.ValueType)type).ToString()));
        }

        return result;
    }

    /// <summary>
    /// Reverse of bryv; the message prints the raw integer of the unknown native value.
    /// </summary>
    internal static MivetixNET.ValueType bryw(Mivetix.ValueType.Type type)
    {
        MivetixNET.ValueType result;
        switch (type)
        {
            case Mivetix.ValueType.Type.Void:
                result = MivetixNET.ValueType.Void;
                break;
            case Mivetix.ValueType.Type.Boolean:
                result = MivetixNET.ValueType.Boolean;
                break;
            case Mivetix.ValueType.Type.Number:
                result = MivetixNET.ValueType.Number;
                break;
            case Mivetix.ValueType.Type.String:
                result = MivetixNET.ValueType.String;
                break;
            default:
                throw new global::System.Exception(string.Format("Unexpected enum value: {0}", (int)type));
        }

        return result;
    }

    /// <summary>
    /// Covers three method kinds; an unmapped value throws instead of picking one.
    /// </summary>
    internal static Mivetix.ToolMethodType.Type bryx(MivetixNET.ToolMethodType type)
    {
        Mivetix.ToolMethodType.Type result;
        switch (type)
        {
            case MivetixNET.ToolMethodType.Getter:
                result = Mivetix.ToolMethodType.Type.Getter;
                break;
            case MivetixNET.ToolMethodType.Setter:
                result = Mivetix.ToolMethodType.Type.Setter;
                break;
            case MivetixNET.ToolMethodType.GetterAndSetter:
                result = Mivetix.ToolMethodType.Type.GetterAndSetter;
                break;
            default:
                throw new global::System.Exception(string.Format("Unexpected enum value: {0}", ((global::System.Enum)(object)(MivetixNET.ToolMethodType)type).ToString()));
        }

        return result;
    }

    /// <summary>
    /// Blocks the calling thread for delay milliseconds; Thread.Sleep treats -1 as infinite and
    /// rejects other negative values.
    /// </summary>
    internal static void bryy(int delay)
    {
        System.Threading.Thread.Sleep(delay);
    }

    /// <summary>
    /// Exception filter: returns 0 unless the first word of the exception record equals a fixed
    /// code. On a match, it records the record and context pointers as the current exception and
    /// calls terminate. The final return 0 only runs if terminate returns.
    /// </summary>
    [global::System.Security.SecurityCriticalAttribute()]
    [global::System.Runtime.ConstrainedExecution.ReliabilityContractAttribute(global::System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, global::System.Runtime.ConstrainedExecution.Cer.Success)]
    [global::System.Security.Permissions.SecurityPermissionAttribute(global::System.Security.Permissions.SecurityAction.Assert, UnmanagedCode = true)]
    internal static unsafe int bryz(_EXCEPTION_POINTERS* pExPtrs)
    {
        EHExceptionRecord* ptr = (EHExceptionRecord*)(*(int*)pExPtrs);
        if (*(int*)ptr != -529697949)
        {
            return 0;
        }

        *(int*)__current_exception() = (int)ptr;
        int contextRecord = *(int*)((nint)pExPtrs + 4);
        *(int*)__current_exception_context() = contextRecord;
        terminate();
        return 0;
    }

    /// <summary>
    /// Adapts the int count to the uint overload; the count is reinterpreted, so -1 arrives as
    /// 4294967295.
    /// </summary>
    [global::System.Runtime.ConstrainedExecution.ReliabilityContractAttribute(global::System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, global::System.Runtime.ConstrainedExecution.Cer.Success)]
    [global::System.Security.SecurityCriticalAttribute()]
    unsafe internal static void __ehvec_dtor(void* ptr, uint size, int count, delegate*<void*, void> destructor)
    {
        __ehvec_dtor(ptr, size, (uint)count, destructor);
    }

    /// <summary>
    /// Always throws, keeping both the original failure and the later one as inner exceptions.
    /// </summary>
    internal static void brza(global::System.Exception innerException, global::System.Exception nestedException)
    {
        throw new global::q.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    /// <summary>
    /// Always throws ModuleLoadException with the given message.
    /// </summary>
    internal static void brzb(global::System.String errorMessage)
    {
        throw new global::q.ModuleLoadException(errorMessage);
    }
}
