/*
 * Supplies the low-level helpers behind parsing a let statement: small functions that copy parser
 * element sequences, read and write 32-bit pointer words at fixed offsets, and forward parse calls
 * into element parsers. A parse enters through bgzf or bgzx, which take the LetStatement attribute
 * pointer from the first word of the context and hand it to bhaf. The pass state is packed by bhak
 * or bhan into a 16-byte qfb record of first, last, context and skipper. bhbp, bhce, bhcu and bhdk
 * unpack that record, run one element parser and invert its result. Attribute slots are found at
 * offsets 0, 4 and 32 of the LetStatement, and each stored pointer is held as a 4-byte int.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal unsafe partial class Module1
{
    /// <summary>
    /// Declared with MethodImplOptions.Unmanaged and no body, so the implementation is native; this
    /// overload also receives a size in bytes alongside the pointer.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void delete(void* pointer, uint size);

    /// <summary>
    /// Single-argument overload of the native delete; only the pointer is passed.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void delete(void* pointer);

    /// <summary>
    /// Copies the element sequence of other into self through bgxh and returns self so calls can be
    /// chained. Both operands are reinterpreted as qgo, so this relies on qgl starting with the
    /// same layout as qgo; btao, btap and the bgxd, bgxe and bgxf overloads below use the same
    /// pattern for their own types.
    /// </summary>
    internal static boost.spirit.qi.detail.qgl* btan(boost.spirit.qi.detail.qgl* self, boost.spirit.qi.detail.qgl* other)
    {
        bgxh((boost.fusion.qgo*)self, (boost.fusion.qgo*)other);
        return self;
    }


    internal static boost.spirit.qi.qgk* btao(boost.spirit.qi.qgk* self, boost.spirit.qi.qgk* other)
    {
        bgxh((boost.fusion.qgo*)self, (boost.fusion.qgo*)other);
        return self;
    }

    internal static boost.spirit.qi.qgm* btap(boost.spirit.qi.qgm* self, boost.spirit.qi.qgm* other)
    {
        bgxh((boost.fusion.qgo*)self, (boost.fusion.qgo*)other);
        return self;
    }

    /// <summary>
    /// Performs the same copy as btan under a second name; callers may use either one.
    /// </summary>
    internal static boost.spirit.qi.detail.qgl* bgxd(boost.spirit.qi.detail.qgl* self, boost.spirit.qi.detail.qgl* other)
    {
        bgxh((boost.fusion.qgo*)self, (boost.fusion.qgo*)other);
        return self;
    }

    internal static boost.spirit.qi.qgk* bgxe(boost.spirit.qi.qgk* self, boost.spirit.qi.qgk* other)
    {
        bgxh((boost.fusion.qgo*)self, (boost.fusion.qgo*)other);
        return self;
    }

    internal static boost.spirit.qi.qgm* bgxf(boost.spirit.qi.qgm* self, boost.spirit.qi.qgm* other)
    {
        bgxh((boost.fusion.qgo*)self, (boost.fusion.qgo*)other);
        return self;
    }

    /// <summary>
    /// Mixed-type overload that copies a qgk into a qgl; both are read as qgo by bgxh, so it
    /// depends on the two types sharing that leading layout.
    /// </summary>
    internal static boost.spirit.qi.detail.qgl* bgxd(boost.spirit.qi.detail.qgl* self, boost.spirit.qi.qgk* p_)
    {
        bgxh((boost.fusion.qgo*)self, (boost.fusion.qgo*)p_);
        return self;
    }

    /// <summary>
    /// Ignores expr, state and data and hands back the caller's result pointer unchanged.
    /// </summary>
    internal static boost.fusion.nil_* bgxy(boost.proto.cto.qib* self, boost.fusion.nil_* result, boost.proto.exprns_.qfw* expr, boost.mpl.void_* state, boost.spirit.unused_type* data)
    {
        return result;
    }

    /// <summary>
    /// bgyd, bgyi and bgyn each return the state argument s untouched; self, expr and data are not
    /// read.
    /// </summary>
    internal static boost.fusion.cxu* bgyd(boost.proto._state.qiq* self, boost.proto.exprns_.qfv* expr, boost.fusion.cxu* s, boost.spirit.unused_type* data)
    {
        return s;
    }

    internal static boost.fusion.qgs* bgyi(boost.proto._state.qir* self, boost.proto.exprns_.cnq* expr, boost.fusion.qgs* s, boost.spirit.unused_type* data)
    {
        return s;
    }

    internal static boost.fusion.qgr* bgyn(boost.proto._state.qis* self, boost.proto.exprns_.cnn* expr, boost.fusion.qgr* s, boost.spirit.unused_type* data)
    {
        return s;
    }

    /// <summary>
    /// Treats the qfw node as two 4-byte words and returns the second one (offset 4) as a ckn
    /// pointer; bgyt returns the first word. For example, if the node at 0x2000 holds 0x3000 then
    /// 0x4000, bgyt yields 0x3000 and bgys yields 0x4000.
    /// </summary>
    internal static Mivetix.ckn* bgys(boost.proto.exprns_.qfw* e)
    {
        return (Mivetix.ckn*)*(int*)((nint)e + 4);
    }

    internal static boost.proto.exprns_.qfv* bgyt(boost.proto.exprns_.qfw* e)
    {
        return (boost.proto.exprns_.qfv*)*(int*)e;
    }

    /// <summary>
    /// The qfv node uses the same two-word split: bgyv reads the cnq pointer at offset 0, and this
    /// method reads the gmp pointer at offset 4.
    /// </summary>
    internal static boost.proto.exprns_.gmp* bgyu(boost.proto.exprns_.qfv* e)
    {
        return (boost.proto.exprns_.gmp*)*(int*)((nint)e + 4);
    }

    internal static boost.proto.exprns_.cnq* bgyv(boost.proto.exprns_.qfv* e)
    {
        return (boost.proto.exprns_.cnq*)*(int*)e;
    }

    /// <summary>
    /// Copies the one signed byte stored at e into result. The gmp node therefore carries a single
    /// character, and result holds just that byte afterward.
    /// </summary>
    internal static boost.spirit.qi.cux* bgyx(boost.proto.crl* self, boost.spirit.qi.cux* result, boost.proto.exprns_.gmp* e, boost.fusion.cxu* s, boost.spirit.unused_type* d)
    {
        sbyte v =  *(sbyte*)e;
        *(sbyte*)(result) = v;
        return result;
    }

    /// <summary>
    /// Callback entry that matches the boost function signature; it returns the parse outcome as a
    /// one-byte bool.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool bgzf(boost.detail.function.function_buffer* function_obj_ptr, boost.spirit.classic.cvk* a0, boost.spirit.classic.cvk* a1, boost.spirit.qjc* a2, boost.spirit.qi.cvm* a3)
    {
        // The first word of the function buffer holds the address of the stored parser object,
        // which is passed on as a qgm.
        int parser = *(int*)function_obj_ptr;
        // The context's first word is the address of the LetStatement being filled, so the
        // attribute is taken from there rather than passed in.
        Mivetix.AST.LetStatement* f = (Mivetix.AST.LetStatement*)(*(int*)a2);
        // A default gy value is used only to pick the bhaf overload; it carries no data.
        boost.mpl.gy tag = default(boost.mpl.gy);
        return bhaf(
            (boost.spirit.qi.qgm*)parser,
            a0,
            a1,
            a2,
            a3,
            f,
            tag);
    }

    /// <summary>
    /// Same single-byte copy as bgyx: the character stored at expr is written into result and
    /// result is returned.
    /// </summary>
    internal static boost.spirit.qi.cux* bgzk(boost.spirit.detail.qjj* self, boost.spirit.qi.cux* result, boost.proto.exprns_.gmp* expr, boost.fusion.cxu* state, boost.spirit.unused_type* data)
    {
        sbyte value =  *(sbyte*)expr;
        *(sbyte*)(result) = value;
        return result;
    }

    /// <summary>
    /// bgzm through bgzp repeat the offset-0 and offset-4 reads of bgyv, bgyu, bgyt and bgys for
    /// the same node types.
    /// </summary>
    internal static boost.proto.exprns_.cnq* bgzm(boost.proto.exprns_.qfv* e)
    {
        return (boost.proto.exprns_.cnq*)*(int*)e;
    }

    internal static boost.proto.exprns_.gmp* bgzn(boost.proto.exprns_.qfv* e)
    {
        return (boost.proto.exprns_.gmp*)*(int*)((nint)e + 4);
    }

    internal static boost.proto.exprns_.qfv* bgzo(boost.proto.exprns_.qfw* e)
    {
        return (boost.proto.exprns_.qfv*)*(int*)e;
    }

    internal static Mivetix.ckn* bgzp(boost.proto.exprns_.qfw* e)
    {
        return (Mivetix.ckn*)*(int*)((nint)e + 4);
    }

    /// <summary>
    /// Swaps the function_obj_tag for a default gy tag and calls the bgzr overload that takes it;
    /// in_buffer, out_buffer and op pass through unchanged.
    /// </summary>
    internal static void bgzr(boost.detail.function.function_buffer* in_buffer, boost.detail.function.function_buffer* out_buffer, boost.detail.function.functor_manager_operation_type op, boost.detail.function.function_obj_tag tagType)
    {
        boost.mpl.gy tag = default(boost.mpl.gy);
        bgzr(in_buffer, out_buffer, op, tag);
    }



    /// <summary>
    /// Overload that copies from a raw qgo sequence instead of another qgk; bgxh performs the copy.
    /// </summary>
    internal static boost.spirit.qi.qgk* bgxe(boost.spirit.qi.qgk* self, boost.fusion.qgo* elements)
    {
        bgxh((boost.fusion.qgo*)self, elements);
        return self;
    }

    /// <summary>
    /// bgzs, bgzt, bgzw, bhac and bhai return their argument as is; the int passed to bhai is
    /// ignored.
    /// </summary>
    internal static boost.proto.exprns_.qfw* bgzs(boost.proto.exprns_.qfw* self)
    {
        return self;
    }

    internal static boost.proto.exprns_.qfv* bgzt(boost.proto.exprns_.qfv* self)
    {
        return self;
    }

    internal static boost.spirit.qi.qgm* bgxf(boost.spirit.qi.qgm* self, boost.fusion.qgo* elements_)
    {
        bgxh((boost.fusion.qgo*)self, elements_);
        return self;
    }


    internal static boost.spirit.qjc* bgzw(boost.spirit.qjc* t)
    {
        return t;
    }

    /// <summary>
    /// Works like bgzf, except that the parser is self rather than a pointer read from a function
    /// buffer; the attribute still comes from the context's first word.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool bgzx(boost.spirit.qi.detail.qgl* self, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.qjc* context, boost.spirit.qi.cvm* skipper)
    {
        Mivetix.AST.LetStatement* attr_ =  (Mivetix.AST.LetStatement*)(*(int*)context);
        boost.mpl.gy missing = default(boost.mpl.gy);
        return bhaf((boost.spirit.qi.qgm*)self, first, last, context, skipper, attr_, missing);
    }

    /// <summary>
    /// bhaa, bhae, bhaj and bham all read the first word of the sequence as the LetStatement
    /// pointer; bham's mr tag is ignored.
    /// </summary>
    internal static Mivetix.AST.LetStatement* bhaa(boost.fusion.qjr* seq)
    {
        return (Mivetix.AST.LetStatement*)*(int*)(seq);
    }

    /// <summary>
    /// Used when the caller already holds the attribute pointer, so nothing is read from the
    /// context.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool bhab(boost.spirit.qi.qgm* self, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.qjc* context, boost.spirit.qi.cvm* skipper, Mivetix.AST.LetStatement* attr_)
    {
        boost.mpl.gy missing = default(boost.mpl.gy);
        return bhaf(self, first, last, context, skipper, attr_, missing);
    }

    internal static boost.spirit.qi.detail.qgl* bhac(boost.spirit.qi.detail.qgl* v)
    {
        return v;
    }

    internal static Mivetix.AST.LetStatement* bhae(boost.fusion.qjr* seq)
    {
        return (Mivetix.AST.LetStatement*)*(int*)(seq);
    }

    /// <summary>
    /// bhag reads the qgl pointer stored in the first word of a qjs, and bhah writes it there, so
    /// the two are inverse operations.
    /// </summary>
    internal static boost.spirit.qi.detail.qgl* bhag(boost.detail.qjs* self)
    {
        return (boost.spirit.qi.detail.qgl*)*(int*)self;
    }

    internal static boost.detail.qjs* bhah(boost.detail.qjs* self, boost.spirit.qi.detail.qgl* v)
    {
        *(int*)(self) = (int)v;
        return self;
    }

    internal static boost.spirit.qi.detail.qgl* bhai(boost.spirit.qi.detail.qgl* v, int unused)
    {
        return v;
    }

    internal static Mivetix.AST.LetStatement* bhaj(boost.fusion.qjr* s)
    {
        return (Mivetix.AST.LetStatement*)*(int*)(s);
    }


    /// <summary>
    /// Fills the 16-byte qfb record with first at offset 0, last at 4, context at 8 and skipper at
    /// 12. bhbp, bhce, bhcu and bhdk read the record back at the same offsets, so any reordering
    /// here must be matched there.
    /// </summary>
    internal static boost.spirit.qi.detail.qfb* bhak(boost.spirit.qi.detail.qfb* self, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.qjc* context, boost.spirit.qi.cvm* skipper)
    {
        *(int*)(self) = (int)first;
        *(int*)((nint)self + 4) = (int)last;
        *(int*)((nint)self + 8) = (int)context;
        *(int*)((nint)self + 12) = (int)skipper;
        return self;
    }

    internal static Mivetix.AST.LetStatement* bham(boost.fusion.qjr* s, boost.mpl.mr tag)
    {
        return (Mivetix.AST.LetStatement*)*(int*)(s);
    }

    /// <summary>
    /// Fills the record exactly as bhak does; either method can build the state that the forwarding
    /// methods unpack.
    /// </summary>
    internal static boost.spirit.qi.detail.qfb* bhan(boost.spirit.qi.detail.qfb* self, boost.spirit.classic.cvk* first_, boost.spirit.classic.cvk* last_, boost.spirit.qjc* context_, boost.spirit.qi.cvm* skipper_)
    {
        *(int*)(self) = (int)first_;
        *(int*)((nint)self + 4) = (int)last_;
        *(int*)((nint)self + 8) = (int)context_;
        *(int*)((nint)self + 12) = (int)skipper_;
        return self;
    }

    /// <summary>
    /// bhao, bhaw and bhaz build a qjw iterator by storing the sequence address in its single word.
    /// </summary>
    internal static boost.fusion.qjw* bhao(boost.fusion.qjw* self, boost.fusion.qgo* seq)
    {
        *(int*)(self) = (int)seq;
        return self;
    }

    /// <summary>
    /// bhap, bhav and bhay make a qjx iterator that points at the LetStatement itself; bhbn, bhby
    /// and bhdc later read it back as an int pointer.
    /// </summary>
    internal static boost.fusion.qjx* bhap(boost.fusion.qjx* self, Mivetix.AST.LetStatement* seq)
    {
        *(int*)(self) = (int)seq;
        return self;
    }

    /// <summary>
    /// Stores nothing and ignores seq; ceq values appear only as last1 in bhcx and bhdm, where they
    /// are never read.
    /// </summary>
    internal static boost.fusion.ceq* bhaq(boost.fusion.ceq* self, boost.fusion.qgo* seq)
    {
        return self;
    }

    /// <summary>
    /// bhar, bhat and bhax build a qkc holding the LetStatement address; the int passed to bhax is
    /// ignored.
    /// </summary>
    internal static boost.fusion.qkc* bhar(boost.fusion.qkc* self, Mivetix.AST.LetStatement* seq)
    {
        *(int*)(self) = (int)seq;
        return self;
    }

    internal static boost.fusion.qkc* bhat(boost.fusion.qkc* self, Mivetix.AST.LetStatement* seq)
    {
        *(int*)(self) = (int)seq;
        return self;
    }

    internal static boost.fusion.ceq* bhau(boost.fusion.ceq* self, boost.fusion.qgo* seq)
    {
        return self;
    }

    internal static boost.fusion.qjx* bhav(boost.fusion.qjx* self, Mivetix.AST.LetStatement* seq)
    {
        *(int*)(self) = (int)seq;
        return self;
    }

    internal static boost.fusion.qjw* bhaw(boost.fusion.qjw* self, boost.fusion.qgo* t)
    {
        *(int*)(self) = (int)t;
        return self;
    }

    internal static boost.fusion.qkc* bhax(boost.fusion.qkc* self, Mivetix.AST.LetStatement* in_seq, int unused)
    {
        *(int*)(self) = (int)in_seq;
        return self;
    }

    internal static boost.fusion.qjx* bhay(boost.fusion.qjx* self, Mivetix.AST.LetStatement* in_seq, int unused)
    {
        *(int*)(self) = (int)in_seq;
        return self;
    }

    internal static boost.fusion.qjw* bhaz(boost.fusion.qjw* self, boost.fusion.qgo* in_cons)
    {
        *(int*)(self) = (int)in_cons;
        return self;
    }

    /// <summary>
    /// Returns self and ignores the iterator; the unused_type attribute has nothing to read.
    /// </summary>
    internal static boost.spirit.unused_type* bhba(boost.spirit.unused_type* self, boost.fusion.qjx* i)
    {
        return self;
    }

    /// <summary>
    /// bhbb, bhbk and bhbv dereference an iterator's word to get the cqu element it points at.
    /// </summary>
    internal static boost.spirit.qi.cqu* bhbb(boost.fusion.qkl* i)
    {
        return (boost.spirit.qi.cqu*)*(int*)i;
    }



    /// <summary>
    /// Moves to the next element by taking the address held in i and adding 28 bytes, so the
    /// element at that address takes 28 bytes. For example, 0x1000 becomes 0x101C. bhbg does the
    /// same.
    /// </summary>
    internal static boost.fusion.qkm* bhbd(boost.fusion.qkm* self, boost.fusion.qjw* i)
    {
        *(int*)(self) = (int)(*(int*)i + 28);
        return self;
    }



    internal static boost.fusion.qkm* bhbg(boost.fusion.qkm* self, boost.fusion.qjw* i)
    {
        *(int*)(self) = (int)(*(int*)i + 28);
        return self;
    }

    /// <summary>
    /// Reinterprets the qkl iterator as a qjw without changing the stored address.
    /// </summary>
    internal static boost.fusion.qjw* bhbh(boost.fusion.qkl* self)
    {
        return (boost.fusion.qjw*)(self);
    }

    /// <summary>
    /// Starts a qkm iterator at the given cons cell.
    /// </summary>
    internal static boost.fusion.qkm* bhbi(boost.fusion.qkm* self, boost.fusion.qgq* in_cons)
    {
        *(int*)(self) = (int)in_cons;
        return self;
    }

    internal static boost.spirit.unused_type* bhbj(boost.spirit.unused_type* self, boost.fusion.qjx* i)
    {
        return self;
    }

    internal static boost.spirit.qi.cqu* bhbk(boost.fusion.qjw* i)
    {
        return (boost.spirit.qi.cqu*)*(int*)i;
    }



    /// <summary>
    /// Yields the address held by a qjx iterator; since that iterator holds the LetStatement, the
    /// result is the int field at offset 0, which bhdr also returns.
    /// </summary>
    internal static int* bhbn(boost.fusion.qjx* i)
    {
        return (int*)*(int*)i;
    }

    /// <summary>
    /// bhbo, bhbz and bhck read the cvh element parser that the iterator points to.
    /// </summary>
    internal static boost.spirit.qi.cvh* bhbo(boost.fusion.qkx* i)
    {
        return (boost.spirit.qi.cvh*)*(int*)i;
    }

    /// <summary>
    /// Unpacks the qfb record, runs the parser whose pointer is the component's first word and
    /// returns the negation: true when bhcn reports false. This inversion makes the result signal a
    /// failure.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool bhbp(boost.spirit.qi.detail.qfb* self, boost.spirit.qi.cvh* component, int* attr)
    {
        boost.spirit.qi.cvm* skipper = (boost.spirit.qi.cvm*)*(int*)((nint)self + 12);
        boost.spirit.qjc* context = (boost.spirit.qjc*)*(int*)((nint)self + 8);
        boost.spirit.classic.cvk* last = (boost.spirit.classic.cvk*)*(int*)((nint)self + 4);
        boost.spirit.classic.cvk* first = (boost.spirit.classic.cvk*)*(int*)((nint)self + 0);

        return !bhcn(*(int*)component,first,last,context,skipper,attr);
    }

    /// <summary>
    /// bhbq and bhbt step a qkm to a qky by adding 4 bytes to the address it holds, for example
    /// 0x2000 to 0x2004.
    /// </summary>
    internal static boost.fusion.qky* bhbq(boost.fusion.qky* self, boost.fusion.qkm* i)
    {
        *(int*)(self) = (int)(*(int*)i + 4);
        return self;
    }

    /// <summary>
    /// bhbr, bhcb, bhdd and bhdo copy the LetStatement address from a qjx into a qkz so the next
    /// attribute can be reached.
    /// </summary>
    internal static boost.fusion.qkz* bhbr(boost.fusion.qkz* self, boost.fusion.qjx* i)
    {
        *(int*)(self) = (int)(*(int*)i);
        return self;
    }

    internal static boost.fusion.qky* bhbt(boost.fusion.qky* self, boost.fusion.qkm* i)
    {
        *(int*)(self) = (int)(*(int*)i + 4);
        return self;
    }

    internal static boost.fusion.qkm* bhbu(boost.fusion.qkx* self)
    {
        return (boost.fusion.qkm*)(self);
    }

    internal static boost.spirit.qi.cqu* bhbv(boost.fusion.qjw* i)
    {
        return (boost.spirit.qi.cqu*)*(int*)i;
    }

    internal static boost.fusion.qky* bhbw(boost.fusion.qky* self, boost.fusion.qgr* in_cons)
    {
        *(int*)(self) = (int)in_cons;
        return self;
    }



    internal static boost.spirit.unused_type* bhbj(boost.spirit.unused_type* self, boost.fusion.qjx* i, boost.mpl.gy tag)
    {
        return self;
    }



    internal static int* bhby(boost.fusion.qjx* i)
    {
        return (int*)*(int*)i;
    }

    internal static boost.spirit.qi.cvh* bhbz(boost.fusion.qkm* i)
    {
        return (boost.spirit.qi.cvh*)*(int*)i;
    }

    /// <summary>
    /// Calls bhcn the same way bhbp does but returns its result without inverting it.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool bhca(boost.spirit.qi.cvh* self, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.qjc* context, boost.spirit.qi.cvm* skipper, int* attr_)
    {
        return bhcn(*(int*)self,first,last,context,skipper,attr_);
    }

    internal static boost.fusion.qkz* bhcb(boost.fusion.qkz* self, boost.fusion.qjx* i)
    {
        *(int*)(self) = (int)(*(int*)i);
        return self;
    }

    /// <summary>
    /// The attribute at offset 4 of the LetStatement is read as a std.hv. bhco, bhdt and bheb
    /// compute the same address from a qkz, and bhed computes it directly.
    /// </summary>
    internal static std.hv* bhcc(boost.fusion.qkz* i)
    {
        return (std.hv*)(*(int*)(i) + 4);
    }

    /// <summary>
    /// bhcd, bhcp and bhda read the cvf element parser from the iterator's word.
    /// </summary>
    internal static boost.spirit.qi.cvf* bhcd(boost.fusion.qlk* i)
    {
        return (boost.spirit.qi.cvf*)*(int*)i;
    }

    /// <summary>
    /// Same unpack-and-invert pattern as bhbp, but it targets bhde and the std.hv attribute: true
    /// means bhde returned false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool bhce(boost.spirit.qi.detail.qfb* self, boost.spirit.qi.cvf* component, std.hv* attr)
    {
        boost.spirit.qi.cvm* skipper = (boost.spirit.qi.cvm*)*(int*)((nint)self + 12);
        boost.spirit.qjc* context = (boost.spirit.qjc*)*(int*)((nint)self + 8);
        boost.spirit.classic.cvk* last = (boost.spirit.classic.cvk*)*(int*)((nint)self + 4);
        boost.spirit.classic.cvk* first = (boost.spirit.classic.cvk*)*(int*)((nint)self + 0);

        return !bhde(*(int*)component, first, last, context, skipper, attr);
    }

    /// <summary>
    /// bhcf and bhci advance a qky to a qll by 4 bytes; bhcv and bhcy apply the same 4-byte step
    /// from qll to kso.
    /// </summary>
    internal static boost.fusion.qll* bhcf(boost.fusion.qll* self, boost.fusion.qky* i)
    {
        *(int*)(self) = (int)(*(int*)i + 4);
        return self;
    }

    internal static boost.fusion.qlm* bhcg(boost.fusion.qlm* self, boost.fusion.qkz* i)
    {
        *(int*)(self) = (int)(*(int*)i);
        return self;
    }

    internal static boost.fusion.qll* bhci(boost.fusion.qll* self, boost.fusion.qky* i)
    {
        *(int*)(self) = (int)(*(int*)i + 4);
        return self;
    }

    internal static boost.fusion.qky* bhcj(boost.fusion.qlk* self)
    {
        return (boost.fusion.qky*)(self);
    }

    internal static boost.spirit.qi.cvh* bhck(boost.fusion.qkm* i)
    {
        return (boost.spirit.qi.cvh*)*(int*)i;
    }

    internal static boost.fusion.qll* bhcl(boost.fusion.qll* self, boost.fusion.qgs* in_cons)
    {
        *(int*)(self) = (int)in_cons;
        return self;
    }

    /// <summary>
    /// The first word of self is passed as the parser, and the element sequence starting 4 bytes in
    /// is handed to bhdb as in_seq.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool bhcm(boost.spirit.qi.cle* self, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.qjc* context, boost.spirit.qi.cvm* skipper, boost.spirit.unused_type* attr_)
    {
        boost.fusion.clr* in_seq = (boost.fusion.clr*)((nint)self + 4);

        return bhdb(*(int*)self, first, last, context, skipper, attr_, in_seq);
    }

    /// <summary>
    /// The hb tag only selects this overload; the returned address is the same as from the untagged
    /// bhby.
    /// </summary>
    internal static int* bhby(boost.fusion.qjx* i, boost.mpl.hb tag)
    {
        return (int*)*(int*)i;
    }

    internal static boost.fusion.qkz* bhcb(boost.fusion.qkz* self, boost.fusion.qjx* i, boost.mpl.hb tag)
    {
        *(int*)(self) = (int)(*(int*)i);
        return self;
    }

    internal static std.hv* bhco(boost.fusion.qkz* i)
    {
        return (std.hv*)(*(int*)(i) + 4);
    }

    internal static boost.spirit.qi.cvf* bhcp(boost.fusion.qky* i)
    {
        return (boost.spirit.qi.cvf*)*(int*)i;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool bhcq(boost.spirit.qi.cvf* self, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.qjc* context, boost.spirit.qi.cvm* skipper, std.hv* attr_)
    {
        return bhde(*(int*)self, first, last, context, skipper, attr_);
    }

    internal static boost.fusion.qlm* bhcr(boost.fusion.qlm* self, boost.fusion.qkz* i)
    {
        *(int*)(self) = (int)(*(int*)i);
        return self;
    }

    internal static boost.spirit.unused_type* bhcs(boost.spirit.unused_type* self, boost.fusion.qlm* i)
    {
        return self;
    }

    internal static boost.spirit.qi.cux* bhct(boost.fusion.qlt* i)
    {
        return (boost.spirit.qi.cux*)*(int*)i;
    }

    /// <summary>
    /// The cux component is reinterpreted as a czj for bhdh, and the result is inverted as in the
    /// other forwarding methods.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool bhcu(boost.spirit.qi.detail.qfb* self, boost.spirit.qi.cux* component, boost.spirit.unused_type* attr)
    {
        boost.spirit.qi.cvm* skipper = (boost.spirit.qi.cvm*)*(int*)((nint)self + 12);
        boost.spirit.qjc* context = (boost.spirit.qjc*)*(int*)((nint)self + 8);
        boost.spirit.classic.cvk* last = (boost.spirit.classic.cvk*)*(int*)((nint)self + 4);
        boost.spirit.classic.cvk* first = (boost.spirit.classic.cvk*)*(int*)((nint)self + 0);

        return !bhdh((boost.spirit.qi.czj*)component, first,last,context,skipper,attr);
    }

    internal static boost.fusion.kso* bhcv(boost.fusion.kso* self, boost.fusion.qll* i)
    {
        *(int*)(self) = (int)(*(int*)i + 4);
        return self;
    }

    /// <summary>
    /// Reads the component pointer from first1 and forms the ExpressionNode attribute at offset 32
    /// of the LetStatement held by first2, then lets bhdk run it. last1, last2 and the tag are not
    /// read.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool bhcx(boost.fusion.kso* first1, boost.fusion.qlm* first2, boost.fusion.ceq* last1, boost.fusion.qkc* last2, boost.spirit.qi.detail.qfb* f, boost.mpl.gy tag)
    {
        boost.spirit.qi.cuv* p1 =  (boost.spirit.qi.cuv*)*(int*)first1;
        Mivetix.AST.ExpressionNode* p2 =  (Mivetix.AST.ExpressionNode*)(*(int*)first2 + 32);

        return bhdk(f,p1,p2);
    }

    internal static boost.fusion.kso* bhcy(boost.fusion.kso* self, boost.fusion.qll* i)
    {
        *(int*)(self) = (int)(*(int*)i + 4);
        return self;
    }

    internal static boost.fusion.qll* bhcz(boost.fusion.qlt* self)
    {
        return (boost.fusion.qll*)(self);
    }

    internal static boost.spirit.qi.cvf* bhda(boost.fusion.qky* i)
    {
        return (boost.spirit.qi.cvf*)*(int*)i;
    }



    internal static int* bhdc(boost.fusion.qjx* i)
    {
        return (int*)*(int*)i;
    }

    internal static boost.fusion.qkz* bhdd(boost.fusion.qkz* self, boost.fusion.qjx* i)
    {
        *(int*)(self) = (int)(*(int*)i);
        return self;
    }

    internal static std.hv* bhco(boost.fusion.qkz* i, boost.mpl.hb tag)
    {
        return (std.hv*)(*(int*)(i) + 4);
    }

    internal static boost.fusion.qlm* bhcr(boost.fusion.qlm* self, boost.fusion.qkz* i, boost.mpl.hb tag)
    {
        *(int*)(self) = (int)(*(int*)i);
        return self;
    }

    internal static boost.spirit.unused_type* bhdf(boost.spirit.unused_type* self, boost.fusion.qlm* i)
    {
        return self;
    }

    internal static boost.spirit.qi.cux* bhdg(boost.fusion.qll* i)
    {
        return (boost.spirit.qi.cux*)*(int*)i;
    }



    /// <summary>
    /// bhdj, bhdw, bhel and bhew all add 32 to the LetStatement address to reach its
    /// ExpressionNode; bhfb does the same from the statement pointer directly.
    /// </summary>
    internal static Mivetix.AST.ExpressionNode* bhdj(boost.fusion.qlm* i)
    {
        return (Mivetix.AST.ExpressionNode*)(*(int*)(i) + 32);
    }

    /// <summary>
    /// Unpacks the qfb record and returns the inverse of bheg for the expression parser, so true
    /// means the expression part did not parse.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool bhdk(boost.spirit.qi.detail.qfb* self, boost.spirit.qi.cuv* component, Mivetix.AST.ExpressionNode* attr)
    {
        boost.spirit.qi.cvm* skipper = (boost.spirit.qi.cvm*)*(int*)((nint)self + 12);
        boost.spirit.qjc* context = (boost.spirit.qjc*)*(int*)((nint)self + 8);
        boost.spirit.classic.cvk* last = (boost.spirit.classic.cvk*)*(int*)((nint)self + 4);
        boost.spirit.classic.cvk* first = (boost.spirit.classic.cvk*)*(int*)((nint)self + 0);

        return !bheg(*(int*)component,first,last,context,skipper,attr);
    }

    internal static boost.fusion.qkc* bhdl(boost.fusion.qkc* self, boost.fusion.qlm* i)
    {
        *(int*)(self) = (int)(*(int*)i);
        return self;
    }

    /// <summary>
    /// Returns false without reading any argument; for the hb-tagged case, the walk reports that no
    /// element failed.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool bhdm(boost.fusion.ceq* first1, boost.fusion.qkc* first2, boost.fusion.ceq* last1, boost.fusion.qkc* last2, boost.spirit.qi.detail.qfb* f, boost.mpl.hb tag)
    {
        return false;
    }

    internal static boost.spirit.qi.cux* bhdn(boost.fusion.qll* i)
    {
        return (boost.spirit.qi.cux*)*(int*)i;
    }

    internal static boost.fusion.qkz* bhdo(boost.fusion.qkz* self, boost.fusion.qjx* it)
    {
        *(int*)(self) = (int)(*(int*)it);
        return self;
    }

    internal static int* bhdp(boost.fusion.qjx* it)
    {
        return (int*)*(int*)it;
    }

    /// <summary>
    /// Starts a qkz at the LetStatement; the int argument is ignored.
    /// </summary>
    internal static boost.fusion.qkz* bhdq(boost.fusion.qkz* self, Mivetix.AST.LetStatement* in_seq, int unused)
    {
        *(int*)(self) = (int)in_seq;
        return self;
    }

    internal static int* bhdr(Mivetix.AST.LetStatement* seq)
    {
        return (int*)(seq);
    }

    internal static std.hv* bhdt(boost.fusion.qkz* i)
    {
        return (std.hv*)(*(int*)(i) + 4);
    }

    internal static boost.fusion.qlm* bhdu(boost.fusion.qlm* self, boost.fusion.qkz* i)
    {
        *(int*)(self) = (int)(*(int*)i);
        return self;
    }

    internal static boost.spirit.unused_type* bhdf(boost.spirit.unused_type* self, boost.fusion.qlm* i, boost.mpl.gy tag)
    {
        return self;
    }

    /// <summary>
    /// Compares the one stored byte with ch_, and context is ignored. For example, a stored 61
    /// matched against ch_ 61 gives true, and against 62 gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool bhdv(boost.spirit.qi.cux* self, sbyte ch_, boost.spirit.qjc* context)
    {
        return *(sbyte*)self == ch_;
    }

    internal static Mivetix.AST.ExpressionNode* bhdw(boost.fusion.qlm* i)
    {
        return (Mivetix.AST.ExpressionNode*)(*(int*)(i) + 32);
    }

    /// <summary>
    /// Runs the expression parser without the inversion used in bhdk.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool bhdx(boost.spirit.qi.cuv* self, boost.spirit.classic.cvk* first, boost.spirit.classic.cvk* last, boost.spirit.qjc* context, boost.spirit.qi.cvm* skipper, Mivetix.AST.ExpressionNode* attr_)
    {
        return bheg(*(int*)self,first,last,context,skipper,attr_);
    }

    internal static boost.fusion.qkc* bhdy(boost.fusion.qkc* self, boost.fusion.qlm* i)
    {
        *(int*)(self) = (int)(*(int*)i);
        return self;
    }

    /// <summary>
    /// Stores the context pointer as the only word of the qfc.
    /// </summary>
    internal static boost.spirit.detail.qfc* bhdz(boost.spirit.detail.qfc* self, boost.spirit.qjc* context_)
    {
        *(int*)(self) = (int)context_;
        return self;
    }

    internal static boost.fusion.qlm* bhea(boost.fusion.qlm* self, boost.fusion.qkz* it)
    {
        *(int*)(self) = (int)(*(int*)it);
        return self;
    }

    internal static std.hv* bheb(boost.fusion.qkz* it)
    {
        return (std.hv*)(*(int*)(it) + 4);
    }

    /// <summary>
    /// Starts a qlm at the LetStatement; the int argument is ignored.
    /// </summary>
    internal static boost.fusion.qlm* bhec(boost.fusion.qlm* self, Mivetix.AST.LetStatement* in_seq, int unused)
    {
        *(int*)(self) = (int)in_seq;
        return self;
    }

    internal static std.hv* bhed(Mivetix.AST.LetStatement* seq)
    {
        return (std.hv*)((nint)(seq) + 4);
    }

    internal static Mivetix.AST.ExpressionNode* bhdw(boost.fusion.qlm* i, boost.mpl.hb tag)
    {
        return (Mivetix.AST.ExpressionNode*)(*(int*)(i) + 32);
    }

    internal static boost.fusion.qkc* bhdy(boost.fusion.qkc* self, boost.fusion.qlm* i, boost.mpl.hb tag)
    {
        *(int*)(self) = (int)(*(int*)i);
        return self;
    }

    /// <summary>
    /// Copies the address held by f into self; l is not read.
    /// </summary>
    internal static boost.fusion.deq* bhej(boost.fusion.deq* self, boost.fusion.qmk* f, boost.fusion.qml* l)
    {
        *(int*)(self) = (int)(*(int*)f);
        return self;
    }

    /// <summary>
    /// Returns self and ignores the range; for nil_ there is nothing to build.
    /// </summary>
    internal static boost.fusion.nil_* bhek(boost.fusion.nil_* self, boost.fusion.qml* first, boost.fusion.qml* last)
    {
        return self;
    }

    internal static Mivetix.AST.ExpressionNode* bhel(boost.fusion.qlm* i)
    {
        return (Mivetix.AST.ExpressionNode*)(*(int*)(i) + 32);
    }

    internal static boost.fusion.qkc* bhem(boost.fusion.qkc* self, boost.fusion.qlm* i)
    {
        *(int*)(self) = (int)(*(int*)i);
        return self;
    }

    /// <summary>
    /// bhep, bhfc and bhfd read the std.hv pointer held by the iterator; bhes reinterprets a qmn as
    /// a qmk at the same address.
    /// </summary>
    internal static std.hv* bhep(boost.fusion.qmn* i)
    {
        return (std.hv*)*(int*)i;
    }

    internal static boost.fusion.qmk* bhes(boost.fusion.qmn* self)
    {
        return (boost.fusion.qmk*)(self);
    }

    internal static boost.fusion.qkc* bhev(boost.fusion.qkc* self, boost.fusion.qlm* it)
    {
        *(int*)(self) = (int)(*(int*)it);
        return self;
    }

    internal static Mivetix.AST.ExpressionNode* bhew(boost.fusion.qlm* it)
    {
        return (Mivetix.AST.ExpressionNode*)(*(int*)(it) + 32);
    }

    /// <summary>
    /// bhez and bhfa copy the single word of the qmh into result and return result.
    /// </summary>
    internal static boost.fusion.dfp* bhez(boost.fusion.qmh* self, boost.fusion.dfp* result)
    {
        *(int*)(result) = (int)(*(int*)self);
        return result;
    }

    internal static boost.fusion.dfq* bhfa(boost.fusion.qmh* self, boost.fusion.dfq* result)
    {
        *(int*)(result) = (int)(*(int*)self);
        return result;
    }

    internal static Mivetix.AST.ExpressionNode* bhfb(Mivetix.AST.LetStatement* seq)
    {
        return (Mivetix.AST.ExpressionNode*)((nint)(seq) + 32);
    }

    internal static std.hv* bhfc(boost.fusion.qmk* i)
    {
        return (std.hv*)*(int*)i;
    }

    internal static std.hv* bhfd(boost.fusion.qmk* i)
    {
        return (std.hv*)*(int*)i;
    }

    /// <summary>
    /// bhfe and bhff return the value they are given; the qfc and tag are not used.
    /// </summary>
    internal static std.hv* bhfe(boost.spirit.detail.qfc* self, std.hv* x)
    {
        return x;
    }

    internal static std.hv* bhff(boost.spirit.detail.qfc* self, std.hv* val, boost.mpl.hb tag)
    {
        return val;
    }

    /// <summary>
    /// Placement form of new: it allocates nothing and returns _Where, ignoring size and the tag.
    /// </summary>
    internal static void* @new(uint size, void* _Where, bo.__clr_placement_new_t tag)
    {
        return _Where;
    }

    /// <summary>
    /// Matching placement delete; it has an empty body, so nothing is released.
    /// </summary>
    internal static void delete(void* pointer, void* where, bo.__clr_placement_new_t tag)
    {
    }

    /// <summary>
    /// Any two unused_type values compare equal.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool bhfs(boost.spirit.unused_type left, boost.spirit.unused_type right)
    {
        return true;
    }

    /// <summary>
    /// True when ch is in 0 to 255 or when every bit above the low 8 is set, which covers -256 to
    /// -1. For example, 200 passes the first test, -1 passes the second because -1 | 0xff is -1,
    /// and 300 fails both because 300 | 0xff is 511.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool bhgo(int ch)
    {
        return !(0 != (ch & ~0xff)) || -1 == (ch | 0xff);
    }

    /// <summary>
    /// bhgv, bhgw and bhgx each reinterpret self and forward it to one other method, to bhhj, bhhr
    /// and bhhn respectively.
    /// </summary>
    internal static void bhgv(boost.qpy* self)
    {
        bhhj((boost.eyn*)self);
    }

    internal static void bhgw(boost.qpz* self)
    {
        bhhr((boost.qqb*)self);
    }

    internal static void bhgx(boost.qqa* self)
    {
        bhhn((boost.fnm*)self);
    }

    /// <summary>
    /// Compares the word at offset 4 with the word at offset 8. When they differ, bhhc takes the
    /// value; when they are equal, bhiy receives the offset-4 word together with the value.
    /// </summary>
    internal static void bhha(std.bhb* self, boost.bkm* _Val)
    {
        var _Mylast = *(int*)((nint)(self) + 4);
        if ((_Mylast) != *(int*)((nint)(self) + 8))
        {
            bhhc(self, _Val);
        }
        else
        {
            bhiy(self, _Mylast, _Val);
        }
    }

    /// <summary>
    /// Same branching as bhha, using the value parameter.
    /// </summary>
    internal static void bhhb(std.bhb* self, boost.bkm* value)
    {
        var _Mylast = *(int*)((nint)(self) + 4);
        if ((_Mylast) != *(int*)((nint)(self) + 8))
        {
            bhhc(self, value);
        }
        else
        {
            bhiy(self, _Mylast, value);
        }
    }

    /// <summary>
    /// Returns the address 12 bytes into the cvk reinterpreted as a cyo, without reading memory.
    /// </summary>
    internal static boost.spirit.classic.cyo* bhhd(boost.spirit.classic.cvk* self)
    {
        return (boost.spirit.classic.cyo*)((nint)(self) + 12);
    }
};
