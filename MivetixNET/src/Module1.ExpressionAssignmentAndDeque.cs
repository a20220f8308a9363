/*
 * Provides low-level assignment and container helpers that work on native object layouts through
 * raw pointers and fixed byte offsets. Assignment routines for call, tool-call, tool-method and
 * binary-operator records copy each field in turn, and pass nested sequences to range-assign
 * routines. Those routines reuse existing slots, append new ones and hand surplus ones onward.
 * Vector-like sequences are three words (first, last, end of storage) with element strides of 72,
 * 48 or 88 bytes, and capacity helpers compute growth of one and a half times, clamped to a fixed
 * cap. The rest covers string data access and comparison, container-proxy linking, deque offset
 * arithmetic and a recursive walk that hands tree nodes to atly.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Mivetix;
using Mivetix.AST;

internal partial class Module1
{
    /// <summary>
    /// Native deallocation entry point; this overload also receives a byte count, and is called
    /// below with 8 for proxies and 72 for tree nodes.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig),
     SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0, uint p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig),
     SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0);

    /// <summary>
    /// Copies other into a field by field: the member at offset 0 goes through alcx, the
    /// expression-node sequence at 24 goes through atcy, and then the int at 36 is copied; a is
    /// returned so assignments can chain.
    /// </summary>
    internal static unsafe CallExpressionContent* atct(CallExpressionContent* a, CallExpressionContent* other)
    {
        alcx((std.hv*)a, (std.hv*)other);
        atcy((std.np*)((byte*)a + 24), (std.np*)((byte*)other + 24));
        *(int*)((byte*)a + 36) = *(int*)((byte*)other + 36);
        return a;
    }

    /// <summary>
    /// Same pattern as atct with one more string-like member: alcx at offsets 0 and 24, the
    /// expression-node sequence at 48, then the int at 60.
    /// </summary>
    internal static unsafe ToolCallExpressionContent* atcu(ToolCallExpressionContent* a, ToolCallExpressionContent* other)
    {
        alcx((std.hv*)a, (std.hv*)other);
        alcx((std.hv*)((byte*)a + 24), (std.hv*)((byte*)other + 24));
        atcy((std.np*)((byte*)a + 48), (std.np*)((byte*)other + 48));
        *(int*)((byte*)a + 60) = *(int*)((byte*)other + 60);
        return a;
    }

    /// <summary>
    /// Assigns only the two members at offsets 0 and 24, both through alcx.
    /// </summary>
    internal static unsafe ToolMethodIdentifier* atcv(ToolMethodIdentifier* a, ToolMethodIdentifier* other)
    {
        alcx((std.hv*)a, (std.hv*)other);
        alcx((std.hv*)((byte*)a + 24), (std.hv*)((byte*)other + 24));
        return a;
    }

    /// <summary>
    /// Copies the int at offset 0 directly, then delegates the member at 8 to bsuu, the
    /// binary-element sequence at 48 to atcx and the member at 60 to bspd.
    /// </summary>
    internal static unsafe BinaryOpExpression* atcw(BinaryOpExpression* a, BinaryOpExpression* other)
    {
        *(int*)a = *(int*)other;
        bsuu((boost.gz*)((byte*)a + 8), (boost.gz*)((byte*)other + 8));
        atcx((std.no*)((byte*)a + 48), (std.no*)((byte*)other + 48));
        bspd((boost.nn*)((byte*)a + 60), (boost.nn*)((byte*)other + 60));
        return a;
    }

    /// <summary>
    /// Skips the work when a and _Right are the same object; otherwise reads _Right's first and
    /// last pointers (offsets 0 and 4) and range-assigns them into a with the 72-byte-element
    /// routine atdk.
    /// </summary>
    internal static unsafe std.no* atcx(std.no* a, std.no* _Right)
    {
        if (a != _Right)
        {
            std.forward_iterator_tag tag = default(std.forward_iterator_tag);
            atdk(a, (BinaryExpressionElem*)*(int*)_Right, (BinaryExpressionElem*)*(int*)((byte*)_Right + 4), tag);
        }
        return a;
    }

    /// <summary>
    /// Counterpart of atcx for 48-byte ExpressionNode sequences, routed through atdm with the same
    /// self-assignment check.
    /// </summary>
    internal static unsafe std.np* atcy(std.np* a, std.np* _Right)
    {
        if (a != _Right)
        {
            std.forward_iterator_tag tag = default(std.forward_iterator_tag);
            atdm(a, (ExpressionNode*)*(int*)_Right, (ExpressionNode*)*(int*)((byte*)_Right + 4), tag);
        }
        return a;
    }

    /// <summary>
    /// Performs the same range copy as atcx but without the self-assignment check; the third
    /// argument is ignored.
    /// </summary>
    internal static unsafe void atcz(std.no* a, std.no* _Right, std.ha unused)
    {
        std.forward_iterator_tag tag = default(std.forward_iterator_tag);
        atdk(a, (BinaryExpressionElem*)*(int*)_Right, (BinaryExpressionElem*)*(int*)((byte*)_Right + 4), tag);
    }

    internal static unsafe void atda(std.np* a, std.np* _Right, std.ha unused)
    {
        std.forward_iterator_tag tag = default(std.forward_iterator_tag);
        atdm(a, (ExpressionNode*)*(int*)_Right, (ExpressionNode*)*(int*)((byte*)_Right + 4), tag);
    }

    /// <summary>
    /// Identity helper that returns its argument unchanged; atdc below does the same for the other
    /// sequence type.
    /// </summary>
    internal static unsafe std.no* atdb(std.no* _Val)
    {
        return _Val;
    }

    internal static unsafe std.np* atdc(std.np* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Intentionally empty, as are atdg, atdj and atdl; callers can invoke them with no effect.
    /// </summary>
    internal static unsafe void atdd(std.nq* _Left, std.nq* _Right)
    {
    }

    /// <summary>
    /// Range-assigns an explicit [_First, _Last) into a, delegating to atdk.
    /// </summary>
    internal static unsafe void atde(std.no* a, BinaryExpressionElem* _First, BinaryExpressionElem* _Last)
    {
        std.forward_iterator_tag tag = default(std.forward_iterator_tag);
        atdk(a, _First, _Last, tag);
    }

    /// <summary>
    /// Loads the element pointer stored at _It; atdi does the same for ExpressionNode iterators.
    /// </summary>
    internal static unsafe BinaryExpressionElem* atdf(BinaryExpressionElem** _It)
    {
        return (BinaryExpressionElem*)*(int*)_It;
    }

    internal static unsafe void atdg(std.nr* _Left, std.nr* _Right)
    {
    }

    /// <summary>
    /// Range-assigns an explicit [_First, _Last) into a, delegating to atdm.
    /// </summary>
    internal static unsafe void atdh(std.np* a, ExpressionNode* _First, ExpressionNode* _Last)
    {
        std.forward_iterator_tag tag = default(std.forward_iterator_tag);
        atdm(a, _First, _Last, tag);
    }

    internal static unsafe ExpressionNode* atdi(ExpressionNode** _It)
    {
        return (ExpressionNode*)*(int*)_It;
    }

    internal static unsafe void atdj(BinaryExpressionElem** _First, BinaryExpressionElem** _Last)
    {
    }

    /// <summary>
    /// Range-assigns [_First, _Last) into the vector a, whose elements are 72 bytes each. If the
    /// new count fits within the current size, elements are assigned in place and the tail is
    /// handed to ajzb; otherwise the live prefix is assigned and the remainder goes to amod, after
    /// first calling atdn when capacity is too small.
    /// </summary>
    internal static unsafe void atdk(std.no* a, BinaryExpressionElem* _First, BinaryExpressionElem* _Last, std.forward_iterator_tag unused)
    {
        // Element counts come from byte distances divided by the stride; for example, 216 bytes
        // between _First and _Last gives a count of 3.
        uint count = (uint)(int)(((byte*)_Last - (byte*)_First) / 72);
        int first = *(int*)a;
        uint size = (uint)((*(int*)((byte*)a + 4) - first) / 72);
        // Growing case. Example: size 2, capacity 4, count 3 assigns two elements in place and
        // passes the third to amod.
        if (count > size)
        {
            // Capacity is (end − first) / 72; when it is below count, atdn is called and size is
            // reset to 0.
            if (count > (uint)((*(int*)((byte*)a + 8) - first) / 72))
            {
                atdn(a, count);
                // With size 0, middle equals _First, so the in-place loop does nothing and the
                // whole input goes to amod.
                size = 0u;
            }
            // middle splits the input into the part that overwrites live slots and the part that
            // lands past the old last.
            BinaryExpressionElem* middle = (BinaryExpressionElem*)((byte*)_First + (int)(size * 72u));
            BinaryExpressionElem* dest = (BinaryExpressionElem*)*(int*)a;
            BinaryExpressionElem* source = _First;
            if (_First != middle)
            {
                do
                {
                    atef(dest, source);
                    dest = (BinaryExpressionElem*)((byte*)dest + 72);
                    source = (BinaryExpressionElem*)((byte*)source + 72);
                }
                while (source != middle);
            }
            // The old last pointer is read again here because atdn may have changed a; amod's
            // return value becomes the new last.
            BinaryExpressionElem* last = (BinaryExpressionElem*)*(int*)((byte*)a + 4);
            *(int*)((byte*)a + 4) = (int)amod(middle, _Last, last, (std.nq*)a);
        }
        else
        {
            // Shrinking or equal case. Example: size 5 and count 2 assign elements 0 and 1, pass
            // elements 2 to 4 to ajzb with 0, and set last to first + 144 bytes.
            BinaryExpressionElem* newLast = (BinaryExpressionElem*)((int)(count * 72u) + first);
            BinaryExpressionElem* dest = (BinaryExpressionElem*)first;
            BinaryExpressionElem* source = _First;
            if (_First != _Last)
            {
                do
                {
                    atef(dest, source);
                    dest = (BinaryExpressionElem*)((byte*)dest + 72);
                    source = (BinaryExpressionElem*)((byte*)source + 72);
                }
                while (source != _Last);
            }
            // Slots from newLast up to the previous last are each handed to ajzb before last is
            // moved down.
            BinaryExpressionElem* oldLast = (BinaryExpressionElem*)*(int*)((byte*)a + 4);
            BinaryExpressionElem* current = newLast;
            if (newLast != oldLast)
            {
                do
                {
                    ajzb(current, 0u);
                    current = (BinaryExpressionElem*)((byte*)current + 72);
                }
                while (current != oldLast);
            }
            *(int*)((byte*)a + 4) = (int)newLast;
        }
    }

    internal static unsafe void atdl(ExpressionNode** _First, ExpressionNode** _Last)
    {
    }

    /// <summary>
    /// Proposes a new capacity for a 72-byte-element vector: the current capacity plus half of it,
    /// raised to _Newsize if that is larger. Example: capacity 10 gives 15; with _Newsize 20 it
    /// gives 20.
    /// </summary>
    internal static unsafe uint atdq(std.no* a, uint _Newsize)
    {
        uint num = (uint)((*(int*)((byte*)a + 8) - *(int*)a) / 72);
        uint num2 = num >> 1;
        // Comparing against the cap minus the half keeps num2 + num from exceeding the cap, and
        // the cap itself is returned in that case.
        if (num > 59652323u - num2)
        {
            return 59652323u;
        }
        uint num3 = num2 + num;
        uint result = ((num3 < _Newsize) ? _Newsize : num3);
        return result;
    }

    /// <summary>
    /// Returns the fixed maximum element count for 72-byte-element vectors; atdw returns the same
    /// value through an allocator argument.
    /// </summary>
    internal static unsafe uint atdr(std.no* a)
    {
        return 59652323u;
    }

    /// <summary>
    /// Same growth rule as atdq for 48-byte ExpressionNode vectors, clamped to their own fixed cap,
    /// which atdu and atdy also return.
    /// </summary>
    internal static unsafe uint atdt(std.np* a, uint _Newsize)
    {
        uint num = (uint)((*(int*)((byte*)a + 8) - *(int*)a) / 48);
        uint num2 = num >> 1;
        if (num > 89478485u - num2)
        {
            return 89478485u;
        }
        uint num3 = num2 + num;
        uint result = ((num3 < _Newsize) ? _Newsize : num3);
        return result;
    }

    internal static unsafe uint atdu(std.np* a)
    {
        return 89478485u;
    }

    /// <summary>
    /// Capacity in elements, (end − first) / 72; atdx below computes the same with a 48-byte
    /// stride.
    /// </summary>
    internal static unsafe uint atdv(std.no* a)
    {
        return (uint)((*(int*)((byte*)a + 8) - *(int*)a) / 72);
    }

    internal static unsafe uint atdw(std.nq* allocator)
    {
        return 59652323u;
    }

    internal static unsafe uint atdx(std.np* a)
    {
        return (uint)((*(int*)((byte*)a + 8) - *(int*)a) / 48);
    }

    internal static unsafe uint atdy(std.nr* allocator)
    {
        return 89478485u;
    }

    /// <summary>
    /// Element distance between two 72-byte element pointers; atea advances a pointer by _Off
    /// elements the other way.
    /// </summary>
    internal static unsafe int atdz(BinaryExpressionElem* _First, BinaryExpressionElem* _Last)
    {
        return (int)(((byte*)_Last - (byte*)_First) / 72);
    }

    internal static unsafe BinaryExpressionElem* atea(BinaryExpressionElem* _First, int _Off)
    {
        return (BinaryExpressionElem*)((byte*)_First + _Off * 72);
    }

    /// <summary>
    /// Assigns each source element onto the destination through atef and returns the destination
    /// position just past the last one written, so the caller can continue from there.
    /// </summary>
    internal static unsafe BinaryExpressionElem* ateb(BinaryExpressionElem* _First, BinaryExpressionElem* _Last, BinaryExpressionElem* _Dest)
    {
        if (_First != _Last)
        {
            do
            {
                atef(_Dest, _First);
                _Dest = (BinaryExpressionElem*)((byte*)_Dest + 72);
                _First = (BinaryExpressionElem*)((byte*)_First + 72);
            }
            while (_First != _Last);
        }
        return _Dest;
    }

    internal static unsafe int atec(ExpressionNode* _First, ExpressionNode* _Last)
    {
        return (int)(((byte*)_Last - (byte*)_First) / 48);
    }

    internal static unsafe ExpressionNode* ated(ExpressionNode* _First, int _Off)
    {
        return (ExpressionNode*)((byte*)_First + _Off * 48);
    }

    /// <summary>
    /// Per-element ExpressionNode copy: the leading int is copied directly and the member at offset
    /// 8 goes through bsuu. Returns the destination end.
    /// </summary>
    internal static unsafe ExpressionNode* atee(ExpressionNode* _First, ExpressionNode* _Last, ExpressionNode* _Dest)
    {
        if (_First != _Last)
        {
            do
            {
                *(int*)_Dest = *(int*)_First;
                bsuu((boost.gz*)((byte*)_Dest + 8), (boost.gz*)((byte*)_First + 8));
                _Dest = (ExpressionNode*)((byte*)_Dest + 48);
                _First = (ExpressionNode*)((byte*)_First + 48);
            }
            while (_First != _Last);
        }
        return _Dest;
    }

    /// <summary>
    /// A BinaryExpressionElem holds a member at offset 0, assigned through alcx, and an embedded
    /// ExpressionNode at offset 24, copied the same way atee copies one.
    /// </summary>
    internal static unsafe BinaryExpressionElem* atef(BinaryExpressionElem* a, BinaryExpressionElem* other)
    {
        alcx((std.hv*)a, (std.hv*)other);
        ExpressionNode* source = (ExpressionNode*)((byte*)other + 24);
        ExpressionNode* dest = (ExpressionNode*)((byte*)a + 24);
        *(int*)dest = *(int*)source;
        bsuu((boost.gz*)((byte*)dest + 8), (boost.gz*)((byte*)source + 8));
        return a;
    }

    /// <summary>
    /// Moves the pointer stored at _Where forward by _Off elements of 72 bytes, in place; a
    /// negative _Off moves it back.
    /// </summary>
    internal static unsafe void ateg(BinaryExpressionElem** _Where, int _Off)
    {
        *(int*)_Where = *(int*)_Where + _Off * 72;
    }

    internal static unsafe void ateh(ExpressionNode** _Where, int _Off)
    {
        *(int*)_Where = *(int*)_Where + _Off * 48;
    }

    /// <summary>
    /// Placement form: no memory is obtained and _Where is returned as is; the matching delete
    /// below does nothing.
    /// </summary>
    internal static unsafe void* @new(uint size, void* _Where, ai.__clr_placement_new_t tag)
    {
        return _Where;
    }

    internal static unsafe void delete(void* pointer, void* place, ai.__clr_placement_new_t tag)
    {
    }

    /// <summary>
    /// A MethodRegistrationBase keeps a pointer at offset 0, and this and the next three helpers
    /// forward their arguments to the object behind that pointer.
    /// </summary>
    internal static unsafe void aten(MethodRegistrationBase* a, int methodSet)
    {
        asuq((void*)*(int*)a, methodSet);
    }

    internal static unsafe void ateo(MethodRegistrationBase* a, std.hv* description)
    {
        asur((void*)*(int*)a, description);
    }

    internal static unsafe void atep(MethodRegistrationBase* a, std.hv* durationExpression)
    {
        asus((void*)*(int*)a, durationExpression);
    }

    internal static unsafe void ateq(MethodRegistrationBase* a, int argIdx, std.hv* name, boost.gx* defaultValue, std.hv* description)
    {
        asut((void*)*(int*)a, argIdx, name, defaultValue, description);
    }

    /// <summary>
    /// Returns the address of entry _Pos in an array of 4-byte entries; the caller must keep _Pos
    /// below ateu(a), the count of live entries.
    /// </summary>
    internal static unsafe Mivetix.ValueType.Type* atet(std.abo* a, uint _Pos)
    {
        return (Mivetix.ValueType.Type*)((int)(_Pos * 4u) + *(int*)a);
    }

    /// <summary>
    /// Live entry count: the byte distance between last and first, shifted right by 2 for 4-byte
    /// entries.
    /// </summary>
    internal static unsafe uint ateu(std.abo* a)
    {
        return (uint)((*(int*)((byte*)a + 4) - *(int*)a) >> 2);
    }

    internal static unsafe void atev(std.aom* a, ToolMethodArgument* _Val)
    {
        atew(a, _Val);
    }

    /// <summary>
    /// Appends b: when last differs from end of storage, anzv writes into the slot at last and last
    /// advances 88 bytes; otherwise atfs receives the full vector with last as the position.
    /// </summary>
    internal static unsafe void atew(std.aom* a, ToolMethodArgument* b)
    {
        std.aom* lastField = (std.aom*)((byte*)a + 4);
        uint last = (uint)*(int*)lastField;
        if ((int)last != *(int*)((byte*)a + 8))
        {
            ToolMethodArgument** ptr = (ToolMethodArgument**)lastField;
            anzv((ToolMethodArgument*)*(int*)ptr, b);
            *(int*)ptr = *(int*)ptr + 88;
        }
        else
        {
            atfs(a, (ToolMethodArgument*)last, b);
        }
    }

    /// <summary>
    /// Appends without comparing last to end of storage, so the caller must already have ensured
    /// there is a free slot.
    /// </summary>
    internal static unsafe void atex(std.aom* a, ToolMethodArgument* b)
    {
        anzv((ToolMethodArgument*)*(int*)((byte*)a + 4), b);
        *(int*)((byte*)a + 4) = *(int*)((byte*)a + 4) + 88;
    }

    /// <summary>
    /// Zeroes all three words, leaving an empty vector with no storage; atft does the same for
    /// another type.
    /// </summary>
    internal static unsafe std.aom* anwn(std.aom* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        *(int*)((byte*)a + 8) = 0;
        return a;
    }

    /// <summary>
    /// atez, atfa and atfb all return the same stored pointer, and aksn replaces it.
    /// </summary>
    internal static unsafe Method* atez(std.abm* a)
    {
        return (Method*)*(int*)a;
    }

    internal static unsafe Method* atfa(std.abm* a)
    {
        return (Method*)*(int*)a;
    }

    internal static unsafe Method* atfb(std.abm* a)
    {
        return (Method*)*(int*)a;
    }

    internal static unsafe std.abm* aksn(std.abm* a, Method* _Ptr)
    {
        *(int*)a = (int)_Ptr;
        return a;
    }

    internal static unsafe sbyte atff(std.kb* a)
    {
        return *(sbyte*)((byte*)a + 13);
    }

    internal static unsafe sbyte atfg(std.kb* a)
    {
        return *(sbyte*)((byte*)a + 12);
    }

    /// <summary>
    /// Compares the string a with a zero-terminated string: it first scans _Ptr to find its length
    /// (0 when it starts with the terminator), then passes a's characters and size at offset 16,
    /// along with _Ptr and its length, to amdv, whose result is returned.
    /// </summary>
    internal static unsafe int alpz(std.hv* a, sbyte* _Ptr)
    {
        sbyte* end = _Ptr;
        if (*_Ptr != 0)
        {
            do
            {
                end++;
            }
            while (*end != 0);
        }
        int length = (int)(end - _Ptr);
        sbyte* data = (sbyte*)a;
        // When the word at offset 20 is 16 or more, the characters are stored behind the pointer
        // at offset 0; below that, the bytes at offset 0 are the characters themselves.
        if (16u <= (uint)*(int*)((byte*)a + 20))
        {
            data = (sbyte*)*(int*)a;
        }
        return amdv(data, (uint)*(int*)((byte*)a + 16), _Ptr, (uint)length);
    }

    internal static unsafe void atfj(std.aom* a, ToolMethodArgument* first, ToolMethodArgument* last)
    {
    }

    /// <summary>
    /// Frees the three pointers at offsets 8, 16 and 20 of a; atgi below does the same for an
    /// object reached through a pointer and skips a null one.
    /// </summary>
    internal static unsafe void atfk(std.kb* a)
    {
        free((void*)*(int*)((byte*)a + 8));
        free((void*)*(int*)((byte*)a + 16));
        free((void*)*(int*)((byte*)a + 20));
    }

    /// <summary>
    /// Returns the address of character _Off, using the same inline-or-pointer choice as alpz; _Off
    /// is not compared with the size.
    /// </summary>
    internal static unsafe sbyte* atfl(std.hv* a, uint _Off)
    {
        sbyte* data = (sbyte*)a;
        if (16u <= (uint)*(int*)((byte*)a + 20))
        {
            data = (sbyte*)*(int*)a;
        }
        return data + (int)_Off;
    }

    internal static unsafe void atfo(sbyte** _First, sbyte** _Last)
    {
    }

    internal static unsafe ToolMethodArgument* atfq(ToolMethodArgument* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// The allocator argument is unused; the slot at _Ptr is filled from a through anzv.
    /// </summary>
    internal static unsafe void atfr(std.bak* allocator, ToolMethodArgument* _Ptr, ToolMethodArgument* a)
    {
        anzv(_Ptr, a);
    }

    internal static unsafe std.ban* atft(std.ban* a, std._Zero_then_variadic_args_t tag)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        *(int*)((byte*)a + 8) = 0;
        return a;
    }

    /// <summary>
    /// Same one-and-a-half growth rule as atdq for 88-byte ToolMethodArgument vectors, with their
    /// own fixed cap that atga and atgf also return.
    /// </summary>
    internal static unsafe uint atfx(std.aom* a, uint _Newsize)
    {
        uint num = (uint)((*(int*)((byte*)a + 8) - *(int*)a) / 88);
        uint num2 = num >> 1;
        if (num > 48806446u - num2)
        {
            return 48806446u;
        }
        uint num3 = num2 + num;
        uint result = ((num3 < _Newsize) ? _Newsize : num3);
        return result;
    }

    /// <summary>
    /// atfy, atfz and atgd all forward the same range to atgl, passing a reinterpreted as the
    /// allocator; only atfz returns atgl's result.
    /// </summary>
    internal static unsafe void atfy(std.aom* a, ToolMethodArgument* _First, ToolMethodArgument* _Last, ToolMethodArgument* _Dest)
    {
        atgl(_First, _Last, _Dest, (std.bak*)a);
    }

    internal static unsafe ToolMethodArgument* atfz(std.aom* a, ToolMethodArgument* _First, ToolMethodArgument* _Last, ToolMethodArgument* _Dest)
    {
        return atgl(_First, _Last, _Dest, (std.bak*)a);
    }

    internal static unsafe uint atga(std.aom* a)
    {
        return 48806446u;
    }

    internal static unsafe std.bak* atgb(std.bak* a)
    {
        return a;
    }

    internal static unsafe void atgd(std.aom* a, ToolMethodArgument* _First, ToolMethodArgument* _Last, ToolMethodArgument* _Dest, std.gw tag)
    {
        atgl(_First, _Last, _Dest, (std.bak*)a);
    }

    internal static unsafe uint atge(std.aom* a)
    {
        return (uint)((*(int*)((byte*)a + 8) - *(int*)a) / 88);
    }

    internal static unsafe uint atgf(std.bak* allocator)
    {
        return 48806446u;
    }

    internal static unsafe void atgi(std.mm* a)
    {
        uint num = (uint)*(int*)a;
        if (num != 0u)
        {
            std.kb* info = (std.kb*)num;
            free((void*)*(int*)((byte*)info + 8));
            free((void*)*(int*)((byte*)info + 16));
            free((void*)*(int*)((byte*)info + 20));
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool atgj(uint* arg, std.hv* result)
    {
        return atgo(arg, result);
    }

    /// <summary>
    /// Returns _Byte unchanged, ignoring both locale and conversion.
    /// </summary>
    internal static unsafe sbyte atgm(sbyte _Byte, sbyte* locale, _Cvtvec* conversion)
    {
        return _Byte;
    }

    internal static unsafe boost.detail.ajz* atgp(boost.detail.ajz* a, sbyte* begin, sbyte* end)
    {
        *(int*)a = (int)begin;
        *(int*)((byte*)a + 4) = (int)end;
        return a;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool atgq(boost.detail.ccp* a, uint n)
    {
        return atgy(a, n);
    }

    internal static unsafe sbyte* atgr(boost.detail.ccp* a)
    {
        return (sbyte*)*(int*)((byte*)a + 28);
    }

    internal static unsafe sbyte* atgs(boost.detail.ccp* a)
    {
        return (sbyte*)*(int*)((byte*)a + 24);
    }

    /// <summary>
    /// Points the words at offsets 24 and 28 into a's own bytes, at offsets 1 and 21, which gives a
    /// 20-byte window; atgs and atgr read them back. Because these are absolute addresses, a
    /// byte-wise copy of a would keep pointing into the original object.
    /// </summary>
    internal static unsafe boost.detail.ccp* atgt(boost.detail.ccp* a)
    {
        *(int*)((byte*)a + 24) = (int)((byte*)a + 1);
        *(int*)((byte*)a + 28) = (int)((byte*)a + 21);
        return a;
    }

    internal static unsafe ToolMethodArgument* atgv(ToolMethodArgument* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Constructs at the current last slot through bssb and advances last by 88 bytes without
    /// checking capacity, so the caller must ensure room.
    /// </summary>
    internal static unsafe void atgw(std.bas* a, ToolMethodArgument* b)
    {
        bssb((ToolMethodArgument*)*(int*)((byte*)a + 4), b);
        *(int*)((byte*)a + 4) = *(int*)((byte*)a + 4) + 88;
    }

    /// <summary>
    /// Stores n_param at offset 0 and finish at 4, and writes 48 both to the byte at 8 and to the
    /// int at 12.
    /// </summary>
    internal static unsafe boost.detail.ccq* atha(boost.detail.ccq* a, uint n_param, sbyte* finish)
    {
        *(int*)a = (int)n_param;
        *(int*)((byte*)a + 4) = (int)finish;
        *(sbyte*)((byte*)a + 8) = 48;
        *(int*)((byte*)a + 12) = 48;
        return a;
    }

    /// <summary>
    /// Calls athc until it returns false, then returns the pointer held at offset 4 at that point.
    /// </summary>
    internal static unsafe sbyte* athb(boost.detail.ccq* a)
    {
        while (athc(a))
        {
        }
        return (sbyte*)*(int*)((byte*)a + 4);
    }

    internal static unsafe ToolMethodArgument* athf(ToolMethodArgument* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void athg(std.bak* allocator, ToolMethodArgument* _Ptr, ToolMethodArgument* a)
    {
        bssb(_Ptr, a);
    }

    internal static unsafe sbyte* athi(sbyte** _It)
    {
        return (sbyte*)*(int*)_It;
    }

    internal static unsafe void* @new(uint size, void* _Where, bk.__clr_placement_new_t tag)
    {
        return _Where;
    }

    /// <summary>
    /// Links a proxy to its container and clears the proxy's second word.
    /// </summary>
    internal static unsafe std._Container_proxy* athj(std._Container_proxy* a, std._Container_base12* _Mycont_)
    {
        *(int*)a = (int)_Mycont_;
        *(int*)((byte*)a + 4) = 0;
        return a;
    }

    /// <summary>
    /// Copies the parent's first word, its proxy pointer, or stores 0 when there is no parent.
    /// </summary>
    internal static unsafe void athk(std._Iterator_base12* a, std._Container_base12* _Parent)
    {
        if (_Parent != null)
        {
            *(int*)a = *(int*)_Parent;
        }
        else
        {
            *(int*)a = 0;
        }
    }

    internal static unsafe void athm(std._Container_base12* a)
    {
    }

    internal static unsafe void athn(std._Basic_container_proxy_ptr12* a)
    {
        *(int*)a = 0;
    }

    internal static unsafe void atib(boost.assign_detail.cdc* a)
    {
        atid((std.cdd*)a);
    }

    internal static unsafe void atic(std.azf* a)
    {
        atjl((std.aoz*)a, (std.cdg*)a);
    }

    /// <summary>
    /// atih runs first while the proxy pointer at offset 0 is still attached; the pointer is then
    /// cleared before its 8 bytes are released, so a does not keep a dangling pointer.
    /// </summary>
    internal static unsafe void atid(std.cdd* a)
    {
        atih(a);
        std._Container_proxy* ptr = (std._Container_proxy*)*(int*)a;
        *(int*)a = 0;
        delete(ptr, 8u);
    }

    internal static unsafe void atie(std.aoi* a)
    {
        atjl((std.aoz*)a, (std.cdg*)a);
    }

    internal static unsafe std.cde* atif(std.cdd* a)
    {
        return (std.cde*)a;
    }

    internal static unsafe std.cdf* atig(std.cdd* a)
    {
        return (std.cdf*)a;
    }

    internal static unsafe std.aoz* bspj(std.aoi* a)
    {
        return (std.aoz*)a;
    }

    internal static unsafe std.cdg* atii(std.aoi* a)
    {
        return (std.cdg*)a;
    }

    internal static unsafe std.cdf* atil(std.cdh* a)
    {
        return (std.cdf*)a;
    }

    /// <summary>
    /// The deque layout used here: offset 4 holds the map pointer, offset 8 the map size, offset 12
    /// the starting offset and offset 16 the element count.
    /// </summary>
    internal static unsafe uint* atim(std.cdd* a)
    {
        return (uint*)((byte*)a + 8);
    }

    internal static unsafe std.cdi*** atin(std.cdd* a)
    {
        return (std.cdi***)((byte*)a + 4);
    }

    internal static unsafe void atio(std.cdd* a)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool atiq(std.cdd* a)
    {
        // Reports empty when the element count at offset 16 is zero.
        return *(int*)((byte*)a + 16) == 0;
    }

    internal static unsafe std.cdg* atit(std.cdk* a)
    {
        return (std.cdg*)a;
    }

    /// <summary>
    /// Sets the size and writes a terminating zero at the new end, using the inline-or-pointer
    /// choice described in alpz; _Newsize must fit within the current capacity.
    /// </summary>
    internal static unsafe void atiu(std.hv* a, uint _Newsize)
    {
        *(int*)((byte*)a + 16) = (int)_Newsize;
        sbyte* data = (sbyte*)a;
        if (16u <= (uint)*(int*)((byte*)a + 20))
        {
            data = (sbyte*)*(int*)a;
        }
        *(data + (int)_Newsize) = 0;
    }

    internal static unsafe uint* ativ(std.cdd* a)
    {
        return (uint*)((byte*)a + 16);
    }

    internal static unsafe uint* bsvk(std.cdd* a)
    {
        return (uint*)((byte*)a + 16);
    }

    internal static unsafe uint* atiw(std.cdd* a)
    {
        return (uint*)((byte*)a + 12);
    }

    /// <summary>
    /// Wraps _Off by masking with map size − 1, which equals a modulo only when the map size is a
    /// power of two. Example: map size 8 and _Off 11 give 3.
    /// </summary>
    internal static unsafe uint atix(std.cdd* a, uint _Off)
    {
        return (uint)(*(int*)((byte*)a + 8) - 1) & _Off;
    }

    internal static unsafe std.cde* bsvf(std.cdd* a)
    {
        return (std.cde*)a;
    }

    internal static unsafe uint atiy(std.cde* a, uint _Off)
    {
        return (uint)(*(int*)((byte*)a + 8) - 1) & _Off;
    }

    internal static unsafe std.js* atiz(std.js* _Istr, std.hv* _Str)
    {
        return bsvm(_Istr, _Str);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool atjb(std.hv* _Left, std.hv* _Right)
    {
        return alpz(_Right, (sbyte*)_Left) < 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool atjc(std.hv* _Left, std.hv* _Right)
    {
        return alpz(_Left, (sbyte*)_Right) >= 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool atjd(std.hv* _Left, std.hv* _Right)
    {
        return alpz(_Right, (sbyte*)_Left) >= 0;
    }

    /// <summary>
    /// Returns the negation of akha's result.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool asvo(std.hv* _Left, std.hv* _Right)
    {
        return !akha(_Left, _Right);
    }

    internal static unsafe std.cdl* atji(std.cdl* a, std.cdf* allocator)
    {
        return a;
    }

    /// <summary>
    /// Exchanges values: the new pointer is stored and the previous one is returned.
    /// </summary>
    internal static unsafe std._Container_proxy* atjj(std._Container_proxy** _Val, void** _New_val)
    {
        int old = *(int*)_Val;
        *(int*)_Val = *(int*)_New_val;
        return (std._Container_proxy*)old;
    }

    internal static unsafe void atjk(std.cdl* _Al, std._Container_proxy* _Ptr)
    {
        delete(_Ptr, 8u);
    }

    internal static unsafe std.cdj* atjm(std.cdj* a, std.cdf* allocator)
    {
        return a;
    }

    internal static unsafe void atjn(std.cdi** _Obj)
    {
    }

    internal static unsafe std.aoz* atjo(std.aoz* _Val)
    {
        return _Val;
    }

    internal static unsafe std.cdi* atjq(std.cdi* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe boost.assign_detail.cdc* atjs(boost.assign_detail.cdc* a)
    {
        atjx((std.cdd*)a);
        return a;
    }

    [SpecialName]
    internal static unsafe boost.assign_detail.cdc* atjs(boost.assign_detail.cdc* a, boost.assign_detail.cdc* other)
    {
        atjx((std.cdd*)a, (std.cdd*)other);
        return a;
    }

    /// <summary>
    /// Releases the 8-byte proxy only when one is attached.
    /// </summary>
    internal static unsafe void atjy(std.cdn* a)
    {
        uint num = (uint)*(int*)a;
        if (num != 0u)
        {
            delete((void*)num, 8u);
        }
    }

    /// <summary>
    /// Allocates one proxy through atkg and links both directions: the proxy's first word points at
    /// the container and the container's first word points at the proxy. a's first word stays 0
    /// until the allocation returns.
    /// </summary>
    internal static unsafe std.cdn* atjz(std.cdn* a, std.cdl* _Al_, std._Container_base12* _Mycont)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = (int)_Al_;
        std._Container_proxy* ptr = atkg(_Al_, 1u);
        *(int*)a = (int)ptr;
        *(int*)ptr = (int)_Mycont;
        *(int*)((byte*)ptr + 4) = 0;
        *(int*)_Mycont = (int)ptr;
        return a;
    }

    internal static unsafe std._Basic_container_proxy_ptr12* atka(std._Basic_container_proxy_ptr12* a)
    {
        *(int*)a = 0;
        return a;
    }

    internal static unsafe std.cdf* bsvg(std.cdd* a)
    {
        return (std.cdf*)a;
    }

    internal static unsafe void atkb(std.cdd* a, std.cdi* _Val)
    {
        atkx(a, _Val);
    }

    /// <summary>
    /// Builds an end position: the container plus starting offset + count. Example: offset 5 and
    /// count 3 give 8, while atkd gives 5.
    /// </summary>
    internal static unsafe std.cda* atkc(std.cdd* a, std.cda* b)
    {
        *(int*)b = (int)a;
        *(int*)((byte*)b + 4) = *(int*)((byte*)a + 16) + *(int*)((byte*)a + 12);
        return b;
    }

    internal static unsafe std.cda* atkd(std.cdd* a, std.cda* b)
    {
        *(int*)b = (int)a;
        *(int*)((byte*)b + 4) = *(int*)((byte*)a + 12);
        return b;
    }

    internal static unsafe std.cdf* atke(std.cdf* a, std.cdf* _Al)
    {
        return a;
    }

    internal static unsafe std.cda* atkf(std.cda* a, uint _Off,
        std._Container_base12* _Pdeque)
    {
        *(int*)a = (int)_Pdeque;
        *(int*)((byte*)a + 4) = (int)_Off;
        return a;
    }

    /// <summary>
    /// Allocates _Count 8-byte proxies. Counts above the fixed limit are sent to ajhi before the
    /// multiplication, sizes of 4096 bytes or more go to ajqv, smaller non-zero sizes go to new,
    /// and a count of 0 yields null.
    /// </summary>
    internal static unsafe std._Container_proxy* atkg(std.cdl* a, uint _Count)
    {
        if (_Count > 536870911u)
        {
            ajhi();
        }
        uint size = _Count * 8u;
        void* ptr;
        if (size >= 4096u)
        {
            ptr = (void*)ajqv(size);
        }
        else if (size != 0u)
        {
            ptr = @new(size);
        }
        else
        {
            ptr = null;
        }
        return (std._Container_proxy*)ptr;
    }

    internal static unsafe std.cdf* bsvi(std.cdh* a)
    {
        return (std.cdf*)a;
    }

    internal static unsafe uint* bsvl(std.cdd* a)
    {
        return (uint*)((byte*)a + 12);
    }

    internal static unsafe std.js* atkh(std.js* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Writes the double at offset 8 before setting the int at offset 0 to 1.
    /// </summary>
    internal static unsafe void atki(boost.gx* a, double* operand, int unused, boost.mpl.gy tag)
    {
        *(double*)((byte*)a + 8) = *operand;
        *(int*)a = 1;
    }

    /// <summary>
    /// Stores the string pointer at offset 0 and copies the operator into offset 4 through amna.
    /// </summary>
    internal static unsafe std.cdi* atkk(std.cdi* a, sbyte** _Val1, BinaryOperator* _Val2)
    {
        *(int*)a = *(int*)_Val1;
        amna((BinaryOperator*)((byte*)a + 4), _Val2);
        return a;
    }

    internal static unsafe void atkm(std.cdl* _Al, std._Container_proxy* _Ptr)
    {
        delete(_Ptr, 8u);
    }

    /// <summary>
    /// Walks nodes while the byte at offset 13 is zero: it recurses into the node at offset 8,
    /// moves on to the node at offset 0, and only then passes the previous node to atly, so the
    /// link is read before that node is handed off. Stack depth grows only along the offset-8
    /// links.
    /// </summary>
    internal static unsafe void atkn(std.aoz* a, std.cdg* _Al, std.aoy* _Rootnode)
    {
        if (*((sbyte*)_Rootnode + 13) == 0)
        {
            do
            {
                atkn(a, _Al, (std.aoy*)*(int*)((byte*)_Rootnode + 8));
                std.aoy* ptr = _Rootnode;
                _Rootnode = (std.aoy*)*(int*)_Rootnode;
                atly(_Al, ptr);
            }
            while (*((sbyte*)_Rootnode + 13) == 0);
        }
    }

    /// <summary>
    /// Releases a 72-byte tree node.
    /// </summary>
    internal static unsafe void atko(std.cdg* _Al, std.aoy* _Ptr)
    {
        delete(_Ptr, 72u);
    }

    /// <summary>
    /// Zeroes all five words; _Val1 is ignored, and atks below does the same without it.
    /// </summary>
    internal static unsafe std.cdh* atkp(std.cdh* a, std._One_then_variadic_args_t tag, std.cdf* _Val1)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        *(int*)((byte*)a + 8) = 0;
        *(int*)((byte*)a + 12) = 0;
        *(int*)((byte*)a + 16) = 0;
        return a;
    }

    internal static unsafe void atkr(std.cdd* a, std.cdi* b)
    {
        atkx(a, b);
    }

    internal static unsafe std.cdh* atks(std.cdh* a, std._Zero_then_variadic_args_t tag)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        *(int*)((byte*)a + 8) = 0;
        *(int*)((byte*)a + 12) = 0;
        *(int*)((byte*)a + 16) = 0;
        return a;
    }
}
