/*
 * Holds per-alternative handlers for variant visitation over expression storage. Each handler
 * reads the first 32-bit word of a visitor and of a storage slot. It then either passes them to a
 * helper (almx, almz, allz, bspo, ajli, anlr), ORs a bit into a flag word, or does nothing. Copy
 * helpers duplicate heap-held CallExpressionContent, BinaryOpExpression and ExpressionNode objects
 * into fixed-size blocks. Range helpers release the offset-4 word of 8-byte elements through ajiz,
 * and buffer helpers size ExpressionNode arrays at 48 bytes per element. Pointers are stored and
 * read as 32-bit ints throughout, so every layout here assumes 4-byte pointers.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Mivetix;
using Mivetix.AST;
using Mivetix.Expressions;
using std;
using boost;
using boost.detail.variant;
using boost.detail.function;
using boost.signals2.detail;

internal partial class Module1
{
    /// <summary>
    /// The result is false for any arguments; the only work done is the call to ajjn.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool anif(int A_0, awg* A_1, void* A_2, apply_visitor_unrolled* A_3, boost.anc.has_fallback_type_ A_4, int A_5)
    {
        ajjn();
        return false;
    }

    /// <summary>
    /// Eight-parameter counterpart of anif: it calls ajjn and yields false regardless of the values
    /// passed.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool anig(int A_0, int A_1, awg* A_2, void* A_3, boost.mpl.hb A_4, boost.anc.has_fallback_type_ A_5, boost.mpl.nh* A_6, ni* A_7)
    {
        ajjn();
        return false;
    }

    /// <summary>
    /// Forwards the selector, visitor and storage unchanged to anme. It adds default-constructed gy
    /// and has_fallback_type_ values and two zero ints, then returns whatever int anme produces.
    /// </summary>
    internal unsafe static int anih(int internal_which, int logical_which, gx.convert_copy_into* visitor, void* storage)
    {
        gx.has_fallback_type_ f = default(gx.has_fallback_type_);
        boost.mpl.gy g = default(boost.mpl.gy);
        return anme(internal_which, logical_which, visitor, storage, g, f, 0, 0);
    }

    /// <summary>
    /// The first argument is not consulted; the work is done by anlu on _Ptr and a.
    /// </summary>
    internal unsafe static void anii(app* __unnamed000, aoe* _Ptr, aoc* a)
    {
        anlu(_Ptr, a);
    }

    /// <summary>
    /// Copies exactly one 32-bit word from a into _Obj, so only the pointer value moves and nothing
    /// it points to is copied.
    /// </summary>
    internal unsafe static void anij(apa** _Obj, apa** a)
    {
        *(int*)_Obj = *(int*)a;
    }

    internal unsafe static apa** anik(apa** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// For the avs visitor the gx and hv alternatives have no effect; only nj, nk and nm reach
    /// almx.
    /// </summary>
    internal unsafe static void anil(int internal_which, avs* visitor, void* storage, gx* t, gz.has_fallback_type_ __unnamed004, int __unnamed005)
    {
    }

    internal unsafe static void anim(int internal_which, avs* visitor, void* storage, hv* t, gz.has_fallback_type_ __unnamed004, int __unnamed005)
    {
    }

    /// <summary>
    /// Both arguments are dereferenced once. almx gets the visitor's target and the word held in
    /// the nj slot (the copy code reads that word as a pointer), not the slot's address.
    /// </summary>
    internal unsafe static void anin(int internal_which, avs* visitor, void* storage, nj* t, gz.has_fallback_type_ __unnamed004, int __unnamed005)
    {
        almx(*(int*)visitor, *(int*)storage);
    }

    internal unsafe static void anio(int internal_which, avs* visitor, void* storage, nk* t, gz.has_fallback_type_ __unnamed004, int __unnamed005)
    {
        almx(*(int*)visitor, *(int*)storage);
    }

    internal unsafe static void aniq(int internal_which, avs* visitor, void* storage, nm* t, gz.has_fallback_type_ __unnamed004, int __unnamed005)
    {
        almx(*(int*)visitor, *(int*)storage);
    }

    /// <summary>
    /// Handles the unrolled-visitation overload for avs by calling ajjn and producing no other
    /// effect.
    /// </summary>
    internal static unsafe void anir(int A_0, avs* A_1, void* A_2, apply_visitor_unrolled* A_3, gz.has_fallback_type_ A_4, int A_5)
    {
        ajjn();
    }

    internal static unsafe void anis(int A_0, int A_1, avs* A_2, void* A_3, boost.mpl.hb A_4, gz.has_fallback_type_ A_5, boost.mpl.nh* A_6, ni* A_7)
    {
        ajjn();
    }

    /// <summary>
    /// The visitor's first word is the address of an object whose int at offset 4 is a flag set.
    /// This ORs in value 1, so other bits survive and a repeat visit changes nothing; e.g. flags 2
    /// become 3.
    /// </summary>
    internal unsafe static void anit(int internal_which, avp* visitor, void* storage, gx* t, gz.has_fallback_type_ __unnamed004, int __unnamed005)
    {
        var a = *(int*)visitor;
        *(int*)((nint)a + 4) = *(int*)((nint)a + 4) | 1;
    }

    /// <summary>
    /// ORs in value 2 at the same offset as anit, so after both the gx and hv alternatives have
    /// been visited the flags hold 3.
    /// </summary>
    internal unsafe static void aniu(int internal_which, avp* visitor, void* storage, hv* t, gz.has_fallback_type_ __unnamed004, int __unnamed005)
    {
        var a = *(int*)visitor;
        *(int*)((nint)a + 4) = *(int*)((nint)a + 4) | 2;
    }

    /// <summary>
    /// The nj, nk and nm alternatives of avp all pass the visitor's target and the slot's held word
    /// to almz.
    /// </summary>
    internal unsafe static void aniv(int internal_which, avp* visitor, void* storage, nj* t, gz.has_fallback_type_ __unnamed004, int __unnamed005)
    {
        almz(*(int*)visitor, *(int*)storage);
    }

    internal unsafe static void aniw(int internal_which, avp* visitor, void* storage, nk* t, gz.has_fallback_type_ __unnamed004, int __unnamed005)
    {
        almz(*(int*)visitor, *(int*)storage);
    }

    internal unsafe static void aniy(int internal_which, avp* visitor, void* storage, nm* t, gz.has_fallback_type_ __unnamed004, int __unnamed005)
    {
        almz(*(int*)visitor, *(int*)storage);
    }

    internal static unsafe void aniz(int A_0, avp* A_1, void* A_2, apply_visitor_unrolled* A_3, gz.has_fallback_type_ A_4, int A_5)
    {
        ajjn();
    }

    internal static unsafe void anja(int A_0, int A_1, avp* A_2, void* A_3, boost.mpl.hb A_4, gz.has_fallback_type_ A_5, boost.mpl.nh* A_6, ni* A_7)
    {
        ajjn();
    }

    /// <summary>
    /// The avo visitor, like avs, treats the gx and hv alternatives as no-ops.
    /// </summary>
    internal unsafe static void anjb(int internal_which, avo* visitor, void* storage, gx* t, gz.has_fallback_type_ __unnamed004, int __unnamed005)
    {
    }

    internal unsafe static void anjc(int internal_which, avo* visitor, void* storage, hv* t, gz.has_fallback_type_ __unnamed004, int __unnamed005)
    {
    }

    internal unsafe static void anjd(int internal_which, avo* visitor, void* storage, nj* t, gz.has_fallback_type_ __unnamed004, int __unnamed005)
    {
        almx(*(int*)visitor, *(int*)storage);
    }

    internal unsafe static void anje(int internal_which, avo* visitor, void* storage, nk* t, gz.has_fallback_type_ __unnamed004, int __unnamed005)
    {
        almx(*(int*)visitor, *(int*)storage);
    }

    internal unsafe static void anjg(int internal_which, avo* visitor, void* storage, nm* t, gz.has_fallback_type_ __unnamed004, int __unnamed005)
    {
        almx(*(int*)visitor, *(int*)storage);
    }

    internal static unsafe void anjh(int A_0, avo* A_1, void* A_2, apply_visitor_unrolled* A_3, gz.has_fallback_type_ A_4, int A_5)
    {
        ajjn();
    }

    internal static unsafe void anji(int A_0, int A_1, avo* A_2, void* A_3, boost.mpl.hb A_4, gz.has_fallback_type_ A_5, boost.mpl.nh* A_6, ni* A_7)
    {
        ajjn();
    }

    /// <summary>
    /// Passes the address 24 bytes past the visitor's target, together with the storage
    /// reinterpreted as gx, to bspo.
    /// </summary>
    internal unsafe static void anjj(int internal_which, avn* visitor, void* storage, gx* t, gz.has_fallback_type_ __unnamed004, int __unnamed005)
    {
        bspo(*(int*)visitor + 24, (gx*)storage);
    }

    /// <summary>
    /// Unlike the nj, nk, nl and nm handlers below, which pass the word the slot holds, this passes
    /// the hv storage address itself to allz.
    /// </summary>
    internal unsafe static void anjk(int internal_which, avn* visitor, void* storage, hv* t, gz.has_fallback_type_ __unnamed004, int __unnamed005)
    {
        allz(*(int*)visitor, (hv*)storage);
    }

    internal unsafe static void anjl(int internal_which, avn* visitor, void* storage, nj* t, gz.has_fallback_type_ __unnamed004, int __unnamed005)
    {
        allz(*(int*)visitor, *(int*)storage);
    }

    internal unsafe static void anjm(int internal_which, avn* visitor, void* storage, nk* t, gz.has_fallback_type_ __unnamed004, int __unnamed005)
    {
        allz(*(int*)visitor, *(int*)storage);
    }

    /// <summary>
    /// Among the visitor families here, only avn has an nl handler; the others cover gx, hv, nj, nk
    /// and nm.
    /// </summary>
    internal unsafe static void anjn(int internal_which, avn* visitor, void* storage, nl* t, gz.has_fallback_type_ __unnamed004, int __unnamed005)
    {
        allz(*(int*)visitor, *(int*)storage);
    }

    internal unsafe static void anjo(int internal_which, avn* visitor, void* storage, nm* t, gz.has_fallback_type_ __unnamed004, int __unnamed005)
    {
        allz(*(int*)visitor, *(int*)storage);
    }

    internal static unsafe void anjp(int A_0, avn* A_1, void* A_2, apply_visitor_unrolled* A_3, gz.has_fallback_type_ A_4, int A_5)
    {
        ajjn();
    }

    internal static unsafe void anjq(int A_0, int A_1, avn* A_2, void* A_3, boost.mpl.hb A_4, gz.has_fallback_type_ A_5, boost.mpl.nh* A_6, ni* A_7)
    {
        ajjn();
    }

    /// <summary>
    /// The copy target comes from a's first word; the gx operand is passed by address to ajli.
    /// </summary>
    internal unsafe static void anjr(copy_into* a, gx* operand, int __unnamed001)
    {
        ajli(*(int*)a, operand);
    }

    /// <summary>
    /// Deep-copies an nj slot. The destination slot comes from a's first word, a new 40-byte block
    /// is filled by anoh from the operand's held pointer, and the new pointer is written into the
    /// destination.
    /// </summary>
    internal unsafe static void anjs(copy_into* a, nj* operand, int __unnamed001)
    {
        nj* callExpressionContent = (nj*)*(int*)a;
        // The 40 here must match the size given to delete below, or the block would be freed with
        // the wrong size.
        void* val = @new(40u);
        // Stays false only if anoh throws. The finally block then frees the block, and the
        // exception still propagates, leaving the destination slot unwritten.
        bool flag = default(bool);
        CallExpressionContent* callExpressionContent3;
        try
        {
            // A null allocation stores null in the destination instead of constructing anything.
            if (val != null)
            {
                CallExpressionContent* val2 = (CallExpressionContent*)*(int*)operand;
                var callExpressionContent2 = anoh((CallExpressionContent*)val, val2);
                flag = true;
                callExpressionContent3 = callExpressionContent2;
            }
            else
            {
                callExpressionContent3 = null;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                delete(val, 40u);
            }
        }

        *(int*)callExpressionContent = (int)callExpressionContent3;
    }

    /// <summary>
    /// Copying an nk operand is delegated entirely to anlr with the destination word.
    /// </summary>
    internal unsafe static void anjt(copy_into* a, nk* operand, int __unnamed001)
    {
        anlr(*(int*)a, operand);
    }

    /// <summary>
    /// Reuses anls: the destination word is treated as an nl slot and receives a fresh copy of the
    /// operand's node.
    /// </summary>
    internal unsafe static void anju(copy_into* a, nl* operand, int __unnamed001)
    {
        anls((nl*)*(int*)a, operand);
    }

    /// <summary>
    /// Same allocate-construct-store pattern as anjs, but with a 72-byte block and alml as the
    /// constructor.
    /// </summary>
    internal unsafe static void anjv(copy_into* a, nm* operand, int __unnamed001)
    {
        nm* binaryOpExpression = (nm*)*(int*)a;
        // Must equal the 72 passed to delete in the finally block.
        void* val = @new(72u);
        bool flag = default(bool);
        BinaryOpExpression* binaryOpExpression3;
        try
        {
            if (val != null)
            {
                BinaryOpExpression* val2 = (BinaryOpExpression*)*(int*)operand;
                var binaryOpExpression2 = alml((BinaryOpExpression*)val, val2);
                flag = true;
                binaryOpExpression3 = binaryOpExpression2;
            }
            else
            {
                binaryOpExpression3 = null;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                delete(val, 72u);
            }
        }

        *(int*)binaryOpExpression = (int)binaryOpExpression3;
    }

    /// <summary>
    /// Reinterprets the storage without any offset, so the ann value begins at the storage start.
    /// </summary>
    internal unsafe static ann* anjw(void* storage)
    {
        return (ann*)storage;
    }

    /// <summary>
    /// Releases the word at offset 4 of the operand through ajiz; a zero word is skipped, so an
    /// empty element is destroyed without a call.
    /// </summary>
    internal unsafe static void anjx(destroyer* a, ann* operand, int __unnamed001)
    {
        var val = (uint)*(int*)((nint)operand + 4);
        if (val != 0)
        {
            ajiz(val);
        }
    }

    internal unsafe static foreign_void_shared_ptr* anjy(void* storage)
    {
        return (foreign_void_shared_ptr*)storage;
    }

    /// <summary>
    /// The source hv is a's first word. When source and target are the same object both calls are
    /// skipped, so the target is not passed to ajmn and then used as its own source for ajmq.
    /// </summary>
    internal unsafe static void ankc(move_storage* a, hv* lhs_content, int __unnamed001)
    {
        var val = (hv*)*(int*)a;
        if (lhs_content != val)
        {
            ajmn(lhs_content);
            ajmq(lhs_content, val);
        }
    }

    /// <summary>
    /// Forwards to alcx with the source word; unlike ankc there is no same-object check before the
    /// call.
    /// </summary>
    internal unsafe static void anki(assign_storage* a, hv* lhs_content, int __unnamed001)
    {
        alcx(lhs_content, *(int*)a);
    }

    /// <summary>
    /// Stores _This_arg as a's first word and returns a; the _Exact_args_t value only picks this
    /// overload.
    /// </summary>
    internal unsafe static arc* ankm(arc* a, _Exact_args_t __unnamed000, abx* _This_arg)
    {
        *(int*)a = (int)_This_arg;
        return a;
    }

    /// <summary>
    /// Like ankm and anko: writes the argument pointer into the first word of a and returns a.
    /// </summary>
    internal unsafe static axm* ankn(axm* a, aom* _Arg)
    {
        *(int*)a = (int)_Arg;
        return a;
    }

    internal unsafe static axn* anko(axn* a, gx* _Arg)
    {
        *(int*)a = (int)_Arg;
        return a;
    }

    /// <summary>
    /// Returns its argument unchanged, as anks, ankq, anik and anns do.
    /// </summary>
    internal unsafe static avf* ankp(avf* _Arg)
    {
        return _Arg;
    }

    internal unsafe static asc* ankq(asc* _Arg)
    {
        return _Arg;
    }

    internal unsafe static asb* anks(asb* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Body is empty, so the range [_First, _Last) is left unchanged.
    /// </summary>
    internal unsafe static void ankx(ane** _First, ane** _Last)
    {
    }

    /// <summary>
    /// Copies one pointer-sized word from _UIt into _It.
    /// </summary>
    internal unsafe static void ankz(ane** _It, ane** _UIt)
    {
        *(int*)_It = *(int*)_UIt;
    }

    internal unsafe static void anla(ann** _First, ann** _Last)
    {
    }

    internal unsafe static void anlc(ann** _It, ann** _UIt)
    {
        *(int*)_It = *(int*)_UIt;
    }

    /// <summary>
    /// Copies the second word (offset 4) into the first and returns it; afterwards both words hold
    /// the same pointer.
    /// </summary>
    internal unsafe static ann* anlg(axo* a)
    {
        var b = (ann*) * (int*)((nint)a + 4);
        *(int*)a = (int)b;
        return b;
    }

    /// <summary>
    /// Walks 8-byte elements from the pointer in the first word up to the pointer in the second.
    /// E.g. 0x1000 to 0x1018 visits 0x1000, 0x1008 and 0x1010. The distance must be a multiple of
    /// 8, since the loop stops only on equality.
    /// </summary>
    internal unsafe static void anlh(axo* a)
    {
        var ptr = (ann*)*(int*)((nint)a + 4);
        for (var ptr2 = (ann*)*(int*)a; ptr2 != ptr; ptr2 = (ann*)((nint)ptr2 + 8))
        {
            // A zero word at offset 4 means nothing to release for that element.
            var val = (uint)*(int*)((nint)ptr2 + 4);
            if (val == 0)
            {
                continue;
            }

            ajiz(val);
        }
    }

    /// <summary>
    /// Both words start at _Dest, so a walk like anlh over a fresh value covers an empty range.
    /// </summary>
    internal unsafe static axo* anli(axo* a, ann* _Dest)
    {
        *(int*)a = (int)_Dest;
        *(int*)((nint)a + 4) = (int)_Dest;
        return a;
    }

    /// <summary>
    /// Same collapse as anlg, for the axp and ane layout.
    /// </summary>
    internal unsafe static ane* anlj(axp* a)
    {
        var b = (ane*) * (int*)((nint)a + 4);
        *(int*)a = (int)b;
        return b;
    }

    /// <summary>
    /// Initialises both words of an axp to _Dest, matching anli.
    /// </summary>
    internal unsafe static axp* anll(axp* a, ane* _Dest)
    {
        *(int*)a = (int)_Dest;
        *(int*)((nint)a + 4) = (int)_Dest;
        return a;
    }

    /// <summary>
    /// Masking with -2 clears bit 0 of the stored word before the cast, e.g. 0x2001 becomes 0x2000.
    /// </summary>
    internal unsafe static axs* anlo(axq* a)
    {
        return (axs*)(*(int*)a & -2);
    }

    /// <summary>
    /// Same bit-0 clearing as anlo, for the axr and axt types.
    /// </summary>
    internal unsafe static axt* anlp(axr* a)
    {
        return (axt*)(*(int*)a & -2);
    }

    /// <summary>
    /// Builds a new nj holding a copy of the operand's CallExpressionContent, with the same 40-byte
    /// allocation and cleanup rules as anjs, and returns a.
    /// </summary>
    [SpecialName]
    internal unsafe static nj* anlq(nj* a, nj* operand)
    {
        var val = @new(40u);
        bool flag = default(bool);
        CallExpressionContent* callExpressionContent2;
        try
        {
            if (val != null)
            {
                CallExpressionContent* val2 = (CallExpressionContent*)*(int*)operand;
                var callExpressionContent = anoh((CallExpressionContent*)val, val2);
                flag = true;
                callExpressionContent2 = callExpressionContent;
            }
            else
            {
                callExpressionContent2 = null;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                delete(val, 40u);
            }
        }

        *(int*)a = (int)callExpressionContent2;
        return a;
    }

    [SpecialName]
    internal unsafe static nl* anls(nl* a, nl* operand)
    {
        // Allocates 48 bytes, the same per-element stride anoo and anoq use for ExpressionNode
        // arrays.
        var val = @new(48u);
        bool flag = default(bool);
        ExpressionNode* result;
        try
        {
            if (val != null)
            {
                // The operand slot holds a pointer; its first word is copied directly into the new
                // node.
                var val2 = (ExpressionNode*)(*(int*)operand);
                var val3 = (ExpressionNode*)val;
                *(int*)val3 = *(int*)val2;
                // The part starting at offset 8 is copied through ajlg as a gz. Bytes 4 to 7 of
                // the new block are not written by this code.
                ajlg((gz*)((nint)val3 + 8), (gz*)((nint)val2 + 8));
                result = (ExpressionNode*)val3;
                flag = true;
            }
            else
            {
                result = null;
                flag = true;
            }
        }
        finally
        {
            // The block is freed only if ajlg throws before the flag is set.
            if (!flag)
            {
                delete(val, 48u);
            }
        }

        *(int*)a = (int)result;
        return a;
    }

    /// <summary>
    /// Copy-constructs an nm the same way as anjv, with a 72-byte block filled by alml.
    /// </summary>
    [SpecialName]
    internal unsafe static nm* anlt(nm* a, nm* operand)
    {
        var val = @new(72u);
        bool flag = default(bool);
        BinaryOpExpression* binaryOpExpression2;
        try
        {
            if (val != null)
            {
                BinaryOpExpression* val2 = (BinaryOpExpression*)*(int*)operand;
                var binaryOpExpression = alml((BinaryOpExpression*)val, val2);
                flag = true;
                binaryOpExpression2 = binaryOpExpression;
            }
            else
            {
                binaryOpExpression2 = null;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                delete(val, 72u);
            }
        }

        *(int*)a = (int)binaryOpExpression2;
        return a;
    }

    /// <summary>
    /// Like anjw and anjy, these reinterpret raw storage at offset zero.
    /// </summary>
    internal unsafe static ann* bsqy(void* storage)
    {
        return (ann*)storage;
    }

    internal unsafe static foreign_void_shared_ptr* bsqz(void* storage)
    {
        return (foreign_void_shared_ptr*)storage;
    }

    /// <summary>
    /// Returns false after ajjn; anlw and anma below follow the same shape with 0 and a null
    /// pointer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool anlv()
    {
        ajjn();
        return false;
    }

    internal static int anlw()
    {
        ajjn();
        return 0;
    }

    internal unsafe static ane* anma(ane* a)
    {
        ajjn();
        return (ane*)0;
    }

    /// <summary>
    /// Reinterprets the iterator pointer as untyped with no adjustment.
    /// </summary>
    internal static unsafe void* anmf(aoe* _It)
    {
        return (void*)_It;
    }

    /// <summary>
    /// This overload takes a boost.mpl.hb value instead of the tag and trailing int. It repeats the
    /// per-alternative actions of anil through anjo: avs does nothing for gx.
    /// </summary>
    internal unsafe static void anmg(int __unnamed000, avs* visitor, void* storage, gx* __unnamed003, boost.mpl.hb __unnamed004)
    {
    }

    internal unsafe static void anmh(int __unnamed000, avs* visitor, void* storage, hv* __unnamed003, boost.mpl.hb __unnamed004)
    {
    }

    internal unsafe static void anmi(int __unnamed000, avs* visitor, void* storage, nj* __unnamed003, boost.mpl.hb __unnamed004)
    {
        almx(*(int*)visitor, *(int*)storage);
    }

    internal unsafe static void anmj(int __unnamed000, avs* visitor, void* storage, nk* __unnamed003, boost.mpl.hb __unnamed004)
    {
        almx(*(int*)visitor, *(int*)storage);
    }

    internal unsafe static void anml(int __unnamed000, avs* visitor, void* storage, nm* __unnamed003, boost.mpl.hb __unnamed004)
    {
        almx(*(int*)visitor, *(int*)storage);
    }

    /// <summary>
    /// Sets flag value 1 at offset 4 of the visitor's target, as anit does.
    /// </summary>
    internal unsafe static void anmm(int __unnamed000, avp* visitor, void* storage, gx* __unnamed003, boost.mpl.hb __unnamed004)
    {
        var a = *(int*)visitor;
        *(int*)((nint)a + 4) = *(int*)((nint)a + 4) | 1;
    }

    /// <summary>
    /// Sets flag value 2, as aniu does.
    /// </summary>
    internal unsafe static void anmn(int __unnamed000, avp* visitor, void* storage, hv* __unnamed003, boost.mpl.hb __unnamed004)
    {
        var a = *(int*)visitor;
        *(int*)((nint)a + 4) = *(int*)((nint)a + 4) | 2;
    }

    internal unsafe static void anmo(int __unnamed000, avp* visitor, void* storage, nj* __unnamed003, boost.mpl.hb __unnamed004)
    {
        almz(*(int*)visitor, *(int*)storage);
    }

    internal unsafe static void anmp(int __unnamed000, avp* visitor, void* storage, nk* __unnamed003, boost.mpl.hb __unnamed004)
    {
        almz(*(int*)visitor, *(int*)storage);
    }

    internal unsafe static void anmr(int __unnamed000, avp* visitor, void* storage, nm* __unnamed003, boost.mpl.hb __unnamed004)
    {
        almz(*(int*)visitor, *(int*)storage);
    }

    internal unsafe static void anms(int __unnamed000, avo* visitor, void* storage, gx* __unnamed003, boost.mpl.hb __unnamed004)
    {
    }

    internal unsafe static void anmt(int __unnamed000, avo* visitor, void* storage, hv* __unnamed003, boost.mpl.hb __unnamed004)
    {
    }

    internal unsafe static void anmu(int __unnamed000, avo* visitor, void* storage, nj* __unnamed003, boost.mpl.hb __unnamed004)
    {
        almx(*(int*)visitor, *(int*)storage);
    }

    internal unsafe static void anmv(int __unnamed000, avo* visitor, void* storage, nk* __unnamed003, boost.mpl.hb __unnamed004)
    {
        almx(*(int*)visitor, *(int*)storage);
    }

    internal unsafe static void anmx(int __unnamed000, avo* visitor, void* storage, nm* __unnamed003, boost.mpl.hb __unnamed004)
    {
        almx(*(int*)visitor, *(int*)storage);
    }

    /// <summary>
    /// Same offset-24 call into bspo as anjj.
    /// </summary>
    internal unsafe static void anmy(int __unnamed000, avn* visitor, void* storage, gx* __unnamed003, boost.mpl.hb __unnamed004)
    {
        bspo(*(int*)visitor + 24, (gx*)storage);
    }

    /// <summary>
    /// Passes the hv storage address itself, as anjk does.
    /// </summary>
    internal unsafe static void anmz(int __unnamed000, avn* visitor, void* storage, hv* __unnamed003, boost.mpl.hb __unnamed004)
    {
        allz(*(int*)visitor, (hv*)storage);
    }

    internal unsafe static void anna(int __unnamed000, avn* visitor, void* storage, nj* __unnamed003, boost.mpl.hb __unnamed004)
    {
        allz(*(int*)visitor, *(int*)storage);
    }

    internal unsafe static void annb(int __unnamed000, avn* visitor, void* storage, nk* __unnamed003, boost.mpl.hb __unnamed004)
    {
        allz(*(int*)visitor, *(int*)storage);
    }

    internal unsafe static void annc(int __unnamed000, avn* visitor, void* storage, nl* __unnamed003, boost.mpl.hb __unnamed004)
    {
        allz(*(int*)visitor, *(int*)storage);
    }

    internal unsafe static void annd(int __unnamed000, avn* visitor, void* storage, nm* __unnamed003, boost.mpl.hb __unnamed004)
    {
        allz(*(int*)visitor, *(int*)storage);
    }

    /// <summary>
    /// Stores _Arg as the first word of a and returns a.
    /// </summary>
    internal unsafe static axu* annk(axu* a, abx* _Arg)
    {
        *(int*)a = (int)_Arg;
        return a;
    }

    /// <summary>
    /// The first argument is not consulted; anok and anol below do the work.
    /// </summary>
    internal unsafe static void annl(asq* __unnamed000, asc* _Ptr, asc* a)
    {
        anok(_Ptr, a);
    }

    internal unsafe static void annm(asu* __unnamed000, asb* _Ptr, asb* a)
    {
        anol(_Ptr, a);
    }

    internal unsafe static ann** anns(ann** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Reads the pointer slots of a five-word aqy: anz at offset 16, hv at 12 and 8, aom at 4 and
    /// abx at 0.
    /// </summary>
    internal unsafe static anz* annt(aqy* _Tuple)
    {
        return (anz*)*(int*)((nint)_Tuple + 16);
    }

    internal unsafe static hv* annu(aqy* _Tuple)
    {
        return (hv*)*(int*)((nint)_Tuple + 12);
    }

    internal unsafe static hv* annv(aqy* _Tuple)
    {
        return (hv*)*(int*)((nint)_Tuple + 8);
    }

    internal unsafe static aom* annw(aqy* _Tuple)
    {
        return (aom*)*(int*)((nint)_Tuple + 4);
    }

    internal unsafe static abx* annx(aqy* _Tuple)
    {
        return (abx*)*(int*)_Tuple;
    }

    /// <summary>
    /// Reads the pointer slots of a four-word are: anz at offset 12, hv at 8 and 4 and gx at 0.
    /// </summary>
    internal unsafe static anz* anny(are* _Tuple)
    {
        return (anz*)*(int*)((nint)_Tuple + 12);
    }

    internal unsafe static hv* annz(are* _Tuple)
    {
        return (hv*)*(int*)((nint)_Tuple + 8);
    }

    internal unsafe static hv* anoa(are* _Tuple)
    {
        return (hv*)*(int*)((nint)_Tuple + 4);
    }

    internal unsafe static gx* anob(are* _Tuple)
    {
        return (gx*)*(int*)_Tuple;
    }

    /// <summary>
    /// Same release walk as anlh over explicit bounds. The outer check makes an empty range do
    /// nothing, since the do-while would otherwise run once.
    /// </summary>
    internal unsafe static void anoc(ann* _First, ann* _Last)
    {
        if (_First != _Last)
        {
            do
            {
                var val = (uint)*(int*)((nint)_First + 4);
                // Zero words are stepped over without calling ajiz; both branches advance by 8
                // bytes.
                if (val == 0)
                {
                    _First = (ann*)((nint)_First + 8);
                    continue;
                }

                ajiz(val);
                _First = (ann*)((nint)_First + 8);
            }
            while (_First != _Last);
        }
    }

    /// <summary>
    /// Returns its argument unchanged, as anof and anog do.
    /// </summary>
    internal unsafe static anz* anoe(anz* t)
    {
        return t;
    }

    internal unsafe static gx* anof(gx* t)
    {
        return t;
    }

    internal unsafe static aom* anog(aom* t)
    {
        return t;
    }

    /// <summary>
    /// Releases the first word through ajym when it is nonzero.
    /// </summary>
    internal unsafe static void anon(axv* a)
    {
        var val = (uint)*(int*)a;
        if (val != 0)
        {
            ajym(val);
        }
    }

    internal unsafe static nr* bsmg(np* a)
    {
        return (nr*)a;
    }

    /// <summary>
    /// Allocates room for _Newcapacity 48-byte nodes and sets three words: start, current (equal to
    /// start) and end = start + capacity*48. E.g. capacity 4 at 0x1000 gives end 0x10C0.
    /// </summary>
    internal unsafe static void anoo(np* a, uint _Newcapacity)
    {
        var expressionNode = anoq((nr*)a, _Newcapacity);
        *(int*)a = (int)expressionNode;
        *(int*)((nint)a + 4) = (int)expressionNode;
        *(int*)((nint)a + 8) = (int)((int)_Newcapacity * 48 + (nint)expressionNode);
    }

    /// <summary>
    /// Returns a; _Al is not read.
    /// </summary>
    internal unsafe static nr* anop(nr* a, nr* _Al)
    {
        return a;
    }

    internal unsafe static nr* bsmi(nt* a)
    {
        return (nr*)a;
    }

    /// <summary>
    /// Counts above 0x5555555 go to ajhi first, because 0x5555555 * 48 = 0xFFFFFFF0 is the largest
    /// product that fits in 32 bits.
    /// </summary>
    internal unsafe static ExpressionNode* anoq(nr* a, uint _Count)
    {
        if (_Count > 0x5555555)
        {
            Module1.ajhi();
        }

        var val = _Count * 48;
        void* result = default(void*);
        // Requests of 4096 bytes or more go through ajqv, smaller nonzero ones through @new. A
        // zero count returns null, e.g. 100 nodes give 4800 bytes via ajqv and 10 nodes give 480
        // bytes via @new.
        if (val >= 4096)
        {
            result = Module1.ajqv(val);
        }
        else if (val != 0)
        {
            result = Module1.@new(val);
        }

        return (ExpressionNode*)result;
    }

    internal unsafe static anm* anor(void* storage)
    {
        return (anm*)storage;
    }

    internal unsafe static anq* anos(void* storage)
    {
        return (anq*)storage;
    }

    internal unsafe static foreign_void_weak_ptr* anot(void* storage)
    {
        return (foreign_void_weak_ptr*)storage;
    }

    internal unsafe static int* anou(int* _Arg)
    {
        return _Arg;
    }

    internal unsafe static BinaryOperator* anov(BinaryOperator* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Returns 0 after ajjn; anpg below has the same body.
    /// </summary>
    internal unsafe static int anpf(int A_0, gx.convert_copy_into* A_1, void* A_2, apply_visitor_unrolled* A_3, gx.has_fallback_type_ A_4, int A_5)
    {
        ajjn();
        return 0;
    }

    internal unsafe static int anpg(int A_0, int A_1, gx.convert_copy_into* A_2, void* A_3, boost.mpl.hb A_4, gx.has_fallback_type_ A_5, boost.mpl.nh* A_6, ni* A_7)
    {
        ajjn();
        return 0;
    }

    /// <summary>
    /// These handlers receive the typed operand directly rather than a storage slot. Their actions
    /// match the slot-based handlers above: avs ignores gx and hv.
    /// </summary>
    internal static unsafe void anph(avs* a, gx* operand, int __unnamed001)
    {
    }

    internal static unsafe void anpi(avs* a, hv* operand, int __unnamed001)
    {
    }

    /// <summary>
    /// Passes the visitor's target and the operand's held word to almx.
    /// </summary>
    internal static unsafe void anpj(avs* a, nj* operand, int __unnamed001)
    {
        almx(*(int*)a, *(int*)operand);
    }

    internal static unsafe void anpk(avs* a, nk* operand, int __unnamed001)
    {
        almx(*(int*)a, *(int*)operand);
    }

    internal static unsafe void anpm(avs* a, nm* operand, int __unnamed001)
    {
        almx(*(int*)a, *(int*)operand);
    }

    /// <summary>
    /// ORs value 1 into the int at offset 4 of the visitor's target.
    /// </summary>
    internal static unsafe void anpn(avp* a, gx* operand, int __unnamed001)
    {
        var a2 = *(int*)a;
        *(int*)((nint)a2 + 4) = *(int*)((nint)a2 + 4) | 1;
    }

    /// <summary>
    /// ORs value 2 into the same flag word.
    /// </summary>
    internal static unsafe void anpo(avp* a, hv* operand, int __unnamed001)
    {
        var a2 = *(int*)a;
        *(int*)((nint)a2 + 4) = *(int*)((nint)a2 + 4) | 2;
    }

    internal static unsafe void anpp(avp* a, nj* operand, int __unnamed001)
    {
        almz(*(int*)a, *(int*)operand);
    }

    internal static unsafe void anpq(avp* a, nk* operand, int __unnamed001)
    {
        almz(*(int*)a, *(int*)operand);
    }

    internal static unsafe void anps(avp* a, nm* operand, int __unnamed001)
    {
        almz(*(int*)a, *(int*)operand);
    }

    internal static unsafe void anpt(avo* a, gx* operand, int __unnamed001)
    {
    }

    internal static unsafe void anpu(avo* a, hv* operand, int __unnamed001)
    {
    }

    internal static unsafe void anpv(avo* a, nj* operand, int __unnamed001)
    {
        almx(*(int*)a, *(int*)operand);
    }

    internal static unsafe void anpw(avo* a, nk* operand, int __unnamed001)
    {
        almx(*(int*)a, *(int*)operand);
    }

    internal static unsafe void anpy(avo* a, nm* operand, int __unnamed001)
    {
        almx(*(int*)a, *(int*)operand);
    }

    /// <summary>
    /// Passes the visitor's target plus 24 with the gx operand to bspo.
    /// </summary>
    internal static unsafe void anpz(avn* a, gx* operand, int __unnamed001)
    {
        bspo(*(int*)a + 24, operand);
    }

    internal static unsafe void anqa(avn* a, hv* operand, int __unnamed001)
    {
        // The hv operand is passed by address, while the nj, nk, nl and nm handlers after it pass
        // the word the operand holds.
        allz(*(int*)a, operand);
    }

    internal static unsafe void anqb(avn* a, nj* operand, int __unnamed001)
    {
        allz(*(int*)a, *(int*)operand);
    }

    internal static unsafe void anqc(avn* a, nk* operand, int __unnamed001)
    {
        allz(*(int*)a, *(int*)operand);
    }

    internal static unsafe void anqd(avn* a, nl* operand, int __unnamed001)
    {
        allz(*(int*)a, *(int*)operand);
    }

    internal static unsafe void anqe(avn* a, nm* operand, int __unnamed001)
    {
        allz(*(int*)a, *(int*)operand);
    }

    internal unsafe static foreign_void_shared_ptr* anqf(foreign_void_shared_ptr* t)
    {
        return t;
    }

    internal unsafe static ann* anqi(ann* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Performs one element of the anoc walk: releases the offset-4 word when it is nonzero.
    /// </summary>
    internal unsafe static void anqk(ann* _Obj)
    {
        var val = (uint)*(int*)((nint)_Obj + 4);
        if (val != 0)
        {
            ajiz(val);
        }
    }

    /// <summary>
    /// Zeroes all three words; the tag and _Val1 do not affect the result.
    /// </summary>
    internal unsafe static nt* anqm(nt* a, _One_then_variadic_args_t __unnamed000, nr* _Val1)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        return a;
    }

    /// <summary>
    /// Hands the element copy to anrm, with a reinterpreted as nr.
    /// </summary>
    internal unsafe static ExpressionNode* anqn(np* a, ExpressionNode* _First, ExpressionNode* _Last, ExpressionNode* _Dest)
    {
        return anrm(_First, _Last, _Dest, (nr*)a);
    }

    /// <summary>
    /// Same count cap as anoq, returning only the byte size, e.g. 3 nodes give 144 bytes.
    /// </summary>
    internal unsafe static uint anqo(uint _Count)
    {
        if (_Count > 0x5555555)
        {
            Module1.ajhi();
        }

        return _Count * 48;
    }

    /// <summary>
    /// Stores the storage address in a's first word and returns a.
    /// </summary>
    internal unsafe static ane.convert_copy_into* anqp(ane.convert_copy_into* a, void* storage)
    {
        *(int*)a = (int)storage;
        return a;
    }

    /// <summary>
    /// Zeroes the three words of a and returns it.
    /// </summary>
    internal unsafe static qd* anqq(qd* a)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        return a;
    }

    /// <summary>
    /// The nj slot's first word is the CallExpressionContent pointer; bsnt reads an nk slot the
    /// same way.
    /// </summary>
    internal unsafe static CallExpressionContent* bsns(nj* a)
    {
        return (CallExpressionContent*)*(int*)a;
    }

    internal unsafe static ToolCallExpressionContent* bsnt(nk* a)
    {
        return (ToolCallExpressionContent*)*(int*)a;
    }
}
