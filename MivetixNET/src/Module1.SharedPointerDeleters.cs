internal unsafe partial class Module1
{
    /// <summary>
    /// Returns self without reading other, so a caller that chains on the result gets the left-hand
    /// pointer back. aroy, arpa, arpb, arpd and arpe follow the same shape for their own
    /// second-argument types.
    /// </summary>
    internal static boost.detail.sp_any_pointer* arox(boost.detail.sp_any_pointer* self, boost.blb* other) => self;
    internal static boost.detail.sp_any_pointer* aroy(boost.detail.sp_any_pointer* self, boost.signals2.bfr* other) => self;
    internal static boost.detail.sp_any_pointer* arpa(boost.detail.sp_any_pointer* self, boost.blg* other) => self;
    internal static boost.detail.sp_any_pointer* arpb(boost.detail.sp_any_pointer* self, boost.signals2.bft* other) => self;
    internal static boost.detail.sp_any_pointer* arpd(boost.detail.sp_any_pointer* self, boost.blj* other) => self;
    internal static boost.detail.sp_any_pointer* arpe(boost.detail.sp_any_pointer* self, boost.signals2.bfu* other) => self;
    /// <summary>
    /// Packs a pair into self. The first four bytes take the 32-bit value stored at _Val1, and the
    /// byte at offset 4 takes the flag byte from _Val2. Self is returned so the call can be
    /// chained. For example, with *_Val1 holding 0x2000 and *_Val2 true, self ends up as 0x2000
    /// followed by a 1 byte.
    /// </summary>
    internal static std.bpw* arpf(std.bpw* self, std.bnf** _Val1, bool* _Val2)
    {
        *(int*)self = *(int*)_Val1;
        *(byte*)((nint)self + 4) = *(byte*)_Val2;
        return self;
    }
    /// <summary>
    /// Identity accessor: returns its argument with no dereference. arpi, arpn, arpp, arpu and the
    /// other one-line `=&gt; _Arg` methods in this class do the same for their own types.
    /// </summary>
    internal static std.bmv* arpg(std.bmv* _Arg) => _Arg;
    internal static std.bcb* arpi(std.bcb* _Arg) => _Arg;
    /// <summary>
    /// Exchange: the 32-bit value at _New_val is written into _Val, and the value _Val held before
    /// is handed back to the caller. With *_Val = A and *_New_val = B, afterwards *_Val = B,
    /// *_New_val is still B, and the result is A.
    /// </summary>
    internal static std.bmh* arpl(std.bmh** _Val, std.bmh** _New_val)
    {
        // The old value must be read before the store on the next line, or the result would equal
        // the new value.
        int previous = *(int*)_Val;
        *(int*)_Val = *(int*)_New_val;
        return (std.bmh*)previous;
    }
    /// <summary>
    /// Same packing as arpf for this pair type: the 32-bit value from _Val1 goes at offset 0 and
    /// the flag byte from _Val2 at offset 4.
    /// </summary>
    internal static std.bpx* arpm(std.bpx* self, std.bng** _Val1, bool* _Val2)
    {
        *(int*)self = *(int*)_Val1;
        *(byte*)((nint)self + 4) = *(byte*)_Val2;
        return self;
    }
    internal static std.bmu* arpn(std.bmu* _Arg) => _Arg;
    internal static std.bce* arpp(std.bce* _Arg) => _Arg;
    /// <summary>
    /// Same exchange as arpl: stores *_New_val into *_Val and returns the previous contents.
    /// </summary>
    internal static std.bmk* arps(std.bmk** _Val, std.bmk** _New_val)
    {
        int previous = *(int*)_Val;
        *(int*)_Val = *(int*)_New_val;
        return (std.bmk*)previous;
    }
    /// <summary>
    /// Same two-field packing as arpf: 32-bit value at offset 0, flag byte at offset 4, self
    /// returned.
    /// </summary>
    internal static std.bpz* arpt(std.bpz* self, std.bnh** _Val1, bool* _Val2)
    {
        *(int*)self = *(int*)_Val1;
        *(byte*)((nint)self + 4) = *(byte*)_Val2;
        return self;
    }
    internal static std.bmt* arpu(std.bmt* _Arg) => _Arg;
    internal static std.bch* arpw(std.bch* _Arg) => _Arg;
    internal static std.bmn* arpz(std.bmn** _Val, std.bmn** _New_val)
    {
        int previous = *(int*)_Val;
        *(int*)_Val = *(int*)_New_val;
        return (std.bmn*)previous;
    }
    /// <summary>
    /// Same packing as arpf for this pair type; the layout is four value bytes followed by one flag
    /// byte.
    /// </summary>
    internal static std.aty* arqa(std.aty* self, std.asg** _Val1, bool* _Val2)
    {
        *(int*)self = *(int*)_Val1;
        *(byte*)((nint)self + 4) = *(byte*)_Val2;
        return self;
    }
    internal static std.asc* arqb(std.asc* _Arg) => _Arg;
    internal static std.amn* arqd(std.amn* _Arg) => _Arg;
    internal static std.aua* arqe(std.aua* self, std.asj** _Val1, bool* _Val2)
    {
        *(int*)self = *(int*)_Val1;
        *(byte*)((nint)self + 4) = *(byte*)_Val2;
        return self;
    }
    internal static std.asb* arqf(std.asb* _Arg) => _Arg;
    internal static std.amp* arqh(std.amp* _Arg) => _Arg;
    internal static std.bpy* arqi(std.bpy* self, std.bni** _Val1, bool* _Val2)
    {
        *(int*)self = *(int*)_Val1;
        *(byte*)((nint)self + 4) = *(byte*)_Val2;
        return self;
    }
    internal static std.bms* arqj(std.bms* _Arg) => _Arg;
    internal static std.bck* arql(std.bck* _Arg) => _Arg;
    /// <summary>
    /// Same exchange as arpl: writes the new 32-bit value and returns the old one, which the caller
    /// now holds.
    /// </summary>
    internal static std.bmq* arqo(std.bmq** _Val, std.bmq** _New_val)
    {
        int previous = *(int*)_Val;
        *(int*)_Val = *(int*)_New_val;
        return (std.bmq*)previous;
    }
    internal static std.bnf** arqp(std.bnf** _Arg) => _Arg;
    /// <summary>
    /// Copies the 32-bit value at source into _Obj. Source is left unchanged, and whatever _Obj
    /// held before is overwritten without any release call.
    /// </summary>
    internal static void arqr(std.bnf** _Obj, std.bnf** source)
    {
        *(int*)_Obj = *(int*)source;
    }
    internal static std.bnf** arqs(std.bnf** _Arg) => _Arg;
    internal static std.bnf** arqt(std.bnf** _Val) => _Val;
    /// <summary>
    /// Returns the address of the iterator slot as an untyped pointer; the slot itself is not read.
    /// </summary>
    internal static void* arqu(std.bnf** _It) => _It;
    internal static std.bng** arqv(std.bng** _Arg) => _Arg;
    internal static void arqx(std.bng** _Obj, std.bng** source)
    {
        *(int*)_Obj = *(int*)source;
    }
    internal static std.bng** arqy(std.bng** _Arg) => _Arg;
    internal static std.bng** arqz(std.bng** _Val) => _Val;
    internal static void* arra(std.bng** _It) => _It;
    internal static std.bnh** arrb(std.bnh** _Val) => _Val;
    internal static void* arrc(std.bnh** _It) => _It;
    internal static std.bnh** arrd(std.bnh** _Arg) => _Arg;
    internal static std.bni** arre(std.bni** _Arg) => _Arg;
    internal static void arrg(std.bni** _Obj, std.bni** source)
    {
        *(int*)_Obj = *(int*)source;
    }
    internal static std.bni** arrh(std.bni** _Arg) => _Arg;
    internal static std.bni** arri(std.bni** _Val) => _Val;
    internal static void* arrj(std.bni** _It) => _It;
    internal static void arrm(std.bnh** _Obj, std.bnh** source)
    {
        *(int*)_Obj = *(int*)source;
    }
    internal static std.bnh** arrn(std.bnh** _Arg) => _Arg;
    internal static std.bmq** arro(std.bmq** _Arg) => _Arg;
    internal static std.bmn** arrp(std.bmn** _Arg) => _Arg;
    internal static std.bmk** arrq(std.bmk** _Arg) => _Arg;
    internal static std.bmh** arrr(std.bmh** _Arg) => _Arg;
    internal static std.bmq** arrs(std.bmq** _Arg) => _Arg;
    internal static std.bmn** arrt(std.bmn** _Arg) => _Arg;
    internal static std.bmk** arru(std.bmk** _Arg) => _Arg;
    internal static std.bmh** arrv(std.bmh** _Arg) => _Arg;
    internal static boost.signals2.detail.bit.invocation_state** arrw(boost.signals2.detail.bit.invocation_state** _Arg) => _Arg;
    internal static boost.detail.tss_cleanup_function** arry(boost.detail.tss_cleanup_function** _Arg) => _Arg;
    /// <summary>
    /// Returns self without reading other; arsa, arsb and arsc repeat this for other argument
    /// types.
    /// </summary>
    internal static std.ux* arrz(std.ux* self, std.ui* other) => self;
    internal static std.ux* arsa(std.ux* self, std.bsf* other) => self;
    internal static std.ux* arsb(std.ux* self, std.bsh* other) => self;
    internal static std.ux* arsc(std.ux* self, std.bsj* other) => self;
    /// <summary>
    /// Reads the 32-bit value at x + 8 and passes it to ajiz only when it is nonzero, so a zero
    /// there makes no call. arsv repeats this step before optionally freeing, and ascj calls this
    /// on a node's value.
    /// </summary>
    internal static void arsd(std.bgh* x)
    {
        uint counter;
        // The sub-object starts 4 bytes into x, and its second word (4 bytes further) is the one
        // tested, so the value read lives at x + 8.
        boost.bgf* sharedCount = (boost.bgf*)((nint)x + 4);
        counter = (uint)*(int*)((nint)sharedCount + 4);
        if (counter != 0u)
        {
            ajiz(counter);
        }
    }
    /// <summary>
    /// Calls arsw with a second argument of 0; what that argument selects is decided inside arsw.
    /// </summary>
    internal static void arse(std.btt* x)
    {
        arsw(x, 0u);
    }
    internal static void arsf(std.bts* x)
    {
        arsx(x, 0u);
    }
    /// <summary>
    /// Same exchange as arpl, except the new value is read from an untyped slot: the 32-bit value
    /// at _New_val replaces *_Val and the previous value is returned. arsh, arsi and arsj repeat it
    /// for their types.
    /// </summary>
    internal static std.bmq* arsg(std.bmq** _Val, void** _New_val)
    {
        int previous = *(int*)_Val;
        *(int*)_Val = *(int*)_New_val;
        return (std.bmq*)previous;
    }
    internal static std.bmn* arsh(std.bmn** _Val, void** _New_val)
    {
        int previous = *(int*)_Val;
        *(int*)_Val = *(int*)_New_val;
        return (std.bmn*)previous;
    }
    internal static std.bmk* arsi(std.bmk** _Val, void** _New_val)
    {
        int previous = *(int*)_Val;
        *(int*)_Val = *(int*)_New_val;
        return (std.bmk*)previous;
    }
    internal static std.bmh* arsj(std.bmh** _Val, void** _New_val)
    {
        int previous = *(int*)_Val;
        *(int*)_Val = *(int*)_New_val;
        return (std.bmh*)previous;
    }
    /// <summary>
    /// Forwards f to aryy and returns its result unchanged; arsn and arsp forward to arzb and arze
    /// the same way.
    /// </summary>
    internal static boost.signals2.detail.void_type* arsl(boost.signals2.detail.bbx* f)
    {
        return aryy(f);
    }
    internal static boost.signals2.detail.void_type* arsn(boost.signals2.detail.bbv* f)
    {
        return arzb(f);
    }
    internal static boost.signals2.detail.void_type* arsp(boost.signals2.detail.bbt* f)
    {
        return arze(f);
    }
    internal static boost.ben* arsq(boost.ben* _Ptr) => _Ptr;
    /// <summary>
    /// Decodes the discriminator in the first int of variant and dispatches destruction to asjq
    /// with the storage that starts 8 bytes in.
    /// </summary>
    internal static void arsr(boost.sx* variant, boost.detail.variant.destroyer* visitor)
    {
        int which = *(int*)variant;
        int logicalWhich;
        // A negative stored value w maps to -1 - w, so -1 becomes 0 and -3 becomes 2; nonnegative
        // values pass through unchanged. asjq receives both the raw and the decoded index.
        if (which < 0)
        {
            logicalWhich = -1 - which;
        }
        else
        {
            logicalWhich = which;
        }
        asjq(which, logicalWhich, visitor, (void*)((nint)variant + 8), default(boost.mpl.gy), default(boost.sx.has_fallback_type_), 0, 0);
    }
    /// <summary>
    /// Releases the value at self + 8 exactly as arsd does, then frees the 12-byte block only if
    /// bit 0 of flags is set, and returns self either way. For flags 1 with 5 at self + 8, it calls
    /// ajiz(5) and then delete(self, 12). With flags 0 the memory stays allocated and remains the
    /// caller's.
    /// </summary>
    internal static void* arsv(std.bgh* self, uint flags)
    {
        uint counter;
        boost.bgf* sharedCount = (boost.bgf*)((nint)self + 4);
        counter = (uint)*(int*)((nint)sharedCount + 4);
        if (counter != 0u)
        {
            ajiz(counter);
        }
        if ((flags & 1u) != 0u)
        {
            delete((void*)self, 12u);
        }
        return (void*)self;
    }
    /// <summary>
    /// Same nonzero test as arsd, but on the 32-bit value at self + 4.
    /// </summary>
    internal static void arta(boost.bwj* self)
    {
        uint counter = (uint)*(int*)((nint)self + 4);
        if (counter != 0u)
        {
            ajiz(counter);
        }
    }
    /// <summary>
    /// Both lookups on this block answer null for every call, whatever type_info is passed; each
    /// bw/bx block below pairs the same two null-returning methods.
    /// </summary>
    internal static void* artb(boost.detail.bwm* self) => null;
    internal static void* artc(boost.detail.bwm* self, type_info* type) => null;
    /// <summary>
    /// Passes the 32-bit word at offset 12 of the block to ases. Every dispose method from here to
    /// aryq reads its target from this same offset 12.
    /// </summary>
    internal static void artd(boost.detail.bwm* self)
    {
        ases(*(int*)((nint)self + 12));
    }
    internal static void* artf(boost.detail.bwn* self) => null;
    internal static void* artg(boost.detail.bwn* self, type_info* type) => null;
    /// <summary>
    /// Same dispose step as artd, handing the word at offset 12 to aser.
    /// </summary>
    internal static void arth(boost.detail.bwn* self)
    {
        aser(*(int*)((nint)self + 12));
    }
    internal static void* artj(boost.detail.bwo* self) => null;
    internal static void* artk(boost.detail.bwo* self, type_info* type) => null;
    internal static void artl(boost.detail.bwo* self)
    {
        aseq(*(int*)((nint)self + 12));
    }
    internal static void* artn(boost.detail.bwp* self) => null;
    internal static void* arto(boost.detail.bwp* self, type_info* type) => null;
    internal static void artp(boost.detail.bwp* self)
    {
        asep(*(int*)((nint)self + 12));
    }
    internal static void* artr(boost.detail.bwq* self) => null;
    internal static void* arts(boost.detail.bwq* self, type_info* type) => null;
    internal static void artt(boost.detail.bwq* self)
    {
        aseo(*(int*)((nint)self + 12));
    }
    internal static void* artv(boost.detail.bwr* self) => null;
    internal static void* artw(boost.detail.bwr* self, type_info* type) => null;
    internal static void artx(boost.detail.bwr* self)
    {
        asen(*(int*)((nint)self + 12));
    }
    internal static void* artz(boost.detail.bws* self) => null;
    internal static void* arua(boost.detail.bws* self, type_info* type) => null;
    internal static void* arud(boost.detail.bwt* self) => null;
    internal static void* arue(boost.detail.bwt* self, type_info* type) => null;
    internal static void* aruh(boost.detail.bwu* self) => null;
    internal static void* arui(boost.detail.bwu* self, type_info* type) => null;
    internal static void* arul(boost.detail.bwv* self) => null;
    internal static void* arum(boost.detail.bwv* self, type_info* type) => null;
    internal static void* arup(boost.detail.bww* self) => null;
    internal static void* aruq(boost.detail.bww* self, type_info* type) => null;
    internal static void* arut(boost.detail.bwx* self) => null;
    internal static void* aruu(boost.detail.bwx* self, type_info* type) => null;
    internal static void* arux(boost.detail.bwy* self) => null;
    internal static void* aruy(boost.detail.bwy* self, type_info* type) => null;
    /// <summary>
    /// Loads the pointer at offset 12 and calls asha on it with argument 1, but only when it is
    /// non-null, so an empty block makes no call. arvd, arvh and arvp follow the same pattern with
    /// asgz, asgy and asgx.
    /// </summary>
    internal static void aruz(boost.detail.bwy* self)
    {
        boost.signals2.detail.bjm* owned = *(boost.signals2.detail.bjm**)((nint)self + 12);
        if (owned != null)
        {
            asha(owned, 1u);
        }
    }
    internal static void* arvb(boost.detail.bwz* self) => null;
    internal static void* arvc(boost.detail.bwz* self, type_info* type) => null;
    internal static void arvd(boost.detail.bwz* self)
    {
        boost.signals2.detail.bjo* owned = *(boost.signals2.detail.bjo**)((nint)self + 12);
        if (owned != null)
        {
            asgz(owned, 1u);
        }
    }
    internal static void* arvf(boost.detail.bxa* self) => null;
    internal static void* arvg(boost.detail.bxa* self, type_info* type) => null;
    internal static void arvh(boost.detail.bxa* self)
    {
        boost.signals2.detail.bjp* owned = *(boost.signals2.detail.bjp**)((nint)self + 12);
        if (owned != null)
        {
            asgy(owned, 1u);
        }
    }
    internal static void* arvj(boost.detail.bxb* self) => null;
    internal static void* arvk(boost.detail.bxb* self, type_info* type) => null;
    /// <summary>
    /// Passes the pointer at offset 12 directly to delete with a size of 1, with no other cleanup
    /// call first.
    /// </summary>
    internal static void arvl(boost.detail.bxb* self)
    {
        delete(*(void**)((nint)self + 12), 1u);
    }
    internal static void* arvn(boost.detail.bxc* self) => null;
    internal static void* arvo(boost.detail.bxc* self, type_info* type) => null;
    internal static void arvp(boost.detail.bxc* self)
    {
        boost.signals2.detail.bjs* owned = *(boost.signals2.detail.bjs**)((nint)self + 12);
        if (owned != null)
        {
            asgx(owned, 1u);
        }
    }
    internal static void* arvr(boost.detail.bxd* self) => null;
    internal static void* arvs(boost.detail.bxd* self, type_info* type) => null;
    /// <summary>
    /// Hands the pointer at offset 12 to asdt, which does its own null check before destroying and
    /// freeing a 16-byte block.
    /// </summary>
    internal static void arvt(boost.detail.bxd* self)
    {
        asdt(*(boost.signals2.detail.biu.invocation_state**)((nint)self + 12));
    }
    internal static void* arvv(boost.detail.bxe* self) => null;
    internal static void* arvw(boost.detail.bxe* self, type_info* type) => null;
    internal static void arvx(boost.detail.bxe* self)
    {
        asdr(*(boost.signals2.detail.bit.invocation_state**)((nint)self + 12));
    }
    internal static void* arvz(boost.detail.bxf* self) => null;
    internal static void* arwa(boost.detail.bxf* self, type_info* type) => null;
    internal static void arwb(boost.detail.bxf* self)
    {
        asdq(*(boost.signals2.detail.bis.invocation_state**)((nint)self + 12));
    }
    internal static void* arwd(boost.detail.bxg* self) => null;
    internal static void* arwe(boost.detail.bxg* self, type_info* type) => null;
    /// <summary>
    /// Hands the pointer at offset 12 to asdo, which deletes the critical section before freeing
    /// the memory.
    /// </summary>
    internal static void arwf(boost.detail.bxg* self)
    {
        asdo(*(boost.signals2.mutex**)((nint)self + 12));
    }
    internal static void* arwh(boost.detail.bxh* self) => null;
    internal static void* arwi(boost.detail.bxh* self, type_info* type) => null;
    internal static void arwj(boost.detail.bxh* self)
    {
        asdn(*(boost.signals2.detail.bir.invocation_state**)((nint)self + 12));
    }
    internal static void* arwl(boost.detail.bxi* self) => null;
    internal static void* arwm(boost.detail.bxi* self, type_info* type) => null;
    /// <summary>
    /// Hands the pointer at offset 12 to asdl, which tears down and frees a 20-byte block if it is
    /// non-null.
    /// </summary>
    internal static void arwn(boost.detail.bxi* self)
    {
        asdl(*(boost.signals2.detail.biu**)((nint)self + 12));
    }
    internal static void* arwp(boost.detail.bxj* self) => null;
    internal static void* arwq(boost.detail.bxj* self, type_info* type) => null;
    internal static void arwr(boost.detail.bxj* self)
    {
        asdk(*(boost.signals2.detail.apv**)((nint)self + 12));
    }
    internal static void* arwt(boost.detail.bxk* self) => null;
    internal static void* arwu(boost.detail.bxk* self, type_info* type) => null;
    internal static void arwv(boost.detail.bxk* self)
    {
        asdj(*(boost.signals2.detail.apu**)((nint)self + 12));
    }
    internal static void* arwx(boost.detail.bxl* self) => null;
    internal static void* arwy(boost.detail.bxl* self, type_info* type) => null;
    internal static void arwz(boost.detail.bxl* self)
    {
        asdi(*(boost.signals2.detail.bit**)((nint)self + 12));
    }
    internal static void* arxb(boost.detail.bxm* self) => null;
    internal static void* arxc(boost.detail.bxm* self, type_info* type) => null;
    internal static void arxd(boost.detail.bxm* self)
    {
        asdh(*(boost.signals2.detail.bis**)((nint)self + 12));
    }
    internal static void* arxf(boost.detail.bxn* self) => null;
    internal static void* arxg(boost.detail.bxn* self, type_info* type) => null;
    internal static void arxh(boost.detail.bxn* self)
    {
        asdg(*(boost.signals2.detail.bir**)((nint)self + 12));
    }
    /// <summary>
    /// Initialises a ten-byte record: n's 32-bit value at offset 0, a zeroed slot at offset 4, and
    /// two zero bytes at offsets 8 and 9. asce, asde and ascj later use offsets 4 and 9. The
    /// zeroing here is what lets ascj do nothing when no node was ever stored.
    /// </summary>
    internal static boost.unordered.detail.bxo* arxj(boost.unordered.detail.bxo* self, std.bsf* n)
    {
        *(int*)self = (int)n;
        *(int*)((nint)self + 4) = 0;
        *(byte*)((nint)self + 8) = 0;
        *(byte*)((nint)self + 9) = 0;
        return self;
    }
    /// <summary>
    /// Returns the address 16 bytes into the block, with no dereference.
    /// </summary>
    internal static void* arxk(boost.detail.bxp* self) => (void*)((nint)self + 16);
    internal static void* arxo(boost.detail.bxq* self) => null;
    internal static void* arxp(boost.detail.bxq* self, type_info* type) => null;
    /// <summary>
    /// Hands the pointer at offset 12 to ascy, which runs asho and frees 80 bytes when it is
    /// non-null.
    /// </summary>
    internal static void arxq(boost.detail.bxq* self)
    {
        ascy(*(Mivetix.Interpreter.Impl.StoredExpressionRecord**)((nint)self + 12));
    }
    internal static void* arxs(boost.detail.bxr* self) => null;
    internal static void* arxt(boost.detail.bxr* self, type_info* type) => null;
    internal static void arxu(boost.detail.bxr* self)
    {
        // Hands the pointer at offset 12 to ascx, which runs bnpx and frees 88 bytes when it is
        // non-null.
        ascx(*(Mivetix.ScriptContext**)((nint)self + 12));
    }
    internal static void* arxy(boost.detail.bxu* self) => null;
    internal static void* arxz(boost.detail.bxu* self, type_info* type) => null;
    internal static void* aryc(boost.detail.bxv* self) => null;
    internal static void* aryd(boost.detail.bxv* self, type_info* type) => null;
    internal static void* aryg(boost.detail.bxw* self) => null;
    internal static void* aryh(boost.detail.bxw* self, type_info* type) => null;
    internal static void aryi(boost.detail.bxw* self)
    {
        // Hands the pointer at offset 12 to asct, which runs ashn and frees 16 bytes when it is
        // non-null.
        asct(*(Mivetix.ScriptVerifier**)((nint)self + 12));
    }
    internal static void* aryk(boost.detail.bxx* self) => null;
    internal static void* aryl(boost.detail.bxx* self, type_info* type) => null;
    internal static void arym(boost.detail.bxx* self)
    {
        ascs(*(Mivetix.InterpreterSignals**)((nint)self + 12));
    }
    internal static void* aryo(boost.detail.bxy* self) => null;
    internal static void* aryp(boost.detail.bxy* self, type_info* type) => null;
    internal static void aryq(boost.detail.bxy* self)
    {
        ascr(*(Mivetix.ToolRegistry**)((nint)self + 12));
    }
    internal static void* arys(boost.detail.bxz* self) => null;
    internal static void* aryt(boost.detail.bxz* self, type_info* type) => null;
    internal static void* bsmm(boost.ug* self) => (void*)self;
    /// <summary>
    /// Derives a base from the table's first byte, adjusts it by one byte, and lets aqzo fill
    /// result, which is then returned.
    /// </summary>
    internal static boost.unordered.iterator_detail.bgl* aqfq(boost.unordered.detail.bsg* table, boost.unordered.iterator_detail.bgl* result, uint key_hash, int* k)
    {
        boost.unordered.detail.bte* adjusted;
        // The first byte of the table is an offset, and the base is table + that byte + 1. For a
        // first byte of 3, the base is table + 4 and adjusted becomes table + 5. Only a null base
        // yields a null adjusted pointer.
        boost.unordered.detail.bte* basePointer = (boost.unordered.detail.bte*)((nint)table + *(byte*)table + 1);
        if (basePointer != null)
        {
            adjusted = (boost.unordered.detail.bte*)((nint)basePointer + 1);
        }
        else
        {
            adjusted = null;
        }
        aqzo((boost.unordered.detail.bqh*)table, result, key_hash, k, (std.box*)adjusted);
        return result;
    }
    /// <summary>
    /// Takes the node out of the record: it reads the slot at offset 4, zeros it and returns the
    /// old value. After this, ascj sees 0 there and frees nothing, so the caller owns the node.
    /// </summary>
    internal static boost.unordered.detail.bio* asce(boost.unordered.detail.bxo* self)
    {
        int node = *(int*)((nint)self + 4);
        *(int*)((nint)self + 4) = 0;
        return (boost.unordered.detail.bio*)node;
    }
    /// <summary>
    /// Forwards to asch with the buffers and operation; the tag only selects this overload and is
    /// not read. The overload below does the same.
    /// </summary>
    internal static void ascf(boost.detail.function.function_buffer* in_buffer, boost.detail.function.function_buffer* out_buffer, boost.detail.function.functor_manager_operation_type op, boost.detail.function.function_obj_tag tag)
    {
        asch(in_buffer, out_buffer, op);
    }
    internal static void ascf(boost.detail.function.function_buffer* in_buffer, boost.detail.function.function_buffer* out_buffer, boost.detail.function.functor_manager_operation_type op, boost.mpl.hb tag)
    {
        asch(in_buffer, out_buffer, op);
    }
    /// <summary>
    /// Cleanup for a record set up by arxj. If a node is stored at offset 4, and the byte at offset
    /// 9 (set by asde) says a value was built inside it, that value is released first and then the
    /// 20-byte node is freed. A node removed by asce leaves 0 at offset 4, so nothing happens.
    /// </summary>
    internal static void ascj(boost.unordered.detail.bxo* self)
    {
        uint node = (uint)*(int*)((nint)self + 4);
        if (node != 0u)
        {
            if (*(byte*)((nint)self + 9) != 0)
            {
                // arsd is given node + 8 and itself reads 8 bytes further, so it checks node + 16,
                // the last four bytes of the 20-byte node.
                arsd((std.bgh*)(node + 8u));
            }
            // The node address is re-read from offset 4 rather than reusing node; the slot is not
            // written in between, so it is the same value.
            delete((void*)(*(int*)((nint)self + 4)), 20u);
        }
    }
    /// <summary>
    /// Each overload copies the 32-bit value of y into its own slot of x: offset 8 for this one, 12
    /// and 16 for the next two. Each returns x so several stores can be chained.
    /// </summary>
    internal static boost.exception_detail.bed* ascm(boost.exception_detail.bed* x, boost.rq* y)
    {
        *(int*)((nint)x + 8) = *(int*)y;
        return x;
    }
    internal static boost.exception_detail.bed* ascm(boost.exception_detail.bed* x, boost.rl* y)
    {
        *(int*)((nint)x + 12) = *(int*)y;
        return x;
    }
    internal static boost.exception_detail.bed* ascm(boost.exception_detail.bed* x, boost.ri* y)
    {
        *(int*)((nint)x + 16) = *(int*)y;
        return x;
    }
    /// <summary>
    /// Same slot layout as the ascm overloads, applied to this type: offsets 8, 12 and 16 by
    /// argument type, returning x.
    /// </summary>
    internal static boost.exception_detail.bec* asco(boost.exception_detail.bec* x, boost.rq* y)
    {
        *(int*)((nint)x + 8) = *(int*)y;
        return x;
    }
    internal static boost.exception_detail.bec* asco(boost.exception_detail.bec* x, boost.rl* y)
    {
        *(int*)((nint)x + 12) = *(int*)y;
        return x;
    }
    internal static boost.exception_detail.bec* asco(boost.exception_detail.bec* x, boost.ri* y)
    {
        *(int*)((nint)x + 16) = *(int*)y;
        return x;
    }
    /// <summary>
    /// Null-tolerant destroy: for a non-null x, ashl runs while the block is still allocated, and
    /// then the 56-byte block is freed. Passing null does nothing.
    /// </summary>
    internal static void ascr(Mivetix.ToolRegistry* x)
    {
        if (x != null)
        {
            ashl(x);
            delete((void*)x, 56u);
        }
    }
    /// <summary>
    /// Same destroy order as ascr: ashm first, then a 112-byte free.
    /// </summary>
    internal static void ascs(Mivetix.InterpreterSignals* x)
    {
        if (x != null)
        {
            ashm(x);
            delete((void*)x, 112u);
        }
    }
    internal static void asct(Mivetix.ScriptVerifier* x)
    {
        if (x != null)
        {
            ashn(x);
            delete((void*)x, 16u);
        }
    }
    /// <summary>
    /// Same destroy order as ascr: bnpx runs on x, then the 88-byte block is freed.
    /// </summary>
    internal static void ascx(Mivetix.ScriptContext* x)
    {
        if (x != null)
        {
            bnpx(x);
            delete((void*)x, 88u);
        }
    }
    /// <summary>
    /// Same destroy order as ascr: asho runs on x, then the 80-byte block is freed.
    /// </summary>
    internal static void ascy(Mivetix.Interpreter.Impl.StoredExpressionRecord* x)
    {
        if (x != null)
        {
            asho(x);
            delete((void*)x, 80u);
        }
    }
    internal static int* ascz(int* _Val) => _Val;
    internal static void asda(std.biq* allocator, int* _Ptr)
    {
    }
    internal static boost.detail.sp_any_pointer* asdb(boost.detail.sp_any_pointer* self, boost.bek* other) => self;
    internal static boost.detail.sp_any_pointer* asdc(boost.detail.sp_any_pointer* self, boost.bgn.run_custom_cleanup_function* other) => self;
    /// <summary>
    /// Fills the record after arxj. asiu runs on the constructor first, and then aslv places value
    /// at the node read from offset 4, plus 8. The flag byte at offset 9 is set last. If aslv
    /// fails, the flag stays 0, and ascj then frees only the node without releasing a half-built
    /// value.
    /// </summary>
    internal static void asde(boost.unordered.detail.bxo* constructor, std.bgh* value)
    {
        asiu(constructor);
        aslv(*(int*)((nint)constructor + 4) + 8, value);
        *(byte*)((nint)constructor + 9) = 1;
    }
    /// <summary>
    /// Same destroy order as ascr for 20-byte blocks: ashp runs and then the memory is freed. asdh
    /// through asdl repeat this with ashq, ashr, ashs, asht and ashu.
    /// </summary>
    internal static void asdg(boost.signals2.detail.bir* x)
    {
        if (x != null)
        {
            ashp(x);
            delete((void*)x, 20u);
        }
    }
    internal static void asdh(boost.signals2.detail.bis* x)
    {
        if (x != null)
        {
            ashq(x);
            delete((void*)x, 20u);
        }
    }
    internal static void asdi(boost.signals2.detail.bit* x)
    {
        if (x != null)
        {
            ashr(x);
            delete((void*)x, 20u);
        }
    }
    internal static void asdj(boost.signals2.detail.apu* x)
    {
        if (x != null)
        {
            ashs(x);
            delete((void*)x, 20u);
        }
    }
    internal static void asdk(boost.signals2.detail.apv* x)
    {
        if (x != null)
        {
            asht(x);
            delete((void*)x, 20u);
        }
    }
    internal static void asdl(boost.signals2.detail.biu* x)
    {
        if (x != null)
        {
            ashu(x);
            delete((void*)x, 20u);
        }
    }
    /// <summary>
    /// Equality compares only the first 32-bit word of f1 and f2 and reads no other bytes; the
    /// result is marshalled as one byte. asdp and asds use the same comparison.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool asdm(boost.signals2.detail.bbt* f1, boost.signals2.detail.bbt* f2, boost.mpl.hb tag) => *(int*)f1 == *(int*)f2;
    /// <summary>
    /// Same null-tolerant destroy, but for 16-byte blocks: ashv and then free. asdq, asdr and asdt
    /// match this with ashw, ashx and ashy.
    /// </summary>
    internal static void asdn(boost.signals2.detail.bir.invocation_state* x)
    {
        if (x != null)
        {
            ashv(x);
            delete((void*)x, 16u);
        }
    }
    /// <summary>
    /// x is used as a Windows CRITICAL_SECTION at offset 0. DeleteCriticalSection must run before
    /// the 24-byte block is freed, and no thread may still hold or wait on the section at that
    /// point.
    /// </summary>
    internal static void asdo(boost.signals2.mutex* x)
    {
        if (x != null)
        {
            DeleteCriticalSection((_RTL_CRITICAL_SECTION*)x);
            delete((void*)x, 24u);
        }
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool asdp(boost.signals2.detail.bbv* f1, boost.signals2.detail.bbv* f2, boost.mpl.hb tag) => *(int*)f1 == *(int*)f2;
    internal static void asdq(boost.signals2.detail.bis.invocation_state* x)
    {
        if (x != null)
        {
            ashw(x);
            delete((void*)x, 16u);
        }
    }
    internal static void asdr(boost.signals2.detail.bit.invocation_state* x)
    {
        if (x != null)
        {
            ashx(x);
            delete((void*)x, 16u);
        }
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool asds(boost.signals2.detail.bbx* f1, boost.signals2.detail.bbx* f2, boost.mpl.hb tag) => *(int*)f1 == *(int*)f2;
    internal static void asdt(boost.signals2.detail.biu.invocation_state* x)
    {
        if (x != null)
        {
            ashy(x);
            delete((void*)x, 16u);
        }
    }
    /// <summary>
    /// Destroys one alternative in place by running aoew on the storage cast to that type; the
    /// indices, visitor and fallback are not read. asdv and asdw do the same with aofa and with
    /// asly(storage, 0).
    /// </summary>
    internal static void asdu(int internal_which, boost.detail.variant.destroyer* visitor, void* storage, boost.anm* t, boost.anc.has_fallback_type_ fallback, int unused)
    {
        aoew((boost.anm*)storage);
    }
    internal static void asdv(int internal_which, boost.detail.variant.destroyer* visitor, void* storage, boost.anq* t, boost.anc.has_fallback_type_ fallback, int unused)
    {
        aofa((boost.anq*)storage);
    }
    internal static void asdw(int internal_which, boost.detail.variant.destroyer* visitor, void* storage, boost.signals2.detail.foreign_void_weak_ptr* t, boost.anc.has_fallback_type_ fallback, int unused)
    {
        asly((boost.signals2.detail.foreign_void_weak_ptr*)storage, 0u);
    }
    /// <summary>
    /// Calls ajjn without touching the storage; asdy below reaches the same call for its step.
    /// </summary>
    internal static void asdx(int internal_which, boost.detail.variant.destroyer* visitor, void* storage, boost.detail.variant.apply_visitor_unrolled* t, boost.anc.has_fallback_type_ fallback, int unused)
    {
        ajjn();
    }
    internal static void asdy(int internal_which, int logical_which, boost.detail.variant.destroyer* visitor, void* storage, boost.mpl.hb tag, boost.anc.has_fallback_type_ fallback, boost.mpl.nh* step, boost.detail.variant.ni* next)
    {
        ajjn();
    }
    /// <summary>
    /// Calls asgx with argument 1 only for non-null x, matching the step in arvp. asec, ased and
    /// asee do the same with asgy, asgz and asha.
    /// </summary>
    internal static void asdz(boost.signals2.detail.bjs* x)
    {
        if (x != null)
        {
            asgx(x, 1u);
        }
    }
    /// <summary>
    /// Frees x with a size of 1 and no other cleanup call.
    /// </summary>
    internal static void asea(boost.signals2.aqh* x)
    {
        delete((void*)x, 1u);
    }
    /// <summary>
    /// Stores the 32-bit value of the pointer _Arg in the first four bytes of self and returns
    /// self.
    /// </summary>
    internal static std.byk* aseb(std.byk* self, int* _Arg)
    {
        *(int*)self = (int)_Arg;
        return self;
    }
    internal static void asec(boost.signals2.detail.bjp* x)
    {
        if (x != null)
        {
            asgy(x, 1u);
        }
    }
    internal static void ased(boost.signals2.detail.bjo* x)
    {
        if (x != null)
        {
            asgz(x, 1u);
        }
    }
    internal static void asee(boost.signals2.detail.bjm* x)
    {
        if (x != null)
        {
            asha(x, 1u);
        }
    }
    /// <summary>
    /// Stores callable at offset 0 and _This_arg at offset 4, the reverse of their parameter order;
    /// exactArgs is not read.
    /// </summary>
    internal static std.bln* asef(std.bln* self, std._Exact_args_t exactArgs, std.hv* _This_arg, std.hv* callable)
    {
        *(int*)self = (int)callable;
        *(int*)((nint)self + 4) = (int)_This_arg;
        return self;
    }
    /// <summary>
    /// Stores the 32-bit value of the pointer _Arg at offset 0 of self and returns self for
    /// chaining.
    /// </summary>
    internal static std.byl* aseg(std.byl* self, Mivetix.LogOutputType.Type* _Arg)
    {
        *(int*)self = (int)_Arg;
        return self;
    }
    /// <summary>
    /// Identity accessor: returns _Arg with no dereference.
    /// </summary>
    internal static std.bnf** aset(std.bnf** _Arg) => _Arg;
}
