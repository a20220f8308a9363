/*
 * Low-level helpers that read and write raw memory as 32-bit words. Output sinks count characters,
 * lines and columns, or pass each character to a buffer object through bozx. Generator steps pass
 * a sink and a component to bpsn or bptl along with a fresh pass-through filter, and one-word
 * holders store an address. Vector helpers treat a three-word header as start, end of used
 * elements and end of storage at offsets 0, 4 and 8. They build empty headers, hand the nonzero
 * second word of each 8-byte element to ajiz, swap headers, compute growth and allocate room.
 * Other helpers step through 88-byte argument records, set visitor fields and swap pointer pairs.
 */
using System.Runtime.InteropServices;

internal partial class Module1
{
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool BufferingPolicyOutput(boost.spirit.karma.detail.buffering_policy* policy, char* value)
    {
        // The policy's first word is read as an address, and zero means no buffer is attached.
        uint buffer = (uint)(*(int*)policy);
        if (0U != buffer)
        {
            // With a buffer set, the character goes to bozx with the object four bytes past that
            // address, and the method returns false; it returns true only when the first word is
            // zero.
            bozx((std.ie*)(buffer + 4U), (char)(*(ushort*)value));
            return false;
        }
        return true;
    }

    /// <summary>
    /// Stores arg0's address, not the bytes it points to, in the holder's first word and returns
    /// the holder.
    /// </summary>
    internal static unsafe boost.fusion.wwf* ConstructHolder(boost.fusion.wwf* wwf, sbyte* arg0)
    {
        *(int*)wwf = (int)arg0;
        return wwf;
    }

    internal static unsafe void IncrementCount(boost.spirit.karma.detail.wva* wva)
    {
        *(int*)wva = *(int*)wva + 1;
    }

    /// <summary>
    /// Passes the first word of _Left and the byte at _Val to atij, then returns _Left so calls can
    /// be chained.
    /// </summary>
    internal static unsafe std.cma* AppendCharacter(std.cma* _Left, sbyte* _Val)
    {
        atij(*(int*)_Left, *_Val);
        return _Left;
    }

    internal static unsafe boost.fusion.wwg* ConstructHolder(boost.fusion.wwg* wwg, sbyte* arg0)
    {
        *(int*)wwg = (int)arg0;
        return wwg;
    }

