/*
 * Static helpers of Module1 that work on raw native memory by fixed byte offsets and keep no state
 * of their own. The Visit* methods read a visitor pointer from the first word of a
 * boost.detail.variant.wa and a node pointer from storage or from a wrapper. They send call,
 * tool-call and binary-operation nodes to akng and ignore every other alternative. The Foreach*,
 * Iterator* and Vector* helpers walk a range whose begin address sits at offset 0 and end address
 * at offset 4, moving 72 bytes per element until the two positions match. Other groups handle a
 * wide-character layout with an inline buffer, a growable array of 4-byte Mivetix.ValueType.Type
 * values, function objects whose first word is cleared before they are filled, an owning
 * Mivetix.Method pointer that is zeroed on release, and visitor application that reads an index
 * word and the value stored at offset 8.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

partial class Module1
{
    /// <summary>
    /// Implemented outside managed code (MethodImplOptions.Unmanaged), with PreserveSig keeping the
    /// native signature; both arguments are passed through as given.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig),
    SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0, UInt32 p1);

    /// <summary>
    /// Reads the visitor pointer held in the first word of visitor and the node pointer held in
    /// storage, then hands both to akng. The other parameters only select this overload and are
    /// never read.
    /// </summary>
    internal static unsafe void VisitToolCallStorage(Int32 __unnamed000,
        boost.detail.variant.wa* visitor, void* storage, boost.nk* __unnamed003,
        boost.mpl.hb __unnamed004) {
        akng(*(Mivetix.dg.CallEnumeratorVisitor**)visitor,
            *(Mivetix.AST.ToolCallExpressionContent**)storage);
    }

    /// <summary>
    /// Same dispatch as VisitToolCallStorage, but storage is read as holding a BinaryOpExpression
    /// pointer, so the binary-operation overload of akng is chosen.
    /// </summary>
    internal static unsafe void VisitBinaryOpStorage(Int32 __unnamed000,
        boost.detail.variant.wa* visitor, void* storage, boost.nm* __unnamed003,
        boost.mpl.hb __unnamed004) {
        akng(*(Mivetix.dg.CallEnumeratorVisitor**)visitor,
            *(Mivetix.AST.BinaryOpExpression**)storage);
    }

    /// <summary>
    /// Each StorageAs* method reinterprets the same address and checks nothing, so the caller must
    /// already know which alternative storage holds.
    /// </summary>
    internal static unsafe boost.gx* StorageAsVariant(void* storage) {
        return (boost.gx*)storage;
    }

    internal static unsafe boost.nj* StorageAsCallWrapper(void* storage) {
        return (boost.nj*)storage;
    }

    internal static unsafe boost.nk* StorageAsToolCallWrapper(void* storage) {
        return (boost.nk*)storage;
    }

    internal static unsafe boost.nl* StorageAsExpressionWrapper(void* storage) {
        return (boost.nl*)storage;
    }

    internal static unsafe boost.nm* StorageAsBinaryOpWrapper(void* storage) {
        return (boost.nm*)storage;
    }

    /// <summary>
    /// Operands of type boost.gx and std.hv produce no work for this visitor, so both bodies are
    /// empty, while the wrapper overloads below forward to akng.
    /// </summary>
    internal static unsafe void VisitVariant(boost.detail.variant.wa* a,
        boost.gx* operand, Int32 __unnamed001) {
    }

    internal static unsafe void VisitString(boost.detail.variant.wa* a,
        std.hv* operand, Int32 __unnamed001) {
    }

    /// <summary>
    /// The wrapper keeps its target pointer in its first word; dereferencing it unwraps the
    /// wrapper, so akng receives the bare CallExpressionContent pointer.
    /// </summary>
    internal static unsafe void VisitCallWrapper(boost.detail.variant.wa* a,
        boost.nj* operand, Int32 __unnamed001) {
        akng(*(Mivetix.dg.CallEnumeratorVisitor**)a,
            *(Mivetix.AST.CallExpressionContent**)operand);
    }

    internal static unsafe void VisitToolCallWrapper(boost.detail.variant.wa* a,
        boost.nk* operand, Int32 __unnamed001) {
        akng(*(Mivetix.dg.CallEnumeratorVisitor**)a,
            *(Mivetix.AST.ToolCallExpressionContent**)operand);
    }

    internal static unsafe void VisitBinaryOpWrapper(boost.detail.variant.wa* a,
        boost.nm* operand, Int32 __unnamed001) {
        akng(*(Mivetix.dg.CallEnumeratorVisitor**)a,
            *(Mivetix.AST.BinaryOpExpression**)operand);
    }

    /// <summary>
    /// Each getter returns the pointer held in the wrapper's first word. The Const variants further
    /// down read the same word and return the same value.
    /// </summary>
    internal static unsafe Mivetix.AST.CallExpressionContent* GetCall(boost.nj* a) {
        return *(Mivetix.AST.CallExpressionContent**)a;
    }

    internal static unsafe Mivetix.AST.ToolCallExpressionContent* GetToolCall(boost.nk* a) {
        return *(Mivetix.AST.ToolCallExpressionContent**)a;
    }

    internal static unsafe Mivetix.AST.ExpressionNode* GetExpression(boost.nl* a) {
        return *(Mivetix.AST.ExpressionNode**)a;
    }

    internal static unsafe Mivetix.AST.BinaryOpExpression* GetBinaryOp(boost.nm* a) {
        return *(Mivetix.AST.BinaryOpExpression**)a;
    }

    internal static unsafe Mivetix.AST.CallExpressionContent* GetCallConst(boost.nj* a) {
        return *(Mivetix.AST.CallExpressionContent**)a;
    }

    internal static unsafe Mivetix.AST.ToolCallExpressionContent* GetToolCallConst(boost.nk* a) {
        return *(Mivetix.AST.ToolCallExpressionContent**)a;
    }

    internal static unsafe Mivetix.AST.ExpressionNode* GetExpressionConst(boost.nl* a) {
        return *(Mivetix.AST.ExpressionNode**)a;
    }

    internal static unsafe Mivetix.AST.BinaryOpExpression* GetBinaryOpConst(boost.nm* a) {
        return *(Mivetix.AST.BinaryOpExpression**)a;
    }

    /// <summary>
    /// No-op handlers for Mivetix.Detail.vp; neither argument is read.
    /// </summary>
    internal static unsafe void IgnoreVariant(Mivetix.Detail.vp* a, boost.gx* node) {
    }

    internal static unsafe void IgnoreString(Mivetix.Detail.vp* a, std.hv* node) {
    }

    /// <summary>
    /// Unlike the wrapper overloads, operand is already the node pointer and is passed straight
    /// through; only the visitor needs unwrapping.
    /// </summary>
    internal static unsafe void VisitCall(boost.detail.variant.wa* a,
        Mivetix.AST.CallExpressionContent* operand, Int32 __unnamed001) {
        akng(*(Mivetix.dg.CallEnumeratorVisitor**)a, operand);
    }

    internal static unsafe void VisitToolCall(boost.detail.variant.wa* a,
        Mivetix.AST.ToolCallExpressionContent* operand, Int32 __unnamed001) {
        akng(*(Mivetix.dg.CallEnumeratorVisitor**)a, operand);
    }

    internal static unsafe void VisitBinaryOp(boost.detail.variant.wa* a,
        Mivetix.AST.BinaryOpExpression* operand, Int32 __unnamed001) {
        akng(*(Mivetix.dg.CallEnumeratorVisitor**)a, operand);
    }

    /// <summary>
    /// Empty, like VisitVariant and VisitString: these operand types generate nothing in the
    /// enumerator.
    /// </summary>
    internal static unsafe void EnumerateVariant(Mivetix.dg.CallEnumeratorVisitor* a,
        boost.gx* node) {
    }

    internal static unsafe void EnumerateString(Mivetix.dg.CallEnumeratorVisitor* a,
        std.hv* node) {
    }

    /// <summary>
    /// Returns a null pointer of the result type and creates no object. ForeachIsLightweightProxy,
    /// ForeachNot, ForeachIsNonCopyable, ForeachOr, ForeachAnd, ForeachIsConst and
    /// ForeachEncodeType follow the same pattern, so none of their results may be dereferenced.
    /// </summary>
    internal static unsafe boost.wd* ForeachRvalueProbe(std.no* A_0, Int32 A_1) {
        return (boost.wd*)null;
    }

    internal static unsafe boost.@foreach.we* ForeachIsLightweightProxy(std.no** A_0,
        boost_foreach_argument_dependent_lookup_hack A_1) {
        return (boost.@foreach.we*)null;
    }

    internal static unsafe boost.mpl.wf* ForeachNot(boost.@foreach.we* A_0) {
        return (boost.mpl.wf*)null;
    }

    internal static unsafe boost.@foreach.wg* ForeachIsNonCopyable(std.no** A_0,
        boost_foreach_argument_dependent_lookup_hack A_1) {
        return (boost.@foreach.wg*)null;
    }

    internal static unsafe boost.mpl.wh* ForeachOr(boost.mpl.wf* A_0,
        boost.@foreach.wg* A_1) {
        return (boost.mpl.wh*)null;
    }

    internal static unsafe boost.mpl.wi* ForeachAnd(boost.wd* A_0,
        boost.mpl.wh* A_1) {
        return (boost.mpl.wi*)null;
    }

    /// <summary>
    /// Stores the range pointer t in the first word of a and returns a. Only the address is kept
    /// and the range itself is not copied, so the range must stay alive for as long as a is used.
    /// </summary>
    internal static unsafe boost.foreach_detail_.wj* ForeachHoldRange(
        boost.foreach_detail_.wj* a, std.no* t, boost.mpl.gy* __unnamed001) {
        *(std.no**)a = t;
        return a;
    }

    internal static unsafe boost.mpl.hb* ForeachIsConst(std.no* A_0) {
        return (boost.mpl.hb*)null;
    }

    internal static unsafe boost.foreach_detail_.wk* ForeachEncodeType(std.no* A_0,
        boost.mpl.hb* A_1) {
        return (boost.foreach_detail_.wk*)null;
    }

    /// <summary>
    /// The loop ends when the Int32 position in cur equals the one in end. Because ForeachNext
    /// moves in 72-byte steps, end minus begin must be a multiple of 72 for the two positions ever
    /// to match.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe Boolean ForeachDone(
        boost.foreach_detail_.auto_any_base* cur,
        boost.foreach_detail_.auto_any_base* end,
        boost.foreach_detail_.wk* __unnamed002) {
        return *(Int32*)cur == *(Int32*)end;
    }

    /// <summary>
    /// Advances the stored position by the 72-byte stride between elements; for example, a position
    /// of 5000 becomes 5072.
    /// </summary>
    internal static unsafe void ForeachNext(
        boost.foreach_detail_.auto_any_base* cur,
        boost.foreach_detail_.wk* __unnamed001) {
        *(Int32*)cur = *(Int32*)cur + 72;
    }

    /// <summary>
    /// The position word is itself the address of the current element, so it is returned
    /// reinterpreted as a BinaryExpressionElem pointer.
    /// </summary>
    internal static unsafe Mivetix.AST.BinaryExpressionElem* ForeachDeref(
        boost.foreach_detail_.auto_any_base* cur,
        boost.foreach_detail_.wk* __unnamed001) {
        return *(Mivetix.AST.BinaryExpressionElem**)cur;
    }

    /// <summary>
    /// Compares only the first Int32 of each iterator, which is the element address.
    /// IteratorIncrement uses the same 72-byte stride as ForeachNext.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe Boolean IteratorEquals(std.wm* a, std.wm* _Right) {
        return *(Int32*)a == *(Int32*)_Right;
    }

    internal static unsafe std.wm* IteratorIncrement(std.wm* a) {
        *(Int32*)a = *(Int32*)a + 72;
        return a;
    }

    internal static unsafe Mivetix.AST.BinaryExpressionElem* IteratorDeref(std.wm* a) {
        return *(Mivetix.AST.BinaryExpressionElem**)a;
    }

    /// <summary>
    /// Unlike ForeachHoldRange, t points to the range pointer, so one level of indirection is
    /// removed before the address is stored.
    /// </summary>
    internal static unsafe boost.foreach_detail_.wj* ForeachHoldRangePointer(
        boost.foreach_detail_.wj* a, std.no** t) {
        *(std.no**)a = *t;
        return a;
    }

    /// <summary>
    /// Empty body: the position in _Right is not transferred to a.
    /// </summary>
    internal static unsafe void IteratorCopyNoOp(std.wm* a, std.wm* _Right) {
    }

    internal static unsafe std.no* ForeachContain(std.no* v) {
        return v;
    }

    /// <summary>
    /// Returns the same address retyped; the held range pointer is the first word of a.
    /// </summary>
    internal static unsafe std.no** ForeachRangeOf(
        boost.foreach_detail_.auto_any_base* a) {
        return (std.no**)a;
    }

    /// <summary>
    /// The begin address is read from offset 0 of the range and the end address from offset 4.
    /// IteratorFromBegin, ForeachBegin and VectorBegin read the first, the End variants the second.
    /// Example: words 5000 and 5144 give iterators 5000 and 5144, two 72-byte steps apart.
    /// </summary>
    internal static unsafe std.wm* IteratorFromBegin(std.wm* a, std.no* r) {
        *(Int32*)a = *(Int32*)r;
        return a;
    }

    internal static unsafe std.wm* IteratorFromEnd(std.wm* a, std.no* r) {
        *(Int32*)a = *(Int32*)((byte*)r + 4);
        return a;
    }

    internal static unsafe std.wm* ForeachIteratorOf(boost.foreach_detail_.auto_any_base* a) {
        return (std.wm*)a;
    }

    /// <summary>
    /// Returns the pointer that WrapperInit stored in the first word.
    /// </summary>
    internal static unsafe std.no* WrapperGet(boost.detail.wn* a) {
        return *(std.no**)a;
    }

    internal static unsafe boost.detail.wn* WrapperInit(boost.detail.wn* a, std.no* v) {
        *(std.no**)a = v;
        return a;
    }

    /// <summary>
    /// The second argument only selects the overload; v comes back unchanged.
    /// </summary>
    internal static unsafe std.no* AddressOfRange(std.no* v, Int32 __unnamed001) {
        return v;
    }

    internal static unsafe std.wm* ForeachBegin(std.wm* a, std.no* c) {
        *(Int32*)a = *(Int32*)c;
        return a;
    }

    internal static unsafe std.wm* ForeachEnd(std.wm* a, std.no* c) {
        *(Int32*)a = *(Int32*)((byte*)c + 4);
        return a;
    }

    /// <summary>
    /// The argument order is reversed relative to ForeachEnd: the range comes first and the
    /// iterator to fill second. Both read the end address at offset 4.
    /// </summary>
    internal static unsafe std.wm* VectorEnd(std.no* a, std.wm* b) {
        *(Int32*)b = *(Int32*)((byte*)a + 4);
        return b;
    }

    internal static unsafe std.wm* VectorBegin(std.no* a, std.wm* b) {
        *(Int32*)b = *(Int32*)a;
        return b;
    }

    /// <summary>
    /// Only the element pointer is stored; _Pvector is ignored, so the iterator keeps no link to
    /// its container.
    /// </summary>
    internal static unsafe std.wm* IteratorInit(std.wm* a,
        Mivetix.AST.BinaryExpressionElem* _Parg,
        std._Container_base0* _Pvector) {
        *(Mivetix.AST.BinaryExpressionElem**)a = _Parg;
        return a;
    }

    internal static unsafe std.qz* ForwardValue(std.qz* _Val) {
        return _Val;
    }

    /// <summary>
    /// Placement form: returns _Where without allocating and ignores the size. The matching
    /// placement delete below does nothing, so memory placed this way must be released by whoever
    /// supplied _Where.
    /// </summary>
    internal static unsafe void* @new(UInt32 __unnamed000, void* _Where,
        bh.__clr_placement_new_t __unnamed002) {
        return _Where;
    }

    internal static unsafe void delete(void* A_0, void* A_1,
        bh.__clr_placement_new_t A_2) {
    }

    /// <summary>
    /// Single-argument unmanaged delete, which DestroyMethodPointer uses to free a Mivetix.Method.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig),
    SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0);

    /// <summary>
    /// Compares the data starting 4 bytes into each type_info with __std_type_info_compare; only a
    /// result of 0 yields true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe Boolean TypeInfoEquals(type_info* a, type_info* _Other) {
        return __std_type_info_compare((__std_type_info_data*)((byte*)a + 4),
            (__std_type_info_data*)((byte*)_Other + 4)) == 0;
    }

    /// <summary>
    /// A zero first word marks the object empty, which is what FunctionBaseEmpty tests. Every
    /// CopyFunction, MoveFunction and ConstructFunction overload clears the word the same way
    /// before filling it.
    /// </summary>
    internal static unsafe boost.function_base* FunctionBaseInit(
        boost.function_base* a) {
        *(Int32*)a = 0;
        return a;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe Boolean FunctionBaseEmpty(boost.function_base* a) {
        return *(Int32*)a == 0;
    }

    /// <summary>
    /// Bit 0 of the first word is a flag. GetFunctionVtable masks it off with &amp; -2 to recover
    /// the pointer, so a word of 4097 has the flag set and a table at 4096.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe Boolean FunctionBaseHasTrivialCopy(boost.function_base* a) {
        return (*(Int32*)a & 1) != 0;
    }

    /// <summary>
    /// Keeps only the storage address in the first word for later use.
    /// </summary>
    internal static unsafe boost.detail.variant.move_into* MoveIntoInit(
        boost.detail.variant.move_into* a, void* storage) {
        *(void**)a = storage;
        return a;
    }

    internal static Mivetix.ValueType.Type StringParameterType() {
        return Mivetix.ValueType.Type.String;
    }

    /// <summary>
    /// Only the first byte of the object is written.
    /// </summary>
    internal static unsafe Mivetix.Detail.zw* DoubleConverterInit(Mivetix.Detail.zw* a) {
        *(sbyte*)a = 1;
        return a;
    }

    /// <summary>
    /// Any nonzero byte counts as true, so a stored 2 still gives 1.0; only 0 gives 0.0. The
    /// converter a is not read.
    /// </summary>
    internal static unsafe Double ConvertToDouble(Mivetix.Detail.zw* a, bool* source) {
        Int32 value;
        if (*(byte*)source == 0) {
            value = 0;
        } else {
            value = 1;
        }
        return value;
    }

    /// <summary>
    /// Returns the pointed-to value unchanged; a is not read.
    /// </summary>
    internal static unsafe Double ConvertToDouble(Mivetix.Detail.zw* a, Double* source) {
        return *source;
    }

    /// <summary>
    /// Destruction goes through the ATool view of the same address, with the work done by bqrz.
    /// </summary>
    internal static unsafe void DestroyCoreTool(Mivetix.CoreTool* a) {
        bqrz((Mivetix.ATool*)a);
    }

    /// <summary>
    /// Both registration types are destroyed through their MethodRegistrationBase view with atem,
    /// so cleanup is the same for either.
    /// </summary>
    internal static unsafe void DestroyRegistration(Mivetix.zz* a) {
        atem((Mivetix.MethodRegistrationBase*)a);
    }

    internal static unsafe void DestroyRegistration(Mivetix.aaa* a) {
        atem((Mivetix.MethodRegistrationBase*)a);
    }

    /// <summary>
    /// Converts seconds to whole milliseconds by truncation before calling bryy: 2.5 gives 2500 and
    /// 0.0009 gives 0. The tool pointer a is not used.
    /// </summary>
    internal static unsafe void SleepSeconds(Mivetix.CoreTool* a, Double delay) {
        bryy((Int32)(delay * 1000.0));
    }

    /// <summary>
    /// Each InitEmpty overload writes nothing and returns its argument unchanged.
    /// </summary>
    internal static unsafe boost.aaw* InitEmpty(boost.aaw* a) {
        return a;
    }

    internal static unsafe boost.aax* InitEmpty(boost.aax* a) {
        return a;
    }

    internal static unsafe boost.aay* InitEmpty(boost.aay* a) {
        return a;
    }

    internal static unsafe boost.aaz* InitEmpty(boost.aaz* a) {
        return a;
    }

    internal static unsafe boost.aba* InitEmpty(boost.aba* a) {
        return a;
    }

    internal static unsafe boost.abb* InitEmpty(boost.abb* a) {
        return a;
    }

    internal static unsafe boost.abc* InitEmpty(boost.abc* a) {
        return a;
    }

    internal static unsafe boost.abd* InitEmpty(boost.abd* a) {
        return a;
    }

    internal static unsafe boost.za* InitEmpty(boost.za* a) {
        return a;
    }

    internal static unsafe std.km* InitEmpty(std.km* a) {
        return a;
    }

    internal static unsafe void DestroyString(std.kq* a) {
    }

    internal static unsafe void DestroyString(std.ku* a) {
    }

    /// <summary>
    /// Returns the same address retyped; the object's allocator starts at offset 0.
    /// </summary>
    internal static unsafe std.lc* WideStringGetAllocator(std.ie* a) {
        return (std.lc*)a;
    }

    /// <summary>
    /// Sets the word at offset 16 to 0, the word at offset 20 to 7 and the first character to 0.
    /// Because 7 is below the threshold of 8 tested by WideStringIsLarge and WideStringData, the
    /// tidied object then reads its characters inline from offset 0 and starts with a terminator.
    /// </summary>
    internal static unsafe void WideStringTidyInit(std.ie* a) {
        *(Int32*)((byte*)a + 16) = 0;
        *(Int32*)((byte*)a + 20) = 7;
        *(Int16*)a = 0;
    }

    internal static unsafe void DestroyBuffer(std.ku._Bxty* a) {
    }

    /// <summary>
    /// When the word at offset 20 is 8 or more, offset 0 holds a pointer to characters stored
    /// elsewhere; otherwise the characters sit in place from offset 0. Example: 7 returns a itself,
    /// while 15 returns the pointer read from offset 0.
    /// </summary>
    internal static unsafe char* WideStringData(std.ku* a) {
        char* data = (char*)a;
        if (*(UInt32*)((byte*)a + 20) >= 8u) {
            data = *(char**)a;
        }
        return data;
    }

    /// <summary>
    /// Counts bytes up to the first zero byte and passes that length to akqs without the
    /// terminator, so "abc" gives length 3. _Ptr must point to zero-terminated data.
    /// </summary>
    internal static unsafe std.hv* AssignCString(std.hv* a, sbyte* _Ptr) {
        sbyte* end = _Ptr;
        while (*end != 0) {
            end++;
        }
        return akqs(a, _Ptr, (UInt32)(end - _Ptr));
    }

    internal static unsafe std.lc* WideStringPairGetAllocator(std.kq* a) {
        return (std.lc*)a;
    }

    internal static unsafe std.lc* WideStringGetAllocatorConst(std.ie* a) {
        return (std.lc*)a;
    }

    internal static unsafe void WideStringMoveNoOp(std.ie* a, std.ie* _Right) {
    }

    /// <summary>
    /// Same threshold of 8 at offset 20 as WideStringData, so both agree on where the characters
    /// are.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe Boolean WideStringIsLarge(std.ku* a) {
        return *(UInt32*)((byte*)a + 20) >= 8u;
    }

    /// <summary>
    /// Returns a unchanged; _Al is not read.
    /// </summary>
    internal static unsafe std.lc* AllocatorCopy(std.lc* a, std.lc* _Al) {
        return a;
    }

    internal static unsafe void AssignChar(char* _Left, char* _Right) {
        *_Left = *_Right;
    }

    internal static unsafe std.lc* WideStringPairGetAllocatorConst(std.kq* a) {
        return (std.lc*)a;
    }

    /// <summary>
    /// Fixed limit one below AllocatorMaxSize; a is not read.
    /// </summary>
    internal static unsafe UInt32 WideStringMaxSize(std.ie* a) {
        return 2147483646u;
    }

    internal static unsafe char* AllocateChars(std.lc* a, UInt32 _Count) {
        if (_Count > 2147483647u) {
            ajhi();
        }
        UInt32 byteCount = _Count * 2u;
        void* memory;
        if (byteCount >= 4096u) {
            memory = ajqv(byteCount);
        } else if (byteCount != 0u) {
            memory = @new(byteCount);
        } else {
            memory = null;
        }
        return (char*)memory;
    }

    internal static unsafe UInt32 AllocatorMaxSize(std.lc* A_0) {
        return 2147483647u;
    }

    /// <summary>
    /// Forwards the text to ateo on the MethodRegistrationBase view and returns a, so calls can be
    /// chained on the same registration.
    /// </summary>
    internal static unsafe Mivetix.zz* SetDescription(Mivetix.zz* a, std.hv* description) {
        ateo((Mivetix.MethodRegistrationBase*)a, description);
        return a;
    }

    internal static unsafe Mivetix.aaa* SetDescription(Mivetix.aaa* a, std.hv* description) {
        ateo((Mivetix.MethodRegistrationBase*)a, description);
        return a;
    }

    /// <summary>
    /// The duration expression is passed to atep as given, and a is returned for chaining like
    /// SetDescription.
    /// </summary>
    internal static unsafe Mivetix.aaa* SetDuration(Mivetix.aaa* a,
        std.hv* durationExpression) {
        atep((Mivetix.MethodRegistrationBase*)a, durationExpression);
        return a;
    }

    internal static unsafe std.lc* ForwardAllocator(std.lc* _Arg) {
        return _Arg;
    }

    internal static unsafe void DestroyCharPointer(char** _Obj) {
    }

    /// <summary>
    /// Copies the pointer word. MoveCharPointer below does exactly the same and leaves *a
    /// unchanged.
    /// </summary>
    internal static unsafe void CopyCharPointer(char** _Obj, char** a) {
        *_Obj = *a;
    }

    internal static unsafe char* UnfancyChars(char* _Ptr) {
        return _Ptr;
    }

    internal static unsafe std.ku* ForwardStringVal(std.ku* _Val) {
        return _Val;
    }

    internal static unsafe void MoveCharPointer(char** _Obj, char** a) {
        *_Obj = *a;
    }

    internal static unsafe std.ku* MoveStringVal(std.ku* _Val) {
        return _Val;
    }

    /// <summary>
    /// Same overflow guard as AllocateChars, then doubles the count: 10 characters give 20 bytes.
    /// </summary>
    internal static UInt32 WideByteCount(UInt32 _Count) {
        if (_Count > 2147483647u) {
            ajhi();
        }
        return _Count << 1;
    }

    /// <summary>
    /// boost.abk is destroyed as boost.abu and boost.abl as boost.abt, so each outer type shares
    /// the cleanup of its inner type (aksy or aksw).
    /// </summary>
    internal static unsafe void DestroyFunction(boost.abk* a) {
        aksy((boost.abu*)a);
    }

    internal static unsafe void DestroyFunction(boost.abl* a) {
        aksw((boost.abt*)a);
    }

    internal static Mivetix.ToolMethodType.Type SystemMethodType() {
        return Mivetix.ToolMethodType.Type.System;
    }

    internal static Mivetix.ValueType.Type IntParameterType() {
        return Mivetix.ValueType.Type.Int;
    }

    internal static Mivetix.ValueType.Type StringResultType() {
        return Mivetix.ValueType.Type.String;
    }

    /// <summary>
    /// Releases the vector's contents through aksv. DestroyTypeVectorNoOp is the variant that does
    /// nothing.
    /// </summary>
    internal static unsafe void DestroyTypeVector(std.abo* a) {
        aksv(a);
    }

    /// <summary>
    /// Zeros the words at offsets 0, 4 and 8. CalculateGrowth and TypeVectorCapacity read offsets 0
    /// and 8 as the bounds of the allocated block, so a fresh vector reports capacity 0.
    /// </summary>
    internal static unsafe std.abo* InitTypeVector(std.abo* a) {
        *(Int32*)a = 0;
        *(Int32*)((byte*)a + 4) = 0;
        *(Int32*)((byte*)a + 8) = 0;
        return a;
    }

    /// <summary>
    /// The target's first word is cleared so that a starts out empty before aktl copies f into it.
    /// The same clear-then-fill order holds in every CopyFunction, MoveFunction and
    /// ConstructFunction overload.
    /// </summary>
    internal static unsafe boost.abl* CopyFunction(boost.abl* a, boost.abl* f) {
        *(Int32*)a = 0;
        aktl((boost.abt*)a, (boost.abt*)f);
        return a;
    }

    internal static unsafe void DestroyFunction(boost.abt* a) {
        aksw(a);
    }

    /// <summary>
    /// Deletes the Mivetix.Method that the first word points to. After ReleaseMethod or
    /// ReleaseMethodInto has zeroed that word, this passes a null pointer instead.
    /// </summary>
    internal static unsafe void DestroyMethodPointer(std.abm* a) {
        delete(*(void**)a);
    }

    internal static unsafe boost.abk* CopyFunction(boost.abk* a, boost.abk* f) {
        *(Int32*)a = 0;
        aktn((boost.abu*)a, (boost.abu*)f);
        return a;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe boost.abk* MoveFunction(boost.abk* a, boost.abk* f) {
        *(Int32*)a = 0;
        akto((boost.abu*)a, (boost.abu*)f);
        return a;
    }

    internal static unsafe void DestroyFunction(boost.abu* a) {
        aksy(a);
    }

    internal static unsafe void DestroyTypeVectorNoOp(std.abo* A_0) {
    }

    internal static unsafe boost.abt* CopyFunction(boost.abt* a, boost.abt* f) {
        *(Int32*)a = 0;
        aktl(a, f);
        return a;
    }

    internal static unsafe boost.abu* CopyFunction(boost.abu* a, boost.abu* f) {
        *(Int32*)a = 0;
        aktn(a, f);
        return a;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe boost.abu* MoveFunction(boost.abu* a, boost.abu* f) {
        *(Int32*)a = 0;
        akto(a, f);
        return a;
    }

    /// <summary>
    /// Zeros only the first word of the buffer.
    /// </summary>
    internal static unsafe std.ku._Bxty* InitBuffer(std.ku._Bxty* a) {
        *(Int32*)a = 0;
        return a;
    }

    internal static unsafe std.acc* GetAllocator(std.abo* a) {
        return (std.acc*)a;
    }

    internal static unsafe void OrphanTypeRange(std.abo* a,
        Mivetix.ValueType.Type* _First, Mivetix.ValueType.Type* _Last) {
    }

    /// <summary>
    /// Appends through akti, which is responsible for any growth (see CalculateGrowth).
    /// </summary>
    internal static unsafe void PushBackType(std.abo* a, Mivetix.ValueType.Type* _Val) {
        akti(a, _Val);
    }

    /// <summary>
    /// Clears bit 0 of the first word (the flag read by FunctionBaseHasTrivialCopy) and returns the
    /// rest as a pointer. A zero word, as left by FunctionBaseInit, gives null.
    /// </summary>
    internal static unsafe boost.detail.function.abz* GetFunctionVtable(boost.abt* a) {
        return (boost.detail.function.abz*)(*(Int32*)a & -2);
    }

    internal static unsafe boost.detail.function.aby* GetFunctionVtable(boost.abu* a) {
        return (boost.detail.function.aby*)(*(Int32*)a & -2);
    }

    /// <summary>
    /// Elements are 32 bytes apart, starting at the pointer held in the first word. _Pos is not
    /// checked against any size; position 3 is 96 bytes past the start.
    /// </summary>
    internal static unsafe boost.gx* ExpressionAt(std.abx* a, UInt32 _Pos) {
        return (boost.gx*)(*(byte**)a + _Pos * 32u);
    }

    internal static unsafe std.acc* GetAllocator(std.acd* a) {
        return (std.acc*)a;
    }

    internal static unsafe void DestroyTypeRange(std.abo* a, Mivetix.ValueType.Type* A_0,
        Mivetix.ValueType.Type* A_1) {
    }

    /// <summary>
    /// Transfers ownership: b takes the pointer and a's word is set to 0, so a later
    /// DestroyMethodPointer on a no longer frees the method.
    /// </summary>
    internal static unsafe std.zc* ReleaseMethodInto(std.abm* a, std.zc* b) {
        *(Int32*)b = *(Int32*)a;
        *(Int32*)a = 0;
        return b;
    }

    internal static unsafe boost.abl* ConstructFunction(boost.abl* a, boost._bi.yz f,
        Int32 __unnamed001) {
        // f is copied into a local before a is cleared, and that copy is what akww receives.
        boost._bi.yz bound = f;
        *(Int32*)a = 0;
        akww((boost.abt*)a, bound);
        return a;
    }

    internal static unsafe std.lc* MoveAllocator(std.lc* _Arg) {
        return _Arg;
    }

    internal static unsafe char** ForwardCharPointer(char** _Val) {
        return _Val;
    }

    internal static unsafe void* VoidifyCharPointer(char** _It) {
        return (void*)_It;
    }

    internal static unsafe char** MoveCharPointerRef(char** _Arg) {
        return _Arg;
    }

    internal static unsafe char** ForwardCharPointerRef(char** _Arg) {
        return _Arg;
    }

    internal static unsafe boost.abk* ConstructFunction(boost.abk* a, boost._bi.zd f,
        Int32 __unnamed001) {
        boost._bi.zd bound = f;
        *(Int32*)a = 0;
        akwt((boost.abu*)a, bound);
        return a;
    }

    internal static unsafe boost.abk* ConstructFunction(boost.abk* a, boost._bi.ze f,
        Int32 __unnamed001) {
        boost._bi.ze bound = f;
        *(Int32*)a = 0;
        akwu((boost.abu*)a, bound);
        return a;
    }

    /// <summary>
    /// Zeros three words, the same empty layout as InitTypeVector and InitVectorVal.
    /// </summary>
    internal static unsafe std.acd* InitCompressedPair(std.acd* a, std._Zero_then_variadic_args_t A_0) {
        *(Int32*)a = 0;
        *(Int32*)((byte*)a + 4) = 0;
        *(Int32*)((byte*)a + 8) = 0;
        return a;
    }

    internal static unsafe void DestroyTypeRange(Mivetix.ValueType.Type* _First,
        Mivetix.ValueType.Type* _Last, std.acc* _Al) {
    }

    internal static unsafe Mivetix.ValueType.Type* ForwardType(Mivetix.ValueType.Type* _Arg) {
        return _Arg;
    }

    internal static unsafe Mivetix.ValueType.Type* MoveType(Mivetix.ValueType.Type* _Arg) {
        return _Arg;
    }

    internal static unsafe Mivetix.ValueType.Type* UnfancyType(Mivetix.ValueType.Type* _Ptr) {
        return _Ptr;
    }

    /// <summary>
    /// Copies one 4-byte value into _Ptr; the allocator argument is not used.
    /// </summary>
    internal static unsafe void ConstructType(std.acc* __unnamed000,
        Mivetix.ValueType.Type* _Ptr, Mivetix.ValueType.Type* a) {
        *(Int32*)_Ptr = *(Int32*)a;
    }

    /// <summary>
    /// Stores the converter pointer in the first word; this visitor is what ApplyVisitor later
    /// passes to akxp.
    /// </summary>
    internal static unsafe boost.detail.variant.aci* InitApplyVisitor(boost.detail.variant.aci* a,
        Mivetix.Detail.zw* visitor) {
        *(Mivetix.Detail.zw**)a = visitor;
        return a;
    }

    /// <summary>
    /// Stores the pointed-to CoreTool pointer, not the address of the variable that holds it.
    /// </summary>
    internal static unsafe boost._bi.zk* BindValue(boost._bi.zk* a, Mivetix.CoreTool** t) {
        *(Mivetix.CoreTool**)a = *t;
        return a;
    }

    internal static unsafe std.zc* InitMethodPointer(std.zc* a, Mivetix.Method* _Right) {
        *(Mivetix.Method**)a = _Right;
        return a;
    }

    internal static unsafe boost._bi.zi* BindValue(boost._bi.zi* a, Mivetix.MethodRegistrar** t)
    {
        *(Mivetix.MethodRegistrar**)a = *t;
        return a;
    }

    internal static unsafe std.acp* InitVectorVal(std.acp* a) {
        *(Int32*)a = 0;
        *(Int32*)((byte*)a + 4) = 0;
        *(Int32*)((byte*)a + 8) = 0;
        return a;
    }

    /// <summary>
    /// Capacity is the byte span between offsets 8 and 0 divided by 4. Growth is capacity plus half
    /// of it, capped at 1073741823, and a larger _Newsize wins over the geometric value. Example:
    /// capacity 4 gives 6, so _Newsize 5 yields 6 and _Newsize 9 yields 9; capacity 0 gives 0, so
    /// _Newsize wins.
    /// </summary>
    internal static unsafe UInt32 CalculateGrowth(std.abo* a, UInt32 _Newsize) {
        UInt32 capacity = (UInt32)((*(Int32*)((byte*)a + 8) - *(Int32*)a) >> 2);
        UInt32 half = capacity >> 1;
        if (capacity > 1073741823u - half) {
            return 1073741823u;
        }
        UInt32 geometric = half + capacity;
        UInt32 result;
        if (geometric >= _Newsize) {
            result = geometric;
        } else {
            result = _Newsize;
        }
        return result;
    }

    /// <summary>
    /// Every MoveTypes form copies bytes through CopyTypes, so moving and copying are the same
    /// here; this form discards the returned end pointer.
    /// </summary>
    internal static unsafe void MoveTypesDiscard(std.abo* a, Mivetix.ValueType.Type* _First,
        Mivetix.ValueType.Type* _Last, Mivetix.ValueType.Type* _Dest) {
        CopyTypes(_First, _Last, _Dest, (std.acc*)a);
    }

    internal static unsafe Mivetix.ValueType.Type* MoveTypes(std.abo* a, Mivetix.ValueType.Type* _First,
        Mivetix.ValueType.Type* _Last, Mivetix.ValueType.Type* _Dest) {
        return CopyTypes(_First, _Last, _Dest, (std.acc*)a);
    }

    /// <summary>
    /// 1073741823 is the largest count whose size at 4 bytes per element still fits in 32 bits;
    /// AllocateTypes enforces the same bound.
    /// </summary>
    internal static unsafe UInt32 TypeVectorMaxSize(std.abo* a) {
        return 1073741823u;
    }

    internal static unsafe Mivetix.ValueType.Type* AllocateTypes(std.acc* a, UInt32 _Count) {
        if (_Count > 1073741823u) {
            ajhi();
        }
        UInt32 byteCount = _Count * 4u;
        void* memory;
        if (byteCount >= 4096u) {
            memory = ajqv(byteCount);
        } else if (byteCount != 0u) {
            memory = @new(byteCount);
        } else {
            memory = null;
        }
        return (Mivetix.ValueType.Type*)memory;
    }

    internal static unsafe std.acc* ForwardTypeAllocator(std.acc* a) {
        return a;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe boost.abl* MoveFunction(boost.abl* a, boost.abl* f) {
        *(Int32*)a = 0;
        akvz((boost.abt*)a, (boost.abt*)f);
        return a;
    }

    /// <summary>
    /// The source pointer is read before its word is zeroed and is then stored in a. Whatever a
    /// held before is overwritten without being passed to delete.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.abm* MoveMethodPointer(std.abm* a, std.abm* _Right) {
        Mivetix.Method* method = *(Mivetix.Method**)_Right;
        *(Int32*)_Right = 0;
        *(Mivetix.Method**)a = method;
        return a;
    }

    internal static unsafe std.acc* GetAllocatorConst(std.abo* a) {
        return (std.acc*)a;
    }

    internal static unsafe void MoveTypes(std.abo* a, Mivetix.ValueType.Type* _First,
        Mivetix.ValueType.Type* _Last, Mivetix.ValueType.Type* _Dest,
        std.gw __unnamed003) {
        CopyTypes(_First, _Last, _Dest, (std.acc*)a);
    }

    /// <summary>
    /// Same formula as in CalculateGrowth: bounds at 1000 and 1032 give a capacity of 8.
    /// </summary>
    internal static unsafe UInt32 TypeVectorCapacity(std.abo* a) {
        return (UInt32)((*(Int32*)((byte*)a + 8) - *(Int32*)a) >> 2);
    }

    internal static unsafe UInt32 TypeAllocatorMaxSize(std.acc* A_0) {
        return 1073741823u;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe boost.abt* MoveFunction(boost.abt* a, boost.abt* f) {
        *(Int32*)a = 0;
        akvz(a, f);
        return a;
    }

    /// <summary>
    /// Returns the held pointer and zeros the word, so the caller becomes responsible for the
    /// method.
    /// </summary>
    internal static unsafe Mivetix.Method* ReleaseMethod(std.abm* a) {
        Mivetix.Method* method = *(Mivetix.Method**)a;
        *(Int32*)a = 0;
        return method;
    }

    internal static unsafe std.acc* GetAllocatorConst(std.acd* a) {
        return (std.acc*)a;
    }

    /// <summary>
    /// Writes nothing and returns a; the boost.za argument is not read.
    /// </summary>
    internal static unsafe boost._bi.acw* InitBindList(boost._bi.acw* a, boost.za A_0) {
        return a;
    }

    internal static unsafe boost.abu* ConstructFunction(boost.abu* a, boost._bi.zd f,
        Int32 __unnamed001) {
        *(Int32*)a = 0;
        akwt(a, f);
        return a;
    }

    internal static unsafe boost.abu* ConstructFunction(boost.abu* a, boost._bi.ze f,
        Int32 __unnamed001) {
        *(Int32*)a = 0;
        akwu(a, f);
        return a;
    }

    /// <summary>
    /// The first Int32 is the stored index. A negative value is mapped with -1 - which (-1 becomes
    /// 0, -3 becomes 2), so the logical index always counts from 0, and the raw value is passed to
    /// akxp as well. The active value is read from offset 8, where ConstructFromBool writes.
    /// </summary>
    internal static unsafe Double ApplyVisitor(boost.gx* a, boost.detail.variant.aci* visitor) {
        Int32 which = *(Int32*)a;
        Int32 logicalWhich;
        if (which < 0) {
            logicalWhich = -1 - which;
        } else {
            logicalWhich = which;
        }
        boost.gx.has_fallback_type_ fallback = default(boost.gx.has_fallback_type_);
        boost.mpl.gy noBackup = default(boost.mpl.gy);
        return akxp(which, logicalWhich, visitor, (void*)((byte*)a + 8), noBackup, fallback, 0, 0);
    }

    internal static unsafe boost.abt* ConstructFunction(boost.abt* a, boost._bi.yz f,
        Int32 __unnamed001) {
        *(Int32*)a = 0;
        akww(a, f);
        return a;
    }

    internal static unsafe bool* ForwardBool(bool* t) {
        return t;
    }

    /// <summary>
    /// Writes the byte at offset 8 and then sets the index word to 0, so a value built from a bool
    /// has index 0 when ApplyVisitor reads it back.
    /// </summary>
    internal static unsafe void ConstructFromBool(boost.gx* a, bool* operand, Int32 __unnamed001,
        boost.mpl.gy __unnamed002) {
        *((byte*)a + 8) = *(byte*)operand;
        *(Int32*)a = 0;
    }

    /// <summary>
    /// Copies the 8-byte double into the first bytes of a; InitFromDouble below does the same.
    /// </summary>
    internal static unsafe Mivetix.acx* ConstructFromDouble(Mivetix.acx* a, Double* source) {
        *(Double*)a = *source;
        return a;
    }

    internal static unsafe void* VoidifyType(Mivetix.ValueType.Type* _It) {
        return (void*)_It;
    }

    /// <summary>
    /// memmove allows overlapping ranges, so elements may be shifted within one buffer. The end is
    /// _Dest plus whole 4-byte elements: 12 bytes give 3 elements and _Dest + 12. _Al is not used.
    /// </summary>
    internal static unsafe Mivetix.ValueType.Type* CopyTypes(Mivetix.ValueType.Type* _First,
        Mivetix.ValueType.Type* _Last, Mivetix.ValueType.Type* _Dest,
        std.acc* _Al) {
        Int32 byteCount = (Int32)((byte*)_Last - (byte*)_First);
        memmove((void*)_Dest, (void*)_First, (UInt32)byteCount);
        return (Mivetix.ValueType.Type*)((byte*)_Dest + (byteCount >> 2) * 4);
    }

    internal static unsafe Mivetix.ValueType.Type* GetTypePointer(Mivetix.ValueType.Type** _It) {
        return *_It;
    }

    /// <summary>
    /// Copies the last pointer at offset 4 into the first pointer at offset 0 and returns it,
    /// leaving the guarded span empty.
    /// </summary>
    internal static unsafe Mivetix.ValueType.Type* ReleaseGuard(std.acz* a) {
        Mivetix.ValueType.Type* last = *(Mivetix.ValueType.Type**)((byte*)a + 4);
        *(Mivetix.ValueType.Type**)a = last;
        return last;
    }

    internal static unsafe void DestroyGuard(std.acz* a) {
    }

    /// <summary>
    /// First and last both start at _Dest, so the span is empty until last is advanced; the
    /// allocator pointer is kept at offset 8.
    /// </summary>
    internal static unsafe std.acz* InitGuard(std.acz* a, Mivetix.ValueType.Type* _Dest,
        std.acc* _Al_) {
        *(Mivetix.ValueType.Type**)a = _Dest;
        *(Mivetix.ValueType.Type**)((byte*)a + 4) = _Dest;
        *(std.acc**)((byte*)a + 8) = _Al_;
        return a;
    }

    /// <summary>
    /// Copies one byte and returns 0, the same index ConstructFromBool stores for a bool.
    /// </summary>
    internal static unsafe Int32 CopyBoolInto(void* dest, bool* operand) {
        *(byte*)dest = *(byte*)operand;
        return 0;
    }

    internal static unsafe Mivetix.acx* InitFromDouble(Mivetix.acx* a, Double* value) {
        *(Double*)a = *value;
        return a;
    }

    /// <summary>
    /// Makes the same akxp call as ApplyVisitor, but the caller supplies both indices and the
    /// storage address directly.
    /// </summary>
    internal static unsafe Double VisitStorage(Int32 internal_which, Int32 logical_which,
        boost.detail.variant.aci* visitor, void* storage) {
        boost.gx.has_fallback_type_ fallback = default(boost.gx.has_fallback_type_);
        boost.mpl.gy noBackup = default(boost.mpl.gy);
        return akxp(internal_which, logical_which, visitor, storage, noBackup, fallback, 0, 0);
    }

    /// <summary>
    /// Differs from CopyTypes only in computing the end as _Dest plus the raw byte count.
    /// </summary>
    internal static unsafe Mivetix.ValueType.Type* CopyTypesTrivial(Mivetix.ValueType.Type* _First,
        Mivetix.ValueType.Type* _Last, Mivetix.ValueType.Type* _Dest) {
        UInt32 byteCount = (UInt32)(Int32)((byte*)_Last - (byte*)_First);
        memmove((void*)_Dest, (void*)_First, byteCount);
        return (Mivetix.ValueType.Type*)((byte*)_Dest + (Int32)byteCount);
    }

    internal static unsafe Mivetix.ValueType.Type* UnwrapTypePointer(Mivetix.ValueType.Type** _Val) {
        return *_Val;
    }

    /// <summary>
    /// Each manager forwards the buffers and operation to its own handler (akxl, akxk or akxj). The
    /// last parameter only picks the overload, so the function_obj_tag and boost.mpl.hb forms
    /// behave the same.
    /// </summary>
    internal static unsafe void ManageFirstFunctor(boost.detail.function.function_buffer* in_buffer,
        boost.detail.function.function_buffer* out_buffer,
        boost.detail.function.functor_manager_operation_type op,
        boost.detail.function.function_obj_tag __unnamed003) {
        akxl(in_buffer, out_buffer, op);
    }

    internal static unsafe void ManageSecondFunctor(boost.detail.function.function_buffer* in_buffer,
        boost.detail.function.function_buffer* out_buffer,
        boost.detail.function.functor_manager_operation_type op,
        boost.detail.function.function_obj_tag __unnamed003) {
        akxk(in_buffer, out_buffer, op);
    }

    internal static unsafe void ManageThirdFunctor(boost.detail.function.function_buffer* in_buffer,
        boost.detail.function.function_buffer* out_buffer,
        boost.detail.function.functor_manager_operation_type op,
        boost.detail.function.function_obj_tag __unnamed003) {
        akxj(in_buffer, out_buffer, op);
    }

    internal static unsafe void ManageFirstFunctor(boost.detail.function.function_buffer* in_buffer,
        boost.detail.function.function_buffer* out_buffer,
        boost.detail.function.functor_manager_operation_type op,
        boost.mpl.hb __unnamed003) {
        akxl(in_buffer, out_buffer, op);
    }

    internal static unsafe void ManageSecondFunctor(boost.detail.function.function_buffer* in_buffer,
        boost.detail.function.function_buffer* out_buffer,
        boost.detail.function.functor_manager_operation_type op,
        boost.mpl.hb __unnamed003) {
        akxk(in_buffer, out_buffer, op);
    }

    internal static unsafe void ManageThirdFunctor(boost.detail.function.function_buffer* in_buffer,
        boost.detail.function.function_buffer* out_buffer,
        boost.detail.function.functor_manager_operation_type op,
        boost.mpl.hb __unnamed003) {
        akxj(in_buffer, out_buffer, op);
    }

    /// <summary>
    /// Same index mapping and offset 8 as ApplyVisitor, but dispatch goes through akyr instead of
    /// akxp.
    /// </summary>
    internal static unsafe Double ApplyVisitorConst(boost.gx* a, boost.detail.variant.aci* visitor) {
        Int32 which = *(Int32*)a;
        Int32 logicalWhich;
        if (which < 0) {
            logicalWhich = -1 - which;
        } else {
            logicalWhich = which;
        }
        boost.gx.has_fallback_type_ fallback = default(boost.gx.has_fallback_type_);
        boost.mpl.gy noBackup = default(boost.mpl.gy);
        return akyr(which, logicalWhich, visitor, (void*)((byte*)a + 8), noBackup, fallback, 0, 0);
    }
}
