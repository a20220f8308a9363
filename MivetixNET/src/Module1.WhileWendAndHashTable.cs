/*
 * Small pointer-level helpers that read fields of WhileWendStatement objects, run parse steps by
 * unpacking a four-pointer record, and manage a bucketed hash table of 64-byte nodes. Wrapper
 * types such as wai and wap hold a WhileWendStatement pointer in their first word, and accessors
 * return its fields at offsets 4 and 16. bnpd packs first, last, context and skipper at offsets 0,
 * 4, 8 and 12 of a vyt record; bnmm, bnpa and bnpr unpack them in that order and return true
 * exactly when the function they call returns false. The table keeps its bucket count at offset 4,
 * its element count at offset 8 and its bucket array at offset 20; the slot just past the last
 * bucket is where clearing and bnuc's walk begin. Each node links onward through its first word
 * and holds its value at offset 8, and a weh holder owns a node under construction at offset 4.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using boost;
using boost.detail;
using boost.@foreach;
using boost.foreach_detail_;
using boost.fusion;
using boost.mpl;
using boost.spirit;
using boost.spirit.classic;
using boost.spirit.detail;
using boost.spirit.qi;
using boost.spirit.qi.detail;
using boost.tuples;
using boost.unordered;
using boost.unordered.detail;
using boost.unordered.iterator_detail;
using ce;
using std;
using Mivetix;
using Mivetix.AST;

internal partial class Module1
{
    /// <summary>
    /// Returns a as given; i is never read, so nothing is copied into the target.
    /// </summary>
    internal unsafe static unused_type* bnml(unused_type* a, wap* i)
    {
        return a;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool bnmm(vyt* a, eoh* component, unused_type* attr)
    {
        // Reads the four words bnpd stored (first, last, context, skipper) and negates bnmw, so a
        // false from bnmw becomes true here.
        return !bnmw(component, *(int*)((byte*)a + 0), *(int*)((byte*)a + 4), *(int*)((byte*)a + 8), *(int*)((byte*)a + 12), attr);
    }

    /// <summary>
    /// Stores the context pointer in a's first word and returns a for chaining.
    /// </summary>
    internal unsafe static vyu* bnmp(vyu* a, vhf* context_)
    {
        *(int*)a = context_;
        return a;
    }

    internal unsafe static int* bnms(vzw* i)
    {
        // Yields the pointer held in i's first word, not the address of i.
        return (int*)*(int*)i;
    }

    /// <summary>
    /// Copies the single pointer word from i into a; the pointee is shared, not duplicated.
    /// </summary>
    internal unsafe static wai* bnmt(wai* a, vzw* i)
    {
        *(int*)a = *(int*)i;
        return a;
    }

    /// <summary>
    /// Adds 16 bytes to the WhileWendStatement pointer held in i, giving the same ExpressionNode
    /// field that bnok returns from the statement itself.
    /// </summary>
    internal unsafe static ExpressionNode* bnmi(wai* i, hb __unnamed001)
    {
        return *(int*)i + 16;
    }

    internal unsafe static wap* bnmk(wap* a, wai* i, hb __unnamed001)
    {
        *(int*)a = *(int*)i;
        return a;
    }

    internal unsafe static unused_type* bnmv(unused_type* a, wap* i)
    {
        return a;
    }

    /// <summary>
    /// Offset 4 of the held WhileWendStatement, matching bnoy.
    /// </summary>
    internal unsafe static std.th* bnmy(wap* i)
    {
        return *(int*)i + 4;
    }

    /// <summary>
    /// Runs bnpb on the unpacked record and discards its outcome; the caller always sees false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool bnmz(vyt* a, njc* component, std.th* attr)
    {
        hb b = default(hb);
        bnpb((eik*)component, *(int*)((byte*)a + 0), *(int*)((byte*)a + 4), *(int*)((byte*)a + 8), *(int*)((byte*)a + 12), attr, b);
        return false;
    }

    internal unsafe static wab* bnna(wab* a, wap* i)
    {
        *(int*)a = *(int*)i;
        return a;
    }

    internal unsafe static wai* bnne(wai* a, vzw* it)
    {
        *(int*)a = *(int*)it;
        return a;
    }

    internal unsafe static int* bnnf(vzw* it)
    {
        return (int*)*(int*)it;
    }

    /// <summary>
    /// Only f's first word is copied; l is not read.
    /// </summary>
    internal unsafe static deq* bnng(deq* a, wbf* f, wbg* l)
    {
        *(int*)a = *(int*)f;
        return a;
    }

    /// <summary>
    /// Wraps the statement pointer in a so later accessors can add 4 or 16 to it; the int argument
    /// is ignored.
    /// </summary>
    internal unsafe static wai* bnnh(wai* a, WhileWendStatement* in_seq, int __unnamed001)
    {
        *(int*)a = in_seq;
        return a;
    }

    /// <summary>
    /// Returns the statement's own address reinterpreted, so its first word is what a reader sees.
    /// </summary>
    internal unsafe static int* bnni(WhileWendStatement* seq)
    {
        return (int*)seq;
    }

    /// <summary>
    /// Returns a without touching either argument.
    /// </summary>
    internal unsafe static nil_* bnnj(nil_* a, wbg* A_0, wbg* A_1)
    {
        return a;
    }

    internal unsafe static ExpressionNode* bnnk(wai* i)
    {
        return *(int*)i + 16;
    }

    internal unsafe static wap* bnnl(wap* a, wai* i)
    {
        *(int*)a = *(int*)i;
        return a;
    }

    internal unsafe static unused_type* bnmv(unused_type* a, wap* A_0, gy A_1)
    {
        return a;
    }

    internal unsafe static std.th* bnno(wap* i)
    {
        return *(int*)i + 4;
    }

    /// <summary>
    /// bnpb's result is ignored and true is always returned, unlike bnou, which passes bnpb's
    /// result through.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool bnnp(njc* a, cvk* first, cvk* last, vhf* context, cvm* skipper, std.th* attr_)
    {
        hb b = default(hb);
        bnpb((eik*)a, first, last, context, skipper, attr_, b);
        return true;
    }

    internal unsafe static wab* bnnq(wab* a, wap* i)
    {
        *(int*)a = *(int*)i;
        return a;
    }

    internal unsafe static unused_type* bnnr(unused_type* a, wab* i)
    {
        return a;
    }

    /// <summary>
    /// Returns false without reading any argument.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool bnnt(ceq* A_0, wab* A_1, ceq* A_2, wab* A_3, vyt* A_4, hb A_5)
    {
        return false;
    }

    /// <summary>
    /// Reads the pointer in i's first word as an hv pointer.
    /// </summary>
    internal unsafe static hv* bnnw(wbq* i)
    {
        return *(int*)i;
    }

    internal unsafe static wbf* bnoa(wbq* a)
    {
        return (wbf*)a;
    }

    internal unsafe static wap* bnod(wap* a, wai* it)
    {
        *(int*)a = *(int*)it;
        return a;
    }

    internal unsafe static ExpressionNode* bnoe(wai* it)
    {
        return *(int*)it + 16;
    }

    /// <summary>
    /// The direction is from a into b: b receives a's word and is the value returned.
    /// </summary>
    internal unsafe static dfp* bnoh(waw* a, dfp* b)
    {
        *(int*)b = *(int*)a;
        return b;
    }

    /// <summary>
    /// Same copy as bnoh for a dfq target.
    /// </summary>
    internal unsafe static dfq* bnoi(waw* a, dfq* b)
    {
        *(int*)b = *(int*)a;
        return b;
    }

    /// <summary>
    /// Like bnnh, but the statement pointer goes into a wap wrapper.
    /// </summary>
    internal unsafe static wap* bnoj(wap* a, WhileWendStatement* in_seq, int __unnamed001)
    {
        *(int*)a = in_seq;
        return a;
    }

    /// <summary>
    /// For a statement at address S, the ExpressionNode is at S + 16.
    /// </summary>
    internal unsafe static ExpressionNode* bnok(WhileWendStatement* seq)
    {
        return (ExpressionNode*)((byte*)seq + 16);
    }

    internal unsafe static std.th* bnno(wap* i, hb __unnamed001)
    {
        return *(int*)i + 4;
    }

    /// <summary>
    /// Same as bnnp with an extra ignored argument: bnpb runs and true is always returned.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool bnom(njc* a, cvk* first, cvk* last, vhf* context, cvm* skipper, std.th* attr_, hb __unnamed005)
    {
        hb b = default(hb);
        bnpb((eik*)a, first, last, context, skipper, attr_, b);
        return true;
    }

    internal unsafe static wab* bnnq(wab* a, wap* i, hb __unnamed001)
    {
        *(int*)a = *(int*)i;
        return a;
    }

    internal unsafe static unused_type* bnon(unused_type* a, wab* i)
    {
        return a;
    }

    internal unsafe static hv* bnop(wbf* i)
    {
        return *(int*)i;
    }

    internal unsafe static hv* bnoq(wbf* i)
    {
        return *(int*)i;
    }

    /// <summary>
    /// Returns x unchanged; a is not read.
    /// </summary>
    internal unsafe static hv* bnor(vyu* a, hv* x)
    {
        return x;
    }

    internal unsafe static std.th* bnot(wap* i)
    {
        return *(int*)i + 4;
    }

    /// <summary>
    /// Builds a default hb and returns whatever bnpb reports.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool bnou(eik* a, cvk* first, cvk* last, vhf* context, cvm* skipper, std.th* attr_)
    {
        hb b = default(hb);
        return bnpb(a, first, last, context, skipper, attr_, b);
    }

    internal unsafe static wab* bnov(wab* a, wap* i)
    {
        *(int*)a = *(int*)i;
        return a;
    }

    internal unsafe static unused_type* bnon(unused_type* a, wab* A_0, gy A_1)
    {
        return a;
    }

    internal unsafe static wab* bnow(wab* a, wap* it)
    {
        *(int*)a = *(int*)it;
        return a;
    }

    internal unsafe static std.th* bnox(wap* it)
    {
        return *(int*)it + 4;
    }

    /// <summary>
    /// For a statement at address S, this field is at S + 4, the same offset the wrapper accessors
    /// add.
    /// </summary>
    internal unsafe static std.th* bnoy(WhileWendStatement* seq)
    {
        return (std.th*)((byte*)seq + 4);
    }

    internal unsafe static hv* bnoz(vyu* a, hv* val, hb __unnamed001)
    {
        return val;
    }

    /// <summary>
    /// Same unpack-and-negate as bnmm, but the component handed to bnph is the pointer in
    /// component's first word.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool bnpa(vyt* a, epy* component, unused_type* attr)
    {
        cvk* b;
        cvk* c;
        vhf* d;
        cvm* e;
        e = *(int*)((byte*)a + 12);
        d = *(int*)((byte*)a + 8);
        c = *(int*)((byte*)a + 4);
        b = *(int*)((byte*)a + 0);
        return !bnph(*(int*)component, b, c, d, e, attr);
    }

    /// <summary>
    /// Forwards the caller's own iterators and context to bnph without negating.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool bnpc(epy* a, cvk* first, cvk* last, vhf* context, cvm* skipper, unused_type* attr_)
    {
        return bnph(*(int*)a, first, last, context, skipper, attr_);
    }

    /// <summary>
    /// Layout that bnmm, bnmz, bnpa and bnpr read back: first at 0, last at 4, context at 8,
    /// skipper at 12.
    /// </summary>
    internal unsafe static vyt* bnpd(vyt* a, cvk* first, cvk* last, vhf* context, cvm* skipper)
    {
        *(int*)a = first;
        *(int*)((byte*)a + 4) = last;
        *(int*)((byte*)a + 8) = context;
        *(int*)((byte*)a + 12) = skipper;
        return a;
    }

    /// <summary>
    /// Returns true if bnpr returns true for the element pointed to by first's first word;
    /// otherwise returns bnpn's result for the pointer 4 bytes further on. So false comes back only
    /// when both steps return false. The attribute for bnpr is the fifth word of f, at offset 16.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool bnpj(flo* first, ceq* last, vyx* f, gy __unnamed003)
    {
        eoh* a;
        ere* b;
        b = *(int*)first;
        if (!bnpr((vyt*)f, b, *(int*)((byte*)f + 16)))
        {
            a = *(int*)first + 4;
            if (!bnpn(f, a))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// A vyx record extends the four-word vyt layout with an attribute pointer at offset 16, which
    /// these wrappers pass to bnpr.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool bnpk(vyx* a, ere* component)
    {
        return bnpr((vyt*)a, component, *(int*)((byte*)a + 16));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool bnpl(fmy* first, ceq* last, vyx* f, gy __unnamed003)
    {
        eoh* a;
        a = *(int*)first;
        return bnpn(f, a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool bnpm(vyx* a, ere* component, hb __unnamed001)
    {
        return bnpr((vyt*)a, component, *(int*)((byte*)a + 16));
    }

    /// <summary>
    /// Returns false regardless of its arguments.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool bnpo(ceq* A_0, ceq* A_1, vyx* A_2, hb A_3)
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool bnpp(vyx* a, ere* component, hb __unnamed001)
    {
        return bnpr((vyt*)a, component, *(int*)((byte*)a + 16));
    }

    /// <summary>
    /// Returns true exactly when bnpt returns false for the pointer held in component's first word.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool bnpr(vyt* a, ere* component, std.th* attr)
    {
        cvk* b;
        cvk* c;
        vhf* d;
        cvm* e;
        e = *(int*)((byte*)a + 12);
        d = *(int*)((byte*)a + 8);
        c = *(int*)((byte*)a + 4);
        b = *(int*)((byte*)a + 0);
        return !bnpt(*(int*)component, b, c, d, e, attr);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool bnps(ere* a, cvk* first, cvk* last, vhf* context, cvm* skipper, std.th* attr_)
    {
        return bnpt(*(int*)a, first, last, context, skipper, attr_);
    }

    /// <summary>
    /// Placement form: returns _Where as the object's address, with no allocation and with the size
    /// argument unused.
    /// </summary>
    internal unsafe static void* @new(uint __unnamed000, void* _Where, __clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static null_type bnpu()
    {
        null_type a = default(null_type);
        return a;
    }

    internal unsafe static xn* bnpv(xn* a)
    {
        return a;
    }

    /// <summary>
    /// The value lives in a bhc sub-object 32 bytes into the ScriptContext and is read through
    /// bnqq.
    /// </summary>
    internal unsafe static PostPauseAction.Type bnqc(ScriptContext* a)
    {
        return bnqq((bhc*)((byte*)a + 32));
    }

    /// <summary>
    /// Iterator inequality compares only the stored node pointers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool bnqj(wdk* a, wdk* x)
    {
        return *(int*)a != *(int*)x;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool aoiv(wdj* x, wdj* y)
    {
        return *(int*)x != *(int*)y;
    }

    /// <summary>
    /// The element value sits 8 bytes into the node the iterator points to.
    /// </summary>
    internal unsafe static std.wdl* bnqk(wdj* a)
    {
        return *(int*)a + 8;
    }

    internal unsafe static wdj* bnql(wdj* a, wdk* x)
    {
        *(int*)a = *(int*)x;
        return a;
    }

    /// <summary>
    /// Both bnqm overloads yield an iterator holding null, whatever a is; iterators compare equal
    /// to it once they reach the end of a chain.
    /// </summary>
    internal unsafe static wdj* bnqm(wdm* a, wdj* b)
    {
        *(int*)b = 0;
        return b;
    }

    internal unsafe static wdk* bnqm(wdm* a, wdk* b)
    {
        *(int*)b = 0;
        return b;
    }

    internal unsafe static std.wdn* bnqn(std.wdn* a)
    {
        return a;
    }

    /// <summary>
    /// a's word is cleared before bnqz copies from f, so bnqz never sees an uninitialised value in
    /// a.
    /// </summary>
    [SpecialName()]
    internal unsafe static bge* bnqo(bge* a, bge* f)
    {
        *(int*)a = 0;
        bnqz((bhc*)a, (bhc*)f);
        return a;
    }

    internal unsafe static bge* bnqo(bge* a)
    {
        *(int*)a = 0;
        return a;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool bnqp(bhc* a)
    {
        // True when the first word is zero; bnqr and bnqt apply the same test to other types.
        return !(*(int*)a != 0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool bnqr(bfz* a)
    {
        return !(*(int*)a != 0);
    }

    /// <summary>
    /// Clears both words of a two-word record; bnqu and alow do the same.
    /// </summary>
    internal unsafe static bfz* bnqs(bfz* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        return a;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool bnqt(anx* a)
    {
        return !(*(int*)a != 0);
    }

    internal unsafe static anx* bnqu(anx* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        return a;
    }

    internal unsafe static anz* alow(anz* a)
    {
        *(int*)a = 0;
        *(int*)((byte*)a + 4) = 0;
        return a;
    }

    internal unsafe static wdk* bnqv(wdk* a)
    {
        *(int*)a = 0;
        return a;
    }

    internal unsafe static wdj* bnql(wdj* a)
    {
        *(int*)a = 0;
        return a;
    }

    internal unsafe static std.wdl* bnqw(wdq* a)
    {
        return (std.wdl*)((byte*)a + 8);
    }

    /// <summary>
    /// Same zero-then-bnqz order as bnqo, on the bhc type directly.
    /// </summary>
    [SpecialName()]
    internal unsafe static bhc* bnqx(bhc* a, bhc* f)
    {
        *(int*)a = 0;
        bnqz(a, f);
        return a;
    }

    internal unsafe static bhc* bnqx(bhc* a)
    {
        *(int*)a = 0;
        return a;
    }

    internal unsafe static std.wdl* bnqy(wdr* a)
    {
        return (std.wdl*)a;
    }

    /// <summary>
    /// Returns the address 24 bytes into whatever bnsc finds for A_0 in the table.
    /// </summary>
    internal unsafe static gx* bnrd(wdm* a, hv* A_0)
    {
        return (gx*)((byte*)bnsc((wec*)a, A_0) + 24);
    }

    /// <summary>
    /// The lookup is done by bnse, which fills b; b is also the return value.
    /// </summary>
    internal unsafe static wdk* bnre(wdm* a, wdk* b, hv* A_0)
    {
        bnse((wee*)a, b, A_0);
        return b;
    }

    /// <summary>
    /// Returns null without reading its arguments, as do bnri, bnrj, bnrk, bnrl, bnrm, bnro and
    /// bnrp.
    /// </summary>
    internal unsafe static wds* bnrg(wdm* A_0, int A_1)
    {
        return 0;
    }

    internal unsafe static wdt* bnri(wdm** A_0, boost_foreach_argument_dependent_lookup_hack A_1)
    {
        return 0;
    }

    internal unsafe static wdu* bnrj(wdt* A_0)
    {
        return 0;
    }

    internal unsafe static wdv* bnrk(wdm** A_0, boost_foreach_argument_dependent_lookup_hack A_1)
    {
        return 0;
    }

    internal unsafe static wdw* bnrl(wdu* A_0, wdv* A_1)
    {
        return 0;
    }

    internal unsafe static wdx* bnrm(wds* A_0, wdw* A_1)
    {
        return 0;
    }

    internal unsafe static wdy* bnrn(wdy* a, wdm* t, gy* __unnamed001)
    {
        *(int*)a = t;
        return a;
    }

    internal unsafe static wdz* bnro(wdm* A_0)
    {
        return 0;
    }

    internal unsafe static wea* bnrp(wdm* A_0, apx* A_1)
    {
        return 0;
    }

    /// <summary>
    /// Loop end test: true once cur holds the same node pointer as end.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool bnrs(auto_any_base* cur, auto_any_base* end, wea* __unnamed002)
    {
        return *(int*)cur == *(int*)end;
    }

    /// <summary>
    /// Yields the value at offset 8 of the node cur refers to.
    /// </summary>
    internal unsafe static std.wdl* bnru(auto_any_base* cur, wea* __unnamed001)
    {
        return *(int*)cur + 8;
    }

    /// <summary>
    /// t is a pointer to a pointer; the inner pointer is what a stores.
    /// </summary>
    internal unsafe static wdy* bnrx(wdy* a, wdm** t)
    {
        *(int*)a = *(int*)t;
        return a;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool bnry(wdk* a, wdk* x)
    {
        return *(int*)a == *(int*)x;
    }

    internal unsafe static std.wdl* bnsa(wdk* a)
    {
        return *(int*)a + 8;
    }

    /// <summary>
    /// Hashes k with akaj and passes the hash, the key and a pointer derived from a's first byte to
    /// bntq, which writes the result into b. The overload below takes a precomputed hash instead.
    /// </summary>
    internal unsafe static wdk* bnse(wee* a, wdk* b, hv* k)
    {
        ur* c;
        ur* d;
        d = (ur*)((byte*)a + *(byte*)a + 1);
        if (d != null) c = (ur*)((byte*)d + 1); else c = null;
        bntq((wec*)a, b, akaj(k), k, (std.uo*)c);
        return b;
    }

    /// <summary>
    /// Starts a holder with node pointer 0 and both flag bytes cleared; byte 9 is set by bntp once
    /// the value is built, and bntg reads it.
    /// </summary>
    internal unsafe static weh* bnsi(weh* a, wed* n)
    {
        *(int*)a = n;
        *(int*)((byte*)a + 4) = 0;
        *(sbyte*)((byte*)a + 8) = 0;
        *(sbyte*)((byte*)a + 9) = 0;
        return a;
    }

    internal unsafe static wdk* bnqv(wdk* a, ptr_bucket* x)
    {
        *(int*)a = x;
        return a;
    }

    internal unsafe static std.wdl* bnsj(wdq* a)
    {
        return (std.wdl*)((byte*)a + 8);
    }

    internal unsafe static wdk* bnse(wee* a, wdk* b, uint key_hash, hv* k)
    {
        ur* c;
        ur* d;
        d = (ur*)((byte*)a + *(byte*)a + 1);
        if (d != null) c = (ur*)((byte*)d + 1); else c = null;
        bntq((wec*)a, b, key_hash, k, (std.uo*)c);
        return b;
    }

    /// <summary>
    /// Hashing ignores the table; only akaj(k) decides the result.
    /// </summary>
    internal unsafe static uint bnsm(wee* a, hv* k)
    {
        return akaj(k);
    }

    /// <summary>
    /// Clears the table only if a bucket array exists. With a nonzero count it unlinks nodes from
    /// the slot one past the last bucket until that slot links nothing, then calls bnst and zeroes
    /// the words at 20 and 16. Because bnsv runs before any check, a nonzero count at offset 8 must
    /// mean that slot links a node. For 8 buckets at B, that slot is B + 32.
    /// </summary>
    internal unsafe static void bnsn(wee* a)
    {
        ptr_bucket* b;
        uint c;
        c = (uint)(*(int*)((byte*)a + 20));
        if (c != 0u)
        {
            if (*(int*)((byte*)a + 8) != 0)
            {
                b = *(int*)((byte*)a + 4) * 4 + c;
                do
                {
                    bnsv(a, b);
                } while (*(int*)b != 0);
            }
            bnst(a);
            *(int*)((byte*)a + 20) = 0;
            *(int*)((byte*)a + 16) = 0;
        }
    }

    internal unsafe static std.wed* bnsp(wee* a)
    {
        wei* b;
        b = (wei*)((byte*)a + 3);
        nint c;
        if (b != null) c = (nint)b + 1; else c = 0;
        return (std.wed*)c;
    }

    /// <summary>
    /// Hands over the node and clears the holder's pointer, so a later bntg on this holder frees
    /// nothing.
    /// </summary>
    internal unsafe static wdq* bnsq(weh* a)
    {
        int b;
        b = *(int*)((byte*)a + 4);
        *(int*)((byte*)a + 4) = 0;
        return (wdq*)b;
    }

    internal unsafe static std.wdl* bnsr(wdr* a)
    {
        return (std.wdl*)a;
    }

    /// <summary>
    /// Removes at least one node, since the test comes after the first removal, and counts how
    /// many. For prev → n1 → n2 → end, n1 and n2 are deleted and 2 is returned.
    /// </summary>
    internal unsafe static uint bnsu(wee* a, ptr_bucket* prev, ptr_bucket* end)
    {
        uint b;
        b = 0u;
        do
        {
            bnsv(a, prev);
            b = b + 1u;
        } while ((nint)(nuint)(uint)(*(int*)prev) != (nint)end);
        return b;
    }

    /// <summary>
    /// Unlinks the node after prev by copying its next pointer into prev, destroys the value at
    /// offset 8, frees the 64-byte node and decrements the count at offset 8. The order matters:
    /// prev is relinked before the node is freed.
    /// </summary>
    internal unsafe static void bnsv(wee* a, ptr_bucket* prev)
    {
        wdq* b;
        b = *(int*)prev;
        *(int*)prev = *(int*)b;
        bnut((std.wdl*)((byte*)b + 8));
        delete((void*)b, 64u);
        *(int*)((byte*)a + 8) = *(int*)((byte*)a + 8) + -1;
    }

    /// <summary>
    /// Bucket index is the hash modulo the count at offset 4; hash 37 with 8 buckets gives 5. The
    /// count must be nonzero, since % by zero throws.
    /// </summary>
    internal unsafe static uint bnsw(wee* a, uint hash_value)
    {
        return hash_value % (uint)(*(int*)((byte*)a + 4));
    }

    /// <summary>
    /// Address of the slot one past the last bucket: the array at offset 20 plus 4 bytes per
    /// bucket.
    /// </summary>
    internal unsafe static ptr_bucket* bnsx(wee* a)
    {
        return *(int*)((byte*)a + 4) * 4 + *(int*)((byte*)a + 20);
    }

    /// <summary>
    /// Bucket index 3 gives the array address plus 12 bytes.
    /// </summary>
    internal unsafe static ptr_bucket* bnsy(wee* a, uint bucket_index)
    {
        return (int)(bucket_index * 4u) + *(int*)((byte*)a + 20);
    }

    /// <summary>
    /// Adds 1 byte to a non-null pointer and keeps null as null.
    /// </summary>
    internal unsafe static std.wed* bnsz(wei* a)
    {
        nint b;
        if (a != null) b = (nint)a + 1; else b = 0;
        return (std.wed*)b;
    }

    /// <summary>
    /// Reinterprets the address 3 bytes into the table; bnsp adds 1 more, giving an address 4 bytes
    /// in.
    /// </summary>
    internal unsafe static std.ux* bntb(wee* a)
    {
        return (std.ux*)((byte*)a + 3);
    }

    internal unsafe static std.wed* bntc(wel* a)
    {
        return (std.wed*)a;
    }

    internal unsafe static std.ux* bnte(wei* a)
    {
        return (std.ux*)a;
    }

    /// <summary>
    /// Frees a node only if the holder still owns one. The value at offset 8 is destroyed first,
    /// but only when byte 9 shows it was constructed.
    /// </summary>
    internal unsafe static void bntg(weh* a)
    {
        uint b;
        b = (uint)(*(int*)((byte*)a + 4));
        if (b != 0u)
        {
            if (*(byte*)((byte*)a + 9) != 0)
            {
                bnut(b + 8u);
            }
            delete(*(int*)((byte*)a + 4), 64u);
            return;
        }
    }

    internal unsafe static wed* bnth(wed* a, wdn* A_0)
    {
        return a;
    }

    internal static void bnti()
    {
    }

    internal unsafe static wdm* bntj(wdm* v)
    {
        return v;
    }

    internal unsafe static wdm** bntk(auto_any_base* a)
    {
        return (wdm**)a;
    }

    internal unsafe static wdk* bntm(wdk* a, wdm* r)
    {
        *(int*)a = 0;
        return a;
    }

    internal unsafe static wdk* bntn(auto_any_base* a)
    {
        return (wdk*)a;
    }

    /// <summary>
    /// The value is built at offset 8 of the node after bnul runs. Byte 9 is set only once bnur
    /// returns, so if bnur throws, bntg frees the node without destroying a value that was never
    /// built.
    /// </summary>
    internal unsafe static void bntp(weh* a, piecewise_construct_t* b, wef* c, xn* d)
    {
        bnul(a);
        bnur(*(int*)a, *(int*)((byte*)a + 4) + 8, b, c, d);
        *(byte*)((byte*)a + 9) = 1;
    }

    internal unsafe static wdq* bntr(wdq* v)
    {
        return v;
    }

    internal unsafe static void bnts(wdq* x)
    {
        return;
    }

    internal unsafe static wei* bntt(wei* a, wed* x1, wed* x2)
    {
        return a;
    }

    /// <summary>
    /// Destroys the value at x; the first argument is not used.
    /// </summary>
    internal unsafe static void bntu(wed* __unnamed000, wdl* x)
    {
        bnut(x);
    }

    /// <summary>
    /// Getter and setter for the single word of a wem; bnty and bntz do the same for weo.
    /// </summary>
    internal unsafe static wdq* bntv(wem* a)
    {
        return *(int*)a;
    }

    internal unsafe static wem* bntw(wem* a, wdq* v)
    {
        *(int*)a = v;
        return a;
    }

    internal unsafe static wdq* bntx(wdq* v, int __unnamed001)
    {
        return v;
    }

    internal unsafe static wdm* bnty(weo* a)
    {
        return *(int*)a;
    }

    internal unsafe static weo* bntz(weo* a, wdm* v)
    {
        *(int*)a = v;
        return a;
    }

    internal unsafe static wdm* bnua(wdm* v, int __unnamed001)
    {
        return v;
    }

    /// <summary>
    /// Calls bnue first, so the end slot is computed from the count and array it leaves behind.
    /// From that slot, each step hands the current link slot to bnuj and continues with the slot it
    /// returns, until one holds null. If the end slot is already empty, bnuj is never called.
    /// </summary>
    internal unsafe static void bnuc(wec* a, uint num_buckets)
    {
        ptr_bucket* b;
        bnue((wee*)a, num_buckets);
        b = *(int*)((byte*)a + 4) * 4 + *(int*)((byte*)a + 20);
        if (*(int*)b != 0)
        {
            do
            {
                b = bnuj((wee*)a, b);
            } while (*(int*)b != 0);
        }
    }

    /// <summary>
    /// Reinterprets the value address as an hv pointer; a is not read.
    /// </summary>
    internal unsafe static hv* bnud(wee* a, wdl* x)
    {
        return (hv*)x;
    }
}
