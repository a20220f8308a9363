/*
 * Low-level helpers for an expression tree made of tagged variants whose alternatives are pointers
 * to call, tool-call, expression and binary-operation nodes, plus growable arrays of 8-byte and
 * 88-byte elements. Variant dispatch reads a signed discriminator at the variant's start, turns it
 * into a logical index and forwards the storage address to a per-alternative handler. Handlers for
 * the azx visitor all end in ansv or anud, which write into the stream found 16 bytes into the
 * Visitor. Array helpers keep three pointers (first, last, end of storage) at offsets 0, 4 and 8;
 * allocation, growth, construction and destruction go through them in that order.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using BinaryOpExpression = Mivetix.AST.BinaryOpExpression;
using CallExpressionContent = Mivetix.AST.CallExpressionContent;
using ExpressionNode = Mivetix.AST.ExpressionNode;
using InternalMethodRegistrar = Mivetix.InternalMethodRegistrar;
using ToolCallExpressionContent = Mivetix.AST.ToolCallExpressionContent;
using ToolMethodArgument = Mivetix.ToolMethodArgument;
using Visitor = Mivetix.ad.Visitor;

internal partial class Module1
{
    /// <summary>
    /// Unwraps a boost.nl wrapper by reading the node pointer stored in its first field; bsnv,
    /// bsnw, bsnx, bsny and bsnz do the same for their wrapper types.
    /// </summary>
    internal static unsafe ExpressionNode*
        bsnu(boost.nl* wrapper) => *(ExpressionNode**)wrapper;

    internal static unsafe BinaryOpExpression*
        bsnv(boost.nm* wrapper) => *(BinaryOpExpression**)wrapper;

    internal static unsafe CallExpressionContent*
        bsnw(boost.nj* wrapper) => *(CallExpressionContent**)wrapper;

    internal static unsafe ToolCallExpressionContent*
        bsnx(boost.nk* wrapper) => *(ToolCallExpressionContent**)wrapper;

    internal static unsafe ExpressionNode* bsny(boost.nl* wrapper) => *(
        ExpressionNode**)wrapper;

    internal static unsafe BinaryOpExpression* bsnz(boost.nm* wrapper)=>
            *(BinaryOpExpression**)wrapper;

    internal static unsafe void anpj(boost.detail.variant.avs* visitor,
        CallExpressionContent* operand, int unused)
        => almx(*(int*)visitor, operand);

    internal static unsafe void anpk(boost.detail.variant.avs* visitor,
        ToolCallExpressionContent* operand, int unused)
        => almx(*(int*)visitor, operand);

    internal static unsafe void anpm(boost.detail.variant.avs* visitor,
        BinaryOpExpression* operand, int unused)
        => almx(*(int*)visitor, operand);

    internal static unsafe void anqz(boost.detail.variant.avp* visitor,
        CallExpressionContent* operand, int unused)
        => almz(*(int*)visitor, operand);

    internal static unsafe void anra(boost.detail.variant.avp* visitor,
        ToolCallExpressionContent* operand, int unused)
        => almz(*(int*)visitor, operand);

    internal static unsafe void anrc(boost.detail.variant.avp* visitor,
        BinaryOpExpression* operand, int unused)
        => almz(*(int*)visitor, operand);

    internal static unsafe void anpv(boost.detail.variant.avo* visitor,
        CallExpressionContent* operand, int unused)
        => almx(*(int*)visitor, operand);

    internal static unsafe void anpw(boost.detail.variant.avo* visitor,
        ToolCallExpressionContent* operand, int unused)
        => almx(*(int*)visitor, operand);

    internal static unsafe void anpy(boost.detail.variant.avo* visitor,
        BinaryOpExpression* operand, int unused)
        => almx(*(int*)visitor, operand);

    internal static unsafe void anrd(boost.detail.variant.avn* visitor,
        CallExpressionContent* operand, int unused)
        => allz(*(int*)visitor, operand);

    internal static unsafe void anre(boost.detail.variant.avn* visitor,
        ToolCallExpressionContent* operand, int unused)
        => allz(*(int*)visitor, operand);

    internal static unsafe void anrf(boost.detail.variant.avn* visitor,
        ExpressionNode* operand, int unused)
        => allz(*(int*)visitor, operand);

    internal static unsafe void anrg(boost.detail.variant.avn* visitor,
        BinaryOpExpression* operand, int unused)
        => allz(*(int*)visitor, operand);

    internal static unsafe int anrh(boost.ane* variant, boost.ane.convert_copy_into* visitor)
    {
        // The discriminator is stored as a signed int at offset 0 and the alternative's storage
        // begins 4 bytes later.
        int which = *(int*)variant;
        // A negative discriminator is mapped back to its logical index by -1 - which, so -3
        // becomes 2, while 0 and positive values are kept; both forms are passed on so the callee
        // can tell the two cases apart.
        int logical_which = ((which < 0) ? (-1 - which) : which);
        return ansa(which, logical_which, visitor, (void*)((nint)variant + 4),
            default(boost.mpl.gy), default(boost.ane.has_fallback_type_), null,
            null);
    }

    internal static unsafe boost.ane* anri(boost.ane* _Val) => _Val;
    internal static unsafe boost.ann* anrj(boost.ann* _Val) => _Val;
    internal static unsafe void* anrk(boost.ann* _It) => _It;
    internal static unsafe std.nr* anrl(std.nr* _Arg) => _Arg;

    internal static unsafe ExpressionNode* anrn(ExpressionNode** _It) {

        return *(ExpressionNode**)_It;
    }

    /// <summary>
    /// Copies the write cursor at offset 4 into offset 0 and returns it, so both fields end up
    /// holding the same position.
    /// </summary>
    internal static unsafe ExpressionNode* anro(std.axw* self)
    {
        ExpressionNode* _Ptr = *(ExpressionNode**)((nint)self + 4);
        *(ExpressionNode**)self = _Ptr;
        return _Ptr;
    }

    /// <summary>
    /// Sets up a construction cursor: offsets 0 and 4 both start at _Dest, and the allocator
    /// pointer goes at offset 8.
    /// </summary>
    internal static unsafe std.axw* anrq(std.axw* self, ExpressionNode* _Dest, std.nr* _Al_)
    {
        *(ExpressionNode**)self = _Dest;
        *(ExpressionNode**)((nint)self + 4) = _Dest;
        *(std.nr**)((nint)self + 8) = _Al_;
        return self;
    }

    internal static unsafe int anrw(int internal_which, int logical_which,
        boost.ane.convert_copy_into* visitor, void* storage)
        => ansa(internal_which, logical_which, visitor, storage,
            default(boost.mpl.gy), default(boost.ane.has_fallback_type_), null,
            null);

    /// <summary>
    /// Copy-constructs one 48-byte ExpressionNode at the cursor kept at offset 4, then moves that
    /// cursor forward by 48 bytes to the next slot.
    /// </summary>
    internal static unsafe void anrx(std.axw* self, ExpressionNode* source)
    {
        ExpressionNode* _Dest = *(ExpressionNode**)((nint)self + 4);
        *(int*)_Dest = *(int*)source;
        ajlg((boost.gz*)((nint)_Dest + 8), (boost.gz*)((nint)source + 8));
        *(ExpressionNode**)((nint)self + 4) = (ExpressionNode*)((nint)_Dest + 48);
    }

    internal static unsafe int bson(void* dest, bool* operand) {
        *(bool*)dest = *operand;
        return 0;
    }

    internal static unsafe ExpressionNode* ansb(ExpressionNode* _Arg) => _Arg;

    /// <summary>
    /// Same two-step copy as anrx (leading int, then ajlg on the +8 payload), but into a given slot
    /// and without moving any cursor.
    /// </summary>
    internal static unsafe void ansc(std.nr* allocator, ExpressionNode* _Ptr,
        ExpressionNode* source)
    {
        *(int*)_Ptr = *(int*)source;
        ajlg((boost.gz*)((nint)_Ptr + 8), (boost.gz*)((nint)source + 8));
    }

    /// <summary>
    /// Used when the dispatched index matches no alternative: it calls ajjn and returns 0; ansh
    /// does the same for the other dispatch shape.
    /// </summary>
    internal static unsafe int ansg(int which, boost.ane.convert_copy_into* visitor,
        void* storage, boost.detail.variant.apply_visitor_unrolled* step,
        boost.ane.has_fallback_type_ fallback, int unused) {
        ajjn();
        return 0;
    }

    internal static unsafe int ansh(int internal_which, int logical_which,
        boost.ane.convert_copy_into* visitor, void* storage, boost.mpl.hb tag,
        boost.ane.has_fallback_type_ fallback, boost.mpl.nh* which,
        boost.detail.variant.ni* step) {
        ajjn();
        return 0;
    }

    internal static unsafe void* ansi(ExpressionNode* _It) => _It;
    /// <summary>
    /// Placement form: returns _Where unchanged, so the object is built in memory the caller
    /// already owns and no allocation happens.
    /// </summary>
    internal static unsafe void* @new(uint size, void* _Where,
        ad.__clr_placement_new_t tag) => _Where;

    /// <summary>
    /// Processes the sub-object at offset 104 in two steps, antg then bsbw, in that order; ansy
    /// applies the same sequence to a Visitor.
    /// </summary>
    internal static unsafe void ansu(std.zx* self)
    {
        std.zx* _Val = (std.zx*)((nint)self + 104);
        antg(_Val);
        bsbw((std.jv*)_Val);
    }

    /// <summary>
    /// Writes variableRef into the stream held 16 bytes into the Visitor; every azx handler below
    /// ends here or in anud on that same stream.
    /// </summary>
    internal static unsafe void ansv(Visitor* self, std.hv* variableRef)
    {
        anud((std.ja*)((nint)self + 16), variableRef);
    }

    internal static unsafe Visitor* ansx(Visitor* self)
    {
        // Passes the Visitor to anth as a std.zx with argument 1 and returns the same pointer so
        // calls can be chained.
        anth((std.zx*)self, 1);
        return self;
    }

    internal static unsafe void ansy(Visitor* self)
    {
        Visitor* _Val = (Visitor*)((nint)self + 104);
        antg((std.zx*)_Val);
        bsbw((std.jv*)_Val);
    }

    /// <summary>
    /// Puts one character back into the buffer. The read pointer must be non-null and past the
    /// buffer start, and _Meta must be -1, equal the byte just before the pointer, or bit 2 of the
    /// flags at +60 must be clear; otherwise it returns -1.
    /// </summary>
    internal static unsafe int antc(std.kx* self, int _Meta)
    {
        if (bsck((std.kd*)self) != null && (nuint)bsck((std.kd*)self) > (nuint)bscl((std.kd*)self) &&
            (_Meta == -1 || (sbyte)_Meta == *(sbyte*)((nint)bsck((std.kd*)self) - 1) ||
            (*(int*)((nint)self + 60) & 2) == 0))
        {
            // The buffer position is changed first; only when _Meta is not -1 is that byte then
            // written through the pointer bsck returns.
            bsch((std.kd*)self, -1);
            if ((uint)_Meta != uint.MaxValue) {
                *bsck((std.kd*)self) = (sbyte)_Meta;
            }
            // A put-back of -1 leaves the byte unchanged and reports 0, so a successful call never
            // returns -1.
            return ((_Meta == -1) ? 0 : _Meta);
        }

        return -1;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool antk(std.ja.sentry* self) => *(byte*)((nint)self + 4) != 0;
    internal static unsafe sbyte* antn(sbyte* _Val) => _Val;

    /// <summary>
    /// Adds the two 64-bit halves at offsets 0 and 8, for example 100 and 20 give 120.
    /// </summary>
    internal static unsafe long anto(std.kw* self)
    {
        return *(long*)((nint)self + 8) + *(long*)self;
    }

    internal static int antt() => -1;
    /// <summary>
    /// Maps -1 to 0 and returns any other value unchanged.
    /// </summary>
    internal static unsafe int antu(int* _Meta) {
        int num = *_Meta;
        return ((num == -1) ? 0 : num);
    }

    [return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool antv(int* _Left, int* _Right) => *_Left ==
        *_Right;
    /// <summary>
    /// Reads the character through a byte pointer, so the result always lies in 0..255; an sbyte of
    /// -1 becomes 255 rather than -1.
    /// </summary>
    internal static unsafe int antw(sbyte* _Ch) => *(byte*)_Ch;
    internal static unsafe sbyte antx(int* _Meta) => (sbyte)(*_Meta);
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool anty(sbyte* _Left, sbyte* _Right) => *_Left ==
        *_Right;

    /// <summary>
    /// Turns a mode bit set into a different flag set. Bit 1 clear adds 4, bit 2 clear adds 2, bit
    /// 8 adds 8, bit 4 adds 0x10. For example mode 1 gives 2, mode 0 gives 6, and mode 10 (8|2)
    /// gives 4|8 = 12.
    /// </summary>
    internal static int anub(int _Mode)
    {
        int num = 0;
        int num2;
        if ((_Mode & 1) != 0)
        {
            num2 = num;
        }
        else
        {
            num2 = 4;
        }

        num = num2;
        if ((_Mode & 2) == 0)
            num |= 2;
        if ((_Mode & 8) != 0)
            num |= 8;
        if ((_Mode & 4) != 0)
            num |= 0x10;
        return num;
    }

    /// <summary>
    /// Writes a string's characters to _Ostr through anul, using the length stored at +16.
    /// </summary>
    internal static unsafe std.ja* anud(std.ja* _Ostr, std.hv* _Str) {
        uint _Count = *(uint*)((nint)_Str + 16);
        sbyte* str = (sbyte*)_Str;
        // Small-buffer layout: a capacity at +20 above 15 means the characters are in a separate
        // block whose pointer is at offset 0; otherwise they sit inline from offset 0. Capacity 15
        // reads inline, capacity 31 follows the pointer.
        if ((uint)15 < (uint)(*(int*)((nint)_Str + 20)))
            str = *(sbyte**)_Str;
        return anul(_Ostr, str, _Count);
    }

    /// <summary>
    /// Returns whichever holder points to the higher address, compared as uint; on equal addresses
    /// _Left is returned.
    /// </summary>
    internal static unsafe sbyte** anug(sbyte** _Left, sbyte** _Right) => ((
        (uint)(*(sbyte**)_Left) >= (uint)(*(sbyte**)_Right)) ? _Left : _Right);

    internal static unsafe std.kx* anuh(std.kx* _Val) => _Val;
    internal static unsafe sbyte* anui(sbyte* _Val) => _Val;
    /// <summary>
    /// Same inline-or-pointer choice as anud, but returns the character pointer instead of writing
    /// the text.
    /// </summary>
    internal static unsafe sbyte* anuk(std.hv* self)
    {
        sbyte* _Ptr = (sbyte*)self;
        if ((uint)15 < *(uint*)((nint)self + 20))
            _Ptr = *(sbyte**)self;
        return _Ptr;
    }

    internal static unsafe std.km* anun(std.km* _Arg) => _Arg;
    /// <summary>
    /// Stores the Visitor pointer as the first field, which every azx handler below reads back with
    /// *(Visitor**).
    /// </summary>
    internal static unsafe boost.detail.variant.azx* anuo(boost.detail.variant.azx* self,
        Visitor* visitor)
    {
        *(Visitor**)self = visitor;
        return self;
    }

    /// <summary>
    /// Dispatches over a boost.gz variant. Here the storage starts 8 bytes after the discriminator,
    /// not 4 as in boost.ane.
    /// </summary>
    internal static unsafe void anup(boost.gz* variant, boost.detail.variant.azx* visitor) {
        int which = *(int*)variant;
        int logical_which = ((which < 0) ? (-1 - which) : which);
        anur(which, logical_which, visitor, (void*)((nint)variant + 8),
            default(boost.mpl.gy), default(boost.gz.has_fallback_type_), null,
            null);
    }

    internal static unsafe void anuq(int internal_which, int logical_which,
        boost.detail.variant.azx* visitor, void* storage)
        => anur(internal_which, logical_which, visitor, storage,
            default(boost.mpl.gy), default(boost.gz.has_fallback_type_), null,
            null);

    /// <summary>
    /// The std.hv alternative goes straight to anud on the Visitor's stream at +16; pointer
    /// alternatives go through ansv instead.
    /// </summary>
    internal static unsafe void anut(int internal_which, boost.detail.variant.azx* visitor,
        void* storage, std.hv* t, boost.gz.has_fallback_type_ fallback, int unused)
            => anud((std.ja*)((nint)(*(Visitor**)visitor) + 16), (std.hv*)storage);

    /// <summary>
    /// Storage holds a pointer to the node, so it is read through once before being passed to ansv;
    /// anuv, anuw and anux do the same for their node types.
    /// </summary>
    internal static unsafe void anuu(int internal_which, boost.detail.variant.azx* visitor,
        void* storage, boost.nj* t, boost.gz.has_fallback_type_ fallback,
        int unused)
        => ansv(*(Visitor**)visitor, *(CallExpressionContent**)storage);

    internal static unsafe void anuv(int internal_which, boost.detail.variant.azx* visitor,
        void* storage, boost.nk* t, boost.gz.has_fallback_type_ fallback,
        int unused)
        => ansv(*(Visitor**)visitor, *(ToolCallExpressionContent**)storage);

    internal static unsafe void anuw(int internal_which, boost.detail.variant.azx* visitor,
        void* storage, boost.nl* t, boost.gz.has_fallback_type_ fallback,
        int unused)
        => ansv(*(Visitor**)visitor, *(ExpressionNode**)storage);

    internal static unsafe void anux(int internal_which, boost.detail.variant.azx* visitor,
        void* storage, boost.nm* t, boost.gz.has_fallback_type_ fallback,
        int unused)
        => ansv(*(Visitor**)visitor, *(BinaryOpExpression**)storage);

    /// <summary>
    /// Fallback for an index past the last alternative: it only calls ajjn; anuz does the same for
    /// the other dispatch shape.
    /// </summary>
    internal static unsafe void anuy(int which, boost.detail.variant.azx* visitor,
        void* storage, boost.detail.variant.apply_visitor_unrolled* step,
        boost.gz.has_fallback_type_ fallback, int unused) {
        ajjn();
    }

    internal static unsafe void anuz(int internal_which, int logical_which,
        boost.detail.variant.azx* visitor, void* storage, boost.mpl.hb tag,
        boost.gz.has_fallback_type_ fallback, boost.mpl.nh* which,
        boost.detail.variant.ni* step) {
        ajjn();
    }

    internal static unsafe void anvb(int internal_which, boost.detail.variant.azx* visitor,
        void* storage, std.hv* t, boost.mpl.hb tag)
        => anud((std.ja*)((nint)(*(Visitor**)visitor) + 16), (std.hv*)storage);

    internal static unsafe void anvc(int internal_which, boost.detail.variant.azx* visitor,
        void* storage, boost.nj* t, boost.mpl.hb tag)
        => ansv(*(Visitor**)visitor, *(CallExpressionContent**)storage);

    internal static unsafe void anvd(int internal_which, boost.detail.variant.azx* visitor,
        void* storage, boost.nk* t, boost.mpl.hb tag)
        => ansv(*(Visitor**)visitor, *(ToolCallExpressionContent**)storage);

    internal static unsafe void anve(int internal_which, boost.detail.variant.azx* visitor,
        void* storage, boost.nl* t, boost.mpl.hb tag)
        => ansv(*(Visitor**)visitor, *(ExpressionNode**)storage);

    internal static unsafe void anvf(int internal_which, boost.detail.variant.azx* visitor,
        void* storage, boost.nm* t, boost.mpl.hb tag)
        => ansv(*(Visitor**)visitor, *(BinaryOpExpression**)storage);

    /// <summary>
    /// Direct visitor call for a string operand, which is written to the Visitor's stream at +16
    /// without going through ansv.
    /// </summary>
    internal static unsafe void anvh(boost.detail.variant.azx* self, std.hv* operand,
        int unused)
    {
        anud((std.ja*)((nint)(*(Visitor**)self) + 16), operand);
    }

    /// <summary>
    /// Wrapper operands hold the node pointer in their first field, so they are read through once;
    /// anvm to anvp further down receive the node pointer directly.
    /// </summary>
    internal static unsafe void anvi(boost.detail.variant.azx* self, boost.nj* operand,
        int unused)
    {
        ansv(*(Visitor**)self, *(CallExpressionContent**)operand);
    }

    internal static unsafe void anvj(boost.detail.variant.azx* self, boost.nk* operand,
        int unused)
    {
        ansv(*(Visitor**)self, *(ToolCallExpressionContent**)operand);
    }

    internal static unsafe void anvk(boost.detail.variant.azx* self, boost.nl* operand,
        int unused)
    {
        ansv(*(Visitor**)self, *(ExpressionNode**)operand);
    }

    internal static unsafe void anvl(boost.detail.variant.azx* self, boost.nm* operand,
        int unused)
    {
        ansv(*(Visitor**)self, *(BinaryOpExpression**)operand);
    }

    internal static unsafe void anvm(boost.detail.variant.azx* self,
        CallExpressionContent* operand, int unused)
    {
        ansv(*(Visitor**)self, operand);
    }

    internal static unsafe void anvn(boost.detail.variant.azx* self,
        ToolCallExpressionContent* operand, int unused)
    {
        ansv(*(Visitor**)self, operand);
    }

    internal static unsafe void anvo(boost.detail.variant.azx* self,
        ExpressionNode* operand, int unused)
    {
        ansv(*(Visitor**)self, operand);
    }

    internal static unsafe void anvp(boost.detail.variant.azx* self,
        BinaryOpExpression* operand, int unused)
    {
        ansv(*(Visitor**)self, operand);
    }

    internal static unsafe void* @new(uint size, void* _Where,
        dp.__clr_placement_new_t tag) => _Where;

    /// <summary>
    /// The std.baf array lives 4 bytes into the registrar, with its first/last/end pointers at
    /// registrar offsets 4, 8 and 12.
    /// </summary>
    internal static unsafe std.baf* anvz(InternalMethodRegistrar* self) =>
        (std.baf*)((nint)self + 4);

    /// <summary>
    /// Appends _Val. If last (offset 4) differs from end of storage (offset 8), there is room and
    /// anwh is called; otherwise anxu gets the current last position. anwg below is identical.
    /// </summary>
    internal static unsafe void anwf(std.baf* self, boost.anv* _Val) {
        uint num = *(uint*)((nint)self + 4);
        if (num != *(uint*)((nint)self + 8))
        {
            anwh(self, _Val);
        }
        else
        {
            anxu(self, num, _Val);
        }

        return;
    }

    internal static unsafe void anwg(std.baf* self, boost.anv* _Val) {
        uint num = *(uint*)((nint)self + 4);
        if (num != *(uint*)((nint)self + 8))
        {
            anwh(self, _Val);
        }
        else
        {
            anxu(self, num, _Val);
        }

        return;
    }

    internal static unsafe void anwi(std.baf* self) => anwr(self);
    /// <summary>
    /// Puts the array into its empty state: first, last and end are all zero, so size and capacity
    /// are both 0.
    /// </summary>
    internal static unsafe std.baf* anwj(std.baf* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return self;
    }

    internal static unsafe void anwk(boost.bag* self)
    {
        anxc((boost.optional_detail.baj*)self);
    }

    [SpecialName]
    internal static unsafe boost.bag* anwl(boost.bag* self, boost.bag* rhs)
    {
        anwt((boost.optional_detail.baj*)self, (boost.optional_detail.baj*)rhs);
        return self;
    }

    internal static unsafe void anwm(std.aom* self) {
        anwv(self);
        return;
    }

    /// <summary>
    /// Calls anwv only when the first field is nonzero, so a zero value results in no call.
    /// </summary>
    internal static unsafe void anwo(std.bah* self) {
        uint buffer = *(uint*)self;
        if ((buffer != 0))
        {
            anwv(buffer);
        }
    }

    internal static unsafe std.bai* anwp(std.baf* self)
    {
        return (std.bai*)self;
    }

    internal static unsafe void anwq(std.baf* self, boost.anv* _First, boost.anv* _Last) {
        return;
    }

    internal static unsafe void anws(boost.optional_detail.baj* self)
    {
        anxc(self);
    }

    /// <summary>
    /// Copy-assigns an optional-like holder whose has-value flag is the byte at offset 0 and whose
    /// ExpressionNode is at +8. The flag is cleared first and set again only after the value has
    /// been copied.
    /// </summary>
    [SpecialName]
    internal static unsafe boost.optional_detail.baj* anwt(boost.optional_detail.baj* self,
        boost.optional_detail.baj* rhs) {
        *(bool*)self = false;
        // An empty rhs leaves self marked empty; the node bytes at +8 are not touched.
        if (*(byte*)rhs != 0)
        {
            ExpressionNode* source = (ExpressionNode*)((nint)rhs + 8);
            ExpressionNode* target = (ExpressionNode*)((nint)self + 8);
            *(int*)target = *(int*)source;
            ajlg((boost.gz*)((nint)target + 8), (boost.gz*)((nint)source + 8));
            *(bool*)self = true;
        }

        return self;
    }

    internal static unsafe std.bak* anwu(std.aom* self) {
        return (std.bak*)self;
    }

    /// <summary>
    /// Allocates room for _Newcapacity arguments of 88 bytes each and starts the array empty: first
    /// and last both point at the new block.
    /// </summary>
    internal static unsafe void anww(std.aom* self, uint _Newcapacity)
    {
        ToolMethodArgument* _Ptr = anxh((std.bak*)self, _Newcapacity);
        *(ToolMethodArgument**)self = _Ptr;
        *(ToolMethodArgument**)((nint)self + 4) = _Ptr;
        *(ToolMethodArgument**)((nint)self + 8) = (ToolMethodArgument*)(
            (nint)_Ptr + (int)_Newcapacity * 88);
    }

    internal static unsafe std.bak* anwx(std.bak* self, std.bak* _Al) => self;

    internal static unsafe std.bai* anwy(std.bam* self) {
        return (std.bai*)self;
    }

    /// <summary>
    /// Walks the 8-byte elements from _First to _Last and calls ajiz on the uint at +4 of each
    /// element where it is nonzero; anxy, anzc and anyt use the same per-element rule.
    /// </summary>
    internal static unsafe void anwz(std.baf* self, boost.anv* _First, boost.anv* _Last)
    {
        boost.anv* i = _First;
        if (_First != _Last)
        {
            do
            {
                uint _Tags = *(uint*)((nint)i + 4);
                if ((_Tags != 0))
                {
                    ajiz(_Tags);
                }

                i = (boost.anv*)((nint)i + 8);
            }
            while (i != _Last);
        }

        return;
    }

    /// <summary>
    /// Returns the address of the stored value at +8 without checking the flag; anxe reads that
    /// flag. anxm, anxn and bssa below behave the same way.
    /// </summary>
    internal static unsafe ExpressionNode* anxb(boost.optional_detail.baj* self) {
        return (ExpressionNode*)((nint)self + 8);
    }

    /// <summary>
    /// Builds the value in place at +8 (leading int, then ajlg on the payload) and only then marks
    /// the holder as filled.
    /// </summary>
    internal static unsafe void anxd(boost.optional_detail.baj* self, ExpressionNode* val)
    {
        ExpressionNode* value = (ExpressionNode*)((nint)self + 8);
        *(int*)value = *(int*)val;
        ajlg((boost.gz*)((nint)value + 8), (boost.gz*)((nint)val + 8));
        *(bool*)self = true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool anxe(boost.optional_detail.baj* self) => *(byte*)self != 0;
    internal static unsafe std.bak* anxf(std.ban* self) => (std.bak*)self;
    internal static unsafe std.bak* bsrt(std.aom* self) => (std.bak*)self;

    /// <summary>
    /// Calls anza on each 88-byte argument in [_First, _Last); an empty range makes no calls.
    /// </summary>
    internal static unsafe void anxg(std.aom* self, ToolMethodArgument* _First,
        ToolMethodArgument* _Last)
    {
        ToolMethodArgument* i = _First;
        if (_First != _Last)
        {
            do
            {
                anza(i);
                i = (ToolMethodArgument*)((nint)i + 88);
            }
            while (i != _Last);
        }

        return;
    }

    /// <summary>
    /// Allocates raw storage for _Count arguments of 88 bytes. Counts above 48806446 call ajhi
    /// first; 48806446 * 88 = 4294967248, which still fits in a uint.
    /// </summary>
    internal static unsafe ToolMethodArgument* anxh(std.bak* self, uint _Count)
    {
        if ((_Count > 48806446))
        {
            ajhi();
        }

        uint _Bytes = _Count * 88u;
        void* block;
        // Allocation path depends on size: 4096 bytes or more go to ajqv, smaller nonzero sizes to
        // @new, and zero bytes give null. For example 47 arguments (4136 bytes) use ajqv, and 46
        // (4048 bytes) use @new.
        if (_Bytes >= 0x1000)
            block = ajqv(_Bytes);
        else if (_Bytes != 0)
            block = @new(_Bytes);
        else
            block = null;
        return (ToolMethodArgument*)block;
    }

    internal static unsafe void* anxj(boost.optional_detail.bao* self) => (void*)self;

    internal static unsafe ExpressionNode* anxl(boost.optional_detail.baj* self,
        ExpressionNode* p, boost.mpl.gy tag)
        => p;

    internal static unsafe ExpressionNode* anxm(boost.optional_detail.baj* self) {
        return (ExpressionNode*)((nint)self + 8);
    }

    internal static unsafe std.bak* bsrx(std.ban* self) => (std.bak*)self;
    internal static unsafe void* bsry(boost.optional_detail.bao* self) => (void*)self;
    internal static unsafe ExpressionNode* anxn(boost.optional_detail.baj* self)
    {
        return (ExpressionNode*)((nint)self + 8);
    }

    internal static unsafe ExpressionNode* anxo(boost.optional_detail.baj* self,
        ExpressionNode* p, boost.mpl.gy tag)
        => p;

    internal static unsafe ExpressionNode* bssa(boost.optional_detail.baj* self) {
        return (ExpressionNode*)((nint)self + 8);
    }

    internal static unsafe boost.anv* anxq(boost.anv* _Arg) => _Arg;
    internal static unsafe boost.anv* anxr(boost.anv* _Arg) => _Arg;
    internal static unsafe boost.anv* anxs(boost.anv* _Ptr) => _Ptr;
    internal static unsafe std.bam* anxv(std.bam* self, std._Zero_then_variadic_args_t tag)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return self;
    }

    /// <summary>
    /// Zeroes the three pointers; _Val1 is not read or stored.
    /// </summary>
    internal static unsafe std.ban* anxw(std.ban* self, std._One_then_variadic_args_t tag
        , std.bak* _Val1){
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return self;
    }

    internal static unsafe ToolMethodArgument* anxx(std.aom* self, ToolMethodArgument*
        _First, ToolMethodArgument* _Last, ToolMethodArgument* _Dest)
        => anyr(_First, _Last, _Dest, (std.bak*)self);

    internal static unsafe void anxy(boost.anv* _First, boost.anv* _Last, std.bai* _Al) {
        if ((_First != _Last))
        {
            do
            {
                uint _Tags = *(uint*)((nint)_First + 4);
                if ((_Tags != 0))
                {
                    ajiz(_Tags);
                }

                _First = (boost.anv*)((nint)_First + 8);
            }
            while (_First != _Last);
        }

        return;
    }

    internal static unsafe void anxz(ToolMethodArgument* _First,
        ToolMethodArgument* _Last, std.bak* _Al) {
        if ((_First != _Last))
        {
            do
            {
                anza(_First);
                _First = (ToolMethodArgument*)((nint)_First + 88);
            }
            while (_First != _Last);
        }

        return;
    }

    /// <summary>
    /// Same bound as anxh, returning the byte size; for example 10 arguments give 880.
    /// </summary>
    internal static uint anya(uint _Count) {
        if ((_Count > 48806446))
        {
            ajhi();
        }

        return _Count * 88u;
    }

    internal static unsafe std.baq* anyb(std.baq* self) {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return self;
    }

    /// <summary>
    /// Works out the new capacity for the 8-byte array. The current capacity is (end - first)
    /// &gt;&gt; 3, and growth is by half, capped at 536870911.
    /// </summary>
    internal static unsafe uint anye(std.baf* self, uint _Newsize) {
        uint num = ((uint)(int)(*(uint*)((nint)self + 8) - *(uint*)self) >> 3);
        // This check stops num + num / 2 from going past the cap; at or near the cap the result is
        // 536870911 itself.
        if (num <= 536870911 - (num >> 1))
        {
            uint b = (num >> 1) + num;
            uint num2;
            // The grown size is used unless the request is larger. With capacity 10 the grown size
            // is 15: a request for 12 gives 15, and a request for 20 gives 20.
            if (b < _Newsize)
            {
                num2 = _Newsize;
            }
            else
            {
                num2 = b;
            }

            return num2;
        }

        return 536870911;
    }

    internal static unsafe void anyf(std.baf* self, boost.anv* _First, boost.anv* _Last, boost.anv* _Dest) { anyw(_First, _Last, _Dest, (std.bai*)self); }
    internal static unsafe boost.anv* anyg(std.baf* self, boost.anv* _First, boost.anv* _Last, boost.anv* _Dest)
        => anyw(_First, _Last, _Dest, (std.bai*)self);

    internal static unsafe uint anyh(std.baf* self) => 536870911;
    /// <summary>
    /// Same allocation split as anxh but for 8-byte elements, so 512 elements (4096 bytes) is the
    /// first count that goes through ajqv.
    /// </summary>
    internal static unsafe boost.anv* anyi(std.bai* self, uint _Count) {
        if ((_Count > 536870911))
        {
            ajhi();
        }

        uint numBytes = _Count * 8u;
        void* block;
        if (numBytes >= 0x1000)
            block = ajqv(numBytes);
        else if (numBytes != 0)
            block = @new(numBytes);
        else
            block = null;
        return (boost.anv*)block;
    }

    internal static unsafe std.bai* anyj(std.bai* self) => self;
    internal static unsafe std.azg* anyk(std.azg* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return self;
    }

    internal static unsafe std.bai* bsrr(std.baf* self) => (std.bai*)self;

    internal static unsafe void anyl(std.baf* self, boost.anv* _First, boost.anv* _Last,
        boost.anv* _Dest, std.gw tag)
        => anyw(_First, _Last, _Dest, (std.bai*)self);

    /// <summary>
    /// Capacity in elements, taken from the end-of-storage field at +8, not from the last pointer
    /// at +4.
    /// </summary>
    internal static unsafe uint anym(std.baf* self)
        => ((uint)(int)(*(uint*)((nint)self + 8) - *(uint*)self) >> 3);

    internal static unsafe uint anyn(std.bai* allocator) => 536870911;
    internal static unsafe std.bai* bsru(std.bam* self) {
        return (std.bai*)self;
    }

    internal static unsafe void* anyp(boost.anv* _It){
        return (void*)_It;
    }

    internal static unsafe std.bak* anyq(std.bak* _Arg) {
        return _Arg;
    }

    internal static unsafe ToolMethodArgument* anys(ToolMethodArgument** _It)
    {
        return *(ToolMethodArgument**)_It;
    }

    internal static unsafe void anyt(std.bai* allocator, boost.anv* _Ptr)
    {
        uint _Tags = *(uint*)((nint)_Ptr + 4);
        if ((_Tags != 0))
        {
            ajiz(_Tags);
            return;
        }

        return;
    }

    internal static unsafe ToolMethodArgument* anyu(ToolMethodArgument* _Ptr) => _Ptr;
    internal static unsafe void anyv(std.bak* allocator, ToolMethodArgument* _Ptr) {
        anza(_Ptr);
    }

    internal static unsafe boost.anv* anyx(boost.anv** _It)
    {
        return *(boost.anv**)_It;
    }

    /// <summary>
    /// Destructor shape: first the ajiz rule on the uint at +4, then the 8-byte block is deleted
    /// only when bit 1 of flags is set; the pointer is returned either way.
    /// </summary>
    internal static unsafe void* anyy(boost.anv* self, uint flags)
    {
        uint _Tags = *(uint*)((nint)self + 4);
        if ((_Tags != 0))
        {
            ajiz(_Tags);
        }

        if ((flags & 1) != 0)
        {
            delete((void*)self, 8u);
        }

        return (void*)self;
    }

    /// <summary>
    /// Runs anza on the argument, then deletes its 88 bytes only when bit 1 of flags is set.
    /// </summary>
    internal static unsafe void* anyz(ToolMethodArgument* self, uint flags) {
        anza(self);
        if ((flags & 1) != 0)
        {
            delete((void*)self, 88u);
        }

        return (void*)self;
    }

    /// <summary>
    /// Copies the cursor at offset 4 into offset 0 and returns it, so both fields hold the same
    /// position afterward.
    /// </summary>
    internal static unsafe boost.anv* anzb(std.bar* self)
    {
        boost.anv* value = *(boost.anv**)((nint)self + 4);
        *(boost.anv**)self = value;
        return value;
    }

    /// <summary>
    /// Processes every element between offset 0 and the cursor at offset 4 in steps of 8 bytes,
    /// applying the ajiz rule; if the two are equal, nothing is done.
    /// </summary>
    internal static unsafe void anzc(std.bar* self) {
        boost.anv* current;
        uint _Tags;

        boost.anv* value = *(boost.anv**)((nint)self + 4);
        current = *(boost.anv**)self;
        if ((current != value))
        {
            do
            {
                _Tags = *(uint*)((nint)current + 4);
                if ((_Tags != 0))
                {
                    ajiz(_Tags);
                }

                current = (boost.anv*)((nint)current + 8);
            }
            while (current != value);
        }

        return;
    }

    /// <summary>
    /// Sets up a cursor over 8-byte elements: offsets 0 and 4 both start at _Dest, and the
    /// allocator goes at 8. anzg does the same for 88-byte arguments.
    /// </summary>
    internal static unsafe std.bar* anzd(std.bar* self, boost.anv* _Dest, std.bai* _Al_)
    {
        *(boost.anv**)self = _Dest;
        *(boost.anv**)((nint)self + 4) = _Dest;
        *(std.bai**)((nint)self + 8) = _Al_;
        return self;
    }

    internal static unsafe ToolMethodArgument* anze(std.bas* self)
    {
        ToolMethodArgument* _Ptr = *(ToolMethodArgument**)((nint)self + 4);
        *(ToolMethodArgument**)self = _Ptr;
        return _Ptr;
    }

    /// <summary>
    /// Calls anza on each 88-byte argument between offset 0 and the cursor at offset 4.
    /// </summary>
    internal static unsafe void anzf(std.bas* self)
    {
        ToolMethodArgument* _Val;

        ToolMethodArgument* _Ptr = *(ToolMethodArgument**)((nint)self + 4);
        _Val = *(ToolMethodArgument**)self;
        if ((_Val != _Ptr))
        {
            do
            {
                anza(_Val);
                _Val = (ToolMethodArgument*)((nint)_Val + 88);
            }
            while (_Val != _Ptr);
        }

        return;
    }

    internal static unsafe std.bas* anzg(std.bas* self, ToolMethodArgument* _Dest, std.bak* _Al_)
    {
        *(ToolMethodArgument**)self = _Dest;
        *(ToolMethodArgument**)((nint)self + 4) = _Dest;
        *(std.bak**)((nint)self + 8) = _Al_;
        return self;
    }

    /// <summary>
    /// Returns self as it is; the pointer argument is neither read nor stored.
    /// </summary>
    internal static unsafe boost.detail.sp_any_pointer* anzi(boost.detail.sp_any_pointer* self,
        boost.anv* pointer)
    {
        return self;
    }
}