    /// <summary>
    /// Returns true only when bpsn succeeds for the literal with a new pass-through filter; the
    /// unused-type arguments are never read.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GenerateLiteral(boost.spirit.karma.wwe* str, boost.spirit.karma.detail.wnf* sink, boost.spirit.unused_type* __unnamed001, boost.spirit.unused_type* d, boost.spirit.unused_type __unnamed003)
    {
        boost.spirit.karma.detail.pass_through_filter pass_through_filter = new boost.spirit.karma.detail.pass_through_filter();
        bool result = false;
        if (bpsn(sink, (std.hv*)str, pass_through_filter))
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Returns attr as given; the second argument is not read.
    /// </summary>
    internal static unsafe sbyte* ExtractAttribute(sbyte* attr, boost.spirit.wpj* __unnamed001)
    {
        return attr;
    }

    internal static unsafe void TrackPosition(boost.spirit.karma.detail.position_sink* position_sink, char* value)
    {
        *(int*)position_sink += 1;
        int value2 = *((ushort*)value);
        if (value2 == 10)
        {
            *(int*)((byte*)position_sink + 4) += 1;
            *(int*)((byte*)position_sink + 8) = 1;
            return;
        }
        *(int*)((byte*)position_sink + 8) += 1;
    }

    internal static unsafe void BufferSinkOutput(boost.spirit.karma.detail.buffer_sink* m, char* value)
    {
        // Passes the character to bozx with the object four bytes into the sink, with no counting
        // and no check for a missing target.
        bozx((std.ie*)((byte*)m + 4), (char)(*(ushort*)value));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GenerateString(boost.spirit.karma.detail.wnf* sink, std.hv* c, boost.spirit.unused_type __unnamed002, boost.spirit.unused_type __unnamed003)
    {
        // Takes the same path as GenerateLiteral but returns bpsn's result directly.
        boost.spirit.karma.detail.pass_through_filter pass_through_filter = new boost.spirit.karma.detail.pass_through_filter();
        return bpsn(sink, c, pass_through_filter);
    }

    internal static unsafe sbyte* ExtractAttribute(sbyte* attr, boost.spirit.wpj* __unnamed001, boost.mpl.gy __unnamed002)
    {
        return attr;
    }

    /// <summary>
    /// Uses the same three counters as the sink overload; the signed byte is compared with 10, so
    /// only that value starts a new line.
    /// </summary>
    internal static unsafe void TrackPosition(boost.spirit.karma.detail.position_policy* position_policy, sbyte* value)
    {
        *(int*)position_policy += 1;
        sbyte b = *value;
        if (b == 10)
        {
            *(int*)((byte*)position_policy + 4) += 1;
            *(int*)((byte*)position_policy + 8) = 1;
            return;
        }
        *(int*)((byte*)position_policy + 8) += 1;
    }

    /// <summary>
    /// Single-byte form of the buffered output above. The signed byte is widened to char before the
    /// call, so a negative byte such as -1 arrives as U+FFFF.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool BufferingPolicyOutput(boost.spirit.karma.detail.buffering_policy* buffer_policy, sbyte* value)
    {
        uint buffer = (uint)(*(int*)buffer_policy);
        if (0U != buffer)
        {
            bozx((std.ie*)(buffer + 4U), (char)(*value));
            return false;
        }
        return true;
    }

    /// <summary>
    /// Like the other ConstructFromSequence, ConstructFromValue and CopyConstruct helpers, this
    /// stores the source's address in the target's first word and returns the target. The
    /// pointed-to data is not copied.
    /// </summary>
    internal static unsafe boost.fusion.wwi* ConstructFromSequence(boost.fusion.wwi* cons, boost.fusion.wot* seq)
    {
        *(int*)cons = (int)seq;
        return cons;
    }

    internal static unsafe boost.fusion.wwj* ConstructFromSequence(boost.fusion.wwj* vec, boost.fusion.wwf* seq)
    {
        *(int*)vec = (int)seq;
        return vec;
    }

    /// <summary>
    /// Returns the caller's buffer untouched; seq is never read, so nothing about the sequence
    /// reaches the result.
    /// </summary>
    internal static unsafe boost.fusion.ceq* MakeSequenceBegin(boost.fusion.ceq* _Left, boost.fusion.wot* seq)
    {
        return _Left;
    }

    internal static unsafe boost.fusion.wwk* ConstructFromSequence(boost.fusion.wwk* vec, boost.fusion.wwf* seq)
    {
        *(int*)vec = (int)seq;
        return vec;
    }

    internal static unsafe boost.fusion.wwk* ConstructFromValue(boost.fusion.wwk* vec, boost.fusion.wwf* v)
    {
        *(int*)vec = (int)v;
        return vec;
    }

    /// <summary>
    /// Same as MakeSequenceBegin: memo is returned unchanged and seq is ignored.
    /// </summary>
    internal static unsafe boost.fusion.ceq* MakeSequenceEnd(boost.fusion.ceq* memo, boost.fusion.wot* seq)
    {
        return memo;
    }

    internal static unsafe boost.fusion.wwj* ConstructFromValue(boost.fusion.wwj* vec, boost.fusion.wwf* v)
    {
        *(int*)vec = (int)v;
        return vec;
    }

    internal static unsafe boost.fusion.wwi* ConstructFromValue(boost.fusion.wwi* cons, boost.fusion.wot* t)
    {
        *(int*)cons = (int)t;
        return cons;
    }

    /// <summary>
    /// The copy holds in_vec's own address, so it reads through to in_vec instead of taking its
    /// contents.
    /// </summary>
    internal static unsafe boost.fusion.wwk* CopyConstruct(boost.fusion.wwk* vec, boost.fusion.wwf* in_vec)
    {
        *(int*)vec = (int)in_vec;
        return vec;
    }

    internal static unsafe boost.fusion.wwj* CopyConstruct(boost.fusion.wwj* vec, boost.fusion.wwf* in_vec)
    {
        *(int*)vec = (int)in_vec;
        return vec;
    }

    internal static unsafe boost.fusion.wwi* CopyConstruct(boost.fusion.wwi* cons, boost.fusion.wot* in_cons)
    {
        *(int*)cons = (int)in_cons;
        return cons;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GenerateString(boost.spirit.karma.detail.wnf* sink, std.hv* c)
    {
        boost.spirit.karma.detail.pass_through_filter pass_through_filter = new boost.spirit.karma.detail.pass_through_filter();
        return bpsn(sink, c, pass_through_filter);
    }

    internal static unsafe void TrackPosition(boost.spirit.karma.detail.position_sink* position_sink, sbyte* value)
    {
        *(int*)position_sink += 1;
        sbyte b = *value;
        if (b == 10)
        {
            *(int*)((byte*)position_sink + 4) += 1;
            *(int*)((byte*)position_sink + 8) = 1;
            return;
        }
        *(int*)((byte*)position_sink + 8) += 1;
    }

    internal static unsafe void BufferSinkOutput(boost.spirit.karma.detail.buffer_sink* m, sbyte* value)
    {
        // A negative byte is widened to a char near U+FFFF before reaching bozx, the same as in
        // the buffered overload.
        bozx((std.ie*)((byte*)m + 4), (char)(*value));
    }

    /// <summary>
    /// Returns _Left; the iterator argument plays no part in the result.
    /// </summary>
    internal static unsafe boost.spirit.unused_type* SelectUnusedAttribute(boost.spirit.unused_type* _Left, boost.fusion.wwj* i)
    {
        return _Left;
    }

    /// <summary>
    /// The iterator's first word holds the component's address, and it is returned reinterpreted.
    /// </summary>
    internal static unsafe boost.spirit.karma.wou* DereferenceElement(boost.fusion.wwq* i)
    {
        return (boost.spirit.karma.wou*)*(int*)i;
    }

    /// <summary>
    /// The sink is the address held in b's first word, and the filter passes characters through
    /// unchanged.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GenerateComponent(boost.spirit.karma.detail.wlt* b, boost.spirit.karma.wou* component, boost.spirit.unused_type* attr)
    {
        boost.spirit.karma.detail.pass_through_filter pass_through_filter = new boost.spirit.karma.detail.pass_through_filter();
        bool flag = false;
        if (bpsn((boost.spirit.karma.detail.wnf*)*(int*)b, (std.hv*)component, pass_through_filter))
        {
            flag = true;
        }
        // The result is inverted: true when bpsn returns false, and false when it succeeds.
        return !flag;
    }

    /// <summary>
    /// The new position is the address in i's first word plus 24 bytes, so 1000 becomes 1024;
    /// MakeNext computes the same value.
    /// </summary>
    internal static unsafe boost.fusion.wwr* AdvanceToNext(boost.fusion.wwr* next, boost.fusion.wwi* i)
    {
        *(int*)next = *(int*)i + 24;
        return next;
    }

    internal static unsafe boost.fusion.wwr* MakeNext(boost.fusion.wwr* next, boost.fusion.wwi* i)
    {
        *(int*)next = *(int*)i + 24;
        return next;
    }

    /// <summary>
    /// Reinterprets the same address as the other type, with no reads or writes.
    /// </summary>
    internal static unsafe boost.fusion.wwi* ToCons(boost.fusion.wwq* _Right)
    {
        return (boost.fusion.wwi*)_Right;
    }

    internal static unsafe boost.fusion.wwr* ConstructFromSequence(boost.fusion.wwr* next, boost.fusion.woz* in_cons)
    {
        *(int*)next = (int)in_cons;
        return next;
    }

    internal static unsafe boost.spirit.unused_type* ExtractUnusedAttribute(boost.spirit.unused_type* _Left, boost.fusion.wwj* i)
    {
        return _Left;
    }

    internal static unsafe boost.spirit.karma.wou* DereferenceElement(boost.fusion.wwi* i)
    {
        return (boost.spirit.karma.wou*)*(int*)i;
    }

    /// <summary>
    /// Same as the other GenerateLiteral, but the component itself is the text passed to bpsn.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GenerateLiteral(boost.spirit.karma.wou* component, boost.spirit.karma.detail.wnf* sink, boost.spirit.wpj* __unnamed001, boost.spirit.unused_type* d, boost.spirit.unused_type __unnamed003)
    {
        boost.spirit.karma.detail.pass_through_filter pass_through_filter = new boost.spirit.karma.detail.pass_through_filter();
        bool result = false;
        if (bpsn(sink, (std.hv*)component, pass_through_filter))
        {
            result = true;
        }
        return result;
    }

    internal static unsafe boost.spirit.karma.wtl* DereferenceElement(boost.fusion.wwv* i)
    {
        return (boost.spirit.karma.wtl*)*(int*)i;
    }

    /// <summary>
    /// Reads three words from b: the sink at offset 0, the wpj context at 4 and the unused
    /// attribute at 8. These go to bptl together with attr, and the result is negated so true means
    /// bptl failed. The component argument is not used.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GenerateComponent(boost.spirit.karma.detail.wlt* b, boost.spirit.karma.wtl* component, sbyte* attr)
    {
        return !bptl(
            (boost.spirit.karma.detail.wnf*)*(int*)b,
            (boost.spirit.wpj*)*(int*)((byte*)b + 4),
            (boost.spirit.unused_type*)*(int*)((byte*)b + 8),
            attr);
    }

    internal static unsafe boost.fusion.ceq* MakeSequenceBegin(boost.fusion.ceq* _Left, boost.fusion.wwr* i)
    {
        return _Left;
    }

    /// <summary>
    /// Unlike CopyConstruct, this copies the word stored in i, not i's address; ConvertVectorFrom,
    /// AssignVector and MoveVector do the same.
    /// </summary>
    internal static unsafe boost.fusion.wwk* ConvertVector(boost.fusion.wwk* vec, boost.fusion.wwj* i)
    {
        *(int*)vec = *(int*)i;
        return vec;
    }

    /// <summary>
    /// Returns false without reading any argument, so callers see no failing element whatever the
    /// inputs.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AnyElementFails(boost.fusion.ceq* _First1, boost.fusion.wwk* _Last1, boost.fusion.ceq* _First2, boost.fusion.wwk* _Last2, boost.spirit.karma.detail.wlt* f, boost.mpl.hb __unnamed005)
    {
        return false;
    }

    /// <summary>
    /// The expression's first word is treated as its child pointer, so the same address is returned
    /// retyped.
    /// </summary>
    internal static unsafe sbyte** ChildExpression(boost.proto.exprns_.wwp* e)
    {
        return (sbyte**)e;
    }

    /// <summary>
    /// Copies the pointer value held at car into cdr, not the address of car; the CopyConstruct
    /// overload for cdr behaves the same way.
    /// </summary>
    internal static unsafe boost.fusion.www* ConstructFromSequence(boost.fusion.www* cdr, sbyte** car)
    {
        *(int*)cdr = *(int*)car;
        return cdr;
    }

    internal static unsafe boost.fusion.ceq* MakeSequenceEnd(boost.fusion.ceq* _Left, boost.fusion.wwr* i)
    {
        return _Left;
    }

    internal static unsafe boost.fusion.wwr* ToCons(boost.fusion.wwv* _Right)
    {
        return (boost.fusion.wwr*)_Right;
    }

    internal static unsafe boost.spirit.karma.wou* FrontElement(boost.fusion.wwi* i)
    {
        return (boost.spirit.karma.wou*)*(int*)i;
    }

    internal static unsafe boost.fusion.www* CopyConstruct(boost.fusion.www* cdr, sbyte** in_car)
    {
        *(int*)cdr = *(int*)in_car;
        return cdr;
    }

    internal static unsafe boost.proto.exprns_.wwp* ExpressionReference(boost.proto.exprns_.wwp* _Left)
    {
        return _Left;
    }

    /// <summary>
    /// text must point to a readable pointer; that inner pointer and str go to ajlt, and str is
    /// returned.
    /// </summary>
    internal static unsafe boost.spirit.karma.wwe* ConstructLiteral(boost.spirit.karma.wwe* str, sbyte** text)
    {
        ajlt((std.hv*)str, *text);
        return str;
    }

    /// <summary>
    /// Passes the character through unchanged; the filter object is not read.
    /// </summary>
    internal static unsafe sbyte FilterCharacter(boost.spirit.karma.detail.pass_through_filter* e1, sbyte ch)
    {
        return ch;
    }

    internal static unsafe boost.spirit.unused_type* ExtractUnusedAttribute(boost.spirit.unused_type* _Left, boost.fusion.wwj* i, boost.mpl.gy __unnamed002)
    {
        return _Left;
    }

    internal static unsafe boost.spirit.karma.wtl* DereferenceElement(boost.fusion.wwr* i)
    {
        return (boost.spirit.karma.wtl*)*(int*)i;
    }

    internal static unsafe boost.fusion.wwk* ConvertVectorFrom(boost.fusion.wwk* vec, boost.fusion.wwj* i)
    {
        *(int*)vec = *(int*)i;
        return vec;
    }

    internal static unsafe boost.spirit.karma.wtl* FrontElement(boost.fusion.wwr* i)
    {
        return (boost.spirit.karma.wtl*)*(int*)i;
    }

    internal static unsafe sbyte* ExtractSequenceAttribute(sbyte* attr, boost.spirit.wpj* __unnamed001)
    {
        return attr;
    }

    internal static unsafe boost.fusion.wwk* ConvertVectorFrom(boost.fusion.wwk* vec, boost.fusion.wwj* i, boost.mpl.hb __unnamed001)
    {
        *(int*)vec = *(int*)i;
        return vec;
    }

    internal static unsafe sbyte* ExtractSequenceAttribute(sbyte* attr, boost.spirit.wpj* __unnamed001, boost.mpl.gy __unnamed002)
    {
        return attr;
    }

    internal static unsafe boost.fusion.wwk* AssignVector(boost.fusion.wwk* vec, boost.fusion.wwj* i)
    {
        *(int*)vec = *(int*)i;
        return vec;
    }

    internal static unsafe boost.fusion.wwk* MoveVector(boost.fusion.wwk* vec, boost.fusion.wwj* i)
    {
        *(int*)vec = *(int*)i;
        return vec;
    }

    /// <summary>
    /// Returns the address stored in the first word; the index-type argument does not change which
    /// element is produced.
    /// </summary>
    internal static unsafe sbyte* ElementAt(boost.fusion.wwf* wwf, boost.mpl.mr A_0)
    {
        return (sbyte*)*(int*)wwf;
    }

    internal static unsafe sbyte* ExtractElementAttribute(sbyte* attr, boost.spirit.wpj* __unnamed001)
    {
        return attr;
    }

    /// <summary>
    /// Keeps the low four bits, so 0xAB gives 11.
    /// </summary>
    internal static int LowNibble(byte n)
    {
        return (int)(n & 15);
    }

    /// <summary>
    /// Shifts the byte right by four, so 0xAB gives 10; the other two arguments are ignored.
    /// </summary>
    internal static unsafe byte HighNibble(byte* n, byte* __unnamed001, int __unnamed002)
    {
        return (byte)((uint)(*n) >> 4);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsZero(byte n)
    {
        return n == 0;
    }

    /// <summary>
    /// Identical test to IsZero.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsEmpty(byte n)
    {
        return n == 0;
    }

    internal static unsafe sbyte* ExtractElementAttribute(sbyte* attr, boost.spirit.wpj* __unnamed001, boost.mpl.gy __unnamed002)
    {
        return attr;
    }

    internal static int LowNibble(byte n, boost.mpl.hb __unnamed001)
    {
        return (int)(n & 15);
    }

    internal static unsafe byte HighNibble(byte* n, boost.mpl.hb __unnamed001)
    {
        return (byte)((uint)(*n) >> 4);
    }

    /// <summary>
    /// Placement form: returns _Where without allocating, and the size argument is ignored.
    /// </summary>
    internal static unsafe void* @new(uint __unnamed000, void* _Where, dl.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    /// <summary>
    /// The name field of an argument record starts four bytes in, and its address is returned
    /// without copying.
    /// </summary>
    internal static unsafe std.hv* GetArgumentName(Mivetix.ToolMethodArgument* arg)
    {
        return (std.hv*)((byte*)arg + 4);
    }

    /// <summary>
    /// Stores the tool registry at offset 0 and the core registry at offset 4, then sets up an
    /// empty three-word vector at offset 8.
    /// </summary>
    internal static unsafe Mivetix.dl.ExpressionVisitor* ConstructExpressionVisitor(Mivetix.dl.ExpressionVisitor* visitor, Mivetix.ToolRegistry* toolRegistry, Mivetix.ToolRegistry* coreRegistry)
    {
        *(int*)visitor = (int)toolRegistry;
        *(int*)((byte*)visitor + 4) = (int)coreRegistry;
        // The zeroed words make an empty header, which DestroyExpressionVisitor later passes to
        // bpvp. Construction must therefore come before destruction, or bpvp sees whatever bytes
        // were there.
        std.xar* methodArgumentStack = (std.xar*)((byte*)visitor + 8);
        *(int*)methodArgumentStack = 0;
        *(int*)((byte*)methodArgumentStack + 4) = 0;
        *(int*)((byte*)methodArgumentStack + 8) = 0;
        return visitor;
    }

    /// <summary>
    /// Both VisitExpression overloads do nothing, so variable references and numbers leave the
    /// visitor unchanged.
    /// </summary>
    internal static unsafe void VisitExpression(Mivetix.dl.ExpressionVisitor* visitor, std.hv* variableRef)
    {
    }

    internal static unsafe void VisitExpression(Mivetix.dl.ExpressionVisitor* visitor, boost.gx* number)
    {
    }

    internal static unsafe void DestroyExpressionVisitor(Mivetix.dl.ExpressionVisitor* visitor)
    {
        bpvp((std.xar*)((byte*)visitor + 8));
    }

    /// <summary>
    /// Only the second word is read and, when nonzero, passed to ajiz; neither word is cleared
    /// afterwards. The two overloads below work the same way.
    /// </summary>
    internal static unsafe void ReleaseSharedPointer(boost.xaq* _Left)
    {
        uint ptr = (uint)(*(int*)((byte*)_Left + 4));
        if (0U != ptr)
        {
            ajiz(ptr);
        }
    }

    internal static unsafe void ReleaseSharedPointer(boost.xas* _Left)
    {
        uint ptr = (uint)(*(int*)((byte*)_Left + 4));
        if (0U != ptr)
        {
            ajiz(ptr);
        }
    }

    internal static unsafe void ReleaseSharedPointer(boost.xat* _Left)
    {
        uint ptr = (uint)(*(int*)((byte*)_Left + 4));
        if (0U != ptr)
        {
            ajiz(ptr);
        }
    }

    /// <summary>
    /// Continue and exit statements both set the byte at offset 20 to 1, and nothing in these
    /// methods clears it.
    /// </summary>
    internal static unsafe void VisitStatement(Mivetix.TimingModelGenerationVisitor* visitor, Mivetix.AST.ContinueStatement* statement)
    {
        *((sbyte*)visitor + 20) = 1;
    }

    internal static unsafe void VisitStatement(Mivetix.TimingModelGenerationVisitor* visitor, Mivetix.AST.ExitStatement* statement)
    {
        *((sbyte*)visitor + 20) = 1;
    }

    /// <summary>
    /// Hands the vector header at offset 8 to bpvp; no other field is touched.
    /// </summary>
    internal static unsafe void DestroyTimingModelGenerationVisitor(Mivetix.TimingModelGenerationVisitor* visitor)
    {
        bpvp((std.xar*)((byte*)visitor + 8));
    }

    internal static unsafe Mivetix.TimingModelGenerator* AsTimingModelGenerator(Mivetix.TimingModelGenerator* generator)
    {
        return generator;
    }

    /// <summary>
    /// Returns the address held in the first word, retyped as the node interface.
    /// </summary>
    internal static unsafe Mivetix.Timing.ICallNode.IArgumentNode* GetArgumentNode(boost.xas* _Left)
    {
        return (Mivetix.Timing.ICallNode.IArgumentNode*)*(int*)_Left;
    }

    /// <summary>
    /// Checks only the first word; a pair holding zero there counts as null whatever its second
    /// word holds.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNullPointer(boost.anv* p)
    {
        return *(int*)p == 0;
    }

    /// <summary>
    /// Zeroes both words, so IsNullPointer returns true for the result.
    /// </summary>
    internal static unsafe boost.anv* ConstructNullPointer(boost.anv* p)
    {
        *(int*)p = 0;
        *(int*)((byte*)p + 4) = 0;
        return p;
    }

    internal static unsafe void SwapVectors(std.xar* _Left, std.xar* _Right)
    {
        // Swapping a vector with itself is skipped; otherwise all three header words are
        // exchanged.
        if (_Left != _Right)
        {
            SwapVectorStorage((std.xav*)_Left, (std.xav*)_Right);
        }
    }

    /// <summary>
    /// Walks the 8-byte elements from the start word to the end word and passes each nonzero second
    /// word to ajiz. It then sets end equal to start, so the size becomes zero while the
    /// storage-end word keeps the capacity. For example, start 2000 and end 2024 visit three
    /// elements.
    /// </summary>
    internal static unsafe void ClearVector(std.xar* _Left)
    {
        boost.xaq* ptr = (boost.xaq*)*(int*)((byte*)_Left + 4);
        for (boost.xaq* ptr2 = (boost.xaq*)*(int*)_Left; ptr2 != ptr; ptr2 = (boost.xaq*)((byte*)ptr2 + 8))
        {
            uint ptr3 = (uint)(*(int*)((byte*)ptr2 + 4));
            if (0U != ptr3)
            {
                ajiz(ptr3);
            }
        }
        *(int*)((byte*)_Left + 4) = *(int*)_Left;
    }

    /// <summary>
    /// When the end word differs from the storage-end word, the value goes to bpvc. When they
    /// match, because storage is full or both words are zero, bpxh receives the end address and the
    /// value.
    /// </summary>
    internal static unsafe void PushBackCopy(std.xar* _Left, boost.xaq* _Val)
    {
        uint uV = (uint)(*(int*)((byte*)_Left + 4));
        if (unchecked((int)uV) != *(int*)((byte*)_Left + 8))
        {
            bpvc(_Left, _Val);
            return;
        }
        bpxh(_Left, uV, _Val);
    }

    /// <summary>
    /// Same branching as PushBackCopy, with the same two callees.
    /// </summary>
    internal static unsafe void PushBackMove(std.xar* _Left, boost.xaq* _Right)
    {
        uint uV = (uint)(*(int*)((byte*)_Left + 4));
        if ((int)uV != *(int*)((byte*)_Left + 8))
        {
            bpvc(_Left, _Right);
            return;
        }
        bpxh(_Left, uV, _Right);
    }

    internal static unsafe void DestroyVector(std.xar* _Left)
    {
        bpvp(_Left);
    }

    /// <summary>
    /// All three header words are zero, meaning no storage and no elements.
    /// </summary>
    internal static unsafe std.xar* ConstructEmptyVector(std.xar* _Left)
    {
        *(int*)_Left = 0;
        *(int*)((byte*)_Left + 4) = 0;
        *(int*)((byte*)_Left + 8) = 0;
        return _Left;
    }

    /// <summary>
    /// Same end-versus-storage-end test as the xar overloads, but using bpvh and bpxm.
    /// </summary>
    internal static unsafe void PushBackCopy(std.xau* _Left, boost.xas* _Val)
    {
        uint uV = (uint)(*(int*)((byte*)_Left + 4));
        if ((int)uV != *(int*)((byte*)_Left + 8))
        {
            bpvh(_Left, _Val);
            return;
        }
        bpxm(_Left, uV, _Val);
    }

    internal static unsafe void PushBackMove(std.xau* _Left, boost.xas* _Right)
    {
        uint uV = (uint)((uint)*(int*)((byte*)_Left + 4));
        if ((int)uV != *(int*)((byte*)_Left + 8))
        {
            bpvh(_Left, _Right);
            return;
        }
        bpxm(_Left, uV, _Right);
    }

    internal static unsafe void DestroyVector(std.xau* _Left)
    {
        bpvt(_Left);
    }

    internal static unsafe std.xau* ConstructEmptyVector(std.xau* _Left)
    {
        *(int*)_Left = 0;
        *(int*)((byte*)_Left + 4) = 0;
        *(int*)((byte*)_Left + 8) = 0;
        return _Left;
    }

    /// <summary>
    /// Elements are 48 bytes, so the count is (end - start) / 48. An index at or above the count
    /// calls bpvu before the address is formed. With start 1000 and end 1144 the count is 3, so
    /// index 1 gives 1048 and index 3 reaches bpvu.
    /// </summary>
    internal static unsafe Mivetix.AST.ExpressionNode* ExpressionAt(std.np* expressions, uint index)
    {
        int num = *(int*)expressions;
        if ((uint)((*(int*)((byte*)expressions + 4) - num) / 48) <= index)
        {
            bpvu();
        }
        return (Mivetix.AST.ExpressionNode*)((int)(index * 48U) + num);
    }

    /// <summary>
    /// Exchanges both words of the pair, the pointer at offset 0 and the second word at offset 4,
    /// without calling ajiz.
    /// </summary>
    internal static unsafe void SwapSharedPointers(boost.anv* p, boost.anv* other)
    {
        Mivetix.Method* value = (Mivetix.Method*)*(int*)p;
        *(int*)p = *(int*)other;
        *(int*)other = (int)value;
        int counter = *(int*)((byte*)other + 4);
        *(int*)((byte*)other + 4) = *(int*)((byte*)p + 4);
        *(int*)((byte*)p + 4) = counter;
    }

    /// <summary>
    /// Swaps start, end and storage-end word by word; no allocator state is exchanged.
    /// </summary>
    internal static unsafe void SwapVectorStorage(std.xav* _Left, std.xav* _Right)
    {
        int num = *(int*)((byte*)_Left + 0);
        *(int*)((byte*)_Left + 0) = *(int*)((byte*)_Right + 0);
        *(int*)((byte*)_Right + 0) = num;
        int num2 = *(int*)((byte*)_Left + 4);
        *(int*)((byte*)_Left + 4) = *(int*)((byte*)_Right + 4);
        *(int*)((byte*)_Right + 4) = num2;
        int num3 = *(int*)((byte*)_Left + 8);
        *(int*)((byte*)_Left + 8) = *(int*)((byte*)_Right + 8);
        *(int*)((byte*)_Right + 8) = num3;
    }

    /// <summary>
    /// The header's address is returned retyped as the allocator; all GetAllocator overloads do
    /// this.
    /// </summary>
    internal static unsafe std.xaw* GetAllocator(std.xar* _Left)
    {
        return (std.xaw*)_Left;
    }

    internal static unsafe void OrphanRange(std.xar* _First, boost.xaq* A_0, boost.xaq* A_1)
    {
    }

    /// <summary>
    /// Runs the same release loop as ClearVector over [_First, _Last) without changing any header
    /// word; _Left is not read, and an empty range does nothing.
    /// </summary>
    internal static unsafe void DestroyRange(std.xar* _Left, boost.xaq* _First, boost.xaq* _Last)
    {
        boost.xaq* ptr = _First;
        if (ptr != _Last)
        {
            do
            {
                uint ptr2 = (uint)(*(int*)((byte*)ptr + 4));
                if (0U != ptr2)
                {
                    ajiz(ptr2);
                }
                ptr = (boost.xaq*)((byte*)ptr + 8);
            }
            while (ptr != _Last);
        }
    }

    internal static unsafe std.xax* GetAllocator(std.xau* _Left)
    {
        return (std.xax*)_Left;
    }

    internal static unsafe void OrphanRange(std.xau* _First, boost.xas* A_0, boost.xas* A_1)
    {
    }

    internal static unsafe std.xaw* GetAllocator(std.xay* _Left)
    {
        return (std.xaw*)_Left;
    }

    internal static unsafe std.xax* GetAllocator(std.xaz* _Left)
    {
        return (std.xax*)_Left;
    }

    internal static unsafe void DestroyRange(std.xau* _Left, boost.xas* _First, boost.xas* _Last)
    {
        boost.xas* ptr = _First;
        if (ptr != _Last)
        {
            do
            {
                uint ptr2 = (uint)(*(int*)((byte*)ptr + 4));
                if (0U != ptr2)
                {
                    ajiz(ptr2);
                }
                ptr = (boost.xas*)((byte*)ptr + 8);
            }
            while (ptr != _Last);
        }
    }

    /// <summary>
    /// These Foreach helpers return null and read nothing. Among the Foreach helpers, only
    /// ForeachContain, ForeachDone, ForeachNext and ForeachDeref touch memory.
    /// </summary>
    internal static unsafe boost.xba* ForeachIsRvalue(std.aom* A_0, int A_1)
    {
        return null;
    }

    internal static unsafe boost.@foreach.xbb* ForeachIsLightweightProxy(std.aom** A_0, boost_foreach_argument_dependent_lookup_hack A_1)
    {
        return null;
    }

    internal static unsafe boost.mpl.xbc* ForeachNot(boost.@foreach.xbb* A_0)
    {
        return null;
    }

    internal static unsafe boost.@foreach.xbd* ForeachIsNoncopyable(std.aom** A_0, boost_foreach_argument_dependent_lookup_hack A_1)
    {
        return null;
    }

    internal static unsafe boost.mpl.xbe* ForeachOr(boost.mpl.xbc* A_0, boost.@foreach.xbd* A_1)
    {
        return null;
    }

    internal static unsafe boost.mpl.xbf* ForeachAnd(boost.xba* A_0, boost.mpl.xbe* A_1)
    {
        return null;
    }

    /// <summary>
    /// Stores t's address in the holder's first word.
    /// </summary>
    internal static unsafe boost.foreach_detail_.xbg* ForeachContain(boost.foreach_detail_.xbg* _Left, std.aom* t, boost.mpl.gy* __unnamed002)
    {
        *(int*)_Left = (int)t;
        return _Left;
    }

    internal static unsafe boost.mpl.hb* ForeachEncodeType(std.aom* A_0)
    {
        return null;
    }

    internal static unsafe boost.foreach_detail_.xbh* ForeachTypeOf(std.aom* A_0, boost.mpl.hb* A_1)
    {
        return null;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ForeachDone(boost.foreach_detail_.auto_any_base* cur, boost.foreach_detail_.auto_any_base* end, boost.foreach_detail_.xbh* __unnamed002)
    {
        // The loop ends when both cursors hold the same address.
        return *(int*)cur == *(int*)end;
    }

    /// <summary>
    /// Records are 88 bytes apart, so after three steps a cursor starting at 5000 reaches 5264.
    /// </summary>
    internal static unsafe void ForeachNext(boost.foreach_detail_.auto_any_base* cur, boost.foreach_detail_.xbh* __unnamed001)
    {
        *(int*)cur = *(int*)cur + 88;
    }

    internal static unsafe Mivetix.ToolMethodArgument* ForeachDeref(boost.foreach_detail_.auto_any_base* cur, boost.foreach_detail_.xbh* __unnamed001)
    {
        return (Mivetix.ToolMethodArgument*)*(int*)cur;
    }

    /// <summary>
    /// Ties return _Left; with 4 and 4 the first pointer comes back, and with 3 and 5 the second.
    /// </summary>
    internal static unsafe int* MaxOf(int* _Left, int* _Right)
    {
        int* result;
        if (*_Left >= *_Right)
        {
            result = _Left;
        }
        else
        {
            result = _Right;
        }
        return result;
    }

    internal static unsafe std.xar* ForwardVector(std.xar* _Val)
    {
        return _Val;
    }

    internal static unsafe void SwapAllocators(std.xaw* A_0, std.xaw* A_1)
    {
    }

    internal static unsafe boost.xaq* ForwardPointer(boost.xaq* _Arg)
    {
        return _Arg;
    }

    internal static unsafe boost.xaq* MovePointer(boost.xaq* _Arg)
    {
        return _Arg;
    }

    internal static unsafe boost.xaq* AddressOf(boost.xaq* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe std.xay* ConstructEmptyVector(std.xay* _Left, std._Zero_then_variadic_args_t A_0)
    {
        *(int*)_Left = 0;
        *(int*)((byte*)_Left + 4) = 0;
        *(int*)((byte*)_Left + 8) = 0;
        return _Left;
    }

    internal static unsafe boost.xas* ForwardPointer(boost.xas* _Arg)
    {
        return _Arg;
    }

    internal static unsafe boost.xas* AddressOf(boost.xas* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe std.xaz* ConstructEmptyVector(std.xaz* _Left, std._Zero_then_variadic_args_t A_0)
    {
        *(int*)_Left = 0;
        *(int*)((byte*)_Left + 4) = 0;
        *(int*)((byte*)_Left + 8) = 0;
        return _Left;
    }

    /// <summary>
    /// Exchanges the two stored pointers through a temporary; the pointed-to objects are not
    /// touched.
    /// </summary>
    internal static unsafe void SwapPointers(Mivetix.Method** _Left, Mivetix.Method** _Right)
    {
        Mivetix.Method* method = (Mivetix.Method*)*(int*)_Left;
        *(int*)_Left = *(int*)_Right;
        *(int*)_Right = (int)method;
    }

    internal static unsafe void SwapPointers(boost.xaq** _Left, boost.xaq** _Right)
    {
        int ptr = *(int*)_Left;
        *(int*)_Left = *(int*)_Right;
        *(int*)_Right = ptr;
    }

    /// <summary>
    /// Same release loop as DestroyRange; the allocator argument is not read.
    /// </summary>
    internal static unsafe void DestroyElements(boost.xaq* _First, boost.xaq* _Last, std.xaw* _Al)
    {
        if (_First != _Last)
        {
            do
            {
                uint ptr = (uint)(*(int*)((byte*)_First + 4));
                if (0U != ptr)
                {
                    ajiz(ptr);
                }
                _First = (boost.xaq*)((byte*)_First + 8);
            }
            while (_First != _Last);
        }
    }

    internal static unsafe void DestroyElements(boost.xas* _First, boost.xas* _Last, std.xax* _Al)
    {
        if (_First != _Last)
        {
            do
            {
                uint ptr = (uint)(*(int*)((byte*)_First + 4));
                if (0U != ptr)
                {
                    ajiz(ptr);
                }
                _First = (boost.xas*)((byte*)_First + 8);
            }
            while (_First != _Last);
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IteratorsEqual(std.xbl* _Left, std.xbl* _Right)
    {
        return *(int*)_Left == *(int*)_Right;
    }

    /// <summary>
    /// Advances by one 88-byte argument record, the same stride as ForeachNext.
    /// </summary>
    internal static unsafe std.xbl* IncrementIterator(std.xbl* _Left)
    {
        *(int*)_Left = *(int*)_Left + 88;
        return _Left;
    }

    internal static unsafe Mivetix.ToolMethodArgument* DereferenceIterator(std.xbl* _Left)
    {
        return (Mivetix.ToolMethodArgument*)*(int*)_Left;
    }

    /// <summary>
    /// Copies the pointer value stored at t, unlike the overload above, which stores t itself.
    /// </summary>
    internal static unsafe boost.foreach_detail_.xbg* ForeachContain(boost.foreach_detail_.xbg* _Left, std.aom** t)
    {
        *(int*)_Left = *(int*)t;
        return _Left;
    }

    internal static unsafe std.xav* ConstructEmptyVector(std.xav* _Left)
    {
        *(int*)_Left = 0;
        *(int*)((byte*)_Left + 4) = 0;
        *(int*)((byte*)_Left + 8) = 0;
        return _Left;
    }

    /// <summary>
    /// Capacity is (storage-end - start) &gt;&gt; 3 in 8-byte elements. It grows by half, or to
    /// _Newsize if that is larger, and falls back to 536870911 when adding half would pass that
    /// limit. Capacity 10 gives 15 for a request of 12 and 20 for a request of 20. Capacity 0 gives
    /// the request itself.
    /// </summary>
    internal static unsafe uint CalculateGrowth(std.xar* _Left, uint _Newsize)
    {
        uint num = (uint)(*(int*)((byte*)_Left + 8) - *(int*)_Left >> 3);
        uint result;
        if (num <= 536870911U - (num >> 1))
        {
            uint num2 = (num >> 1) + num;
            if (num2 >= _Newsize)
            {
                result = num2;
            }
            else
            {
                result = _Newsize;
            }
        }
        else
        {
            result = 536870911U;
        }
        return result;
    }

    /// <summary>
    /// Passes the range and destination to bpzu with the header as allocator, discarding bpzu's
    /// result; UninitializedMove returns it.
    /// </summary>
    internal static unsafe void MoveElements(std.xar* _Left, boost.xaq* _First, boost.xaq* _Last, boost.xaq* _Dest)
    {
        bpzu(_First, _Last, _Dest, (std.xaw*)_Left);
    }

    internal static unsafe boost.xaq* UninitializedMove(std.xar* _Left, boost.xaq* _First, boost.xaq* _Last, boost.xaq* _Dest)
    {
        return bpzu(_First, _Last, _Dest, (std.xaw*)_Left);
    }

    /// <summary>
    /// 536870911 is the largest count whose 8-byte size still fits in a 32-bit unsigned value.
    /// </summary>
    internal static unsafe uint MaxSize(std.xar* A_0)
    {
        return 536870911U;
    }

    /// <summary>
    /// Counts above that limit call ajhi before the multiply. Sizes of 4096 bytes or more come from
    /// ajqv, smaller nonzero sizes from Module1.@new, and zero gives null. A count of 600 means
    /// 4800 bytes and goes to ajqv.
    /// </summary>
    internal static unsafe boost.xaq* Allocate(std.xaw* A_0, uint _Count)
    {
        if (_Count > 536870911U)
        {
            ajhi();
        }
        uint num = _Count * 8U;
        void* result;
        if (num >= 4096U)
        {
            result = ajqv(num);
        }
        else if (num != 0U)
        {
            result = Module1.@new(num);
        }
        else
        {
            result = null;
        }
        return (boost.xaq*)result;
    }

    internal static unsafe std.xaw* SelectAllocator(std.xaw* A_0)
    {
        return A_0;
    }

    internal static unsafe std.xbm* ConstructEmptyVector(std.xbm* _Left)
    {
        *(int*)_Left = 0;
        *(int*)((byte*)_Left + 4) = 0;
        *(int*)((byte*)_Left + 8) = 0;
        return _Left;
    }

    /// <summary>
    /// Same growth rule as the xar overload, applied to the xau header.
    /// </summary>
    internal static unsafe uint CalculateGrowth(std.xau* _Left, uint _Newsize)
    {
        uint num = (uint)(*(int*)((byte*)_Left + 8) - *(int*)_Left >> 3);
        uint result;
        if (num <= 536870911U - (num >> 1))
        {
            uint num2 = (num >> 1) + num;
            if (num2 >= _Newsize)
            {
                result = num2;
            }
            else
            {
                result = _Newsize;
            }
        }
        else
        {
            result = 536870911U;
        }
        return result;
    }

    internal static unsafe void MoveElements(std.xau* _Left, boost.xas* _First, boost.xas* _Last, boost.xas* _Dest)
    {
        bpzw(_First, _Last, _Dest, (std.xax*)_Left);
    }

    internal static unsafe boost.xas* UninitializedMove(std.xau* _Left, boost.xas* _First, boost.xas* _Last, boost.xas* _Dest)
    {
        return bpzw(_First, _Last, _Dest, (std.xax*)_Left);
    }

    internal static unsafe uint MaxSize(std.xau* A_0)
    {
        return 536870911U;
    }

    /// <summary>
    /// Same size limit and allocation branches as the xaw Allocate.
    /// </summary>
    internal static unsafe boost.xas* Allocate(std.xax* A_0, uint _Count)
    {
        if (_Count > 536870911U)
        {
            ajhi();
        }
        uint num = _Count * 8U;
        void* result;
        if (num >= 4096U)
        {
            result = ajqv(num);
        }
        else if (num != 0U)
        {
            result = Module1.@new(num);
        }
        else
        {
            result = null;
        }
        return (boost.xas*)result;
    }

    internal static unsafe std.xax* SelectAllocator(std.xax* A_0)
    {
        return A_0;
    }

    /// <summary>
    /// Performs no check; both iterators are ignored.
    /// </summary>
    internal static unsafe void CheckIterators(std.xbl* _Left, std.xbl* _Right)
    {
    }

    internal static unsafe std.xaw* GetAllocatorReference(std.xar* _Left)
    {
        return (std.xaw*)_Left;
    }

    /// <summary>
    /// The extra tag argument is ignored, and the call matches the four-argument MoveElements.
    /// </summary>
    internal static unsafe void MoveElements(std.xar* _Left, boost.xaq* _First, boost.xaq* _Last, boost.xaq* _Dest, std.gw __unnamed003)
    {
        bpzu(_First, _Last, _Dest, (std.xaw*)_Left);
    }
}
